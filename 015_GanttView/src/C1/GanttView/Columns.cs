using System.Collections.Generic;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The task properties the grid columns show; the values match StyleField's.
    /// </summary>
    public enum TaskProperty
    {
        None, Name, Mode, Duration, DurationUnits, Start, Finish, PercentComplete, ConstraintType, ConstraintDate,
        Predecessors, Deadline, Calendar, ResourceNames, Notes
    }

    /// <summary>
    /// The fields a field style applies to; the values match TaskProperty's.
    /// </summary>
    public enum StyleField
    {
        All, Name, Mode, Duration, DurationUnits, Start, Finish, PercentComplete, ConstraintType, ConstraintDate,
        Predecessors, Deadline, Calendar, ResourceNames, Notes, CustomField
    }

    /// <summary>
    /// The field value of a style that applies to every field.
    /// </summary>
    public static class TaskField
    {
        public const StyleField None = StyleField.All;
    }

    /// <summary>
    /// A grid column showing a task property.
    /// </summary>
    public class TaskPropertyColumn : BaseColumn
    {
        public TaskProperty Property { get; set; }
    }

    /// <summary>
    /// A grid column showing a custom field of the tasks.
    /// </summary>
    public class CustomFieldColumn : BaseColumn
    {
        internal CustomFieldColumn customField { get { return this; } }
        public string Format { get; set; }
    }

    /// <summary>
    /// Applies a new column order (edited copies) to the view's columns, undoably.
    /// </summary>
    internal class ColumnLayoutApplier : GanttCommand
    {
        private List<BaseColumn> _target;
        private List<BaseColumn> _old;
        private List<BaseColumn> _new;

        public ColumnLayoutApplier(C1GanttView view) : base(view)
        {
        }

        /// <summary>Sets the column list the command changes (and keeps its current order).</summary>
        public void SetColumns(List<BaseColumn> columns)
        {
            _target = columns;
            _old = new List<BaseColumn>(columns);
        }

        /// <summary>Sets the edited copies, in the new order.</summary>
        public void SetNewOrder(IEnumerable<BaseColumn> copies)
        {
            _new = new List<BaseColumn>();
            foreach (var copy in copies)
            {
                var original = _old.Find(c => c.ColumnId == copy.ColumnId && c.Name == copy.Name) ?? copy;
                copy.CopyTo(original);
                _new.Add(original);
            }
            foreach (var c in _old)
                if (!_new.Contains(c))
                    _new.Add(c);
        }

        protected override void Do() { Apply(_new); }
        public override void Undo() { Apply(_old); }
        public override void Redo() { Apply(_new); }

        private void Apply(List<BaseColumn> order)
        {
            _target.Clear();
            _target.AddRange(order);
            View.ApplyColumns();
        }
    }
}
