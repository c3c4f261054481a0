/*
 * Keeps a filtered, sorted copy of an observable source's items in _items and keeps it current
 * from the source's Changed notices. A reset or a new filter or sort order rebuilds the whole
 * list, while single adds, removes and edits are applied in place. Each change is reported as a
 * SourceChangeEventArgs through Changed, as a collection-changed event, and as a Count property
 * change when the count moves. A currency manager is created on first use, and collection changes
 * are passed to it before listeners see them. Editing goes through IEditableObject, and adding or
 * removing is left to subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace C1.LiveLinq.Utils.DataBinding
{
	/// <summary>
	/// A collection view over an observable source: the source's items, filtered and sorted as
	/// asked, kept up to date as the source changes, with a current item and add, edit and remove
	/// operations. Changes are reported as SourceChangeEventArgs (Changed) and as
	/// collection-changed events.
	/// </summary>
	internal class C1CollectionView<T> : ICollectionView, IEditableCollectionView, IList<T>, IList, IObservableSource<T>, INotifyPropertyChanged
	{
		private readonly IObservableSource<T> _source;
		private readonly object _owner;
		/// <summary>
		/// The view's own list in display order; protected so subclasses and the currency manager
		/// work on the same instance.
		/// </summary>
		protected readonly List<T> _items = new List<T>();
		private readonly SortDescriptionCollection _sortDescriptions = new SortDescriptionCollection();
		private readonly ObservableCollection<GroupDescription> _groupDescriptions = new ObservableCollection<GroupDescription>();
		private CollectionCurrencyManager<T> _currency;
		private Predicate<object> _filter;
		private int _deferLevel;
		private bool _ordinalsEnabled;
		private EventHandler<SourceChangeEventArgs<T>> _changed;

		/// <summary>
		/// Building with notify false sends no events, since no handler can be attached while the
		/// constructor runs.
		/// </summary>
		public C1CollectionView(IObservableSource<T> source, object owner)
		{
			_source = source;
			_owner = owner;
			Culture = CultureInfo.CurrentCulture;
			((INotifyCollectionChanged)_sortDescriptions).CollectionChanged += (s, e) => Refresh();
			// Source notices reach OnSourceChanged only while ShouldProcessSourceChanges allows
			// it, which subclasses can override to turn them off.
			_source.Changed += (s, e) =>
			{
				if (ShouldProcessSourceChanges)
					OnSourceChanged(s, e);
			};
			Rebuild(false);
		}

		internal virtual Type ItemType
		{
			get { return typeof(T); }
		}

		protected virtual bool ShouldProcessSourceChanges
		{
			get { return true; }
		}

		private CollectionCurrencyManager<T> Currency
		{
			get
			{
				// Created on first access; its CurrentChanging and CurrentChanged events are
				// re-raised with this view as the sender.
				if (_currency == null)
				{
					_currency = CreateCurrencyManager();
					_currency.CurrentChanging += (s, e) => { var h = CurrentChanging; if (h != null) h(this, e); };
					_currency.CurrentChanged += (s, e) => { var h = CurrentChanged; if (h != null) h(this, e); };
				}
				return _currency;
			}
		}

		protected virtual CollectionCurrencyManager<T> CreateCurrencyManager()
		{
			return new CollectionCurrencyManager<T>(_items);
		}

		#region Building
		/// <summary>
		/// Reads the source again, filters and sorts it, and reports a reset when notify is true.
		/// </summary>
		internal void Rebuild(bool notify)
		{
			_items.Clear();
			foreach (var item in _source)
			{
				if (PassesFilter(item))
					_items.Add(item);
			}
			var comparer = GetComparer();
			// Enumerable.OrderBy is stable, so items that compare equal keep their source order.
			if (comparer != null)
				SortStable(_items, comparer);
			if (notify)
			{
				RaiseChanged(SourceChangeEventArgs<T>.Reset);
				RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
				OnPropertyChanged("Count");
			}
		}

		private static void SortStable(List<T> items, IComparer<T> comparer)
		{
			var sorted = Sequence.OrderBy(items, comparer).ToList();
			items.Clear();
			items.AddRange(sorted);
		}

		private IComparer<T> GetComparer()
		{
			if (_sortDescriptions.Count == 0)
				return null;
			// One comparer per sort description, in the collection's order, combined into a single
			// comparer for CompositeComparer.
			var comparers = _sortDescriptions.Select(CreateComparer).ToArray();
			return new C1.LiveLinq.Comparers.ComparerExtensions.CompositeComparer<T>(comparers);
		}

		/// <summary>
		/// Compares items by a property, in the direction of the sort description.
		/// </summary>
		protected virtual IComparer<T> CreateComparer(SortDescription sortDescription)
		{
			var name = sortDescription.PropertyName;
			// A descending description flips the sign of every comparison, so for values 2 and 5
			// the comparison gives -1 ascending and 1 descending.
			var sign = sortDescription.Direction == ListSortDirection.Ascending ? 1 : -1;
			// Property values are compared as objects with the default comparer, so the values of
			// a sorted property must be comparable with one another.
			var comparer = Comparer<object>.Default;
			return C1.LiveLinq.Comparers.ComparerExtensions.CreateComparer<T>((x, y) =>
				sign * comparer.Compare(GetPropertyValue(x, name), GetPropertyValue(y, name)));
		}

		protected virtual object GetPropertyValue(object item, string propertyName)
		{
			// A null item, or an item without the named property, yields null as its sort value.
			if (item == null)
				return null;
			var property = TypeDescriptor.GetProperties(item)[propertyName];
			return property == null ? null : property.GetValue(item);
		}

		/// <summary>
		/// Checks that the items are in the order of the sort descriptions.
		/// </summary>
		internal void ValidateOrder()
		{
			var comparer = GetComparer();
			if (comparer == null)
				return;
			// Checks each neighbouring pair and throws at the first pair whose earlier item sorts
			// after the later one.
			for (int i = 1; i < _items.Count; i++)
			{
				if (comparer.Compare(_items[i - 1], _items[i]) > 0)
					throw new InvalidOperationException(EMCommon.InternalError);
			}
		}
		#endregion

		#region Source changes
		internal virtual void OnSourceChanged(object sender, SourceChangeEventArgs<T> e)
		{
			switch (e.ChangeType)
			{
				case SourceChangeType.Reset:
					Rebuild(true);
					break;
				case SourceChangeType.Add:
					if (PassesFilter(e.Item))
						Insert(e.Item, e);
					break;
				// Remove does not check the filter, because an item that never passed it is not in
				// the list and RemoveItem then does nothing.
				case SourceChangeType.Remove:
					RemoveItem(e.Item);
					break;
				case SourceChangeType.Modify:
					OnItemModified(e);
					break;
			}
		}

		private void Insert(T item, SourceChangeEventArgs<T> e)
		{
			// The index is the position in this view, which is the one reported, and it can differ
			// from the source's ordinal.
			int index = FindInsertIndex(item, e.Ordinal);
			_items.Insert(index, item);
			RaiseChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Add, index));
			RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
			OnPropertyChanged("Count");
		}

		/// <summary>
		/// Where a new item goes: after the items that sort before or with it, or at the source's
		/// ordinal when unsorted and unfiltered, else at the end.
		/// </summary>
		private int FindInsertIndex(T item, int sourceOrdinal)
		{
			var comparer = GetComparer();
			if (comparer != null)
			{
				// Walks back from the end past every item that sorts after the new one. For keys
				// [1, 3, 3, 5] and a new key of 3, it passes 5, stops at the second 3, and inserts
				// at index 3, after the equal items.
				int index = _items.Count;
				while (index > 0 && comparer.Compare(_items[index - 1], item) > 0)
					index--;
				return index;
			}
			// The source ordinal is used only when nothing is filtered out, because filtering
			// shifts view positions away from source ordinals. An ordinal outside 0..Count falls
			// through to the end.
			if (_filter == null && sourceOrdinal >= 0 && sourceOrdinal <= _items.Count)
				return sourceOrdinal;
			return _items.Count;
		}

		private void RemoveItem(T item)
		{
			// Finds the first item that is equal to the given one.
			int index = _items.IndexOf(item);
			if (index < 0)
				return;
			_items.RemoveAt(index);
			RaiseChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Remove, index));
			RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
			OnPropertyChanged("Count");
		}

		/// <summary>
		/// An edited item may now fail the filter or sort elsewhere; it is moved or removed, and
		/// reported modified where it stays.
		/// </summary>
		private void OnItemModified(SourceChangeEventArgs<T> e)
		{
			var item = e.Item;
			int index = _items.IndexOf(item);
			bool passes = PassesFilter(item);
			// The item was not shown before the edit; if it now passes the filter, it is added as
			// if it were new.
			if (index < 0)
			{
				if (passes)
					Insert(item, e);
				return;
			}
			if (!passes)
			{
				RemoveItem(item);
				return;
			}
			var comparer = GetComparer();
			if (comparer != null)
			{
				// The item stays put when it sorts no earlier than its left neighbour and no later
				// than its right one. For keys [1, 4, 6], raising the middle key to 8 fails the
				// right check; the item is taken out, leaving [1, 6], and goes back in at index 2.
				bool inOrder = (index == 0 || comparer.Compare(_items[index - 1], item) <= 0)
					&& (index == _items.Count - 1 || comparer.Compare(item, _items[index + 1]) <= 0);
				if (!inOrder)
				{
					_items.RemoveAt(index);
					int newIndex = FindInsertIndex(item, -1);
					_items.Insert(newIndex, item);
					// The move is reported only as a collection Move, from the old index to the
					// new one. Changed then receives a single Modify at the new position.
					RaiseCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, newIndex, index));
					index = newIndex;
				}
			}
			RaiseChanged(CreateModificationEventArgs(item, index, e));
		}

		internal virtual SourceChangeEventArgs<T> CreateModificationEventArgs(T item, int ordinal, SourceChangeEventArgs<T> sourceArgs)
		{
			var args = new SourceChangeEventArgs<T>(item, SourceChangeType.Modify, ordinal);
			// The source's Details are carried over so listeners can see what changed in the item.
			if (sourceArgs != null)
				args.Details = sourceArgs.Details;
			return args;
		}
		#endregion

		#region Events
		public event EventHandler<SourceChangeEventArgs<T>> Changed
		{
			add { _changed += value; }
			remove { _changed -= value; }
		}

		private void RaiseChanged(SourceChangeEventArgs<T> e)
		{
			var handler = _changed;
			if (handler != null)
				handler(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			// The currency manager is updated before outside handlers run, so they read a current
			// position that already reflects the change.
			if (_currency != null)
				_currency.OnSourceChanged(this, e);
			var handler = CollectionChanged;
			if (handler != null)
				handler(this, e);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		#region IObservableSource<T>
		bool IObservableSource<T>.IsDeletedStateAvailable
		{
			get { return _source.IsDeletedStateAvailable; }
		}

		public void EnableItemOrdinals()
		{
			_ordinalsEnabled = true;
		}

		public bool SupportsItemOrdinals
		{
			get { return true; }
		}

		Func<T> IObservableSource<T>.CreateNew
		{
			get { return _source.CreateNew; }
		}
		#endregion

		#region Filter, sort, group
		public virtual bool CanFilter
		{
			get { return true; }
		}

		public virtual Predicate<object> Filter
		{
			get { return _filter; }
			set
			{
				// A new filter rebuilds the view at once unless a refresh is deferred.
				_filter = value;
				Refresh();
			}
		}

		public bool PassesFilter(T item)
		{
			return _filter == null || _filter(item);
		}

		public bool CanSort
		{
			get { return true; }
		}

		public SortDescriptionCollection SortDescriptions
		{
			get { return _sortDescriptions; }
		}

		public bool CanGroup
		{
			get { return false; }
		}

		public ObservableCollection<GroupDescription> GroupDescriptions
		{
			get { return _groupDescriptions; }
		}

		/// <summary>
		/// This view does not group: there are no groups.
		/// </summary>
		public virtual ReadOnlyObservableCollection<object> Groups
		{
			get { return null; }
		}

		public CultureInfo Culture { get; set; }

		public IEnumerable SourceCollection
		{
			get { return _source; }
		}

		public bool IsEmpty
		{
			get { return _items.Count == 0; }
		}

		public void Refresh()
		{
			// A refresh requested while deferred is not queued; the last DeferRefresh to be
			// disposed performs a single Refresh instead.
			if (_deferLevel > 0)
				return;
			Rebuild(true);
		}

		public IDisposable DeferRefresh()
		{
			// Deferrals nest, and only when the level returns to zero does the view refresh.
			_deferLevel++;
			return Disposable.Create(() =>
			{
				if (--_deferLevel == 0)
					Refresh();
			});
		}

		protected bool IsRefreshDeferred
		{
			get { return _deferLevel > 0; }
		}

		protected void VerifyRefreshNotDeferred()
		{
			if (IsRefreshDeferred)
				throw new InvalidOperationException();
		}
		#endregion

		#region Currency
		public object CurrentItem
		{
			get { return Currency.CurrentItem; }
		}

		public int CurrentPosition
		{
			get { return Currency.CurrentPosition; }
		}

		public bool IsCurrentAfterLast
		{
			get { return Currency.IsCurrentAfterLast; }
		}

		public bool IsCurrentBeforeFirst
		{
			get { return Currency.IsCurrentBeforeFirst; }
		}

		public event CurrentChangingEventHandler CurrentChanging;

		public event EventHandler CurrentChanged;

		public bool MoveCurrentTo(object item)
		{
			return Currency.MoveCurrentTo(item);
		}

		public bool MoveCurrentToFirst()
		{
			return Currency.MoveCurrentToFirst();
		}

		public bool MoveCurrentToLast()
		{
			return Currency.MoveCurrentToLast();
		}

		public bool MoveCurrentToNext()
		{
			return Currency.MoveCurrentToNext();
		}

		public bool MoveCurrentToPrevious()
		{
			return Currency.MoveCurrentToPrevious();
		}

		public bool MoveCurrentToPosition(int position)
		{
			// Moving to a position goes through TrySetCurrentPosition, and its result is returned
			// as the success flag.
			return Currency.TrySetCurrentPosition(position);
		}
		#endregion

		#region Editing
		public virtual bool CanAddNew
		{
			get { return false; }
		}

		public object CurrentAddItem { get; protected set; }

		public bool IsAddingNew
		{
			// A new item is in progress exactly while CurrentAddItem is not null, and CommitNew or
			// CancelNew set it back to null.
			get { return CurrentAddItem != null; }
		}

		public NewItemPlaceholderPosition NewItemPlaceholderPosition { get; set; }

		public virtual object AddNew()
		{
			// Adding throws while a refresh is deferred. A pending edit and a pending add are
			// committed first, so only one of each is ever open.
			VerifyRefreshNotDeferred();
			if (IsEditingItem)
				CommitEdit();
			if (IsAddingNew)
				CommitNew();
			// The base class throws here, and CanAddNew is false, so adding works only in
			// subclasses that override AddNewCore.
			AddNewCore();
			if (CurrentAddItem != null)
				MoveCurrentTo(CurrentAddItem);
			return CurrentAddItem;
		}

		protected virtual void AddNewCore()
		{
			throw new NotSupportedException();
		}

		public virtual void CommitNew()
		{
			var editable = CurrentAddItem as IEditableObject;
			if (editable != null)
				editable.EndEdit();
			CurrentAddItem = null;
		}

		public virtual void CancelNew()
		{
			var editable = CurrentAddItem as IEditableObject;
			if (editable != null)
				editable.CancelEdit();
			CurrentAddItem = null;
		}

		public object CurrentEditItem { get; private set; }

		public bool IsEditingItem
		{
			get { return CurrentEditItem != null; }
		}

		public bool CanCancelEdit
		{
			get { return CurrentEditItem is IEditableObject; }
		}

		public void EditItem(object item)
		{
			// Starting an edit on another item commits the previous edit first.
			if (IsEditingItem)
				CommitEdit();
			CurrentEditItem = item;
			var editable = item as IEditableObject;
			if (editable != null)
				editable.BeginEdit();
		}

		public void CommitEdit()
		{
			var editable = CurrentEditItem as IEditableObject;
			// The edit state is cleared before EndEdit runs, so code reacting to EndEdit already
			// sees no item in edit; CancelEdit clears it in the same order.
			CurrentEditItem = null;
			if (editable != null)
				editable.EndEdit();
		}

		public void CancelEdit()
		{
			var editable = CurrentEditItem as IEditableObject;
			CurrentEditItem = null;
			if (editable != null)
				editable.CancelEdit();
		}

		public virtual bool CanRemove
		{
			get { return false; }
		}

		/// <summary>
		/// The base class cannot remove, so Remove and the list's removal members reach this and
		/// throw unless a subclass overrides it.
		/// </summary>
		public virtual void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public bool Remove(T item)
		{
			int index = _items.IndexOf(item);
			if (index < 0)
				return false;
			RemoveAt(index);
			return true;
		}

		void IEditableCollectionView.Remove(object item)
		{
			// The cast throws for an object that is not a T.
			Remove((T)item);
		}

		public virtual void Clear()
		{
			throw new NotSupportedException();
		}
		#endregion

		#region List
		public int Count
		{
			get { return _items.Count; }
		}

		public T this[int index]
		{
			get { return _items[index]; }
			set { throw new NotSupportedException(); }
		}

		public int IndexOf(T item)
		{
			return _items.IndexOf(item);
		}

		public int IndexOf(Func<T, bool> predicate)
		{
			for (int i = 0; i < _items.Count; i++)
			{
				if (predicate(_items[i]))
					return i;
			}
			return -1;
		}

		public bool Contains(T item)
		{
			return _items.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_items.CopyTo(array, arrayIndex);
		}

		public void CopyToArray(Array array, int arrayIndex)
		{
			((ICollection)_items).CopyTo(array, arrayIndex);
		}

		public bool IsReadOnly
		{
			// The list counts as read-only whenever removal is not supported, even though adding
			// and setting by index always throw.
			get { return !CanRemove; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		void ICollection<T>.Add(T item)
		{
			throw new NotSupportedException();
		}

		void IList<T>.Insert(int index, T item)
		{
			throw new NotSupportedException();
		}

		bool ICollectionView.Contains(object item)
		{
			// A value that is not a T, null included, is never reported as contained.
			return item is T && Contains((T)item);
		}

		object IList.this[int index]
		{
			get { return this[index]; }
			set { throw new NotSupportedException(); }
		}

		int IList.Add(object value)
		{
			throw new NotSupportedException();
		}

		bool IList.Contains(object value)
		{
			return value is T && Contains((T)value);
		}

		int IList.IndexOf(object value)
		{
			// Values that are not a T, null included, give -1 without searching.
			return value is T ? IndexOf((T)value) : -1;
		}

		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			// Values that are not a T are ignored without an error.
			if (value is T)
				Remove((T)value);
		}

		bool IList.IsFixedSize
		{
			get { return false; }
		}

		void ICollection.CopyTo(Array array, int index)
		{
			CopyToArray(array, index);
		}

		bool ICollection.IsSynchronized
		{
			get { return false; }
		}

		object ICollection.SyncRoot
		{
			get { return this; }
		}
		#endregion
	}
}
