using System.Collections.Generic;

/// <summary>
/// A handler registered with a ChangeEventSource; the same instance unsubscribes it.
/// </summary>
internal class ChangeSubscription<T>
{
	public ChangeHandler<T> Handler;
}

/// <summary>
/// Sends changes to the handlers subscribed to it, in subscription order. Handlers may subscribe
/// or unsubscribe while a change is sent; that takes effect from the next change.
/// </summary>
internal class ChangeEventSource<T>
{
	private readonly object _sender;
	private readonly List<ChangeSubscription<T>> _subscriptions = new List<ChangeSubscription<T>>();

	public ChangeEventSource(object sender)
	{
		_sender = sender;
	}

	public bool HasSubscribers
	{
		get { return _subscriptions.Count > 0; }
	}

	public void Add(ChangeSubscription<T> subscription)
	{
		_subscriptions.Add(subscription);
	}

	public ChangeSubscription<T> Subscribe(ChangeHandler<T> handler)
	{
		var subscription = new ChangeSubscription<T> { Handler = handler };
		Add(subscription);
		return subscription;
	}

	public void Unsubscribe(ChangeSubscription<T> subscription)
	{
		_subscriptions.Remove(subscription);
	}

	public void Send(T change)
	{
		foreach (var subscription in _subscriptions.ToArray())
		{
			if (subscription.Handler != null)
				subscription.Handler(_sender, change);
		}
	}

}
