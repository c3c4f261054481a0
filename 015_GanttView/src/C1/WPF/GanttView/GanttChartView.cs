/*
 * Maps dates to horizontal pixels for the chart half of a Gantt view and builds the bar rectangles
 * and bar captions that are drawn on that scale. RefreshTimescale sets the shared state: the
 * padded date range, pixels per day, an aligned origin date and the pixel gap between that origin
 * and the range start. GetPixelOffset, LayoutBars, GetCompletedWidth and FindNextTickDate all read
 * that state, and the bar methods call RefreshTimescale themselves when InvalidateLayout has
 * cleared the initialized flag. Link edits record the current left-edge date so that the next
 * refresh scrolls back to it. Vertical scrolling and selection are passed on to the companion task
 * grid.
 */
using C1.WPF;
using C1.WPF.FlexGrid;
using C1.WPF.Localization;
using C1.WPF.Schedule;
using C1.GanttView;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
namespace C1.WPF.GanttView
{
	internal class GanttChartView : GanttViewGrid
	{
		#region Internal members

		/// <summary>
		/// Set anew by every AttachGanttView call, with this chart passed to its constructor.
		/// </summary>
		internal PredecessorLinkRouter ChartLayout;
		internal DateTime TimescaleStart;
		internal DateTime TimescaleEnd;
		internal TimescaleUnits MinimumUnit;
		/// <summary>
		/// Visible tier with the finest unit, set by RefreshTimescale; it stays null when every
		/// visible tier uses Years, and then the TimescaleHelper unit functions are used in its
		/// place.
		/// </summary>
		internal ScaleTier DominantTier;
		/// <summary>
		/// Which tier DominantTier is: 0 for top, 1 for middle, 2 for bottom.
		/// </summary>
		private int m_minDateTierIndex;

		/// <summary>
		/// Pixels per day, the largest value any visible tier needs; zero until the first refresh,
		/// so date conversions that divide by it are guarded with a check for a positive value.
		/// </summary>
		private double m_pixelsPerDefaultUnit = 0;

		/// <summary>
		/// Start of the finest-unit item that contains TimescaleStart; pixel arithmetic is measured
		/// from this date.
		/// </summary>
		private DateTime m_minAlignedDate;

		/// <summary>
		/// Pixels from the aligned origin to TimescaleStart, subtracted so that TimescaleStart
		/// falls on pixel 0 of the column.
		/// </summary>
		private double m_firstTierXOffset;

		/// <summary>
		/// Tier item index of the aligned origin for units coarser than weeks; 0 for finer units.
		/// </summary>
		internal int TimescaleStartIndex;

		/// <summary>
		/// True once RefreshTimescale has run since the last InvalidateLayout; while it is false,
		/// bar layout and progress width refresh first.
		/// </summary>
		private bool m_init;
		/// <summary>
		/// Set by InvalidateLayout(true) and kept across later calls with false; consumed by
		/// RefreshTimescale to invalidate the task grid.
		/// </summary>
		private bool m_invalidate;
		private bool m_scroll;
		/// <summary>
		/// Once set by the first refresh, later refreshes keep the scroll position unless
		/// PendingScrollReset asks for a reset.
		/// </summary>
		private bool m_updating;

		/// <summary>
		/// When set, these replace the padded start and end that RefreshTimescale computes.
		/// </summary>
		private DateTime? m_exMinDate = null;
		private DateTime? m_exMaxDate = null;

		/// <summary>
		/// DateTime.MaxValue means no pending scroll target; any other value is used once by
		/// RefreshTimescale as the left-edge date and then reset.
		/// </summary>
		private DateTime m_internalMinDate = DateTime.MaxValue;

		/// <summary>
		/// Starts true so the first refresh scrolls to the start of the project range.
		/// </summary>
		internal bool PendingScrollReset = true;

		// estimates the pixels per day required by a tier with given settings
		internal double ComputeTierWidth(ScaleTier tier)
		{
			double width;
			TimescaleUnits tierUnits = tier.Units;
			switch (tierUnits)
			{
				case TimescaleUnits.Minutes:
					width = (double)tier.MinWidth * 24 * 60 / tier.Count;
					break;
				case TimescaleUnits.Hours:
					width = (double)tier.MinWidth * 24 / tier.Count;
					break;
				case TimescaleUnits.Days:
					width = (double)tier.MinWidth / tier.Count;
					break;
				case TimescaleUnits.Weeks:
					width = (double)tier.MinWidth / (tier.Count * 7);
					break;
				default:
					width = 0;
					DateTime date = TimescaleStart;
					// Despite the names, indexEnd holds the first item of the current span and
					// indexBegin the item after it.
					int indexBegin;
					int indexEnd = tier.GetTierItemIndex(date);
					DateTime tierEnd = tier.GetTierItem(indexEnd);
					// When TimescaleStart sits on an item boundary, the first span is the Count
					// items starting there; otherwise it is the Count items ending at the next
					// boundary.
					if (tierEnd == date)
						indexBegin = indexEnd + tier.Count;
					else
					{
						indexBegin = indexEnd + 1;
						indexEnd = indexBegin - tier.Count;
					}
					tierEnd = tier.GetTierItem(indexBegin);   // end of this scale tier
					// The shortest span in the range decides: MinWidth divided by its day count is
					// the largest pixels per day, so a 28-day month needs more pixels per day than
					// a 31-day one.
					while (date < TimescaleEnd)
					{
						int countOfDays = tier.CountDays(indexEnd, indexBegin);
						double pixelsPerDefaultUnit = (double)tier.MinWidth / countOfDays;
						if (width < pixelsPerDefaultUnit)
							width = pixelsPerDefaultUnit;
						indexEnd = indexBegin;
						date = tierEnd;
						indexBegin += tier.Count;
						tierEnd = tier.GetTierItem(indexBegin);
					}
					break;
			}
			return width;
		}

		/// <summary>
		/// Date at left edge of view.
		/// </summary>
		public DateTime LeftDate
		{
			get
			{
				// ScrollPosition.X is negative once scrolled right; with zero origin offset, X of
				// -200 and 20 pixels per day, the left edge is 10 days after the origin.
				return m_minAlignedDate.AddDays((m_firstTierXOffset - ScrollPosition.X) / m_pixelsPerDefaultUnit);
			}
		}

		/// <summary>
		/// Date at right edge of view.
		/// </summary>
		public DateTime RightDate
		{
			get
			{
				// Same conversion as LeftDate, moved right by the view's current rendered width.
				return m_minAlignedDate.AddDays((m_firstTierXOffset + ActualSize.Width - ScrollPosition.X) / m_pixelsPerDefaultUnit);
			}
		}

		/// <summary>
		/// Resulting view size.
		/// </summary>
		public Size ActualSize
		{
			get { return new Size(ActualWidth, ActualHeight); }
		}

