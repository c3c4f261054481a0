// Stand-in for the data grid's viewport and view (outside code): what part of the columns the
// grid's scroll area shows.
using System.Windows;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// The visible area of a <see cref="C1DataGrid"/>.
    /// </summary>
    public class DataGridViewport
    {
        private readonly C1DataGrid _grid;

        internal DataGridViewport(C1DataGrid grid)
        {
            _grid = grid;
        }

        /// <summary>
        /// Gets the size of the visible area.
        /// </summary>
        public Size Size
        {
            get { return _grid.ViewportSize; }
        }

        /// <summary>
        /// Gets how far the columns are scrolled to the left.
        /// </summary>
        public double HorizontalOffset
        {
            get { return _grid.ScrollOffset; }
        }

        /// <summary>
        /// Gets the display index of the first column in view, or -1.
        /// </summary>
        public int FirstVisibleColumn
        {
            get
            {
                for (int i = 0; i < _grid.Columns.Count; i++)
                {
                    var column = _grid.Columns[i];
                    if (column.HorizontalOffset + column.ActualWidth > HorizontalOffset)
                        return i;
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the index of the first row in view, or -1.
        /// </summary>
        public int FirstVisibleRow
        {
            get
            {
                int first, last;
                _grid.GetVisibleRows(out first, out last);
                return first;
            }
        }

        /// <summary>
        /// Gets the index of the last row in view, or -1.
        /// </summary>
        public int LastVisibleRow
        {
            get
            {
                int first, last;
                _grid.GetVisibleRows(out first, out last);
                return last;
            }
        }

        /// <summary>
        /// Gets the display index of the last column in view, or -1.
        /// </summary>
        public int LastVisibleColumn
        {
            get
            {
                int last = -1;
                for (int i = 0; i < _grid.Columns.Count; i++)
                {
                    if (_grid.Columns[i].HorizontalOffset < HorizontalOffset + Size.Width)
                        last = i;
                }
                return last;
            }
        }
    }

    /// <summary>
    /// The grid's layout of frozen columns.
    /// </summary>
    public class DataGridView
    {
        internal DataGridView()
        {
        }

        /// <summary>
        /// Gets the width of the frozen columns on the leading side, or on the trailing side when
        /// <paramref name="leading"/> is false. The stand-in freezes no columns, so both are 0.
        /// </summary>
        public double GetFrozenWidth(bool leading)
        {
            return 0;
        }
    }
}
