using System;
using System.Collections.Generic;
using System.Linq;
using C1.WPF.GanttView;

namespace C1.GanttView
{
    /// <summary>
    /// The schedule values of a task, taken before an edit so that the edit can be undone.
    /// </summary>
    public class TaskState
    {
        private readonly BaseTask _task;
        private readonly TaskMode _mode;
        private readonly DateTime? _start;
        private readonly DateTime? _finish;
        private readonly double _duration;
        private readonly DurationUnits _units;
        private readonly double _percent;
        private readonly DateTime? _deadline;
        private readonly ConstraintType _constraintType;
        private readonly DateTime? _constraintDate;
        private readonly List<Predecessor> _predecessors;
        private readonly TaskParts _parts;
        private readonly string _name;
        private readonly int _outlineLevel;
        private readonly bool _inactive;

        public TaskState(BaseTask task)
        {
            _task = task;
            _mode = task.Mode;
            _start = task.Start;
            _finish = task.Finish;
            _duration = task.Duration;
            _units = task.DurationUnits;
            _percent = task.PercentComplete;
            _deadline = task.Deadline;
            _constraintType = task.ConstraintType;
            _constraintDate = task.ConstraintDate;
            _name = task.Name;
            _outlineLevel = task.OutlineLevel;
            _inactive = task.Inactive;
            _predecessors = new List<Predecessor>(task.Predecessors);
            _parts = task.Parts == null ? null : task.Parts.Clone();
        }

        public BaseTask Task { get { return _task; } }

        /// <summary>
        /// Writes the taken values back into the task.
        /// </summary>
        public void Restore()
        {
            RestoreInto(_task);
        }

        /// <summary>
        /// Writes the taken values into <paramref name="task"/>.
        /// </summary>
        public void RestoreInto(BaseTask _task)
        {
            _task.Name = _name;
            _task.OutlineLevel = _outlineLevel;
            _task.Inactive = _inactive;
            _task.DurationUnits = _units;
            _task.Predecessors.Clear();
            foreach (var p in _predecessors)
                _task.Predecessors.Add(p);
            _task.Mode = _mode;
            _task.Start = _start;
            _task.Duration = _duration;
            _task.Finish = _finish;
            _task.PercentComplete = _percent;
            _task.Deadline = _deadline;
            _task.ConstraintType = _constraintType;
            _task.ConstraintDate = _constraintDate;
            _task.Parts = _parts == null ? null : _parts.Clone();
        }
    }

    /// <summary>
    /// An edit that can be undone and redone.
    /// </summary>
    public interface IUndoableEdit
    {
        void Undo();
        void Redo();
    }

    /// <summary>
    /// The tasks' schedule values before and after a change, so that the change can be undone
    /// and redone; for a task list, also the tasks it holds and their order.
    /// </summary>
    public class TaskEdit : IUndoableEdit
    {
        private readonly List<TaskState> _before = new List<TaskState>();
        private readonly List<TaskState> _after = new List<TaskState>();
        private TaskCollection _list;
        private List<Task> _order, _newOrder;

        private TaskEdit()
        {
        }

        /// <summary>
        /// Takes the tasks' values, runs <paramref name="change"/>, and takes them again. The
        /// tasks' successors follow their new dates within the edit; a task list also has its
        /// tasks and order taken, so that tasks added, deleted or moved by the change come back.
        /// </summary>
        public static TaskEdit Record(IEnumerable<BaseTask> tasks, Action change)
        {
            var edit = new TaskEdit { _list = tasks as TaskCollection };
            var list = new List<BaseTask>(tasks);
            int named = list.Count;
            // A whole task list already holds every successor.
            for (int i = 0; edit._list == null && i < list.Count; i++)
                list.AddRange(list[i].Successors.Where(s => !list.Contains(s)).ToList());
            foreach (var t in list)
                edit._before.Add(new TaskState(t));
            edit._order = edit._list?.ToList();
            change();
            for (int i = named; i < list.Count; i++)
                list[i].OnLinksChanged();
            foreach (var t in list)
                edit._after.Add(new TaskState(t));
            edit._newOrder = edit._list?.ToList();
            return edit;
        }

        public void Undo()
        {
            Reorder(_order);
            for (int i = _before.Count - 1; i >= 0; i--)
                _before[i].Restore();
        }

