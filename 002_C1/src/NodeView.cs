/*
 * Keeps the child rows of an axis view grouped per parent row, along with a running count that
 * adds, removals and rebuilds keep in step. RebuildCore walks every source parent, selects its
 * children through the axis, creates their rows and subscribes the parent. Enumeration yields each
 * parent's list in turn, and GetCount returns the stored counter instead of walking the lists.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews;

internal class NodeView<TParent, TChild> : NodeViewBase<TParent, TChild>
  where TParent : XContainer
  where TChild : XObject
{
  private int _count;
  /// <summary>
  /// Maps each parent row to its child rows in selection order. Entries are made lazily by
  /// GetRowsFor or all at once by RebuildCore.
  /// </summary>
  private Dictionary<Row<TParent>, List<NodeRow<TParent, TChild>>> _rowsByParent;

  public NodeView(UnaryViewArguments<TParent> args, XAxis<TParent, TChild> axis)
    : base(args, axis)
  {
  }

  protected override void Initialize()
  {
    // Capacity is sized from the parent count because each parent normally gets one entry.
    _rowsByParent = new Dictionary<Row<TParent>, List<NodeRow<TParent, TChild>>>(Entries.Source.Count);
    base.Initialize();
  }

  protected override UnaryView<TParent, TChild> Clone(UnaryViewArguments<TParent> args)
  {
    return new NodeView<TParent, TChild>(args, source.CloneAxis());
  }

  protected override void OnRowAdded()
  {
    base.OnRowAdded();
    _count++;
  }

  internal override IList<NodeRow<TParent, TChild>> GetRowsFor(Row<TParent> parent)
  {
    List<NodeRow<TParent, TChild>> rows;
    if (!_rowsByParent.TryGetValue(parent, out rows))
    {
      // A missing parent gets an empty list stored at once, so later appends and searches work on
      // the same list.
      _rowsByParent[parent] = rows = new List<NodeRow<TParent, TChild>>();
    }
    return rows;
  }

  public override bool RemoveRow(Row<TParent> parent, TChild item)
  {
    // The indexer throws KeyNotFoundException if this parent has no entry yet.
    List<NodeRow<TParent, TChild>> rows = _rowsByParent[parent];
    for (int i = 0; i < rows.Count; i++)
    {
      NodeRow<TParent, TChild> row = rows[i];
      if (ReferenceEquals(row.Item, item))
      {
        rows.RemoveAt(i);
        _count--;
        OnChanged(row, ChangeKind.Removed);
        return true;
      }
    }
    return false;
  }

  internal override void RemoveRowsWhere(Row<TParent> parent, Predicate<NodeRow<TParent, TChild>> predicate)
  {
    var removedRows = new List<NodeRow<TParent, TChild>>();
    // RemoveAll returns how many rows matched, and that number is taken off the count. Removal
    // notices are sent only after the list has been updated.
    _count -= _rowsByParent[parent].RemoveAll(row =>
    {
      if (!predicate(row))
        return false;
      removedRows.Add(row);
      return true;
    });
    foreach (NodeRow<TParent, TChild> row in removedRows)
    {
      OnChanged(row, ChangeKind.Removed);
    }
  }

  public override Visibility Type
  {
    get
    {
      return Visibility.Shown;
    }
  }

  protected override void RebuildCore()
  {
    _rowsByParent.Clear();
    _count = 0;
    foreach (Row<TParent> parent in Entries.Source)
    {
      var rows = new List<NodeRow<TParent, TChild>>();
      foreach (TChild item in source.SelectNodes(parent.Item))
      {
        rows.Add(CreateRow(parent, item));
        _count++;
      }
      _rowsByParent.Add(parent, rows);
      TrackParent(parent);
    }
  }

  protected override IEnumerator<Row<TChild>> GetEnumeratorCore()
  {
    EnsureInitialized(true);
    foreach (List<NodeRow<TParent, TChild>> rows in _rowsByParent.Values)
    {
      foreach (NodeRow<TParent, TChild> row in rows)
      {
        yield return row;
      }
    }
  }

  /// <summary>
  /// For example, two parents with 3 and 2 children give 5 after a rebuild, an added row makes 6,
  /// and a successful RemoveRow brings it back to 5.
  /// </summary>
  protected override int GetCount()
  {
    return _count;
  }
}
