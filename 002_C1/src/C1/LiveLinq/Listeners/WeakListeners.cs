using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;

namespace C1.LiveLinq.Listeners.Weak
{
	/// <summary>
	/// Listens to one event of any number of sources without the sources keeping the listener
	/// alive: a source holds only a small forwarder, which reaches the listener through a weak
	/// reference and unsubscribes itself once the listener is gone.
	/// </summary>
	internal class WeakListener<TSource>
	{
		private readonly Action<TSource, Delegate> _add;
		private readonly Action<TSource, Delegate> _remove;
		private readonly Delegate _forwarder;
		private readonly Delegate _handler;
		private readonly List<TSource> _sources = new List<TSource>();

		/// <param name="add">Subscribes a delegate of the event's type to a source.</param>
		/// <param name="remove">Unsubscribes it.</param>
		/// <param name="handler">The handler, called with the source and the event arguments.</param>
		/// <param name="makeForwarder">Makes a delegate of the event's type from a plain
		/// (sender, args) callback.</param>
		internal WeakListener(Action<TSource, Delegate> add, Action<TSource, Delegate> remove, Delegate handler, Func<Action<object, object>, Delegate> makeForwarder)
		{
			_add = add;
			_remove = remove;
			_handler = handler;
			var self = new WeakReference(this);
			Delegate forwarder = null;
			forwarder = makeForwarder((sender, args) =>
			{
				var listener = (WeakListener<TSource>)self.Target;
				if (listener != null)
				{
					// DynamicInvoke wraps what the handler throws; the handler's own exception goes on.
					try
					{
						listener._handler.DynamicInvoke(sender, args);
					}
					catch (TargetInvocationException e)
					{
						System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
				}
				else if (sender is TSource)
					remove((TSource)sender, forwarder);
			});
			_forwarder = forwarder;
		}

		public void StartListening(TSource source)
		{
			if (source == null)
				return;
			_add(source, _forwarder);
			_sources.Add(source);
		}

		public void StopListening(TSource source)
		{
			if (source == null)
				return;
			if (_sources.Remove(source))
				_remove(source, _forwarder);
		}

		public void Clear()
		{
			foreach (var source in _sources)
				_remove(source, _forwarder);
			_sources.Clear();
		}
	}

	/// <summary>
	/// A weak listener to an event whose handler takes (object sender, TArgs e).
	/// </summary>
	internal class EventWeakListener<TSource> : WeakListener<TSource>
	{
		internal EventWeakListener(Action<TSource, Delegate> add, Action<TSource, Delegate> remove, Delegate handler, Func<Action<object, object>, Delegate> makeForwarder)
			: base(add, remove, handler, makeForwarder)
		{
		}
	}

	/// <summary>
	/// Makes weak listeners for events.
	/// </summary>
	internal static class EventWeakListener
	{
		/// <summary>
		/// Makes a weak listener to a given event for a handler.
		/// </summary>
		public delegate EventWeakListener<TSource> Factory<TSource, TArgs>(EventHandler<TArgs> handler) where TArgs : EventArgs;

		/// <summary>
		/// A listener to an event given by add and remove actions, for event handlers of type
		/// THandler made from an EventHandler&lt;TArgs&gt; by convert.
		/// </summary>
		public static EventWeakListener<TSource> Create<TSource, THandler, TArgs>(Action<TSource, THandler> add, Action<TSource, THandler> remove,
			EventHandler<TArgs> handler, Func<EventHandler<TArgs>, THandler> convert) where TArgs : EventArgs
		{
			return new EventWeakListener<TSource>(
				(source, h) => add(source, (THandler)(object)h),
				(source, h) => remove(source, (THandler)(object)h),
				handler,
				callback => (Delegate)(object)convert((sender, args) => callback(sender, args)));
		}