		internal double ScrollOriginOffset
		{
			get { return m_firstTierXOffset; }
		}

		internal DateTime OriginDate
		{
			get { return m_minAlignedDate; }
		}
		
		internal DateTime ScrollAnchorDate
		{
			get { return m_internalMinDate; }
			set { m_internalMinDate = value; }
		}

		/// <summary>
		/// Adds succTask as a successor of predTask. The first step stores the current left-edge
		/// date so the next RefreshTimescale scrolls back to it instead of jumping.
		/// </summary>
		internal void LinkPredecessor(BaseTask predTask, BaseTask succTask)
		{
			if (m_pixelsPerDefaultUnit > 0)
			{
				m_internalMinDate = m_minAlignedDate.AddDays((m_firstTierXOffset - ScrollPosition.X) / m_pixelsPerDefaultUnit);
			}

			Predecessor pred = new Predecessor();
			pred.PredecessorTaskID = predTask.ID;
			Project project = View.Project;
			// When scheduling from the start, the successor is the task that moves. A manual
			// successor has its constraint cleared and is made Automatic while the link is added,
			// then returned to Manual.
			if (project.ScheduleFrom == ScheduleFrom.ProjectStart)
			{
				// The mode round trip through Automatic runs the task's mode handling on a manual
				// duration-only predecessor; the task ends in Manual either way.
				if (predTask.Mode == TaskMode.Manual && predTask.GetBarType() == BarType.DurationOnly)
				{
					predTask.Mode = TaskMode.Automatic;
					predTask.Mode = TaskMode.Manual;
				}

				if (succTask.Mode == TaskMode.Automatic)
				{
					succTask.Predecessors.Add(pred);
				}
				else
				{
					succTask.ConstraintType = ConstraintType.Default;
					succTask.ConstraintDate = null;
					succTask.Mode = TaskMode.Automatic;
					succTask.Predecessors.Add(pred);
					succTask.Mode = TaskMode.Manual;
				}
			}
			else
			{
				if (succTask.Mode == TaskMode.Manual && succTask.GetBarType() == BarType.DurationOnly)
				{
					succTask.Mode = TaskMode.Automatic;
					succTask.Mode = TaskMode.Manual;
				}

				if (predTask.Mode == TaskMode.Automatic)
				{
					succTask.Predecessors.Add(pred);
				}
				else
				{
					predTask.ConstraintType = ConstraintType.Default;
					predTask.ConstraintDate = null;
					predTask.Mode = TaskMode.Automatic;
					succTask.Predecessors.Add(pred);
					predTask.Mode = TaskMode.Manual;
				}
			}

			Invalidate();
		}

		/// <summary>
		/// Undoes LinkPredecessor: removes the link and puts back the constraint and the start or
		/// finish values saved before linking. It keeps the same left-edge date so the view does
		/// not jump.
		/// </summary>
		internal void RestoreLinkConstraints(BaseTask predTask, BaseTask succTask,
			ConstraintType predCT, DateTime? predCD, ConstraintType succCT, DateTime? succCD,
			DateTime? predStart, DateTime? predFinish, DateTime? succStart, DateTime? succFinish)
		{
			if (m_pixelsPerDefaultUnit > 0)
			{
				m_internalMinDate = m_minAlignedDate.AddDays((m_firstTierXOffset - ScrollPosition.X) / m_pixelsPerDefaultUnit);
			}

			foreach (Predecessor pred in succTask.Predecessors)
			{
				if (pred.PredecessorTaskID == predTask.ID)
				{
					succTask.Predecessors.Remove(pred);
					// Only the first link to predTask is removed, and the loop stops right after
					// the removal, so it does not go on enumerating the changed collection.
					break;
				}
			}

			Project project = View.Project;
			if (project.ScheduleFrom == ScheduleFrom.ProjectStart)
			{
				if (predTask.Mode == TaskMode.Manual && predTask.GetBarType() == BarType.DurationOnly)
				{
					predTask.Mode = TaskMode.Automatic;
					predTask.Mode = TaskMode.Manual;
					predTask.Start = predStart;
				}

				// A manual successor gets its saved constraint back, goes through the Automatic
				// mode round trip, and then has its saved start set again.
				if (succTask.Mode == TaskMode.Manual)
				{
					succTask.ConstraintType = succCT;
					succTask.ConstraintDate = succCD;
					succTask.Mode = TaskMode.Automatic;
					succTask.Mode = TaskMode.Manual;
					succTask.Start = succStart;
				}
			}
			else
			{
				if (succTask.Mode == TaskMode.Manual && succTask.GetBarType() == BarType.DurationOnly)
				{
					succTask.Mode = TaskMode.Automatic;
					succTask.Mode = TaskMode.Manual;
					succTask.Finish = succFinish;
				}

				// Mirror of the start-scheduled case: the manual predecessor gets its saved
				// constraint and finish back.
				if (predTask.Mode == TaskMode.Manual)
				{
					predTask.ConstraintType = predCT;
					predTask.ConstraintDate = predCD;
					predTask.Mode = TaskMode.Automatic;
					predTask.Mode = TaskMode.Manual;
					predTask.Finish = predFinish;
				}
			}

			Invalidate();
		}

		private Dictionary<CellRange, bool> m_customMergedRanges = new Dictionary<CellRange, bool>();

		/// <summary>
		/// Cleared on every InvalidateLayout.
		/// </summary>
		internal Dictionary<DateTime, bool> DirtyDates = new Dictionary<DateTime, bool>();

		/// <summary>
		/// Print copies skip the selection and mouse-wheel handlers, so they are never interactive.
		/// </summary>
		internal void InitializeGrid()
		{
			CellFactory = new GanttCellFactory2();
			MergeManager = new FullRangeMergeManager();

			if (!IsPrint)
			{
				SelectionChanging += OnSelectionChanging;
				AddHandler(MouseWheelEvent, new MouseWheelEventHandler(OnMouseWheelEvent));
			}
		}

		private void OnMouseWheelEvent(object sender, MouseWheelEventArgs e)
		{
			// Equals needs Control alone; Ctrl+Shift+wheel does not zoom. A positive delta (wheel
			// forward) zooms in.
			if (View != null && Keyboard.Modifiers.Equals(ModifierKeys.Control))
			{
				if (e.Delta > 0)
					View.ZoomIn();
				else
					View.ZoomOut();
			}
		}

		protected override void OnScrollPositionChanged(EventArgs e)
		{
			base.OnScrollPositionChanged(e);
			// Keeps the task grid vertically in step with the chart while leaving its horizontal
			// position alone; the check avoids setting an equal value.
			if (View.Grid.ScrollPosition.Y != ScrollPosition.Y)
			{
				View.Grid.ScrollPosition = new Point(View.Grid.ScrollPosition.X, ScrollPosition.Y);
			}
		}

