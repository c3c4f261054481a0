using System;
using System.Collections.Generic;
using C1.Schedule;

internal class ChangeTracker
{
	public ChangeEntry AddChange(ChangeKind unit, CollectionItemRow row, BasePersistableObject item)
	{
		if (unit == ChangeKind.None)
			return null;
		
		ChangeEntry val = new ChangeEntry();
		val.IsDeferred = false;
		val.Action = unit;
		val.Item = item;
		val.Row = row;
		_items.Add(val);
		return val;
	}

	public ChangeEntry AddDeferredChange(ChangeKind unit, BasePersistableObject item, CollectionItemRow row)
	{
		if (unit == ChangeKind.None)
			return null;

		ChangeEntry val = new ChangeEntry();
		val.IsDeferred = true;
		val.Action = unit;
		val.Item = item;
		val.Row = row;
		_items.Add(val);
		return val;
	}

	public void Relink(BasePersistableObject item, CollectionItemRow row)
	{
		if (item == null || row == null)
			return;

		int ind1 = -1;
		int ind2 = -1;
		
		for (int i = 0; i < _items.Count && (ind1 < 0 || ind2 < 0); ++i)
		{
			ChangeEntry val = _items[i];
			if (ind1 < 0 && val.Item == item)
				ind1 = i;
			if (ind2 < 0 && val.Row == row)
				ind2 = i;
		}

		if (ind1 != ind2)
		{
			if (ind1 >= 0)
			{
				_items[ind1].Row = row;
				if (ind2 >= 0)
					_items.RemoveAt(ind2);
			}
			else if (ind2 >= 0)
				_items[ind2].Item = item;
		}
	}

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
		_incChanges++;
	}

	public bool EndBatch()
	{
		if (_incChanges > 0)
			_incChanges--;
		return (_incChanges == 0);
	}

	public bool IsBatching
	{
		get { return _incChanges > 0; }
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
		get { return _mapState; }
	}
	public void ClearAndStop()
	{
		_items.Clear();
		_mapState = TrackingMode.Stopped;
	}
	public void SetStarted()
	{
		_mapState = TrackingMode.Started;
	}
	public void SetIdle()
	{
		_mapState = TrackingMode.Idle;
	}

	#region Private

	private List<ChangeEntry> _items
	{
		get { return items; }
	}
	private readonly List<ChangeEntry> items = new List<ChangeEntry>();
	private TrackingMode _mapState = TrackingMode.Idle;
	private int _incChanges;
	#endregion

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
		None = 4,
	}

	public enum TrackingMode
	{
		Stopped = 0,
		Started = 1,
		Idle = 2,
	}
}
