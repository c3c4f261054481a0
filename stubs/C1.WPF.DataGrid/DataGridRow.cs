// Stand-in for the data grid's rows (outside code): a row is the model of one line of the grid; the
// grid hands it a presenter while it is shown, and the row's virtual hooks decide which cells the
// presenter holds and what they show. Item rows show their item's values in text boxes.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// The kinds of rows of a <see cref="C1DataGrid"/>.
    /// </summary>
    public enum DataGridRowType
    {
        /// <summary>A row showing an item of the grid's ItemsSource.</summary>
        Item,
        /// <summary>A group header holding the rows of one group.</summary>
        Group,
        /// <summary>A row of <see cref="C1DataGrid.TopRows"/>.</summary>
        Top,
        /// <summary>A row of <see cref="C1DataGrid.BottomRows"/>.</summary>
        Bottom,
    }

    /// <summary>
    /// A row of a <see cref="C1DataGrid"/>.
    /// </summary>
    public class DataGridRow
    {
        /// <summary>
        /// Initializes an editable row.
        /// </summary>
        public DataGridRow()
        {
            IsEditable = true;
        }

        /// <summary>
        /// Gets the grid holding the row.
        /// </summary>
        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>
        /// Gets the collection the row belongs to.
        /// </summary>
        public DataGridRowCollection ParentCollection { get; internal set; }

        /// <summary>
        /// Gets the kind of the row.
        /// </summary>
        public DataGridRowType Type { get; internal set; }

        /// <summary>
        /// Gets the grouping depth of the row (0 outside groups).
        /// </summary>
        public int Level { get; internal set; }

        /// <summary>
        /// Gets the item the row shows.
        /// </summary>
        public object DataItem { get; internal set; }

        /// <summary>
        /// Gets or sets whether the row's cells may be edited.
        /// </summary>
        public bool IsEditable { get; set; }

        /// <summary>
        /// Gets or sets whether the separator after frozen columns is drawn on this row.
        /// </summary>
        public bool ShowVerticalFreezingSeparator { get; set; }

        /// <summary>
        /// Gets or sets the style of the row's cell presenters.
        /// </summary>
        public Style CellStyle { get; set; }

        /// <summary>
        /// Gets or sets the style of the row's presenter.
        /// </summary>
        public Style RowStyle { get; set; }

        /// <summary>
        /// The presenter showing the row, null while the row is not shown.
        /// </summary>
        internal DataGridRowPresenter Presenter { get; set; }

        /// <summary>
        /// Gets the height of the row when nothing else sets it.
        /// </summary>
        protected virtual DataGridLength DefaultHeight
        {
            get { return DataGridLength.Auto; }
        }

        /// <summary>
        /// Called when the grid starts showing the row, before its presenter is bound.
        /// </summary>
        protected internal virtual void OnLoaded()
        {
            // Item rows need nothing from the grid beyond their presenter.
        }

        /// <summary>
        /// Called when the grid stops showing the row.
        /// </summary>
        protected internal virtual void OnUnloaded()
        {
            // Item rows hold no subscriptions to release.
        }

        /// <summary>
        /// Updates what the shown row displays: the presenter's style and height and all its cells
        /// (<paramref name="rowPresenter"/>), the set of cells (<paramref name="cellPresenters"/>),
        /// or only the cells' contents (<paramref name="cellContent"/>).
        /// </summary>
        public void Refresh(bool cellContent, bool rowPresenter, bool cellPresenters)
        {
            var presenter = Presenter;
            if (presenter == null)
                return;
            if (rowPresenter)
                BindRowPresenter(presenter);
            else if (cellPresenters)
                presenter.BuildCells();
            else if (cellContent)
                presenter.BindCells();
        }

        /// <summary>
        /// Gets the key under which the grid keeps this row's presenter for reuse.
        /// </summary>
        protected internal virtual object GetRowPresenterRecyclingKey()
        {
            return typeof(DataGridRowPresenter);
        }

        /// <summary>
        /// Creates the presenter showing this kind of row.
        /// </summary>
        protected internal virtual DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridRowPresenter();
        }

        /// <summary>
        /// Applies the row's style and height to the presenter and builds its cells.
        /// </summary>
        protected internal virtual void BindRowPresenter(DataGridRowPresenter presenter)
        {
            presenter.Style = RowStyle;
            var height = DefaultHeight;
            presenter.Height = height.IsAbsolute ? height.Value : double.NaN;
            presenter.BuildCells();
        }

        /// <summary>
        /// Gets whether the row shows a cell for the column.
        /// </summary>
        protected internal virtual bool HasCellPresenter(DataGridColumn column)
        {
            return Type == DataGridRowType.Item;
        }

        /// <summary>
        /// Gets the key under which the grid keeps the column's cell content for reuse.
        /// </summary>
        protected internal virtual object GetCellContentRecyclingKey(DataGridColumn column)
        {
            return typeof(TextBox);
        }

        /// <summary>
        /// Creates the element shown in the column's cell: a text box that commits its edit when
        /// it loses the keyboard focus.
        /// </summary>
        protected internal virtual FrameworkElement CreateCellContent(DataGridColumn column)
        {
            var box = new TextBox();
            box.LostKeyboardFocus += OnCellLostKeyboardFocus;
            return box;
        }

        /// <summary>
        /// Shows the row's value for the column in the cell content: a bound column binds the
        /// text box to the item through the column's Binding, any other column shows its text.
        /// </summary>
        protected internal virtual void BindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            var box = (TextBox)cellContent;
            var bound = column as DataGridBoundColumn;
            box.Tag = this;
            box.DataContext = DataItem;
            box.IsReadOnly = !IsEditable || bound == null || bound.Binding == null;
            box.HorizontalContentAlignment = column.HorizontalAlignment;
            box.VerticalContentAlignment = column.VerticalAlignment;
            if (box.IsReadOnly)
            {
                // A reused box may still be bound to another row's item.
                BindingOperations.ClearBinding(box, TextBox.TextProperty);
                box.Text = GetCellText(column);
            }
            else
                box.SetBinding(TextBox.TextProperty, bound.Binding);
        }

        /// <summary>
        /// Gets the text of the row's cell in the column.
        /// </summary>
        protected internal virtual string GetCellText(DataGridColumn column)
        {
            return Convert.ToString(column.GetCellValue(this), CultureInfo.CurrentCulture);
        }

        static void OnCellLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var box = (TextBox)sender;
            var row = box.Tag as DataGridRow;
            var expression = box.GetBindingExpression(TextBox.TextProperty);
            if (row == null || row.DataGrid == null || box.IsReadOnly || expression == null)
                return;
            expression.UpdateSource();
            row.DataGrid.OnCommittedRowEdit(row);
        }
    }

    /// <summary>
    /// A group header row holding the rows of one group; it shows the group's value and item count.
    /// </summary>
    public class DataGridGroupRow : DataGridRow
    {
        private readonly DataGridRowCollection _rows = new DataGridRowCollection();

        /// <summary>
        /// Initializes a group row.
        /// </summary>
        public DataGridGroupRow()
        {
            IsEditable = false;
        }

        /// <summary>
        /// Gets the rows of the group.
        /// </summary>
        public DataGridRowCollection Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// The value the grouped column has in every item of the group.
        /// </summary>
        internal object GroupKey { get; set; }

        /// <summary>
        /// Group rows follow the grid's GroupRowHeight.
        /// </summary>
        protected override DataGridLength DefaultHeight
        {
            get { return DataGrid != null ? DataGrid.GroupRowHeight : DataGridLength.Auto; }
        }

        protected internal override object GetRowPresenterRecyclingKey()
        {
            return typeof(DataGridGroupRowPresenter);
        }

        protected internal override DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridGroupRowPresenter();
        }

        /// <summary>
        /// Gets the header text: the group's value and its number of items.
        /// </summary>
        internal string HeaderText
        {
            get
            {
                int count = Rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => true).Count();
                return string.Format(CultureInfo.CurrentCulture, "{0} ({1})", GroupKey, count);
            }
        }
    }
}
