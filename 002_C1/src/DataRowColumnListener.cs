/*
 * Reports column changes of DataRow items as property changes named after the column. One
 * ColumnChanged subscription is made per DataTable, shared by all watched rows of that table
 * through a count kept in the table's ExtendedProperties under a key unique to this listener.
 * Events for rows of the table that are not being watched are ignored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Data;
using C1;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Listeners.Weak;


internal sealed class DataRowColumnListener<TDataRow> : PropertyChangeListener<TDataRow> where TDataRow : DataRow
{
  private readonly WeakListener<DataTable> _tableListener;
  /// <summary>
  /// A fresh object per instance, so two listeners on the same table keep separate counts.
  /// </summary>
  private readonly object _columnChangedToken = new object();
  /// <summary>
  /// Maps each watched row to the table it had when listening started.
  /// </summary>
  private readonly Dictionary<DataRow, DataTable> _rows = new Dictionary<DataRow, DataTable>();

  public DataRowColumnListener()
  {
    _tableListener = EventWeakListener.Create<DataTable, DataColumnChangeEventHandler, DataColumnChangeEventArgs>(
      (t, h) => t.ColumnChanged += h, (t, h) => t.ColumnChanged -= h, OnColumnChanged, h => new DataColumnChangeEventHandler(h));
  }

  private void OnColumnChanged(object sender, DataColumnChangeEventArgs e)
  {
    // The table event fires for every row, so rows that are not registered are filtered out here.
    if (!_rows.ContainsKey(e.Row))
    {
      return;
    }

    OnPropertyChanged(e.Row, new PropertyChangedEventArgs(e.Column.ColumnName));
  }

  private IEnumerable<DataTable> Tables
  {
    get { return _rows.Select(x => x.Value).Distinct(); }
  }

  public override void StartListening(TDataRow row)
  {
    if (_rows.ContainsKey(row))
    {
      // A row can be registered once; a second start throws instead of double-counting the table.
      throw new System.InvalidOperationException();
    }

    if (row.Table == null)
    {
      throw new System.ArgumentException(EMCommon.CannotListenToDataRowWithoutTable);
    }

    // Example: the first row of a table finds no count, subscribes and stores 1; a second row
    // reads 1 and stores 2.
    int count = 0;
    if (row.Table.ExtendedProperties.Contains(_columnChangedToken))
    {
      count = (int)row.Table.ExtendedProperties[_columnChangedToken];
    }
    else
    {
      _tableListener.StartListening(row.Table);
    }

    row.Table.ExtendedProperties[_columnChangedToken] = ++count;
    _rows.Add(row, row.Table);
  }

  public override void StopListening(TDataRow row)
  {
    DataTable table;
    // Rows that were never started are ignored.
    if (!_rows.TryGetValue(row, out table))
    {
      return;
    }

    int count = (int)row.Table.ExtendedProperties[_columnChangedToken];
    // The last row of a table unsubscribes and removes the count; otherwise the count drops by
    // one.
    if (count == 1)
    {
      _tableListener.StopListening(row.Table);
      row.Table.ExtendedProperties.Remove(_columnChangedToken);
    }
    else
    {
      row.Table.ExtendedProperties[_columnChangedToken] = --count;
    }

    _rows.Remove(row);
  }


  public override void Clear()
  {
    _tableListener.Clear();

    // The tables are read from the row map before it is emptied below.
    foreach (var table in Tables)
    {
      table.ExtendedProperties.Remove(_columnChangedToken);
    }

    _rows.Clear();
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    // Empty while no rows are watched; column names shared by several tables appear once.
    return Tables.SelectMany(t => t.Columns.Cast<DataColumn>().Select(c => c.ColumnName)).Distinct();
  }
}
