/*
 * Keeps an ordered list of recorded changes, each pairing a change kind with an object, its table
 * row and a deferred flag. Callers add entries, find them by object or by row, re-pair them with
 * Relink, and remove or clear them. A nesting counter groups work into BeginBatch/EndBatch pairs.
 * A separate mode value moves between Idle, Started and Stopped, and ClearAndStop also empties the
 * list.
 */
using System;
using System.Collections.Generic;
using C1.Schedule;

internal class ChangeTracker
{
	public ChangeEntry AddChange(ChangeKind kind, CollectionItemRow row, BasePersistableObject item)
	{
		// None means there is nothing to record, so no entry is created and callers get null.
		if (kind == ChangeKind.None)
			return null;
		
		ChangeEntry val = new ChangeEntry();
		val.IsDeferred = false;
		val.Action = kind;
		val.Item = item;
		val.Row = row;
		_items.Add(val);
		return val;
	}

	/// <summary>
	/// Same as AddChange except that IsDeferred is set; the item and row parameters come in the
	/// opposite order.
	/// </summary>
	public ChangeEntry AddDeferredChange(ChangeKind kind, BasePersistableObject item, CollectionItemRow row)
	{
		if (kind == ChangeKind.None)
			return null;

		ChangeEntry val = new ChangeEntry();
		val.IsDeferred = true;
		val.Action = kind;
		val.Item = item;
		val.Row = row;
		_items.Add(val);
		return val;
	}

	/// <summary>
	/// Makes one entry hold both the item and the row, using the first entry found for each. If the
	/// item's entry is found, it takes the row and any separate row entry is removed; otherwise the
	/// row's entry takes the item. Example: with [A/r1, B/r2], Relink(A, r2) leaves [A/r2].
	/// </summary>
	public void Relink(BasePersistableObject item, CollectionItemRow row)
	{
		if (item == null || row == null)
			return;

		int itemIndex = -1;
		int rowIndex = -1;
		
		for (int i = 0; i < _items.Count && (itemIndex < 0 || rowIndex < 0); ++i)
		{
			ChangeEntry val = _items[i];
			if (itemIndex < 0 && val.Item == item)
				itemIndex = i;
			if (rowIndex < 0 && val.Row == row)
				rowIndex = i;
		}

		if (itemIndex != rowIndex)
		{
			if (itemIndex >= 0)
			{
				_items[itemIndex].Row = row;
				if (rowIndex >= 0)
					_items.RemoveAt(rowIndex);
			}
			else if (rowIndex >= 0)
				_items[rowIndex].Item = item;
		}
	}

	/// <summary>
	/// Linear search that returns the earliest entry for the object, or null.
	/// </summary>
	public ChangeEntry FindByObject(BasePersistableObject item)
	{
		if (item == null)
			return null;
		for (int i = 0; i < _items.Count; ++i)
		{
			if (_items[i].Item == item)
				return _items[i];
		}
		return null;
	}

	public ChangeEntry FindByRow(CollectionItemRow row)
	{
		if (row == null)
			return null;
		for (int i = 0; i < _items.Count; ++i)
		{
			if (_items[i].Row == row)
				return _items[i];
		}
		return null;
	}

	public void BeginBatch()
	{
		_batchDepth++;
	}

	/// <summary>
	/// The depth never drops below zero; the result is true when the outermost batch closes, and
	/// also when no batch was open.
	/// </summary>
	public bool EndBatch()
	{
		if (_batchDepth > 0)
			_batchDepth--;
		return (_batchDepth == 0);
	}

	public bool IsBatching
	{
		get { return _batchDepth > 0; }
	}
	public void ClearChanges()
	{
		_items.Clear();
	}
	public int ChangeCount
	{
		get { return _items.Count; }
	}

	public ChangeEntry GetChange(int index)
	{
		return _items[index];
	}

	public bool RemoveChange(ChangeEntry item)
	{
		return _items.Remove(item);
	}
	public TrackingMode Mode 
	{
		get { return _trackingMode; }
	}
	public void ClearAndStop()
	{
		_items.Clear();
		_trackingMode = TrackingMode.Stopped;
	}
	public void SetStarted()
	{
		_trackingMode = TrackingMode.Started;
	}
	public void SetIdle()
	{
		_trackingMode = TrackingMode.Idle;
	}

	#region Private

	private List<ChangeEntry> _items
	{
		get { return items; }
	}
	private readonly List<ChangeEntry> items = new List<ChangeEntry>();
	private TrackingMode _trackingMode = TrackingMode.Idle;
	/// <summary>
	/// The number of BeginBatch calls not yet matched by EndBatch.
	/// </summary>
	private int _batchDepth;
	#endregion

	/// <summary>
	/// A mutable record of one change; Relink edits its Item and Row in place.
	/// </summary>
	public class ChangeEntry
	{
		private BasePersistableObject _item;
		private ChangeKind _action;
		private CollectionItemRow _row;
		private TrackingMode _mode;
		private bool _isDeferred;

		public ChangeKind Action
		{
			get { return _action; }
			set { _action = value; }
		}

		public BasePersistableObject Item
		{
			get { return _item; }
			set { _item = value; }
		}

		public CollectionItemRow Row
		{
			get { return _row; }
			set { _row = value; }
		}

		public TrackingMode Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		public bool IsDeferred
		{
			get { return _isDeferred; }
			set { _isDeferred = value; }
		}
	}

	public enum ChangeKind
	{
		Insert = 0,
		Update = 1,
		Delete = 2,
		Move = 3,
		/// <summary>
		/// A sentinel value that both Add methods refuse to record.
		/// </summary>
		None = 4,
	}

	public enum TrackingMode
	{
		Stopped = 0,
		Started = 1,
		Idle = 2,
	}
}
