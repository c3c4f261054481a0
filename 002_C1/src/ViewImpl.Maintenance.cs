/*
 * Builds change records from queued entries and tags each record with the innermost active scope
 * object. TrackChange removes an entry at a position while the given item is the scope, so the
 * removal record carries that item. The item collections reuse this tracker with rows as their own
 * entries and add removal and enumeration helpers.
 */
#pragma warning disable

using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;

internal class ScopedChangeTracker<TEntry, T> : ChangeQueue<TEntry, ChangeRecord<T>>
{
	private readonly Func<TEntry, Row<T>> _rowSelector;

	internal void PushScope(object scope)
	{
		_scopes.Push(scope);
	}

	internal void PopScope()
	{
		_scopes.Pop();
	}

	internal override ChangeRecord<T> CreateChange(TEntry entry, SourceChangeType changeType, int ordinal)
	{
		// FirstOrDefault on a Stack returns the most recently pushed scope, or null when no scope
		// is active.
		return new ChangeRecord<T>(_rowSelector(entry), ChangeTypeExtensions.ToChangeType(changeType), ordinal, _scopes.FirstOrDefault());
	}

	private Stack<object> _scopes = new Stack<object>();

	public ScopedChangeTracker(Func<TEntry, Row<T>> rowSelector, Action<ChangeRecord<T>> onChange, int capacity)
		: base(onChange, capacity)
	{
		_rowSelector = rowSelector;
	}

	/// <summary>
	/// Default queue capacity is 4.
	/// </summary>
	public ScopedChangeTracker(Func<TEntry, Row<T>> rowSelector, Action<ChangeRecord<T>> onChange)
		: this(rowSelector, onChange, 4)
	{
	}

	internal void TrackChange(int ordinal, T item)
	{
		PushScope(item);
		try
		{
			// The finally block pops the scope even when the removal throws, so the scope stack
			// stays balanced.
			RemoveEntryAt(ordinal, true);
		}
		finally
		{
			PopScope();
		}
	}
}

internal class ItemEnumerableBase<TRow, T> : ScopedChangeTracker<TRow, T> where TRow : Row<T>
{
	public ItemEnumerableBase(Action<ChangeRecord<T>> onChange, int capacity)
		: base(row => row, onChange, capacity)
	{
	}

	public ItemEnumerableBase(Action<ChangeRecord<T>> onChange)
		: base(row => row, onChange)
	{
	}

	/// <summary>
	/// Removes the row at the position, reporting the removal of the item it had.
	/// </summary>
	internal void RemoveAt(int ordinal, T item)
	{
		TrackChange(ordinal, item);
	}

	internal void Remove(int ordinal, T item)
	{
		TrackChange(ordinal, item);
	}

	internal IEnumerator<Row<T>> EnumerateRows()
	{
		return GetItemEnumerator();
	}

	/// <summary>
	/// The using block disposes the entry enumerator even when the caller stops early.
	/// </summary>
	internal IEnumerator<Row<T>> GetItemEnumerator()
	{
		using (var entries = GetEnumerator())
		{
			while (entries.MoveNext())
				yield return entries.Current;
		}
	}
}

internal class ItemCollection<T> : ItemEnumerableBase<Row<T>, T>
{
	public ItemCollection(Action<ChangeRecord<T>> onChange, int capacity)
		: base(onChange, capacity)
	{
	}

	public ItemCollection(Action<ChangeRecord<T>> onChange)
		: base(onChange)
	{
	}
}
