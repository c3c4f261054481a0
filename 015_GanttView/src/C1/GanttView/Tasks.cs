using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using C1.WPF.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// Whether a task is scheduled by the engine or by hand.
    /// </summary>
    public enum TaskMode
    {
        Manual,
        Automatic
    }

    /// <summary>
    /// The units of a task's duration, from the smallest.
    /// </summary>
    public enum DurationUnits
    {
        Minutes,
        Hours,
        Days,
        Weeks,
        Months
    }

    /// <summary>
    /// The date constraint of an automatic task.
    /// </summary>
    public enum ConstraintType
    {
        Default,
        MustStartOn,
        MustFinishOn,
        StartNoEarlierThan,
        StartNoLaterThan,
        FinishNoEarlierThan,
        FinishNoLaterThan
    }

    /// <summary>
    /// The kinds of task links.
    /// </summary>
    public enum PredecessorType
    {
        FinishToStart,
        StartToStart,
        FinishToFinish,
        StartToFinish
    }

    /// <summary>
    /// A row that stands for a group of tasks (grouping) or a summary shown on its own.
    /// </summary>
    public class SummaryTask2 : C1.GanttView.Task
    {
    }

    /// <summary>
    /// An empty row of the task list.
    /// </summary>
    public class BlankTask : C1.GanttView.Task
    {
        public BlankTask()
        {
            Initialized = false;
        }
    }

    /// <summary>
    /// A row that shows a task inside a group; it numbers as its task.
    /// </summary>
    public class TaskWrapper : C1.GanttView.BaseTask
    {
        public TaskWrapper(C1.GanttView.Task parentTask)
        {
            ParentTask = parentTask;
            Name = parentTask.Name;
        }

        public C1.GanttView.Task ParentTask { get; private set; }
    }

    /// <summary>
    /// The tasks of a project, in outline order.
    /// </summary>
    public class TaskCollection : ObservableCollection<C1.GanttView.Task>
    {
        internal C1.GanttView.Project Project { get; set; }

        /// <summary>
        /// Gets the index of the task with the given ID, or -1.
        /// </summary>
        public int IndexOf(int id)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].ID == id)
                    return i;
            return -1;
        }

        public C1.GanttView.Task GetTask(int id)
        {
            return Search(id);
        }

        /// <summary>
        /// Gets the task with the given ID, or null.
        /// </summary>
        public C1.GanttView.Task Search(int id)
        {
            int i = IndexOf(id);
            return i < 0 ? null : this[i];
        }

        protected override void InsertItem(int index, C1.GanttView.Task item)
        {
            if (Project != null)
                item.Project = Project;
            if (item.ID <= 0)
                item.ID = Count == 0 ? 1 : this.Max(t => t.ID) + 1;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// A resource that tasks use.
    /// </summary>
    public class Resource
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public double Cost { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The resources of a project.
    /// </summary>
    public class ResourceCollection : ObservableCollection<Resource>
    {
        public Resource this[string name]
        {
            get { return this.FirstOrDefault(r => r.Name == name); }
        }
    }

    /// <summary>
    /// The layout settings saved with a project: the grid width and the column order.
    /// </summary>
    public class ProjectSettings
    {
        public double GridWidth { get; set; } = 300;
        public List<string> ColumnOrder { get; private set; } = new List<string>();
    }
}

namespace C1.GanttView
{
    /// <summary>
    /// A task of the project, held in the view's task list.
    /// </summary>
    public class Task : BaseTask
    {
    }

    /// <summary>
    /// A link from a predecessor task to the task that owns the link.
    /// </summary>
    public class Predecessor
    {
        public Predecessor()
        {
        }

        public Predecessor(int predecessorTaskID, PredecessorType type, double lag)
        {
            PredecessorTaskID = predecessorTaskID;
            PredecessorType = type;
            Lag = lag;
        }

        public int PredecessorTaskID { get; set; }
        public PredecessorType PredecessorType { get; set; }
        /// <summary>Gets or sets the lag in days.</summary>
        public double Lag { get; set; }
        public BaseTask OwnerTask { get; internal set; }

        public BaseTask PredecessorTask
        {
            get { return OwnerTask != null && OwnerTask.Project != null ? OwnerTask.Project.Tasks.Search(PredecessorTaskID) : null; }
        }

        /// <summary>
        /// Gets the link as the grid shows it, for example "3FS+2d".
        /// </summary>
        public override string ToString()
        {
            string kind = PredecessorType == PredecessorType.FinishToStart && Lag == 0 ? "" :
                PredecessorType == PredecessorType.FinishToStart ? "FS" : PredecessorType == PredecessorType.StartToStart ? "SS" :
                PredecessorType == PredecessorType.FinishToFinish ? "FF" : "SF";
            string lag = Lag == 0 ? "" : (Lag > 0 ? "+" : "") + Lag.ToString(CultureInfo.InvariantCulture) + "d";
            return PredecessorTaskID.ToString(CultureInfo.InvariantCulture) + kind + lag;
        }
    }

    /// <summary>
    /// The links of a task; adding a link makes the task its owner and reschedules it.
    /// </summary>
    public class PredecessorCollection : Collection<Predecessor>
    {
        private readonly BaseTask _owner;

        internal PredecessorCollection(BaseTask owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Predecessor item)
        {
            item.OwnerTask = _owner;
            base.InsertItem(index, item);
            _owner.OnLinksChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            _owner.OnLinksChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            _owner.OnLinksChanged();
        }
    }

    /// <summary>
    /// The parts of a split task: PartDates holds each part's start and finish in turn.
    /// </summary>
    public class TaskParts
    {
        public List<DateTime> PartDates { get; private set; } = new List<DateTime>();

        public TaskParts Clone()
        {
            var copy = new TaskParts();
            copy.PartDates.AddRange(PartDates);
            return copy;
        }
    }

    /// <summary>
    /// Base of the task rows: the task's schedule, outline, links and display settings.
    /// </summary>
    public class BaseTask : INotifyPropertyChanged
    {
        private string _name;
        private TaskMode _mode = TaskMode.Automatic;
        private DateTime? _start;
        private DateTime? _finish;
        private double _duration;
        private DurationUnits _durationUnits = DurationUnits.Days;
        private double _percentComplete;
        private bool _isCollapsed;
        private FieldStyleCollection _fieldStyles;
        private BarStyleCollection _styles;

        public BaseTask()
        {
            Predecessors = new PredecessorCollection(this);
            Subtasks = new List<BaseTask>();
            Visible = true;
            Initialized = true;
            ReflectOnSummary = true;
            ReflectOnGroup = true;
            OutlineLevel = 1;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #region Identity and outline
        public int ID { get; set; }
        public int TaskId { get { return ID; } }
        public Project Project { get; internal set; }
        public string Name { get { return _name; } set { _name = value; OnPropertyChanged("Name"); } }
        public string Notes { get; set; }
        public int OutlineLevel { get; set; }
        public BaseTask ParentSummary { get; internal set; }
        /// <summary>Gets the direct subtasks (for a summary task).</summary>
        public List<BaseTask> Subtasks { get; private set; }
        public List<BaseTask> Tasks { get { return Subtasks; } }
        public List<BaseTask> ChildTasks { get { return Subtasks; } }
        public bool Summary { get; set; }
        public bool IsCollapsed { get { return _isCollapsed; } set { _isCollapsed = value; OnPropertyChanged("IsCollapsed"); } }
        public bool Visible { get; set; }
        public bool Inactive { get; set; }
        public bool HideBar { get; set; }
        public bool Initialized { get; set; }
        public bool IsProgressLine { get; set; }
        public bool ReflectOnSummary { get; set; }
        public bool ReflectOnGroup { get; set; }
        public string ErrorMessage { get; set; }
        public string ResourceNames { get; set; }
        public CustomCalendar Calendar { get; set; }
        public TaskParts Parts { get; set; }
        #endregion

        #region Schedule
        public TaskMode Mode
        {
            get { return _mode; }
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    // An automatic task takes dates when it has none, from the project start.
                    if (value == TaskMode.Automatic && !_start.HasValue && Project != null)
                        Start = Project.StartDate;
                    OnPropertyChanged("Mode");
                }
            }
        }

        /// <summary>
        /// Gets or sets the start; setting it keeps the duration and moves the finish.
        /// </summary>
        public DateTime? Start
        {
            get { return _start; }
            set
            {
                _start = value;
                if (value.HasValue && _duration > 0)
                    _finish = FinishFrom(value.Value);
                else if (value.HasValue && _finish.HasValue && _finish < value)
                    _finish = value;
                OnPropertyChanged("Start");
                OnPropertyChanged("Finish");
            }
        }

        /// <summary>
        /// Gets or sets the finish; setting it keeps the start and changes the duration.
        /// </summary>
        public DateTime? Finish
        {
            get { return _finish; }
            set
            {
                _finish = value;
                if (value.HasValue && _start.HasValue)
                    _duration = Schedule != null ? TimescaleHelper.GetDuration(Calendar, Schedule, _durationUnits, _start.Value, value.Value) : ToUnits(value.Value - _start.Value, _durationUnits);
                OnPropertyChanged("Finish");
                OnPropertyChanged("Duration");
            }
        }

        /// <summary>
        /// Gets or sets the duration in DurationUnits; setting it moves the finish.
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                if (_start.HasValue)
                    _finish = FinishFrom(_start.Value);
                OnPropertyChanged("Duration");
                OnPropertyChanged("Finish");
            }
        }

        public DurationUnits DurationUnits
        {
            get { return _durationUnits; }
            set { _durationUnits = value; OnPropertyChanged("DurationUnits"); }
        }

        /// <summary>Gets or sets the done part, from 0 to 1.</summary>
        public double PercentComplete
        {
            get { return _percentComplete; }
            set { _percentComplete = Math.Max(0, Math.Min(1, value)); OnPropertyChanged("PercentComplete"); }
        }

        public DateTime? Deadline { get; set; }
        public ConstraintType ConstraintType { get; set; }
        public DateTime? ConstraintDate { get; set; }
        public PredecessorCollection Predecessors { get; private set; }

        /// <summary>
        /// Gets the predecessors as the grid shows them, for example "1;3SS+2d".
        /// </summary>
        public string GridPredecessors
        {
            get { return string.Join(";", Predecessors.Select(p => p.ToString())); }
        }

        public double CommonDuration { get { return _duration; } }

        /// <summary>Gets or sets the done part as the grid's percent column shows it.</summary>
        public double GridPercent { get { return PercentComplete; } set { PercentComplete = value; } }

        internal TimeSpan DurationSpan
        {
            get { return FromUnits(_duration, _durationUnits); }
        }

        /// <summary>
        /// Gets the working days the durations count: the project's schedule settings, once the
        /// view has given them; without them durations count calendar days.
        /// </summary>
        private ScheduleSettings Schedule
        {
            get { return Project != null ? Project.Schedule : null; }
        }

        /// <summary>
        /// Gets the finish of the duration from <paramref name="start"/>.
        /// </summary>
        private DateTime FinishFrom(DateTime start)
        {
            return Schedule != null ? TimescaleHelper.GetFinish(Calendar, Schedule, start, _duration, _durationUnits) : start + DurationSpan;
        }

        internal static TimeSpan FromUnits(double value, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return TimeSpan.FromMinutes(value);
                case DurationUnits.Hours: return TimeSpan.FromHours(value);
                case DurationUnits.Weeks: return TimeSpan.FromDays(value * 7);
                case DurationUnits.Months: return TimeSpan.FromDays(value * 30);
                default: return TimeSpan.FromDays(value);
            }
        }

        internal static double ToUnits(TimeSpan span, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return span.TotalMinutes;
                case DurationUnits.Hours: return span.TotalHours;
                case DurationUnits.Weeks: return span.TotalDays / 7;
                case DurationUnits.Months: return span.TotalDays / 30;
                default: return span.TotalDays;
            }
        }

        /// <summary>
        /// Gets the worked part of the duration (duration times percent complete).
        /// </summary>
        public double GetWorkingDuration()
        {
            return _duration * _percentComplete;
        }

        /// <summary>
        /// Converts a worked duration into a percent complete of this task.
        /// </summary>
        public double GetProgressFromDuration(double duration)
        {
            return _duration > 0 ? Math.Max(0, Math.Min(1, duration / _duration)) : 0;
        }

        /// <summary>
        /// Gets how far into the task <paramref name="date"/> lies, from 0 to 1, or -1 when it
        /// lies outside.
        /// </summary>
        public double HowFarIn(DateTime date)
        {
            if (!_start.HasValue || !_finish.HasValue || date < _start.Value || date > _finish.Value || _finish == _start)
                return -1;
            return (date - _start.Value).TotalMinutes / (_finish.Value - _start.Value).TotalMinutes;
        }

        /// <summary>
        /// Rounds a date to the task's unit (days and longer round to midnight, hours to the hour).
        /// </summary>
        public DateTime SetToTaskGranularity(DateTime date, DurationUnits units)
        {
            switch (units)
            {
                case DurationUnits.Minutes: return new DateTime(date.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
                case DurationUnits.Hours: return new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
                default: return date.Date;
            }
        }

        /// <summary>
        /// Returns a copy of the task for a dialog to edit; ChangeTaskInfoCommand writes it back.
        /// </summary>
        public BaseTask Modify()
        {
            var copy = new Task { ID = ID, Project = Project };
            new TaskState(this).RestoreInto(copy);
            return copy;
        }

        /// <summary>
        /// Gets the earliest start the links allow, or null when the task has no links.
        /// </summary>
        public DateTime? AdjustByPredecessors()
        {
            if (Predecessors.Count == 0 || Project == null)
                return null;
            var before = _start;
            OnLinksChanged();
            var result = _start;
            _start = before;
            return result ?? before;
        }

        /// <summary>
        /// Gets the tasks that name this task as their predecessor.
        /// </summary>
        internal IEnumerable<BaseTask> Successors
        {
            get { return Project == null ? Enumerable.Empty<BaseTask>() : Project.Tasks.Where(t => t.Predecessors.Any(p => p.PredecessorTaskID == ID)); }
        }

        /// <summary>
        /// Called when the links change, and when an edit changes a predecessor's dates: an
        /// automatic task starts after its predecessors.
        /// </summary>
        internal void OnLinksChanged()
        {
            if (_mode != TaskMode.Automatic || Project == null)
                return;
            DateTime? earliest = null;
            foreach (var p in Predecessors)
            {
                var pred = Project.Tasks.Search(p.PredecessorTaskID);
                if (pred == null || !pred.Start.HasValue)
                    continue;
                DateTime anchor;
                switch (p.PredecessorType)
                {
                    case PredecessorType.StartToStart: anchor = pred.Start.Value; break;
                    case PredecessorType.FinishToFinish: anchor = pred.Finish.Value - DurationSpan; break;
                    case PredecessorType.StartToFinish: anchor = pred.Start.Value - DurationSpan; break;
                    default: anchor = pred.Finish ?? pred.Start.Value; break;
                }
                anchor = anchor.AddDays(p.Lag);
                if (!earliest.HasValue || anchor > earliest.Value)
                    earliest = anchor;
            }
            if (earliest.HasValue && (!_start.HasValue || earliest.Value > _start.Value))
                Start = earliest;
        }
        #endregion

        #region Bars and styles
        /// <summary>
        /// Gets the kind of bar the task draws.
        /// </summary>
        public BarType GetBarType()
        {
            if (this is SummaryTask2)
                return BarType.GroupTask;
            if (Project != null && ReferenceEquals(Project.ProjectSummary, this))
                return BarType.ProjectSummary;
            if (Inactive)
                return Summary ? BarType.InactiveSummary : (_duration == 0 ? BarType.InactiveMilestone : BarType.InactiveTask);
            if (Summary)
                return BarType.SummaryTask;
            if (_mode == TaskMode.Manual)
            {
                if (!_start.HasValue && !_finish.HasValue)
                    return _duration == 0 ? BarType.DurationOnlyMilestone : BarType.DurationOnly;
                if (!_finish.HasValue)
                    return BarType.StartOnly;
                if (!_start.HasValue)
                    return BarType.FinishOnly;
                return _duration == 0 ? BarType.Milestone : BarType.ManualTask;
            }
            return _duration == 0 ? BarType.Milestone : BarType.AutoTask;
        }

        public BarType ActualBarType { get { return GetBarType(); } }

        /// <summary>
        /// Gets the task's own bar styles (they override the view's styles of the same bar type).
        /// </summary>
        public BarStyleCollection Styles
        {
            get { return _styles ?? (_styles = new BarStyleCollection()); }
        }

        public BarStyleCollection BarStyles { get { return Styles; } }

        /// <summary>
        /// Gets the style of the given bar type: the task's own, else the view's, else the default.
        /// </summary>
        public BarStyle GetStyle(BarType barType)
        {
            var style = _styles != null ? _styles.Search(barType) : null;
            var view = Project != null ? Project.View : null;
            if (style == null && view != null)
                style = view.BarStyles.Search(barType);
            if (style == null && !GanttBarResources._barStyles.TryGetValue(barType, out style))
                style = GanttBarResources._barStyles[BarType.Undefined];
            return style;
        }

        /// <summary>
        /// Gets the cell styles set for this task's fields.
        /// </summary>
        public FieldStyleCollection FieldStyles
        {
            get { return _fieldStyles ?? (_fieldStyles = new FieldStyleCollection()); }
        }
        #endregion

        /// <summary>
        /// Gets the value of a custom field, or <paramref name="defaultValue"/>.
        /// </summary>
        public object GetFieldValue(string fieldName, object defaultValue)
        {
            object value;
            return CustomFields.TryGetValue(fieldName, out value) ? value : defaultValue;
        }

        public Dictionary<string, object> CustomFields { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets the tooltip text of the bar: name, start, finish and duration.
        /// </summary>
        public string GetDesignTimeText()
        {
            var sb = new StringBuilder();
            sb.Append(Name);
            if (_start.HasValue)
                sb.Append("\n").Append(_start.Value.ToString("g", CultureInfo.CurrentCulture));
            if (_finish.HasValue)
                sb.Append(" - ").Append(_finish.Value.ToString("g", CultureInfo.CurrentCulture));
            sb.Append("\n").Append(_duration.ToString(CultureInfo.CurrentCulture)).Append(' ').Append(_durationUnits);
            return sb.ToString();
        }
    }

    /// <summary>
    /// The task list and the settings of one project.
    /// </summary>
    public class Project
    {
        private DateTime _startDate = DateTime.Today;
        private DateTime _finishDate = DateTime.Today;

        public Project()
        {
            Tasks = new TaskCollection { Project = this };
            Resources = new ResourceCollection();
            ProjectLayout = new ProjectSettings();
        }

        public TaskCollection Tasks { get; private set; }
        public ResourceCollection Resources { get; private set; }
        public Task ProjectSummary { get; set; }
        public ScheduleFrom ScheduleFrom { get; set; }
        public ProjectSettings ProjectLayout { get; private set; }
        /// <summary>Gets or sets the working days the tasks' durations count (the view's schedule settings).</summary>
        public ScheduleSettings Schedule { get; set; }
        // Held as object so that the project model loads where the WPF assemblies are absent.
        private object _view;

        internal C1GanttView View
        {
            get { return _view as C1GanttView; }
            set { _view = value; }
        }

        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (value.Year < 1900 || value.Year > 2100)
                    throw new ArgumentOutOfRangeException("StartDate");
                _startDate = value;
            }
        }

        public DateTime FinishDate
        {
            get { return _finishDate; }
            set
            {
                if (value.Year < 1900 || value.Year > 2100)
                    throw new ArgumentOutOfRangeException("FinishDate");
                _finishDate = value;
            }
        }

        /// <summary>Gets the start of the earliest task, or the project start.</summary>
        public DateTime GetProjectStart()
        {
            var starts = Tasks.Where(t => t.Start.HasValue).Select(t => t.Start.Value).ToList();
            return starts.Count > 0 ? starts.Min() : _startDate;
        }

        /// <summary>Gets the finish of the latest task, or the project finish.</summary>
        public DateTime GetProjectFinish()
        {
            var finishes = Tasks.Where(t => t.Finish.HasValue).Select(t => t.Finish.Value).ToList();
            return finishes.Count > 0 ? finishes.Max() : (ScheduleFrom == ScheduleFrom.ProjectStartDate ? _startDate : _finishDate);
        }

        public DateTime ProjectStartAdjusted { get { return GetProjectStart(); } }
        public DateTime ProjectFinishAdjusted { get { return GetProjectFinish(); } }

        /// <summary>Gets the earliest date the chart must show (a task, deadline or the project start).</summary>
        public DateTime GetMinDate()
        {
            var min = GetProjectStart();
            foreach (var t in Tasks)
                if (t.Deadline.HasValue && t.Deadline.Value < min)
                    min = t.Deadline.Value;
            return min;
        }

        /// <summary>Gets the latest date the chart must show.</summary>
        public DateTime GetMaxDate()
        {
            var max = GetProjectFinish();
            foreach (var t in Tasks)
                if (t.Deadline.HasValue && t.Deadline.Value > max)
                    max = t.Deadline.Value;
            return max;
        }

        public DateTime GetViewMinDate() { return GetMinDate().AddDays(-7); }
        public DateTime GetViewMaxDate() { return GetMaxDate().AddDays(14); }
    }
}
