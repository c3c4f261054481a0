using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Collections;

namespace C1.LiveLinq
{
	internal abstract partial class ProjectedViewBase<TSource, TTarget>
	{
		/// <summary>
		/// The items as the collection holds them.
		/// </summary>
		protected abstract ICollection<TTarget> Items { get; }

		/// <summary>
		/// The item that stands for a source item: the one being added through this collection,
		/// if it is that one, otherwise a new one.
		/// </summary>
		protected TTarget CreateTarget(TSource item)
		{
			TTarget pending;
			if (pendingChanges.TryTake(item, toSource, out pending))
				return pending;
			return toView(item);
		}

		protected bool IsTargetOf(TTarget target, TSource item)
		{
			return EqualityComparer<TSource>.Default.Equals(toSource(target), item);
		}
	}

	/// <summary>
	/// Remembers the item that is being added or removed through a projected collection, so that
	/// the source's change notice for it maps back to that same item.
	/// </summary>
	internal sealed class PendingChangeTracker<T>
	{
		private bool _hasItem;
		private T _item;
		private int _ordinal;

		/// <summary>
		/// Starts a change of the item at the ordinal (-1 when unknown).
		/// </summary>
		public void Begin(T item, int ordinal)
		{
			_item = item;
			_ordinal = ordinal;
			_hasItem = true;
		}

		/// <summary>
		/// Ends the change.
		/// </summary>
		public void End()
		{
			_item = default(T);
			_hasItem = false;
		}

		public int Ordinal
		{
			get { return _hasItem ? _ordinal : -1; }
		}

		internal bool TryTake<TSource>(TSource source, Func<T, TSource> toSource, out T item)
		{
			item = _item;
			if (!_hasItem || !EqualityComparer<TSource>.Default.Equals(toSource(_item), source))
				return false;
			_hasItem = false;
			return true;
		}
	}

	/// <summary>
	/// The items of an observable source projected one by one and kept in a list, in the order
	/// of the source when the order is preserved (new items at the source's ordinal), else in
	/// arrival order.
	/// </summary>
	internal class MaterializedList<TSource, TTarget> : ProjectedViewBase<TSource, TTarget>, IList<TTarget>
	{
		private readonly List<TTarget> _items = new List<TTarget>();
		private readonly ViewOrderMode _order;
		private readonly bool _disposeSource;

		public MaterializedList(IObservableSource<TSource> source, Func<TSource, TTarget> convert, Func<TTarget, TSource> convertBack, ViewOrderMode order, bool disposeSource = false)
			: base(source, convert, convertBack, true)
		{
			_order = order;
			_disposeSource = disposeSource;
			IsSynchronized = true;
		}

		/// <summary>
		/// Whether the list is filled at once on creation (true) or when Initialize is called.
		/// </summary>
		public bool IsSynchronized { get; set; }

		protected override ICollection<TTarget> Items
		{
			get { return _items; }
		}

		public override ViewOrderMode Order
		{
			get { return _order; }
		}

		public override bool SupportsItemOrdinals
		{
			get { return true; }
		}

		public TTarget this[int ordinal]
		{
			get { return _items[ordinal]; }
		}

		/// <summary>
		/// The list follows its source: positions are set by the source, so writing by position
		/// is not supported; items are added and removed through the source (Add/Remove).
		/// </summary>
		TTarget IList<TTarget>.this[int index]
		{
			get { return _items[index]; }
			set { throw new NotSupportedException(); }
		}

		void IList<TTarget>.Insert(int index, TTarget item)
		{
			throw new NotSupportedException();
		}

		void IList<TTarget>.RemoveAt(int index)
		{
			Remove(_items[index]);
		}

		public int IndexOf(TTarget item)
		{
			return _items.IndexOf(item);
		}

		private bool KeepsSourceOrder
		{
			get { return _order != null; }
		}

		protected override void RebuildCore()
		{
			_items.Clear();
			foreach (var item in source)
				_items.Add(toView(item));
		}

		protected override void ProcessAdded(TSource item, int ordinal)
		{
			var target = CreateTarget(item);
			if (!KeepsSourceOrder || ordinal < 0 || ordinal > _items.Count)
				ordinal = _items.Count;
			_items.Insert(ordinal, target);
			RaiseChanged(new SourceChangeEventArgs<TTarget>(target, SourceChangeType.Add, ordinal));
		}

