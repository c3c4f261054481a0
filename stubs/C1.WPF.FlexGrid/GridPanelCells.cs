// Stand-in for the grid control's panel cell values (C1.WPF.FlexGrid.GridPanel): the cells panel reads and writes
// the bound items; header panels keep the values set on them, showing column headers and row numbers otherwise.
using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.FlexGrid
{
    public partial class GridPanel
    {
        private readonly Dictionary<Tuple<Row, Column>, object> _values = new Dictionary<Tuple<Row, Column>, object>();

        /// <summary>Gets or sets whether the panel shows.</summary>
        public Visibility Visibility { get; set; }

        /// <summary>
        /// Gets or sets the value of a cell of the panel.
        /// </summary>
        public object this[int row, int col]
        {
            get
            {
                if (CellType == CellType.Cell)
                    return Grid[row, col];
                object value;
                if (row >= 0 && row < Rows.Count && col >= 0 && col < Columns.Count &&
                    _values.TryGetValue(Tuple.Create(Rows[row], Columns[col]), out value))
                    return value;
                if (CellType == CellType.ColumnHeader)
                    return col >= 0 && col < Columns.Count ? (Columns[col].Header ?? Columns[col].ColumnName) : null;
                if (CellType == CellType.RowHeader)
                    return row + 1;
                return null;
            }
            set
            {
                if (CellType == CellType.Cell)
                    Grid[row, col] = value;
                else
                    _values[Tuple.Create(Rows[row], Columns[col])] = value;
                Grid.Invalidate();
            }
        }
    }
}