		private void OnSelectionChanging(object sender, CellRangeEventArgs e)
		{
			// Outside sorting, the chart cancels its own selection change and applies the range to
			// the task grid instead, so rows are selected in the grid.
			if (!View.Sorting)
			{
				e.Cancel = true;
				View.Grid.Select(e.CellRange, false);
			}
		}

		/// <summary>
		/// Makes the bottom unit no coarser than the middle and the middle no coarser than the top.
		/// Middle is clamped first so bottom compares with the updated value: top Weeks, middle
		/// Months, bottom Years gives Weeks for all three.
		/// </summary>
		internal void SyncTierUnits()
		{
			ScaleTier bottomTier = View.Timescale.BottomTier;
			ScaleTier middleTier = View.Timescale.MiddleTier;
			ScaleTier topTier = View.Timescale.TopTier;

			if (middleTier.Units > topTier.Units)
				middleTier.Units = topTier.Units;
			if (bottomTier.Units > middleTier.Units)
				bottomTier.Units = middleTier.Units;
		}

		/// <summary>
		/// Returns the header height needed for the visible tiers: each adds DefaultHeaderHeight
		/// minus one, plus one pixel, so a header height of 20 with three tiers gives 58. With no
		/// visible tier the chart collapses and 1 is returned. It also clears the initialized flag
		/// through InvalidateLayout.
		/// </summary>
		internal double UpdateVisibilityAndHeight()
		{
			this.InvalidateLayout(false);
			double width = 0;
			var timescale = View.Timescale;
			if (timescale.TopTier.Visible)
			{
				width += (View.DefaultHeaderHeight - 1);
			}
			if (timescale.MiddleTier.Visible)
			{
				width += (View.DefaultHeaderHeight - 1);
			}
			if (timescale.BottomTier.Visible)
			{
				width += (View.DefaultHeaderHeight - 1);
			}

			this.Visibility = width > 0 ? Visibility.Visible : Visibility.Collapsed;
			return Math.Max(0, width + 1);
		}

		internal override void AttachGanttView(C1GanttView _gantt, bool attachEvents = false)
		{
			base.AttachGanttView(_gantt, attachEvents);
			ChartLayout = new PredecessorLinkRouter(this);

			// Before the first refresh, the chart gets exactly one column header column.
			if (!m_init)
			{
				this.ColumnHeaders.Columns.Clear();
				this.ColumnHeaders.Columns.Add(new Column());

				if (!IsPrint)
					SyncTierUnits();
			}
		}

		/// <summary>
		/// Linear search for the row bound to the task; an empty rectangle is returned when none is
		/// found.
		/// </summary>
		internal Rectangle GetBar(BaseTask task)
		{
			foreach (C1.WPF.FlexGrid.Row row in Rows)
			{
				if (row.DataItem == task)
				{
					var barType = task.GetBarType();
					return GetBar(row, task, barType, task.GetStyle(barType));
				}
			}

			return new Rectangle();
		}

		internal Rectangle GetBar(C1.WPF.FlexGrid.Row _row)
		{
			Rectangle ret = new Rectangle();

			// Returns an empty rectangle when there is no row or view, when the chart is hidden,
			// or when the row is not bound to a task.
			if ((_row == null) || (View == null) || (this.Visibility != Visibility.Visible))
				return ret;

			BaseTask task = _row.DataItem as BaseTask;

			if (task != null)
			{
				var barType = task.GetBarType();
				ret = GetBar(_row, task, barType, task.GetStyle(barType));
			}

			return ret;
		}

		/// <summary>
		/// Lays out with parts clipped, so a split task gives one whole-span bar, and returns the
		/// first rectangle, which is the task's own bar.
		/// </summary>
		internal Rectangle GetBar(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType, BarStyle _barstyle)
		{
			BarStyle[] _outBarStyle;	// ignored
			return LayoutBars(_row, task, _barType, _barstyle, true, out _outBarStyle)[0];
		}

		internal Rectangle[] LayoutBars(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType, BarStyle _barstyle, out BarStyle[] _outBarStyle)
		{
			return LayoutBars(_row, task, _barType, _barstyle, false, out _outBarStyle);
		}

		/// <summary>
		/// Refreshes the timescale when needed, then gives each rectangle left-only margins with
		/// left and vertically centered alignment so only Margin.Left places it.
		/// </summary>
		internal Rectangle[] LayoutBars(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType, BarStyle _barstyle, bool clipParts, out BarStyle[] _outBarStyle)
		{
			if (!m_init)
			{
				RefreshTimescale();
			}

			Rectangle[] rt = CreateBarRectangles(_row, task, _barType, _barstyle, clipParts, out _outBarStyle);

			_barstyle = _outBarStyle != null ? _outBarStyle[0] : _barstyle;
			for (int i = 0; i < rt.Length; ++i)
			{
				rt[i].Margin = new Thickness(rt[i].Margin.Left, 0, 0, 0);
				rt[i].HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				rt[i].VerticalAlignment = System.Windows.VerticalAlignment.Center;
			}

			return rt;
		}