        public void Redo()
        {
            Reorder(_newOrder);
            foreach (var s in _after)
                s.Restore();
        }

        /// <summary>
        /// Puts the taken tasks back into the list, in their order.
        /// </summary>
        private void Reorder(List<Task> order)
        {
            if (_list == null)
                return;
            foreach (var t in _list.Except(order).ToList())
                _list.Remove(t);
            for (int i = 0; i < order.Count; i++)
            {
                int at = _list.IndexOf(order[i]);
                if (at < 0)
                    _list.Insert(i, order[i]);
                else if (at != i)
                    _list.Move(at, i);
            }
        }
    }

    /// <summary>
    /// The undo and redo history of the edits; a new edit clears the redo history.
    /// </summary>
    public class UndoHistory
    {
        public Stack<IUndoableEdit> UndoStack { get; } = new Stack<IUndoableEdit>();
        public Stack<IUndoableEdit> RedoStack { get; } = new Stack<IUndoableEdit>();

        public void Push(IUndoableEdit edit)
        {
            UndoStack.Push(edit);
            RedoStack.Clear();
        }

        /// <summary>
        /// Undoes the last edit; returns false when there is none.
        /// </summary>
        public bool Undo()
        {
            if (UndoStack.Count == 0)
                return false;
            var edit = UndoStack.Pop();
            edit.Undo();
            RedoStack.Push(edit);
            return true;
        }

        /// <summary>
        /// Redoes the last undone edit; returns false when there is none.
        /// </summary>
        public bool Redo()
        {
            if (RedoStack.Count == 0)
                return false;
            var edit = RedoStack.Pop();
            edit.Redo();
            UndoStack.Push(edit);
            return true;
        }
    }

    /// <summary>
    /// Base of the undoable commands of the view: Execute applies the edit to the tasks it names
    /// and records it in the view's undo history; Undo and Redo replay the recorded values.
    /// Commands that change more than tasks override Undo and Redo.
    /// </summary>
    public abstract class GanttCommand : IUndoableEdit
    {
        private TaskEdit _edit;

        protected GanttCommand(C1GanttView view, params BaseTask[] tasks)
        {
            View = view;
            foreach (var t in tasks)
                if (t != null)
                    Tasks.Add(t);
        }

        internal C1GanttView View { get; private set; }
        internal List<BaseTask> Tasks { get; } = new List<BaseTask>();

        /// <summary>
        /// Gets what the edit records: the tasks the command names.
        /// </summary>
        protected virtual IEnumerable<BaseTask> Recorded { get { return Tasks; } }

        /// <summary>
        /// Applies the edit and records it for undo.
        /// </summary>
        public void Execute()
        {
            _edit = TaskEdit.Record(Recorded, Do);
            View.PushUndo(this);
            View.UpdateView();
        }

        /// <summary>
        /// Applies the edit.
        /// </summary>
        protected abstract void Do();

        public virtual void Undo()
        {
            _edit.Undo();
        }

        public virtual void Redo()
        {
            _edit.Redo();
        }
    }

    /// <summary>
    /// Splits a task into two parts at a date, with a gap of the given days.
    /// </summary>
    public class SplitTaskCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly DateTime _at;
        private readonly int _days;

        public SplitTaskCommand(C1GanttView view, BaseTask task, DateTime at, int days)
            : base(view, task)
        {
            _task = task;
            _at = at;
            _days = days;
        }

        protected override void Do()
        {
            var start = _task.Start.Value;
            var finish = _task.Finish.Value;
            var gap = TimeSpan.FromDays(_days);
            _task.Parts = new TaskParts();
            _task.Parts.PartDates.AddRange(new[] { start, _at.Date, _at.Date + gap, finish + gap });
            _task.Finish = finish + gap;
        }
    }
}

namespace C1.WPF.GanttView
{
    using C1.GanttView;

    /// <summary>Moves a task to new start and finish dates.</summary>
    internal class MoveTaskCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly DateTime _start, _finish;

