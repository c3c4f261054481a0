/*
 * Adapts a DataView over a DataTable into a list that LiveLinq can index and observe, and that
 * data binding can use as an IBindingList. ListChanged events from the view, delete and rollback
 * events from the table, and per-row property notifications from a keeper collection are all
 * turned into SourceChangeEventArgs. These pass through a ChangeDispatcher, which queues them
 * while a batch update is open and otherwise raises them to the PropertyChanged, Changed and
 * ListChanged subscribers. Tracking runs only while a Changed or ListChanged subscriber exists,
 * and the first such subscriber rebuilds it. Collection edits go to the table's Rows or to the
 * view, and binding calls are forwarded to the view, with property descriptors translated by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Listeners.Weak;
using C1.LiveLinq.Metadata;

using PropertyDescriptorList = System.Collections.Generic.List<System.ComponentModel.PropertyDescriptor>;

namespace C1.LiveLinq.AdoNet
{
	/// <summary>
	/// Wraps an ADO.NET <see cref="DataView"/> (and be extension, <see cref="DataTable"/>).
	/// </summary>
	[DebuggerDisplay(@"\{Count = {Count} \}")]
	public class IndexedDataTable<TRow> : IObservableSource<TRow>, IIndexedSource<TRow>, IList<TRow>, IList, IUpdateBatch, ITypedList, INotifyPropertyChanged, IBindingList, ICancelAddNew where TRow : DataRow
	{
		/// <summary>
		/// Every count, ordinal and enumeration is read from this view, so its sort and filter
		/// decide which rows are visible and at which positions.
		/// </summary>
		private DataView View { get; set; }
		public DataTable Table { get { return View.Table; } }

		public IndexCollection<TRow> Indexes { get; private set; }
		ScannerCollection<TRow> IIndexedSource<TRow>.Indexes { get { return Indexes; } }
		bool IObservableSource<TRow>.IsDeletedStateAvailable { get { return false; } }

		/// <summary>
		/// NewRow builds a row from the table's schema without adding it to the table, so an Add is
		/// still needed before the row is counted.
		/// </summary>
		Func<TRow> IObservableSource<TRow>.CreateNew { get { return () => (TRow)Table.NewRow(); } }

		private readonly EventWeakListenerManager _eventWeakListenerManager = new EventWeakListenerManager();
		/// <summary>
		/// The factories are static and are prepared once for each closed TRow type from the event
		/// name, so every instance shares them.
		/// </summary>
		private static readonly EventWeakListener.Factory<DataTable, DataRowChangeEventArgs> s_rowDeletingListener = Prepare<DataRowChangeEventArgs>("RowDeleting");
		private static readonly EventWeakListener.Factory<DataTable, DataRowChangeEventArgs> s_rowChangingListener = Prepare<DataRowChangeEventArgs>("RowChanging");
		/// <summary>
		/// Holds listeners for the rows currently in the view; its PropertyChanged is raised as a
		/// Modify change, so its contents must follow the view's rows.
		/// </summary>
		private readonly DataRowColumnListener<TRow> _keeperCollection = new DataRowColumnListener<TRow>();
		/// <summary>
		/// The order of these steps matters. Indexes and _batchAction must exist before any
		/// subscription, because OnChangedCore reads _batchAction. Both RowDeleting and RowChanging
		/// are routed to OnRowDeleting, which filters them by action. ResetRowTracking runs while
		/// there are no subscribers, so it fills the keeper collection from the view.
		/// </summary>
		internal IndexedDataTable(DataView table)
		{
			Argument.NotNull(table, "table");

			View = table;
			Indexes = new IndexCollection<TRow>(this);
			_batchAction = new ChangeDispatcher<TRow>(OnChangedCore);
			_eventWeakListenerManager.StartListening(table, EventWeakListener.BindingListChanged, OnListChanged);
			_eventWeakListenerManager.StartListening(Table, s_rowDeletingListener, OnRowDeleting);
			_eventWeakListenerManager.StartListening(Table, s_rowChangingListener, OnRowDeleting);
			ResetRowTracking();
			_keeperCollection.PropertyChanged += OnKeeperCollectionPropertyChanged;
		}

		/// <summary>
		/// Holds the last known ordinal. OnChangedCore updates it from every raised change whose
		/// ordinal is not -1, and EfficientIndexOfRow updates it after a scan.
		/// </summary>
		private int _ordinalCache;
		public IEnumerator<TRow> GetEnumerator()
		{
			foreach (DataRowView row in View)
			{
				yield return (TRow)row.Row;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Performs a linear scan that compares rows by reference, so it costs O(n) and returns -1
		/// for a row that is absent or null.
		/// </summary>
		private int IndexOfRow(TRow row)
		{
			for (int i = 0; i < View.Count; i++)
			{
				if (View[i].Row == row) return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the cached ordinal without scanning when it is in range and the table row at
		/// that position is the given row; otherwise it scans and caches the result. For example,
		/// with a cache of 3, a Count of 5 and Table.Rows[3] == row, it returns 3 directly.
		/// </summary>
		private int EfficientIndexOfRow(TRow row)
		{
			return _ordinalCache >= 0 && _ordinalCache < Count && row == Table.Rows[_ordinalCache]
						? _ordinalCache
						: _ordinalCache = IndexOfRow(row);
		}

		private static EventWeakListener.Factory<DataTable, TEventArgs> Prepare<TEventArgs>(string eventName) where TEventArgs : EventArgs
		{
			return EventWeakListener.Prepare<DataTable, TEventArgs>(eventName);
		}

		/// <summary>
		/// Clears the listeners and then attaches one to each row the view currently shows.
		/// </summary>
		private void SynchronizeKeeperCollection()
		{
			_keeperCollection.Clear();
			foreach (DataRowView t in View)
			{
				_keeperCollection.StartListening((TRow)t.Row);
			}
		}

		/// <summary>
		/// Nothing needs to be enabled here, because ordinals are always positions in the view.
		/// </summary>
		void IObservableSource<TRow>.EnableItemOrdinals() { }
		bool IObservableSource<TRow>.SupportsItemOrdinals { get { return true; } }

		private event EventHandler<SourceChangeEventArgs<TRow>> _changed;
		/// <summary>
		/// Adding a handler calls ResetRowTracking first, which returns at once if any handler
		/// already exists, so only the first Changed or ListChanged subscriber triggers a rebuild.
		/// </summary>
		event EventHandler<SourceChangeEventArgs<TRow>> IObservableSource<TRow>.Changed { add { ResetRowTracking(); _changed += value; } remove { _changed -= value; } }

		private bool IsChangedListenerExisting { get { return _changed != null || _listChanged != null; } }

		/// <summary>
		/// Rebuilds the row listeners and the pending-row fields from the view, at construction and
		/// for the first subscriber, since rows added or deleted while nobody listened were not tracked.
		/// </summary>
		private void ResetRowTracking()
		{
			if (IsChangedListenerExisting) return;
			_rowBeingAdded = null;
			SynchronizeKeeperCollection();
			// A Detached row in the last view position is a pending new row. It is remembered so
			// that its later removal can still be reported with the row, and so that a repeated
			// ItemAdded for it is not reported twice.
			_rowRemovedBeforeSet = View.Count > 0 && View[View.Count - 1].Row.RowState == DataRowState.Detached ? (TRow)View[View.Count - 1].Row : null;
		}

		private void OnChanged(TRow row, SourceChangeType changeType, int ordinal)
		{
			OnChangedCore(new SourceChangeEventArgs<TRow>(row, changeType, ordinal));
		}

		/// <summary>
		/// While a batch is open, args are only queued in the dispatcher. Otherwise the handlers
		/// are raised in the order PropertyChanged, Changed, ListChanged. The Changed handler is
		/// first copied to a local variable so that it is not read again between the null check and
		/// the call.
		/// </summary>
		private void OnChangedCore(SourceChangeEventArgs<TRow> args)
		{
			if (_batchAction.IsBatching)
			{
				_batchAction.Enqueue(args);
				return;
			}
			BindingHelper.RaiseNotifyPropertyChanged(_propertyChanged, this, args);
			if (args.Ordinal != -1)
			{
				_ordinalCache = args.Ordinal;
			}
			var changed = _changed;
			if (changed != null) changed(this, args);
			if (_listChanged != null)
			{
				_listChanged(this, ChangeEventArgsExtensions.ToListChangedArgs(args));
			}
		}

		/// <summary>
		/// Holds a row that is being deleted, or an added row being rolled back. OnRowDeleting sets
		/// it and the next ItemDeleted consumes it.
		/// </summary>
		private TRow _rowBeingAdded;
		/// <summary>
		/// The view no longer holds the row by the time ItemDeleted arrives, so the row is captured
		/// here. Other RowChanging actions are ignored.
		/// </summary>
		private void OnRowDeleting(object sender, DataRowChangeEventArgs e)
		{
			// https://msdn.microsoft.com/en-us/library/wt3hbdwa(v=vs.110).aspx
			// if an item that is in the view is deleted, then the deleting event occurs. A rejected
			// added row leaves the view with no deleting event, only a Rollback change.
			if (e.Action == DataRowAction.Delete || e.Action == DataRowAction.Rollback && e.Row.RowState == DataRowState.Added)
				_rowBeingAdded = (TRow)e.Row;
		}

		private TRow _rowRemovedBeforeSet;
		private void OnListChanged(object sender, ListChangedEventArgs e)
		{
			// Without subscribers, nothing is tracked, including the pending-row fields, until the
			// first subscriber rebuilds the row listeners. A listener attached later will see only
			// later changes.
			if (!IsChangedListenerExisting) return;
			// The row stays null for Reset, so a Reset change carries no row.
			TRow row = null;
			SourceChangeType changeType;
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
					if (e.ListChangedType == ListChangedType.ItemAdded)
					{
						changeType = SourceChangeType.Add;
						var addedRow = (TRow)View[e.NewIndex].Row;
						// This detached row was already reported when it first appeared, so its
						// repeated ItemAdded is dropped, and the field is cleared.
						if (addedRow == _rowRemovedBeforeSet)
						{
							_rowRemovedBeforeSet = null;
							return;
						}
						row = addedRow;
						_keeperCollection.StartListening(row);
						if (row.RowState == DataRowState.Detached)
						{
							_rowRemovedBeforeSet = row;
						}
					}
					else
					{
						changeType = SourceChangeType.Remove;
						// The deleted row is no longer in the view, so it is taken from
						// _rowBeingAdded or, when NewIndex is at or past Count, from the pending
						// detached row. For example, when Count drops to 4 and NewIndex is 4, the
						// pending row is used. If neither applies, a Remove change is raised with
						// a null row.
						if (_rowBeingAdded != null)
						{
							row = _rowBeingAdded;
							_rowBeingAdded = null;
						}
						else if (e.NewIndex >= Count)
						{
							row = _rowRemovedBeforeSet;
							_rowRemovedBeforeSet = null;
						}

						if (row != null)
						{
							_keeperCollection.StopListening(row);
						}
					}
					break;
				case ListChangedType.Reset:
					changeType = SourceChangeType.Reset;
					// After a Reset any row may have come or gone, so all row listeners are
					// rebuilt.
					SynchronizeKeeperCollection();
					break;
				// An ended edit or a rollback changes the row's values; a rollback raises no ColumnChanged.
				case ListChangedType.ItemChanged:
					changeType = SourceChangeType.Modify;
					row = (TRow)View[e.NewIndex].Row;
					break;
				// Moves and schema changes are ignored.
				default:
					return;
			}

			// The view's NewIndex becomes the change ordinal for every case that reaches this
			// line.
			OnChanged(row, changeType, e.NewIndex);
		}

		void ICollection<TRow>.Add(TRow item)
		{
			// The row is added to the table, and the view reports it through ListChanged if it
			// shows the row.
			Table.Rows.Add(item);
		}

		void ICollection<TRow>.Clear()
		{
			Table.Rows.Clear();
		}

		bool ICollection<TRow>.Contains(TRow item)
		{
			return IndexOfRow(item) >= 0;
		}

		void ICollection<TRow>.CopyTo(TRow[] array, int arrayIndex)
		{
			CollectionExtensions.CopyToArray(this, array, arrayIndex);
		}

		/// <summary>
		/// Returns false without any change when the row is not in the view; otherwise the row is
		/// deleted through its view position.
		/// </summary>
		bool ICollection<TRow>.Remove(TRow item)
		{
			var ordinal = IndexOfRow(item);
			if (ordinal < 0)
			{
				return false;
			}
			View.Delete(ordinal);
			return true;
		}

		public int Count { get { return View.Count; } }

		bool ICollection<TRow>.IsReadOnly { get { return false; } }

		int IList<TRow>.IndexOf(TRow item)
		{
			return IndexOfRow(item);
		}

		void IList<TRow>.Insert(int index, TRow item)
		{
			// The index is a position in the table's Rows, which can differ from the view position
			// when the view is sorted or filtered.
			Table.Rows.InsertAt(item, index);
		}

		void IList<TRow>.RemoveAt(int index)
		{
			View.Delete(index);
		}

		public TRow this[int ordinal] { get { return (TRow)(View[ordinal].Row); } }

		TRow IList<TRow>.this[int ordinal]
		{
			get { return (TRow)(View[ordinal].Row); }
			set { throw new NotSupportedException(); } // the indexer is not publicly mutable, because such modification can be invalid if the row is removed from the table.
		}

		void ICollection.CopyTo(Array array, int index)
		{
			CollectionExtensions.CopyToArray(this, array, index);
		}

		object ICollection.SyncRoot { get { return ((ICollection)View).SyncRoot; } }

		bool ICollection.IsSynchronized { get { return false; } }

		int IList.Add(object value)
		{
			((ICollection<TRow>)this).Add((TRow)value);
			// Returns the last view position as the index of the added row.
			return Count - 1;
		}

		bool IList.Contains(object value)
		{
			return value is TRow && ((ICollection<TRow>)this).Contains((TRow)value);
		}

		void IList.Clear()
		{
			((ICollection<TRow>)this).Clear();
		}

		int IList.IndexOf(object value)
		{
			return value is TRow ? IndexOfRow((TRow)value) : -1;
		}

		void IList.Insert(int index, object value)
		{
			((IList<TRow>)this).Insert(index, (TRow)value);
		}

		void IList.Remove(object value)
		{
			((ICollection<TRow>)this).Remove((TRow)value);
		}

		void IList.RemoveAt(int index)
		{
			((IList<TRow>)this).RemoveAt(index);
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			// This setter routes to the IList<TRow> setter, which throws NotSupportedException, so
			// this indexer is read-only as well.
			set { ((IList<TRow>)this)[index] = (TRow)value; }
		}

		bool IList.IsReadOnly { get { return false; } }

		bool IList.IsFixedSize { get { return false; } }

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			return ((ITypedList)View).GetListName(listAccessors);
		}

		private PropertyDescriptorCollection View_ItemProperties
		{
			// The view's own descriptors are created once and are used only to translate
			// descriptors by name.
			get { return _itemPropertiesView ?? (_itemPropertiesView = ((ITypedList)View).GetItemProperties(null)); }
		}

		/// <summary>
		/// Built once and cached. It contains the table's columns first, then the public properties
		/// and fields of TRow and each base type down to DataRow, skipping any name already taken.
		/// For example, a typed row with a column "Name" and a property Name keeps only the column
		/// descriptor.
		/// </summary>
		private PropertyDescriptorCollection IndexedDataTable_ItemProperties
		{
			get
			{
				if (_itemProperties == null)
				{
					var properties = new PropertyDescriptorList(Table.Columns.Count);
					var set = new HashSet<string>();
					foreach (DataColumn column in Table.Columns)
					{
						properties.Add(new ColumnPropertyDescriptor(column));
						set.Add(column.ColumnName);
					}
					for (var rowType = typeof(TRow); rowType != typeof(DataRow); rowType = rowType.BaseType)
					{
						foreach (PropertyDescriptorBase pd in rowType.GetClrPropertiesAndFields(true))
						{
							if (set.Add(pd.Name))
							{
								properties.Add(pd);
							}
						}
					}
					_itemProperties = new PropertyDescriptorCollection(properties.ToArray());
				}
				return _itemProperties;
			}
		}

		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// The item properties form a flat list, so nested accessors get an empty collection.
			if (listAccessors != null && listAccessors.Length != 0)
			{
				Debug.Fail("IndexedDataTable's item properties is flat, this should not happen.");
				return PropertyDescriptorCollection.Empty;
			}
			return IndexedDataTable_ItemProperties;
		}

		private PropertyDescriptorCollection _itemProperties;
		private PropertyDescriptorCollection _itemPropertiesView;

		private PropertyChangedEventHandler _propertyChanged;
		event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		object IBindingList.AddNew()
		{
			// Returns the DataRow itself, not the DataRowView the view creates.
			return View.AddNew().Row;
		}

		/// <summary>
		/// Binding code holds descriptors from this list, but the view expects its own, so they are
		/// matched by name; null passes through unchanged.
		/// </summary>
		private PropertyDescriptor ConvertPropertyDescriptor(PropertyDescriptor propertyDescriptor)
		{
			return propertyDescriptor == null ? null : View_ItemProperties[propertyDescriptor.Name];
		}

		void IBindingList.AddIndex(PropertyDescriptor property)
		{
			((IBindingList)View).AddIndex(ConvertPropertyDescriptor(property));
		}

		void IBindingList.ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			((IBindingList)View).ApplySort(ConvertPropertyDescriptor(property), direction);
		}

		int IBindingList.Find(PropertyDescriptor property, object key)
		{
			return ((IBindingList)View).Find(ConvertPropertyDescriptor(property), key);
		}

		void IBindingList.RemoveIndex(PropertyDescriptor property)
		{
			((IBindingList)View).RemoveIndex(ConvertPropertyDescriptor(property));
		}

		void IBindingList.RemoveSort()
		{
			((IBindingList)View).RemoveSort();
		}

		bool IBindingList.AllowNew { get { return View.AllowNew; } }

		bool IBindingList.AllowEdit { get { return View.AllowEdit; } }

		bool IBindingList.AllowRemove { get { return View.AllowDelete; } }

		bool IBindingList.SupportsChangeNotification { get { return true; } }

		bool IBindingList.SupportsSearching { get { return true; } }

		bool IBindingList.SupportsSorting { get { return true; } }

		bool IBindingList.IsSorted { get { return ((IBindingList)View).IsSorted; } }

		PropertyDescriptor IBindingList.SortProperty
		{
			get
			{
				var descriptor = ((IBindingList)View).SortProperty;
				// Maps the view's sort descriptor back to the descriptor with the same name in
				// this list.
				return descriptor == null ? null : IndexedDataTable_ItemProperties[descriptor.Name];
			}
		}

		ListSortDirection IBindingList.SortDirection
		{
			get { return ((IBindingList)View).SortDirection; }
		}

		private ListChangedEventHandler _listChanged;
		event ListChangedEventHandler IBindingList.ListChanged
		{
			add { ResetRowTracking(); _listChanged += value; }
			remove { _listChanged -= value; }
		}

		void ICancelAddNew.CancelNew(int itemIndex)
		{
			// The item index is a position in the view.
			View[itemIndex].CancelEdit();
		}

		void ICancelAddNew.EndNew(int itemIndex)
		{
			View[itemIndex].EndEdit();
		}

		private void OnKeeperCollectionPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			var row = (TRow)sender;
			// A value proposed inside an edit is not the row's yet: ItemChanged brings it when the
			// edit ends, and CancelEdit drops it.
			if (row.HasVersion(DataRowVersion.Proposed)) return;
			// The ordinal is found by a linear scan over the view.
			OnChanged(row, SourceChangeType.Modify, IndexOfRow(row));
		}

		private ChangeDispatcher<TRow> _batchAction;

		/// <summary>
		/// Uses the dispatcher's ++ and -- operators, so nested calls must balance. The
		/// DataSet-level BeginUpdate and EndUpdate in AdoNetExtensions reach these methods through
		/// IUpdateBatch.
		/// </summary>
		public void BeginUpdate() { ++_batchAction; }

		public void EndUpdate() { --_batchAction; }
	}
}
