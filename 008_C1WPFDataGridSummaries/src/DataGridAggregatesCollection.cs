using System.Collections.ObjectModel;

namespace C1.WPF.DataGrid.Summaries
{
    /// <summary>
    /// Defines a collection of DataGridAggregate classes.
    /// </summary>
    public class DataGridAggregatesCollection : ObservableCollection<DataGridAggregate>
    {
    }
}
