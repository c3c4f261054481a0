// Stand-in for the grid control's rows and columns (C1.WPF.FlexGrid.Row, Column and their collections).
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Base of rows and columns: size, visibility and the owning grid.
    /// </summary>
    public abstract partial class RowCol
    {
        private bool _visible = true;

        public C1FlexGrid Grid { get; internal set; }
        public int Index { get; internal set; } = -1;
        public bool IsReadOnly { get; set; }
        public bool AllowDragging { get; set; } = true;
        public bool AllowResizing { get; set; } = true;
        public object Tag { get; set; }
        public FontWeight? FontWeight { get; set; }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    if (Grid != null)
                        Grid.Invalidate();
                }
            }
        }
    }

    /// <summary>
    /// A grid row, bound to one data item.
    /// </summary>
    public partial class Row : RowCol
    {
        private double _height = -1;

        public object DataItem { get; set; }

        /// <summary>
        /// Gets or sets the height; a negative value means the grid's default height.
        /// </summary>
        public double Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public double ActualHeight
        {
            // A negative height gives a fixed 24 in this stub, not the collection's DefaultSize as
            // in the grid control, so setting Rows.DefaultSize changes no row height here.
            get { return _height >= 0 ? _height : 24.0; }
        }

        public object this[int column]
        {
            get
            {
                var col = Grid != null && column >= 0 && column < Grid.Columns.Count ? Grid.Columns[column] : null;
                if (col == null || DataItem == null || string.IsNullOrEmpty(col.BoundPropertyName))
                    return null;
                var pi = DataItem.GetType().GetProperty(col.BoundPropertyName);
                return pi != null ? pi.GetValue(DataItem, null) : null;
            }
        }
    }

    /// <summary>
    /// A grid column, bound to one property of the row items.
    /// </summary>
    public partial class Column : RowCol
    {
        private Binding _binding;
        private GridLength _width = GridLength.Auto;

        public string ColumnName { get; set; }
        public string Header { get; set; }
        public Type DataType { get; set; }
        public string Format { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public HorizontalAlignment HeaderHorizontalAlignment { get; set; }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public GridLength Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public double ActualWidth
        {
            // An Auto or star width gives 0 in this stub, unlike the grid control, which sizes
            // such columns; only absolute widths have a size here.
            get { return _width.IsAbsolute ? _width.Value : 0; }
        }

        public Binding Binding
        {
            get { return _binding; }
            set
            {
                _binding = value;
                if (value != null && value.Path != null && string.IsNullOrEmpty(ColumnName))
                    ColumnName = value.Path.Path;
            }
        }

        public string BoundPropertyName
        {
            get { return _binding != null && _binding.Path != null ? _binding.Path.Path : null; }
        }
    }

    /// <summary>
    /// The rows of a grid panel.
    /// </summary>
    public class RowCollection : ObservableCollection<Row>
    {
        private readonly C1FlexGrid _grid;

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        public double DefaultSize { get; set; } = 24.0;

        protected override void InsertItem(int index, Row item)
        {
            item.Grid = _grid;
            base.InsertItem(index, item);
            Reindex();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            Reindex();
        }

        private void Reindex()
        {
            for (int i = 0; i < Count; i++)
                this[i].Index = i;
        }
    }

    /// <summary>
    /// The columns of a grid panel.
    /// </summary>
    public partial class ColumnCollection : ObservableCollection<Column>
    {
        private readonly C1FlexGrid _grid;

        internal ColumnCollection(C1FlexGrid grid)
        {
            _grid = grid;
        }

        public double DefaultSize { get; set; } = 64.0;

        public Column this[string name]
        {
            get
            {
                foreach (Column c in this)
                    if (c.ColumnName == name)
                        return c;
                return null;
            }
        }

        /// <summary>
        /// Only insertion renumbers columns in this stub, so removing one leaves the later columns'
        /// Index as it was.
        /// </summary>
        protected override void InsertItem(int index, Column item)
        {
            item.Grid = _grid;
            base.InsertItem(index, item);
            for (int i = 0; i < Count; i++)
                this[i].Index = i;
        }
    }
}
