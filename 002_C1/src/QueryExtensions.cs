/*
 * Adapts a ViewImpl<T> to IObservableSource in three shapes: typed rows, untyped ViewRows and bare
 * item values. The shared base can subscribe once to the view's ChangeEvents and hands each change
 * record to Dispatch. Dispatch passes the current Changed handlers to the subclass's RaiseChanged,
 * which turns the record into event arguments of the exposed item type. Each subclass enumerates
 * the view's AsRowSequence and yields either rows or their items; the non-generic enumerator goes
 * to the view directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal abstract class ViewSourceBase<TItem, T> : IObservableSource<TItem>, IEnumerable<TItem>
{
	protected readonly ViewImpl<T> view;
	private ChangeSubscription<ChangeRecord<T>> _changeHandler;
	private EventHandler<SourceChangeEventArgs<TItem>> _changed;

	protected abstract void RaiseChanged(EventHandler<SourceChangeEventArgs<TItem>> handler, ChangeRecord<T> change);

	public abstract IEnumerator<TItem> GetEnumerator();

	protected ViewSourceBase(ViewImpl<T> view, bool wantChanges)
	{
		this.view = view;
		if (wantChanges)
			AddChangeListener();
	}

	private void AddChangeListener()
	{
		// Guards against subscribing the view more than once.
		if (_changeHandler != null)
			return;

		_changeHandler = view.ChangeEvents.Subscribe(new ChangeHandler<ChangeRecord<T>>(OnViewChanged));
	}

	#region IObservableSource<T> implementation

	public event EventHandler<SourceChangeEventArgs<TItem>> Changed
	{
		add
		{
			EventHandler<SourceChangeEventArgs<TItem>> added;
			do
			{
				added = _changed;
				var newAdd = (EventHandler<SourceChangeEventArgs<TItem>>)Delegate.Combine(added, value);
				if (Interlocked.CompareExchange(ref _changed, newAdd, added) == added)
					break;
			} while (true);
		}
		remove
		{
			EventHandler<SourceChangeEventArgs<TItem>> added;
			do
			{
				added = _changed;
				var newAdd = (EventHandler<SourceChangeEventArgs<TItem>>)Delegate.Remove(added, value);
				if (Interlocked.CompareExchange(ref _changed, newAdd, added) == added)
					break;
			} while (true);
		}
	}

	/// <summary>
	/// Passes the handler list as it stands at this moment, which may be null; each subclass
	/// decides how to raise with it.
	/// </summary>
	public void Dispatch(ChangeRecord<T> data)
	{
		RaiseChanged(_changed, data);
	}

	public void RaiseReset()
	{
		// The reset sentinel goes through the same dispatch path as any other change.
		Dispatch(ChangeRecord<T>.ResetSentinel);
	}
	#endregion

	public void EnableItemOrdinals()
	{
		view.EnableItemOrdinals();
	}
	public bool SupportsItemOrdinals
	{
		get { return view.SupportsItemOrdinals; }
	}
	public bool IsDeletedStateAvailable
	{
		get { return view.IsDeletedStateAvailable; }
	}
	/// <summary>
	/// Always null: these sources offer no way to create items.
	/// </summary>
	public Func<TItem> CreateNew
	{
		get { return null; }
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		// Uses the view's own enumerator rather than the typed GetEnumerator override.
		return ((IEnumerable)view).GetEnumerator();
	}

	private void OnViewChanged(object sender, ChangeRecord<T> change)
	{
		Dispatch(change);
	}
}

/// <summary>
/// Exposes the typed rows of a view as IObservableSource.
/// </summary>
internal sealed class TypedRowSource<T> : ViewSourceBase<Row<T>, T>
{
	public TypedRowSource(ViewImpl<T> view, bool wantChanges)
		: base(view, wantChanges)
	{
	}

	protected override void RaiseChanged(EventHandler<SourceChangeEventArgs<Row<T>>> handler, ChangeRecord<T> change)
	{
		if (handler != null)
			handler(this, change.ToItemEventArgs());
	}

	public override IEnumerator<Row<T>> GetEnumerator()
	{
		// Each element of AsRowSequence is cast to Row<T>, so a row of any other type would throw
		// InvalidCastException.
		foreach (Row<T> row in view.AsRowSequence())
			yield return row;
	}
}

/// <summary>
/// Exposes the rows of a view as IObservableSource.
/// </summary>
internal sealed class ViewRowSource<T> : ViewSourceBase<ViewRow, T>
{
	public ViewRowSource(ViewImpl<T> view, bool wantChanges)
		: base(view, wantChanges)
	{
	}

	protected override void RaiseChanged(EventHandler<SourceChangeEventArgs<ViewRow>> handler, ChangeRecord<T> change)
	{
		if (handler != null)
			handler(this, change.ToViewRowEventArgs());
	}

	public override IEnumerator<ViewRow> GetEnumerator()
	{
		foreach (ViewRow row in view.AsRowSequence())
			yield return row;
	}
}

/// <summary>
/// Exposes the item values of a view as IObservableSource.
/// </summary>
internal sealed class ValueSource<T> : ViewSourceBase<T, T>
{
	public ValueSource(ViewImpl<T> view, bool wantChanges)
		: base(view, wantChanges)
	{
	}

	protected override void RaiseChanged(EventHandler<SourceChangeEventArgs<T>> handler, ChangeRecord<T> change)
	{
		change.RaiseChanged(this, handler);
	}

	public override IEnumerator<T> GetEnumerator()
	{
		// Yields each row's Item, in AsRowSequence order.
		foreach (Row<T> row in view.AsRowSequence())
			yield return row.Item;
	}
}
