/*
 * Presents an IObservableSource<T> as a list through ListAdapter, which receives the source cast
 * to IList. All the observable members forward to the wrapped source. Subscriptions to Changed go
 * straight to that source, so the adapter holds no handlers of its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Collections.Adapters;


internal class ListSourceAdapter<T> : ListAdapter<T>, IObservableSource<T>
{
	readonly IObservableSource<T> _observableSource;

	internal ListSourceAdapter(IObservableSource<T> observableSource) : base(observableSource as IList)
	{
		_observableSource = observableSource;
	}
	#region IObservableSource<T> Members
	public event EventHandler<SourceChangeEventArgs<T>> Changed
	{
		add { _observableSource.Changed += value; }
		remove { _observableSource.Changed -= value; }
	}

	public void EnableItemOrdinals()
	{
		_observableSource.EnableItemOrdinals();
	}

	public bool SupportsItemOrdinals
	{
		get { return _observableSource.SupportsItemOrdinals; }
	}
	
	public  bool IsDeletedStateAvailable
	{
		// Availability is decided by DeletedState for the wrapped source.
		get { return DeletedState<T>.IsAvailable(_observableSource); }
	}

	public Func<T> CreateNew
	{
	   get { return _observableSource.CreateNew; }
	}

	#endregion
}
