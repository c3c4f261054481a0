/*
 * Wraps a collection that raises CollectionChanged so it serves both as an observable source and
 * as an IList<T>. The base class turns collection and item property events into Changed events,
 * and the IList<T> members pass straight through to the wrapped list. Item positions are reported
 * only after EnableItemOrdinals is called; until then modified items carry -1 from the base
 * lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Listeners;

namespace C1.LiveLinq.Collections.Adapters
{
	internal class NotifyCollectionChangedToObservableAdapter<T> : NotifyCollectionObservableSource<T>, IList<T>
	{
		IList<T> _list;

		bool _provideItemOrdinals;

		public NotifyCollectionChangedToObservableAdapter(INotifyCollectionChanged source, PropertyChangeListener<T> itemListener)
			: base(source, itemListener)
		{
			// A source that is neither IList<T> nor IList makes the IList cast below throw.
			_list = source as IList<T>;
			if (_list == null)
			{
				_list = new ListAdapter<T>((IList)source);
			}
		}			

		#region implementation
		protected override int FindOrdinal(T item)
		{
			// The base class calls this for each item property change, so once enabled each change
			// costs a linear IndexOf search.
			if (_provideItemOrdinals)
			{
				return IndexOf(item);
			}
			return base.FindOrdinal(item);
		}

		public override bool SupportsItemOrdinals
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// This is one-way: no member clears the flag.
		/// </summary>
		public override void EnableItemOrdinals()
		{
			_provideItemOrdinals = true;
		}

		#endregion implementation


		#region IList<T> Members

		public int IndexOf(T item)
		{
			return _list.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			_list.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			_list.RemoveAt(index);
		}

		public T this[int index]
		{
			get
			{
				return (_list)[(index)];
			}
			set
			{
				(_list)[(index)] = value;
			}
		}

		#endregion

		#region ICollection<T> Members

		public void Add(T item)
		{
			_list.Add(item);
		}

		public void Clear()
		{
			_list.Clear();
		}

		public bool Contains(T item)
		{
			return _list.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_list.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return _list.Count; }
		}

		public bool IsReadOnly
		{
			get { return _list.IsReadOnly; }
		}

		public bool Remove(T item)
		{
			return _list.Remove(item);
		}
		#endregion
	}
}
