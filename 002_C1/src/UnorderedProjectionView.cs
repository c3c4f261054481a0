/*
 * Projects source rows without keeping any order. The constructor drops the source's order,
 * entries live in a dictionary keyed by source row, and enumeration follows the dictionary.
 * Changes come from a coalescing change set with one tracked entry per row. Positions are never
 * tracked, so every re-evaluation passes -1 as the ordinal, and a move triggers a full rebuild.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using C1;
using C1.LiveLinq.LiveViews;

internal class UnorderedProjectionView<TSource, TProjectedElement> : ProjectionViewBase<TSource, TProjectedElement>
{
  private static readonly bool Trace = C1.LiveLinq.Trace.IsEnabledFor(typeof(UnorderedProjectionView<,>));

  private Dictionary<Row<TSource>, ChainedItem<TSource, TProjectedElement>> _items;

  public UnorderedProjectionView(UnaryViewArguments<TSource> args, FunctionView<TSource, TProjectedElement> transformer)
    : base(args.DestroyOrder(), transformer)
  {
  }

  /// <summary>
  /// _items is created here rather than in the constructor, so the other members rely on Initialize
  /// having run.
  /// </summary>
  protected override void Initialize()
  {
    _items = new Dictionary<Row<TSource>, ChainedItem<TSource, TProjectedElement>>();
    base.Initialize();
  }

  protected override UnaryView<TSource, TProjectedElement> Clone(UnaryViewArguments<TSource> args)
  {
    return new UnorderedProjectionView<TSource, TProjectedElement>(args, Transformer.Clone());
  }

  protected override UnaryView<TSource, TResult2> Clone<TResult2>(FunctionView<TSource, TResult2> transformer)
  {
    return new UnorderedProjectionView<TSource, TResult2>(Arguments.Clone(), transformer);
  }

  protected override IEnumerator<Row<TProjectedElement>> GetEnumeratorCore()
  {
    foreach (ChainedItem<TSource, TProjectedElement> item in _items.Values)
    {
      yield return item;
    }
  }

  public override Visibility Type
  {
    get { return Visibility.Shown; }
  }

  protected override int GetCount()
  {
    return _items.Count;
  }

  /// <summary>
  /// The cast requires a CoalescingChangeSet; any other change set throws InvalidCastException.
  /// </summary>
  protected override void ApplyLog(ChangeSet<TSource> changes)
  {
    foreach (KeyValuePair<Row<TSource>, ChangeTracker<TSource>.TrackedEntry> change in ((ChangeSet<TSource>.CoalescingChangeSet)changes).changes)
    {
      Process(change.Key, change.Value);
    }
  }

  private void Process(Row<TSource> row, ChangeTracker<TSource>.TrackedEntry change)
  {
    switch (change.ChangeType)
    {
      case ChangeKind.None:
        ProcessAdd(row);
        break;
      case ChangeKind.Added:
        ProcessEdit(row, true);
        break;
      case ChangeKind.Changed:
        ProcessEdit(row, false);
        break;
      case ChangeKind.Removed:
        ProcessRemove(row, change.Pending);
        break;
      case ChangeKind.Moved:
        Rebuild();
        break;
      default:
        throw new ArgumentOutOfRangeException("changeType");
    }
  }

  /// <summary>
  /// A second add for the same source row makes Dictionary.Add throw ArgumentException, which is
  /// reported as an InvalidOperationException for unsupported duplicates.
  /// </summary>
  private void ProcessAdd(Row<TSource> row)
  {
    TProjectedElement transformed = Transformer.FindColumn(row.Item);
    ChainedItem<TSource, TProjectedElement> resultRow = CreateEntry(row, transformed);
    try
    {
      _items.Add(row, resultRow);
    }
    catch (ArgumentException)
    {
      throw new InvalidOperationException(EMLiveViews.LiveViewsDuplicatesNotSupported.InvariantFormat(row));
    }
		OnChanged(resultRow, ChangeKind.None);
  }

  private void ProcessEdit(Row<TSource> row, bool wasReplaced)
  {
    ChainedItem<TSource, TProjectedElement> resultRow;
    if (!_items.TryGetValue(row, out resultRow))
    {
      throw new InvalidOperationException(EMCommon.al.InvariantFormat(row));
    }
    ChangeEntry(resultRow, -1, wasReplaced);
  }

  /// <summary>
  /// An unknown row throws. If the tracked entry carries a pending update, that update is applied
  /// first, with IsPrimary passed as wasReplaced. Only then is the entry dropped and its removal
  /// reported.
  /// </summary>
  private void ProcessRemove(Row<TSource> row, PendingUpdate pending)
  {
    ChainedItem<TSource, TProjectedElement> resultRow;
    if (!_items.TryGetValue(row, out resultRow))
    {
      throw new InvalidOperationException(EMCommon.al.InvariantFormat(row));
    }
    if (pending != null)
    {
      ChangeEntry(resultRow, -1, pending.IsPrimary);
    }

    _items.Remove(row);
		OnChanged(resultRow, ChangeKind.Removed);
  }

  protected override void RebuildCore()
  {
    _items.Clear();
		foreach (Row<TSource> row in Entries.Source)
    {
      _items.Add(row, CreateEntryFromSource(row));
    }
  }

  /// <summary>
  /// suspendDepth is raised around the loop and lowered in finally, so it returns to its earlier
  /// value even if a transform throws.
  /// </summary>
  public override void RefreshValues()
  {
    Transformer.suspendDepth++;
    try
    {
      foreach (ChainedItem<TSource, TProjectedElement> item in _items.Values)
      {
        ChangeEntry(item, -1, false);
      }
    }
    finally
    {
      Transformer.suspendDepth--;
    }
  }
}
