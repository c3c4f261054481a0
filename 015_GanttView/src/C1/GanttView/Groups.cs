/*
 * Groups tasks into nested sections for the view. Each grouping gives a task a string key, which
 * becomes the caption of its section, and an order value that ranks the sections.
 * GroupDefinition.BuildRows applies the groupings level by level and flattens the result into one
 * row list, putting a made-up summary header row before each group's tasks. ApplyGroupsCommand
 * puts a new definition on the view and keeps a snapshot of the old one for Undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The ways tasks can be grouped.
    /// </summary>
    public enum GroupType
    {
        None, TaskMode, TaskComplete, Status, Resource, Milestones, Duration, ConstraintType, CustomField
    }

    /// <summary>
    /// Base of the groupings: the group key of a task and the order of the groups.
    /// </summary>
    public abstract class BaseGroup
    {
        /// <summary>
        /// Type and Ascending have private setters, so a grouping keeps its direction for life; the
        /// other direction needs a new instance.
        /// </summary>
        protected BaseGroup(GroupType type, bool ascending)
        {
            Type = type;
            Ascending = ascending;
        }

        public GroupType Type { get; private set; }
        public bool Ascending { get; private set; }

        /// <summary>
        /// Gets the key of the group the task falls in; it is also the group row's caption.
        /// </summary>
        public abstract string GetKey(BaseTask task);

        /// <summary>
        /// Gets the value the groups are ordered by (the key unless a grouping orders otherwise).
        /// </summary>
        public virtual IComparable GetOrder(BaseTask task)
        {
            // By default groups sort by their caption text, so ascending TaskModeGroup puts "Auto
            // Scheduled" before "Manually Scheduled".
            return GetKey(task);
        }

        /// <summary>
        /// Creates an ascending grouping of the given type (custom fields excepted).
        /// </summary>
        internal static BaseGroup Create(GroupType type)
        {
            // The status grouping takes DateTime.Today once, when it is created. Any type not
            // listed here, including CustomField, which needs a field name, gets a
            // ConstraintTypeGroup.
            switch (type)
            {
                case GroupType.TaskMode: return new TaskModeGroup(true);
                case GroupType.TaskComplete: return new TaskCompleteGroup(true);
                case GroupType.Status: return new StatusGroup(DateTime.Today, true);
                case GroupType.Resource: return new ResourceGroup(true);
                case GroupType.Milestones: return new MilestonesGroup(true);
                case GroupType.Duration: return new DurationGroup(true);
                default: return new ConstraintTypeGroup(true);
            }
        }
    }

    public class TaskModeGroup : BaseGroup
    {
        public TaskModeGroup(bool ascending) : base(GroupType.TaskMode, ascending) { }
        public override string GetKey(BaseTask task) { return task.Mode == TaskMode.Manual ? "Manually Scheduled" : "Auto Scheduled"; }
    }

    public class TaskCompleteGroup : BaseGroup
    {
        public TaskCompleteGroup(bool ascending) : base(GroupType.TaskComplete, ascending) { }
        /// <summary>
        /// The caption is the rounded percentage (0.456 gives "46 %" or "46%", depending on the
        /// culture). The order is the raw fraction, read from the first task of each group.
        /// </summary>
        public override string GetKey(BaseTask task) { return task.PercentComplete.ToString("P0"); }
        public override IComparable GetOrder(BaseTask task) { return task.PercentComplete; }
    }

    /// <summary>Groups by state at a status date: complete, on schedule, late or future.</summary>
    public class StatusGroup : BaseGroup
    {
        private readonly DateTime _date;

        public StatusGroup(DateTime date, bool ascending) : base(GroupType.Status, ascending)
        {
            _date = date;
        }

        public override string GetKey(BaseTask task)
        {
            // The checks run in order, so a task at 100% is "Complete" even when its finish is
            // past the status date.
            if (task.PercentComplete >= 1) return "Complete";
            if (!task.Start.HasValue || task.Start.Value > _date) return "Future Task";
            double expected = task.HowFarIn(_date);
            // && binds tighter than ||. A task is "Late" when HowFarIn gives a non-negative value
            // above its percent complete, or when it finishes before the date. A missing Finish
            // makes the lifted comparison false.
            return expected >= 0 && task.PercentComplete < expected || task.Finish < _date ? "Late" : "On Schedule";
        }
    }

    public class ResourceGroup : BaseGroup
    {
        public ResourceGroup(bool ascending) : base(GroupType.Resource, ascending) { }
        /// <summary>
        /// The whole resource text is one key, so "A, B" and "A" fall into separate groups.
        /// </summary>
        public override string GetKey(BaseTask task) { return string.IsNullOrEmpty(task.ResourceNames) ? "No Value" : task.ResourceNames; }
    }

    public class MilestonesGroup : BaseGroup
    {
        public MilestonesGroup(bool ascending) : base(GroupType.Milestones, ascending) { }
        /// <summary>
        /// Only a Duration of exactly zero counts as a milestone.
        /// </summary>
        public override string GetKey(BaseTask task) { return task.Duration == 0 ? "Milestone: Yes" : "Milestone: No"; }
    }

    public class DurationGroup : BaseGroup
    {
        public DurationGroup(bool ascending) : base(GroupType.Duration, ascending) { }
        public override string GetKey(BaseTask task) { return task.Duration + " " + task.DurationUnits; }
        /// <summary>
        /// The caption joins the number and its unit, but groups are ordered by BaseTask.FromUnits
        /// of both, not alphabetically by caption.
        /// </summary>
        public override IComparable GetOrder(BaseTask task) { return BaseTask.FromUnits(task.Duration, task.DurationUnits); }
    }

    public class ConstraintTypeGroup : BaseGroup
    {
        public ConstraintTypeGroup(bool ascending) : base(GroupType.ConstraintType, ascending) { }
        public override string GetKey(BaseTask task) { return task.ConstraintType.ToString(); }
        /// <summary>
        /// Constraint types are ordered by their enum value, not by name.
        /// </summary>
        public override IComparable GetOrder(BaseTask task) { return (int)task.ConstraintType; }
    }

    public class CustomFieldGroup : BaseGroup
    {
        private readonly string _field;

        public CustomFieldGroup(string field, bool ascending) : base(GroupType.CustomField, ascending)
        {
            _field = field;
        }

        public override string GetKey(BaseTask task)
        {
            // A null field value, with null also passed as the default, groups the task under "No
            // Value".
            var value = task.GetFieldValue(_field, null);
            return value == null ? "No Value" : value.ToString();
        }
    }

    /// <summary>
    /// The groupings applied to the view.
    /// </summary>
    public class GroupDefinition
    {
        public bool MaintainHierarchy { get; set; }
        public List<BaseGroup> Groups { get; set; } = new List<BaseGroup>();

        public GroupDefinition Clone()
        {
            // The list is copied, so later changes to the view's list leave this snapshot
            // unchanged; the grouping objects themselves are shared.
            return new GroupDefinition { MaintainHierarchy = MaintainHierarchy, Groups = new List<BaseGroup>(Groups) };
        }

        /// <summary>
        /// Builds the rows: a group row (a SummaryTask2 named by the key) before the tasks of each
        /// group, nested by the groupings in order. With no grouping the rows are the tasks.
        /// </summary>
        public List<BaseTask> BuildRows(IList<Task> tasks)
        {
            var rows = new List<BaseTask>();
            // Without MaintainHierarchy, summary tasks are dropped. With it, they stay and are
            // grouped like any other task.
            AddRows(rows, tasks.Where(t => MaintainHierarchy || !t.Summary).Cast<BaseTask>().ToList(), 0);
            return rows;
        }

        private void AddRows(List<BaseTask> rows, List<BaseTask> tasks, int level)
        {
            // Once past the last grouping, the tasks are added in the order they arrived, which
            // keeps the input order inside the deepest groups.
            if (level >= Groups.Count)
            {
                rows.AddRange(tasks);
                return;
            }
            var group = Groups[level];
            // Each group is ranked by the order value of its first task. OrderBy is stable, so
            // groups with equal order values keep their first-appearance order.
            var keyed = tasks.GroupBy(t => group.GetKey(t)).ToList();
            var ordered = group.Ascending ? keyed.OrderBy(g => group.GetOrder(g.First())) : keyed.OrderByDescending(g => group.GetOrder(g.First()));
            foreach (var g in ordered)
            {
                // The header's OutlineLevel is the nesting depth (1 for the first grouping). Its
                // Subtasks hold every task of the group, including those nested deeper.
                var header = new SummaryTask2 { Name = g.Key, Summary = true, OutlineLevel = level + 1 };
                header.Subtasks.AddRange(g);
                var starts = g.Where(t => t.Start.HasValue).Select(t => t.Start.Value).ToList();
                var finishes = g.Where(t => t.Finish.HasValue).Select(t => t.Finish.Value).ToList();
                // The header spans the earliest start to the latest finish in the group; a date
                // stays unset when no task has one.
                if (starts.Count > 0) header.Start = starts.Min();
                if (finishes.Count > 0) header.Finish = finishes.Max();
                rows.Add(header);
                // The recursion runs after the header is added, so rows come out as header, then
                // its subgroups, then the next header.
                AddRows(rows, g.ToList(), level + 1);
            }
        }
    }

    /// <summary>
    /// Applies groupings to the view, undoably.
    /// </summary>
    internal class ApplyGroupsCommand : GanttCommand
    {
        private GroupDefinition _next;
        private GroupDefinition _previous;

        public ApplyGroupsCommand(C1GanttView view) : base(view)
        {
        }

        /// <summary>
        /// Sets the groupings the command applies.
        /// </summary>
        public void showEditGroupDefinition(List<BaseGroup> groups, bool maintainHierarchy)
        {
            // Must be called before Do; the given list is stored as is, not copied.
            _next = new GroupDefinition { Groups = groups, MaintainHierarchy = maintainHierarchy };
        }

        protected override void Do()
        {
            // The old definition is cloned before the new one is applied, so Undo can restore it;
            // Redo reapplies _next without taking a new snapshot.
            _previous = View.GroupDefinition.Clone();
            View.ApplyGroupDefinition(_next);
        }

        public override void Undo()
        {
            View.ApplyGroupDefinition(_previous);
        }

        public override void Redo()
        {
            View.ApplyGroupDefinition(_next);
        }
    }
}
