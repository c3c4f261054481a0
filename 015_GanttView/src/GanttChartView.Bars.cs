/*
 * Renders one task's bars into a row's Grid. The TaskBar shape is the main bar; further parts get
 * their own Rectangles, joined by dotted Lines, and there are overlays for progress and the
 * deadline. Draw asks the view to lay out the bar rectangles, fills each from a style bitmap and
 * adds it to the grid. DrawProgressBar and DrawDeadline add their overlays afterwards.
 * DrawProgressBar reads the Width that Draw set, so it must run after Draw. Bars and deadline
 * markers carry the task in Tag, which the drag code reads back to find the task under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using C1.WPF.FlexGrid;
using C1.WPF.GanttView;
using BaseTask = C1.GanttView.BaseTask;
using Rectangle = System.Windows.Shapes.Rectangle;
using Size = System.Windows.Size;

internal class TaskBar : Shape
{
	/// <summary>
	/// Right edge, in grid pixels, of the last bar drawn; -1 until DrawMainBar has run. Each
	/// connector starts here.
	/// </summary>
	private double _leftOffset = -1;
	private BaseTask _bound;
	private BarType _barType;

	internal TaskBar(BaseTask task, bool grouping)
	{
		HorizontalAlignment = HorizontalAlignment.Left;
		VerticalAlignment = VerticalAlignment.Center;
		_bound = task;
		_barType = _bound.GetBarType();
		Tag = task;
		// Grouped rows get no tooltip, and a null ToolTip also keeps the parts from getting
		// child-name tooltips in DrawConnectors.
		ToolTip = grouping ? null : task.GetDesignTimeText();
	}

	private void DrawMainBar(GanttChartView ganttView, Rectangle barRect, BarStyle style, Grid gantt)
	{
		// Draw visible bar.
		ganttView.AddBarTexts(gantt, _bound, barRect, style);
		// The shape's Width and Height are only set when a bitmap comes back; otherwise Width
		// stays unset, and DrawProgressBar then skips the task.
		using (Bitmap btmp = style.GetBarBitmap((int)barRect.Width, (int)barRect.Height))
		{
			if (btmp != null)
			{
				var src = TimescaleHelper.ToImageSource(btmp);
				// Widens the bar to the bitmap when the image is wider than the laid-out
				// rectangle, so the whole image shows.
				this.Width = Math.Max(barRect.Width, src.Width);
				this.Height = barRect.Height;

				this.Fill = new ImageBrush { ImageSource = src };
			}
		}
		this.Margin = barRect.Margin;
		// For example, margin left 100 and width 60 give 160, where the first connector starts.
		_leftOffset = barRect.Margin.Left + this.Width;
		gantt.Children.Add(this);
	}

	/// <summary>
	/// Parts from index 1 on are drawn here; barRects[0] is the main bar drawn by DrawMainBar.
	/// </summary>
	private void DrawConnectors(GanttChartView ganttView, Rectangle[] barRects, BarStyle[] partStyles, BarStyle style, Grid gantt)
	{
		var names = GetChildTaskNames();
		for (var i = 1; i < barRects.Length; i++)
		{
			// Parts come with their own styles when partStyles is not null; otherwise every part uses
			// the task's style.
			BarStyle partStyle = partStyles != null ? partStyles[i] : style;
			var bar = new Rectangle { Width = 0, Height = partStyle.BarHeight, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
			partStyle.UpdatePartBarParameters(ref bar);

			using (Bitmap btmp = partStyle.GetBarBitmap((int)barRects[i].Width, (int)barRects[i].Height))
			{
				if (btmp != null)
				{
					var src = TimescaleHelper.ToImageSource(btmp);
					bar.Width = barRects[i].Width;
					bar.Height = barRects[i].Height;

					bar.Fill = new ImageBrush { ImageSource = src };
				}
			}

			bar.Tag = _bound;
			bar.Margin = barRects[i].Margin;
			// Child names line up with parts, so part i shows child i-1; names must have at least
			// barRects.Length-1 entries.
			if (names.Count > 0 && this.ToolTip != null)
			    bar.ToolTip = (string)this.ToolTip + "\r\n\r\n" + names[i - 1];
			gantt.Children.Add(bar);
			// Connectors are drawn only when DrawMainBar has set _leftOffset and the parts share
			// the task's style; each one runs from the previous part's right edge to this part's
			// left edge.
			if (_leftOffset > -1 && partStyles == null)   // leave connector ony for the base-styled task
			{
				Line connector = new Line
									{
										IsHitTestVisible = false,
										StrokeThickness = 2,
										StrokeDashCap = PenLineCap.Round,
										StrokeDashArray = new DoubleCollection(new Double[] { 0, 2 }),
										Stroke = new SolidColorBrush(partStyle.BarColor)
									};
				connector.X1 = _leftOffset;
				connector.X2 = bar.Margin.Left;
				// Sits one pixel above the bottom edge of the vertically centred bar: with grid
				// height 20 and bar height 10, 20 - 5 = 15, minus 1 gives 14.
				connector.Y1 = connector.Y2 = Math.Round(gantt.Height - (gantt.Height - bar.Height) / 2, MidpointRounding.AwayFromZero) - 1;
				gantt.Children.Add(connector);
				_leftOffset = bar.Margin.Left + bar.Width;
			}
		}

	}

	private List<string> GetChildTaskNames()
	{
		var names = new List<string>();
		foreach (var child in _bound.ChildTasks)
		{
			// Only children reflected on the group or summary give names, so the list's order is
			// the order that parts are matched to in DrawConnectors.
			if(child.ReflectOnGroup || child.ReflectOnSummary)
				names.Add(child.GetDesignTimeText());
		}
		return names;
	}

	/// <summary>
	/// Main entry for a row: tasks with BarType.None draw nothing; otherwise barRects[0] becomes
	/// this shape and the rest become parts.
	/// </summary>
	internal void Draw(GanttChartView ganttView, C1.WPF.FlexGrid.Row row, Grid gantt)
	{
		if (_barType == BarType.None) return;

		var style = _bound.GetStyle(_barType);
		BarStyle[] partStyles;
		var barRects = ganttView.LayoutBars(row, _bound, _barType, style, out partStyles);

		DrawMainBar(ganttView, barRects[0], style, gantt);
		DrawConnectors(ganttView, barRects, partStyles, style, gantt);
	}

	internal void DrawProgressBar(GanttChartView ganttView, C1.WPF.FlexGrid.Row row, Grid gantt)
	{
		// A zero or unset Width means no main bar image was drawn, so there is nothing to overlay.
		if (double.IsNaN(this.Width) || this.Width <= 0.0) return;
		switch (_barType)
		{
			case BarType.Normal:
			case BarType.OnlyThisTask:
			case BarType.NormalMilestone:
			case BarType.OnlyThisTaskMilestone:
				break;
			case BarType.DurationOnly:
			case BarType.DurationOnlyMilestone:
			case BarType.Milestone:
				break;
			default:
				return;
		}
		// Summary tasks take the summary style for their overlay; all others take the progress
		// style.
		var type = _bound.Summary ? BarType.Summary : BarType.Progress;
		var style = _bound.GetStyle(type);
		var progress = ganttView.GetBar(row, _bound, _barType, style);
		// Caps the completed part at the main bar's width, so the overlay can never run past the
		// bar.
		progress.MaxWidth = Width;
		progress.Width = ganttView.GetCompletedWidth(row, _bound, _barType);
		using (Bitmap btmp = style.GetBarBitmap((int)progress.Width, (int)progress.Height))
		{
			if (btmp != null)
			{
				var src = TimescaleHelper.ToImageSource(btmp);
				progress.Fill = new ImageBrush { ImageSource = src };
			}
		}
		progress.VerticalAlignment = VerticalAlignment.Center;
		// Not hit-testable, so presses go through to the TaskBar underneath, which the drag panel
		// needs in order to start a drag.
		progress.IsHitTestVisible = false;
		gantt.Children.Add(progress);
		ganttView.AddBarTexts(gantt, _bound, progress, style);
	}

	internal void DrawDeadline(GanttChartView ganttView, Grid gantt)
	{
		if (!_bound.Deadline.HasValue)
			return;

		var style = _bound.GetStyle(BarType.Deadline);
		var deadlinePoint = ganttView.GetPixelOffset(_bound.Deadline.Value);

		var deadline = new Rectangle { Width = 0, Height = style.BarHeight, HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Center };
		deadline.Tag = _bound;
		using (Bitmap btmp = style.GetBarBitmap((int) deadline.Width, (int) deadline.Height))
		{
			var src = btmp != null ? TimescaleHelper.ToImageSource(btmp) : null;
			// Puts a third of the marker image left of the deadline pixel: with point 300 and
			// bitmap width 12 the margin is 296.
			deadline.Margin = btmp != null ? new Thickness(deadlinePoint - btmp.Width / 3, 0, 0, 0) : new Thickness(deadlinePoint, 0, 0, 0);
			deadline.Width = src != null ? src.Width : 0;
			deadline.Fill = new ImageBrush {ImageSource = src};
			gantt.Children.Add(deadline);
			ganttView.AddBarTexts(gantt, _bound, deadline, style);
		}
	}

	protected override Geometry DefiningGeometry
	{
		// A plain rectangle of the current Width and Height at the origin; placement comes from
		// Margin, not from the geometry.
		get { return new RectangleGeometry(new Rect(new Size(Width, Height)), 0, 0); }
	}
}
