/*
 * Keeps key-value pairs in the order their keys were first set: a dictionary maps each key to its
 * position in a list, and enumeration walks that list.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Counts by key, enumerated in the order the keys were first added.
/// </summary>
internal class FrequencyMap<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
    /// <summary>
    /// Positions stay valid because entries are only replaced or appended, never removed.
    /// </summary>
    private readonly Dictionary<TKey, int> _index = new Dictionary<TKey, int>();
    private readonly List<KeyValuePair<TKey, TValue>> _items = new List<KeyValuePair<TKey, TValue>>();

    public bool ContainsKey(TKey key)
    {
        return _index.ContainsKey(key);
    }

    public TValue this[TKey key]
    {
        // An unknown key throws KeyNotFoundException from the dictionary lookup.
        get { return _items[_index[key]].Value; }
        set
        {
            int i;
            if (_index.TryGetValue(key, out i))
            {
                // Replacing keeps the original position; setting a, b, then a again still
                // enumerates a, b.
                _items[i] = new KeyValuePair<TKey, TValue>(key, value);
            }
            else
            {
                _index.Add(key, _items.Count);
                _items.Add(new KeyValuePair<TKey, TValue>(key, value));
            }
        }
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
