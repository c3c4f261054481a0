// Stand-in for the data grid's row and cell presenters (outside code): a row presenter is a panel
// laying out its row's cells at their columns' offsets, after the grouping indent; any other child
// (a group's header text) fills the space before the first cell.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// Shows a <see cref="DataGridRow"/> on screen.
    /// </summary>
    public class DataGridRowPresenter : Panel
    {
        /// <summary>
        /// Gets the grid showing the row.
        /// </summary>
        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>
        /// Gets the row shown.
        /// </summary>
        public DataGridRow Row { get; internal set; }

        /// <summary>
        /// The key the grid keeps this presenter under for reuse.
        /// </summary>
        internal object RecyclingKey { get; set; }

        /// <summary>
        /// Attaches the presenter to its row and binds it.
        /// </summary>
        internal protected virtual void Load()
        {
            Row.Presenter = this;
            Row.BindRowPresenter(this);
        }

        /// <summary>
        /// Gives the cells' contents back to the grid for reuse and detaches from the row.
        /// </summary>
        internal protected virtual void Unload()
        {
            ReleaseCells();
            Row.Presenter = null;
        }

        /// <summary>
        /// Rebuilds the cells: one for each column the row has a cell for, its content reused from
        /// the grid or created by the row, then bound by the row.
        /// </summary>
        internal virtual void BuildCells()
        {
            ReleaseCells();
            foreach (var column in DataGrid.Columns)
            {
                if (!Row.HasCellPresenter(column))
                    continue;
                var key = Row.GetCellContentRecyclingKey(column);
                var content = DataGrid.TakeCellContent(key) ?? Row.CreateCellContent(column);
                Row.BindCellContent(content, column);
                var cell = new DataGridCellPresenter { Column = column, RecyclingKey = key, Content = content };
                if (Row.CellStyle != null)
                    cell.Style = Row.CellStyle;
                Children.Add(cell);
            }
            DataGrid.InvalidateMeasure();
        }

        /// <summary>
        /// Binds the existing cells' contents again.
        /// </summary>
        internal void BindCells()
        {
            foreach (var cell in Children.OfType<DataGridCellPresenter>())
                Row.BindCellContent((FrameworkElement)cell.Content, cell.Column);
            DataGrid.InvalidateMeasure();
        }

        private void ReleaseCells()
        {
            foreach (var cell in Children.OfType<DataGridCellPresenter>().ToList())
            {
                var content = (FrameworkElement)cell.Content;
                cell.Content = null;
                Children.Remove(cell);
                DataGrid.PutCellContent(cell.RecyclingKey, content);
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double height = 0;
            var unbounded = new Size(double.PositiveInfinity, double.PositiveInfinity);
            foreach (UIElement child in Children)
            {
                child.Measure(unbounded);
                height = Math.Max(height, child.DesiredSize.Height);
            }
            return new Size(DataGrid == null ? 0 : DataGrid.LeadingWidth + DataGrid.ColumnsWidth, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            double leading = DataGrid == null ? 0 : DataGrid.LeadingWidth;
            double firstCell = finalSize.Width;
            foreach (var cell in Children.OfType<DataGridCellPresenter>())
            {
                double x = leading + cell.Column.HorizontalOffset;
                cell.Arrange(new Rect(x, 0, cell.Column.ActualWidth, finalSize.Height));
                firstCell = Math.Min(firstCell, x);
            }
            double indent = Row == null || DataGrid == null ? 0 : Row.Level * DataGrid.IndentWidth;
            foreach (UIElement child in Children)
            {
                if (!(child is DataGridCellPresenter))
                    child.Arrange(new Rect(indent, 0, Math.Max(0, firstCell - indent), finalSize.Height));
            }
            return finalSize;
        }
    }

    /// <summary>
    /// Shows a row that can be selected, such as an item or summary row.
    /// </summary>
    public class DataGridSelectableRowPresenter : DataGridRowPresenter
    {
    }

    /// <summary>
    /// Shows a <see cref="DataGridGroupRow"/>: its header text, then the cells it has.
    /// </summary>
    public class DataGridGroupRowPresenter : DataGridRowPresenter
    {
        private readonly TextBlock _header = new TextBlock { VerticalAlignment = VerticalAlignment.Center };

        /// <summary>
        /// Initializes a group row presenter.
        /// </summary>
        public DataGridGroupRowPresenter()
        {
            Children.Add(_header);
        }

        internal override void BuildCells()
        {
            base.BuildCells();
            _header.Text = ((DataGridGroupRow)Row).HeaderText;
        }
    }

    /// <summary>
    /// Holds one cell's content; a row's CellStyle applies to it.
    /// </summary>
    public class DataGridCellPresenter : ContentControl
    {
        /// <summary>
        /// Gets the column of the cell.
        /// </summary>
        public DataGridColumn Column { get; internal set; }

        internal object RecyclingKey { get; set; }
    }
}
