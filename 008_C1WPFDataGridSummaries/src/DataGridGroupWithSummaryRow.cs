/*
 * Replaces a grid's group header row with one that also shows aggregate results in the cells of
 * bound columns that carry aggregate functions. Handlers for the group's row changes and for
 * committed edits are attached when a presenter is bound and removed on unload. Each notification
 * refreshes the row so that its aggregates are recomputed. Cell content is a stack of one
 * presenter per aggregate, computed over the group's rows with recursion on.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Represents a group header and summary rows of a DataGrid control.
    /// </summary>
    public class DataGridGroupWithSummaryRow : DataGridGroupRow
    {
        #region ** fields

        /// <summary>
        /// True while the row-collection and commit handlers are attached, so that repeated
        /// presenter binds never subscribe twice.
        /// </summary>
        bool _hooked;

        #endregion


        public DataGridGroupWithSummaryRow()
        {
        }

        protected internal override void OnLoaded()
        {
            base.OnLoaded();

            // Reading DataGridSummaryRow's static field runs that type's static constructor, which
            // loads the style; the style stays null if loading failed.
            CellStyle = DataGridSummaryRow.s_readOnlyStyle;
        }
        protected internal override void OnUnloaded()
        {
            UnHookRows();

        }
        void HookRows()
        {
            if (!_hooked)
            {
                _hooked = true;
                Rows.CollectionChanged += OnRowsCollectionChanged;
                DataGrid.CommittedRowEdit += OnRowCommitted;
            }
        }

        void UnHookRows()
        {
            if (_hooked)
            {
                Rows.CollectionChanged -= OnRowsCollectionChanged;
                DataGrid.CommittedRowEdit -= OnRowCommitted;
                _hooked = false;
            }
        }

        protected override DataGridLength DefaultHeight
        {
            get
            {
                if (DataGrid != null)
                {
                    // Only a GroupRowHeight set locally on the grid is used; a value that comes
                    // from a style or a default leaves the height Auto.
                    var result = DataGrid.ReadLocalValue(C1DataGrid.GroupRowHeightProperty);
                    if (result == DependencyProperty.UnsetValue)
                        return DataGridLength.Auto;
                    else
                        return (DataGridLength) result;
                }
                return DataGridLength.Auto;
            }
        }

        void OnRowCommitted(object sender, DataGridRowEventArgs e)
        {
            Refresh(true, true, true);
        }

        void OnRowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh(true, true, true);
        }

        #region ** overrides

        protected internal override object GetRowPresenterRecyclingKey()
        {
            // The presenter type serves as the recycling key and matches what CreateRowPresenter
            // returns.
            return typeof(DataGridGroupWithSummaryRowPresenter);
        }

        protected internal override DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridGroupWithSummaryRowPresenter();
        }

        protected internal override void BindRowPresenter(DataGridRowPresenter presenter)
        {
            base.BindRowPresenter(presenter);
            // The handlers are attached at bind time, and the _hooked guard absorbs repeated binds
            // of the same row.
            HookRows();
        }

        protected internal override bool HasCellPresenter(DataGridColumn column)
        {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            // Only bound columns get cells, and UpdateAggregates relies on this when it casts the
            // column to DataGridBoundColumn.
            if (aggregates != null && aggregates.Count > 0 && column is DataGridBoundColumn)
            {
                return true;
            }
            return false;
        }

        protected internal override object GetCellContentRecyclingKey(DataGridColumn column)
        {
            return typeof(StackPanel);
        }

        protected internal override FrameworkElement CreateCellContent(DataGridColumn column)
        {
            return new StackPanel();
        }

        protected internal override void BindCellContent(FrameworkElement cellContent, DataGridColumn column)
        {
            var view = (StackPanel)cellContent;
            view.VerticalAlignment = column.VerticalAlignment;
            // Children are cleared and rebuilt on each bind, so a recycled StackPanel never keeps
            // another column's results.
            UpdateAggregates(column, view);
        }

        private void UpdateAggregates(DataGridColumn column, StackPanel view)
        {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            var dataColumn = column as DataGridBoundColumn;
            view.Children.Clear();
            foreach (var aggregate in aggregates)
            {
                var cp = aggregate.GetResult(Rows, dataColumn, true);
                cp.HorizontalAlignment = column.HorizontalAlignment;
                view.Children.Add(cp);
            }
         }

        protected internal override string GetCellText(DataGridColumn column)
        {
            string result = "";
            if (HasCellPresenter(column))
            {
                var aggregates = DataGridAggregate.GetAggregateFunctions(column);
                foreach (var aggregate in aggregates)
                {
                    var s = aggregate.GetResultText(this.Rows, column, true);
                    // The separator is added only after non-empty text, so if the first aggregate
                    // yields "" and the second yields "5", the cell text is "5".
                    if (!string.IsNullOrEmpty(result))
                        result += "\r";
                    result += s;
                }

            }
            return result;
        }
        #endregion
    }
}
