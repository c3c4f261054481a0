/*
 * Exposes a data source as a live view of rows and sends edits back to that source. The
 * constructor wraps the source in an ordered or unordered row container. Once Initialize
 * subscribes, that container's Changed events become this view's change records. Add, delete and
 * clear go through a SourceUpdater built lazily on first use. It targets an
 * IEditableCollectionView or IBindingList found by unwrapping the source, and otherwise edits the
 * row container directly. Rows made here are DataViewRow instances, which report pinning back to
 * that updater.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews.Relation
{
	internal abstract class BaseDataView<T> : ViewImpl<T>
  {
    private const bool Tracing = false;
    protected IObservableSource<T> _source;
    protected ProjectedViewBase<T, Row<T>> _rows;
    private ItemFactory<T> _itemFactory;
    internal SourceUpdater _updater;

    /// <summary>
    /// Follows IOriginalListProvider links until one returns no original list. If the innermost
    /// object is an IListSource, its GetList result replaces it when that result is not null. The
    /// object returned decides which updater CreateUpdater builds.
    /// </summary>
    private object GetSourceList()
    {
      object list = _source;
      while (true)
      {
        var provider = list as IOriginalListProvider;
        if (provider == null || provider.OriginalList == null) { break; }
        list = provider.OriginalList;
      }

      var listSource = list as IListSource;
      if (listSource != null)
      {
        list = listSource.GetList() ?? list;
      }
      return list;
    }

    /// <summary>
    /// Created and cached on first read, with the source attached. UseItemFactory replaces it only
    /// when its provider returns a non-null factory, and it does so even after this default was
    /// cached.
    /// </summary>
    internal ItemFactory<T> ItemFactory {
			get {
				return _itemFactory ?? (_itemFactory = new DefaultItemFactory<T> { Source = _source });
			}
		}

    internal override void UseItemFactory(IItemFactoryProvider provider)
    {
      ItemFactory<T> itemFactory = provider.Provide<T>();
      if (itemFactory != null)
      {
        _itemFactory = itemFactory;
      }
    }

    internal override bool ProducesNewRows
    {
      get { return true; }
    }

    protected BaseDataView(IObservableSource<T> source, ViewOrder? order, bool isUpdateTarget)
      : base(isUpdateTarget)
    {
			_source = source;
			// A null order gives an unordered DataView; any other order gives a MaterializedList
			// sorted by that order. Both get CreateRow to wrap items and x => x.Item to unwrap
			// them.
			if (order != null)
      {
        _rows = new MaterializedList<T, Row<T>>(source, CreateRow, x => x.Item, ViewOrderMode.FromViewOrder(order.Value), disposeSource: true);
      }
      else
      {
        _rows = new DataView<T, Row<T>>(source, CreateRow, x => x.Item, disposeSource: true);
      }
		}

    protected override bool IsBuiltAfterInitialization
    {
      get { return true; }
    }

    protected override void Initialize()
    {
      _rows.Initialize();
      _rows.Changed += rows_Changed;
      base.Initialize();
    }

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
      _rows.Changed -= rows_Changed;
    }

    protected override PropertyDescriptorCollection CreateItemPropertyCollection()
    {
      var typedList = _source as ITypedList;
      if (typedList != null)
      {
        return typedList.GetItemProperties(null);
      }
      return TypeInfo.GetProperties<T>();
    }

    /// <summary>
    /// Only an ITypedList source can describe nested collection properties, and it receives the
    /// path as a one-element array of descriptors. Without such a source, or without a path, the
    /// result is null.
    /// </summary>
    protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath itemProperty)
    {
      if (itemProperty == null) { return null; }

      var typedList = _source as ITypedList;
      if (typedList == null) { return null; }

      return typedList.GetItemProperties(new[] { itemProperty.ToDescriptor() }).Cast<PropertyDescriptor>();
    }

    public override OperatorType OpType
    {
      get { return OperatorType.Relation; }
    }

    protected override IEnumerable<T> CreateQuery()
    {
			return _source;
    }

    public override bool IsDeletedStateAvailable
    {
      get { return DeletedState<T>.IsAvailable(_source); }
    }

    protected override IEnumerator<Row<T>> GetEnumeratorCore()
    {
      return _rows.GetEnumerator();
    }

    protected void rows_Changed(object sender, SourceChangeEventArgs<Row<T>> e)
    {
      OnChanged(ChangeRecord<T>.FromEventArgs(e));
    }

    protected override int GetCount()
    {
      return _rows.Count;
    }

    protected override void RebuildCore()
    {
      _rows.ResetAndNotify();
    }

    /// <summary>
    /// CheckDisposed runs first. An uninitialized view is built through EnsureInitialized(true),
    /// and an initialized or subscribed one resets its rows and notifies. Any other state throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override void RebuildRecursive()
    {
      CheckDisposed();
      switch (_state)
      {
        case ViewState.Uninitialized:
          EnsureInitialized(true);
          break;
        case ViewState.Subscribed:
        case ViewState.Initialized:
          _rows.ResetAndNotify();
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }
    }

    internal override bool MaintainFromLogs()
    {
      return false;
    }

    protected Row<T> CreateRow(T item)
    {
      return new DataViewRow<T>(item, this);
    }

    public override Func<T> CreateNewItem
    {
      get { return ItemFactory.Create; }
    }

    internal SourceUpdater Updater
    {
      get { return _updater ?? (_updater = CreateUpdater()); }
    }

    /// <summary>
    /// The view is initialized before the source is inspected. The IEditableCollectionView test
    /// comes first, so a source that implements both interfaces gets a CollectionViewUpdater. A
    /// source implementing neither gets the base SourceUpdater.
    /// </summary>
    public SourceUpdater CreateUpdater()
    {
      EnsureInitialized(false);
      object source = GetSourceList();
      if (source is IEditableCollectionView)
      {
        return new CollectionViewUpdater(this, (IEditableCollectionView)source);
      }
      if (source is IBindingList)
      {
        return new BindingListUpdater(this, (IBindingList)source);
      }
      return new SourceUpdater(this);
    }

    /// <summary>
    /// Rows this view does not hold are ignored. For a held row, a Modify change is raised as if
    /// the source had reported it. The ordinal stays -1 unless item ordinals are enabled and the
    /// row container is an IList that can report the row's index.
    /// </summary>
    internal override void OnRowUnpinning(ViewRow rawRow)
    {
      var row = rawRow as DataViewRow<T>;
      if (!_rows.Contains(row)) { return; }

      var ordinal = -1;
      if (_provideItemOrdinals)
      {
        var rowsAsList = _rows as IList;
        if (rowsAsList != null)
        {
          ordinal = rowsAsList.IndexOf(row);
        }
      }
      rows_Changed(_rows, new SourceChangeEventArgs<Row<T>>(row, SourceChangeType.Modify, ordinal));
    }

    public override bool CanAddNew
    {
      get { return Updater.CanAddNew; }
    }

    internal override void PrepareForAddNew()
    {
      Updater.PrepareForAdd();
    }

    protected override void AddNewCore(ItemAddingOutput output)
    {
      Updater.AddNew(output);
    }

    public override bool CanDelete
    {
      get { return Updater.CanDelete; }
    }

    public override void Delete(ViewRow row)
    {
      Updater.Delete(row);
    }

    public override bool CanClear
    {
      get { return Updater.CanClear; }
    }

    public override void Clear()
    {
      Updater.Clear();
    }

    internal class BindingListUpdater : SourceUpdater
    {
      protected readonly IBindingList _list;

      public BindingListUpdater(BaseDataView<T> owner, IBindingList list)
        : base(owner)
      {
        _list = list;
      }

      public override bool CanAddNew
      {
        get { return _list.AllowNew; }
      }

      /// <summary>
      /// AddNew puts the item into the list at once. The commit and cancel callbacks differ only in
      /// their finishing actions: EndEdit and EndNew for commit, CancelEdit and CancelNew for
      /// cancel. The index is looked up when a callback runs, because earlier list changes may have
      /// moved the item. If the item is no longer found, only the item-level action runs.
      /// </summary>
      public override void AddNew(ItemAddingOutput output)
      {
        var newItem = _list.AddNew();
        var commitAction = new Func<Action<ICancelAddNew, int>, Action<IEditableObject>, Action>(
            (finishList, finishObject) =>
            {
              return () =>
                {
                  if (newItem is IEditableObject editableObject)
                  {
                    finishObject(editableObject);
                  }
                  if (_list is ICancelAddNew cancelAddNew)
                  {
                    var index = _list.IndexOf(newItem);
                    if (index >= 0)
                    {
                      finishList(cancelAddNew, index);
                    }
                  }
                };
            });
        output.Commit = commitAction((list, i) => list.EndNew(i), o => o.EndEdit());
        output.Cancel = commitAction((list, i) => list.CancelNew(i), o => o.CancelEdit());
      }

      public override bool CanDelete
      {
        get { return _list.AllowRemove; }
      }

      public override void Delete(ViewRow row)
      {
        _list.Remove(row.ValueInternal);
      }
    }

    private class CollectionViewUpdater : SourceUpdater
    {
      private readonly IEditableCollectionView _view;

      public CollectionViewUpdater(BaseDataView<T> owner, IEditableCollectionView view)
        : base(owner)
      {
        _view = view;
      }

      public override bool CanAddNew
      {
        get { return _view.CanAddNew; }
      }

      /// <summary>
      /// Each callback first checks that the collection view is still adding this same item. A
      /// callback arriving after the add has ended, or after another add has begun, does nothing.
      /// </summary>
      public override void AddNew(ItemAddingOutput output)
      {
        _view.AddNew();
        var newItem = _view.CurrentAddItem;
        output.Commit = () =>
            {
              if (_view.CurrentAddItem == newItem)
              {
                _view.CommitNew();
              }
            };
        output.Cancel = () =>
            {
              if (_view.CurrentAddItem == newItem)
              {
                _view.CancelNew();
              }
            };
      }

			/// <summary>
			/// Pinning puts the row's item into edit mode on the collection view. Unpinning commits
			/// only while that item is still the one being edited.
			/// </summary>
			internal override void TryPin(ViewRow row)
      {
        _view.EditItem(row.ValueInternal);
      }

			internal override void TryUnpin(ViewRow row)
      {
        if (Equals(row.ValueInternal, _view.CurrentEditItem))
        {
          _view.CommitEdit();
        }
      }

      public override bool CanDelete
      {
        get { return _view.CanRemove; }
      }

      public override void Delete(ViewRow row)
      {
        _view.Remove(row.ValueInternal);
      }
    }

		/// <summary>
		/// Used when the source is neither an editable collection view nor a binding list. Every
		/// operation works directly on the owner's row container, and an add leaves the output's
		/// Commit and Cancel unset.
		/// </summary>
		internal class SourceUpdater
		{
			protected readonly BaseDataView<T> _owner;

			public SourceUpdater(BaseDataView<T> owner)
			{
				_owner = owner;
			}

			public virtual void PrepareForAdd()
			{ }

			public virtual bool CanAddNew
			{
				get { return !_owner._rows.IsReadOnly && _owner.ItemFactory.CanCreate; }
			}

			public virtual void AddNew(ItemAddingOutput output)
			{
				var item = _owner.ItemFactory.Create();
				_owner._rows.AddSource(item);
			}

			internal virtual void TryPin(ViewRow row)
			{ }

			internal virtual void TryUnpin(ViewRow row)
			{ }

			public virtual bool CanDelete
			{
				get { return !_owner._rows.IsReadOnly; }
			}

			/// <summary>
			/// The cast throws InvalidCastException for a row that is not a DataViewRow.
			/// </summary>
			public virtual void Delete(ViewRow row)
			{
				var resultRow = (DataViewRow<T>)row;
				_owner._rows.Remove(resultRow);
			}

			public virtual bool CanClear
			{
				get { return !_owner._rows.IsReadOnly; }
			}

			public virtual void Clear()
			{
				_owner._rows.Clear();
			}
		}
  }
}
