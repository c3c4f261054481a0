// Stand-in for the data grid's row event arguments (outside code).
using System;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Arguments of <see cref="C1DataGrid.CreatingRow"/>: a handler may set <see cref="Row"/> to a row
    /// of its own, which the grid then uses instead of its default row.
    /// </summary>
    public class DataGridCreatingRowEventArgs : EventArgs
    {
        internal DataGridCreatingRowEventArgs(DataGridRowType type, object dataItem)
        {
            Type = type;
            DataItem = dataItem;
        }

        /// <summary>
        /// Gets the kind of row being created.
        /// </summary>
        public DataGridRowType Type { get; private set; }

        /// <summary>
        /// Gets the item the row shows (null for group rows).
        /// </summary>
        public object DataItem { get; private set; }

        /// <summary>
        /// Gets or sets the row to use; null lets the grid create its default row.
        /// </summary>
        public DataGridRow Row { get; set; }
    }

    /// <summary>
    /// Arguments of the grid's row events.
    /// </summary>
    public class DataGridRowEventArgs : EventArgs
    {
        internal DataGridRowEventArgs(DataGridRow row)
        {
            Row = row;
        }

        /// <summary>
        /// Gets the row concerned.
        /// </summary>
        public DataGridRow Row { get; private set; }
    }
}
