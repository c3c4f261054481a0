// Stand-in for the grid control's layout queries (C1.WPF.FlexGrid), used by the Gantt chart (015): the top of a row,
// the height of a header panel and a full invalidation.
namespace C1.WPF.FlexGrid
{
    public partial class C1FlexGrid
    {
        /// <summary>
        /// Discards the built cells; <paramref name="all"/> also discards the header cells.
        /// </summary>
        public void Invalidate(bool all)
        {
            Invalidate();
        }
    }

    public partial class Row
    {
        /// <summary>
        /// Gets the distance from the top of the first row to the top of this row (hidden rows take no space).
        /// </summary>
        public double Top
        {
            get
            {
                double top = 0;
                if (Grid == null)
                    return top;
                foreach (Row r in Grid.Rows)
                {
                    if (ReferenceEquals(r, this))
                        break;
                    if (r.Visible)
                        top += r.ActualHeight;
                }
                return top;
            }
        }
    }

    public partial class GridPanel
    {
        /// <summary>
        /// Gets the height of the panel's visible rows.
        /// </summary>
        public double ActualHeight
        {
            get
            {
                double height = 0;
                foreach (Row r in Rows)
                    if (r.Visible)
                        height += r.ActualHeight;
                return height;
            }
        }
    }
}

namespace C1.WPF.FlexGrid
{
    public partial class C1FlexGrid
    {
        /// <summary>
        /// Discards the built cells of a range.
        /// </summary>
        public void Invalidate(CellRange range)
        {
            Invalidate();
        }
    }
}
