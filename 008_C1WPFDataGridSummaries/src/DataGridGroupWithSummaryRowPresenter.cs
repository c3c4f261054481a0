/*
 * Lays out a group-with-summary row by computing a LeadingMargin. The left side of the margin
 * indents by group level. The right side is whatever remains of the viewport after the grouping
 * area, the columns before the first aggregate cell and the frozen width. The margin is recomputed
 * on every grid layout pass while the presenter is loaded: Load subscribes to that pass and Unload
 * unsubscribes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Presents a DataGridGroupRow element on screen.
    /// </summary>
    public class DataGridGroupWithSummaryRowPresenter : DataGridGroupRowPresenter
    {
        #region ** fields

        public static readonly DependencyProperty LeadingMarginProperty;

        #endregion

        #region ** object model

        /// <summary>
        /// Gets or sets the LeadingMargin
        /// </summary>
        public System.Windows.Thickness LeadingMargin
        {
            get { return (System.Windows.Thickness)GetValue(LeadingMarginProperty); }
            set { SetValue(LeadingMarginProperty, value); }
        }
        #endregion
        /// <summary>
        /// Initializes the class.
        /// </summary>
        static DataGridGroupWithSummaryRowPresenter()
        {
            // Points the default style key at this type, so the theme's style for this presenter
            // is applied rather than the base presenter's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGridGroupWithSummaryRowPresenter), new FrameworkPropertyMetadata(typeof(DataGridGroupWithSummaryRowPresenter)));

            LeadingMarginProperty = DependencyProperty.Register("LeadingMargin", typeof(Thickness),
                typeof(DataGridGroupWithSummaryRowPresenter), new PropertyMetadata(new Thickness()));
        }

        /// <summary>
        /// Initializes a new instance of the DataGridGroupWithSummaryRowPresenter.
        /// </summary>
        public DataGridGroupWithSummaryRowPresenter()
        {
        }

        #region ** Load / Unload Notifications

        internal protected override void Load()
        {
            base.Load();
            DataGrid.LayoutUpdated += DataGridLayoutUpdated;
        }

        internal protected override void Unload()
        {
            DataGrid.LayoutUpdated -= DataGridLayoutUpdated;
            base.Unload();
        }

        void DataGridLayoutUpdated(object sender, System.EventArgs e)
        {
            UpdateLeadingMargin();
        }
        #endregion

        private void UpdateLeadingMargin()
        {
            // With viewport 800, leading 40, independent width 150 and trailing 0, the right
            // margin is 610; a level-2 row with indent 20 gets a left margin of 40.
            LeadingMargin = new Thickness(Row.Level * DataGrid.IndentWidth, 0, DataGrid.Viewport.Size.Width - Leading() - IndependentWidth() - Trailing(), 0);
        }

        private double IndependentWidth()
        {
            // An index below zero means there are no visible columns, which gives a width of 0.
            if (DataGrid.Viewport.FirstVisibleColumn >= 0 && DataGrid.Viewport.LastVisibleColumn >= 0)
            {
                double result = 0;
                for (int i = DataGrid.Viewport.FirstVisibleColumn; i <= DataGrid.Viewport.LastVisibleColumn; i++)
                {
                    var col = DataGrid.Columns.First(p => p.DisplayIndex == i);
                    // Summing stops at the first visible column, in display order, that shows
                    // aggregates.
                    if (Row.HasCellPresenter(col))
                        break;
                    if (i == DataGrid.Viewport.FirstVisibleColumn)
                        result = col.HorizontalOffset + col.ActualWidth - DataGrid.Viewport.HorizontalOffset;
                    else
                        result += col.ActualWidth;
                }
                return result;
            }
            else
                return 0;
        }

        private double Leading()
        {
            if (DataGrid.GroupedColumns.Length == 0)
                return 0;
            
            // An absolute leading column width overrides the per-group indent; otherwise two
            // grouped columns with an indent of 20 give a leading width of 40.
            if (DataGrid.LeadingColumnWidth.IsAbsolute)
                return DataGrid.LeadingColumnWidth.Value;
            
            return DataGrid.GroupedColumns.Length * DataGrid.IndentWidth;
        }

        private double Trailing()
        {
            if (DataGrid.View != null)
            {
                return DataGrid.View.GetFrozenWidth(false);
            }
            else
                return 0;

        }
    }
}
