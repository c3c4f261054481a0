/*
 * Connects a view to the one source view it reads. It tracks a read position in the source's
 * change log and hands out the change sets past it. Source change events and nested property
 * changes are posted through Trampoline.Current, not handled inline. Each posted change either
 * maintains the owner at once or, under deferred maintenance, is counted until a limit forces
 * maintenance. SetOwner must come before StartListening, and Dispose detaches the property
 * listeners and the deferred-maintenance handler.
 */
#pragma warning disable

using System;

using C1.LiveLinq.LiveViews;

using C1.LiveLinq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using C1.LiveLinq.Threading;

using C1.LiveLinq.Listeners;

internal class ViewArgument<T> : IEnumerable<Row<T>>, IViewArgument, IDisposable
{
	protected ViewImpl owner;

	private ChangeSubscription<ChangeRecord<T>> _maintainedBySourceLogs;
	private ViewImpl<T> _view;
	/// <summary>
	/// Last log entry already read. Null means no read has happened yet, or a Moved change dropped
	/// the position.
	/// </summary>
	private CacheEntry<T> _savedLogPosition;
	/// <summary>
	/// Under deferred maintenance, once more than this many changes have been counted since the
	/// last log read, the owner is maintained early.
	/// </summary>
	private const int EnoughChanges = 100;
	private EventHandler _deferredMaintenanceHandler;
	private bool _disposed;

	ViewImpl IViewArgument.Owner
	{
		get { return owner; }
	}

	/// <summary>
	/// The source view, under the names the operators read it by.
	/// </summary>
	public ViewImpl<T> View
	{
		get { return _view; }
	}

	public ViewImpl<T> Source
	{
		get { return _view; }
	}

	public ChangeSet<T> GetChanges(bool ordered)
	{
		return GetLog(ordered);
	}

	public Row<T> CreateItemUnpinned(ViewImpl.ItemAddingOutput output)
	{
		return AddNewItem(output);
	}

	public ViewImpl<T> View2
	{
		get { return _view; }
		private set { _view = value; }
	}
	public bool IsUpdateTarget
	{
		get { return View2.IsUpdateTarget; }
	}

	ViewImpl IViewArgument.View
	{
		get { return View2; }
	}

	/// <summary>
	/// True when no position is saved, when log entries exist past the saved one, or when the
	/// source reports pending source-log changes.
	/// </summary>
	public bool LogHasChanges
	{
		get
		{
			return _savedLogPosition == null
			  || _savedLogPosition.Next != null
			  || View2.SourceLogsHasChanges;
		}
	}

	public ViewArgument<T> CreateDestroyOrder()
	{
		return new ViewArgument<T>(View2.DestroyOrder());
	}

	/// <summary>
	/// Starts at -1 and is set to 0 by each advancing log read.
	/// </summary>
	private int _countSinceLastMaintenance = -1;
	private Dictionary<PropertyPath, IPropertyChangeListener<ViewRow>> _propertyChangeListeners = new Dictionary<PropertyPath, IPropertyChangeListener<ViewRow>>();

	public ViewArgument(ViewImpl<T> view)
	{
		View2 = view;
	}

	public void SetOwner(ViewImpl owner)
	{
		this.owner = owner;
	}

	private bool IsListeningToSources
	{
		get { return _maintainedBySourceLogs != null; }
	}

	/// <summary>
	/// Subscribes to the source's changes, attaches the registered property listeners through the
	/// reset sentinel, and watches the source's deferred-maintenance flag. The owner must already
	/// be set.
	/// </summary>
	public void StartListening()
	{
		_maintainedBySourceLogs = View2.ChangeEvents.Subscribe(new ChangeHandler<ChangeRecord<T>>(View_ChangeEvent));
		UpdatePropertyListeners(ChangeRecord<T>.ResetSentinel);

		_deferredMaintenanceHandler = View_DeferredMaintenance_SomethingChanged;
		View2.DeferredMaintenanceChanged += _deferredMaintenanceHandler;
		owner.UpdateDeferredMaintenance();
	}

	protected void ThrowIfDisposed()
	{
		if (IsDisposed)
			throw new ObjectDisposedException("View argument");
	}

	protected virtual bool IsDisposed { get { return _disposed; } }

	public void Dispose()
	{
		if (_disposed)
			return;
			
		_maintainedBySourceLogs = null;
		foreach (var propertyListener in _propertyChangeListeners.Values)
			propertyListener.Clear();
		_propertyChangeListeners.Clear();
		View2.DeferredMaintenanceChanged -= _deferredMaintenanceHandler;
		_deferredMaintenanceHandler = null;
		_disposed = true;
	}

	/// <summary>
	/// Registers one listener per nested property path. Empty paths are ignored. One-step paths
	/// ending in a value type or a string are ignored too, as a change to them arrives as a change
	/// of the item itself. Repeated requests for the same path are also ignored.
	/// </summary>
	public void RequestChangeNotificationsFor(PropertyPath nestedCollection)
	{
		if (nestedCollection.Length <= 0)
			return;

		// property of existing view having a value type, those cannot be changed
		if (nestedCollection.Length == 1 && nestedCollection.LastPropertyType.IsValueType) return;
		if (nestedCollection.Length == 1 && nestedCollection.LastPropertyType == typeof(string)) return;
		
		if (_propertyChangeListeners.ContainsKey(nestedCollection))
			return;
			
		// Prefixes the path with Row's "Value" property, so the listener watches the path below
		// each row's value.
		var rowPath = nestedCollection.Prepend(TypeInfo.GetProperties<Row<T>>()["Value"]);

		IPropertyChangeListener<ViewRow> listener = new DefaultPropertyChangeListener<ViewRow>(new PropertyPathListener(rowPath, 2, true));
		_propertyChangeListeners[nestedCollection] = listener;
		
		listener.PropertyChanged += Listener_PropertyChanged;
		
		// When the argument is already listening, rows that already exist get the new listener at
		// once. Later rows get it through UpdatePropertyListeners.
		if (IsListeningToSources)
		{
			foreach (var item in View2.AsRowSequence())
				listener.StartListening(item);
		}
	}