		/// <summary>
		/// Returns the task's own rectangle first. Milestones give one centered rectangle. Unsplit
		/// tasks, or any task when clipParts is set, give one span rectangle followed by the bars
		/// of reflected subtasks, and _outBarStyle then holds one style per rectangle in the same
		/// order. Split tasks give one rectangle per part. In the milestone and parts cases
		/// _outBarStyle stays null.
		/// </summary>
		internal Rectangle[] CreateBarRectangles(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType, BarStyle _barstyle, bool clipParts, out BarStyle[] _outBarStyle)
		{
			_outBarStyle = null;
			List<Rectangle> rt = new List<Rectangle>();

			Rectangle rect = new Rectangle();

			rect.Width = 0;
			rect.Height = 0;
			rect.Height = _barstyle.BarHeight;

			bool addTopMargin = _barstyle.TopText1_ID != 0;
			bool addBottomMargin = _barstyle.BottomText1_ID != 0;

			if( _barType == BarType.ManualTask || _barType == BarType.AutoTask || _barType == BarType.DurationOnly )
			{
				BarStyle barStyleProgress = task.GetStyle(BarType.Progress);
				addTopMargin |= barStyleProgress.TopText1_ID != 0;
				addBottomMargin |= barStyleProgress.BottomText1_ID != 0;
			}

			Project project = View.Project;
			if ( _barType == BarType.Milestone || _barType == BarType.DurationOnlyMilestone || _barType == BarType.InactiveMilestone )
			{
				int _width = 0;

				// if end shape is not set getting width from start shape.
				int _shape = _barstyle.EndShape == 0 ? _barstyle.StartShape : _barstyle.EndShape;

				if (_shape > 0)
				{
					if (GanttBarResources.ShapeBitmaps[_shape] != null)
						_width = _barstyle.AdjustWidth(GanttBarResources.ShapeBitmaps[_shape].Width);
				}

				// A milestone goes at its finish, else its start, else the project start or finish
				// according to the scheduling direction.
				if (task.Finish.HasValue)
				{
					rect.Margin = new Thickness(GetPixelOffset(task.Finish.Value), 0, 0, 0);
				}
				else if (task.Start.HasValue)
				{
					rect.Margin = new Thickness(GetPixelOffset(task.Start.Value));
				}
				else if (project.ScheduleFrom == ScheduleFrom.ProjectStart)
				{
					rect.Margin = new Thickness(GetPixelOffset(project.GetProjectStart()));
				}
				else
				{
					rect.Margin = new Thickness(GetPixelOffset(project.GetProjectFinish()));
				}

				// Centers the shape on the date: finish at pixel 300 with a 12-pixel shape gives
				// left 294, width 12.
				rect.Margin = new Thickness(rect.Margin.Left - _width / 2.0, 0, 0, 0);
				rect.Width = _width;
				rt.Add( rect );
			}
			else if (task.Parts == null || clipParts)
			{
				// A duration-only bar has no dates of its own, so it is laid out for its duration
				// from the project start, or backward from the project finish with the left edge
				// moved back by the width.
				if (_barType == BarType.DurationOnly)
				{													
					if (project.ScheduleFrom == ScheduleFrom.ProjectStart)
					{										
						DateTime start = project.GetProjectStart();
						rect.Margin = new Thickness(GetPixelOffset(start));
						start = TimescaleHelper.GetFinish(task.Calendar, View.Schedule, start, task.Duration, task.DurationUnits);
						rect.Width = GetPixelOffset(start) - rect.Margin.Left;
					}
					else
					{						
						DateTime start = project.GetProjectFinish();
						rect.Margin = new Thickness(GetPixelOffset(start));
						start = TimescaleHelper.GetStart(task.Calendar, View.Schedule, start, task.Duration, task.DurationUnits);
						rect.Width = rect.Margin.Left - GetPixelOffset(start);
						rect.Margin = new Thickness(rect.Margin.Left - rect.Width, 0, 0, 0);
					}			
				}
				else
				{
					// With only a finish the bar has zero width at the finish; with neither date
					// it has zero width at pixel 0.
					if (task.Start.HasValue)
					{
						rect.Margin = new Thickness(GetPixelOffset(task.Start.Value));
					}

					if (task.Finish.HasValue)
					{
						if (task.Start.HasValue)
							rect.Width = GetPixelOffset(task.Finish.Value) - rect.Margin.Left;
						else
							rect.Margin = new Thickness(GetPixelOffset(task.Finish.Value));
					}
				}

				rt.Add( rect );

				List<BarStyle> curStyles = new List<BarStyle>();
				curStyles.Add(_barstyle);

				// Summary tasks of type SummaryTask2 gather ReflectOnGroup bars over all
				// descendants; others gather ReflectOnSummary bars from direct children.
				AddInheritedBars(_row, task, _barType, rect, rt, curStyles, task is SummaryTask2);
				_outBarStyle = curStyles.ToArray();
			}
			else
			{
				// process all the parts
				for (int i = 0; i < task.Parts.PartDates.Count; i += 2)
				{
					DateTime start = task.Parts.PartDates[i];
					DateTime finish = task.Parts.PartDates[i + 1];
					rect.Margin = new Thickness(GetPixelOffset(start), 0, 0, 0);
					rect.Width = GetPixelOffset(finish) - rect.Margin.Left;

					Rectangle occupyRect = new Rectangle();
					occupyRect.Width = rect.Width;
					occupyRect.Height = rect.Height;
					occupyRect.Margin = rect.Margin;

					rt.Add(occupyRect);
				}
			}

			return rt.ToArray();
		}

		internal Rectangle[] CreateBarRectangles(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType, BarStyle _barstyle, bool clipParts)
		{
			BarStyle[] _outBarStyle;	// ignored
			return CreateBarRectangles(_row, task, _barType, _barstyle, clipParts, out _outBarStyle);
		}

		/// <summary>
		/// Adds a faded bar for each subtask marked to show on its parent. Group mode recurses into
		/// every level, and summary mode looks only at direct children.
		/// </summary>
		private void AddInheritedBars(
			C1.WPF.FlexGrid.Row _row,
			BaseTask task,
			BarType _barType,
			Rectangle rect,
			List<Rectangle> rt,
			List<BarStyle> curStyles,
			bool forGroup)
		{
			foreach (BaseTask subtask in task.Tasks)
			{
				if ((subtask.ReflectOnSummary && !forGroup ||
				subtask.ReflectOnGroup && forGroup))
				{
					var barType = subtask.GetBarType();
					var style = subtask.GetStyle(barType);

					// Using a clone allows us to modify the style without changing the original style.
					var styleCloned = style.Clone();
					// Alpha is divided by three, so an opaque color (255) becomes 85.
					styleCloned.BarColor = Color.FromArgb((byte)(style.BarColor.A / 3), style.BarColor.R, style.BarColor.G, style.BarColor.B);
					styleCloned.StartShape = 0;
					// Start shapes are always removed; end shapes are kept only for milestones,
					// whose width comes from the shape.
					if (barType != BarType.Milestone)
					{
						styleCloned.EndShape = 0;
					}
					rt.Add(GetBar(_row, subtask, barType, styleCloned));
					curStyles.Add(styleCloned);
				}
				if (forGroup)
				{
					AddInheritedBars(_row, subtask, _barType, rect, rt, curStyles, forGroup);
				}
			}
		}

		/// <summary>
		/// Read in RefreshTimescale in place of the padded start; the new value applies from the
		/// next refresh.
		/// </summary>
		internal DateTime? MinDateOverride
		{
			get { return m_exMinDate; }
			set { m_exMinDate = value; }
		}
		internal DateTime? MaxDateOverride
		{
			get { return m_exMaxDate; }
			set { m_exMaxDate = value; }
		}

		internal double PixelsPerDay
		{
			get { return m_pixelsPerDefaultUnit; }
			set { m_pixelsPerDefaultUnit = value; }
		}

		internal DateTime MaxDate
		{
			get { return TimescaleEnd; }
		}
		internal DateTime MinDate
		{
			get { return TimescaleStart; }
		}
		internal TimescaleUnits MinUnit
		{
			get { return MinimumUnit; }
		}