        public MoveTaskCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish) : base(view, task)
        {
            _task = task; _start = start; _finish = finish;
        }

        protected override void Do()
        {
            _task.Start = _start;
            _task.Finish = _finish;
        }
    }

    /// <summary>Moves one part of a split task.</summary>
    internal class MovePartCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly DateTime _start, _finish;
        private readonly int _index;

        public MovePartCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish, int index) : base(view, task)
        {
            _task = task; _start = start; _finish = finish; _index = index;
        }

        protected override void Do()
        {
            var parts = _task.Parts.Clone();
            parts.PartDates[_index] = _start;
            parts.PartDates[_index + 1] = _finish;
            _task.Parts = parts;
            _task.Start = parts.PartDates[0];
            _task.Finish = parts.PartDates[parts.PartDates.Count - 1];
        }
    }

    /// <summary>Moves the start of a task and keeps its finish.</summary>
    internal class ChangeStartCommand : MoveTaskCommand
    {
        public ChangeStartCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish) : base(view, task, start, finish) { }
    }

    /// <summary>Moves the finish of a task and keeps its start.</summary>
    internal class ChangeFinishCommand : MoveTaskCommand
    {
        public ChangeFinishCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish) : base(view, task, start, finish) { }
    }

    /// <summary>Moves the finish of one part of a split task.</summary>
    internal class ChangePartFinishCommand : MovePartCommand
    {
        public ChangePartFinishCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish, int index) : base(view, task, start, finish, index) { }
    }

    /// <summary>Sets the done part of a task.</summary>
    internal class ChangeProgressCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly double _percent;

        public ChangeProgressCommand(C1GanttView view, BaseTask task, double percent) : base(view, task)
        {
            _task = task; _percent = percent;
        }

        protected override void Do()
        {
            _task.PercentComplete = _percent;
        }
    }

    /// <summary>Sets the deadline of a task.</summary>
    internal class ChangeDeadlineCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly DateTime? _deadline;

        public ChangeDeadlineCommand(C1GanttView view, BaseTask task, DateTime? deadline) : base(view, task)
        {
            _task = task; _deadline = deadline;
        }

        protected override void Do()
        {
            _task.Deadline = _deadline;
        }
    }

    /// <summary>
    /// Gives a blank row dates, making it a task; the exception the drag added to make its start a
    /// working day is removed on undo and added again on redo.
    /// </summary>
    internal class CreateTaskCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly DateTime _start, _finish;
        private readonly CalendarException _exception;

        public CreateTaskCommand(C1GanttView view, BaseTask task, DateTime start, DateTime finish, CalendarException exception) : base(view, task)
        {
            _task = task; _start = start; _finish = finish; _exception = exception;
        }

        protected override void Do()
        {
            _task.Initialized = true;
            if (string.IsNullOrEmpty(_task.Name))
                _task.Name = "Task " + _task.ID;
            _task.Start = _start;
            _task.Finish = _finish;
        }

        public override void Undo()
        {
            base.Undo();
            if (_exception != null)
                View.CalendarExceptions.Remove(_exception);
        }

        public override void Redo()
        {
            if (_exception != null)
                View.CalendarExceptions.Add(_exception);
            base.Redo();
        }
    }

    /// <summary>
    /// Adds, deletes, moves, indents or outdents tasks, or switches them inactive; the edit
    /// records every task and the list's order.
    /// </summary>
    internal class TaskListCommand : GanttCommand
    {
        private readonly Action _change;

        public TaskListCommand(C1GanttView view, Action change) : base(view)
        {
            _change = change;
        }

        protected override IEnumerable<BaseTask> Recorded { get { return View.Project.Tasks; } }

        protected override void Do()
        {
            _change();
        }
    }

    /// <summary>Links two tasks finish-to-start.</summary>
    internal class LinkTasksCommand : GanttCommand
    {
        private readonly BaseTask _pred, _succ;

        public LinkTasksCommand(C1GanttView view, BaseTask pred, BaseTask succ) : base(view, pred, succ)
        {
            _pred = pred; _succ = succ;
        }

        protected override void Do()
        {
            View.Chart.LinkPredecessor(_pred, _succ);
        }
    }

    /// <summary>Writes the values edited in a dialog (a task copy) back into the task.</summary>
    internal class ChangeTaskInfoCommand : GanttCommand
    {
        private readonly BaseTask _task;
        private readonly TaskState _edited;

        public ChangeTaskInfoCommand(C1GanttView view, BaseTask task, BaseTask edited) : base(view, task)
        {
            _task = task;
            _edited = new TaskState(edited);
        }

        public void Execute(bool refresh)
        {
            Execute();
        }

        protected override void Do()
        {
            _edited.RestoreInto(_task);
        }
    }
}
