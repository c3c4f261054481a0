/*
 * Deduplicates by item value. _grouping maps each distinct value to a RowEntry listing every input
 * row with that value, and the first row in that list represents the value. New rows created
 * through AddNewCore are also kept in _itemsAdded, so they stay enumerable while new. Enumeration
 * yields the group representatives and then those rows, and the count sums both. ApplyDeltas
 * replays the first input's tracked changes and then the second's through OnChange. The OnChanged
 * override rewrites events for new rows except while _addingNewDepth is above zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal sealed class UnionView<T> : UnionViewBase<T>
{
	IDictionary<T, RowEntry> _grouping;

	[DebuggerDisplay("\\{ Row = {Row}, RefCount= {RefCount} \\}")]
	struct RowEntry
	{
		/// <summary>
		/// RowEntry is a struct, but Rows is a reference, so a copy read from the dictionary shares
		/// its list and AddLast on the copy updates the stored entry.
		/// </summary>
		internal LinkedList<Row<T>> Rows;

		public RowEntry(Row<T> item)
		{
			Rows = new LinkedList<Row<T>>();
			Rows.AddLast(item);
		}

		internal Row<T> Row
		{
			// Null for an empty list. RefCount is the number of input rows sharing the value.
			get { return Rows.Count == 0 ? null : Rows.First.Value; }
		}

		internal int RefCount
		{
			get { return Rows.Count; }
		}
	}

	Dictionary<Row<T>, T> _itemsAdded; //stores items accessable from enumeration but are not in the _grouping dictionary

	/// <summary>
	/// Above zero only while AddNewCore is running.
	/// </summary>
	short _addingNewDepth;

	public UnionView(ViewState2<T, T> args)
		: base(args)
	{ }

	protected override void Initialize()
	{
		_grouping = new KeyLinkedListMap<T, RowEntry>();
		_itemsAdded = new Dictionary<Row<T>, T>();

		base.Initialize();
	}

	protected override BinaryViewImpl<T, T, T> Clone(ViewState2<T, T> args)
	{
		return new UnionView<T>(args);
	}

	public override Visibility Type
	{
		get { return Visibility.Shown; }
	}

	protected override IEnumerator<Row<T>> GetEnumeratorCore()
	{
		foreach (RowEntry group in _grouping.Values)
			yield return group.Row;
		foreach (Row<T> row in _itemsAdded.Keys)
			yield return row;
	}

	protected override int GetCount()
	{
		return _grouping.Count + _itemsAdded.Count;
	}

	protected override void RebuildCore()
	{
		_grouping.Clear();
		_itemsAdded.Clear();

		foreach (Row<T> item in FirstArg.View)
			AddItem(item, false);
		foreach (Row<T> item in SecondArg.View)
			AddItem(item, false);
	}

	/// <summary>
	/// Returns true only for a new value. A duplicate row is appended silently: if A is in both
	/// inputs, there is one group with RefCount 2 and one visible row.
	/// </summary>
	private bool AddItem(Row<T> row, bool issueChangeEvents)
	{
		RowEntry item;
		if (_grouping.TryGetValue(row.Item, out item))
		{
			item.Rows.AddLast(row);
			return false;
		}

		AddNewItem(row, issueChangeEvents);
		return true;
	}

	private void AddNewItem(Row<T> row, bool issueChangeEvents)
	{
		_grouping.Add(row.Item, new RowEntry(row));
		if (issueChangeEvents)
			OnChanged(row, ChangeKind.None);
	}

	/// <summary>
	/// A group is dropped when its only row leaves. Events are raised only when the leaving row was
	/// the representative: Removed with ordinal -1 and the old value, then, if rows remain, an
	/// insert of the next row, which takes its place.
	/// </summary>
	private bool UpdateOld(Row<T> row, T oldValue, RowEntry item)
	{
		bool isFirst = item.Row == row;
		bool needsMove = item.RefCount == 1;

		if (needsMove)
		{
			_grouping.Remove(oldValue);
		}
		else
		{
			item.Rows.Remove(row);
		}

		if (isFirst)
		{
			OnChanged(new ChangeRecord<T>(row, ChangeKind.Removed, -1, oldValue));

			if (!needsMove)
				OnChanged(item.Row, ChangeKind.None);
		}

		return true;
	}

	private RowEntry Find(T value)
	{
		Nullable<RowEntry> group = FindOrNull(value);
		if (group.HasValue)
			return group.Value;
		throw ErrorFactory.Create(value);
	}

	private Nullable<RowEntry> FindOrNull(T value)
	{
		RowEntry group;
		if (_grouping.TryGetValue(value, out group))
			return group;
		return null;
	}

	private void OnChange(Row<T> row, ChangeTracker<T>.TrackedEntry entry)
	{
		T logItem;
		// The tracked value is used only for Changed and Removed, where it holds the old item.
		if (entry.ChangeType != ChangeKind.Changed && entry.ChangeType != ChangeKind.Removed)
			logItem = default(T);
		else
			logItem = entry.TypedValue;

		switch (entry.ChangeType)
		{
			case ChangeKind.None:
				AddItem(row, true);
				break;
			case ChangeKind.Removed:
				RemoveItem(row, logItem);
				break;
			case ChangeKind.Added:
				// Added is forwarded only for the group's representative. Find throws when the
				// value is not grouped.
				if (row == Find(row.Item).Row)
					OnChanged(row, ChangeKind.Added);
				break;
			case ChangeKind.Changed:
				ReplaceItem(row, logItem);
				break;
			default:
				throw new ArgumentOutOfRangeException("changeType");
		}

		// Outside AddNew, a row kept in _itemsAdded is dropped and reported Removed once it is no
		// longer new. While it is still new, Added is re-raised, and Changed stores the new item
		// and reports a replacement.
		if (!IsAddingNew && _itemsAdded.TryGetValue(row, out logItem))
		{
			if (!row.IsNew)
			{
				_itemsAdded.Remove(row);
				OnChanged(new ChangeRecord<T>(row, ChangeKind.Removed, -1, logItem));
				return;
			}
			if (entry.ChangeType == ChangeKind.Added)
			{
				OnChanged(row, entry.ChangeType);
				return;
			}
			if (entry.ChangeType == ChangeKind.Changed)
			{
				_itemsAdded[row] = row.Item;
				OnReplaced(row, logItem);
			}
		}
	}

	private void ReplaceItem(Row<T> row, T oldValue)
	{
		RowEntry groupOld = Find(oldValue);
		// When the value is unchanged, the grouping stays as it is and only the representative
		// reports Added.
		if (row.ItemEquals(oldValue))
		{
			if (groupOld.Row == row)
				OnChanged(row, ChangeKind.Added);
			return;
		}

		T newValue = row.Item;
		// When the row is the sole member and its new value is unused, the entry is re-keyed in
		// place and reported as replaced. Otherwise the row leaves its old group and joins or
		// creates the new one.
		if (groupOld.RefCount == 1 && !FindOrNull(newValue).HasValue)
		{
			_grouping.Remove(oldValue);
			_grouping.Add(newValue, groupOld);
			OnReplaced(row, oldValue);
			return;
		}

		UpdateOld(row, oldValue, groupOld);
		AddItem(row, true);
	}

	private void RemoveItem(Row<T> row, T oldValue)
	{
		RowEntry groupOld;
		// Removing a value that is not grouped throws.
		if (!_grouping.TryGetValue(oldValue, out groupOld))
			throw ErrorFactory.Create(oldValue);
		UpdateOld(row, oldValue, groupOld);
	}

	protected override void ApplyDeltas(ChangeTracker<T> firstChanges, ChangeTracker<T> secondChanges)
	{
		if (firstChanges != null)
			foreach (KeyValuePair<Row<T>, ChangeTracker<T>.TrackedEntry> item in firstChanges)
				OnChange(item.Key, item.Value);
		if (secondChanges != null)
			foreach (KeyValuePair<Row<T>, ChangeTracker<T>.TrackedEntry> item in secondChanges)
				OnChange(item.Key, item.Value);
	}

	internal override void OnChanged(ChangeRecord<T> change)
	{
		// While AddNewCore runs, events pass through without being rewritten.
		if (_addingNewDepth > 0)
		{
			base.OnChanged(change);
			return;
		}

		switch (change.ChangeType)
		{
			case ChangeKind.Removed:
				// Removing a row that is still new keeps it in _itemsAdded with its current item
				// instead of reporting removal.
				if (change.Source.IsNew)
				{
					_itemsAdded.Add(change.Source, change.Source.Item);
					return;
				}
				break;
			case ChangeKind.None:
				T oldValue;
				// Inserting a row held in _itemsAdded becomes a Changed event carrying the stored
				// value, and the row leaves _itemsAdded.
				if (_itemsAdded.TryGetValue(change.Source, out oldValue))
				{
					_itemsAdded.Remove(change.Source);
					change = new ChangeRecord<T>(change.Source, ChangeKind.Changed, -1, oldValue);
				}
				break;
			case ChangeKind.Moved:
				// A Moved change clears _itemsAdded.
				_itemsAdded.Clear();
				break;
		}

		base.OnChanged(change);
	}

	protected override void AddNewCore(ViewImpl.ItemAddingOutput output)
	{
		// New rows come only from the first input. Each is kept in _itemsAdded and reported
		// inserted, and the depth is restored in finally even when adding throws.
		using (DeferMaintenance())
		{
			_addingNewDepth++;
			try
			{
				foreach (Row<T> row in FirstArg.View.AddNewOpInternal(output))
				{
					_itemsAdded.Add(row, row.Item);
					OnChanged(row, ChangeKind.None);
				}
			}
			finally
			{
				_addingNewDepth--;
			}
		}
	}
}