		/// <summary>
		/// A factory of listeners to the event of the source type with the given name.
		/// </summary>
		public static Factory<TSource, TArgs> Prepare<TSource, TArgs>(string eventName) where TArgs : EventArgs
		{
			return Prepare<TSource, TArgs>(typeof(TSource).GetEvent(eventName));
		}

		public static Factory<TSource, TArgs> Prepare<TSource, TArgs>(EventInfo eventInfo) where TArgs : EventArgs
		{
			var invoke = typeof(ForwardingTarget<TArgs>).GetMethod("Invoke");
			return handler => new EventWeakListener<TSource>(
				(source, h) => eventInfo.AddEventHandler(source, h),
				(source, h) => eventInfo.RemoveEventHandler(source, h),
				handler,
				callback => Delegate.CreateDelegate(eventInfo.EventHandlerType, new ForwardingTarget<TArgs>(callback), invoke));
		}

		public static EventWeakListener<INotifyPropertyChanged> NotifyPropertyChanged(EventHandler<PropertyChangedEventArgs> handler)
		{
			return Create<INotifyPropertyChanged, PropertyChangedEventHandler, PropertyChangedEventArgs>(
				(s, h) => s.PropertyChanged += h, (s, h) => s.PropertyChanged -= h, handler, h => new PropertyChangedEventHandler(h));
		}

		/// <summary>
		/// Listeners to IBindingList.ListChanged.
		/// </summary>
		public static readonly Factory<IBindingList, ListChangedEventArgs> BindingListChanged =
			handler => Create<IBindingList, ListChangedEventHandler, ListChangedEventArgs>(
				(s, h) => s.ListChanged += h, (s, h) => s.ListChanged -= h, handler, h => new ListChangedEventHandler(h));

		private sealed class ForwardingTarget<TArgs>
		{
			private readonly Action<object, object> _callback;

			public ForwardingTarget(Action<object, object> callback)
			{
				_callback = callback;
			}

			public void Invoke(object sender, TArgs e)
			{
				_callback(sender, e);
			}
		}
	}

	/// <summary>
	/// Keeps the weak listeners that one subscriber starts, so they can all be stopped at once.
	/// </summary>
	internal sealed class EventWeakListenerManager
	{
		private readonly List<Action> _stops = new List<Action>();
		private readonly List<object> _listeners = new List<object>();

		private void Keep<TSource>(WeakListener<TSource> listener, TSource source)
		{
			listener.StartListening(source);
			_listeners.Add(listener);
			_stops.Add(() => listener.StopListening(source));
		}

		public void StartListening<TSource, TArgs>(TSource source, EventWeakListener.Factory<TSource, TArgs> factory, EventHandler<TArgs> handler) where TArgs : EventArgs
		{
			Keep(factory(handler), source);
		}

		public void StartListening<TSource, THandler, TArgs>(TSource source, Action<TSource, THandler> add, Action<TSource, THandler> remove,
			EventHandler<TArgs> handler, Func<EventHandler<TArgs>, THandler> convert) where TArgs : EventArgs
		{
			Keep(EventWeakListener.Create(add, remove, handler, convert), source);
		}

		public void OnObservableSourceChanged<T>(IObservableSource<T> source, EventHandler<SourceChangeEventArgs<T>> handler)
		{
			StartListening<IObservableSource<T>, EventHandler<SourceChangeEventArgs<T>>, SourceChangeEventArgs<T>>(
				source, (s, h) => s.Changed += h, (s, h) => s.Changed -= h, handler, h => h);
		}

		public void OnCollectionChanged(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler)
		{
			StartListening<INotifyCollectionChanged, NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
				source, (s, h) => s.CollectionChanged += h, (s, h) => s.CollectionChanged -= h,
				handler, h => new NotifyCollectionChangedEventHandler(h));
		}

		/// <summary>
		/// Stops every listener started through this manager.
		/// </summary>
		public void Clear()
		{
			foreach (var stop in _stops)
				stop();
			_stops.Clear();
			_listeners.Clear();
		}
	}
}
