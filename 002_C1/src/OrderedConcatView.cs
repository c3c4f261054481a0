/*
 * Keeps the concatenation in its own position-indexed row list, with first-input rows at positions
 * 0 to _indexOffset-1 and second-input rows after them. Rebuild refills the list from both inputs.
 * MaintainFromLogs replays each input's change log, shifting second-input ordinals by the offset
 * and moving the offset as first-input rows are inserted or removed. A reset in either log forces
 * a full rebuild. Order is preserved only when chosen by the caller or when both inputs preserve
 * order and support ordinals.
 */
using System;
using System.Collections.Generic;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal class OrderedConcatView<T> : ConcatViewBase<T>
{
	/// <summary>
	/// Determines if the concat operator needs to maintain an order or if it can work without it
	/// </summary>
	readonly bool _preserveOrder;

	/// <summary>
	/// Rows of the concatenated collection by position.
	/// </summary>
	ItemEnumerableBase<Row<T>, T> _ordinalsDictionary;

	/// <summary>
	/// Count of first-input rows in the list, which is also the position where the second input's
	/// rows start.
	/// </summary>
	int _indexOffset;

	static bool FirstIsWrapperForSecond(ViewImpl<T> a, ViewImpl<T> b)
	{
		return a.OrderForNewOperators == ViewOrder.Preserved
			&& b.OrderForNewOperators == ViewOrder.Preserved
			&& a.SupportsItemOrdinals
			&& b.SupportsItemOrdinals;
	}

	public OrderedConcatView(ViewState2<T, T> args)
		: this(args, FirstIsWrapperForSecond(args.firstArg.View, args.secondArg.View))
	{ }

	public OrderedConcatView(ViewState2<T, T> args, bool preserveOrder)
		: base(args)
	{
		_preserveOrder = preserveOrder;
		if (preserveOrder)
		{
			// if we don't preserve the order, we don't need the ordinals at all
			RequireOrdinals(args.firstArg.View);
			RequireOrdinals(args.secondArg.View);
		}
	}

	static void RequireOrdinals(ViewImpl<T> view)
	{
		view.EnableItemOrdinals();
	}

	/// <summary>
	/// The list capacity is sized to the combined count. Ordinals are enabled on every input that
	/// supports them, even when order is not preserved.
	/// </summary>
	protected override void Initialize()
	{
		_ordinalsDictionary = new ItemEnumerableBase<Row<T>, T>(
			OnChanged,
			FirstArg.View.Count + SecondArg.View.Count);

		if (firstView.SupportsItemOrdinals)
			firstView.EnableItemOrdinals();
		if (secondView.SupportsItemOrdinals)
			secondView.EnableItemOrdinals();

		base.Initialize();
	}

	/// <summary>
	/// A non-preserving view stays non-preserving. A preserving view recomputes the mode from the
	/// new arguments.
	/// </summary>
	protected override BinaryViewImpl<T, T, T> Clone(ViewState2<T, T> args)
	{
		if (!_preserveOrder)
			return new OrderedConcatView<T>(args, false);

		return new OrderedConcatView<T>(args);
	}

	public override Visibility Type
	{
		get { return Visibility.Hidden; }
	}

	public override ViewOrder Order
	{
		get
		{
			if (!_preserveOrder)
				return ViewOrder.NotPreserved;
			return ViewOrder.Preserved;
		}
	}

	protected override void RebuildCore()
	{
		// Example: a first input with 3 rows and a second with 2 gives positions 0–2 from the
		// first, offset 3, and positions 3–4 from the second.
		_ordinalsDictionary.Clear(false);
		_ordinalsDictionary.EnsureSize(FirstArg.View.Count + SecondArg.View.Count);

		_indexOffset = FirstArg.View.Count;
		foreach (Row<T> item in FirstArg.View)
			_ordinalsDictionary.Add(item, false);
		foreach (Row<T> item in SecondArg.View)
			_ordinalsDictionary.Add(item, false);
	}

	protected override IEnumerator<Row<T>> GetEnumeratorCore()
	{
		return _ordinalsDictionary.GetItemEnumerator();
	}

	public override Row<T> this[int ordinal]
	{
		get { return _ordinalsDictionary[ordinal]; }
	}

	protected override int GetCount()
	{
		return _ordinalsDictionary.Count;
	}

	void ProcessChange(ChangeRecord<T> change)
	{
		Row<T> source = change.Source;

		// For any change other than an insert (None), a stale or -1 ordinal is replaced by the
		// row's actual index in the list.
		if (change.ChangeType != ChangeKind.None
			&& !CollectionExtensions.SameItem(_ordinalsDictionary, source, change.Ordinal))
		{
			change = change.WithOrdinal(_ordinalsDictionary.IndexOf(source));
		}

		switch (change.ChangeType)
		{
			case ChangeKind.None:
				_ordinalsDictionary.Insert(change.Ordinal, source, true);
				break;
			case ChangeKind.Added:
			case ChangeKind.Changed:
				// Added and Changed leave the list as it is and are only forwarded.
				OnChanged(change);
				break;
			case ChangeKind.Removed:
				_ordinalsDictionary.Remove(change.Ordinal, change.TypedValue);
				break;
			default:
				throw new ArgumentOutOfRangeException("changeType");
		}
	}

	void AddFromFirst(ChangeRecord<T> c)
	{
		// In preserving mode, first-input ordinals already equal list positions and are only
		// validated against the offset. Otherwise inserts go to the end of the first segment.
		if (_preserveOrder)
		{
			Check(c.Ordinal, _indexOffset, c);
		}
		else if (c.ChangeType == ChangeKind.None)
		{
			c = c.WithOrdinal(_indexOffset);
		}

		ProcessChange(c);

		// The offset tracks the first segment's size. An insert at offset 3 makes it 4, so every
		// second-input row shifts by one.
		if (c.ChangeType == ChangeKind.None)
			_indexOffset++;
		else if (c.ChangeType == ChangeKind.Removed)
			_indexOffset--;
	}

	void AddFromSecond(ChangeRecord<T> c)
	{
		if (_preserveOrder)
		{
			var pos = c.Ordinal;
			// Example: second-input ordinal 1 with offset 3 maps to list position 4. The original
			// ordinal is checked against the second segment's size, which is the count minus the
			// offset.
			c = c.WithOrdinal(c.Ordinal + _indexOffset);
			var totalCount = _ordinalsDictionary.Count - _indexOffset;
			Check(pos, totalCount, c);
		}
		else if (c.ChangeType == ChangeKind.None)
		{
			// Unordered inserts are appended at the end. Other kinds get -1, so ProcessChange
			// looks the row up with IndexOf.
			c = c.WithOrdinal(_ordinalsDictionary.Count);
		}
		else
		{
			c = c.WithOrdinal(-1);
		}

		ProcessChange(c);
	}

	/// <summary>
	/// Inserts may target 0 to count inclusive. Other changes need an index below count and the
	/// list row at the translated ordinal equal to the source, or an InvalidOperationException is
	/// thrown.
	/// </summary>
	void Check(int index, int count, ChangeRecord<T> change)
	{
		var ok = index >= 0;
		if (ok)
		{
			if(change.ChangeType == ChangeKind.None)
			{
				ok = index <= count;
			}
			else
			{
				ok = index < count && _ordinalsDictionary[change.Ordinal] == change.Source;
			}
		}

		if(!ok)
			throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.ViewInvalidOrdinalInOrderedView, this, index, change, change.ChangeType));
	}

	internal override bool MaintainFromLogs()
	{
		var firstLog = FirstArg.GetLog(_preserveOrder);
		var secondLog = SecondArg.GetLog(_preserveOrder);
		if ((firstLog != null && firstLog.ViewReset) || (secondLog != null && secondLog.ViewReset))
		{
			Rebuild();
			return true;
		}

		// The first log is replayed before the second, so the offset already includes the first
		// input's inserts and removals when the second's ordinals are translated. The method
		// returns true only after a rebuild.
		if (firstLog != null)
			foreach (var log in firstLog)
				AddFromFirst(log);
		if (secondLog != null)
			foreach (var log in secondLog)
				AddFromSecond(log);
		return false;
	}

	/// <summary>
	/// Left empty because maintenance happens in MaintainFromLogs.
	/// </summary>
	protected override void ApplyDeltas(ChangeTracker<T> first, ChangeTracker<T> second)
	{ }
}