		/// <summary>
		/// Returns the pixel width of the completed part of a bar, measured from its start. It is 0
		/// for bar types that show no progress and for NaN or zero duration or zero percent
		/// complete, and the full bar width at 100%.
		/// </summary>
		internal int GetCompletedWidth(C1.WPF.FlexGrid.Row _row, BaseTask task, BarType _barType)
		{
			if ( !(_barType == BarType.DurationOnly ||
				_barType == BarType.ManualTask ||
				_barType == BarType.AutoTask ||
				_barType == BarType.ProjectSummary ||
				_barType == BarType.SummaryTask ||
				_barType == BarType.InactiveSummary ||
				_barType == BarType.InactiveTask) ||
				(double.IsNaN(task.Duration) || task.Duration == 0 || task.PercentComplete == 0) )
				return 0;

			if (!m_init)
				RefreshTimescale();

			DateTime start;
			DateTime finish;

			if (_barType == BarType.DurationOnly)
			{
				Project project = View.Project;
				if (project.ScheduleFrom == ScheduleFrom.ProjectStart)
				{
					start = project.GetProjectStart();
					finish = TimescaleHelper.GetFinish(task.Calendar, View.Schedule, start, task.Duration, task.DurationUnits);
				}
				else
				{
					finish = project.GetProjectFinish();
					start = TimescaleHelper.GetStart(task.Calendar, View.Schedule, finish, task.Duration, task.DurationUnits);
				}
			}
			else
			{
				start = task.Start.Value;
				finish = task.Finish.Value;
			}

			int start_X = GetPixelOffset(start);
			if (task.PercentComplete == 1)
				return GetPixelOffset(finish) - start_X;

			// The progress date lies the working duration past the start; converting it clipped to
			// the task span keeps a date in a partial first or last item from snapping outside the
			// bar.
			DateTime progress = TimescaleHelper.GetFinish(task.Calendar, View.Schedule, start, task.GetWorkingDuration(), task.DurationUnits);
			return GetPixelOffset(progress, start, finish) - start_X >= 0 ? GetPixelOffset(progress, start, finish) - start_X : GetPixelOffset(progress, start, finish);
		}

		/// <summary>
		/// Estimates the length in days of the given number of scale tier items.
		/// </summary>
		/// <param name="unit">Scale tier item (year, month, etc).</param>
		/// <param name="count">The number of items in a time scale tier.</param>
		/// <returns>The approximate number of days.</returns>
		private static double _TierItemWidth(TimescaleUnits unit, int count)
		{
			switch (unit)
			{
				case TimescaleUnits.Minutes:
					return count / (double)(24 * 60);
				case TimescaleUnits.Hours:
					return count / (double)24;
				case TimescaleUnits.Days:
					return count;
				case TimescaleUnits.Weeks:
					return count * 7;
				case TimescaleUnits.ThirdsOfMonths:
					return count * 10.34;
				case TimescaleUnits.Months:
					return count * 31;
				case TimescaleUnits.Quarters:
					return count * 92;
				case TimescaleUnits.HalfYears:
					return count * 183;
				case TimescaleUnits.Years:
					return count * 366;
			}

			return 0;
		}

		/// <summary>
		/// Refreshes over the project's own minimum and maximum dates.
		/// </summary>
		internal void RefreshTimescale()
		{
			Project project = this.View.Project;
			DateTime minDate = project.GetMinDate();
			DateTime maxDate = project.GetMaxDate();

			RefreshTimescale(minDate, maxDate);
		}

		internal void InvalidateLayout(bool updateBounds)
		{
			// Repaints row 0 across all columns and forces the next layout call to refresh the
			// timescale; |= keeps an earlier request to invalidate the grid when a later call
			// passes false.
			this.Invalidate(new CellRange(0, 0, 0, this.Columns.Count - 1));

			DirtyDates.Clear();
			m_invalidate |= updateBounds;
			m_init = false;
		}

