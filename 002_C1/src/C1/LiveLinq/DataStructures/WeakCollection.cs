using System;
using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.DataStructures
{
    /// <summary>
    /// A collection that holds its items through weak references: an item that is collected
    /// by the garbage collector drops out of the collection. Enumeration yields only the items
    /// still alive; dead entries are pruned when items are added or enumerated.
    /// </summary>
    public class WeakCollection<T> : IEnumerable<T> where T : class
    {
        private readonly List<WeakReference> _items = new List<WeakReference>();

        /// <summary>Adds an item (held weakly). Null items are ignored.</summary>
        public void Add(T item)
        {
            if (item == null)
                return;
            Prune();
            _items.Add(new WeakReference(item));
        }

        /// <summary>Removes the first entry that refers to the item.</summary>
        public bool Remove(T item)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                if (ReferenceEquals(_items[i].Target, item))
                {
                    _items.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>Whether a live entry refers to the item.</summary>
        public bool Contains(T item)
        {
            foreach (var reference in _items)
            {
                if (ReferenceEquals(reference.Target, item))
                    return true;
            }
            return false;
        }

        public void Clear()
        {
            _items.Clear();
        }

        /// <summary>The number of items still alive.</summary>
        public int Count
        {
            get
            {
                Prune();
                return _items.Count;
            }
        }

        private void Prune()
        {
            _items.RemoveAll(r => !r.IsAlive);
        }

        /// <summary>
        /// Enumerates a snapshot of the live items, so the collection may be changed (for
        /// example cleared) while it is enumerated.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            var alive = new List<T>(_items.Count);
            foreach (var reference in _items)
            {
                var target = reference.Target as T;
                if (target != null)
                    alive.Add(target);
            }
            Prune();
            return alive.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
