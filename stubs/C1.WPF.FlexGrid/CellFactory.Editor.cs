// Stand-in for the grid control's cell editors (C1.WPF.FlexGrid.CellFactory.CreateCellEditor), used by the Gantt
// chart's cell factory (015): the editor of a cell is its border holding the content editor.
using System.Windows;

namespace C1.WPF.FlexGrid
{
    public partial class CellFactory
    {
        /// <summary>
        /// Creates the element that edits a cell.
        /// </summary>
        public virtual FrameworkElement CreateCellEditor(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            var border = CreateCellBorder(grid, cellType, range);
            CreateCellContentEditor(grid, border, range);
            return border;
        }
    }
}
