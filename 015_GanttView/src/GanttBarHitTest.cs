/*
 * Finds what part of a Gantt chart lies under a pointer position, working entirely inside the
 * constructor. It resolves the row and task from y, converts x to a date, then tests in a fixed
 * order: link line, deadline marker, the padded task bar, its progress, finish and start edges,
 * and finally the split segments. Each stage that decides the hit area returns early, so later
 * stages run only for plain body hits. Results are exposed through read-only properties, with -1
 * indices and a default hit area meaning nothing was hit.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using C1.GanttView;
using C1.WPF.FlexGrid;
using C1.WPF.GanttView;

internal class GanttBarHitTest
{
	private Row _row;

	private BarHitArea _hitArea;

	private BaseTask _task;

	private Rectangle _barRectangle;

	private double _progressWidth;

	/// <summary>
	/// Stays -1 when the y position maps to no row.
	/// </summary>
	private int _rowIndex = -1;

	/// <summary>
	/// Set only when a split segment other than the first is hit; otherwise -1.
	/// </summary>
	private int _segmentIndex = -1;

	private List<BaseTask> _reflectedTasks = new List<BaseTask>();

	private Predecessor _predecessor;

	private DateTime _hitDate;

	public Predecessor Predecessor
	{
		get
		{
			return _predecessor;
		}
		private set
		{
			_predecessor = value;
		}
	}

	public DateTime HitDate
	{
		get
		{
			return _hitDate;
		}
		private set
		{
			_hitDate = value;
		}
	}

	public int RowIndex => _rowIndex;

	public int SegmentIndex => _segmentIndex;

	public Row HitRow => _row;

	public BarHitArea Type
	{
		get
		{
			return _hitArea;
		}
		set
		{
			_hitArea = value;
		}
	}

	public BaseTask Task => _task;

	public Rectangle BarRectangle => _barRectangle;

	public double ProgressWidth => _progressWidth;

	internal GanttBarHitTest(GanttChartView view, double x, double y)
	{
		// The fixed x of 1.0 means only y decides the row here; x is handled separately below.
		_rowIndex = view.HitTest(new Point(1.0, y)).Row;
		if (_rowIndex >= 0 && view.Rows.Count > 0)
		{
			_row = view.Rows[_rowIndex];
		}
		if (_row != null)
		{
			_task = _row.DataItem as BaseTask;
		}
		// A zero scale would divide by zero, so HitDate then keeps its default value.
		if (view.PixelsPerDay != 0.0)
		{
			// With x 150, ScrollOriginOffset 50 and PixelsPerDay 20, the offset is 200 and the
			// date is 10 days after OriginDate.
			double offset = x + view.ScrollOriginOffset;
			HitDate = view.OriginDate.AddDays(offset / view.PixelsPerDay);
		}
		_progressWidth = 0.0;
		// Without a visible bar the hit area stays at its default and ProgressWidth at 0.
		if (_task == null || _task.HideBar)
		{
			return;
		}
		Predecessor = view.ChartLayout.GetPredecessorAtPoint(_rowIndex, x, y, view.ScrollPosition);
		// Turns y into a position inside the row by removing scroll, column header height and the
		// row's top.
		double rowY = y - view.ScrollPosition.Y - view.ColumnHeaders.ActualHeight - view.Rows[_rowIndex].Top;
		BarStyle style = _task.GetStyle(BarType.Deadline);
		if (_task.Deadline.HasValue)
		{
			double deadlineX = view.GetPixelOffset(_task.Deadline.Value);
			// The marker is hit within 6 pixels horizontally and inside a band of the deadline
			// style's BarHeight centred in the row; for row height 20 and BarHeight 10, rowY must
			// lie between 5 and 15.
			if (Math.Abs(x - deadlineX) < 6.0 && rowY > (view.Rows[_rowIndex].Height - style.BarHeight) / 2.0 && rowY < (view.Rows[_rowIndex].Height + style.BarHeight) / 2.0)
			{
				_hitArea = BarHitArea.Deadline;
			}
		}
		// The default enum value means no area yet, so a deadline hit wins over everything below.
		if (_hitArea != default(BarHitArea))
		{
			return;
		}
		BarType barType = _task.GetBarType();
		_barRectangle = view.GetBar(_row, _task, barType, _task.GetStyle(barType));
		// Unlike GetBar, this returns one rectangle per segment of a split task, plus their
		// styles.
		Rectangle[] bars = view.LayoutBars(_row, _task, barType, _task.GetStyle(barType), out BarStyle[] barStyles);
		// A task lacking start or finish is still tested when its duration is zero or more; a NaN
		// or negative duration ends here.
		if ((!_task.Start.HasValue || !_task.Finish.HasValue) && !(_task.Duration >= 0.0))
		{
			return;
		}
		// WPF Rectangle is a class, so this shares the object with _barRectangle and the 3-pixel
		// growth also affects the edge tests and BarRectangle.
		Rectangle rectangle = _barRectangle;
		rectangle.Width += 3.0;
		rectangle.Height += 3.0;
		List<BaseTask> reflectedSubtasks = new List<BaseTask>();
		// Subtasks flagged to show on this bar are gathered only when the layout produced styles.
		if (barStyles != null)
		{
			foreach (BaseTask item in _task.Subtasks)
			{
				if (item.ReflectOnSummary || item.ReflectOnGroup)
				{
					reflectedSubtasks.Add(item);
				}
			}
		}
		if (!(x > rectangle.Margin.Left) || !(x < rectangle.Margin.Left + rectangle.Width) || !(rowY > (view.Rows[_rowIndex].Height - rectangle.Height) / 2.0) || !(rowY < (view.Rows[_rowIndex].Height + rectangle.Height) / 2.0))
		{
			return;
		}
		bool isTaskBar = barType == BarType.AutoTask || barType == BarType.ManualTask || barType == BarType.DurationOnly || barType == BarType.InactiveTask;
		_progressWidth = view.GetCompletedWidth(_row, _task, barType);
		// Order matters: for a bar at left 100, width 80, progress 40, x 137 hits the progress
		// edge, x 178 the finish, x 103 the start and x 160 the body.
		if (isTaskBar && _barRectangle.Width > 4.0 && Math.Abs(x - _barRectangle.Margin.Left - _progressWidth) < 6.0)
		{
			_hitArea = BarHitArea.Inner;
		}
		else if (isTaskBar && Math.Abs(x - _barRectangle.Margin.Left - _barRectangle.Width) < 6.0)
		{
			_hitArea = BarHitArea.TaskFinish;
		}
		else if (isTaskBar && Math.Abs(x - _barRectangle.Margin.Left) < 6.0)
		{
			_hitArea = BarHitArea.TaskStart;
		}
		else if (!double.IsNaN(_task.Duration))
		{
			_hitArea = BarHitArea.Start;
		}
		// Only a plain body hit goes on to decide which segment was hit.
		if (_hitArea != BarHitArea.Start)
		{
			return;
		}
		for (int i = 0; i < bars.Length; i++)
		{
			// bar and bars[i] are the same object, so the shifted margin is also what the later
			// bars[i] check sees.
			Rectangle bar = bars[i];
			Thickness margin = bar.Margin;
			margin.Left -= 3.0;
			margin.Top -= 3.0;
			bar.Margin = margin;
			bar.Width += 3.0;
			bar.Height += 3.0;
			if (!(x > bar.Margin.Left) || !(x < bar.Margin.Left + bar.Width))
			{
				continue;
			}
			if (reflectedSubtasks.Count > 0)
			{
				// Segment 0 is the task's own bar, so segment i maps to reflected subtask i-1;
				// matches are collected without stopping.
				if (i > 0)
				{
					_reflectedTasks.Add(reflectedSubtasks[i - 1]);
				}
			}
			else
			{
				// The last segment's finish edge was already handled as TaskFinish, so only inner
				// segment ends give PartFinish.
				if (isTaskBar && Math.Abs(x - (bars[i].Margin.Left + bars[i].Width)) < 6.0 && i < bars.Length - 1)
				{
					_hitArea = BarHitArea.PartFinish;
					_barRectangle = bars[i];
					_segmentIndex = i;
					break;
				}
				// A hit in segment 0 stays a Start hit.
				if (i > 0)
				{
					_hitArea = BarHitArea.Part;
					_barRectangle = bars[i];
					_segmentIndex = i;
					break;
				}
			}
		}
	}
}
