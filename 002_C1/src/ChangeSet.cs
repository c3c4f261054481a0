/*
 * Builds the list of row changes a view must apply since a given point in a linked chain of cache
 * entries. Create walks the entries through Next and feeds each one to Apply on one of two
 * accumulators. KeyedChangeSet keeps every entry in arrival order and indexes rows by key.
 * CoalescingChangeSet folds successive entries for the same row into one tracked change. A Moved
 * entry anywhere on the walk abandons it and returns the shared Reset instance, and a walk that
 * collects nothing returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

internal abstract class ChangeSet<T> : IEnumerable<ListChangeRow<T>>
{
	public abstract IEnumerator<ListChangeRow<T>> GetEnumerator();

	public abstract void Apply(CacheEntry<T> entry);

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Whether the change set stands for a reset of the view.
	/// </summary>
	public bool ViewReset
	{
		// This compares references, so only the single static Reset object counts as a reset; any
		// other empty set does not.
		get { return ReferenceEquals(this, Reset); }
	}

	/// <summary>
	/// Only EmptyChangeSet overrides this to return true.
	/// </summary>
	public virtual bool IsEmpty
	{
		get { return false; }
	}
	
	public abstract int Count { get; }

	public static ChangeSet<T> Create(CacheEntry<T> startAfter, bool mergeChanges)
	{
		// A Moved entry at the start means the whole view must be rebuilt, so no accumulator is
		// created.
		if (startAfter.Kind == ChangeKind.Moved)
		{
			return Reset;
		}

		ChangeSet<T> result;
		// When mergeChanges is true the entries go to KeyedChangeSet; when it is false they go to
		// CoalescingChangeSet.
		if (mergeChanges)
		{
			result = new KeyedChangeSet();
		}
		else
		{
			result = new CoalescingChangeSet();
		}

		for (var e = startAfter; e != null; e = e.Next)
		{
			if (e.Kind == ChangeKind.Moved)
			{
				return Reset;
			}

			result.Apply(e);
		}

		// A Count of zero gives null, which callers read the same way as a log that is already
		// caught up.
		if (result.Count != 0)
		{
			return result;
		}
		return null;
	}

	public IEnumerable<ListChangeRow<T>> OrderByKindDescending()
	{
		// Rows are sorted by the numeric value of ChangeType, highest first. OrderByDescending is
		// stable, so rows of the same kind keep their original order.
		return this.OrderByDescending(row => (int)row.ChangeType);
	}

	/// <summary>
	/// If the two values are equal, or one of them is null, the other value is returned. Otherwise
	/// the values are gathered into a NestedCollection. For example, combining a with b yields a
	/// new collection holding a and b, and combining that result with c adds c to the same
	/// collection.
	/// </summary>
	protected static object CombineValues(object first, object second)
	{
		if (Equals(first, second))
		{
			return first;
		}
		if (first == null)
		{
			return second;
		}
		if (second == null)
		{
			return first;
		}
		// When first is already a NestedCollection, second is added to it in place, so collections
		// are never nested inside one another.
		var nested = first as NestedCollection;
		if (nested == null)
		{
			nested = new NestedCollection();
			nested.AddNested(first);
		}
		nested.AddNested(second);
		return nested;
	}

	/// <summary>
	/// Every reset returns this one shared object, and ViewReset depends on that.
	/// </summary>
	public static ChangeSet<T> Reset = new EmptyChangeSet();

	#region Implementations

	/// <summary>
	/// Keeps each applied entry as a row in arrival order, and _dic records the list position of
	/// the first entry seen for each row key.
	/// </summary>
	private class KeyedChangeSet : ChangeSet<T>
	{
		private readonly List<ListChangeRow<T>> _list;
		private readonly Dictionary<Row<T>, KeyIndex> _dic = new Dictionary<Row<T>, KeyIndex>();

		private struct KeyIndex
		{
			/// <summary>
			/// This is set to true only when the first entry for a row has kind None.
			/// </summary>
			public bool isNew;
			public int index;
		}

		public KeyedChangeSet()
		{
			_list = new List<ListChangeRow<T>>();
		}

		public override IEnumerator<ListChangeRow<T>> GetEnumerator()
		{
			foreach (var row in _list)
			{
				// Rows of kind Reset are stored and included in Count, but they are skipped during
				// enumeration.
				if (row.ChangeType == ChangeKind.Reset)
				{
					continue;
				}
				yield return row;
			}
		}

		public override int Count
		{
			get { return _list.Count; }
		}

		public override void Apply(CacheEntry<T> entry)
		{
			KeyIndex info;
			var kind = entry.Kind;
			// A None entry only registers its key here; the entry itself is still appended below.
			if (kind == ChangeKind.None)
			{
				if (!_dic.TryGetValue(entry.Store, out info))
				{
					_dic.Add(entry.Store, new KeyIndex { isNew = true, index = _list.Count });
				}
			}
			else if (kind == ChangeKind.Added || kind == ChangeKind.Changed)
			{
				if (!_dic.TryGetValue(entry.Store, out info))
				{
					_dic.Add(entry.Store, new KeyIndex { index = _list.Count });
				}
				else if (entry.Kind == ChangeKind.Added)
				{
					var previous = _list[info.index];
					var combined = CombineValues(previous.Value, entry.Value);
					previous = new ListChangeRow<T>(previous.Source, previous.ChangeType, previous.Ordinal, combined, previous.Metadata);
					_list[info.index] = previous;
				}
			}

			// Every entry is appended whatever its kind, so Count counts entries, not distinct
			// rows.
			_list.Add(ListChangeRow<T>.FromSnapshot(entry));
		}
	}

	/// <summary>
	/// Holds no rows and rejects Apply, because a reset carries no details to accumulate.
	/// </summary>
	private class EmptyChangeSet : ChangeSet<T>
	{
		public override IEnumerator<ListChangeRow<T>> GetEnumerator()
		{
			return EmptyEnumerator<ListChangeRow<T>>.Instance;
		}

		public override bool IsEmpty
		{
			get { return true; }
		}

		public override int Count
		{
			get { return 0; }
		}

		public override void Apply(CacheEntry<T> entry)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Keeps at most one tracked entry per row key and updates it as later entries for that row
	/// arrive.
	/// </summary>
	internal class CoalescingChangeSet : ChangeSet<T>
	{
		internal readonly ChangeTracker<T> changes = new ChangeTracker<T>();

		public override IEnumerator<ListChangeRow<T>> GetEnumerator()
		{
			return changes.EnumerateRows().GetEnumerator();
		}

		public override int Count
		{
			get { return changes.Count; }
		}

		public override void Apply(CacheEntry<T> entry)
		{
			ChangeTracker<T>.TrackedEntry tracked;
			// The first entry seen for a row is tracked exactly as it arrives, whatever its kind.
			if (!changes.TryGetValue(entry.Store, out tracked))
			{
				changes.Track(entry.Store, entry.Kind, entry.Value, entry.Source);
				return;
			}

			// Moved is never applied here, because Create returns Reset before reaching it. Kinds
			// without a case leave the tracked entry unchanged.
			switch (entry.Kind)
			{
				case ChangeKind.None:
					ApplyReadd(tracked);
					return;
				case ChangeKind.Removed:
					ApplyRemoval(entry.Store, tracked, entry.Source);
					return;
				case ChangeKind.Added:
					ApplyValueChange(tracked, entry.Value, entry.Source);
					return;
				case ChangeKind.Changed:
					ApplyReplace(tracked, entry.Item, entry.Source);
					return;
			}
		}

		private static void ApplyReplace(ChangeTracker<T>.TrackedEntry tracked, T item, SourceInfo info)
		{
			// Only an entry still marked Added becomes Changed with the new item; an entry in any
			// other state ignores the replacement.
			if (tracked.ChangeType != ChangeKind.Added)
			{
				return;
			}
			tracked.ChangeType = ChangeKind.Changed;
			tracked.Value = item;
			tracked.Info = info;
		}

		private static void ApplyValueChange(ChangeTracker<T>.TrackedEntry tracked, object value, SourceInfo info)
		{
			if (tracked.ChangeType != ChangeKind.Added)
			{
				return;
			}
			// Successive Added values for the same row build up through CombineValues.
			tracked.Value = CombineValues(tracked.Value, value);
			tracked.Info = info;
		}

		private void ApplyRemoval(Row<T> row, ChangeTracker<T>.TrackedEntry tracked, SourceInfo info)
		{
			var kind = tracked.ChangeType;
			// A row that was first seen as None and is then removed drops out of the set entirely.
			if (kind == ChangeKind.None)
			{
				changes.Remove(row);
				return;
			}
			if (kind != ChangeKind.Added && kind != ChangeKind.Changed)
			{
				return;
			}

			// Before the entry becomes Removed, Pending records whether it was Added and what
			// value it held. An Added entry then takes the row's item as its value.
			tracked.Pending = new PendingUpdate(tracked.ChangeType == ChangeKind.Added, tracked.Value);
			if (tracked.ChangeType == ChangeKind.Added)
			{
				tracked.Value = row.Item;
			}
			tracked.ChangeType = ChangeKind.Removed;
			tracked.Info = info;
		}

		private static void ApplyReadd(ChangeTracker<T>.TrackedEntry tracked)
		{
			// A None entry that arrives after a removal turns the tracked entry into Changed; it
			// has no effect in any other state.
			if (tracked.ChangeType == ChangeKind.Removed)
			{
				tracked.ChangeType = ChangeKind.Changed;
			}
		}
	}

	#endregion
}
