/*
 * Keeps at most one entry per row, keyed by the Row object, recording the kind of change, an extra
 * value and the listener's SourceInfo. Track calls Dictionary.Add, so tracking a row twice throws
 * ArgumentException. The query methods read entries back as PendingUpdate objects. EnumerateRows
 * turns every entry into a ListChangeRow and prefers an attached Pending update over the entry's
 * own kind.
 */
using System;
using System.Collections.Generic;
using C1.LiveLinq.Listeners;

internal class ChangeTracker<T> : Dictionary<Row<T>, ChangeTracker<T>.TrackedEntry>
{
	internal class TrackedEntry
	{
		public ChangeKind ChangeType;
		public object Value;
		internal PendingUpdate Pending;
		public T TypedValue { get { return (T)Value; } }
		public SourceInfo Info;
		public TrackedEntry(ChangeKind updateType, object value, SourceInfo listener)
		{
			this.ChangeType = updateType;
			this.Value = value;
			this.Info = listener;
		}
	}

	public void Track(Row<T> row, ChangeKind updateType, object value, SourceInfo listener)
	{
		Add(row, new TrackedEntry(updateType, value, listener));
	}

	public bool HasChangeType(Row<T> row, ChangeKind updateType)
	{
		TrackedEntry entry;
		return TryGetValue(row, out entry) && entry.ChangeType == updateType;
	}

	public PendingUpdate GetPending(Row<T> row)
	{
		TrackedEntry entry;
		if (!TryGetValue(row, out entry))
			return null;

		// An Added entry gives a primary update and a Changed entry a secondary one; None,
		// Removed, Moved and untracked rows give null.
		if (entry.ChangeType == ChangeKind.Added || entry.ChangeType == ChangeKind.Changed)
			return new PendingUpdate(entry.ChangeType == ChangeKind.Added, entry.Value);

		return null;
	}

	public bool HasAddition(Row<T> row)
	{
		// An addition is stored as ChangeKind.None, matching the way ToChangeType maps
		// SourceChangeType.Add.
		return HasChangeType(row, ChangeKind.None);
	}

	public bool TryGetRemoval(Row<T> row, out PendingUpdate pending)
	{
		pending = null;
		TrackedEntry entry;
		if (!TryGetValue(row, out entry))
			return false;

		// Pending is handed out even when the entry is not a removal; only the return value says
		// whether it is one.
		pending = entry.Pending;

		return entry.ChangeType == ChangeKind.Removed;
	}

	public KeyValuePair<Row<T>, TrackedEntry>[] ToPairArray()
	{
		var result = new KeyValuePair<Row<T>, TrackedEntry>[Count];
		((ICollection<KeyValuePair<Row<T>, TrackedEntry>>)this).CopyTo(result, 0);
		return result;
	}

	internal IEnumerable<string> DescribeChanges()
	{
		foreach (var x in EnumerateRows())
			yield return x.ToString();
	}

	internal IEnumerable<ListChangeRow<T>> EnumerateRows()
	{
		foreach (var pair in this)
		{
			var row = new ListChangeRow<T>(pair.Key, pair.Value.ChangeType, -1, pair.Value.Value, pair.Value.Info);
			var pending = pair.Value.Pending;
			if (pending != null)
			{
				// IsPrimary becomes Added and anything else becomes Changed; the ordinal is -1
				// because the dictionary keeps no positions.
				var update = new ListChangeRow<T>(row.Source, pending.IsPrimary ? ChangeKind.Added : ChangeKind.Changed, -1, pending.Payload, row.Metadata);
				yield return update;
			}
			else
			{
				yield return row;
			}
		}
	}
}
