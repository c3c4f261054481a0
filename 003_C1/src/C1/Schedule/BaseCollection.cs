using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace C1.Schedule
{
	/// <summary>
	/// The base of the schedule's collections: items are found by their id and by their index in
	/// bound data, and the collection knows its owner.
	/// </summary>
	public class BaseCollection<T> : Collection<T> where T : BasePersistableObject
	{
		private object _owner;
		private readonly ChangeTracker _changes = new ChangeTracker();
		private readonly ScheduleRowSync _rows = new ScheduleRowSync();

		/// <summary>
		/// Initializes a new instance with the given owner.
		/// </summary>
		public BaseCollection(object owner)
		{
			_changes.ClearAndStop();
			OwnerInternal = owner;
		}

		/// <summary>
		/// Gets or sets the object that owns the collection. When it is a <see cref="C1BindingSource"/>,
		/// changes are tracked while it is bound to a data source.
		/// </summary>
		internal object OwnerInternal
		{
			get { return _owner; }
			set
			{
				C1BindingSource source = _owner as C1BindingSource;
				if (source != null)
					source.ListChanged -= OnOwnerListChanged;
				_owner = value;
				source = _owner as C1BindingSource;
				if (source != null)
					source.ListChanged += OnOwnerListChanged;
			}
		}

		/// <summary>
		/// Gets the changes made since the bound data was last read.
		/// </summary>
		internal ChangeTracker Changes
		{
			get { return _changes; }
		}

		/// <summary>
		/// Gets the rows that mirror the items for the bound data.
		/// </summary>
		internal ScheduleRowSync Rows
		{
			get { return _rows; }
		}

		/// <summary>
		/// A reset of the owner's binding starts tracking when it has a data source and stops it
		/// otherwise; the rows are made again from the items.
		/// </summary>
		private void OnOwnerListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType != ListChangedType.Reset)
				return;
			if (((C1BindingSource)sender).DataSource == null)
				_changes.ClearAndStop();
			else
			{
				_changes.ClearChanges();
				_changes.SetStarted();
			}
			_rows.ResetRows(this);
			for (int i = 0; i < Count; i++)
				_rows.AssignCollectionItem(Items[i], _rows.GetRowAt(i));
		}

		private bool IsTracking
		{
			get { return _changes.Mode == ChangeTracker.TrackingMode.Started; }
		}

		/// <summary>
		/// Mirrors an insert, removal or replacement in the rows and records it.
		/// </summary>
		private void Track(ListChangedType type, int index, T item, ChangeTracker.ChangeKind kind)
		{
			if (!IsTracking)
				return;
			bool firstItemAdded;
			CollectionItemRow row = _rows.ApplyListChange(new ListChangedEventArgs(type, index), this, out firstItemAdded);
			if (kind != ChangeTracker.ChangeKind.Delete)
				_rows.AssignCollectionItem(item, row);
			ChangeTracker.ChangeEntry entry = _changes.FindByObject(item);
			if (entry == null)
			{
				if (_changes.IsBatching)
					_changes.AddDeferredChange(kind, item, row);
				else
					_changes.AddChange(kind, row, item);
			}
			else if (kind == ChangeTracker.ChangeKind.Delete && entry.Action == ChangeTracker.ChangeKind.Insert)
				_changes.RemoveChange(entry);
			else
			{
				if (kind == ChangeTracker.ChangeKind.Delete)
					entry.Action = kind;
				entry.Row = row;
			}
		}

		/// <summary>
		/// Records a change of an item for the bound data; a deferred change waits for the end of a
		/// batch. An item with a pending insert or update keeps that entry.
		/// </summary>
		internal void ProccessChanges(object sender, T item, bool deferred)
		{
			if (item == null || !IsTracking)
				return;
			int index = IndexOf(item);
			if (index < 0)
				return;
			CollectionItemRow row = _rows.GetRowAt(index);
			ChangeTracker.ChangeEntry entry = _changes.FindByObject(item);
			if (entry != null)
			{
				_changes.Relink(item, row);
				entry.IsDeferred |= deferred;
				return;
			}
			if (deferred)
				_changes.AddDeferredChange(ChangeTracker.ChangeKind.Update, item, row);
			else
				_changes.AddChange(ChangeTracker.ChangeKind.Update, row, item);
		}

		internal void ProccessChanges(object sender, T item)
		{
			ProccessChanges(sender, item, false);
		}

		/// <summary>
		/// Records the deletion of an item for the bound data; an item inserted since the data was
		/// read leaves no entry.
		/// </summary>
		internal void ProccessDeletion(object sender, T item)
		{
			if (item == null || !IsTracking)
				return;
			ChangeTracker.ChangeEntry entry = _changes.FindByObject(item);
			if (entry != null && entry.Action == ChangeTracker.ChangeKind.Insert)
				_changes.RemoveChange(entry);
			else if (entry != null)
				entry.Action = ChangeTracker.ChangeKind.Delete;
			else
				_changes.AddChange(ChangeTracker.ChangeKind.Delete, _rows.GetRowAt(IndexOf(item)), item);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Track(ListChangedType.ItemAdded, index, item, ChangeTracker.ChangeKind.Insert);
		}

		protected override void SetItem(int index, T item)
		{
			T old = Items[index];
			base.SetItem(index, item);
			ProccessDeletion(this, old);
			Track(ListChangedType.ItemChanged, index, item, ChangeTracker.ChangeKind.Update);
		}

		protected override void RemoveItem(int index)
		{
			T item = Items[index];
			base.RemoveItem(index);
			Track(ListChangedType.ItemDeleted, index, item, ChangeTracker.ChangeKind.Delete);
		}

		protected override void ClearItems()
		{
			while (Count > 0)
				RemoveItem(Count - 1);
		}

		/// <summary>
		/// Gets the item with the given id, or null.
		/// </summary>
		public T this[Guid id]
		{
			get
			{
				foreach (T item in Items)
				{
					if (item.Id == id)
						return item;
				}
				return null;
			}
		}

		/// <summary>
		/// Returns whether the collection holds an item with the given id.
		/// </summary>
		public bool Contains(Guid id)
		{
			return this[id] != null;
		}

		/// <summary>
		/// Returns whether the collection holds an item with the given index.
		/// </summary>
		public bool Contains(int index)
		{
			return GetByIndex(index) != null;
		}

		/// <summary>
		/// Gets the item with the given index (the key of bound data), or null.
		/// </summary>
		public T GetByIndex(int index)
		{
			foreach (T item in Items)
			{
				if (item.Index == index)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Adds a number of items, one after another.
		/// </summary>
		public virtual void AddRange(T[] items)
		{
			foreach (T item in items)
				Add(item);
		}
	}

	/// <summary>
	/// The collection of a lookup storage; it keeps itself as the owner of its items and raises
	/// <see cref="ItemChanged"/> when one of them changes.
	/// </summary>
	public class MappingCollectionBase<T> : BaseCollection<T>, IChangeListener where T : BaseObject, new()
	{
		/// <summary>
		/// Initializes a new instance of the collection.
		/// </summary>
		public MappingCollectionBase() : base(null)
		{
		}

		/// <summary>
		/// Occurs when an item of the collection changes.
		/// </summary>
		public event EventHandler ItemChanged;

		void IChangeListener.OnItemChanged(BasePersistableObject item)
		{
			if (ItemChanged != null)
				ItemChanged(item, EventArgs.Empty);
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			item.Owner = this;
		}

		protected override void SetItem(int index, T item)
		{
			Items[index].Owner = null;
			base.SetItem(index, item);
			item.Owner = this;
		}

		protected override void RemoveItem(int index)
		{
			Items[index].Owner = null;
			base.RemoveItem(index);
		}
	}

	/// <summary>
	/// The collection of appointment categories.
	/// </summary>
	public class CategoryCollection : MappingCollectionBase<Category>
	{
	}

	/// <summary>
	/// The collection of appointment labels.
	/// </summary>
	public class LabelCollection : MappingCollectionBase<Label>
	{
		/// <summary>
		/// The id of the label that stands for "no label"; iCalendar output leaves it out.
		/// </summary>
		public static readonly Guid NoneLabelId = Guid.Empty;
	}

	/// <summary>
	/// The collection of appointment resources.
	/// </summary>
	public class ResourceCollection : MappingCollectionBase<Resource>
	{
	}

	/// <summary>
	/// The collection of appointment statuses.
	/// </summary>
	public class StatusCollection : MappingCollectionBase<Status>
	{
	}

	/// <summary>
	/// The collection of contacts (linked contacts or owners).
	/// </summary>
	public class ContactCollection : MappingCollectionBase<Contact>
	{
	}
}
