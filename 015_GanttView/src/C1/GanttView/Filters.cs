using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// What a conflict dialog's answer does: go on with the change or cancel it.
    /// </summary>
    public enum ResolveConflict
    {
        Continue,
        Cancel
    }

    /// <summary>
    /// The task fields a filter condition can test.
    /// </summary>
    public enum FilterField
    {
        None, Name, Mode, Duration, Start, Finish, PercentComplete, ConstraintType, ConstraintDate, Deadline, ResourceNames, Notes, OutlineLevel
    }

    /// <summary>
    /// The tests of a filter condition.
    /// </summary>
    public enum FilterOperator
    {
        Equals, DoesNotEqual, IsGreaterThan, IsGreaterThanOrEqualTo, IsLessThan, IsLessThanOrEqualTo, Contains, DoesNotContain
    }

    /// <summary>
    /// Base of the task filters: a name and a test of one task.
    /// </summary>
    public class TaskFilter
    {
        private readonly Func<BaseTask, bool> _match;

        public TaskFilter()
        {
        }

        public TaskFilter(Func<BaseTask, bool> match)
        {
            _match = match;
        }

        public string Name { get; set; }

        public virtual bool IsMatch(BaseTask task)
        {
            return _match == null || _match(task);
        }
    }

    /// <summary>
    /// Keeps the tasks that overlap a date range.
    /// </summary>
    public class DateRangeFilter : TaskFilter
    {
        public DateTime StartRange { get; set; } = DateTime.MinValue;
        public DateTime EndRange { get; set; } = DateTime.MaxValue;

        public override bool IsMatch(BaseTask task)
        {
            return task.Start.HasValue && task.Finish.HasValue && task.Start.Value <= EndRange && task.Finish.Value >= StartRange;
        }
    }

    /// <summary>
    /// Keeps the tasks that use a resource.
    /// </summary>
    public class UsingResourceFilter : TaskFilter
    {
        public UsingResourceFilter(C1GanttView view)
        {
            Resource = view.TaskResources.FirstOrDefault();
        }

        public Resource Resource { get; set; }

        public override bool IsMatch(BaseTask task)
        {
            if (Resource == null || string.IsNullOrEmpty(task.ResourceNames))
                return false;
            return task.ResourceNames.Split(',', ';').Select(s => s.Trim()).Contains(Resource.Name);
        }
    }

    /// <summary>
    /// One condition of an advanced filter: a field, a test and a value.
    /// </summary>
    public class ConditionTaskFilter
    {
        public FilterField FilterField { get; set; }
        public FilterOperator? TestOperator { get; set; }
        public string Value { get; set; }
        /// <summary>Gets or sets whether this condition joins the previous one with Or (else And).</summary>
        public bool Or { get; set; }

        public ConditionTaskFilter Clone()
        {
            return (ConditionTaskFilter)MemberwiseClone();
        }

        /// <summary>
        /// Tests the condition on a task; dates and numbers compare as such, other values as text.
        /// </summary>
        public bool IsMatch(BaseTask task)
        {
            object field = GetField(task);
            int cmp;
            if (field is DateTime)
            {
                DateTime v;
                if (!DateTime.TryParse(Value, out v)) return false;
                cmp = ((DateTime)field).CompareTo(v);
            }
            else if (field is double || field is int)
            {
                double v;
                if (!double.TryParse(Value, out v)) return false;
                cmp = Convert.ToDouble(field).CompareTo(v);
            }
            else
            {
                string s = field == null ? "" : field.ToString();
                if (TestOperator == FilterOperator.Contains) return s.IndexOf(Value ?? "", StringComparison.CurrentCultureIgnoreCase) >= 0;
                if (TestOperator == FilterOperator.DoesNotContain) return s.IndexOf(Value ?? "", StringComparison.CurrentCultureIgnoreCase) < 0;
                cmp = string.Compare(s, Value ?? "", StringComparison.CurrentCultureIgnoreCase);
            }
            switch (TestOperator)
            {
                case FilterOperator.Equals: return cmp == 0;
                case FilterOperator.DoesNotEqual: return cmp != 0;
                case FilterOperator.IsGreaterThan: return cmp > 0;
                case FilterOperator.IsGreaterThanOrEqualTo: return cmp >= 0;
                case FilterOperator.IsLessThan: return cmp < 0;
                case FilterOperator.IsLessThanOrEqualTo: return cmp <= 0;
                default: return false;
            }
        }

        private object GetField(BaseTask task)
        {
            switch (FilterField)
            {
                case FilterField.Name: return task.Name;
                case FilterField.Mode: return task.Mode.ToString();
                case FilterField.Duration: return task.Duration;
                case FilterField.Start: return (object)task.Start ?? "";
                case FilterField.Finish: return (object)task.Finish ?? "";
                case FilterField.PercentComplete: return task.PercentComplete * 100;
                case FilterField.ConstraintType: return task.ConstraintType.ToString();
                case FilterField.ConstraintDate: return (object)task.ConstraintDate ?? "";
                case FilterField.Deadline: return (object)task.Deadline ?? "";
                case FilterField.ResourceNames: return task.ResourceNames;
                case FilterField.Notes: return task.Notes;
                case FilterField.OutlineLevel: return task.OutlineLevel;
                default: return null;
            }
        }
    }

    /// <summary>
    /// A named filter made of conditions joined with And/Or.
    /// </summary>
    public class AdvancedFilter : TaskFilter
    {
        public List<ConditionTaskFilter> Conditions { get; private set; } = new List<ConditionTaskFilter>();

        public void InitCustomFilter(string name, List<ConditionTaskFilter> conditions)
        {
            Name = name;
            Conditions = conditions;
        }

        public override bool IsMatch(BaseTask task)
        {
            bool result = true;
            for (int i = 0; i < Conditions.Count; i++)
            {
                bool m = Conditions[i].IsMatch(task);
                result = i == 0 ? m : (Conditions[i].Or ? result || m : result && m);
            }
            return result;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// The saved advanced filters.
    /// </summary>
    public class AdvancedFilterCollection : BindingList<AdvancedFilter>
    {
        /// <summary>
        /// Gets a name no filter in the list uses ("Filter 1", "Filter 2", ...).
        /// </summary>
        public string GetGeneratedName()
        {
            for (int n = 1; ; n++)
            {
                string name = "Filter " + n;
                if (!this.Any(f => f.Name == name))
                    return name;
            }
        }
    }

    /// <summary>
    /// The filter applied to the view and the saved filters.
    /// </summary>
    public class FilterDefinition
    {
        public TaskFilter CurrentFilter { get; set; }
        public bool ShowRelatedSummaryRows { get; set; }
        public AdvancedFilterCollection Items { get; private set; } = new AdvancedFilterCollection();
    }

    /// <summary>
    /// Applies a filter to the view (null removes the filter), undoably.
    /// </summary>
    internal class ApplyFilterCommand : GanttCommand
    {
        private readonly TaskFilter _filter;
        private TaskFilter _previous;

        public ApplyFilterCommand(C1GanttView view, TaskFilter filter) : base(view)
        {
            _filter = filter;
        }

        protected override void Do()
        {
            _previous = View.FilterDefinition.CurrentFilter;
            View.FilterDefinition.CurrentFilter = _filter;
            View.RunFilter();
        }

        public override void Undo()
        {
            View.FilterDefinition.CurrentFilter = _previous;
            View.RunFilter();
        }

        public override void Redo()
        {
            View.FilterDefinition.CurrentFilter = _filter;
            View.RunFilter();
        }
    }
}
