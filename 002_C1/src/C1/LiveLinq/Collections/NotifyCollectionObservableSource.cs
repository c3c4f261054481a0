/*
 * Turns CollectionChanged events and item property changes into SourceChangeEventArgs raised
 * through Changed. The constructor subscribes to the source and starts listening to every existing
 * item. Later additions start listening, removals stop it, and a reset rebuilds the whole listener
 * set from the current contents. Positions for modified items come from FindOrdinal, which is -1
 * here and can be overridden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.Collections
{
	internal class NotifyCollectionObservableSource<T> : IObservableSource<T>, IEnumerable<T>, IOriginalListProvider
	{
		internal readonly INotifyCollectionChanged source;
		readonly PropertyChangeListener<T> _itemListener;

		private Func<T> _initOverride;
		public object OriginalList { get { return source; } }

		public NotifyCollectionObservableSource(INotifyCollectionChanged source, PropertyChangeListener<T> itemListener)
		{
			Argument.NotNull(source, "source");

			source.CollectionChanged += OnCollectionChanged;
			this.source = source;
			// A null listener is replaced by the default one, so _itemListener is never null.
			_itemListener = itemListener ?? PropertyChangeListener<T>.CreateDefault();
			_itemListener.PropertyChanged += OnItemPropertyChanged;

			foreach (T item in (IEnumerable)source)
			{
				_itemListener.StartListening(item);
			}
		}

		#region implementation
		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Senders that are not T are ignored.
			if (sender is T)
			{
				T item = (T)sender;
				OnChanged(new SourceChangeEventArgs<T>(item, SourceChangeType.Modify, FindOrdinal(item)));
			}
		}
		/// <summary>
		/// -1 means the position is unknown.
		/// </summary>
		protected virtual int FindOrdinal(T item) { return -1; }
		private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// A Move action matches no case and raises nothing.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
				case NotifyCollectionChangedAction.Remove:
				case NotifyCollectionChangedAction.Replace:
					// For Replace, both lists are set, so old items are reported as removals
					// before the new ones are reported as additions.
					if (e.OldItems != null)
					{
						foreach (T oldItem in e.OldItems)
						{
							_itemListener.StopListening(oldItem);
							// Each removed item is reported at the same starting index, because
							// every later removal shifts into that slot; for example, removing two
							// items at index 3 reports 3 and 3.
							OnChanged(new SourceChangeEventArgs<T>(oldItem, SourceChangeType.Remove, e.OldStartingIndex));
						}
					}
					if (e.NewItems != null)
					{
						// Added items get consecutive positions; for example, two items added at
						// index 5 report 5 and 6.
						int ordinal = e.NewStartingIndex;
						foreach (T newItem in e.NewItems)
						{
							_itemListener.StartListening(newItem);
							OnChanged(new SourceChangeEventArgs<T>(newItem, SourceChangeType.Add, ordinal++));
						}
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// A reset carries no item lists, so listening is rebuilt by enumerating the
					// source as it now stands.
					_itemListener.Clear();
					foreach (T item in this)
					{
						_itemListener.StartListening(item);
					}
					OnChanged(SourceChangeEventArgs<T>.Reset);
					break;
			}
		}
		#endregion implementation

		#region IObservableSource<T> Members

		public event EventHandler<SourceChangeEventArgs<T>> Changed;
		private void OnChanged(SourceChangeEventArgs<T> e)
		{
			var handler = Changed;
			if (handler != null)
				handler(this, e);
		}

		public virtual void EnableItemOrdinals()
		{
		}

		public virtual bool SupportsItemOrdinals
		{
			get { return false; }
		}

	   public  bool IsDeletedStateAvailable
	   {
		   get { return true; }
	   }

	   public Func<T> CreateNew
	   {
		   get { return _initOverride; }
		   set { _initOverride = value; }
	   }

	   Func<T> IObservableSource<T>.CreateNew
	   {
		   get { return CreateNew; }
	   }
	   #endregion

		#region IEnumerable<T> Members

		public IEnumerator<T> GetEnumerator()
		{
			// Enumerates generically when the source allows it; otherwise Cast<T> throws on an
			// element that is not a T.
			return (source as IEnumerable<T> ?? ((IEnumerable)source).Cast<T>()).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)source).GetEnumerator();
		}

		#endregion
	}
}