		protected override void ProcessRemoved(TSource item, int ordinal)
		{
			if (ordinal < 0 || ordinal >= _items.Count || !IsTargetOf(_items[ordinal], item))
				ordinal = _items.FindIndex(x => IsTargetOf(x, item));
			if (ordinal < 0)
				return;
			var target = _items[ordinal];
			_items.RemoveAt(ordinal);
			RaiseChanged(new SourceChangeEventArgs<TTarget>(target, SourceChangeType.Remove, ordinal));
		}

		protected override SourceChangeEventArgs<TTarget> CreateChangeArgs(TSource item, SourceChangeType changeType, int ordinal)
		{
			if (ordinal < 0 || ordinal >= _items.Count || !IsTargetOf(_items[ordinal], item))
				ordinal = _items.FindIndex(x => IsTargetOf(x, item));
			var target = ordinal >= 0 ? _items[ordinal] : toView(item);
			return new SourceChangeEventArgs<TTarget>(target, changeType, ordinal);
		}

		protected override bool TryFindOrdinalCore(TSource item, ref int ordinal)
		{
			ordinal = _items.FindIndex(x => IsTargetOf(x, item));
			return ordinal >= 0;
		}

		internal override bool ContainsSource(TSource item)
		{
			return _items.Exists(x => IsTargetOf(x, item));
		}
	}

	/// <summary>
	/// The items of an observable source projected one by one, in no particular order: each
	/// source item has its projected item, found again by the source item.
	/// </summary>
	internal class DataView<TSource, TTarget> : ProjectedViewBase<TSource, TTarget>
	{
		private readonly Dictionary<TSource, TTarget> _bySource = new Dictionary<TSource, TTarget>();
		private readonly List<TTarget> _items = new List<TTarget>();
		private readonly bool _disposeSource;

		public DataView(IObservableSource<TSource> source, Func<TSource, TTarget> convert, Func<TTarget, TSource> convertBack, bool disposeSource = false)
			: base(source, convert, convertBack, false)
		{
			_disposeSource = disposeSource;
		}

		protected override ICollection<TTarget> Items
		{
			get { return _items; }
		}

		public override ViewOrderMode Order
		{
			get { return null; }
		}

		public override bool SupportsItemOrdinals
		{
			get { return false; }
		}

		protected override void RebuildCore()
		{
			_items.Clear();
			_bySource.Clear();
			foreach (var item in source)
				AddTarget(item, toView(item));
		}

		private void AddTarget(TSource item, TTarget target)
		{
			if (item != null && !_bySource.ContainsKey(item))
				_bySource.Add(item, target);
			_items.Add(target);
		}

		protected override void ProcessAdded(TSource item, int ordinal)
		{
			var target = CreateTarget(item);
			AddTarget(item, target);
			RaiseChanged(new SourceChangeEventArgs<TTarget>(target, SourceChangeType.Add, -1));
		}

		protected override void ProcessRemoved(TSource item, int ordinal)
		{
			TTarget target;
			if (!_bySource.TryGetValue(item, out target))
				return;
			_bySource.Remove(item);
			_items.Remove(target);
			RaiseChanged(new SourceChangeEventArgs<TTarget>(target, SourceChangeType.Remove, -1));
		}

		protected override SourceChangeEventArgs<TTarget> CreateChangeArgs(TSource item, SourceChangeType changeType, int ordinal)
		{
			TTarget target;
			if (!_bySource.TryGetValue(item, out target))
				target = toView(item);
			return new SourceChangeEventArgs<TTarget>(target, changeType, -1);
		}

		internal override bool ContainsSource(TSource item)
		{
			return item != null && _bySource.ContainsKey(item);
		}
	}

	/// <summary>
	/// Whether a source can tell that an item has been deleted (as data rows can).
	/// </summary>
	internal static class DeletedState<T>
	{
		public static bool IsAvailable(IObservableSource<T> source)
		{
			return source != null && source.IsDeletedStateAvailable;
		}

		public static bool IsDeletedStateSupported()
		{
			return DeletedStateHelper<T>.IsAvailable();
		}

		public static bool IsDeletedStateSupported(IObservableSource<T> source)
		{
			return IsAvailable(source);
		}

	}
}
