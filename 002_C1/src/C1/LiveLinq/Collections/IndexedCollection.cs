using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Threading;
using C1.LiveLinq;
using C1.LiveLinq.Collections.Adapters;
using C1.LiveLinq.Properties;

namespace C1.LiveLinq.Collections
{
	/// <summary>
	/// Represents a collection of items ("source") that can be observed for changes.
	/// </summary>
	public class IndexedCollection<T> : Collection<T>, IBindingList, IBindingListView, ISortableSource<T>, IIndexedList<T>, IObservableSource<T>, IOrdinalIndexed<T>, IIndexedSource<T>, IValidatable
	{
		/// <summary>
		/// Created on first use by BindingListImpl, so IsSorted can report unsorted without
		/// allocating it.
		/// </summary>
		private SortableView<T> _bindingListImpl;
		private ListChangedEventHandler _listChanged;

		private SortableView<T> BindingListImpl
		{
			get { return _bindingListImpl ?? (_bindingListImpl = new SortableView<T>(this)); }
		}

		#region IBindingList, IBindingListView
		#region IBindingList
		object IBindingList.AddNew()
		{
			T item = ItemFactory<T>.Default.Create();
			this.Add(item);
			return item;
		}

		bool IBindingList.AllowNew
		{
			get { return ItemFactory<T>.Default != null; }
		}

		bool IBindingList.AllowEdit
		{
			get { return true; }
		}

