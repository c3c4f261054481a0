// Stand-in for the preview engine's owned collection (outside code): a list that tells its owner of
// each change and hands items their owner.
using System;
using System.Collections;

namespace C1.C1Preview
{
    /// <summary>An object told of the changes of a collection it owns.</summary>
    public interface ICollectionOwner
    {
        void OnClear(object collection);

        void OnClearComplete(object collection);

        void OnInsert(object collection, int index, object value);

        void OnInsertComplete(object collection, int index, object value);

        void OnRemove(object collection, int index, object value);

        void OnRemoveComplete(object collection, int index, object value);

        void OnSet(object collection, int index, object oldValue, object newValue);

        void OnSetComplete(object collection, int index, object oldValue, object newValue);
    }

    /// <summary>An item that knows the object owning its collection.</summary>
    public interface IOwnedCollectionItem
    {
        object Owner { get; set; }
    }

    /// <summary>
    /// A collection of the items of one owner. Changes are reported to the owner (an ICollectionOwner)
    /// before and after they happen; items of the wrong type (GetItemType) are refused.
    /// </summary>
    public abstract class OwnedCollection : CollectionBase
    {
        private readonly object _owner;

        internal OwnedCollection()
        {
        }

        internal OwnedCollection(ICollectionOwner owner)
        {
            _owner = owner;
        }

        public object Owner
        {
            get { return _owner; }
        }

        private ICollectionOwner CollectionOwner
        {
            get { return _owner as ICollectionOwner; }
        }

        /// <summary>The type items must have; object by default.</summary>
        protected internal virtual Type GetItemType()
        {
            return typeof(object);
        }

        /// <summary>Replaces the items with copies of the items of source.</summary>
        public void AssignFrom(OwnedCollection source)
        {
            Clear();
            foreach (object item in source)
            {
                ICloneable cloneable = item as ICloneable;
                AddInt(cloneable != null ? cloneable.Clone() : item);
            }
        }

        protected int AddInt(object item)
        {
            return List.Add(item);
        }

        protected void InsertInt(int index, object item)
        {
            List.Insert(index, item);
        }

        protected void RemoveInt(object item)
        {
            List.Remove(item);
        }

        protected object GetByIndex(int index)
        {
            return InnerList[index];
        }

        protected void SetByIndex(int index, object item)
        {
            List[index] = item;
        }

        protected override void OnValidate(object value)
        {
            base.OnValidate(value);
            if (!GetItemType().IsInstanceOfType(value))
                throw new ArgumentException(string.Format("Items must be of type {0}.", GetItemType().Name));
        }

        protected override void OnClear()
        {
            if (CollectionOwner != null)
                CollectionOwner.OnClear(this);
        }

        protected override void OnClearComplete()
        {
            if (CollectionOwner != null)
                CollectionOwner.OnClearComplete(this);
        }

        protected override void OnInsert(int index, object value)
        {
            if (CollectionOwner != null)
                CollectionOwner.OnInsert(this, index, value);
        }

        protected override void OnInsertComplete(int index, object value)
        {
            IOwnedCollectionItem item = value as IOwnedCollectionItem;
            if (item != null)
                item.Owner = this;
            if (CollectionOwner != null)
                CollectionOwner.OnInsertComplete(this, index, value);
        }

        protected override void OnRemove(int index, object value)
        {
            if (CollectionOwner != null)
                CollectionOwner.OnRemove(this, index, value);
        }

        protected override void OnRemoveComplete(int index, object value)
        {
            if (CollectionOwner != null)
                CollectionOwner.OnRemoveComplete(this, index, value);
        }

        protected override void OnSet(int index, object oldValue, object newValue)
        {
            if (CollectionOwner != null)
                CollectionOwner.OnSet(this, index, oldValue, newValue);
        }

        protected override void OnSetComplete(int index, object oldValue, object newValue)
        {
            IOwnedCollectionItem item = newValue as IOwnedCollectionItem;
            if (item != null)
                item.Owner = this;
            if (CollectionOwner != null)
                CollectionOwner.OnSetComplete(this, index, oldValue, newValue);
        }
    }
}
