/*
 * Re-raises property changes of a set of items as ItemChanged, passing the changed item. The
 * constructor subscribes to the listener and immediately listens to every current item.
 * ApplyChange keeps the subscriptions in step with row changes, and a reset clears the listener
 * and listens again to the current item sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.LiveLinq.Listeners;

internal class ItemChangeTracker<T>
{
	private readonly IPropertyChangeListener<T> _listener;
	private readonly IEnumerable<T> _items;

	/// <summary>
	/// Starts with a no-op handler, so ItemChanged can be raised without a null check.
	/// </summary>
	public event Action<T> ItemChanged = item => { };

	public ItemChangeTracker(IEnumerable<T> items, IPropertyChangeListener<T> listener)
	{
		_items = items;
		_listener = listener;
		_listener.PropertyChanged += OnPropertyChanged;
		ResetAll();
	}

	private void StartListening(T item)
	{
		_listener.StartListening(item);
	}

	private void StopListening(T item)
	{
		_listener.StopListening(item);
	}

	private void Clear()
	{
		_listener.Clear();
	}

	private void ResetAll()
	{
		Clear();
		foreach (var item in _items)
			StartListening(item);
	}

	public void ApplyChange(ChangeRecord<T> change)
	{
		// The item comes from the change's row; a record without a row gives default(T), which the
		// null checks below skip.
		T item = change.Source == null ? default(T) : (T)change.Source.GetItemUntyped();

		switch (change.ChangeType)
		{
			case ChangeKind.Added2:
				if (item != null)
					StartListening(item);
				break;
			case ChangeKind.Removed2:
				if (item != null)
					StopListening(item);
				break;
			case ChangeKind.Replaced:
				// For a replacement, the old item stored in the record's value stops being tracked
				// and the row's new item starts being tracked.
				if (change.TypedValue != null)
					StopListening(change.TypedValue);
				if (item != null)
					StartListening(item);
				break;
			case ChangeKind.Reset2:
				ResetAll();
				break;
			default:
				break;
		}
	}

	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// The sender is assumed to be the tracked item itself and is cast to T.
		ItemChanged((T)sender);
	}
}
