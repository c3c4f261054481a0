// Stand-in for the document engine's collection bases (C1.WPF.Document): a collection that tells listeners of
// its changes, one that owns its items and copies them, and one whose items have names.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace C1.WPF.Document
{
    /// <summary>An object with a name.</summary>
    public interface INamedObject
    {
        string Name { get; }
    }

    /// <summary>An object that belongs to a collection.</summary>
    public interface IOwnedObject
    {
        object Owner { get; set; }
    }

    /// <summary>An object that creates an object of its type and copies another's values.</summary>
    public interface ICloneableObject
    {
        object CreateSame();
        void AssignFrom(object source);
    }

    /// <summary>A list whose items can be found by name.</summary>
    public interface INameIndexedList
    {
        int IndexByName(string name);
        object this[int index] { get; }
    }

    /// <summary>
    /// A collection that tells its listeners when items are added, removed, replaced or cleared.
    /// </summary>
    public class NotifyCollection<T> : Collection<T>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        protected override void SetItem(int index, T item)
        {
            T old = this[index];
            base.SetItem(index, item);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, item, old, index));
        }
    }

    /// <summary>
    /// A collection that is the owner of its items.
    /// </summary>
    public class OwnedCollection<T> : NotifyCollection<T>, Serialization.IC1SerializableCollection where T : IOwnedObject, ICloneableObject
    {
        void Serialization.IC1SerializableCollection.Add(object item)
        {
            Add((T)item);
        }

        /// <summary>Gets or sets the object that holds the collection.</summary>
        public object Owner { get; set; }

        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                item.Owner = null;
            }
            base.ClearItems();
        }

        protected override void InsertItem(int index, T item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Owner = null;
            item.Owner = this;
            base.SetItem(index, item);
        }

        /// <summary>
        /// Replaces the items by copies of the items of <paramref name="source"/>.
        /// </summary>
        public virtual void AssignFrom(OwnedCollection<T> source)
        {
            Clear();
            foreach (T item in source)
            {
                T copy = (T)item.CreateSame();
                copy.AssignFrom(item);
                Add(copy);
            }
        }
    }

    /// <summary>
    /// An owning collection whose items are found by name, ignoring case.
    /// </summary>
    public class NamedCollection<T> : OwnedCollection<T>, INameIndexedList where T : INamedObject, IOwnedObject, ICloneableObject
    {
        /// <summary>Gets the index of the item with a name, or -1.</summary>
        public int IndexByName(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Gets the item with a name, or the default value.</summary>
        public T this[string name]
        {
            get
            {
                int index = IndexByName(name);
                return index < 0 ? default(T) : this[index];
            }
        }

        /// <summary>Gets whether an item has the name.</summary>
        public bool Contains(string name)
        {
            return IndexByName(name) >= 0;
        }

        object INameIndexedList.this[int index]
        {
            get { return this[index]; }
        }
    }
}
