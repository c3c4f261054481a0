/*
 * Keeps one change subscription per row on the annotation of the row's XML object, and routes each
 * notification to one shared handler along with the row. UnsubscribeAll detaches whatever remains.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews.Xml;

internal class SubscriptionManager<T> where T : XObject
{
    private readonly Action<Row<T>, NodeChangeArgs> _handler;
    /// <summary>
    /// Created on the first Subscribe call, so the unsubscribe methods must tolerate null.
    /// </summary>
    private Dictionary<Row<T>, Subscription> _subscriptions;

    public SubscriptionManager(Action<Row<T>, NodeChangeArgs> handler)
    {
        this._handler = handler;
    }

    public void Subscribe(Row<T> row)
    {
        if (this._subscriptions == null)
            this._subscriptions = new Dictionary<Row<T>, Subscription>();
        NodeViewState state = XmlExtensions.GetLiveAnnotation(row.Item);
        // The lambda captures row so the shared handler knows which row the change belongs to.
        ChangeSubscription<NodeChangeArgs> registration = state.Changes.Subscribe(new ChangeHandler<NodeChangeArgs>((sender, e) => this._handler(row, e)));
        // Dictionary.Add throws when the same row is subscribed twice without unsubscribing in
        // between.
        this._subscriptions.Add(row, new Subscription(state, registration));
    }

    public void Unsubscribe(Row<T> row)
    {
        if (this._subscriptions == null)
            return;
        Subscription subscription;
        if (this._subscriptions.TryGetValue(row, out subscription))
            subscription.View.Changes.Unsubscribe(subscription.Registration);
        this._subscriptions.Remove(row);
    }

    /// <summary>
    /// Detaches every registration and removes the dictionary entries.
    /// </summary>
    public void UnsubscribeAll()
    {
        if (this._subscriptions != null)
        {
            foreach (Subscription subscription in this._subscriptions.Values)
                subscription.View.Changes.Unsubscribe(subscription.Registration);
            this._subscriptions.Clear();
        }
    }

    /// <summary>
    /// Stores the annotation state alongside the registration, so the detach goes to the same
    /// Changes object that was subscribed.
    /// </summary>
    private struct Subscription
    {
        public readonly NodeViewState View;
        public readonly ChangeSubscription<NodeChangeArgs> Registration;

        public Subscription(NodeViewState view, ChangeSubscription<NodeChangeArgs> registration)
        {
            this.View = view;
            this.Registration = registration;
        }
    }
}