		/// <summary>
		/// Runs in four steps: finds the finest visible tier, pads the date range, picks pixels per
		/// day, and aligns the origin and sets the scroll. The order matters, since
		/// ComputeTierWidth reads TimescaleStart and TimescaleEnd, which are set before it runs.
		/// </summary>
		internal void RefreshTimescale(DateTime DateMin, DateTime DateMax)
		{
			C1GanttView view = View;
			Project project = view.Project;
			Timescale timescale = view.Timescale;

			// calculate finest timescale (and minimum width of tiers, by the way)
			double min_width;
			double _min_width = 10000;
			ScaleTier topTier, midTier, botTier;
			TimescaleUnits min_width_unit = TimescaleUnits.Years;
			TimescaleUnits min_unit = TimescaleUnits.Years;
			int minDateTierIndex = 0;

			// zero mean topTier, 1 mean midTier, 2 mean botTier.
			ScaleTier minDateTier = null;
			int min_count = 1;

			// bottom tier
			botTier = timescale.BottomTier;
			// Tiers are checked bottom, middle, top with strict comparisons, so on a tie the lower
			// tier wins. The finest unit and the shortest item span can come from different tiers:
			// bottom Days with Count 30 (30 days) and middle Weeks with Count 1 (7 days) give the
			// finest unit Days and the shortest span Weeks.
			if (botTier.Visible)
			{
				if (botTier.Units < min_unit)
				{
					min_unit = botTier.Units;
					minDateTier = botTier;
					minDateTierIndex = 2;
				}

				min_width = _TierItemWidth(botTier.Units, botTier.Count);
				if (min_width < _min_width)
				{
					min_width_unit = botTier.Units;
					min_count = botTier.Count;
					_min_width = min_width;
				}
			}

			// middle tier
			midTier = timescale.MiddleTier;
			if (midTier.Visible)
			{
				if (midTier.Units < min_unit)
				{
					min_unit = midTier.Units;
					minDateTier = midTier;
					minDateTierIndex = 1;
				}

				min_width = _TierItemWidth(midTier.Units, midTier.Count);
				if (min_width < _min_width)
				{
					min_width_unit = midTier.Units;
					min_count = midTier.Count;
					_min_width = min_width;
				}
			}

			// top tier
			topTier = timescale.TopTier;
			if (topTier.Visible)
			{
				if (topTier.Units < min_unit)
				{
					min_unit = topTier.Units;
					minDateTier = topTier;
					minDateTierIndex = 0;
				}

				min_width = _TierItemWidth(topTier.Units, topTier.Count);
				if (min_width < _min_width)
				{
					min_width_unit = topTier.Units;
					min_count = topTier.Count;
					_min_width = min_width;
				}
			}

			MinimumUnit = min_unit;
			DominantTier = minDateTier;
			m_minDateTierIndex = minDateTierIndex;

			// calculating range bounds
			DateTime minDate = DateMin;
			DateTime maxDate = DateMax;

			DateTime scrollDate = minDate;
			// Pads the range by 25 items of the shortest tier on each side and places the first
			// scroll position 5 items before the range start; with Days and Count 2 that is 50
			// days of padding and a start 10 days before.
			switch (min_width_unit)
			{
				case TimescaleUnits.Minutes:
					minDate = minDate.AddMinutes(-25 * min_count);
					maxDate = maxDate.AddMinutes(25 * (double)min_count);
					scrollDate = scrollDate.AddMinutes(-5 * min_count);
					break;
				case TimescaleUnits.Hours:
					minDate = minDate.AddHours(-25 * min_count);
					maxDate = maxDate.AddHours(25 * (double)min_count);
					scrollDate = scrollDate.AddHours(-5 * min_count);
					break;
				case TimescaleUnits.Days:
					minDate = minDate.AddDays(-25 * min_count);
					maxDate = maxDate.AddDays(25 * (double)min_count);
					scrollDate = scrollDate.AddDays(-5 * min_count);
					break;
				case TimescaleUnits.Weeks:
					minDate = minDate.AddDays(-175 * min_count);
					maxDate = maxDate.AddDays(175 * (double)min_count);
					scrollDate = scrollDate.AddDays(-35 * min_count);
					break;
				case TimescaleUnits.ThirdsOfMonths:
					minDate = minDate.AddDays(-250 * min_count);
					maxDate = maxDate.AddDays(250 * (double)min_count);
					scrollDate = scrollDate.AddDays(-51 * min_count);
					break;
				case TimescaleUnits.Months:
					minDate = minDate.AddMonths(-25 * min_count);
					maxDate = maxDate.AddMonths(25 * min_count);
					scrollDate = scrollDate.AddMonths(-5 * min_count);
					break;
				case TimescaleUnits.Quarters:
					minDate = minDate.AddMonths(-25 * 3 * min_count);
					maxDate = maxDate.AddMonths(25 * 3 * min_count);
					scrollDate = scrollDate.AddMonths(-5 * 3 * min_count);
					break;
				case TimescaleUnits.HalfYears:
					minDate = minDate.AddMonths(-25 * 6 * min_count);
					maxDate = maxDate.AddMonths(25 * 6 * min_count);
					scrollDate = scrollDate.AddMonths(-5 * 6 * min_count);
					break;
				case TimescaleUnits.Years:
					minDate = minDate.AddYears(-25 * min_count);
					maxDate = maxDate.AddYears(25 * min_count);
					scrollDate = scrollDate.AddYears(-5 * min_count);
					break;
			}

			// The padded length is kept so that an override max earlier than the start still gives
			// a range of the same length.
			double rangeDays = (maxDate - minDate).TotalDays;

			minDate = m_exMinDate.HasValue ?
				m_exMinDate.Value : new DateTime(minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, 0);
			TimescaleStart = minDate;

			maxDate = m_exMaxDate.HasValue ?
				m_exMaxDate.Value : new DateTime(maxDate.Year, maxDate.Month, maxDate.Day, maxDate.Hour, maxDate.Minute, 0);
			if (maxDate < minDate)
				maxDate = minDate.AddDays(rangeDays);
			TimescaleEnd = maxDate;

			// calculate horizontal scale
			double i;
			double pixelsPerDefaultUnit = 0;
			// top tier
			topTier = timescale.TopTier;
			if (topTier.Visible)
			{
				i = ComputeTierWidth(topTier);
				if (i > pixelsPerDefaultUnit)
					pixelsPerDefaultUnit = i;
			}

			// middle tier
			midTier = timescale.MiddleTier;
			if (midTier.Visible)
			{
				i = ComputeTierWidth(midTier);
				if (i > pixelsPerDefaultUnit)
					pixelsPerDefaultUnit = i;
			}

			// bottom tier
			botTier = timescale.BottomTier;
			if (botTier.Visible)
			{
				i = ComputeTierWidth(botTier);
				if (i > pixelsPerDefaultUnit)
					pixelsPerDefaultUnit = i;
			}

			m_pixelsPerDefaultUnit = pixelsPerDefaultUnit;

			// setting grid dimensions
			Columns[0].Width = new GridLength(maxDate.Subtract(minDate).TotalDays * pixelsPerDefaultUnit + 0.99999);

			int indexOfMinTierDate = 0;
			DateTime minAlignedDate = minDate;
			// Units coarser than weeks snap the origin to the start of the containing tier item;
			// hours, days and weeks are truncated to their start, and minutes keep minDate as it
			// is.
			if (min_unit > TimescaleUnits.Weeks)
			{
				if (DominantTier != null)
				{
					indexOfMinTierDate = DominantTier.GetTierItemIndex(minDate);
					minAlignedDate = DominantTier.GetTierItem(indexOfMinTierDate);
				}
				else
				{
					indexOfMinTierDate = TimescaleHelper.GetTierItemIndex(min_unit, minDate);
					minAlignedDate = TimescaleHelper.GetTierItem(min_unit, indexOfMinTierDate);
				}
			}
			else
			{
				minAlignedDate = minDate;
				switch (min_unit)
				{
					case TimescaleUnits.Hours:
						minAlignedDate = new DateTime(minAlignedDate.Year, minAlignedDate.Month, minAlignedDate.Day, minAlignedDate.Hour, 0, 0);
						break;
					case TimescaleUnits.Days:
						minAlignedDate = minAlignedDate.Date;
						break;
					case TimescaleUnits.Weeks:
						minAlignedDate = TimescaleHelper.GetFirstDayOfWeek(minAlignedDate, (int)view.CultureInfo.DateTimeFormat.FirstDayOfWeek);
						break;
				}
			}
			
			TimescaleStartIndex = indexOfMinTierDate;
			m_minAlignedDate = minAlignedDate;
			m_firstTierXOffset = 0;
			// With the origin a day before minDate at 20 pixels per day, the offset is 20, and
			// minDate lands on pixel 0.
			if (minAlignedDate < minDate)
			{
				m_firstTierXOffset = minDate.Subtract(minAlignedDate).TotalDays * pixelsPerDefaultUnit;
			}

			// grid dimensions has been just set
			m_init = true;

			// ScrollPosition

			if (m_internalMinDate < DateTime.MaxValue)
			{
				scrollDate = m_internalMinDate;
				m_internalMinDate = DateTime.MaxValue;
			}

			Point ScrPos = ScrollPosition;

			if (m_invalidate && !view.IsUpdating)
			{
				m_invalidate = false;
				view.Grid.Invalidate(true);
			}

			if (m_scroll)
			{
				m_scroll = false;
			}

			// Scroll is reset on the first refresh and whenever PendingScrollReset is set; other
			// refreshes keep the user's position.
			if (!m_updating || PendingScrollReset)
			{
				m_updating = true;
				PendingScrollReset = false;
				ScrPos.X = -GetPixelOffset(scrollDate);
				ScrollPosition = ScrPos;
			}
		}

		internal int GetPixelOffset(DateTime date)
		{
			return GetPixelOffset(date, DateTime.MinValue, DateTime.MaxValue);
		}

