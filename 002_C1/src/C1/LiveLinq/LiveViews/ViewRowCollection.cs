/*
 * Exposes the rows of a live view as one abstract collection that serves many binding contracts at
 * once: IList, IBindingListView, ICollectionView, IEditableCollectionView,
 * INotifyCollectionChanged and ITypedList. Most members delegate to the derived class's _rows
 * collection view, or through CollectionViewBThelper to a binding-list adapter built over this
 * same object. Reads that depend on content, such as Count, the indexer, enumeration, IndexOf and
 * the current-position queries, call Maintain first so the view is brought up to date before _rows
 * is read. Event subscriptions are forwarded to _rows and also counted on the view implementation.
 * Adding, inserting and setting through IList throw NotSupportedException, while removal and
 * clearing go through _rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Metadata;
using System.Runtime.CompilerServices;
using C1.LiveLinq.Utils.DataBinding;
using System.Threading;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// Derived classes supply _rows, Indexes and Rebuild; this base class routes the binding
	/// interfaces onto them and onto Impl.
	/// </summary>
	[DebuggerDisplay("Count = {Count}")]
	[DebuggerTypeProxy(typeof(CollectionDebugView))]
	public abstract class ViewRowCollection :
		IObservableSource<ViewRow>,
		IEnumerable<ViewRow>,
		IIndexedSource<ViewRow>,
		IBindingListView,
		IList,
		ICancelAddNew,
		ICollectionView,
		INotifyCollectionChanged,
		IEditableCollectionView,
		IList<ViewRow>,
		ITypedList,
		IItemProperties,
		INotifyPropertyChanged
	{
		// Implementation
		internal abstract void Rebuild();

		/// <summary>
		/// Backing field for Impl, assigned once in the constructor.
		/// </summary>
		private ViewImpl view;
		internal ViewImpl Impl
		{
			get { return view; }
			private set { view = value; }
		}

		/// <summary> not null </summary>
		internal View PublicView { get { return Impl.Wrapper; } }

		public abstract IndexCollection<ViewRow> Indexes { get; }

		internal abstract C1CollectionView<ViewRow> _rows { get; }

		/// <summary>
		/// When set, UsesDirectRows is false, so CheckConsistency compares rows as a set rather
		/// than in sequence.
		/// </summary>
		internal bool hasPendingOrder;

		internal ViewRowCollection(ViewImpl v)
		{
			// Item ordinals are enabled on the view before it is stored, whenever the view
			// supports them.
			if (v.SupportsItemOrdinals)
				v.EnableItemOrdinals();
			Impl = v;
		}

		#region ItemProperties

		internal PropertyDescriptorCollection PropertyDescriptors
		{
			get { return Impl.Properties; }
		}

		public ViewRowPropertyInfo[] Properties
		{
			get
			{
				// Each public property descriptor is cast to ViewRowPropertyDescriptor and
				// wrapped, so a new array is built on every call.
				return Impl.PublicProperties.Cast<ViewRowPropertyDescriptor>().Select(p => new ViewRowPropertyInfo(p)).ToArray();
			}
		}

		#endregion

		#region Enumerator

		public IEnumerator<ViewRow> GetEnumerator()
		{
			// Enumeration checks anonymous type usage, signals that the view is expected to be
			// loaded, and maintains the view before handing out the _rows enumerator.
			Impl.CheckAnonymousTypesUsage();
			Impl.OnExpectedToBeLoaded();
			Maintain();
			return _rows.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region Check

		internal void Maintain()
		{
			// Every content read in this class goes through here before touching _rows.
			Impl.Maintain(false);
		}

		/// <summary>
		/// Calls to VerifyState are removed from builds that do not define DEBUG.
		/// </summary>
		[Conditional("DEBUG")]
		internal void VerifyState()
		{
			CheckConsistency();
		}

		internal bool UsesDirectRows
		{
			// Direct rows apply only when Impl.Type is 0 and no order is pending; then _rows must
			// match the view's row sequence element for element.
			get { return Impl.Type == 0 && !hasPendingOrder; }
		}

		internal void CheckConsistency()
		{
			Maintain(); // maintain before comparing
			ValidateRowOrder();
			IEnumerable<ViewRow> rows = _rows;
			// No row held by _rows may be in the Detached state.
			Ensure.That(rows.All(r => r.m_ViewRowState != ViewRowState.Detached));
			// The expected rows are the view's row sequence narrowed by the current
			// ICollectionView filter.
			var expectedRows = Impl.AsRowSequence().Where(PassesFilter);

			// For example, with a pending order, rows [b, a] against expected [a, b] pass the set
			// comparison but would fail SequenceEqual.
			if (UsesDirectRows)
				Ensure.That(rows.SequenceEqual(expectedRows));
			else
				Ensure.That(rows.SetEquals(expectedRows));
		}

		private void ValidateRowOrder()
		{
			_rows.ValidateOrder();
		}
		#endregion

		#region Listeners

		private void TrackCollectionChanged(Delegate handler)
		{
			// The listener is registered even when it is null, but row ordinals are only turned on
			// for a non-null handler.
			RegisterListener(handler);
			if (handler != null)
				EnableRowOrdinals();
		}

		internal void RegisterListener(Delegate handler)
		{
			Impl.IncreaseListenerCount(handler);
		}

		internal void UnregisterListener(Delegate handler)
		{
			Impl.DecreaseListenerCount(handler);
		}

		#endregion

		#region IObservableSource

		/// <summary>
		/// Raised when ViewRows are added, deleted or moved.
		/// </summary>
		public event EventHandler<SourceChangeEventArgs<ViewRow>> Changed
		{
			// Synchronized add and remove accessors lock on this instance, so concurrent subscribe
			// and unsubscribe calls run one at a time.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Null handlers return before any listener count is taken.
				if (value == null)
					return;
				// RowsChanged's add registers the same delegate again, so a Changed subscription
				// raises the view's listener count twice; the remove accessor lowers it twice,
				// keeping the counts balanced.
				RegisterListener(value);
				RowsChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				RowsChanged -= value;
				UnregisterListener(value);
			}
		}

		internal event EventHandler<SourceChangeEventArgs<ViewRow>> RowsChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				RegisterListener(value);
				// The handler is attached to _rows, which raises the actual change notifications.
				_rows.Changed += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				UnregisterListener(value);
				_rows.Changed -= value;
			}
		}
		#endregion

		#region NewEvents
		public event EventHandler<ViewRowAddingEventArgs> ViewRowAdding;

		internal void RaiseViewRowAdding(ViewRow row)
		{
			// The delegate is copied to a local so an unsubscribe between the null check and the
			// call cannot leave a null to invoke.
			var eh = ViewRowAdding;
			if (eh != null)
				eh(this, new ViewRowAddingEventArgs(row));
		}
		#endregion

		#region IObservableSource Members

		/// <summary>
		/// Enables return of item ordinals when indexing LiveView or bound collections, may be used by derived class or external subscribers when needed.
		/// </summary>
		void IObservableSource<ViewRow>.EnableItemOrdinals()
		{
			EnableRowOrdinals();
		}

		private void EnableRowOrdinals()
		{
			((IObservableSource<ViewRow>)_rows).EnableItemOrdinals();
		}

		/// <summary>
		/// Ordinals are always reported as supported, and CreateNew offers no factory.
		/// </summary>
		bool IObservableSource<ViewRow>.SupportsItemOrdinals { get { return true; } }

		bool IObservableSource<ViewRow>.IsDeletedStateAvailable { get { return Impl.IsDeletedStateAvailable; } }

		Func<ViewRow> IObservableSource<ViewRow>.CreateNew { get { return null; } }

		ScannerCollection<ViewRow> IIndexedSource<ViewRow>.Indexes
		{
			get { return this.Indexes; }
		}

		#endregion
		#region CollectionAndDataViewBindings

		private CollectionViewBindingList bindingList;

		private CollectionViewBindingList CollectionViewBThelper
		{
			get
			{
				if (bindingList == null)
				{
					// The cast throws InvalidCastException for anything that is not a ViewRow; a
					// property name the row does not know yields null instead of a value.
					Func<object, string, object> accessor = (o, s) =>
					{
						var viewRow = (ViewRow)o;
						var prop = viewRow.PropertiesByName[s];
						if (prop == null)
							return null;
						return prop.GetValue(viewRow);
					};
					// The helper is built once on first use; each IBindingList, IBindingListView
					// and ICancelAddNew member below delegates to it.
					bindingList = new CollectionViewBindingList(this, accessor, this);
				}
				return bindingList;
			}
		}

		#region IBindingList
		object IBindingList.AddNew()
		{
			return CollectionViewBThelper.AddNew();
		}

		void ICancelAddNew.CancelNew(int itemIndex)
		{
			CollectionViewBThelper.CancelNew(itemIndex);
		}

		void ICancelAddNew.EndNew(int itemIndex)
		{
			CollectionViewBThelper.EndNew(itemIndex);
		}

		bool IBindingList.SupportsChangeNotification
		{
			get { return CollectionViewBThelper.SupportsChangeNotification; }
		}

		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { CollectionViewBThelper.ListChanged += value; }
			remove { CollectionViewBThelper.ListChanged -= value; }
		}

		#endregion

		#region IBindingListView

		bool IBindingList.SupportsSearching
		{
			get { return CollectionViewBThelper.SupportsSearching; }
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return CollectionViewBThelper.Find(property, key);
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			CollectionViewBThelper.AddIndex(property);
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			CollectionViewBThelper.RemoveIndex(property);
		}

		bool IBindingList.SupportsSorting
		{
			get { return CollectionViewBThelper.SupportsSorting; }
		}

		bool IBindingListView.SupportsAdvancedSorting
		{
			get { return CollectionViewBThelper.SupportsAdvancedSorting; }
		}

		bool IBindingList.IsSorted
		{
			get { return CollectionViewBThelper.IsSorted; }
		}

		PropertyDescriptor IBindingList.SortProperty
		{
			get { return CollectionViewBThelper.SortProperty; }
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return CollectionViewBThelper.SortDirection; }
		}

		ListSortDescriptionCollection IBindingListView.SortDescriptions
		{
			get { return CollectionViewBThelper.SortDescriptions; }
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			CollectionViewBThelper.ApplySort(property, direction);
		}

		void IBindingListView.ApplySort(ListSortDescriptionCollection sorts)
		{
			CollectionViewBThelper.ApplySort(sorts);
		}

		void IBindingList.RemoveSort()
		{
			CollectionViewBThelper.RemoveSort();
		}

		bool IBindingListView.SupportsFiltering
		{
			get { return CollectionViewBThelper.SupportsFiltering; }
		}

		string IBindingListView.Filter
		{
			get { return CollectionViewBThelper.Filter; }
			set { CollectionViewBThelper.Filter = value; }
		}

		void IBindingListView.RemoveFilter()
		{
			CollectionViewBThelper.RemoveFilter();
		}

		#endregion

		#region ICollectionView
		/// <summary>
		/// ICollectionView members bypass the binding-list helper and talk to _rows directly.
		/// </summary>
		bool ICollectionView.CanFilter
		{
			get { return _rows.CanFilter; }
		}

		Predicate<object> ICollectionView.Filter
		{
			get { return _rows.Filter; }
			set { _rows.Filter = value; }
		}

		internal bool PassesFilter(ViewRow row)
		{
			return _rows.PassesFilter(row);
		}

		bool ICollectionView.CanSort
		{
			get { return _rows.CanSort; }
		}

		public SortDescriptionCollection SortDescriptions
		{
			get { return _rows.SortDescriptions; }
		}

		bool ICollectionView.CanGroup
		{
			get { return _rows.CanGroup; }
		}

		public ObservableCollection<GroupDescription> GroupDescriptions
		{
			get { return _rows.GroupDescriptions; }
		}

		public ReadOnlyObservableCollection<object> Groups
		{
			get
			{
				// Maintained first so groups reflect the current rows.
				Maintain();
				return _rows.Groups;
			}
		}

		#region Current
		/// <summary>
		/// Current-position queries and moves maintain the view first; the CurrentChanging and
		/// CurrentChanged subscriptions do not.
		/// </summary>
		int ICollectionView.CurrentPosition
		{
			get
			{
				Maintain();
				return _rows.CurrentPosition;
			}
		}

		object ICollectionView.CurrentItem
		{
			get
			{
				Maintain();
				return _rows.CurrentItem;
			}
		}

		event CurrentChangingEventHandler ICollectionView.CurrentChanging
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// The handler is attached to _rows and also counted on Impl; removal reverses both
				// steps.
				_rows.CurrentChanging += value;
				Impl.IncreaseListenerCount(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_rows.CurrentChanging -= value;
				Impl.DecreaseListenerCount(value);
			}
		}

		event EventHandler ICollectionView.CurrentChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_rows.CurrentChanged += value;
				Impl.IncreaseListenerCount(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_rows.CurrentChanged -= value;
				Impl.DecreaseListenerCount(value);
			}
		}

		bool ICollectionView.IsCurrentAfterLast
		{
			get
			{
				Maintain();
				return _rows.IsCurrentAfterLast;
			}
		}

		bool ICollectionView.IsCurrentBeforeFirst
		{
			get
			{
				Maintain();
				return _rows.IsCurrentBeforeFirst;
			}
		}

		bool ICollectionView.MoveCurrentToPosition(int position)
		{
			Maintain();
			return _rows.MoveCurrentToPosition(position);
		}

		bool ICollectionView.MoveCurrentTo(object item)
		{
			Maintain();
			return _rows.MoveCurrentTo(item);
		}

		bool ICollectionView.MoveCurrentToFirst()
		{
			Maintain();
			return _rows.MoveCurrentToFirst();
		}

		bool ICollectionView.MoveCurrentToLast()
		{
			Maintain();
			return _rows.MoveCurrentToLast();
		}

		bool ICollectionView.MoveCurrentToNext()
		{
			Maintain();
			return _rows.MoveCurrentToNext();
		}

		bool ICollectionView.MoveCurrentToPrevious()
		{
			Maintain();
			return _rows.MoveCurrentToPrevious();
		}
		#endregion

		bool ICollectionView.Contains(object item)
		{
			Maintain();
			// An object that is not a ViewRow reaches _rows.Contains as null.
			return _rows.Contains(item as ViewRow);
		}

		void ICollectionView.Refresh()
		{
			// Refresh and DeferRefresh go straight to _rows without maintaining the view.
			_rows.Refresh();
		}

		public IDisposable DeferRefresh()
		{
			return _rows.DeferRefresh();
		}

		System.Globalization.CultureInfo ICollectionView.Culture
		{
			get { return _rows.Culture; }
			set { _rows.Culture = value; }
		}

		IEnumerable ICollectionView.SourceCollection
		{
			get { return _rows.SourceCollection; }
		}

		bool ICollectionView.IsEmpty
		{
			get
			{
				Maintain();
				return _rows.IsEmpty;
			}
		}
		#endregion

		#region IEditableCollectionView

		bool IEditableCollectionView.CanAddNew
		{
			get { return _rows.CanAddNew; }
		}

		bool IEditableCollectionView.IsAddingNew
		{
			get { return _rows.IsAddingNew; }
		}

		NewItemPlaceholderPosition IEditableCollectionView.NewItemPlaceholderPosition
		{
			get { return _rows.NewItemPlaceholderPosition; }
			set { _rows.NewItemPlaceholderPosition = value; }
		}

		object IEditableCollectionView.CurrentAddItem { get { return _rows.CurrentAddItem; } }

		object IEditableCollectionView.AddNew()
		{
			// This route adds through _rows, while IBindingList.AddNew goes through the
			// binding-list helper and CreateRow goes through Impl.
			return _rows.AddNew();
		}

		void IEditableCollectionView.CommitNew()
		{
			_rows.CommitNew();
		}

		void IEditableCollectionView.CancelNew()
		{
			_rows.CancelNew();
		}

		bool IEditableCollectionView.CanCancelEdit
		{
			get { return _rows.CanCancelEdit; }
		}

		bool IEditableCollectionView.IsEditingItem
		{
			get { return _rows.IsEditingItem; }
		}

		object IEditableCollectionView.CurrentEditItem { get { return _rows.CurrentEditItem; } }

		void IEditableCollectionView.EditItem(object item)
		{
			_rows.EditItem(item);
		}

		void IEditableCollectionView.CommitEdit()
		{
			_rows.CommitEdit();
		}

		void IEditableCollectionView.CancelEdit()
		{
			_rows.CancelEdit();
		}

		bool IEditableCollectionView.CanRemove
		{
			get { return _rows.CanRemove; }
		}

		void IEditableCollectionView.Remove(object item)
		{
			// The direct cast throws InvalidCastException for a non-ViewRow item; null passes
			// through unchanged.
			_rows.Remove((ViewRow)item);
		}

		#endregion

		#region IList-specific members
		/// <summary>
		/// Declared to return int so that IList.Add can return its result; it never returns
		/// normally.
		/// </summary>
		private static int ThrowNotSupportedAdd()
		{
			throw new NotSupportedException();
		}

		private static void ThrowNotSupportedInsert()
		{
			throw new NotSupportedException();
		}

		private static void ThrowNotSupportedSet()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The collection reports itself writable while Add, Insert and the indexer setter throw;
		/// removal and clearing are still routed to _rows.
		/// </summary>
		private static bool IsReadOnlyCollection
		{
			get { return false; }
		}
		#endregion

		#region IList<T>

		void ICollection<ViewRow>.Add(ViewRow item)
		{
			ThrowNotSupportedAdd();
		}

		/// <summary>
		/// Determines whether the LiveView contains the given 
		/// <see cref="ViewRow"/>.
		/// </summary>
		/// <param name="row">The row to look for.</param>
		/// <returns>true if the row is currently represented by this LiveView,
		/// false otherwise.</returns>
		/// <remarks>Uses reference equality to find the row.</remarks>
		public bool Contains(ViewRow row)
		{
			// A null row returns false without maintaining the view.
			if (row == null)
				return false;
			Maintain();
			return _rows.Contains(row);
		}

		void ICollection<ViewRow>.CopyTo(ViewRow[] array, int arrayIndex)
		{
			Maintain();
			_rows.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get
			{
				// Same preamble as GetEnumerator, so Count also triggers loading of the view.
				Impl.CheckAnonymousTypesUsage();
				Impl.OnExpectedToBeLoaded();
				Maintain();
				return _rows.Count;
			}
		}


		bool ICollection<ViewRow>.IsReadOnly
		{
			get { return IsReadOnlyCollection; }
		}

		bool ICollection<ViewRow>.Remove(ViewRow item)
		{
			return Remove(item);
		}

		void ICollection<ViewRow>.Clear()
		{
			Clear();
		}

		#endregion

		#region ICollection
		void ICollection.CopyTo(Array array, int arrayIndex)
		{
			Maintain();
			// The untyped array copy uses CopyToArray on _rows.
			_rows.CopyToArray(array, arrayIndex);
		}

		bool ICollection.IsSynchronized { get { return false; } }

		object syncRoot;
		object ICollection.SyncRoot
		{
			get
			{
				// CompareExchange installs the new object only if the field is still null, so
				// racing threads all end up sharing a single instance.
				if (syncRoot == null)
					Interlocked.CompareExchange(ref syncRoot, new object(), null);
				return syncRoot;
			}
		}
		#endregion

		#region IList<T>

		public int IndexOf(ViewRow row)
		{
			// A null row returns -1 without maintaining the view.
			if (row == null)
				return -1;
			Maintain();
			return _rows.IndexOf(row);
		}

		/// <summary> Search for a row by value in current sort order. -1 is returned if
		/// the row is not present in the LiveView. </summary>
		/// <param name="val">The value to search.</param>
		internal int IndexOfValue(object val)
		{
			if (val == null)
				return -1;
			Maintain();
			// Rows are matched when their ValueInternal equals val under object.Equals, and the
			// position is taken in the current sort order.
			return _rows.IndexOf(r => Equals(r.ValueInternal, val));
		}

		void IList<ViewRow>.Insert(int index, ViewRow item)
		{
			ThrowNotSupportedInsert();
		}

		public ViewRow this[int ordinal]
		{
			get
			{
				// Unlike Count and enumeration, the indexer does not call OnExpectedToBeLoaded.
				Impl.CheckAnonymousTypesUsage();
				Maintain();
				return _rows[ordinal];
			}
		}

		ViewRow IList<ViewRow>.this[int ordinal]
		{
			get { return this[ordinal]; }
			set { ThrowNotSupportedSet(); }
		}

		#endregion

		#region IList
		int IList.Add(object value)
		{
			return ThrowNotSupportedAdd();
		}

		bool IList.Contains(object value)
		{
			// A non-ViewRow value becomes null, so Contains returns false and IndexOf returns -1.
			return Contains((value as ViewRow));
		}

		int IList.IndexOf(object value)
		{
			return IndexOf((value as ViewRow));
		}

		void IList.Insert(int index, object value)
		{
			ThrowNotSupportedInsert();
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		bool IList.IsReadOnly
		{
			get { return IsReadOnlyCollection; }
		}

		object IList.this[int ordinal]
		{
			get { return this[ordinal]; }
			set { ThrowNotSupportedSet(); }
		}

		void IList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		void IList<ViewRow>.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		void IList.Remove(object value)
		{
			// A non-ViewRow value is forwarded to Remove as null.
			Remove(value as ViewRow);
		}

		void IList.Clear()
		{
			Clear();
		}

		#endregion

		#region ITypedList
		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			// An item type named Customer, for example, yields the list name "CustomerView".
			return Impl.ItemType.Name + "View";
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// special-case if listAccessors[0] is an IItemProperties-supporting nested view row collection!
			if (listAccessors == null || listAccessors.Length == 0)
				return Impl.PublicProperties.GetExposedProperties();
			// A single accessor that names a nested collection of the view is resolved through the
			// view's own property metadata.
			if (listAccessors.Length == 1 && listAccessors[0] != null)
			{
				var listProps = Impl.GetPropertiesOfNestedCollections(PropertyPath.FromDescriptor(listAccessors[0]));
				if(listProps != null)
				{
					return new PropertyDescriptorCollection(listProps.ToArray()).GetExposedProperties();
				}
			}

			// special-case: if listAccessors[0] is a "regular" complex type 
			// that implements ITypedList, delegate to it!
			if (Count > 0)
			{
				// This branch needs at least one row. It reads the accessor's value from the first
				// row, or from that row's underlying value when the descriptor's component type is
				// not a ViewRow. If that value is an ITypedList, it is asked for properties with
				// the remaining accessors, or with null when only one accessor was given.
				var pd = listAccessors[0];
				var val = typeof(ViewRow).IsAssignableFrom(pd.ComponentType) ? this[0] : this[0].ValueInternal;
				var listAccessor = pd.GetValue(val) as ITypedList;

				if (listAccessor != null)
				{
					var remaining = listAccessors.Length > 1
						? listAccessors.Skip(1).ToArray()
						: null;
					return listAccessor.GetItemProperties(remaining).GetExposedProperties();
				}
			}

			// The fallback walks the item type by reflection; emptyPropertiesSeen records that
			// nothing was found while the view had no rows.
			var itemType = Impl.ItemType;
			var found = GetNestedProperties(itemType, listAccessors);
			if (found.Count == 0 && this.Count == 0)
				emptyPropertiesSeen = true;
			return found.GetExposedProperties();
		}

		internal bool emptyPropertiesSeen;

		private PropertyDescriptorCollection GetNestedProperties(Type rowType, PropertyDescriptor[] listAccessors)
		{
			// For example, accessors [Orders, Lines] on Customer find Orders, step to its element
			// type Order, then resolve Lines on Order. A missing name, matched case-sensitively,
			// or a property that is not a sequence gives Empty.
			var pdc = TypeDescriptor.GetProperties(rowType);
			if (listAccessors == null || listAccessors.Length == 0)
				return pdc;
			var pd = pdc.Find(listAccessors[0].Name, false);
			if (pd != null)
			{
				var elementType = ReflectionExtensions.GetSequenceElementType(pd.PropertyType);
				if (elementType != null)
					return GetNestedProperties(elementType, listAccessors.Skip(1).ToArray());
			}
			return PropertyDescriptorCollection.Empty;
		}
		#endregion

		#region IItemProperties
		ReadOnlyCollection<ItemPropertyInfo> IItemProperties.ItemProperties
		{
			get
			{
				// Computed once from GetItemProperties(null) and reused for every later call.
				if (itemPropertyInfos == null)
					itemPropertyInfos = GetItemProperties(null).ToItemPropertyInfos();
				return itemPropertyInfos;
			}
		}

		private ReadOnlyCollection<ItemPropertyInfo> itemPropertyInfos;
		#endregion

		#endregion

		#region INotify-PropertyChanged/CollectionChanged

		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// The handler is attached to _rows and counted on Impl as a listener.
				_rows.PropertyChanged += value;
				RegisterListener(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_rows.PropertyChanged -= value;
				UnregisterListener(value);
			}
		}

		event NotifyCollectionChangedEventHandler INotifyCollectionChanged.CollectionChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_rows.CollectionChanged += value;
				// Subscribing goes through TrackCollectionChanged, which also turns on row
				// ordinals; unsubscribing only unregisters the listener.
				TrackCollectionChanged(value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_rows.CollectionChanged -= value;
				UnregisterListener(value);
			}
		}

		#endregion //NCCE

		#region IBindingList

		/// <summary>
		/// Gets a value indicating whether rows can be created in this
		/// view.
		/// </summary>
		public bool AllowNew { get { return Impl.CanAddNew; } }

		/// <summary> Adds a new row. Call Save to persist the row in the database. Throws
		/// NotSupportedException if the view does not allow adding new rows (AllowNew is false).</summary>
		public ViewRow CreateRow()
		{
			// Impl.AddNew creates the row, and ViewRowAdding is raised with it before it is
			// returned.
			if (!AllowNew)
				throw new NotSupportedException();
			var newRow = Impl.AddNew();
			RaiseViewRowAdding(newRow);
			return newRow;
		}

		///<summary> true if an edit event should update the underlying rows </summary>
		public bool AllowEdit { get { return Impl.CanEdit; } }

		/// <summary> Gets a value indicating whether rows can be deleted.</summary>
		public bool AllowRemove
		{
			get { return Impl.CanDelete; }
		}

		/// <summary>
		/// Removes the given row from the specified LiveView.
		/// </summary>
		/// <param name="row">The row to remove.</param>
		public bool Remove(ViewRow row)
		{
			// Remove and RemoveAt are forwarded to _rows without maintaining the view first.
			return _rows.Remove(row);
		}

		public void RemoveAt(int ordinal)
		{
			_rows.RemoveAt(ordinal);
		}

		#endregion

		#region IBindingListView

		/// <summary>
		/// Gets a value indicating whether rows can be deleted.
		/// </summary>
		public bool AllowClear { get { return Impl.CanClear; } }

		/// <summary>
		/// Clears the view, deleting all rows underlying rows as well.
		/// Call Save to persist the changes in the database.
		/// </summary>
		public void Clear()
		{
			// Clearing is likewise forwarded straight to _rows.
			_rows.Clear();
		}
		#endregion
	}
}
