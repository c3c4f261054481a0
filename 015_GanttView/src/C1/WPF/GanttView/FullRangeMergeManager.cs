/*
 * Reports every data cell of a non-null grid as part of one range covering all rows and columns;
 * other cell types, or a null grid, keep the range passed in.
 */
using C1.WPF.FlexGrid;
using System.Windows.Controls;

namespace C1.WPF.GanttView
{
    class FullRangeMergeManager : IMergeManager
    {
        public CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange range)
        {
            if (grid != null && cellType == CellType.Cell)
            {
                range.Column = 0;
                range.Column2 = grid.Columns.Count - 1;
                range.Row = 0;
                range.Row2 = grid.Rows.Count - 1;
            }
            return range;
        }
    }
}
