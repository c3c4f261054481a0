/*
 * Presents a view's row collection as a non-generic IList and ITypedList for data binding, handing
 * out each row's value rather than the row itself. The constructor subscribes the instance to the
 * view's listeners, and it stays registered until Dispose or the finalizer unsubscribes it. Add,
 * Insert and the indexer setter throw NotSupportedException. Clear and removal pass through to the
 * row collection, which also supplies the list flags, and item properties come from the view's
 * wrapper.
 */
using System;
using System.Collections;
using System.ComponentModel;
using C1;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Metadata;

internal class LiveViewBindingList<T> : IList, IDisposable, ITypedList
{
    protected readonly ViewImpl<T> view;
    protected readonly ViewRowCollection rows;
    private bool _freezeOnCollectionChanged;

    private IList ListHelper 
    {
        get { return rows; }
    }

    public LiveViewBindingList(ViewImpl<T> view, bool freezeOnCollectionChanged)
    {
        this.view = view;
        rows = view.FrontEnd.RowCollection;
        _freezeOnCollectionChanged = freezeOnCollectionChanged;

        this.view.Listeners.Subscribe(this);
    }

    ~LiveViewBindingList()
    {
        Release(false);
    }

    public void Dispose()
    {
        Release(true);
    }

    /// <summary>
    /// Both paths unsubscribe from the view. Only the Dispose path, where disposing is true, also
    /// suppresses finalization.
    /// </summary>
    protected void Release(bool disposing)
    {
        if (disposing)
        {
            GC.SuppressFinalize(this);
        }
        view.Listeners.Unsubscribe(this);

    }

    public int Add(object value)
    {
        throw new NotSupportedException();
    }

    public void Clear()
    {
        rows.Clear();
    }

    public bool Contains(object value)
    {
        return IndexOf(value) >= 0;
    }

    /// <summary>
    /// This is a linear scan that compares each row's value with Equals. The first match wins, and
    /// -1 means the value was not found.
    /// </summary>
    public int IndexOf(object value)
    {
        for (int i = 0; i < rows.Count; i++)
        {
            if (Equals(this[i], value)) { return i; }
        }
        return -1;
    }

    public void Insert(int index, object value)
    {
        throw new NotSupportedException();
    }

    public bool IsFixedSize
    {
        get { return ListHelper.IsFixedSize; }
    }

    public bool IsReadOnly
    {
        get { return ListHelper.IsReadOnly; }
    }

    /// <summary>
    /// Removing a value that is not in the list does nothing.
    /// </summary>
    public void Remove(object value)
    {
        var index = IndexOf(value);
        if (index >= 0)
        {
            RemoveAt(index);
        }
    }

    public void RemoveAt(int index)
    {
        rows.RemoveAt(index);
    }

    public object this[int index]
    {
        get
        {
            var row = rows[index];
            return row.Value;
        }
        set
        {
            throw new NotSupportedException();
        }
    }

    public void CopyTo(Array array, int index)
    {
        // The destination array and start index are checked before any element is written.
        array.CheckCopyToArgs(index, Count);

        for (int i = 0; i < Count; i++)
        {
            array.SetValue(this[i], index + i);
        }
    }

    public int Count
    {
        get { return rows.Count; }
    }

    public bool IsSynchronized
    {
        get { return ListHelper.IsSynchronized; }
    }

	public object SyncRoot
	{
		get { return ListHelper.SyncRoot; }
	}

    public IEnumerator GetEnumerator()
    {
		foreach (var row in rows)
		{
			// Enumeration yields ValueInternal, whereas the indexer returns Value.
			yield return row.ValueInternal;
		}
    }

	public System.ComponentModel.PropertyDescriptorCollection GetItemProperties(System.ComponentModel.PropertyDescriptor[] listAccessors)
	{
		return ((ITypedList)view.Wrapper).GetItemProperties(listAccessors).GetExposedProperties();
	}

	public string GetListName(System.ComponentModel.PropertyDescriptor[] listAccessors)
	{
		// The name is the item type's name with "View" appended, so an item type named Order gives
		// OrderView.
		return view.ItemType.Name + "View";
	}

	public bool CanAddNew
	{
		get
		{
			// Adding new items also requires the view to supply a CreateNewItem.
			return rows.AllowNew && view.CreateNewItem != null;
		} 
	}

	public bool CanEdit
	{
		get
		{
			return rows.AllowEdit;
		}
	}

	public bool CanRemove
	{
		get
		{
			return rows.AllowRemove;
		} 
	}
}
