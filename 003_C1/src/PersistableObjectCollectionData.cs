/*
 * Mirrors an object collection with a DataTable holding one row per item, with the item stored in
 * a single object column. ResetRows rebuilds the rows to match a list's count. ApplyListChange
 * updates the table for one ListChanged event and returns the row it touched, so the caller can
 * attach the item with AssignCollectionItem. CollectionItemTable makes NewRow produce
 * CollectionItemRow instances, which expose the stored item and their current position.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using C1.Schedule;

internal class ScheduleRowSync
{
	public void ResetRows(IList objectCollection)
	{
		// New rows carry no item, so CollectionItem reads null until one is assigned; a null
		// collection leaves the table empty.
		_dataTable.Clear();
		if (objectCollection == null)
			return;
		for (int i = 0; i < objectCollection.Count; i++)
			_dataTable.Rows.Add(_dataTable.NewCollectionItemRow());
	}

	public CollectionItemRow ApplyListChange(ListChangedEventArgs e, IList collection, out bool firstItemAdded)
	{
		CollectionItemRow row = null;
		firstItemAdded = false;
		if (e == null)
			return row;
		
		switch (e.ListChangedType)
		{
			case ListChangedType.ItemAdded:
				// NewIndex may equal the row count (append), but it must also fall inside the
				// collection.
				if (e.NewIndex >= 0 &&
					e.NewIndex <= _dataTable.Rows.Count &&
					collection != null &&
					e.NewIndex < collection.Count)
				{
					// When the table lags the collection, a new accepted row is inserted;
					// otherwise the existing row is reused and firstItemAdded is set. Example: 0
					// rows with 1 item inserts, while 1 row with 1 item reuses row 0.
					if (_dataTable.Rows.Count < collection.Count)
					{
						row = _dataTable.NewCollectionItemRow();
						_dataTable.Rows.InsertAt(row, e.NewIndex);
						row.AcceptChanges();
					}
					else
					{
						firstItemAdded = true;
						row = (CollectionItemRow)_dataTable.Rows[e.NewIndex];
					}
				}
				break;
			case ListChangedType.ItemChanged:
				if (IsValidIndex(e.NewIndex))
					row = (CollectionItemRow)_dataTable.Rows[e.NewIndex];
				break;
			case ListChangedType.ItemDeleted:
				if (IsValidIndex(e.NewIndex))
				{
					// The returned row is a detached copy of the deleted values, so the caller can
					// still read the removed item.
					row = _dataTable.NewCollectionItemRow();
					row.ItemArray = _dataTable.Rows[e.NewIndex].ItemArray;
					_dataTable.Rows.RemoveAt(e.NewIndex);
				}
				break;
			case ListChangedType.ItemMoved:
				if (IsValidIndex(e.OldIndex) && IsValidIndex(e.NewIndex))
				{
					// A move removes the old row and inserts a new row with the same values, so
					// the returned row is a different object; equal indexes return the existing
					// row.
					if (e.NewIndex != e.OldIndex)
					{
						CollectionItemRow oldRow = (CollectionItemRow)_dataTable.Rows[e.OldIndex];
						object[] itemArray = oldRow.ItemArray;
						_dataTable.Rows.Remove(oldRow);
						row = _dataTable.NewCollectionItemRow();
						row.ItemArray = itemArray;
						_dataTable.Rows.InsertAt(row, e.NewIndex);
						row.AcceptChanges();
					}
					else
					{
						row = (CollectionItemRow)_dataTable.Rows[e.NewIndex];
					}
				}
				break;
		}

		return row;
	}

	public CollectionItemRow ApplyListChangeIgnoringFlag(ListChangedEventArgs e, IList collection)
	{
		bool firstItemAdded;
		return ApplyListChange(e, collection, out firstItemAdded);
	}

	public void AssignCollectionItem(BasePersistableObject item, CollectionItemRow row)
	{
		if (row == null)
			return;
		// Detached rows, such as the copy returned for a deletion, report Index -1 and are left
		// unchanged.
		if (row.Index >= 0)
			row.CollectionItem = item;
	}

	public CollectionItemRow GetRowAt(int index)
	{
		if (IsValidIndex(index))
			return (CollectionItemRow)_dataTable.Rows[index];
		return null;
	}

	public bool IsValidIndex(int index)
	{
		return (index >= 0 && index < _dataTable.Rows.Count);
	}

	#region Private 

	private CollectionItemTable _dataTable
	{
		get { return dataTable; }
	}
	private readonly CollectionItemTable dataTable = new CollectionItemTable();
	#endregion
	
}

internal class CollectionItemTable : DataTable
{
	public const string ColumnName = "CollectionItem";

	internal CollectionItemTable() 
	{
		_itemColumn = new DataColumn(ColumnName, typeof(object));
		this.Columns.Add(_itemColumn);
	}

	public DataColumn CollectionItemColumn
	{
		get { return _itemColumn; }
	}

	public CollectionItemRow NewCollectionItemRow()
	{
		return (CollectionItemRow)NewRow();
	}
	
	/// <summary>
	/// Every NewRow on this table yields a CollectionItemRow, which the casts in ScheduleRowSync
	/// rely on.
	/// </summary>
	protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
	{
		return new CollectionItemRow(builder);
	}
	

	private readonly DataColumn _itemColumn;
}

internal class CollectionItemRow : DataRow
{
	internal CollectionItemRow(DataRowBuilder rb) : base(rb)
	{
	}

	public CollectionItemTable CollectionItemTable
	{
		get { return (CollectionItemTable)Table; }
	}

	public BasePersistableObject CollectionItem 
	{
		get 
		{
			object item = (CollectionItemTable != null ? this[CollectionItemTable.CollectionItemColumn]: this[CollectionItemTable.ColumnName]);				
			// A DBNull cell, which is the default for a new row, is returned as null.
			return ((item != System.DBNull.Value) ? (BasePersistableObject)item : null);
		}
		set 
		{
			if (CollectionItemTable != null)
				this[CollectionItemTable.CollectionItemColumn] = value;
			else
				this[CollectionItemTable.ColumnName] = value;
		}
	}		
	/// <summary>
	/// Found by a linear IndexOf; it is -1 for a row with no table or one not in its table's rows.
	/// </summary>
	public int Index
	{
		get
		{
			if (Table == null)
				return -1;
			return Table.Rows.IndexOf(this);
		}
	}

}
