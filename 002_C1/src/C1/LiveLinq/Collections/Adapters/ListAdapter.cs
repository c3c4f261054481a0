/*
 * Forwards each IList<T> member to the wrapped non-generic list, so changes made through the
 * adapter land in that list, and its count, read-only flag and equality checks are the list's own.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A non-generic list seen as a list of T; items are cast as they are read.
/// </summary>
internal class ListAdapter<T> : IList<T>
{
	private readonly IList _list;

	public ListAdapter(IList list)
	{
		_list = list;
	}

	public T this[int index]
	{
		get { return (T)_list[index]; }
		set { _list[index] = value; }
	}

	public int Count
	{
		get { return _list.Count; }
	}

	public bool IsReadOnly
	{
		get { return _list.IsReadOnly; }
	}

	public void Add(T item)
	{
		_list.Add(item);
	}

	public void Clear()
	{
		_list.Clear();
	}

	public bool Contains(T item)
	{
		return _list.Contains(item);
	}

	public void CopyTo(T[] array, int arrayIndex)
	{
		_list.CopyTo(array, arrayIndex);
	}

	public int IndexOf(T item)
	{
		return _list.IndexOf(item);
	}

	public void Insert(int index, T item)
	{
		_list.Insert(index, item);
	}

	public bool Remove(T item)
	{
		// IList.Remove returns nothing, so the position is looked up first to learn whether the
		// item was present; only its first match is removed.
		int index = _list.IndexOf(item);
		if (index < 0)
			return false;
		_list.RemoveAt(index);
		return true;
	}

	public void RemoveAt(int index)
	{
		_list.RemoveAt(index);
	}

	public IEnumerator<T> GetEnumerator()
	{
		// The foreach casts each item to T, so a mismatched item throws only when enumeration
		// reaches it.
		foreach (T item in _list)
			yield return item;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return _list.GetEnumerator();
	}
}
