/*
 * Adapts an ICollectionView for Windows Forms binding. Collection-change notices from the view
 * become ListChanged events. Sorts and filters are written onto the view's SortDescriptions and
 * Filter, and add-new calls go to the view when it is an IEditableCollectionView. The passed list
 * supplies items and indexes for Find and for checking the pending new item, so it must be in the
 * view's order. Sort state is kept twice: the collection last given to ApplySort answers
 * SortProperty, SortDirection and SortDescriptions, while IsSorted reads the view.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace C1.LiveLinq.Utils.DataBinding
{
	/// <summary>
	/// The IBindingListView side of a collection view, for Windows Forms binding: list change
	/// notices from the collection's changes, sorting through the view's sort descriptions,
	/// filtering by a filter text, and adding through the editable view.
	/// </summary>
	internal sealed class CollectionViewBindingList
	{
		private readonly ICollectionView _view;
		private readonly Func<object, string, object> _propertyReader;
		private readonly IList _list;
		private readonly FilterState _filterState;
		private ListChangedEventHandler _listChanged;
		/// <summary>
		/// The collection last passed to ApplySort; it is null before any sort and after
		/// RemoveSort.
		/// </summary>
		private ListSortDescriptionCollection _sortDescriptions;

		/// <param name="view">The collection view.</param>
		/// <param name="propertyReader">Reads a property of an item by name.</param>
		/// <param name="list">The items, in the view's order.</param>
		public CollectionViewBindingList(ICollectionView view, Func<object, string, object> propertyReader, IList list)
		{
			_view = view;
			_propertyReader = propertyReader;
			_list = list;
			_filterState = new FilterState(propertyReader);
			// The view keeps this handler for its lifetime, since nothing here unsubscribes it.
			view.CollectionChanged += OnCollectionChanged;
		}

		private IEditableCollectionView EditableView
		{
			get { return _view as IEditableCollectionView; }
		}

		#region Change notification
		public bool SupportsChangeNotification
		{
			get { return true; }
		}

		public event ListChangedEventHandler ListChanged
		{
			add { _listChanged += value; }
			remove { _listChanged -= value; }
		}

		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot leave a null delegate to invoke.
			var handler = _listChanged;
			if (handler == null)
				return;
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					handler(this, new ListChangedEventArgs(ListChangedType.ItemAdded, e.NewStartingIndex));
					break;
				case NotifyCollectionChangedAction.Remove:
					handler(this, new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex));
					break;
				case NotifyCollectionChangedAction.Replace:
					handler(this, new ListChangedEventArgs(ListChangedType.ItemChanged, e.NewStartingIndex));
					break;
				case NotifyCollectionChangedAction.Move:
					// The new index goes first and the old index second, the order this
					// ListChangedEventArgs constructor takes them.
					handler(this, new ListChangedEventArgs(ListChangedType.ItemMoved, e.NewStartingIndex, e.OldStartingIndex));
					break;
				default:
					// Reset and any other action become a Reset with index -1, which tells the
					// binding to reread the whole list.
					handler(this, new ListChangedEventArgs(ListChangedType.Reset, -1));
					break;
			}
		}
		#endregion

		#region Adding
		public object AddNew()
		{
			return EditableView.AddNew();
		}

		/// <summary>
		/// Cancels the pending new item when it is the one at the index.
		/// </summary>
		public void CancelNew(int itemIndex)
		{
			if (IsPendingNewItem(itemIndex))
				EditableView.CancelNew();
		}

		public void EndNew(int itemIndex)
		{
			if (IsPendingNewItem(itemIndex))
				EditableView.CommitNew();
		}

		private bool IsPendingNewItem(int itemIndex)
		{
			var editable = EditableView;
			// The range check keeps _list from being indexed out of bounds. For example, with a
			// new item pending at index 4 of 5 items, EndNew(4) commits it, while EndNew(2) or
			// EndNew(7) does nothing.
			return editable != null && editable.IsAddingNew && itemIndex >= 0 && itemIndex < _list.Count
				&& Equals(_list[itemIndex], editable.CurrentAddItem);
		}
		#endregion

		#region Searching
		public bool SupportsSearching
		{
			get { return true; }
		}

		public int Find(PropertyDescriptor property, object key)
		{
			for (int i = 0; i < _list.Count; i++)
			{
				// This is a linear scan with object.Equals, so the first match wins and a null key
				// matches the first item whose value is null.
				if (Equals(_propertyReader(_list[i], property.Name), key))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Searching is linear; there are no indexes to add or remove.
		/// </summary>
		public void AddIndex(PropertyDescriptor property)
		{
		}

		public void RemoveIndex(PropertyDescriptor property)
		{
		}
		#endregion

		#region Sorting
		public bool SupportsSorting
		{
			get { return _view.CanSort; }
		}

		public bool SupportsAdvancedSorting
		{
			get { return _view.CanSort; }
		}

		public bool IsSorted
		{
			get { return _view.SortDescriptions.Count > 0; }
		}

		public PropertyDescriptor SortProperty
		{
			get { return _sortDescriptions == null || _sortDescriptions.Count == 0 ? null : _sortDescriptions[0].PropertyDescriptor; }
		}

		public ListSortDirection SortDirection
		{
			get { return _sortDescriptions == null || _sortDescriptions.Count == 0 ? ListSortDirection.Ascending : _sortDescriptions[0].SortDirection; }
		}

		public ListSortDescriptionCollection SortDescriptions
		{
			get { return _sortDescriptions; }
		}

		public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
		{
			ApplySort(new ListSortDescriptionCollection(new[] { new ListSortDescription(property, direction) }));
		}

		public void ApplySort(ListSortDescriptionCollection sorts)
		{
			_sortDescriptions = sorts;
			// Deferring makes the view refresh once, after all descriptions are in, instead of
			// after the Clear and after each Add.
			using (_view.DeferRefresh())
			{
				_view.SortDescriptions.Clear();
				foreach (ListSortDescription sort in sorts)
					_view.SortDescriptions.Add(new SortDescription(sort.PropertyDescriptor.Name, sort.SortDirection));
			}
		}

		public void RemoveSort()
		{
			_sortDescriptions = null;
			_view.SortDescriptions.Clear();
		}
		#endregion

		#region Filtering
		public bool SupportsFiltering
		{
			get { return _view.CanFilter; }
		}

		public string Filter
		{
			get { return _filterState.FilterText; }
			set
			{
				_filterState.FilterText = value;
				// The filter text is read back from the filter state. A null text clears the
				// view's predicate; otherwise the state's Matches test decides each item.
				_view.Filter = _filterState.FilterText == null ? (Predicate<object>)null : _filterState.Matches;
			}
		}

		public void RemoveFilter()
		{
			Filter = null;
		}
		#endregion
	}
}
