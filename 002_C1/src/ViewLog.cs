/*
 * Keeps an append-only chain of cache entries that views read to learn what changed since their
 * last position. Writers append under a write lock. GetChangeSet reads under a read lock, returns
 * the current Head as the caller's new position, and builds a change set from the entries after
 * the caller's old one. Close and Reopen control whether new entries capture a clone of the row's
 * pins.
 */
using System.Threading;

internal class ViewLog<T>
{
	public CacheEntry<T> Head { get; private set; }

	public void Close()
	{
		_isFrozen = true;
	}

	/// <summary>
	/// Opens the log again after Close.
	/// </summary>
	public void Reopen()
	{
		_isFrozen = false;
	}

	private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();

	public ViewLog()
	{
		// The log starts with a placeholder entry of kind Moved, which readers can hold as their
		// starting position.
		Head = new CacheEntry<T>(null, default(T), ChangeKind.Moved, -1, Clock.Current, null);
	}

	public void Append(CacheEntry<T> entry)
	{
		_lock.EnterWriteLock();

		try
		{
			// The new entry is linked before Head moves, so readers holding the old head can still
			// reach it.
			Head.Next = entry;
			Head = entry;
		}
		finally
		{
			_lock.ExitWriteLock();
		}
	}

	public void Add(ChangeRecord<T> record)
	{
		EnqueueRecord(record);
	}

	public void EnqueueRecord(ChangeRecord<T> record)
	{
		Enqueue(record.Source, record.Value, record.ChangeType, record.Ordinal);
	}

	public void Enqueue(Row<T> row, object value, ChangeKind kind, int ordinal)
	{
		// Each entry is stamped with Clock.Current. It gets a clone of the row's pins only while
		// the log is closed and the row is not null; otherwise it gets SourceInfo.Default.
		EnqueueStamped(row, value, kind, ordinal, Clock.Current, _isFrozen && row != null ? row.Pins.Clone() : SourceInfo.Default);
	}

	public void EnqueueStamped(Row<T> row, object value, ChangeKind kind, int ordinal, long version, SourceInfo info)
	{
		Append(new CacheEntry<T>(row, value, kind, ordinal, version, info));
	}

	public ChangeSet<T> GetChangeSet(CacheEntry<T> startAfter, bool mergeChanges, out CacheEntry<T> current)
	{
		_lock.EnterReadLock();
		try
		{
			current = Head;

			// A null starting position cannot be matched to the chain, so the caller gets a full
			// reset.
			if (startAfter == null)
			{
				// Must do an entire reset
				return ChangeSet<T>.Reset;
			}
			if (startAfter.Next == null)
			{
				// Already caught up
				return null;
			}

			// startAfter itself was already seen, so the walk begins at the entry after it.
			return ChangeSet<T>.Create(startAfter.Next, mergeChanges);
		}
		finally
		{
			_lock.ExitReadLock();
		}
	}

	private bool _isFrozen = false;
}