		/// <summary>
		/// Steps forward one finest-unit item at a time from start, clamped into the timescale,
		/// until the pixel offset reaches _xValue. It returns the first boundary at or past that
		/// pixel, or the first boundary at or past MaxDate when none reaches it.
		/// </summary>
		internal DateTime FindNextTickDate(DateTime start, double _xValue)
		{
			DateTime date = start;
			if (date < MinDate) date = MinDate;
			if (date > MaxDate) return MaxDate;

			while (date < MaxDate)
			{
				var timescaleUnit = MinimumUnit;
				if (timescaleUnit > TimescaleUnits.Weeks)
				{
					if (DominantTier != null)
					{
						int index = DominantTier.GetTierItemIndex(date);
						date = DominantTier.GetTierItem(index + 1);
					}
					else
					{
						int index = TimescaleHelper.GetTierItemIndex(timescaleUnit, date);
						date = TimescaleHelper.GetTierItem(timescaleUnit, index + 1);
					}
				}
				else
				{
					switch (timescaleUnit)
					{
						case TimescaleUnits.Minutes:
							date = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0).AddMinutes(1);
							break;
						case TimescaleUnits.Hours:
							date = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0).AddHours(1);
							break;
						case TimescaleUnits.Days:
							date = date.Date.AddDays(1);
							break;
						case TimescaleUnits.Weeks:
							date = TimescaleHelper.GetFirstDayOfWeek(date, (int)View.CultureInfo.DateTimeFormat.FirstDayOfWeek).AddDays(7);
							break;
					}
				}

				if (GetPixelOffset(date) >= _xValue)
					return date;
			}