	private ChangeRecord<T> itemOrdinalAddingInformationIfPossible(object item)
	{
		var newItem = (Row<T>)item;
		int itemIndex = -1;
		// The index is looked up only when the source provides item ordinals. Otherwise it stays
		// -1.
		if (View2._provideItemOrdinals)
			itemIndex = View2.IndexOf(newItem);
		return ChangeRecord<T>.Create(newItem, itemIndex);
	}

	private void UpdatePropertyListeners(ChangeRecord<T> change)
	{
		switch (change.ChangeType)
		{
		case ChangeKind.None:
			foreach (var propertyListener in _propertyChangeListeners.Values)
				propertyListener.StartListening(change.Source);
			break;
		case ChangeKind.Removed:
			foreach (var propertyListener in _propertyChangeListeners.Values)
				propertyListener.StopListening(change.Source);
			break;
		// A move drops every listener and reattaches them to all rows of the maintained view, not
		// just the moved one.
		case ChangeKind.Moved:
			View2.Maintain(false);
			foreach (var propertyListener in _propertyChangeListeners.Values)
			{
				propertyListener.Clear();
				foreach (Row<T> row in View2)
					propertyListener.StartListening(row);
			}
			break;
		}
	}

	private void View_ChangeEvent(object sender, ChangeRecord<T> change)
	{
		Trampoline.Current.Post(new Action(() => NotifyLogChanges(change)));
	}

	private void NotifyLogChanges(ChangeRecord<T> change)
	{
		if (_disposed)
			return;

		// Without deferred maintenance every change maintains the owner at once. With deferred
		// maintenance, changes count only while a log position is saved.
		if (!owner.DeferredMaintenance)
			owner.Maintain(true);
		else if (_savedLogPosition != null)
		{
			// Clearing the position makes LogHasChanges report true. For example, once 101
			// removals have been counted since the last read, the next non-Move change calls
			// owner.Maintain(false).
			if (change.ChangeType == ChangeKind.Moved)
				_savedLogPosition = null;
			else if (_countSinceLastMaintenance > EnoughChanges)
				owner.Maintain(false);
			else if (change.ChangeType == ChangeKind.Removed)
				_countSinceLastMaintenance++;
		}

		UpdatePropertyListeners(change);
	}

	/// <summary>
	/// Reads and advances, so a second call returns null unless new entries were logged in between.
	/// </summary>
	public ChangeSet<T> GetLog(bool ordered)
	{
		return GetLogSince(ordered, true);
	}

	public ChangeSet<T> GetLogSince(bool ordered, bool advance)
	{
		ThrowIfDisposed();
		// Maintains the source first, so its pending changes are in the log before the read.
		View2.Maintain(false);
		// A saved position with no following entry means there is nothing new.
		if (_savedLogPosition != null && _savedLogPosition.Next == null)
			return null;
		CacheEntry<T> newPosition;
		var log = View2.Log.GetChangeSet(_savedLogPosition, ordered, out newPosition);
		// A read with advance false leaves both the position and the counter unchanged, so the
		// same changes can be read again.
		if (advance)
		{
			_savedLogPosition = newPosition;
			_countSinceLastMaintenance = 0;
		}
		return log;
	}

	/// <summary>
	/// Moves the read position to the log's head.
	/// </summary>
	public void ResetChangePointer()
	{
		_savedLogPosition = View2.Log.Head;
	}

	public IEnumerator<Row<T>> GetEnumerator()
	{
		return View2.GetEnumerator();
	}

	System.Collections.IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public ViewArgument<T> Clone()
	{
		return CloneFor(View2);
	}

	public ViewArgument<T> CloneFor(ViewImpl<T> view)
	{
		return CreateClone(view);
	}

	protected virtual ViewArgument<T> CreateClone(ViewImpl<T> view)
	{
		return new ViewArgument<T>(view);
	}

	public Row<T> AddNewItem(ViewImpl.ItemAddingOutput output)
	{
		return (Row<T>)View2.AddNewTakePrimary(output);
	}

	/// <summary>
	/// The row holds default(T) and this argument's source view.
	/// </summary>
	public Row<T> NewItem()
	{
		return new DataViewRow<T>(default(T), View2);
	}

	private static readonly bool printTrace = Trace.IsEnabledFor(typeof(ViewArgument<>));

	private void View_DeferredMaintenance_SomethingChanged(object sender, EventArgs e)
	{
		owner.UpdateDeferredMaintenance();
	}

	private void Listener_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		// Maintains the source before it checks membership, so Contains and IndexOf see current
		// rows. Changes from rows no longer in the view are dropped. Others are written into the
		// source log as records and then go through the same notification path as source changes.
		Trampoline.Current.Post(new Action(() =>
		{
			View2.Maintain(false);

			var change = itemOrdinalAddingInformationIfPossible(sender);

			if (!View2.Contains(change.Source))
				return;

			View2.Log.EnqueueRecord(change);
			NotifyLogChanges(change);
		}));
	}
}
