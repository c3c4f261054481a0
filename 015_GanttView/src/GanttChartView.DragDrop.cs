/*
 * Turns mouse gestures on the chart's task rows into scheduling commands. A left-button press
 * hit-tests the bar and picks a drag mode: move, stretch left or right, change progress, move the
 * deadline, or create a task. It then seeds _start and _finish and hooks the Marquee drag events.
 * Each Dragging event recomputes the candidate dates from pixel offsets and shows them in a
 * DragNotification, and DragFinished runs the matching command. A mostly vertical drag from a
 * bar's start switches to drawing a link arrow. Mouse-up, unload and drag completion all end in
 * Dispose, which unhooks the handlers so the next press starts fresh. A timer scrolls the chart
 * while the pointer is past either edge.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Timers;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using BaseTask = C1.GanttView.BaseTask;
using CalendarException = C1.GanttView.CalendarException;
using SplitTaskCommand = C1.GanttView.SplitTaskCommand;
using ScheduleFrom = C1.GanttView.ScheduleFrom;

internal class TaskDragPanel : StackPanel, IDisposable
{
	/// <summary>
	/// The chart whose view, scroll position and PixelsPerDay turn pixel offsets into dates.
	/// </summary>
	internal GanttChartView ChartView;
	/// <summary>
	/// Task under the press; later replaced by the Tag of the pressed bar when there is one.
	/// </summary>
	internal BaseTask task;

	private BarType _type;
	private readonly DragNotification _notification = new DragNotification();
	private readonly Marquee _marquee = new Marquee();

	/// <summary>
	/// Candidate start and finish, updated on each Dragging event and passed to the command when
	/// the drag finishes.
	/// </summary>
	internal DateTime _start;
	internal DateTime _finish;
	/// <summary>
	/// Anchor date of a task being created; dragging right moves the finish away from it, and
	/// dragging left moves the start.
	/// </summary>
	private DateTime _original;
	private DateTime _deadline;
	internal FrameworkElement dragBar;
	/// <summary>
	/// Finish at the moment of the press; GoRight adds the pointer's movement to it, so each event
	/// measures from the same base.
	/// </summary>
	private DateTime _oldFinish;
	private readonly Timer _timer = new Timer();
	/// <summary>
	/// Scroll step per tick: +10 while the pointer is left of the chart, -10 while it is right of
	/// it.
	/// </summary>
	private double _currOffset;
	/// <summary>
	/// Press position relative to the pressed element, set in Marquee_DragStart_Event.
	/// </summary>
	private Point _downPoint;
	private Line _creationConnector;
	/// <summary>
	/// Press position relative to this panel; starts the link line and is the base for GoRight
	/// offsets.
	/// </summary>
	private Point _creationConnectorStart;
	/// <summary>
	/// Set once a move has gone at least 3 pixels, or as soon as a create drag moves. While set,
	/// the mouse-move cursor updates stop and the switch to link mode is blocked.
	/// </summary>
	private bool _allowDrop;
	/// <summary>
	/// True only when the press was on a bar's start or a part, the cases that may turn into a link
	/// drag; cleared once the link line exists.
	/// </summary>
	private bool _lineDrawn;
	/// <summary>
	/// Hit result at the press; DragComplete reads its Type and SegmentIndex to choose between
	/// whole-task and part commands.
	/// </summary>
	private GanttBarHitTest _curHit;
	/// <summary>
	/// Progress value worked out during a Size drag and applied in DragComplete.
	/// </summary>
	private double _newDuration;

	internal TaskDragPanel(GanttChartView view)
	{
		ChartView = view;

		PreviewMouseLeftButtonDown += TaskMousePreviewLeftButtonDown;
		MouseMove += TaskMouseMove;
		MouseLeftButtonUp += TaskMouseLeftButtonUp;
		// The argument is passed as null because the handler never reads it; this ends the drag
		// and releases the hooks if the panel unloads mid-drag.
		Unloaded += (sender, e) => TaskMouseLeftButtonUp(sender, null);
	}

	private void TaskMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
	{
		if (ChartView.View == null || ChartView.View.ReadOnly)
			return;
		if (Cursor == GanttBarResources.CreateTaskCursor || Cursor == GanttBarResources.AddLinkCursor)
			Cursor = Cursors.Arrow;

		// Calls SetCaptureControl with no arguments and removes any unfinished link line before
		// Dispose unhooks the events.
		_marquee.SetCaptureControl();
		_marquee.Layer.Children.Remove(_creationConnector);
		_allowDrop = false;
		Dispose();

	}

	private void TaskMouseMove(object sender, MouseEventArgs e)
	{
		if (ChartView.View.ReadOnly || _allowDrop)
			return;
		// The hit test takes the X coordinate adjusted by the horizontal scroll position, the same
		// as the press and drop handlers do.
		var hitInfo = new GanttBarHitTest(ChartView, e.GetPosition(ChartView).X - ChartView.ScrollPosition.X, e.GetPosition(ChartView).Y);
		if (ChartView.View.IsInSplitMode)
		{
			Cursor = GanttBarResources.SplitTaskCursor;
			return;
		}
		// Matches the hit-area-to-mode mapping in the press handler, so the cursor shows what a
		// press there would do.
		switch (hitInfo.Type)
		{
			case BarHitArea.Start:
			case BarHitArea.Deadline:
			case BarHitArea.Part:
				Cursor = GanttBarResources.MoveTaskCursor;
				break;
			case BarHitArea.Inner:
				Cursor = GanttBarResources.ChangePercentCursor;
				break;
			case BarHitArea.TaskStart:
				Cursor = GanttBarResources.StretchLeftCursor;
				break;
			case BarHitArea.TaskFinish:
			case BarHitArea.PartFinish:
				Cursor = GanttBarResources.StretchRightCursor;
				break;
			default:
				Cursor = Cursors.Arrow;
				break;
		}
	}

	private void TaskMousePreviewLeftButtonDown(object sender, MouseButtonEventArgs e)
	{
		if (ChartView.View.ReadOnly)
			return;
		var hitInfo = new GanttBarHitTest(ChartView, e.GetPosition(ChartView).X - ChartView.ScrollPosition.X, e.GetPosition(ChartView).Y);
		_lineDrawn = false;
		_curHit = hitInfo;
		if (ChartView.View.IsInSplitMode)
		{
			// HowFarIn above -1 means the clicked date falls inside the task. Split mode ends
			// after one click whether or not a split happened.
			if (hitInfo.Task != null && hitInfo.Task.HowFarIn(hitInfo.HitDate) > -1)
				new SplitTaskCommand(ChartView.View, hitInfo.Task, hitInfo.HitDate, 1)
					.Execute();
			ChartView.View.IsInSplitMode = false;
			ChartView.View.UpdateView();
			return;
		}

		// Hit areas not listed, such as Finish, leave Default, which matters only for the create
		// path below.
		var dragFrom = DragMode.Default;
		switch (hitInfo.Type)
		{
			case BarHitArea.Deadline:
				dragFrom = DragMode.DeadLine;
				break;
			case BarHitArea.Start:
			case BarHitArea.Part:
				dragFrom = DragMode.Move;
				break;
			case BarHitArea.Inner:
				dragFrom = DragMode.Size;
				break;
			case BarHitArea.TaskStart:
				dragFrom = DragMode.GoLeft;
				break;
			case BarHitArea.TaskFinish:
			case BarHitArea.PartFinish:
				dragFrom = DragMode.GoRight;
				break;
		}

		task = hitInfo.Task;
		// A hit on the Finish area is treated as a milestone marker; with no start or finish set,
		// it is the only way to reach task creation.
		var isMilestone = hitInfo.Type == BarHitArea.Finish;
		var startSet = task.Start.HasValue;
		var finishSet = task.Finish.HasValue;

		// if clicked twice -> show dialog
		if (e.ClickCount == 2 && !ChartView.IsReadOnly)
		{
			if (hitInfo.Predecessor != null)
				ChartView.View.ShowLinkDialog(hitInfo.Predecessor);
			else if (!(task is SummaryTask2) && !(task is BlankTask))
			{
				if (hitInfo.Type.Equals(BarHitArea.Deadline)) ChartView.View.ShowTaskInfoDialog(TaskInfoKind.Calendar);
				else ChartView.View.ShowTaskInfoDialog(TaskInfoKind.Default);
			}
			e.Handled = true;
			return;
		}

		// Since && binds tighter than ||, summary tasks always return. Otherwise the drag goes on
		// only for a TaskBar, for a Rectangle when the task has a deadline or the hit is on a
		// finish or part, or for an unscheduled milestone hit whose row element is present.
		if (!(isMilestone && !startSet && !finishSet && this.Children[hitInfo.RowIndex] != null)
			&& !(e.OriginalSource is TaskBar)
			&& (!(e.OriginalSource is Rectangle) ||
				(!task.Deadline.HasValue && hitInfo.Type != BarHitArea.TaskFinish && hitInfo.Type != BarHitArea.Part && hitInfo.Type != BarHitArea.PartFinish))
			|| task.Summary
			)
			return;

		// The marquee needs these handlers for each drag; Dispose removes every one of them, so
		// they are not added twice on the next press.
		_marquee.EnableDragging(this, true);
		_marquee.MarqueeShowingRestriction = 3;
		_marquee.DragStart += Marquee_DragStart_Event;
		_marquee.Dragging += Marquee_Dragging_Event;
		_marquee.DragFinished += Marquee_DragComplete_Event;
		_marquee.AutoScrollCanceled += EndAutoScroll;
		_marquee.AutoScrollRequested += CheckAutoScroll;
		_marquee.MarqueeColor = ChartView.View.MarqueeColor;
		_marquee.Layer.LostMouseCapture += Marquee_CaptureLost_Event;
		if (e.OriginalSource is TaskBar)
		{
			dragBar = e.OriginalSource as TaskBar;
			task = dragBar.Tag as BaseTask;
			_marquee.SetCaptureControl(dragBar, dragFrom, ModifierKeys.None, true);
			_marquee.SetTriggerData(dragBar, e);
		}
		else if (e.OriginalSource is Rectangle)
		{
			dragBar = e.OriginalSource as Rectangle;
			task = dragBar.Tag as BaseTask;
			_marquee.SetCaptureControl(dragBar, dragFrom, ModifierKeys.None, true);
			_marquee.SetTriggerData(dragBar, e);

		}
		else
		{
			// No bar was pressed, so the drag creates a task, captured on the row's element in
			// this panel.
			Cursor = GanttBarResources.CreateTaskCursor;
			dragFrom = DragMode.Create;
			_marquee.SetCaptureControl(this.Children[hitInfo.RowIndex], dragFrom, ModifierKeys.None, true);
		}

		if (dragFrom == DragMode.Create)
		{
			// start creating a task
			var mousePosition = e.GetPosition(ChartView);
			// Turns the pointer into a date: an offset of 240 pixels at 24 PixelsPerDay gives
			// OriginDate plus 10 days, which is then snapped to the chart's smallest unit.
			var offset = mousePosition.X - ChartView.ScrollPosition.X + ChartView.ScrollOriginOffset;

			var newDate = ChartView.OriginDate.AddDays(offset / ChartView.PixelsPerDay);
			var sched = task.Project.ScheduleFrom;
			newDate = task.SetToTaskGranularity(newDate, TimescaleHelper.ToEnumDurationUnit(ChartView.MinUnit));

			// With no date on the scheduling side, both ends start at the clicked date. Otherwise
			// the fixed side keeps the task's date and the other end moves, clamped so finish
			// never comes before start.
			if ((sched == ScheduleFrom.ProjectStartDate && !task.Start.HasValue) || 
				(sched == ScheduleFrom.ProjectFinishDate && !task.Finish.HasValue))
			{
				_start = newDate;
				_finish = newDate;
			}
			else if (sched == ScheduleFrom.ProjectStartDate)
			{
				_finish = newDate;
				_start = (DateTime) task.Start;
				if (_finish < _start) _finish = _start;
			}
			else
			{
				_start = newDate;
				_finish = (DateTime) task.Finish;
				if (_start > _finish) _start = _finish;
			}
			_original = _start;
		}
		else
		{
			// drag an existing task
			_type = task.GetBarType();
			// Duration-only bars have no dates, so their span is rebuilt from the view's min date
			// forward, or from its max date backward, using the task's duration.
			if (_type == BarType.DurationOnly || _type == BarType.DurationOnlyMilestone)
			{
				var project = task.Project;
				if (project.ScheduleFrom == ScheduleFrom.ProjectStartDate)
				{
					_start = project.GetViewMinDate();
					_finish = TimescaleHelper.GetFinish(task.Calendar, project.View.Schedule, _start, task.Duration, task.DurationUnits);
					_oldFinish = _finish;
				}
				else
				{
					_finish = project.GetViewMaxDate();
					_start = TimescaleHelper.GetStart(task.Calendar, project.View.Schedule, _finish, task.Duration, task.DurationUnits);
					_oldFinish = _finish;
				}
			}
			else
			{
				// PartDates holds start/finish pairs, so segment k uses indices 2k and 2k+1;
				// segment 1 uses indices 2 and 3.
				var part = hitInfo.SegmentIndex * 2;
				if (hitInfo.Type == BarHitArea.Part || hitInfo.Type == BarHitArea.PartFinish)
				{
					_start = task.Parts.PartDates[part];
					_finish = task.Parts.PartDates[part + 1];
					_oldFinish = _finish;
				}
				else
				{
					// Missing dates fall back to today so the drag arithmetic has something to
					// start from.
					_start = task.Start.HasValue ? (DateTime)task.Start : DateTime.Today;
					_finish = task.Finish.HasValue ? (DateTime)task.Finish : DateTime.Today;
					_oldFinish = _finish;
				}

			}
			if (hitInfo.Type == BarHitArea.Start || hitInfo.Type == BarHitArea.Part)
			{
				Cursor = GanttBarResources.MoveTaskCursor;
				// Only start or part hits may later turn into a link drag.
				_lineDrawn = true;
			}
		}
		// change notifiaction text
		string text;
		// Heading for the drag notification: "Create Task" for a task not yet initialized,
		// otherwise the task name, or "Unnamed", in a milestone, deadline or task format.
		if (!task.Initialized)
			text = C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "GanttView_CreateTask", "Create Task", null);
		else
		{
			text = task.Name.Length > 0 ? task.Name : C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "GanttView_UnnamedTaskBrief", "Unnamed", null);
			if (_type == BarType.Milestone || _type == BarType.DurationOnlyMilestone)
				text = String.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "GanttView_MarqueeMilestoneTitle", "Milestone: {0}", null), text);
			else if (dragFrom == DragMode.DeadLine)
				text = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Deadline", "DeadLine", null);
			else
				text = String.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "GanttView_MarqueeTaskTitle", "Task: {0}", null), text);
		}
		_notification.SetHeaderText(text);

		//hide/show notification based on cursor mode
		if (dragFrom == DragMode.Size)
			_notification.ForceShowMoveRow(this, BarType.Progress);
		else if (dragFrom == DragMode.DeadLine)
			_notification.ForceShowMoveRow(this, BarType.Deadline);
		else
			_notification.ForceShowMoveRow(this, _type);
		// Placed half the bar's width to the left; left out when creating, since that case is
		// shown in Marquee_DragStart_Event.
		if (dragFrom != DragMode.Create && ChartView.View.Grid.ActiveEditor == null)	// no notification for the barEditor
			_notification.Show(-dragBar.Width / 2, -10);

	}

	private void Marquee_CaptureLost_Event(object sender, MouseEventArgs e)
	{
		if (_timer != null)
			_timer.Enabled = false;
		if (_notification != null)
			_notification.Hide();
	}

	private void CheckAutoScroll(object sender, DragEventArgs args)
	{
		var pos = args.GetPosition(ChartView).X;
		if (_timer != null)
		{
			// Starts scrolling when the pointer is left of the chart or within 17 pixels of its
			// right edge, and stops once it is back inside.
			if (pos < 0 || pos > ChartView.ActualWidth - 17)
			{
				_currOffset = pos < 0 ? 10 : -10;
				_timer.Enabled = true;
			}
			else _timer.Enabled = false;
		}
	}

	private void EndAutoScroll(object sender, DragEventArgs args)
	{
		if (_timer != null)
			_timer.Enabled = false;
	}

	private void Marquee_Dragging_Event(object sender, DragEventArgs args)
	{
		// mousePos is relative to the dragged element, current to the drag container, and
		// ganttCurrent is this panel's origin in the marquee layer, used to convert Y values for
		// the link line.
		var mousePos = args.GetPosition(args.DragStartObject);
		var current = args.GetPosition(args.Container);
		var ganttCurrent = C1.WPF.Extensions.C1TransformToVisual(this, _marquee.Layer).Transform(default(Point));
		// Link mode starts when the pointer moves under 3 pixels sideways but at least half the
		// bar's height vertically; with a 16-pixel bar, an 8-pixel drop with 1 pixel of drift
		// qualifies. DragPoint becomes Arrow for the rest of the drag.
		if (_lineDrawn && !_allowDrop && Math.Abs(mousePos.X - _downPoint.X) < 3 && Math.Abs(mousePos.Y - _downPoint.Y) >= dragBar.Height / 2)
		{
			_creationConnector = new Line
									{
										X1 = _creationConnectorStart.X,
										Y1 = _creationConnectorStart.Y + ganttCurrent.Y,
										X2 = _creationConnectorStart.X,
										Y2 = _creationConnectorStart.Y + ganttCurrent.Y,
										StrokeThickness = 1,
										Stroke = new SolidColorBrush(System.Windows.Media.Colors.Black)
									};
			_marquee.Layer.Children.Add(_creationConnector);
			args.DragPoint = DragMode.Arrow;
			_lineDrawn = false;
			Cursor = GanttBarResources.AddLinkCursor;
			_notification.Hide();
		}
		switch (args.DragPoint)
		{
			case DragMode.Size:
				{
					// The bar's left edge sits at _start, so the pointer's X within the bar
					// becomes the completed end. Duration is capped at the task's full duration
					// before being turned into progress.
					var newDate = _start.AddDays(mousePos.X / ChartView.PixelsPerDay);
					_finish = task.SetToTaskGranularity(newDate, TimescaleHelper.ToEnumDurationUnit(ChartView.MinUnit)); 

					var newDuration= TimescaleHelper.GetDuration(task.Calendar, ChartView.View.Schedule, task.DurationUnits, _start, _finish);
					if (newDuration > task.CommonDuration)
						newDuration=task.CommonDuration;
					_newDuration = task.GetProgressFromDuration(newDuration);
					_notification.UpdateSize(_newDuration, _finish);
					break;
				}

			case DragMode.DeadLine:
				{
					var unit = TimescaleHelper.ToEnumDurationUnit(ChartView.MinUnit);
					// Measured from the task's stored deadline, not from _deadline, so each event
					// recomputes from the same base.
					var deadline = ((DateTime) task.Deadline).AddDays(mousePos.X / ChartView.PixelsPerDay);
					_deadline = task.SetToTaskGranularity(deadline, unit);
					_notification.UpdateDeadline(_deadline);

					break;
				}

			case DragMode.Move:
				{
					// Pointer in container coordinates minus the grab point inside the bar gives
					// the bar's new left edge: 500 - 20 = 480 pixels, which at 24 PixelsPerDay is
					// MinDate plus 20 days.
					var taskDelta = current.X - _downPoint.X;
					var draggedTask = ((args.DragStartObject as FrameworkElement).Tag) as BaseTask; // not do just: Task.calendar because dragging nonworking reschedule parts case to the working time
					if (_curHit != null && _curHit.Type == BarHitArea.Part)
					{
						var newStart = ChartView.MinDate.AddDays(taskDelta / ChartView.PixelsPerDay);
						newStart = draggedTask.SetToTaskGranularity(newStart, draggedTask.DurationUnits);
						// A part keeps the length it had between _start and _finish; a whole task
						// keeps its stored Duration.
						var duration = TimescaleHelper.GetDuration(draggedTask.Calendar, ChartView.View.Schedule, draggedTask.DurationUnits, _start, _finish);
						_start = newStart;
						_finish = TimescaleHelper.GetFinish(draggedTask.Calendar, ChartView.View.Schedule, _start, duration, draggedTask.DurationUnits);
					}
					else
					{
						_start = ChartView.MinDate.AddDays(taskDelta / ChartView.PixelsPerDay);
						_start = draggedTask.SetToTaskGranularity(_start, draggedTask.DurationUnits);
						_finish = TimescaleHelper.GetFinish(draggedTask.Calendar, ChartView.View.Schedule, _start, draggedTask.Duration, draggedTask.DurationUnits);

					}

					_notification.UpdateMove(_start, _finish, draggedTask.Duration, draggedTask.DurationUnits);
					// Marks a real move only after 3 pixels of sideways travel, which also rules
					// out switching to link mode.
					if (Math.Abs(mousePos.X - _downPoint.X) >= 3)
						_allowDrop = true;
					break;
				}
			case DragMode.GoLeft:
				{
					// Distance from the bar's right edge, negative inside it: width 120, pointer
					// at 48 and 24 PixelsPerDay give -72 pixels, so the start lands 3 days before
					// _finish.
					var offset = (mousePos.X - dragBar.Width);
					var newDate = _finish.AddDays(offset / ChartView.PixelsPerDay);
					_start = task.SetToTaskGranularity(newDate, task.DurationUnits); 
					var duration = TimescaleHelper.GetDuration(task.Calendar, ChartView.View.Schedule, task.DurationUnits, _start, _finish);
					_notification.UpdateMove(_start, _finish, duration, task.DurationUnits);
					break;
				}
			case DragMode.GoRight:
				{
					// Adds the pointer's sideways travel since the press to the finish recorded at
					// the press.
					var newDate = _oldFinish.AddDays((current.X - _creationConnectorStart.X) / ChartView.PixelsPerDay);
					_finish = task.SetToTaskGranularity(newDate, task.DurationUnits); 
					var duration = TimescaleHelper.GetDuration(task.Calendar, ChartView.View.Schedule, task.DurationUnits, _start, _finish);
					_notification.UpdateMove(_start, _finish, duration, task.DurationUnits);
					break;
				}

			case DragMode.Create:
				{
					Cursor = GanttBarResources.CreateTaskCursor;
					var offset = mousePos.X - _downPoint.X;
					var newDate = _original.AddDays(offset / ChartView.PixelsPerDay);
					// The drag direction decides which end leaves the anchor, so a drag to the
					// left still gives a start before the finish.
					if (mousePos.X > _downPoint.X)
					{
						_start = _original;
						_finish = task.SetToTaskGranularity(newDate, task.DurationUnits);
					}
					else
					{
						_finish = _original;
						_start = task.SetToTaskGranularity(newDate, task.DurationUnits);
					}
					var duration = TimescaleHelper.GetDuration(task.Calendar, ChartView.View.Schedule, task.DurationUnits, _start, _finish);
					_notification.UpdateMove(_start, _finish, duration, task.DurationUnits);
					_allowDrop = true;
					break;
				}
			case DragMode.Arrow:
				_creationConnector.X2 = current.X;
				_creationConnector.Y2 = current.Y + ganttCurrent.Y;
				break;
			
		}
	}

	private void Marquee_DragStart_Event(object sender, DragEventArgs args)
	{
		_downPoint = args.GetPosition(args.DragStartObject);
		_creationConnectorStart = args.GetPosition(this);
		if(args.DragPoint==DragMode.Create)
			_notification.Show(0, -100);
		_timer.Elapsed += TimerTickWithScroll;
		_timer.Interval = 100;
	}

	private void Marquee_DragComplete_Event(object sender, DragEventArgs args)
	{
		// Hit test at the drop point; only the Arrow case uses it, to find the task to link to.
		var hitInfo = new GanttBarHitTest(ChartView, args.GetPosition(ChartView).X - ChartView.ScrollPosition.X, args.GetPosition(ChartView).Y);
		
		switch (args.DragPoint)
		{
			case DragMode.Size:
				if (!task.Inactive)
					new ChangeProgressCommand(ChartView.View, task, _newDuration)
						.Execute();
				break;

			case DragMode.Move:
				switch (_curHit.Type)
				{
					case BarHitArea.Start:
						// A whole-task move goes ahead only when the view allows those dates.
						if (ChartView.View.CanDragTask(task, _start, _finish))
							new MoveTaskCommand(ChartView.View, task, _start, _finish)
								.Execute();
						break;
					case BarHitArea.Part:
						if (task.Parts != null)
							new MovePartCommand(ChartView.View, task, _start, _finish, _curHit.SegmentIndex)
								.Execute();
						break;
				}

				break;
			case DragMode.GoLeft:
				new ChangeStartCommand(ChartView.View, task, _start, _finish)
					.Execute();
				break;
			case DragMode.GoRight:
				switch (_curHit.Type)
				{
					case BarHitArea.TaskFinish:
						new ChangeFinishCommand(ChartView.View, task, _start, _finish)
							.Execute();
						break;
					case BarHitArea.PartFinish:
						if (task.Parts != null)
							new ChangePartFinishCommand(ChartView.View, task, _start, _finish, _curHit.SegmentIndex)
								.Execute();
						break;
				}
				break;
			case DragMode.Create:
				var newStart = _start.AddDays(1);
				// When the new start is not a working start day, the loop counts days to the next
				// working start: if the following day is one, skipped is 1. The dialog then
				// decides, and no task is created here.
				if (ChartView.View.Options.AskAboutNonworkingStart && !ChartView.View.Schedule.IsWorkStartDay(_start, newStart))
				{
					var skipped = 1;
					while (!ChartView.View.Schedule.IsWorkStartDay(newStart, newStart.AddDays(1)))
					{
						newStart = newStart.AddDays(1);
						skipped++;
					}
					ChartView.View.ShowNewCalendarExceptionDialog(_start, newStart, skipped, this);
				}
				else
				{
					new CreateTaskCommand(ChartView.View, task, _start, _finish, null)
						.Execute();
				}
				break;
			case DragMode.Arrow:
				// Links only to a different, non-summary task under the drop point.
				if (hitInfo.Type != BarHitArea.Nothing && !task.Equals(hitInfo.Task) && !hitInfo.Task.Summary && !(hitInfo.Task is SummaryTask2))
					new LinkTasksCommand(ChartView.View, task, hitInfo.Task)
						.Execute();
				break;
			case DragMode.DeadLine:
				new ChangeDeadlineCommand(ChartView.View, task, _deadline)
					.Execute();
				break;
		}
		// Every drop unhooks the handlers; mouse-up calls Dispose again, which is harmless because
		// removing handlers that are already gone does nothing.
		Dispose();
	}

	/// <summary>
	/// Creates the pending task once a nonworking-start conflict is resolved. MoveToNextWorking
	/// moves the start to date and stretches the finish by the skipped days. MakeWorking adds a
	/// workday calendar exception at the old start, with the default working times. Any other
	/// option keeps the dragged dates.
	/// </summary>
	internal void ResolveStartConflict(DateTime date, int days)
	{
		CalendarException calException = null;
		switch (ChartView.View.Options.HowToResolveStartConflict)
		{
			case C1.WPF.GanttView.ResolveStartConflict.MoveToNextWorking:
				// A 3-day task with days = 2 gets its finish 5 days after the new start.
				var duration = TimescaleHelper.GetDuration(task.Calendar, ChartView.View.Schedule, DurationUnits.Days, _start, _finish);
				_start = date;
				_finish = TimescaleHelper.GetFinish(task.Calendar, ChartView.View.Schedule, _start, duration + days, DurationUnits.Days);

				break;
			case C1.WPF.GanttView.ResolveStartConflict.MakeWorking:
				calException = new CalendarException
				{
					Name = ChartView.View.Schedule.CalendarExceptions.GenDefCalExceptionName(),
					StartDate = _start,
					Workday = true
				};
				// Gives the new working day the default working hours by copying all five
				// intervals.
				ChartView.View.DefaultWorkingTimes.Interval_1.Copy(calException.Interval_1);
				ChartView.View.DefaultWorkingTimes.Interval_2.Copy(calException.Interval_2);
				ChartView.View.DefaultWorkingTimes.Interval_3.Copy(calException.Interval_3);
				ChartView.View.DefaultWorkingTimes.Interval_4.Copy(calException.Interval_4);
				ChartView.View.DefaultWorkingTimes.Interval_5.Copy(calException.Interval_5);
				ChartView.View.Schedule.CalendarExceptions.Add(calException);
				break;
		}

		new CreateTaskCommand(ChartView.View, task, _start, _finish, calException)
			.Execute();
	}

	public void Dispose()
	{
		if (_notification != null)
		{
			_notification.Hide();
			_notification.Dispose();
		}
		if (_timer != null)
			_timer.Elapsed -= TimerTickWithScroll;
		// Also turns dragging off on whichever element was captured: the pressed bar, or this
		// panel when creating.
		if (_marquee == null) return;
		_marquee.DragStart -= Marquee_DragStart_Event;
		_marquee.Dragging -= Marquee_Dragging_Event;
		_marquee.DragFinished -= Marquee_DragComplete_Event;
		_marquee.AutoScrollCanceled -= EndAutoScroll;
		_marquee.AutoScrollRequested -= CheckAutoScroll;
		_marquee.Layer.LostMouseCapture -= Marquee_CaptureLost_Event;
		_marquee.EnableDragging(this, false);
		if (dragBar != null)
			_marquee.TurnOffDragging(dragBar);
		else
			_marquee.TurnOffDragging(this);
	}

	/// <summary>
	/// System.Timers.Timer fires on a pool thread, so the scroll change is handed to the chart's
	/// Dispatcher.
	/// </summary>
	private void TimerTickWithScroll(object sender, ElapsedEventArgs e)
	{
		if (_timer != null)
			ChartView.Dispatcher.Invoke(new Action(AutoScroll));
	}

	private void AutoScroll()
	{
		ChartView.ScrollPosition = new Point(ChartView.ScrollPosition.X + _currOffset, ChartView.ScrollPosition.Y);
	}
}
