/*
 * Adapts the DataRow column listener to DataRowView items. Each view's underlying row is
 * registered with an inner row listener, and a row-to-view map turns the row reported in a change
 * event back into the view that was started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using C1.LiveLinq.Listeners;

internal class DataRowViewListener<TDataRowView> : PropertyChangeListener<TDataRowView> where TDataRowView : DataRowView
{
  private readonly DataRowColumnListener<DataRow> _rowListener;
  private readonly Dictionary<DataRow, TDataRowView> _rows;

  public DataRowViewListener()
  {
    _rowListener = new DataRowColumnListener<DataRow>();
    _rows = new Dictionary<DataRow, TDataRowView>();

    _rowListener.PropertyChanged += OnRowPropertyChanged;
  }

  public override void StartListening(TDataRowView item)
  {
    // Two views over the same row can't both be watched, since the map holds one view per row.
    if (_rows.ContainsKey(item.Row))
    {
      throw new System.InvalidOperationException();
    }

    _rowListener.StartListening(item.Row);

    _rows.Add(item.Row, item);
  }

  public override void StopListening(TDataRowView item)
  {
    _rowListener.StopListening(item.Row);

    _rows.Remove(item.Row);
  }

  public override void Clear()
  {
    _rowListener.Clear();
    _rows.Clear();
  }

  public override IEnumerable<string> GetListeningProperties()
  {
    return _rowListener.GetListeningProperties();
  }

  private void OnRowPropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    // The sender is the DataRow that the row listener passes on, so the indexer finds the view
    // registered for it.
    var view = _rows[sender as DataRow];
    OnPropertyChanged(view, e);
  }
}
