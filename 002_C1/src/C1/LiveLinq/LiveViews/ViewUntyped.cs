using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// The untyped part of a live view: the front of a view operator (RootOp) that data binding
	/// sees. The items are those of the operator's rows; currency, sorting and grouping go to a
	/// collection view made over this view on first use.
	/// </summary>
	public abstract class View : IList, ICollectionView, INotifyCollectionChanged, INotifyPropertyChanged, ITypedList, IListSource, IListenerLifecycle
	{
		private readonly ViewImpl _rootOp;
		private ViewRowCollection _rows;
		private ICollectionView _collectionView;
		internal NotifyCollectionChangedEventHandler _collectionChanged;
		internal PropertyChangedEventHandler _propertyChanged = delegate { };

		internal View(ViewImpl root)
		{
			_rootOp = root;
			root._wrapper = this;
			MoveToFirstOnReset = true;
		}

		internal ViewImpl RootOp
		{
			get { return _rootOp; }
		}

		/// <summary>
		/// True when the view writes through to its items' sources (see AsUpdatable).
		/// </summary>
		internal bool IsUpdateTarget
		{
			get { return _rootOp.IsUpdateTarget; }
		}

		internal bool _areKeysUpdatable
		{
			get { return IsUpdateTarget; }
		}

		/// <summary>
		/// How deep this view is nested in the rows of another view (0 for a top view).
		/// </summary>
		internal int Nesting { get; set; }

		/// <summary>
		/// Guards against endless recursion while rows format themselves.
		/// </summary>
		internal int FormattingDepth { get; set; }

		/// <summary>
		/// Whether the current position goes back to the first item when the view is reset.
		/// </summary>
		public bool MoveToFirstOnReset { get; set; }

		#region Maintenance
		/// <summary>
		/// Whether the view applies source changes as they come (Immediate) or when it is read or
		/// maintained (Deferred).
		/// </summary>
		public virtual ViewMaintenanceMode MaintenanceMode
		{
			get { return RootOp.MaintenanceMode; }
			set { RootOp.MaintenanceMode = value; }
		}

		public virtual bool DeferredMaintenance
		{
			get { return RootOp.DeferredMaintenance; }
		}

		/// <summary>
		/// Brings the view up to date with the changes of its sources.
		/// </summary>
		public virtual void Maintain()
		{
			RootOp.Maintain(true);
		}

		/// <summary>
		/// Computes the view again from its sources.
		/// </summary>
		public virtual void Rebuild()
		{
			RootOp.Rebuild();
		}

		public virtual void PurgeEmptyGroups()
		{
			RootOp.PurgeEmptyGroups();
		}
		#endregion

		#region Rows
		public ViewRowCollection Rows
		{
			get
			{
				if (_rows == null)
					_rows = GetRowCollection();
				return _rows;
			}
		}

		internal abstract ViewRowCollection GetRowCollection();

		internal abstract void EnsureRowSubscriptions(bool enumerateExisting);

		/// <summary>
		/// Builds the view so that its rows exist.
		/// </summary>
		internal void EnumerateExisting()
		{
			RootOp.EnsureInitialized(true);
		}

		public Type ItemType
		{
			get { return RootOp.ItemType; }
		}

		public int Count
		{
			get { return Rows.Count; }
		}
		#endregion

		#region Listeners
		internal abstract IDisposable Bind(Action<SourceChangeEventArgs<object>> action);

		internal abstract void AddListener(Delegate listener);

		internal abstract void RemoveListener(Delegate listener);

		/// <summary>
		/// Counts a subscriber of the view as one of its listeners, or stops counting it.
		/// </summary>
		internal void CheckSetOriginalMemberInfo(Delegate handler, bool adding)
		{
			if (handler == null || _listenerCountingSuspended > 0)
				return;
			if (adding)
				AddListener(handler);
			else
				RemoveListener(handler);
		}

		/// <summary>
		/// Between Start and Stop, adding or removing handlers does not change the view's
		/// listener count. Start and Stop must stay balanced.
		/// </summary>
		private int _listenerCountingSuspended;

		void IListenerLifecycle.Start()
		{
			++_listenerCountingSuspended;
		}

		void IListenerLifecycle.Stop()
		{
			--_listenerCountingSuspended;
		}

		internal abstract void EnableItemOrdinals();

		internal virtual void RefreshWhenRowsInitialized()
		{
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			add
			{
				EnsureRowSubscriptions(false);
				CheckSetOriginalMemberInfo(value, true);
				_collectionChanged += value;
			}
			remove
			{
				_collectionChanged -= value;
				CheckSetOriginalMemberInfo(value, false);
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				EnsureRowSubscriptions(false);
				_propertyChanged += value;
			}
			remove { _propertyChanged -= value; }
		}
		#endregion

		#region Conversions
		internal abstract View<object> ToObjectView();

		internal abstract IList GetList();

		/// <summary>
		/// The kind of data binding the view serves as a list source: WPF binding gets a
		/// collection view, any other the row collection.
		/// </summary>
		public DataBindingMode DataBindingMode { get; set; }

		internal DataBindingMode GetDataBindingMode()
		{
			return DataBindingMode;
		}

		internal static Exception NewLiveViewsAreReadOnlyException()
		{
			return new NotSupportedException(EMLiveViews.ViewIsReadOnly);
		}

		bool IListSource.ContainsListCollection
		{
			get { return false; }
		}

		IList IListSource.GetList()
		{
			return GetList();
		}
		#endregion

		#region IList
		object IList.this[int index]
		{
			get { return Rows[index].ValueInternal; }
			set { throw NewLiveViewsAreReadOnlyException(); }
		}

		int IList.Add(object value)
		{
			throw NewLiveViewsAreReadOnlyException();
		}

		bool IList.Contains(object value)
		{
			return ((IList)this).IndexOf(value) >= 0;
		}

		int IList.IndexOf(object value)
		{
			for (int i = 0; i < Rows.Count; i++)
			{
				if (Equals(Rows[i].ValueInternal, value))
					return i;
			}
			return -1;
		}

		void IList.Insert(int index, object value)
		{
			throw NewLiveViewsAreReadOnlyException();
		}

		void IList.Remove(object value)
		{
			var index = ((IList)this).IndexOf(value);
			if (index >= 0)
				Rows.RemoveAt(index);
		}

		void IList.RemoveAt(int index)
		{
			Rows.RemoveAt(index);
		}

		void IList.Clear()
		{
			Rows.Clear();
		}

		public bool IsReadOnly
		{
			get { return !RootOp.CanDelete; }
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			foreach (var row in Rows)
				array.SetValue(row.ValueInternal, index++);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			foreach (var row in Rows)
				yield return row.ValueInternal;
		}
		#endregion

		#region ITypedList
		PropertyDescriptorCollection ITypedList.GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			return Rows.GetItemProperties(listAccessors);
		}

		string ITypedList.GetListName(PropertyDescriptor[] listAccessors)
		{
			return RootOp.ItemType.Name + "View";
		}
		#endregion

		#region ICollectionView
		internal abstract ICollectionView CreateCollectionView();

		internal abstract ReadOnlyObservableCollection<object> GetGroups();

		private ICollectionView CollectionView
		{
			get
			{
				if (_collectionView == null)
					_collectionView = CreateCollectionView();
				return _collectionView;
			}
		}

		public bool MoveCurrentToFirst()
		{
			return CollectionView.MoveCurrentToFirst();
		}

		CultureInfo ICollectionView.Culture
		{
			get { return CollectionView.Culture; }
			set { CollectionView.Culture = value; }
		}

		bool ICollectionView.Contains(object item)
		{
			return ((IList)this).Contains(item);
		}

		Predicate<object> ICollectionView.Filter
		{
			get { return CollectionView.Filter; }
			set { CollectionView.Filter = value; }
		}

		bool ICollectionView.CanFilter
		{
			get { return CollectionView.CanFilter; }
		}

		SortDescriptionCollection ICollectionView.SortDescriptions
		{
			get { return CollectionView.SortDescriptions; }
		}

		bool ICollectionView.CanSort
		{
			get { return CollectionView.CanSort; }
		}

		bool ICollectionView.CanGroup
		{
			get { return CollectionView.CanGroup; }
		}

		ObservableCollection<GroupDescription> ICollectionView.GroupDescriptions
		{
			get { return CollectionView.GroupDescriptions; }
		}

		ReadOnlyObservableCollection<object> ICollectionView.Groups
		{
			get { return GetGroups(); }
		}

		IEnumerable ICollectionView.SourceCollection
		{
			get { return this; }
		}

		bool ICollectionView.IsEmpty
		{
			get { return Count == 0; }
		}

		void ICollectionView.Refresh()
		{
			CollectionView.Refresh();
		}

		IDisposable ICollectionView.DeferRefresh()
		{
			return CollectionView.DeferRefresh();
		}

		object ICollectionView.CurrentItem
		{
			get { return CollectionView.CurrentItem; }
		}

		int ICollectionView.CurrentPosition
		{
			get { return CollectionView.CurrentPosition; }
		}

		bool ICollectionView.IsCurrentAfterLast
		{
			get { return CollectionView.IsCurrentAfterLast; }
		}

		bool ICollectionView.IsCurrentBeforeFirst
		{
			get { return CollectionView.IsCurrentBeforeFirst; }
		}

		bool ICollectionView.MoveCurrentToLast()
		{
			return CollectionView.MoveCurrentToLast();
		}

		bool ICollectionView.MoveCurrentToNext()
		{
			return CollectionView.MoveCurrentToNext();
		}

		bool ICollectionView.MoveCurrentToPrevious()
		{
			return CollectionView.MoveCurrentToPrevious();
		}

		bool ICollectionView.MoveCurrentTo(object item)
		{
			return CollectionView.MoveCurrentTo(item);
		}

		bool ICollectionView.MoveCurrentToPosition(int position)
		{
			return CollectionView.MoveCurrentToPosition(position);
		}

		event CurrentChangingEventHandler ICollectionView.CurrentChanging
		{
			add { CollectionView.CurrentChanging += value; }
			remove { CollectionView.CurrentChanging -= value; }
		}

		event EventHandler ICollectionView.CurrentChanged
		{
			add { CollectionView.CurrentChanged += value; }
			remove { CollectionView.CurrentChanged -= value; }
		}
		#endregion
	}
}