			return date;
		}

		/// <summary>
		/// Not intended for use outside C1GanttView
		/// </summary>
		internal int GetPixelOffset(DateTime date, DateTime minDate, DateTime maxDate)
		{           
			if (date < minDate || date > maxDate)
            {
				return TimescaleHelper.CertainRound((date.Subtract(m_minAlignedDate).TotalDays * m_pixelsPerDefaultUnit - m_firstTierXOffset));
			}

			var view = View;
			var timescaleUnit = MinimumUnit;
			var start = date;
			var end = date;
			if( timescaleUnit > TimescaleUnits.Weeks )
			{
				if (DominantTier != null)
				{
					var itemIndex = DominantTier.GetTierItemIndex(date);
					start = DominantTier.GetTierItem(itemIndex);
					end = DominantTier.GetTierItem(itemIndex + 1);
				}
				else
				{
					int itemIndex = TimescaleHelper.GetTierItemIndex(timescaleUnit, date);
					start = TimescaleHelper.GetTierItem(timescaleUnit, itemIndex);
					end = TimescaleHelper.GetTierItem(timescaleUnit, itemIndex + 1);
				}
			}
			else
			{
				switch (timescaleUnit)
				{
					case TimescaleUnits.Minutes:
						start = new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
						end = start.AddMinutes(1);
						break;
					case TimescaleUnits.Hours:
						start = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
						end = start.AddHours(1);
						break;
					case TimescaleUnits.Days:
						start = date.Date;
						end = start.AddDays(1);
						break;
					case TimescaleUnits.Weeks:
						start = TimescaleHelper.GetFirstDayOfWeek(date, (int)view.CultureInfo.DateTimeFormat.FirstDayOfWeek);
						end = start.AddDays(7);
						break;
				}
			}

			if (start < minDate)
				start = minDate;
			if (end > maxDate)
				end = maxDate;

			int startPixel = TimescaleHelper.CertainRound((start.Subtract(m_minAlignedDate).TotalDays * m_pixelsPerDefaultUnit - m_firstTierXOffset));
			// A date within half a minute of its item start maps to the start pixel.
			if (date.Subtract(start).TotalMinutes < 0.5)
				return startPixel;	// if not clipped at the begin, we can return it now

			int endPixel = TimescaleHelper.CertainRound((end.Subtract(m_minAlignedDate).TotalDays * m_pixelsPerDefaultUnit - m_firstTierXOffset));
			// An item narrower than one pixel cannot be split, so its start pixel is returned.
			if (startPixel == endPixel)
				return startPixel;	// interval between begin and end is too small, no using in serious calculating

			// clipping data is found, interval begin-end is properly set. Aligning to bar or not
			var schedule = view.Schedule;
			// With Days as the unit, a date after the last working hour of its day snaps to the
			// next day's pixel, and one before the first working hour snaps to its own day's
			// start; otherwise the midpoint is used, so pixels 100 and 121 give 110.
			if (!schedule.IsAnyWorkTimeInInterval(date, end)) // check if at least small portion of working time is in the day tail
				return endPixel; // no working time in day tail, we must align to the end of day

			if (!schedule.IsAnyWorkTimeInInterval(start, date))
				return startPixel; // no working time in day head, we must align to the beginning of day

			return (startPixel + endPixel) / 2;	// otherwise align to neither
		}

		/// <summary>
		/// Builds a caption from two column fields, shown as "primary (secondary)" through a
		/// localizable format, or as primary alone when secondary is empty. An empty primary gives
		/// no text when the second column is DurationUnits or the first id is 0; otherwise the
		/// format still runs with an empty primary.
		/// </summary>
		private string GetText(BaseTask task, int _Column1, int _Column2)
		{
			string primary = GetFieldValue(task, _Column1);
			string secondary = GetFieldValue(task, _Column2);

			if(primary.Length == 0)
			{
				TaskProperty columnProperty = GetColumnProperty(_Column2);
				if (columnProperty == TaskProperty.DurationUnits || _Column1 == 0)
				{
					return "";
				}
			}

			if( secondary.Length == 0 )
				return primary;

			return string.Format(C1Localizer.GetString("BarStylesDilaog", "Text_BarTextFormat", "{0} ({1})"), primary, secondary);
		}

		/// <summary>
		/// Returns None for ids that do not resolve to a task property column, such as custom
		/// fields.
		/// </summary>
		private TaskProperty GetColumnProperty(int columnPropertyId)
		{
			TaskPropertyColumn tpc = TimescaleHelper.GetColumn(columnPropertyId, View) as TaskPropertyColumn;
			if (tpc != null)
				return tpc.Property;
			return TaskProperty.None;
		}

		/// <summary>
		/// Returns the task's value in the given column as display text, with enum values as
		/// localized names and dates formatted with the schedule's date format. Any column,
		/// property or value the switch does not handle gives an empty string.
		/// </summary>
		private string GetFieldValue(BaseTask task, int column)
		{
			string ret = string.Empty;
			BaseColumn baseColumn = TimescaleHelper.GetColumn(column, View);
			if (baseColumn != null)
			{
				CultureInfo info = View.CultureInfo;

				if (baseColumn is TaskPropertyColumn)
				{
					TaskPropertyColumn tpc = baseColumn as TaskPropertyColumn;

					switch (tpc.Property)
					{
						case TaskProperty.Duration:
							return task.Duration.ToString(info);
						case TaskProperty.DurationUnits:
							switch (task.DurationUnits)
							{
								case DurationUnits.Days:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "DurationUnits_Days", "Days", null);
								case DurationUnits.Hours:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "DurationUnits_Hours", "Hours", null);
								case DurationUnits.Minutes:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "DurationUnits_Minutes", "Minutes", null);
								case DurationUnits.Months:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "DurationUnits_Months", "Months", null);
								case DurationUnits.Weeks:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "DurationUnits_Weeks", "Weeks", null);
							}
							break;
						case TaskProperty.Start:
							return FormatValue(task.Start, View.Schedule.GetDateTimeFormat(), info);
						case TaskProperty.Finish:
							return FormatValue(task.Finish, View.Schedule.GetDateTimeFormat(), info);
						case TaskProperty.ConstraintType:
							switch (task.ConstraintType)
							{
								case ConstraintType.Default:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_Default", "Default", null);
								case ConstraintType.FinishNoEarlierThan:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_FinishNoEarlierThan", "Finish No Earlier Than", null);
								case ConstraintType.FinishNoLaterThan:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_FinishNoLaterThan", "Finish No Later Than", null);
								case ConstraintType.MustFinishOn:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_MustFinishOn", "Must Finish On", null);
								case ConstraintType.MustStartOn:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_MustStartOn", "Must Start On", null);
								case ConstraintType.StartNoEarlierThan:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_StartNoEarlierThan", "Start No Earlier Than", null);
								case ConstraintType.StartNoLaterThan:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "ConstraintType_StartNoLaterThan", "Start No Later Than", null);
							}
							break;
						case TaskProperty.ConstraintDate:
							return FormatValue(task.ConstraintDate, View.Schedule.GetDateTimeFormat(), info);
						case TaskProperty.Calendar:
							CustomCalendar calendar = task.Calendar;
							if (calendar != null)
								return calendar.Name;
							break;
						case TaskProperty.ResourceNames:
							return task.ResourceNames;
						case TaskProperty.Predecessors:
							return task.GridPredecessors;
						case TaskProperty.PercentComplete:
							Stringer stringer = new Stringer();
							return stringer.ConvertToString(task.PercentComplete);
						case TaskProperty.Mode:
							switch (task.Mode)
							{
								case TaskMode.Automatic:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskMode_Automatic", "Automatic", null);
								case TaskMode.Manual:
									return C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskMode_Manual", "Manual", null);
							}
							break;
						case TaskProperty.Name:
							return task.Name;
						case TaskProperty.Deadline:
							return FormatValue(task.Deadline, View.Schedule.GetDateTimeFormat(), info);
						case TaskProperty.Notes:
							return task.Notes;
					}
				}
				else if (baseColumn is CustomFieldColumn)
				{
					CustomFieldColumn fieldColumn = (CustomFieldColumn)baseColumn;
					// Custom fields are formatted with the format set on their column.
					object value = task.GetFieldValue(fieldColumn.Name, null);
					return FormatValue(value, fieldColumn.Format, info);
				}
			}
			return ret;
		}

		private TextBlock GenerateText(string text)
		{
			TextBlock textBlock = new TextBlock()
			{
				HorizontalAlignment = HorizontalAlignment.Left,
				VerticalAlignment = VerticalAlignment.Center,
				Text = text,
				FontFamily = View.BarTextFontFamily,
				FontSize = View.BarTextFontSize,
				FontWeight = View.BarTextFontWeight
			};

			// The measured size is stored on the TextBlock so callers can place it by Width and
			// Height before WPF layout has run.
			Size size = TimescaleHelper.MeasureTextSize(text, View.BarTextFontFamily, View.BarTextFontSize, View.BarTextFontWeight);
			textBlock.Width = size.Width;
			textBlock.Height = size.Height;

			return textBlock;
		}

		/// <summary>
		/// Null gives an empty string. A non-empty format applies only to IFormattable values and
		/// uses the given culture; other values, or an empty format, fall back to plain ToString.
		/// </summary>
		internal string FormatValue(object value, string format, CultureInfo info)
		{
			if (value != null)
			{
				if (format.Length > 0)
				{
					IFormattable formattable = value as IFormattable;
					if (formattable != null)
					{
						return formattable.ToString(format, info);
					}
				}
				return value.ToString();
			}
			return string.Empty;
		}

		/// <summary>
		/// Adds up to four captions around the bar, placed by margins inside the given grid.
		/// AdjustBounds first changes the rectangle passed in by reference according to the style,
		/// and the captions are positioned against that adjusted rectangle.
		/// </summary>
		internal void AddBarTexts(System.Windows.Controls.Grid _objects, BaseTask task, Rectangle _rect, BarStyle _barstyle)
		{
			_barstyle.AdjustBounds(ref _rect);

			string text = GetText(task, _barstyle.LeftText1_ID, _barstyle.LeftText2_ID);
			if (text.Length > 0)
			{
				TextBlock leftText = GenerateText(text);
				// The left caption ends 8 pixels before the bar, and the right caption starts 8
				// pixels after the bar's right end.
				leftText.Margin = new Thickness(_rect.Margin.Left - leftText.Width - 8, 0, 0, 0);
				_objects.Children.Add(leftText);
			}

			text = GetText(task, _barstyle.RightText1_ID, _barstyle.RightText2_ID);
			if (text.Length > 0)
			{
				TextBlock rightText = GenerateText(text);
				rightText.Margin = new Thickness(_rect.Margin.Left + _rect.Width + 8, 0, 0, 0);
				_objects.Children.Add(rightText);
			}

			text = GetText(task, _barstyle.TopText1_ID, _barstyle.TopText2_ID);
			if (text.Length > 0)
			{
				TextBlock topText = GenerateText(text);
				// Top and bottom captions are centered on the bar: a 40-pixel bar at 100 with a
				// 60-pixel caption puts the caption at 90, centered at 120. They sit 18 pixels
				// above or 20 pixels below the bar.
				topText.Margin = new Thickness(_rect.Margin.Left - (topText.Width - _rect.Width) / 2, -(topText.Height) - 18, 0, 0);
				_objects.Children.Add(topText);
			}

			text = GetText(task, _barstyle.BottomText1_ID, _barstyle.BottomText2_ID);
			if (text.Length > 0)
			{
				TextBlock bottomText = GenerateText(text);
				bottomText.Margin = new Thickness(_rect.Margin.Left - (bottomText.Width - _rect.Width) / 2, _rect.Height + 20, 0, 0);
				_objects.Children.Add(bottomText);
			}
		}

		#endregion
	}
}
