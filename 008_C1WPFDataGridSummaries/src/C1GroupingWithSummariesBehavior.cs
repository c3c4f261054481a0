using System.Windows;
namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Provides the ability to set GroupingWithSummariesBehavior attribute to C1DataGrid
    /// </summary>
    public class C1GroupingWithSummariesBehavior : DependencyObject
    {
        /// <summary>
        /// Identifies the GroupingWithSummariesBehavior dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupingWithSummariesBehaviorProperty = DependencyProperty.RegisterAttached("GroupingWithSummariesBehavior", typeof(C1GroupingWithSummariesBehavior), typeof(C1GroupingWithSummariesBehavior), new PropertyMetadata(null, delegate(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            // The behavior being replaced detaches its CreatingRow handler from the grid it was
            // attached to, so that grid stops producing summary group rows.
            if (args.OldValue != null)
            {
                (args.OldValue as C1GroupingWithSummariesBehavior).UnhookDataGridEvents();
                (args.OldValue as C1GroupingWithSummariesBehavior).Datagrid = (d as C1DataGrid);
            }
            // The new behavior needs the grid reference before hooking, since HookDataGridEvents
            // subscribes through Datagrid.
            if (args.NewValue != null)
            {
                (args.NewValue as C1GroupingWithSummariesBehavior).Datagrid = (d as C1DataGrid);
                (args.NewValue as C1GroupingWithSummariesBehavior).HookDataGridEvents();
            }
        }));

        private C1DataGrid datagrid;

        /// <summary>
        /// Holds the one grid this behavior instance serves; one behavior instance attached to two
        /// grids keeps only the last.
        /// </summary>
        private C1DataGrid Datagrid
        {
            get { return datagrid; }
            set { datagrid = value; }
        }

        void HookDataGridEvents()
        {
            Datagrid.CreatingRow += OnCreatingRow;
        }

        /// <summary>
        /// Only group rows are swapped for summary-aware group rows; item, header and other row
        /// types keep the grid's default creation.
        /// </summary>
        void OnCreatingRow(object sender, DataGridCreatingRowEventArgs e)
        {
            if (e.Type == DataGridRowType.Group)
            e.Row = new DataGridGroupWithSummaryRow(); 
        }
        void UnhookDataGridEvents()
        {
            Datagrid.CreatingRow -= OnCreatingRow;
        }

        /// <summary>
        /// Gets the GroupingWithSummariesBehavior attached to the specified C1DataGrid.
        /// </summary>
        /// <param name="datagrid">The C1DataGrid to enabled.</param>
        /// <returns>The value of the running behavior.</returns>
        public static C1GroupingWithSummariesBehavior GetGroupingWithSummariesBehavior(C1DataGrid datagrid)
        {
            return (C1GroupingWithSummariesBehavior)datagrid.GetValue(GroupingWithSummariesBehaviorProperty);
        }

        /// <summary>
        /// Sets a C1GroupingWithSummariesBehavior for the specified C1DataGrid.
        /// </summary>
        /// <param name="datagrid">The C1DataGrid to enabled.</param>
        /// <param name="value">The value to set.</param>
        public static void SetGroupingWithSummariesBehavior(C1DataGrid datagrid, C1GroupingWithSummariesBehavior value)
        {
            datagrid.SetValue(GroupingWithSummariesBehaviorProperty, value);
        }
    }
}
