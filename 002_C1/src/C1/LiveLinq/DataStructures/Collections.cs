using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.DataStructures
{
	/// <summary>
	/// A two-level dictionary: for each outer key, a dictionary of inner keys to values.
	/// </summary>
	internal class Dictionary<TOuter, TInner, TValue> : System.Collections.Generic.Dictionary<TOuter, System.Collections.Generic.Dictionary<TInner, TValue>>
	{
		/// <summary>
		/// The inner dictionary of the outer key, created if there is none.
		/// </summary>
		public System.Collections.Generic.Dictionary<TInner, TValue> SafeGetInnerDictionary(TOuter outer)
		{
			System.Collections.Generic.Dictionary<TInner, TValue> inner;
			if (!TryGetValue(outer, out inner))
			{
				inner = new System.Collections.Generic.Dictionary<TInner, TValue>();
				Add(outer, inner);
			}
			return inner;
		}

		/// <summary>
		/// Removes the inner key of the outer key, and the outer key once it has no inner keys.
		/// </summary>
		public bool Remove(TOuter outer, TInner inner)
		{
			System.Collections.Generic.Dictionary<TInner, TValue> map;
			if (!TryGetValue(outer, out map) || !map.Remove(inner))
				return false;
			if (map.Count == 0)
				Remove(outer);
			return true;
		}
	}
}

/// <summary>
/// A dictionary that keeps its entries in the order they were added and accepts a null key.
/// </summary>
internal class KeyLinkedListMap<TKey, TValue> : IDictionary<TKey, TValue>
{
	private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> _map = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
	private readonly LinkedList<KeyValuePair<TKey, TValue>> _list = new LinkedList<KeyValuePair<TKey, TValue>>();
	private LinkedListNode<KeyValuePair<TKey, TValue>> _nullNode;

	private bool TryGetNode(TKey key, out LinkedListNode<KeyValuePair<TKey, TValue>> node)
	{
		if (key == null)
		{
			node = _nullNode;
			return node != null;
		}
		return _map.TryGetValue(key, out node);
	}

