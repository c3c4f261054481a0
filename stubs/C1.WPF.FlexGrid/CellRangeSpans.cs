// Stand-in for the grid control's cell range members that 019_Olap calls: spans, containment, the empty range and
// the range of a cell element the grid built.
using System.Windows;

namespace C1.WPF.FlexGrid
{
    public partial struct CellRange
    {
        /// <summary>Gets a range with no cells.</summary>
        public static readonly CellRange Empty = new CellRange(-1, -1);

        /// <summary>
        /// Initializes the range of a cell element built by the grid (empty for other elements).
        /// </summary>
        public CellRange(FrameworkElement cell)
        {
            var value = cell.GetValue(C1FlexGrid.CellRangeProperty);
            this = value is CellRange ? (CellRange)value : Empty;
        }

        /// <summary>Gets the number of rows.</summary>
        public int RowSpan { get { return BottomRow - TopRow + 1; } }

        /// <summary>Gets the number of columns.</summary>
        public int ColumnSpan { get { return RightColumn - LeftColumn + 1; } }

        /// <summary>
        /// Gets whether another range lies inside this one.
        /// </summary>
        public bool Contains(CellRange range)
        {
            return Contains(range.TopRow, range.LeftColumn) && Contains(range.BottomRow, range.RightColumn);
        }
    }

    public partial class CellRangeEventArgs
    {
        /// <summary>Gets the kind of cells of the panel the event concerns.</summary>
        public CellType CellType { get { return Panel.CellType; } }
    }
}
