using System;
using System.Collections.Generic;
using C1.WPF.Document;
using Strings=C1.WPF.FlexReport.Strings;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Represents a list of objects of the specific type.
    /// </summary>    
    public abstract class ReportObjectList<TItem> : ReportObjectCollection<TItem>
        where TItem: ReportObject
    {
        internal override bool GetIsReadOnly()
        {
            return false;
        }

        /// <summary>
        /// Both indexes must be valid; no change notification is raised.
        /// </summary>
        internal void SwapItems(int index1, int index2)
        {
            TItem item = _list[index1];
            _list[index1] = _list[index2];
            _list[index2] = item;
        }

        /// <summary>
        /// destindex is applied after removal, so it refers to positions in the list without the
        /// moved item.
        /// </summary>
        internal void MoveItem2(int srcindex, int destindex)
        {
            TItem item = _list[srcindex];
            _list.RemoveAt(srcindex);
            _list.Insert(destindex, item);
        }

        /// <summary>
        /// Returns the live backing list, so changes through it bypass notification.
        /// </summary>
        internal List<TItem> Items
        {
            get 
            {
                return _list;
            }
        }        

        /// <override/>
        public override int Count
        {
            get 
            {
                return _list.Count; 
            }
        }

        /// <override/>
        public override TItem this[int index]
        {
            get 
            { 
                return _list[index];
            }
        }

        private List<TItem> _list = new List<TItem>();        
    }

    /// <summary>
    /// Provides a base class for report objects with the Name property.
    /// </summary>
    public abstract class StrongNamedReportObject : ReportObject
    {        
        internal abstract INameIndexedList NameScope{ get; }

        /// <summary>
        /// Asserts that the specified name is valid for an object in a parent collection.
        /// </summary>        
        internal override void OnNameChanging(string value)
        {
            // Null or empty names are rejected before any uniqueness check.
            if (string.IsNullOrEmpty(value))
            {
                throw new Exception(string.Format(Strings.NameCantBeNullOrEmpty, GetType().Name));
            }

            INameIndexedList collection = NameScope;
            if (collection != null)
            {
                int index = collection.IndexByName(value);
                // Finding the object itself under the new name is allowed, so reassigning the same
                // name succeeds.
                if (index >= 0 && collection[index] != (object)this)
                {
                    throw new Exception(string.Format(Strings.NameAlreadyExists, GetType().Name, value));
                }
            }
        }
    }

    /// <summary>
    /// Represents a list of objects with the Name property.
    /// The <b>ReportObjectNamedList</b> is the abstract class. 
    /// You should inherit your own classes from it to implement
    /// a collection of the specific objects (e.g. <see cref="ReportSectionList"/>).
    /// </summary>
    public abstract class ReportObjectNamedList<TItem> : ReportObjectList<TItem>, INameIndexedList
        where TItem : StrongNamedReportObject
    {
        internal override void AddWithNotify(TItem item)
        {
            if (item == null)
            {
                throw new ArgumentException();
            }

            // Names must be unique in the list; a duplicate is rejected before the item is added.
            if (IndexByName(item.Name) >= 0)
            {
                throw new Exception(string.Format(Strings.NameAlreadyExists, item.GetType().Name, item.Name));
            }

            base.AddWithNotify(item);
        }

        int INameIndexedList.IndexByName(string name)
        {
            return IndexByName(name);
        }

        object INameIndexedList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
    }
}
