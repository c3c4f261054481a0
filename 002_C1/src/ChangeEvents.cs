/*
 * Keeps a lock-guarded list of items and a count of subscribed child collections that are
 * currently active, and reports when the whole collection becomes active or inactive. The
 * collection is active while its list is non-empty or any counted child is active. Each change
 * goes through UpdateAndNotify, which compares that state before and after a write-locked update
 * and raises ActiveChanged outside the lock. Children are linked with Subscribe: their
 * ActiveChanged adjusts the count, and their ListChanged is passed up only while this collection
 * is inactive. LabeledValue pairs a label, used as its string form, with a value that is recorded
 * only in DEBUG builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using C1.LiveLinq;
using C1.LiveLinq.Utils;

internal class SourceCollection2 : IEnumerable<object>
{
	#region instance data

	public SourceCollection2()
	{
		_listeners = new ListenerCounter();
	}

	readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
	ListenerCounter _listeners;
	readonly LinkedList<object> _list = new LinkedList<object>();
	bool _disposed;

	#endregion

	[Conditional("DEBUG")]
	internal void TraceItem(object item)
	{}

	internal bool ShouldNotify(object handler)
	{
		// Example: with no active children, a list of exactly one entry gives false, while zero or
		// two entries give true.
		return _listeners.Count != 0 || _list.Count != 1;		// ignore single child handler, such as update target
	}

	internal bool IsActive
	{
		get
		{
			// The lock supports recursion, so this read lock can also be taken from inside the
			// write lock held by UpdateAndNotify.
			_lock.EnterReadLock();
			try
			{
				return _list.Count > 0 || _listeners.Count > 0;
			}
			finally
			{
				_lock.ExitReadLock();
			}
		}
	}

	/// <summary>
	/// Handlers are added and removed without locking: a new delegate list is built and swapped in
	/// with CompareExchange, and the step is retried if another thread changed the field in
	/// between.
	/// </summary>
	internal event EventHandler ActiveChanged
	{
		add
		{
			EventHandler addedActive;
			do
			{
				addedActive = _activeChanged;
				var newAdd = (EventHandler)Delegate.Combine(addedActive, value);
				if (System.Threading.Interlocked.CompareExchange(ref _activeChanged, newAdd, addedActive) == addedActive)
					break;
			} while (true);
		}
		remove
		{
			EventHandler addedActive;
			do
			{
				addedActive = _activeChanged;
				var newAdd = (EventHandler)Delegate.Remove(addedActive, value);
				if (System.Threading.Interlocked.CompareExchange(ref _activeChanged, newAdd, addedActive) == addedActive)
					break;
			} while (true);
		}
	}
	EventHandler _activeChanged;
	protected void OnActiveChanged(EventArgs e)
	{
		var h = _activeChanged;
		if (h != null)
			h(this, e);
	}

	/// <summary>
	/// Uses the same CompareExchange retry scheme as ActiveChanged.
	/// </summary>
	internal event EventHandler ListChanged
	{
		add
		{
			EventHandler addedListChanged;
			do
			{
				addedListChanged = _listChanged;
				var newAdd = (EventHandler)Delegate.Combine(addedListChanged, value);
				if (System.Threading.Interlocked.CompareExchange(ref _listChanged, newAdd, addedListChanged) == addedListChanged)
					break;
			} while (true);
		}
		remove
		{
			EventHandler addedListChanged;
			do
			{
				addedListChanged = _listChanged;
				var newAdd = (EventHandler)Delegate.Remove(addedListChanged, value);
				if (System.Threading.Interlocked.CompareExchange(ref _listChanged, newAdd, addedListChanged) == addedListChanged)
					break;
			} while (true);
		}
	}
	EventHandler _listChanged;
	protected void OnListChanged(EventArgs e)
	{
		var h = _listChanged;
		if (h != null)
			h(this, e);
	}

	/// <summary>
	/// The state is read once before the write lock and once inside it, so ActiveChanged fires only
	/// on a real transition, and its handlers run after the lock is released. Example: an empty
	/// collection with no active children that gains one item goes from false to true and raises
	/// one ActiveChanged; adding a second item raises nothing.
	/// </summary>
	void UpdateAndNotify(Action fnUpdateObject)
	{
		var wasActive = IsActive;
		bool isActive;
		_lock.EnterWriteLock();
		try
		{
			fnUpdateObject();
			isActive = IsActive;
		}
		finally
		{
			_lock.ExitWriteLock();
		}
		if (isActive != wasActive)
			OnActiveChanged(EventArgs.Empty);
	}

	/// <summary>
	/// The upgradeable read lock covers both the initial notice and the write-locked update. An
	/// already-active child has its list change reported first and is counted at once; later
	/// transitions arrive through OnSourceActiveChanged. Disposing the returned object unhooks the
	/// child and uncounts it if it is still active, except after Close, which has already reset the
	/// count.
	/// </summary>
	internal virtual IDisposable Subscribe(SourceCollection2 source)
	{
		_lock.EnterUpgradeableReadLock();
		try
		{
			if (source.IsActive)
				OnSourceListChanged(source, EventArgs.Empty);
			UpdateAndNotify(() =>
			{
				if (source.IsActive)
					_listeners.Increment(source);
				source.ActiveChanged += OnSourceActiveChanged;
				source.ListChanged += OnSourceListChanged;
			});
		}
		finally
		{
			_lock.ExitUpgradeableReadLock();
		}

		return Disposable.Create(() =>
		{
			UpdateAndNotify(() =>
			{
				Unsubscribe(source);
				if (source.IsActive && !_disposed)
					_listeners.Decrement(source);
			});
		});
	}

	/// <summary>
	/// Can be called with or without the write lock held. Without it, the method takes the lock and
	/// calls itself, so the handlers are removed under the write lock.
	/// </summary>
	private void Unsubscribe(SourceCollection2 source)
	{
		if (_lock.IsWriteLockHeld)
		{
			source.ActiveChanged -= OnSourceActiveChanged;
			source.ListChanged -= OnSourceListChanged;
			return;
		}
		_lock.EnterWriteLock();
		try
		{
			Unsubscribe(source);
		}
		finally
		{
			_lock.ExitWriteLock();
		}
	}

	/// <summary>
	/// Once this collection is closed, the first notice from a child unhooks that child instead of
	/// being forwarded.
	/// </summary>
	void OnSourceListChanged(object sender, EventArgs x)
	{
		var child = (SourceCollection2)sender;
		if (_disposed)
		{
			Unsubscribe(child);
			return;
		}
		if (!IsActive)
			OnListChanged(x);
	}

	/// <summary>
	/// Keeps the count of active children in step with each child's transitions, which can flip
	/// this collection's own active state.
	/// </summary>
	void OnSourceActiveChanged(object sender, EventArgs x)
	{
		var child = (SourceCollection2)sender;
		if (_disposed)
		{
			Unsubscribe(child);
			return;
		}
		UpdateAndNotify(() =>
		{
			if (child.IsActive)
				_listeners.Increment(child);
			else
				_listeners.Decrement(child);
		});
	}

	internal void Close()
	{
		// Repeated calls do nothing. The flag is set before the reset, and the reset clears both
		// the list and the count, raising ActiveChanged if the collection was active.
		if (_disposed)
			return;
		_disposed = true;
		UpdateAndNotify(ResetItems);
	}

	internal bool Contains(object item)
	{
		_lock.EnterReadLock();
		try
		{
			return _list.Contains(item);
		}
		finally
		{
			_lock.ExitReadLock();
		}
	}

	internal int Count
	{
		get { return _list.Count; }
	}

	internal virtual void ChangeItems(ICollection items, bool adding, bool notify)
	{
		// After Close, adding throws ObjectDisposedException and removing is ignored.
		if (_disposed)
		{
			if (adding)
				throw new ObjectDisposedException(GetType().Name);
			return;
		}
		// An empty batch changes nothing and raises no event.
		if (items.Count == 0)
			return;
		// When adding to an inactive collection, ListChanged is raised before the items are added.
		if (adding && !IsActive)
			OnListChanged(EventArgs.Empty);
		UpdateAndNotify(() =>
		{
			// Items are appended in order, duplicates included; each removal takes out the first
			// matching entry.
			foreach (object item in items)
			{
				if (adding)
					_list.AddLast(item);
				else
					_list.Remove(item);
			}
		});
	}

	private void AddOrRemoveItems(ICollection items, bool adding)
	{
		ChangeItems(items, adding, true);
	}

	internal void AddRange(Array items)
	{
		AddOrRemoveItems(items, true);
	}

	internal void RemoveRange(Array items)
	{
		RemoveRangeNotify(items, true);
	}

	internal void RemoveRangeNotify(Array items, bool notify)
	{
		ChangeItems(items, false, notify);
	}

	internal void Add(object item)
	{
		AddOrRemoveItems(new object[] { item }, true);
	}

	/// <summary>
	/// Counts an object that listens to the collection's owner, until Unsubscribe.
	/// </summary>
	internal void Subscribe(object listener)
	{
		Add(listener);
	}

	internal void Unsubscribe(object listener)
	{
		Remove(listener);
	}

	internal void IncreaseListenerCount(object listener)
	{
		Add(listener);
	}

	internal void DecreaseListenerCount(object listener)
	{
		Remove(listener);
	}

	internal void Remove(object item)
	{
		AddOrRemoveItems(new object[] { item }, false);
	}

	internal void CopyItemsFrom(SourceCollection2 other, bool adding)
	{
		// The other collection's read lock is held while its list is read and this collection is
		// updated.
		other._lock.EnterReadLock();
		try
		{
			AddOrRemoveItems(other._list, adding);
		}
		finally
		{
			other._lock.ExitReadLock();
		}
	}

	internal void AddAllFrom(SourceCollection2 other)
	{
		CopyItemsFrom(other, true);
	}

	internal void RemoveAllFrom(SourceCollection2 other)
	{
		CopyItemsFrom(other, false);
	}

	#region IEnumerable<T> Members

	public System.Collections.Generic.IEnumerator<object> GetEnumerator()
	{
		return _list.GetEnumerator();
	}

	#endregion

	#region IEnumerable Members

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	#endregion

	private void ResetItems()
	{
		_listeners.Reset();
		_list.Clear();
	}

	/// <summary>
	/// A plain running total of active children; it does not record which child was counted.
	/// </summary>
	private class ListenerCounter
	{
		int _count;

		public virtual int Count
		{
			get { return _count; }
		}

		internal virtual void Increment(SourceCollection2 source)
		{
			_count = _count + 1;
		}

		internal virtual void Decrement(SourceCollection2 source)
		{
			_count = _count - 1;
		}

		internal virtual void Reset()
		{
			_count = 0;
		}
	}
}

internal class LabeledValue
{
	private readonly string _label;

	internal object Value { get; private set; }

	/// <summary>
	/// Calls are dropped unless DEBUG is defined, so otherwise Value keeps its default of null.
	/// </summary>
	[Conditional("DEBUG")]
	internal void TraceValue(object value)
	{
		Value = value;
	}

	public LabeledValue(string label)
	{
		_label = label;
	}

	public override string ToString()
	{
		return _label;
	}
}
