using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.GanttView;

namespace C1.GanttView
{
    /// <summary>
    /// One sort key: a task property and a direction.
    /// </summary>
    public class PropertyComparerInfo
    {
        public PropertyComparerInfo(PropertyDescriptor propertyDescriptor, ListSortDirection direction)
        {
            PropertyDescriptor = propertyDescriptor;
            Direction = direction;
        }

        public PropertyDescriptor PropertyDescriptor { get; set; }
        public ListSortDirection Direction { get; set; }
    }
}

namespace C1.WPF.GanttView
{
    /// <summary>
    /// Orders tasks by a list of sort keys (empty values first).
    /// </summary>
    public class TaskComparer : IComparer<BaseTask>
    {
        private readonly List<PropertyComparerInfo> _keys = new List<PropertyComparerInfo>();

        public List<PropertyComparerInfo> Properties { get { return _keys; } }
        public IList<PropertyComparerInfo> Keys { get { return _keys; } }

        public void AddPropertyComparerInfo(PropertyDescriptor property, ListSortDirection direction)
        {
            if (property != null)
                _keys.Add(new PropertyComparerInfo(property, direction));
        }

        public int Compare(BaseTask x, BaseTask y)
        {
            foreach (var key in _keys)
            {
                var a = key.PropertyDescriptor.GetValue(x) as IComparable;
                var b = key.PropertyDescriptor.GetValue(y);
                int result = a == null ? (b == null ? 0 : -1) : (b == null ? 1 : a.CompareTo(b));
                if (result != 0)
                    return key.Direction == ListSortDirection.Ascending ? result : -result;
            }
            return 0;
        }
    }

    /// <summary>
    /// Shows the rows sorted by a comparer (a stable sort), undoably.
    /// </summary>
    internal class ComparerSortCommand : GanttCommand
    {
        private readonly TaskComparer _comparer;
        private object _previous;

        public ComparerSortCommand(C1GanttView view, TaskComparer comparer) : base(view)
        {
            _comparer = comparer;
        }

        protected override void Do()
        {
            _previous = View.CurrentComparer;
            Apply(_comparer);
        }

        public override void Undo() { Apply(_previous as TaskComparer); }
        public override void Redo() { Apply(_comparer); }

        private void Apply(TaskComparer comparer)
        {
            View.CurrentComparer = comparer;
            View.IsSortApplied = comparer != null && comparer.Keys.Count > 0;
            var tasks = View.Project.Tasks.Cast<BaseTask>();
            View.ApplyRows(View.IsSortApplied ? tasks.Where(t => !t.Summary).OrderBy(t => t, comparer) : tasks);
        }
    }

    /// <summary>
    /// The old or new bar styles of the view and of each task, as the bar styles dialog applies them.
    /// </summary>
    internal class StyleCollector
    {
        private readonly Dictionary<int, BarStyleCollection> _styles = new Dictionary<int, BarStyleCollection>();

        public StyleCollector()
        {
        }

        /// <summary>
        /// Takes copies of the view's styles (id -1) and of every task's own styles.
        /// </summary>
        public StyleCollector(C1GanttView view)
        {
            AddOrUpdate(view.BarStyles, -1, true);
            foreach (var t in view.Project.Tasks)
                AddOrUpdate(t.Styles, t.ID, true);
        }

        /// <summary>
        /// Records copies of the styles for a task id (-1 is the view); a group not enabled is skipped.
        /// </summary>
        public void AddOrUpdate(BarStyleCollection styles, int taskId, bool enabled)
        {
            if (!enabled && taskId != -1)
                return;
            var copy = new BarStyleCollection();
            foreach (var s in styles)
                copy.Add(s.Clone());
            _styles[taskId] = copy;
        }

        /// <summary>
        /// Writes the recorded styles into the view and its tasks.
        /// </summary>
        internal void ApplyTo(C1GanttView view)
        {
            foreach (var pair in _styles)
            {
                BarStyleCollection target = pair.Key == -1 ? view.BarStyles : view.Project.Tasks.GetTask(pair.Key)?.Styles;
                if (target == null)
                    continue;
                target.Clear();
                foreach (var s in pair.Value)
                    target.Add(s.Clone());
            }
        }
    }

    /// <summary>
    /// Applies the bar styles dialog's styles, undoably.
    /// </summary>
    internal class StyleApplyCommand : GanttCommand
    {
        private readonly StyleCollector _old;
        private readonly StyleCollector _new;

        public StyleApplyCommand(C1GanttView view, StyleCollector oldValues, StyleCollector newValues) : base(view)
        {
            _old = oldValues;
            _new = newValues;
        }

        protected override void Do() { _new.ApplyTo(View); }
        public override void Undo() { _old.ApplyTo(View); }
        public override void Redo() { _new.ApplyTo(View); }
    }

    /// <summary>
    /// Renames a saved advanced filter and replaces its conditions, undoably, and applies it.
    /// </summary>
    internal class UpdateFilterOperation : GanttCommand
    {
        private readonly AdvancedFilter _filter;
        private readonly string _name, _oldName;
        private readonly List<ConditionTaskFilter> _conditions, _oldConditions;

        public UpdateFilterOperation(C1GanttView view, AdvancedFilter filter, string name, List<ConditionTaskFilter> conditions) : base(view)
        {
            _filter = filter;
            _name = name;
            _conditions = conditions;
            _oldName = filter.Name;
            _oldConditions = filter.Conditions;
        }

        protected override void Do() { Set(_name, _conditions); }
        public override void Undo() { Set(_oldName, _oldConditions); }
        public override void Redo() { Set(_name, _conditions); }

        private void Set(string name, List<ConditionTaskFilter> conditions)
        {
            _filter.InitCustomFilter(name, conditions);
            View.FilterDefinition.CurrentFilter = _filter;
            View.RunFilter();
        }
    }

    /// <summary>
    /// Formats values for the bar texts.
    /// </summary>
    internal class Stringer
    {
        public string ConvertToString(object value)
        {
            if (value is double)
                return ((double)value).ToString("P0");
            return value == null ? string.Empty : value.ToString();
        }
    }
}
