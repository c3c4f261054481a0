// Stand-in for the grid control (C1.WPF.FlexGrid.C1FlexGrid): a control holding rows, columns, header panels,
// a selection and a scroll position, building its cells through a CellFactory. Only the members its callers use.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// A grid control that shows the items of its ItemsSource as rows.
    /// </summary>
    public partial class C1FlexGrid : Control
    {
        private IEnumerable _itemsSource;
        private CellRange _selection = new CellRange(-1, -1);
        private Point _scrollPosition;

        public C1FlexGrid()
        {
            Rows = new RowCollection(this);
            Columns = new ColumnCollection(this);
            Cells = new GridPanel(this, CellType.Cell, Rows, Columns);
            ColumnHeaders = new GridPanel(this, CellType.ColumnHeader, new RowCollection(this), Columns);
            ColumnHeaders.Rows.Add(new Row());
            RowHeaders = new GridPanel(this, CellType.RowHeader, Rows, new ColumnCollection(this));
            RowHeaders.Columns.Add(new Column());
            CellFactory = new CellFactory();
        }

        public RowCollection Rows { get; private set; }
        public ColumnCollection Columns { get; private set; }
        public GridPanel Cells { get; private set; }
        public GridPanel ColumnHeaders { get; private set; }
        public GridPanel RowHeaders { get; private set; }
        public CellFactory CellFactory { get; set; }
        public IMergeManager MergeManager { get; set; }
        public bool IsReadOnly { get; set; }
        public bool ShowErrors { get; set; }
        public double TreeIndent { get; set; } = 16;
        public bool AutoGenerateColumns { get; set; } = true;
        public Brush GridLinesBrush { get; set; }
        public Brush RowHeaderForeground { get; set; }
        public Brush ColumnHeaderForeground { get; set; }
        public FontWeight? HeaderFontWeight { get; set; }
        public FrameworkElement ActiveEditor { get; protected set; }

        /// <summary>
        /// Gets or sets the items shown as rows; each item gets one bound row.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                Rows.Clear();
                if (value != null)
                {
                    foreach (object item in value)
                        Rows.Add(new Row { DataItem = item });
                }
                GenerateColumns(value);
                Invalidate();
            }
        }

        public CellRange Selection
        {
            get { return _selection; }
        }

        public Point ScrollPosition
        {
            get { return _scrollPosition; }
            set
            {
                if (_scrollPosition != value)
                {
                    _scrollPosition = value;
                    OnScrollPositionChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler<CellRangeEventArgs> SelectionChanging;
        public event EventHandler<CellRangeEventArgs> SelectionChanged;
        public event EventHandler ScrollPositionChanged;

        /// <summary>
        /// Selects a range; raises SelectionChanging (which may cancel) and SelectionChanged.
        /// </summary>
        public void Select(CellRange range, bool scrollIntoView)
        {
            var e = new CellRangeEventArgs(Cells, range);
            OnSelectionChanging(e);
            if (e.Cancel)
                return;
            _selection = range;
            if (scrollIntoView)
                ScrollIntoView(range.Row, range.Column);
            OnSelectionChanged(new CellRangeEventArgs(Cells, range));
        }

        public void Select(int row, int col)
        {
            Select(new CellRange(row, col), true);
        }

        public virtual void ScrollIntoView(int row, int col)
        {
            if (row < 0 || row >= Rows.Count)
                return;
            double top = Rows[row].Top;
            if (top < -ScrollPosition.Y || top + Rows[row].ActualHeight > -ScrollPosition.Y + ActualHeight)
                ScrollPosition = new Point(ScrollPosition.X, -top);
        }

        protected virtual void OnSelectionChanging(CellRangeEventArgs e)
        {
            SelectionChanging?.Invoke(this, e);
        }

        protected virtual void OnSelectionChanged(CellRangeEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        protected virtual void OnScrollPositionChanged(EventArgs e)
        {
            ScrollPositionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Discards the built cells so that they are built again on the next layout pass.
        /// </summary>
        public void Invalidate()
        {
            InvalidateMeasure();
            InvalidateVisual();
            OnInvalidated();
        }

        public void InvalidateLayout(bool all)
        {
            InvalidateMeasure();
        }

        public bool StartEditing(bool fullEdit)
        {
            return !IsReadOnly;
        }

        public bool FinishEditing(bool cancel)
        {
            ActiveEditor = null;
            return true;
        }
    }

    /// <summary>
    /// The kinds of cells a grid panel holds.
    /// </summary>
    public enum CellType
    {
        None,
        Cell,
        ColumnHeader,
        RowHeader,
        TopLeft
    }

    /// <summary>
    /// One of the grid's panels: a cell type over a row and a column collection.
    /// </summary>
    public partial class GridPanel
    {
        internal GridPanel(C1FlexGrid grid, CellType cellType, RowCollection rows, ColumnCollection columns)
        {
            Grid = grid;
            CellType = cellType;
            Rows = rows;
            Columns = columns;
        }

        public C1FlexGrid Grid { get; private set; }
        public CellType CellType { get; private set; }
        public RowCollection Rows { get; private set; }
        public ColumnCollection Columns { get; private set; }
    }

    /// <summary>
    /// Arguments of the selection events.
    /// </summary>
    public partial class CellRangeEventArgs : CancelEventArgs
    {
        public CellRangeEventArgs(GridPanel panel, CellRange range)
        {
            Panel = panel;
            CellRange = range;
        }

        public GridPanel Panel { get; private set; }
        public CellRange CellRange { get; private set; }
        public int Row { get { return CellRange.Row; } }
        public int Column { get { return CellRange.Column; } }
    }

    /// <summary>
    /// Decides which cells are merged into one.
    /// </summary>
    public interface IMergeManager
    {
        CellRange GetMergedRange(C1FlexGrid grid, CellType cellType, CellRange range);
    }
}
