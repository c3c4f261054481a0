// Stand-in for the grid control's cell factory (C1.WPF.FlexGrid.CellFactory): builds the border and the
// content of each cell; grids override it to customise cells.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Creates the visual elements of the grid's cells.
    /// </summary>
    public partial class CellFactory
    {
        public virtual FrameworkElement CreateCell(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            var border = CreateCellBorder(grid, cellType, range);
            switch (cellType)
            {
                case CellType.ColumnHeader:
                    CreateColumnHeaderContent(grid, border, range);
                    break;
                case CellType.RowHeader:
                    CreateRowHeaderContent(grid, border, range);
                    break;
                case CellType.Cell:
                    CreateCellContent(grid, border, range);
                    break;
            }
            return border;
        }

        /// <summary>
        /// Builds a cell's border; its transparent background takes a click anywhere in the cell.
        /// </summary>
        public virtual Border CreateCellBorder(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            return new Border { Background = Brushes.Transparent, BorderBrush = grid.GridLinesBrush, BorderThickness = new Thickness(0, 0, 1, 1), Padding = new Thickness(2) };
        }

        public virtual void CreateColumnHeaderContent(C1FlexGrid grid, Border cell, CellRange range)
        {
            var col = range.Column >= 0 && range.Column < grid.Columns.Count ? grid.Columns[range.Column] : null;
            cell.Child = new TextBlock { Text = Convert.ToString(grid.ColumnHeaders[range.Row, range.Column]), Foreground = grid.ColumnHeaderForeground };
        }

        public virtual void CreateRowHeaderContent(C1FlexGrid grid, Border cell, CellRange range)
        {
            cell.Child = new TextBlock { Text = Convert.ToString(grid.RowHeaders[range.Row, range.Column]), Foreground = grid.RowHeaderForeground };
        }

        public virtual void CreateCellContent(C1FlexGrid grid, Border cell, CellRange range)
        {
            var tb = new TextBlock();
            var col = grid.Columns[range.Column];
            if (col.Binding != null)
            {
                tb.DataContext = grid.Rows[range.Row].DataItem;
                tb.SetBinding(TextBlock.TextProperty, new Binding(col.BoundPropertyName) { StringFormat = string.IsNullOrEmpty(col.Format) ? null : "{0:" + col.Format + "}" });
            }
            cell.Child = tb;
        }

        public virtual void CreateCellContentEditor(C1FlexGrid grid, Border cell, CellRange range)
        {
            var tb = new TextBox();
            var col = grid.Columns[range.Column];
            tb.DataContext = grid.Rows[range.Row].DataItem;
            if (col.Binding != null)
                tb.SetBinding(TextBox.TextProperty, col.Binding);
            cell.Child = tb;
        }

        public virtual void DisposeCell(C1FlexGrid grid, CellType cellType, FrameworkElement cell)
        {
        }
    }
}
