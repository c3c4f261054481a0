using C1.WPF.FlexGrid;
using System;

namespace C1.WPF.Olap
{
    /// <summary>
    /// C1 OLAP custom <see cref="EventArgs"/>.
    /// </summary>
    public class GroupCellEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupCellEventArgs"/> class.
        /// </summary>
        /// <param name="rng">C1 FlexGrid CellRange.</param>
        /// <param name="action">Collapse/Expand action.</param>
        public GroupCellEventArgs(CellRange rng, CollapseExpandAction action)
        {
            // Both values are assigned only here and have no setters, so the event data cannot
            // change after it is created. Null is not checked.
            _cellRange = rng;
            _action = action;
        }
        CollapseExpandAction _action;

        /// <summary>
        /// Gets the collapse/expand action.
        /// </summary>
        public CollapseExpandAction Action
        {
            get
            {
                return _action;
            }
        }

        CellRange _cellRange;
        /// <summary>
        /// The C1 FlexGrid CellRange.
        /// </summary>
        public CellRange CellRange
        {
            get 
            {
                return _cellRange;
            }
        }
    }
}
