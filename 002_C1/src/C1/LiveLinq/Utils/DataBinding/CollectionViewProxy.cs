/*
 * Presents one View to WPF as an IList, ICollectionView, INotifyPropertyChanged and ITypedList by
 * forwarding every member to it. The proxy keeps no state besides the view, so item access,
 * sorting, filtering, grouping, current position and events all live on the view. Handlers added
 * here are attached to the view directly. The two private properties give the same object typed as
 * IList and as ICollectionView, so members whose names overlap between those interfaces reach the
 * matching implementation.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// The list that WPF binding gets for a view: the view seen as a list and a collection view,
	/// every call going to the view.
	/// </summary>
	internal sealed class CollectionViewProxy : IList, ICollectionView, INotifyPropertyChanged, ITypedList
	{
		private readonly View _view;

		public CollectionViewProxy(View view)
		{
			_view = view;
		}

		/// <summary>
		/// This is an implicit conversion, so View must implement IList at compile time.
		/// </summary>
		private IList List
		{
			get { return _view; }
		}

		/// <summary>
		/// Likewise, View must implement ICollectionView at compile time for this conversion.
		/// </summary>
		private ICollectionView CollectionView
		{
			get { return _view; }
		}

		#region IList
		public object this[int index]
		{
			get { return List[index]; }
			set { List[index] = value; }
		}

		public bool IsReadOnly
		{
			get { return List.IsReadOnly; }
		}

		public bool IsFixedSize
		{
			get { return List.IsFixedSize; }
		}

		public int Count
		{
			get { return List.Count; }
		}

		public object SyncRoot
		{
			get { return List.SyncRoot; }
		}

		public bool IsSynchronized
		{
			get { return List.IsSynchronized; }
		}

		public int Add(object value)
		{
			return List.Add(value);
		}

		public void Clear()
		{
			List.Clear();
		}

		public bool Contains(object value)
		{
			return List.Contains(value);
		}

		public int IndexOf(object value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, object value)
		{
			List.Insert(index, value);
		}

		public void Remove(object value)
		{
			List.Remove(value);
		}

		public void RemoveAt(int index)
		{
			List.RemoveAt(index);
		}

		public void CopyTo(Array array, int index)
		{
			List.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return List.GetEnumerator();
		}
		#endregion

		#region ICollectionView
		public CultureInfo Culture
		{
			get { return CollectionView.Culture; }
			set { CollectionView.Culture = value; }
		}

		public IEnumerable SourceCollection
		{
			get { return CollectionView.SourceCollection; }
		}

		public Predicate<object> Filter
		{
			get { return CollectionView.Filter; }
			set { CollectionView.Filter = value; }
		}

		public bool CanFilter
		{
			get { return CollectionView.CanFilter; }
		}

		public SortDescriptionCollection SortDescriptions
		{
			get { return CollectionView.SortDescriptions; }
		}

		public bool CanSort
		{
			get { return CollectionView.CanSort; }
		}

		public bool CanGroup
		{
			get { return CollectionView.CanGroup; }
		}

		public ObservableCollection<GroupDescription> GroupDescriptions
		{
			get { return CollectionView.GroupDescriptions; }
		}

		public ReadOnlyObservableCollection<object> Groups
		{
			get { return CollectionView.Groups; }
		}

		public bool IsEmpty
		{
			get { return CollectionView.IsEmpty; }
		}

		public object CurrentItem
		{
			get { return CollectionView.CurrentItem; }
		}

		public int CurrentPosition
		{
			get { return CollectionView.CurrentPosition; }
		}

		public bool IsCurrentAfterLast
		{
			get { return CollectionView.IsCurrentAfterLast; }
		}

		public bool IsCurrentBeforeFirst
		{
			get { return CollectionView.IsCurrentBeforeFirst; }
		}

		/// <summary>
		/// This is implemented explicitly because IList.Contains has the same signature. A caller
		/// through ICollectionView reaches the view's ICollectionView.Contains, and every other
		/// caller reaches its IList.Contains.
		/// </summary>
		bool ICollectionView.Contains(object item)
		{
			return CollectionView.Contains(item);
		}

		public void Refresh()
		{
			CollectionView.Refresh();
		}

		/// <summary>
		/// The returned IDisposable is the view's own, and disposing it ends the deferral on the
		/// view.
		/// </summary>
		public IDisposable DeferRefresh()
		{
			return CollectionView.DeferRefresh();
		}

		public bool MoveCurrentToFirst()
		{
			return CollectionView.MoveCurrentToFirst();
		}

		public bool MoveCurrentToLast()
		{
			return CollectionView.MoveCurrentToLast();
		}

		public bool MoveCurrentToNext()
		{
			return CollectionView.MoveCurrentToNext();
		}

		public bool MoveCurrentToPrevious()
		{
			return CollectionView.MoveCurrentToPrevious();
		}

		public bool MoveCurrentTo(object item)
		{
			return CollectionView.MoveCurrentTo(item);
		}

		public bool MoveCurrentToPosition(int position)
		{
			return CollectionView.MoveCurrentToPosition(position);
		}

		public event CurrentChangingEventHandler CurrentChanging
		{
			// The handler is added to the view's own event, so it fires on the view's current
			// changes and stays until it is removed with the same delegate.
			add { CollectionView.CurrentChanging += value; }
			remove { CollectionView.CurrentChanging -= value; }
		}

		public event EventHandler CurrentChanged
		{
			add { CollectionView.CurrentChanged += value; }
			remove { CollectionView.CurrentChanged -= value; }
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged
		{
			// Subscribes to the view's CollectionChanged event, so the proxy itself never raises
			// it.
			add { _view.CollectionChanged += value; }
			remove { _view.CollectionChanged -= value; }
		}
		#endregion

		public event PropertyChangedEventHandler PropertyChanged
		{
			// Property change notices are the view's own.
			add { _view.PropertyChanged += value; }
			remove { _view.PropertyChanged -= value; }
		}

		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			// The cast is checked at run time, so this throws InvalidCastException if the view
			// does not implement ITypedList.
			return ((ITypedList)_view).GetItemProperties(listAccessors);
		}

		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return ((ITypedList)_view).GetListName(listAccessors);
		}
	}
}
