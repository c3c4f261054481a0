/*
 * Base for report collections of named ReportObject items, exposed through ICollection<T>,
 * ICollection, IList and the serializer's collection interface. Subclasses supply storage through
 * the indexer, Count, ClearItems and the AddItem, MoveItem and RemoveItemAt hooks; unless
 * overridden, the base throws InvalidOperationException from those hooks and reports itself
 * read-only. Public changes go through the WithNotify wrappers or Move, which tell the owning
 * report after the change, while serializer adds and CopyItemsFrom call the hooks with no notice.
 * Lookups are linear scans, by name ignoring case and by item by reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.WPF.Document.Serialization;
using System.ComponentModel;
using C1.WPF.FlexReport;

namespace C1.WPF.FlexReport
{
    public abstract class ReportObjectCollection<TItem> : ICollection<TItem>, ICollection, IList, IC1SerializableCollection
        where TItem : ReportObject
    {
        #region Con-/Destructors.
        protected ReportObjectCollection()
        {
        }
        #endregion
        #region Implement for inherited classes.
        internal abstract void ClearItems();
        #endregion
        #region Etc protected methods.
        /// <summary>
        /// Used by deserialization through IC1SerializableCollection.Add; the cast throws
        /// InvalidCastException for a wrong item type, and no report change is raised.
        /// </summary>
        internal virtual void AddUntyped(object item)
        {
            this.AddItem((TItem)item);
        }
        internal void NotifyReportChanged()
        {
            // A collection not attached to a report gets null here, and its changes go unreported.
            C1FlexReport owner = this.Report;
            if (owner != null)
            {
                owner.OnReportDefinitionChanged();
            }
        }
        /// <summary>
        /// Each mutation hook throws unless a subclass overrides it, so a subclass that keeps the
        /// default refuses that operation.
        /// </summary>
        internal virtual void AddItem(TItem item)
        {
            throw new InvalidOperationException();
        }
        internal virtual void MoveItem(int index, int newIndex)
        {
            throw new InvalidOperationException();
        }
        internal virtual void RemoveItemAt(int index)
        {
            throw new InvalidOperationException();
        }
        internal virtual void AddWithNotify(TItem item)
        {
            this.AddItem(item);
            this.NotifyReportChanged();
        }
        internal virtual void ClearWithNotify()
        {
            this.ClearItems();
            this.NotifyReportChanged();
        }
        internal virtual void RemoveAtWithNotify(int index)
        {
            this.RemoveItemAt(index);
            this.NotifyReportChanged();
        }
        /// <summary>
        /// Matches the throwing default hooks; subclasses that override the hooks can return false.
        /// </summary>
        internal virtual bool GetIsReadOnly()
        {
            return true;
        }
        internal virtual void CopyItemsFrom(ReportObjectCollection<TItem> source)
        {
            this.ClearItems();

            foreach (TItem t in source)
            {
                // Each item is cloned with CreateSame plus AssignFrom(t, true) before being added,
                // so the two collections hold separate item objects; no change notice is raised.
                TItem newItem = (TItem)t.CreateSame();
                newItem.AssignFrom(t, true);
                this.AddItem(newItem);
            }
        }
        #endregion
        #region Methods.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string GetUniqueName()
        {
            string nameBase = typeof(TItem).Name;
            // With type name N and items N1 and n2 present, N1 and N2 are taken because the name
            // match ignores case, and N3 is returned. The loop has no upper bound and stops at the
            // first free number.
            for (int i = 1; ; i++)
            {
                string newName = nameBase + i;
                if (this.IndexByName(newName) < 0)
                {
                    return newName;
                }
            }
        }
        public void CopyTo(TItem[] array, int index)
        {
            // Has no bounds checks of its own; the array indexer throws if array is too short for
            // index plus Count.
            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                array[index + i] = this[i];
            }
        }
        public bool Contains(TItem item)
        {
            return this.IndexOf(item) >= 0;
        }
        public bool Contains(string name)
        {
            return this.IndexByName(name) >= 0;
        }
        public int IndexByName(string name)
        {
            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                TItem item = this[i];
                // Case-insensitive comparison; the first match wins, so of two names that differ
                // only in case, the later item cannot be found by name.
                if (string.Compare(item.Name, name, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
        public TItem FindByName(string name)
        {
            int index = this.IndexByName(name);
            if (index >= 0)
            {
                return this[index];
            }
            // Returns null when no item has the name, whereas the string indexer throws.
            return default(TItem);
        }
        public int IndexOf(TItem item)
        {
            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                TItem currItem = this[i];
                // Casting to object forces a reference comparison, so a distinct item with equal
                // contents is not matched.
                if ((object)currItem == (object)item)
                {
                    return i;
                }
            }
            return -1;
        }
        public void Move(int index, int newIndex)
        {
            // Equal indexes return before the range checks, so Move(5, 5) on a two-item collection
            // does nothing and raises no change.
            if (index == newIndex)
            {
                return;
            }
            if (index < 0 || index >= this.Count)
            {
                // The parameter name is passed as the exception message.
                throw new ArgumentException("index");
            }
            if (newIndex < 0 || newIndex >= this.Count)
            {
                throw new ArgumentException("newIndex");
            }
            this.MoveItem(index, newIndex);
            this.NotifyReportChanged();
        }
        public TItem this[string name]
        {
            get
            {
                int index = this.IndexByName(name);
                if (index < 0)
                {
                    // Throws a plain Exception with the formatted ItemNotFound text; FindByName
                    // returns null instead.
                    throw new Exception(string.Format(Strings.ItemNotFound, name));
                }
                return this[index];
            }
        }
        #endregion
        #region ICollection implementation.
        void ICollection.CopyTo(Array array, int index)
        {
            int count = this.Count;
            for (int i = 0; i < count; i++)
            {
                array.SetValue(this[i], index + i);
            }
        }
        int ICollection.Count
        {
            get { return this.Count; }
        }
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }
        object ICollection.SyncRoot
        {
            // No sync object is offered, and the collection does no locking of its own.
            get { return null; }
        }
        #endregion
        #region IEnumerable implementation.
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Each call creates an enumerator that reads through the indexer and Count, so changes
            // during enumeration are not detected.
            return new ReportObjectEnumerator(this);
        }
        System.Collections.Generic.IEnumerator<TItem> System.Collections.Generic.IEnumerable<TItem>.GetEnumerator()
        {
            return new ReportObjectEnumerator(this);
        }
        #endregion
        #region ICollection<TItem> implementation.
        void System.Collections.Generic.ICollection<TItem>.Add(TItem item)
        {
            // The generic Add notifies the report, unlike the serializer's Add.
            this.AddWithNotify(item);
        }
        void System.Collections.Generic.ICollection<TItem>.Clear()
        {
            this.ClearWithNotify();
        }
        bool System.Collections.Generic.ICollection<TItem>.Contains(TItem item)
        {
            return this.Contains(item);
        }
        void System.Collections.Generic.ICollection<TItem>.CopyTo(TItem[] array, int arrayIndex)
        {
            this.CopyTo(array, arrayIndex);
        }
        int System.Collections.Generic.ICollection<TItem>.Count
        {
            get { return this.Count; }
        }
        bool System.Collections.Generic.ICollection<TItem>.IsReadOnly
        {
            get { return this.GetIsReadOnly(); }
        }
        bool System.Collections.Generic.ICollection<TItem>.Remove(TItem item)
        {
            int index = this.IndexOf(item);
            if (index >= 0)
            {
                this.RemoveAtWithNotify(index);
                return true;
            }
            return false;
        }
        #endregion
        #region IC1SerializableCollection implementation.
        void IC1SerializableCollection.Add(object item)
        {
            this.AddUntyped(item);
        }
        #endregion
        #region IList implementation.
        int IList.Add(object value)
        {
            TItem item = (TItem)value;
            this.AddWithNotify(item);
            // Count - 1 is the new item's position only if AddItem appends at the end.
            return this.Count - 1;
        }
        void IList.Clear()
        {
            this.ClearWithNotify();
        }
        bool IList.Contains(object value)
        {
            return this.Contains((TItem)value);
        }
        int IList.IndexOf(object value)
        {
            return this.IndexOf((TItem)value);
        }
        void IList.Insert(int index, object value)
        {
            // Insertion at a position is not offered; items go in through Add and are reordered
            // with Move.
            throw new NotSupportedException();
        }
        bool IList.IsFixedSize
        {
            get { return this.GetIsReadOnly(); }
        }
        bool IList.IsReadOnly
        {
            get { return this.GetIsReadOnly(); }
        }
        void IList.Remove(object value)
        {
            TItem item = (TItem)value;
            int index = this.IndexOf(item);
            this.RemoveAtWithNotify(index);
        }
        void IList.RemoveAt(int index)
        {
            this.RemoveAtWithNotify(index);
        }
        object IList.this[int index]
        {
            get { return this[index]; }
            // Setting by index is not supported; the getter goes through the typed indexer.
            set { throw new NotSupportedException(); }
        }
        #endregion
        #region Properties.
        public abstract TItem this[int index] { get; }
        public abstract int Count { get; }
        public abstract C1FlexReport Report { get; }
        #endregion
        #region Enumerator.
        internal class ReportObjectEnumerator : IEnumerator<TItem>, IEnumerator
        {
            private ReportObjectCollection<TItem> _owner;
            /// <summary>
            /// A value of -1 means before the first item, where Current returns null.
            /// </summary>
            private int _index = -1;

            public ReportObjectEnumerator(ReportObjectCollection<TItem> owner)
            {
                this._owner = owner;
            }
            TItem IEnumerator<TItem>.Current
            {
                get
                {
                    if (this._index >= 0)
                        return this._owner[this._index];
                    else
                        return null;
                }
            }
            void IDisposable.Dispose()
            {
            }
            object IEnumerator.Current
            {
                get
                {
                    if (this._index >= 0)
                        return this._owner[this._index];
                    else
                        return null;
                }
            }
            bool IEnumerator.MoveNext()
            {
                this._index++;
                // Count is read on every step, so the bound follows the collection as it changes.
                return this._index < this._owner.Count;
            }
            void IEnumerator.Reset()
            {
                this._index = -1;
            }
        }
        #endregion
    }
}