		bool IBindingList.AllowRemove
		{
			get { return true; }
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return true; }
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Subscribing a non-null ListChanged handler turns on ordinal lookup for item
				// edits, since bound grids need the row index of a modified item.
				if (value != null) MarkOrdinalsEnabled();
				_listChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _listChanged -= value; }
		}

		bool IBindingList.SupportsSearching
		{
			get { return true; }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return BindingListImpl.FindIndex(property, key);
		}

		bool IBindingList.SupportsSorting
		{
			get { return true; }
		}
		#endregion

		#region IBindingListView
		bool IBindingListView.SupportsAdvancedSorting
		{
			get { return true; }
		}

		bool IBindingList.IsSorted
		{
			// Reads the field, not BindingListImpl, so asking whether the list is sorted never
			// creates the sort state.
			get { return _bindingListImpl != null && ((SortState<T>)_bindingListImpl).IsSorted; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return BindingListImpl.Comparer; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return BindingListImpl.SortDirection; }
		}

		ListSortDescriptionCollection IBindingListView.SortDescriptions
		{
			get { return BindingListImpl.SortDescriptions; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection sortDirection)
		{
			BindingListImpl.ApplySort(property, sortDirection);
		}

		void IBindingListView.ApplySort(ListSortDescriptionCollection sortDescriptions)
		{
			BindingListImpl.ApplySortDescriptions(sortDescriptions);
		}

		void IBindingList.RemoveSort()
		{
			// Removing the sort is done by refreshing the view state.
			BindingListImpl.Refresh();
		}
		#endregion

		void IIndexedList<T>.Reindex()
		{
		}

		void IIndexedList<T>.Rebuild()
		{
			// Rebuild is reported as a full reset, so every listener re-reads the whole
			// collection.
			OnChanged(SourceChangeEventArgs<T>.Reset);
		}

		bool IBindingListView.SupportsFiltering
		{
			get { return false; }
		}

		string IBindingListView.Filter
		{
			get { return string.Empty; }
			set { throw new NotSupportedException(); }
		}

		void IBindingListView.RemoveFilter()
		{
			// no filtering
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			// auto-indexing not supported
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			// auto-indexing not supported
		}

		IList<T> IIndexedList<T>.Items
		{
			get { return Items; }
		}

		object IIndexedList<T>.GetPropertyValue(T item, string property)
		{
			if (item != null)
			{
				var propertyInfo = item.GetType().GetProperty(property);
				if (propertyInfo != null) return propertyInfo.GetValue(item, null);
			}
			return null;
		}
		#endregion

		internal PropertyChangeListener<T> ItemPropertyListener { get; private set; }

	  #region connectors
		#region indexing
		private IndexCollection<T> _indexes;

		/// <summary>
		/// Gets an instance of the IndexCollection for this collection
		/// </summary>
		public IndexCollection<T> Indexes
		{
			get { return _indexes ?? (_indexes = new IndexCollection<T>(this)); }
		}

		ScannerCollection<T> IIndexedSource<T>.Indexes
		{
			get { return this.Indexes; }
		}

		int IOrdinalIndexed<T>.ComputeHash(T item)
		{
			// Only meaningful when T derives from IndexableObject; the hash is the Id assigned on
			// insert.
			return (item as IndexableObject).Id;
		}

		bool IOrdinalIndexed<T>.IsIndexable
		{
			get { return isIndexableItems; }
		}
		#endregion
	  #endregion connectors

		#region constructors/methods/properties
		/// <summary>
		/// Computed once per closed type; every IndexableObject branch below depends on it.
		/// </summary>
		internal readonly bool isIndexableItems = typeof(IndexableObject).IsAssignableFrom(typeof(T));
		/// <summary>
		/// Next Id to hand out on insert or set; it only grows, so Ids are not reused after
		/// removal.
		/// </summary>
		internal int NextOrdinal;

		/// <summary>
		/// Instantiate a new instance of the IndexedCollection class
		/// </summary>
		public IndexedCollection()
			: this(new List<T>())
		{
		}

		/// <summary>
		/// Instantiate a new instance of the IndexedCollection class, filled with the 
		/// specified list of values and using the default property change listener
		/// to watch for changes.
		/// </summary>
		public IndexedCollection(IList<T> list)
			: this(list, PropertyChangeListener<T>.CreateDefault())
		{
		}

		/// <summary>
		/// Instantiate a new instance of the IndexedCollection class, filled with the 
		/// specified list of values and using the specified property change listener.
		/// </summary>
		public IndexedCollection(IList<T> list, PropertyChangeListener<T> itemPropertyChangeListener)
			: base(list)
		{
			Argument.NotNull(itemPropertyChangeListener, "itemPropertyChangeListener");

			// Must exist before any item is added, because every change notification passes
			// through it to check for a batch in progress.
			_notificationDeferrer = new NotificationDeferrer<T>(OnChanged);
			ItemPropertyListener = itemPropertyChangeListener;
			ItemPropertyListener.PropertyChanged += OnItemPropertyChanged;
			// Items already in the given list get watched here, since they never pass through
			// InsertItem.
			foreach (T item in list)
			{
				ItemPropertyListener.StartListening(item);
			}
		}

	

		/// <summary>
		/// Adds a range of items to the collection.
		/// </summary>
		public void AddRange(IEnumerable<T> items)
		{
			Argument.NotNull(items, "items");

			foreach (T item in items)
			{
				Add(item);
			}
		}
		#endregion

		int _lastOrdinal;
		bool _provideItemOrdinals;

		/// <summary>
		/// Checks the last reported ordinal first, so repeated edits of the same item avoid a
		/// linear IndexOf. Returns -1 when the item is not present.
		/// </summary>
		internal int FindIndexCached(T item)
		{
			EqualityComparer<T> comparer = EqualityComparer<T>.Default;
			// if the index isn't right
			if (_lastOrdinal < 0 || _lastOrdinal >= Count || !comparer.Equals(this[_lastOrdinal], item))
			{
				_lastOrdinal = IndexOf(item);
			}
			return _lastOrdinal;
		}

		#region IObservableSource<T> Members

		void IObservableSource<T>.EnableItemOrdinals()
		{
			MarkOrdinalsEnabled();
		}

		internal void MarkOrdinalsEnabled()
		{
			_provideItemOrdinals = true;
		}

		bool IObservableSource<T>.SupportsItemOrdinals
		{
			get { return true; }
		}

		/// <summary>
		/// Occurs when the source changes.
		/// </summary>
		public event EventHandler<SourceChangeEventArgs<T>> Changed;

		/// <summary>
		/// Raises the Changed event
		/// </summary>
		protected void OnChanged(SourceChangeEventArgs<T> e)
		{
			// Inside BeginUpdate/EndUpdate the event is queued rather than raised.
			if (_notificationDeferrer.IsUpdating)
			{
				_notificationDeferrer.QueueUpdate(e);
				return;
			}

			// Remembers the position of this change as the first guess for the next
			// FindIndexCached.
			if (e.Ordinal != -1)
			{
				this._lastOrdinal = e.Ordinal;
			}

			RaiseChangedAsync(e);
		}

	  #region connectors
		internal void RaiseChangedAsync(SourceChangeEventArgs<T> args)
		{
			// Raising goes through the trampoline, so a handler that changes the collection does
			// not recurse into nested raises.
			Trampoline.Current.EnsureRunning(() => RaiseChangedEventsCore(args));
		}

		internal virtual void RaiseChangedEventsCore(SourceChangeEventArgs<T> e)
		{

			var handler = Changed;
			if (handler != null) handler(this, e);

			// ListChanged handlers get the same change, converted to ListChangedEventArgs, after
			// the Changed handlers.
			var indexedHandler = _listChanged;
			if (indexedHandler != null)
			{
				indexedHandler(this, ListChangedArgsFactory.ToListChangedArgs<T>(e));
			}
		}
	  #endregion connectors
		#endregion

		#region private helper methods
		internal void NotifyItemChange(T item, SourceChangeType change, int ordinal)
		{
			this.OnChanged(item, change, ordinal);
		}

		private void OnChanged(T item, SourceChangeType change, int ordinal)
		{
			this.OnChanged(new SourceChangeEventArgs<T>(item, change, ordinal));
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A null sender or argument can't be tied to an item, so the whole collection is
			// reported as reset.
			if (sender == null || e == null)
			{
				this.OnChanged(default(T), SourceChangeType.Reset, -1);
				return;
			}
			T item = (T)sender;

			int ordinal = -1;
			// The ordinal lookup is a linear search at worst, so it runs only once someone has
			// asked for ordinals.
			if (_provideItemOrdinals)
			{
				ordinal = this.FindIndexCached(item);
			}

			this.NotifyItemChange(item, SourceChangeType.Modify, ordinal);
		}
		#endregion

		#region overrides (InsertItem|ClearItems|RemoveItem|SetItem)
		/// <inheritdoc/>
		protected override void InsertItem(int ordinal, T item)
		{
			if (item == null)
			{
				// The collection does not allow null items ever.
				throw new ArgumentNullException("item", EMCommon.EMAdaptersCollectionsCommon_Ex_SourceItemsCannotBeNull_Msg);
			}
			IndexableObject indexableObject = null;
			if (isIndexableItems)
			{
				indexableObject = item as IndexableObject;
				// An item that already holds an Id belongs to another collection and is rejected
				// before anything changes.
				if (indexableObject.HasId)
				{
					throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.EMAdaptersCollectionsCommon_Ex_CannotInsertItemAlreadyPresentInOtherCollection, item));
				}
				// The Id is given before the base insert, but HasId is set only after it, so a
				// failed insert leaves the item free to add elsewhere.
				indexableObject.Id = (NextOrdinal++);
			}

			// Insert behavior
			base.InsertItem(ordinal, item);
			ItemPropertyListener.StartListening(item);

			if (isIndexableItems) indexableObject.HasId = true;
			try
			{
				this.NotifyItemChange(item, SourceChangeType.Add, ordinal);
			}
			catch
			{
				// An index refused the item (a duplicate key in a unique index): the item is taken
				// out again and the listeners rebuilt from the items that stay.
				base.RemoveItem(ordinal);
				ItemPropertyListener.StopListening(item);
				if (isIndexableItems) indexableObject.HasId = false;
				this.NotifyItemChange(default(T), SourceChangeType.Reset, -1);
				throw;
			}
		}

		/// <inheritdoc/>
		protected override void ClearItems()
		{
			// Releases every item's ownership flag before clearing, so the items can be added to
			// another collection.
			if (isIndexableItems)
			{
				using (var enumerator = GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						((IndexableObject)(object)enumerator.Current).HasId = false;
					}
				}
			}

			// Clear behavior
			base.ClearItems();
			ItemPropertyListener.Clear();

			// Clearing is reported as a single reset, not as one removal per item.
			this.NotifyItemChange(default(T), SourceChangeType.Reset, -1);
		}

		/// <inheritdoc/>
		protected override void RemoveItem(int ordinal)
		{
			// Read before the base removal, since the slot holds a different item afterwards.
			T oldItem = this[ordinal];
			// Remove behavior
			base.RemoveItem(ordinal);
			ItemPropertyListener.StopListening(oldItem);
			try
			{
				this.NotifyItemChange(oldItem, SourceChangeType.Remove, ordinal);
			}
			finally
			{
				// The ownership flag is released even if a change handler throws.
				if (isIndexableItems)
				{
					((IndexableObject)(object)oldItem).HasId = false;
				}
			}
		}

		/// <inheritdoc/>
		protected override void SetItem(int ordinal, T newItem)
		{
			if (newItem == null)
			{
				// The collection does not allow null items ever.
				throw new ArgumentNullException("newItem", EMCommon.EMAdaptersCollectionsCommon_Ex_SourceItemsCannotBeNull_Msg);
			}
			T oldItem = this[ordinal];
			// Setting the item that is already there changes nothing and raises no notification.
			if (EqualityComparer<T>.Default.Equals(oldItem, newItem))
			{
				// Do nothing if it's the same item being set again.
				return;
			}

			IndexableObject oldItemIndexableObject = null;
			IndexableObject newItemIndexableObject = null;
			if (isIndexableItems)
			{
				oldItemIndexableObject = oldItem as IndexableObject;
				newItemIndexableObject = newItem as IndexableObject;
				if (newItemIndexableObject.HasId)
				{
					throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.EMAdaptersCollectionsCommon_Ex_CannotInsertItemAlreadyPresentInOtherCollection, newItem));
				}
				newItemIndexableObject.Id = (NextOrdinal++);
			}

			// Set behavior
			base.SetItem(ordinal, newItem);
			ItemPropertyListener.StopListening(oldItem);
			ItemPropertyListener.StartListening(newItem);

			if (isIndexableItems)
			{
				oldItemIndexableObject.HasId = false;
				newItemIndexableObject.HasId = true;
			}
			// A replacement is reported as a removal followed by an addition at the same ordinal.
			this.NotifyItemChange(oldItem, SourceChangeType.Remove, ordinal);
			this.NotifyItemChange(newItem, SourceChangeType.Add, ordinal);
		}
		#endregion

		#region internals
		/// <summary>
		/// Calls to this method are compiled out of builds without DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		internal virtual void Validate()
		{
		}

		void IValidatable.Validate()
		{
		}

		NotificationDeferrer<T> _notificationDeferrer;

		/// <summary>
		/// Disables notifications until the EndUpdate() method is called.
		/// </summary>
		/// <remarks>
		/// Use this method to change many elements in the collection at once
		/// without triggering multiple and costly change notifications. After
		/// the changes are complete, call EndUpdate() to restore notifications.
		/// </remarks>
		public void BeginUpdate()
		{
			// Calls nest; notifications stay queued until every BeginUpdate has a matching
			// EndUpdate.
			_notificationDeferrer++;
		}

		/// <summary>
		/// Stops the notification blackout initiated by a call to BeginUpdate().
		/// </summary>
		public void EndUpdate()
		{
			_notificationDeferrer--;
		}

		bool IObservableSource<T>.IsDeletedStateAvailable
		{
			get { return DeletedStateHelper<T>.IsAvailable(); }
		}

		private Func<T> _newItemFactoryOverride;

		/// <summary>
		/// Gets or sets a function which produces a new item to be added to the collection.
		/// </summary>
		public Func<T> CreateNew
		{
			get { return _newItemFactoryOverride; }
			set { _newItemFactoryOverride = value; }
		}

		Func<T> IObservableSource<T>.CreateNew
		{
			get { return CreateNew; }
		}
		#endregion
	}
}
