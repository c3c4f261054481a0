/*
 * A non-editable grid row that shows, in each column with aggregate functions, the results
 * computed over the row collection it belongs to. Its static constructor loads the read-only cell
 * and summary row styles from the assembly's themes/generic.xaml, and the group summary row also
 * uses these styles. While loaded, the row listens to changes of its parent collection and to
 * committed edits, and refreshes so that the results are recomputed. Unloading detaches those
 * handlers.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Represents summary row of a DataGrid control.
    /// </summary>
    public class DataGridSummaryRow : DataGridRow
    {
        #region ** fields

        /// <summary>
        /// Shared cell style for summary cells; it is null if the resource dictionary failed to
        /// load.
        /// </summary>
        static internal Style s_readOnlyStyle;
        /// <summary>
        /// Row style applied to summary rows that lack one; it is likewise null on load failure.
        /// </summary>
        static internal Style s_summaryRowStyle;

        #endregion

        #region ** initialization

        /// <summary>
        /// Initializes the class.
        /// </summary>
        static DataGridSummaryRow()
        {
            try
            {
                var rd = new ResourceDictionary();
                // The URI names the assembly by the part of its full name before the first ", ",
                // which gives a relative "/Name;component/themes/generic.xaml" path.
                rd.Source = new Uri("/" + global::System.Reflection.Assembly.GetExecutingAssembly().ToString().Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries)[0] + ";component/themes/generic.xaml", UriKind.Relative);

                s_readOnlyStyle = rd["ReadOnlyCell"] as Style;
                s_summaryRowStyle = rd["SummaryRow"] as Style;
            }
            catch { }
       }

        /// <summary>
        /// Initializes a new instance of the DataGridSummaryRow.
        /// </summary>
        public DataGridSummaryRow()
        {
        }

        #endregion

        protected internal override void OnLoaded()
        {
            base.OnLoaded();
            IsEditable = false;
            ShowVerticalFreezingSeparator = false;
            // Styles are applied only at run time and only when none was set, so a style given by
            // the user is kept.
            if (!DesignerProperties.GetIsInDesignMode(DataGrid))
            {
                if (CellStyle == null)
                    CellStyle = s_readOnlyStyle;
                if (RowStyle == null)
                    RowStyle = s_summaryRowStyle;
            }
            // Handlers attached here must be removed in OnUnloaded; otherwise the collection and
            // the grid would keep invoking this row after it unloads.
            ParentCollection.CollectionChanged += OnParentCollectionCollectionChanged;
            DataGrid.CommittedRowEdit += OnRowCommitted;
        }

        protected internal override void OnUnloaded()
        {
            ParentCollection.CollectionChanged -= OnParentCollectionCollectionChanged;
            DataGrid.CommittedRowEdit -= OnRowCommitted;
        }

        protected override DataGridLength DefaultHeight
        {
            get
            {
                return DataGridLength.Auto;
            }
        }

        void OnRowCommitted(object sender, DataGridRowEventArgs e)
        {
            Refresh(true, true, true);
        }

        void OnParentCollectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Refresh(true, true, true);
        }

        #region ** overrides

        protected internal override object GetRowPresenterRecyclingKey()
        {
            // The row's own type is the recycling key for the DataGridSelectableRowPresenter it
            // creates.
            return typeof(DataGridSummaryRow);
        }

        protected internal override DataGridRowPresenter CreateRowPresenter()
        {
            return new DataGridSelectableRowPresenter();
        }

        protected internal override bool HasCellPresenter(DataGridColumn column)
        {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            // Unlike the group summary row, any column with at least one aggregate gets a cell,
            // whether it is bound or not.
            if (aggregates != null && aggregates.Count > 0)
                return true;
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
            UpdateAggregates(column, view);
        }

        protected internal override string GetCellText(DataGridColumn column)
        {
            string result = "";
            if (HasCellPresenter(column))
            {
                var aggregates = DataGridAggregate.GetAggregateFunctions(column);
                foreach (var aggregate in aggregates)
                {
                    // Results are computed over the parent collection with recursion on, and the
                    // texts are joined with "\r", with the separator skipped after empty text.
                    var s = aggregate.GetResultText(this.ParentCollection, column, true);
                    if (!string.IsNullOrEmpty(result))
                        result += "\r";
                    result += s;
                }

            }
            return result;
        }
        #endregion

        private void UpdateAggregates(DataGridColumn column, StackPanel view)
        {
            var aggregates = DataGridAggregate.GetAggregateFunctions(column);
            // Clearing first keeps a recycled StackPanel from showing another column's results.
            view.Children.Clear();
            foreach (var aggregate in aggregates)
            {
                var cp = aggregate.GetResult(ParentCollection, column, true);
                cp.HorizontalAlignment = column.HorizontalAlignment;
                view.Children.Add(cp);
            }
        }
    }
}
