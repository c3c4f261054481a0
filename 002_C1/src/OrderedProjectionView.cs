/*
 * Projects each source row into a ChainedItem entry held in a list whose change callback is
 * OnChanged. With Preserved order, entries sit at the source's ordinals, which the source must
 * support. Otherwise entries are appended and found again by searching for their source row.
 * Logged changes are handled one at a time, and a move rebuilds the whole list in source
 * enumeration order.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using C1;
using C1.LiveLinq.LiveViews;

internal class OrderedProjectionView<TSource, TResult> : ProjectionViewBase<TSource, TResult>
{
	private static readonly bool Trace = C1.LiveLinq.Trace.IsEnabledFor(typeof(OrderedProjectionView<,>));

	private ItemEnumerableBase<ChainedItem<TSource, TResult>, TResult> _list;

	private readonly ViewOrder _order;

	public override ViewOrder Order
	{
		get { return _order; }
	}

	internal override ViewImpl<TResult> DestroyOrder()
	{
		return new UnorderedProjectionView<TSource, TResult>(Arguments.DestroyOrder(), Transformer.Clone());
	}

	public override Visibility Type
	{
		get { return Visibility.Hidden; }
	}

	/// <summary>
	/// An Unordered target drops the source's order. Any other order leaves the arguments
	/// unchanged.
	/// </summary>
	internal static UnaryViewArguments<TSource> AdjustSource(UnaryViewArguments<TSource> source, ViewOrder dstOrder)
	{
		if (dstOrder == ViewOrder.Unordered)
		{
			source = source.DestroyOrder();
		}
		return source;
	}

	public OrderedProjectionView(UnaryViewArguments<TSource> source, FunctionView<TSource, TResult> transformer, ViewOrder order)
		: base(AdjustSource(source, order), transformer)
	{
		_order = order;
	}

	/// <summary>
	/// Preserved order depends on source ordinals. A source without them is rejected with
	/// InvalidOperationException, and a source that has them gets them enabled before
	/// base.Initialize.
	/// </summary>
	protected override void Initialize()
	{
		_list = new ItemEnumerableBase<ChainedItem<TSource, TResult>, TResult>(OnChanged, Entries.Source.Count) { IsInternalAddEnabled = true };
		if (Order == ViewOrder.Preserved)
		{
			if (!Entries.Source.SupportsItemOrdinals) { throw new InvalidOperationException(EMLiveViews.ViewSourceOfOrderedViewDoesntSupportOrdinals); }
			Entries.Source.EnableItemOrdinals();
		}
		base.Initialize();
	}

	protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args)
	{
		return new OrderedProjectionView<TSource, TResult>(args, Transformer.Clone(), _order);
	}

	protected override UnaryView<TSource, TResult2> Clone<TResult2>(FunctionView<TSource, TResult2> transformer)
	{
		return new OrderedProjectionView<TSource, TResult2>(Arguments.Clone(), transformer, Order);
	}

	/// <summary>
	/// The cached last index is tried first, if it is still in range and holds this row, so
	/// repeated changes to one row skip the scan. Otherwise a linear scan by reference finds the
	/// row and updates the cache. Returns -1 when the row is absent.
	/// </summary>
	private int FindIndex(Row<TSource> row)
	{
		if (_list.LastFoundIndex >= 0 && _list.LastFoundIndex < Count && ReferenceEquals(row, _list[_list.LastFoundIndex].Parent))
		{
			return _list.LastFoundIndex;
		}

		for (int i = 0; i < _list.Count; i++)
		{
			if (ReferenceEquals(row, _list[i].Parent))
			{
				return _list.LastFoundIndex = i;
			}
		}
		return -1;
	}

	public override int IndexOf(Row<TResult> row)
	{
		var entry = row as ChainedItem<TSource, TResult>;
		if (entry == null) { return -1; }

		return _list.IndexOf(entry);
	}

	protected override IEnumerator<Row<TResult>> GetEnumeratorCore()
	{
		return _list.GetItemEnumerator();
	}

	protected override int GetCount()
	{
		return _list.Count;
	}

	public override Row<TResult> this[int ordinal]
	{
		get { return _list[ordinal]; }
	}

	protected override void ApplyLog(ChangeSet<TSource> changes)
	{
		foreach (ListChangeRow<TSource> change in changes)
		{
			Process(change.Source, change.ChangeType, change.Ordinal);
		}
	}

	private void Process(Row<TSource> row, ChangeKind changeType, int ordinal)
	{
		switch (changeType)
		{
			case ChangeKind.None:
				ProcessAdd(row, ordinal);
				break;
			case ChangeKind.Added:
				ProcessEdit(row, ordinal, true);
				break;
			case ChangeKind.Changed:
				ProcessEdit(row, ordinal, false);
				break;
			case ChangeKind.Removed:
				ProcessRemove(row, ordinal);
				break;
			case ChangeKind.Moved:
				Rebuild();
				break;
			default:
				throw new ArgumentOutOfRangeException("changeType");
		}
	}

	private void ProcessAdd(Row<TSource> row, int ordinal)
	{
		if (_order == ViewOrder.Preserved && ordinal < 0 || ordinal > Count)
		{
			throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, ordinal, row, ChangeKind.None));
		}

		ChainedItem<TSource, TResult> resultRow = CreateEntry(row, Transformer.FindColumn(row.Item));
		if (_order == ViewOrder.Preserved)
		{
			_list.Insert(ordinal, resultRow);
			return;
		}
		_list.Add(resultRow);
	}

	/// <summary>
	/// Added changes arrive with wasReplaced true and Changed changes with false. The transformer
	/// then re-evaluates the entry at its index.
	/// </summary>
	private void ProcessEdit(Row<TSource> row, int ordinal, bool wasReplaced)
	{
		ordinal = GetIndex(row, ordinal);
		ChangeEntry(_list[ordinal], ordinal, wasReplaced);
	}

	/// <summary>
	/// Without Preserved order, the incoming ordinal is ignored and the row is searched for,
	/// throwing if it is unknown. With Preserved order, the ordinal must lie in 0..Count-1; for
	/// example, ordinal 3 with Count 3 throws. Either way, the entry found must belong to this row.
	/// </summary>
	private int GetIndex(Row<TSource> row, int ordinal)
	{
		if (_order != ViewOrder.Preserved)
		{
			ordinal = FindIndex(row);
			if (ordinal == -1) { throw ErrorFactory.UnknownRow(row); }
		}
		else if (ordinal < 0 || ordinal >= Count)
		{
			throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, ordinal, row, ChangeKind.Added));
		}

		if (!ReferenceEquals(_list[ordinal].Parent, row))
		{
			throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, ordinal, row, ChangeKind.Added));
		}
		return ordinal;
	}

	/// <summary>
	/// RemoveAt is called with false, and the removal is then reported explicitly with the removed
	/// row and its former index.
	/// </summary>
	private void ProcessRemove(Row<TSource> row, int ordinal)
	{
		ordinal = GetIndex(row, ordinal);
		Row<TResult> item = _list[ordinal];
		_list.RemoveAt(ordinal, false);
		OnChanged(item, ChangeKind.Removed, ordinal);
	}

	protected override void RebuildCore()
	{
		_list.Clear(false);
		foreach (Row<TSource> row in Entries.Source)
		{
			_list.Add(CreateEntryFromSource(row), false);
		}
	}

	/// <summary>
	/// Re-applies the transformer to every entry, passing each entry's current index.
	/// </summary>
	public override void RefreshValues()
	{
		for (int i = 0; i < _list.Count; i++)
		{
			ChangeEntry(_list[i], i, false);
		}
	}
}