	public void Add(TKey key, TValue value)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		if (TryGetNode(key, out node))
			throw new ArgumentException(StringExtensions.InvariantFormat(EMDataStructures.Strings_keyAlreadyExistsInDictionary, key));
		node = _list.AddLast(new KeyValuePair<TKey, TValue>(key, value));
		if (key == null)
			_nullNode = node;
		else
			_map.Add(key, node);
	}

	public bool ContainsKey(TKey key)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		return TryGetNode(key, out node);
	}

	public bool Remove(TKey key)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		if (!TryGetNode(key, out node))
			return false;
		_list.Remove(node);
		if (key == null)
			_nullNode = null;
		else
			_map.Remove(key);
		return true;
	}

	public bool TryGetValue(TKey key, out TValue value)
	{
		LinkedListNode<KeyValuePair<TKey, TValue>> node;
		if (TryGetNode(key, out node))
		{
			value = node.Value.Value;
			return true;
		}
		value = default(TValue);
		return false;
	}

	public TValue this[TKey key]
	{
		get
		{
			TValue value;
			if (!TryGetValue(key, out value))
				throw new KeyNotFoundException(StringExtensions.InvariantFormat(EMDataStructures.Strings_keyWasNotPresentInTheDictionary, key));
			return value;
		}
		set
		{
			LinkedListNode<KeyValuePair<TKey, TValue>> node;
			if (TryGetNode(key, out node))
				node.Value = new KeyValuePair<TKey, TValue>(key, value);
			else
				Add(key, value);
		}
	}

	public ICollection<TKey> Keys
	{
		get { return _list.Select(p => p.Key).ToList(); }
	}

	public ICollection<TValue> Values
	{
		get { return _list.Select(p => p.Value).ToList(); }
	}

	public int Count
	{
		get { return _list.Count; }
	}

	public bool IsReadOnly
	{
		get { return false; }
	}

	public void Add(KeyValuePair<TKey, TValue> item)
	{
		Add(item.Key, item.Value);
	}

	public void Clear()
	{
		_map.Clear();
		_list.Clear();
		_nullNode = null;
	}

	public bool Contains(KeyValuePair<TKey, TValue> item)
	{
		TValue value;
		return TryGetValue(item.Key, out value) && EqualityComparer<TValue>.Default.Equals(value, item.Value);
	}

	public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
	{
		_list.CopyTo(array, arrayIndex);
	}

	public bool Remove(KeyValuePair<TKey, TValue> item)
	{
		return Contains(item) && Remove(item.Key);
	}

	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
	{
		return _list.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

/// <summary>
/// The items of a sequence copied to an array that can be sorted in place.
/// </summary>
internal sealed class NodeBuffer<T>
{
	private T[] _items;
	private int _count;

	public NodeBuffer(IEnumerable<T> source)
	{
		var collection = source as ICollection<T>;
		if (collection != null)
		{
			_items = new T[collection.Count];
			collection.CopyTo(_items, 0);
			_count = _items.Length;
		}
		else
		{
			_items = source.ToArray();
			_count = _items.Length;
		}
	}

	public T[] Items
	{
		get { return _items; }
	}

	public int Count
	{
		get { return _count; }
	}

	public int Length
	{
		get { return _count; }
	}

	/// <summary>
	/// Sorts the items (a stable sort, so equal items keep their order).
	/// </summary>
	public void Sort(IComparer<T> comparer)
	{
		_items = Sequence.OrderBy(_items.Take(_count), comparer).ToArray();
	}

	public void SetComparer(IComparer<T> comparer)
	{
		Sort(comparer);
	}
}

/// <summary>
/// Writes a tree, one node a line, indented by depth.
/// </summary>
internal sealed class TreeDumpWriter : IDisposable
{
	private readonly TextWriter _writer;
	private bool _atLineStart = true;

	/// <summary>
	/// The depth of the node being written.
	/// </summary>
	internal int indent;

	public TreeDumpWriter(TextWriter writer)
	{
		_writer = writer;
	}

	public void Write(string text)
	{
		if (_atLineStart)
		{
			_writer.Write(new string(' ', indent * 2));
			_atLineStart = false;
		}
		_writer.Write(text);
	}

	public void WriteLine(string text)
	{
		Write(text);
		_writer.WriteLine();
		_atLineStart = true;
	}

	public void Dispose()
	{
		_writer.Flush();
	}
}

/// <summary>
/// An array list of entries that reports its insertions and removals as changes, made by
/// CreateChange and handed to the change handler.
/// </summary>
internal abstract class ChangeQueue<TEntry, TChange> : IList<TEntry>
{
	private readonly Action<TChange> _onChange;
	internal TEntry[] items;
	internal int count;

	/// <summary>
	/// The position last found by a search, tried first by the next one.
	/// </summary>
	internal int CachedWhere = -1;

	protected ChangeQueue(Action<TChange> onChange, int capacity)
	{
		_onChange = onChange;
		items = new TEntry[Math.Max(capacity, 4)];
	}

	internal abstract TChange CreateChange(TEntry entry, SourceChangeType changeType, int ordinal);

	/// <summary>
	/// Whether entries added with Add are reported (false: added silently, as by a rebuild).
	/// </summary>
	public bool IsInternalAddEnabled { get; set; }

	public int Count
	{
		get { return count; }
	}

	public int RowCount
	{
		get { return count; }
	}

	public int LastFoundIndex
	{
		get { return CachedWhere; }
		set { CachedWhere = value; }
	}

	public bool IsReadOnly
	{
		get { return false; }
	}

	public TEntry this[int index]
	{
		get
		{
			if (index < 0 || index >= count)
				throw new ArgumentOutOfRangeException("index");
			return items[index];
		}
		set
		{
			if (index < 0 || index >= count)
				throw new ArgumentOutOfRangeException("index");
			items[index] = value;
		}
	}

	public void EnsureCapacity(int capacity)
	{
		if (items.Length < capacity)
			Array.Resize(ref items, Math.Max(capacity, items.Length * 2));
	}

	public void EnsureSize(int capacity)
	{
		EnsureCapacity(capacity);
	}

	public void Add(TEntry entry)
	{
		Insert(count, entry, IsInternalAddEnabled);
	}

	public void Add(TEntry entry, bool notify)
	{
		Insert(count, entry, notify);
	}

	public void Insert(int index, TEntry entry)
	{
		Insert(index, entry, true);
	}

	public void Insert(int index, TEntry entry, bool notify)
	{
		EnsureCapacity(count + 1);
		Array.Copy(items, index, items, index + 1, count - index);
		items[index] = entry;
		count++;
		CachedWhere = -1;
		if (notify)
			_onChange(CreateChange(entry, SourceChangeType.Add, index));
	}

	/// <summary>
	/// Removes the entry at the position, reporting the removal when notify is true.
	/// </summary>
	public void RemoveEntryAt(int index, bool notify)
	{
		var entry = this[index];
		Array.Copy(items, index + 1, items, index, count - index - 1);
		count--;
		items[count] = default(TEntry);
		CachedWhere = -1;
		if (notify)
			_onChange(CreateChange(entry, SourceChangeType.Remove, index));
	}

	public void RemoveAt(int index)
	{
		RemoveEntryAt(index, true);
	}

	public void RemoveAt(int index, bool notify)
	{
		RemoveEntryAt(index, notify);
	}

	public bool Remove(TEntry entry, bool notify)
	{
		int index = IndexOf(entry);
		if (index < 0)
			return false;
		RemoveEntryAt(index, notify);
		return true;
	}

	public void Append(TEntry entry, bool notify)
	{
		Add(entry, notify);
	}

	public bool Remove(TEntry entry)
	{
		int index = IndexOf(entry);
		if (index < 0)
			return false;
		RemoveAt(index);
		return true;
	}

	public void Clear()
	{
		Clear(true);
	}

	public void Clear(bool notify)
	{
		Array.Clear(items, 0, count);
		count = 0;
		CachedWhere = -1;
		if (notify)
			_onChange(CreateChange(default(TEntry), SourceChangeType.Reset, -1));
	}

	public void Reset(bool notify)
	{
		Clear(notify);
	}

	public int IndexOf(TEntry entry)
	{
		return IndexOfInRange(entry, 0, count);
	}

	/// <summary>
	/// The position of the entry between start (included) and end (excluded), or -1.
	/// </summary>
	public int IndexOfInRange(TEntry entry, int start, int end)
	{
		var comparer = EqualityComparer<TEntry>.Default;
		for (int i = Math.Max(start, 0); i < end && i < count; i++)
		{
			if (comparer.Equals(items[i], entry))
				return CachedWhere = i;
		}
		return -1;
	}

	/// <summary>
	/// The position of the entry, searched outwards from the position given as a hint.
	/// </summary>
	public int IndexOfNear(TEntry entry, int hint)
	{
		var comparer = EqualityComparer<TEntry>.Default;
		for (int distance = 0; distance < count; distance++)
		{
			int after = hint + distance;
			int before = hint - distance;
			if (after >= 0 && after < count && comparer.Equals(items[after], entry))
				return CachedWhere = after;
			if (distance > 0 && before >= 0 && before < count && comparer.Equals(items[before], entry))
				return CachedWhere = before;
			if (after >= count && before < 0)
				break;
		}
		return -1;
	}

	public int IndexOfFirst(Func<TEntry, bool> predicate)
	{
		for (int i = 0; i < count; i++)
		{
			if (predicate(items[i]))
				return CachedWhere = i;
		}
		return -1;
	}

	public bool Contains(TEntry entry)
	{
		return IndexOf(entry) >= 0;
	}

	public void CopyTo(TEntry[] array, int arrayIndex)
	{
		Array.Copy(items, 0, array, arrayIndex, count);
	}

	public IEnumerator<TEntry> GetEnumerator()
	{
		for (int i = 0; i < count; i++)
			yield return items[i];
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
