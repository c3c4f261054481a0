// Stand-in for the grid control (C1.WPF.FlexGrid.C1FlexGrid): the members that 019_Olap's pivot grid and print
// manager call: options, the top-left panel, the collection view, cell values through the items' properties,
// hit testing over the rows' and columns' sizes, header auto-sizing, and printed pages built from the cell factory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Where a point falls in a grid.
    /// </summary>
    public class HitTestInfo
    {
        internal HitTestInfo(int row, int column, CellType cellType)
        {
            Row = row;
            Column = column;
            CellType = cellType;
        }

        /// <summary>Gets the row index in the panel hit, or -1.</summary>
        public int Row { get; private set; }

        /// <summary>Gets the column index in the panel hit, or -1.</summary>
        public int Column { get; private set; }

        /// <summary>Gets the kind of panel hit.</summary>
        public CellType CellType { get; private set; }
    }

    public partial class C1FlexGrid
    {
        /// <summary>Identifies the attached range of a cell element built by the grid.</summary>
        public static readonly DependencyProperty CellRangeProperty =
            DependencyProperty.RegisterAttached("CellRange", typeof(object), typeof(C1FlexGrid), new PropertyMetadata(null));

        private GridPanel _topLeftCells;

        /// <summary>Gets or sets what the user may drag.</summary>
        public AllowDragging AllowDragging { get; set; } = AllowDragging.Columns;

        /// <summary>Gets or sets what the user may freeze.</summary>
        public AllowFreezing AllowFreezing { get; set; }

        /// <summary>Gets or sets which panels merge equal neighbouring cells.</summary>
        public AllowMerging AllowMerging { get; set; }

        /// <summary>Gets or sets how the user selects.</summary>
        public SelectionMode SelectionMode { get; set; } = SelectionMode.CellRange;

        /// <summary>Gets or sets which header panels show.</summary>
        public HeadersVisibility HeadersVisibility { get; set; } = HeadersVisibility.All;

        /// <summary>Gets or sets where the new-row template shows.</summary>
        public NewRowPosition NewRowPosition { get; set; }

        /// <summary>Gets the panel above the row headers, left of the column headers.</summary>
        public GridPanel TopLeftCells
        {
            get
            {
                if (_topLeftCells == null)
                    _topLeftCells = new GridPanel(this, CellType.TopLeft, ColumnHeaders.Rows, RowHeaders.Columns);
                return _topLeftCells;
            }
        }

        /// <summary>Gets the collection view over the items, or null.</summary>
        public ICollectionView CollectionView
        {
            get { return ItemsSource == null ? null : ItemsSource as ICollectionView ?? CollectionViewSource.GetDefaultView(ItemsSource); }
        }

        /// <summary>
        /// Gets or sets the value of a cell: the bound property of the row's item.
        /// </summary>
        public object this[int row, int col]
        {
            get
            {
                var pd = GetProperty(row, col);
                return pd == null ? null : pd.GetValue(Rows[row].DataItem);
            }
            set
            {
                var pd = GetProperty(row, col);
                if (pd != null && !pd.IsReadOnly)
                    pd.SetValue(Rows[row].DataItem, value);
            }
        }

        PropertyDescriptor GetProperty(int row, int col)
        {
            var item = Rows[row].DataItem;
            var name = Columns[col].BoundPropertyName;
            return item == null || string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(item)[name];
        }

        /// <summary>Fires after the user resizes a column.</summary>
        public event EventHandler<CellRangeEventArgs> ResizedColumn;

        /// <summary>Fires after the rows are sorted by a column.</summary>
        public event EventHandler<CellRangeEventArgs> SortedColumn;

        /// <summary>Raises <see cref="ResizedColumn"/>.</summary>
        protected virtual void OnResizedColumn(CellRangeEventArgs e)
        {
            ResizedColumn?.Invoke(this, e);
        }

        /// <summary>Raises <see cref="SortedColumn"/>.</summary>
        protected virtual void OnSortedColumn(CellRangeEventArgs e)
        {
            SortedColumn?.Invoke(this, e);
        }

        /// <summary>
        /// Selects a cell.
        /// </summary>
        public void Select(int row, int col, bool scrollIntoView)
        {
            Select(new CellRange(row, col), scrollIntoView);
        }

        /// <summary>
        /// Gets whether a cell is the cursor, selected, or neither.
        /// </summary>
        public SelectedState GetSelectedState(CellRange range)
        {
            var sel = Selection;
            if (!sel.IsValid || !sel.Contains(range.Row, range.Column))
                return SelectedState.None;
            return sel.Row == range.Row && sel.Column == range.Column ? SelectedState.Cursor : SelectedState.Selected;
        }

        void GenerateColumns(IEnumerable source)
        {
            // columns the caller added stay; only generated ones follow the items
            if (!AutoGenerateColumns || Columns.Any(c => !c.AutoGenerated))
                return;
            Columns.Clear();
            if (source == null)
                return;
            var typed = source as ITypedList ?? (source is ICollectionView ? ((ICollectionView)source).SourceCollection as ITypedList : null);
            PropertyDescriptorCollection props = null;
            if (typed != null)
                props = typed.GetItemProperties(null);
            else if (Rows.Count > 0 && Rows[0].DataItem != null)
                props = TypeDescriptor.GetProperties(Rows[0].DataItem);
            if (props == null)
                return;
            foreach (PropertyDescriptor pd in props)
                Columns.Add(new Column { Binding = new Binding(pd.Name), DataType = pd.PropertyType, AutoGenerated = true });
        }

        bool ShowsColumnHeaders { get { return HeadersVisibility == HeadersVisibility.Column || HeadersVisibility == HeadersVisibility.All; } }

        bool ShowsRowHeaders { get { return HeadersVisibility == HeadersVisibility.Row || HeadersVisibility == HeadersVisibility.All; } }

        static double WidthOf(Column c, ColumnCollection cols)
        {
            return c.Width.IsAbsolute ? c.Width.Value : cols.DefaultSize;
        }

        /// <summary>
        /// Gets the cell under the mouse.
        /// </summary>
        public HitTestInfo HitTest(MouseEventArgs e)
        {
            return HitTest(e.GetPosition(this));
        }

        /// <summary>
        /// Gets the cell at a point of the grid.
        /// </summary>
        public HitTestInfo HitTest(Point pt)
        {
            double headerHeight = ShowsColumnHeaders ? ColumnHeaders.ActualHeight : 0;
            double headerWidth = ShowsRowHeaders ? RowHeaders.Columns.Where(c => c.Visible).Sum(c => WidthOf(c, RowHeaders.Columns)) : 0;
            bool inHeaderRows = pt.Y < headerHeight, inHeaderCols = pt.X < headerWidth;

            int row = -1, col = -1;
            double y = inHeaderRows ? pt.Y : pt.Y - headerHeight - ScrollPosition.Y;
            var rows = inHeaderRows ? ColumnHeaders.Rows : Rows;
            for (int r = 0; r < rows.Count; r++)
            {
                if (!rows[r].Visible)
                    continue;
                if (y < rows[r].ActualHeight) { row = r; break; }
                y -= rows[r].ActualHeight;
            }
            double x = inHeaderCols ? pt.X : pt.X - headerWidth - ScrollPosition.X;
            var cols = inHeaderCols ? RowHeaders.Columns : Columns;
            for (int c = 0; c < cols.Count; c++)
            {
                if (!cols[c].Visible)
                    continue;
                double w = WidthOf(cols[c], cols);
                if (x < w) { col = c; break; }
                x -= w;
            }
            var type = row < 0 || col < 0 ? CellType.None
                : inHeaderRows && inHeaderCols ? CellType.TopLeft
                : inHeaderRows ? CellType.ColumnHeader
                : inHeaderCols ? CellType.RowHeader
                : CellType.Cell;
            return new HitTestInfo(row, col, type);
        }

        /// <summary>
        /// Sizes column header rows to their text, plus <paramref name="extraSpace"/>.
        /// </summary>
        public void AutoSizeFixedRows(int row1, int row2, int extraSpace)
        {
            for (int r = Math.Max(row1, 0); r <= row2 && r < ColumnHeaders.Rows.Count; r++)
            {
                double height = 0;
                for (int c = 0; c < Columns.Count; c++)
                {
                    var tb = new TextBlock { Text = Convert.ToString(ColumnHeaders[r, c]), FontFamily = FontFamily, FontSize = FontSize, TextWrapping = TextWrapping.Wrap };
                    tb.Measure(new Size(WidthOf(Columns[c], Columns), double.PositiveInfinity));
                    height = Math.Max(height, tb.DesiredSize.Height);
                }
                ColumnHeaders.Rows[r].Height = height + extraSpace;
            }
        }

        /// <summary>
        /// Builds the grid as printed pages of at most <paramref name="pageSize"/>, the headers repeated on each.
        /// SinglePage puts all rows on one page (to be scaled down); other modes break the rows over pages.
        /// </summary>
        public List<FrameworkElement> GetPageImages(ScaleMode scaleMode, Size pageSize, int maxPages)
        {
            var pages = new List<FrameworkElement>();
            var headerRows = ShowsColumnHeaders ? Enumerable.Range(0, ColumnHeaders.Rows.Count).Where(r => ColumnHeaders.Rows[r].Visible).ToList() : new List<int>();
            var headerCols = ShowsRowHeaders ? Enumerable.Range(0, RowHeaders.Columns.Count).Where(c => RowHeaders.Columns[c].Visible).ToList() : new List<int>();
            var rows = Enumerable.Range(0, Rows.Count).Where(r => Rows[r].Visible).ToList();
            var cols = Enumerable.Range(0, Columns.Count).Where(c => Columns[c].Visible).ToList();
            double headerHeight = headerRows.Sum(r => ColumnHeaders.Rows[r].ActualHeight);
            int perPage = rows.Count;
            if (scaleMode != ScaleMode.SinglePage && rows.Count > 0)
                perPage = Math.Max(1, (int)((pageSize.Height - headerHeight) / Rows.DefaultSize));
            for (int start = 0; start == 0 || (start < rows.Count && pages.Count < maxPages); start += perPage)
            {
                pages.Add(BuildPage(headerRows, headerCols, rows.Skip(start).Take(perPage).ToList(), cols));
                if (perPage == 0)
                    break;
            }
            return pages;
        }

        FrameworkElement BuildPage(List<int> headerRows, List<int> headerCols, List<int> rows, List<int> cols)
        {
            var page = new Grid();
            foreach (var c in headerCols)
                page.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(WidthOf(RowHeaders.Columns[c], RowHeaders.Columns)) });
            foreach (var c in cols)
                page.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(WidthOf(Columns[c], Columns)) });
            foreach (var r in headerRows)
                page.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ColumnHeaders.Rows[r].ActualHeight) });
            foreach (var r in rows)
                page.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Rows[r].ActualHeight) });

            AddCells(page, CellType.TopLeft, headerRows, headerCols, 0, 0);
            AddCells(page, CellType.ColumnHeader, headerRows, cols, 0, headerCols.Count);
            AddCells(page, CellType.RowHeader, rows, headerCols, headerRows.Count, 0);
            AddCells(page, CellType.Cell, rows, cols, headerRows.Count, headerCols.Count);
            return page;
        }

        void AddCells(Grid page, CellType cellType, List<int> rows, List<int> cols, int rowOffset, int colOffset)
        {
            var factory = CellFactory ?? new CellFactory();
            for (int i = 0; i < rows.Count; i++)
            {
                for (int j = 0; j < cols.Count; j++)
                {
                    var range = new CellRange(rows[i], cols[j]);
                    if (MergeManager != null && AllowMerging != AllowMerging.None)
                        range = MergeManager.GetMergedRange(this, cellType, range);
                    // a merged range is placed once, at its first cell on this page
                    int top = rows.FindIndex(r => r >= range.TopRow), left = cols.FindIndex(c => c >= range.LeftColumn);
                    if (top != i || left != j)
                        continue;
                    var cell = factory.CreateCell(this, cellType, range);
                    cell.SetValue(CellRangeProperty, range);
                    var bdr = cell as Border;
                    if (bdr != null)
                        factory.ApplyCellStyles(this, cellType, range, bdr);
                    Grid.SetRow(cell, rowOffset + i);
                    Grid.SetColumn(cell, colOffset + j);
                    Grid.SetRowSpan(cell, Math.Max(1, rows.Count(r => r >= range.TopRow && r <= range.BottomRow)));
                    Grid.SetColumnSpan(cell, Math.Max(1, cols.Count(c => c >= range.LeftColumn && c <= range.RightColumn)));
                    page.Children.Add(cell);
                }
            }
        }
    }
}
