using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Indexing;

namespace C1.LiveLinq
{
	/// <summary>
	/// The result of OrderBy over an indexed source: its items sorted by one or more keys, read
	/// through an index on the first key when there is one. ThenBy and ThenByDescending add keys.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public sealed class Ordering<T> : IIndexedSource<T>
	{
		private readonly QuerySource<T> _source;
		private readonly OrderKey<T>[] _keys;
		private readonly OrderedSource<T> _query;

		private Ordering(QuerySource<T> source, OrderKey<T>[] keys)
		{
			_source = source;
			_keys = keys;
			_query = new OrderedSource<T>(source, keys);
		}

		internal static Ordering<T> Create<TKey>(QuerySource<T> source, Expression<Func<T, TKey>> keySelector, bool ascending)
		{
			Argument.NotNull(keySelector, "keySelector");
			return new Ordering<T>(source, new OrderKey<T>[] { new OrderKey<T, TKey>(keySelector, ascending) });
		}

		/// <summary>
		/// The query that sorts the items.
		/// </summary>
		internal QuerySource<T> Query
		{
			get { return _query; }
		}

		public Ordering<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return ThenBy(keySelector, true);
		}

		public Ordering<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return ThenBy(keySelector, false);
		}

		private Ordering<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
		{
			Argument.NotNull(keySelector, "keySelector");
			return new Ordering<T>(_source, _keys.Concat(new OrderKey<T>[] { new OrderKey<T, TKey>(keySelector, ascending) }).ToArray());
		}

		public ScannerCollection<T> Indexes
		{
			get { return _query.Indexes; }
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _query.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// Holds back the change notices of a collection between BeginUpdate and EndUpdate (++ and
	/// --, which nest), and sends them in order when the last update ends.
	/// </summary>
	internal sealed class NotificationDeferrer<T>
	{
		private readonly Action<SourceChangeEventArgs<T>> _send;
		private readonly List<SourceChangeEventArgs<T>> _queue = new List<SourceChangeEventArgs<T>>();
		private int _level;

		public NotificationDeferrer(Action<SourceChangeEventArgs<T>> send)
		{
			_send = send;
		}

		public bool IsUpdating
		{
			get { return _level > 0; }
		}

		public void QueueUpdate(SourceChangeEventArgs<T> e)
		{
			_queue.Add(e);
		}

		private void Release()
		{
			var queued = _queue.ToArray();
			_queue.Clear();
			foreach (var e in queued)
				_send(e);
		}

		public static NotificationDeferrer<T> operator ++(NotificationDeferrer<T> deferrer)
		{
			deferrer._level++;
			return deferrer;
		}

		public static NotificationDeferrer<T> operator --(NotificationDeferrer<T> deferrer)
		{
			if (deferrer._level == 0)
				throw new InvalidOperationException();
			if (--deferrer._level == 0)
				deferrer.Release();
			return deferrer;
		}
	}

	/// <summary>
	/// Batches the change notices of a collection: while a batch is open (++ opens one, --
	/// closes it, batches nest) notices are queued, and they are dispatched in order when the
	/// last batch closes.
	/// </summary>
	internal sealed class ChangeDispatcher<T>
	{
		private readonly Action<SourceChangeEventArgs<T>> _dispatch;
		private readonly Queue<SourceChangeEventArgs<T>> _queue = new Queue<SourceChangeEventArgs<T>>();
		private int _level;

		public ChangeDispatcher(Action<SourceChangeEventArgs<T>> dispatch)
		{
			_dispatch = dispatch;
		}

		public bool IsBatching
		{
			get { return _level > 0; }
		}

		public void Enqueue(SourceChangeEventArgs<T> args)
		{
			_queue.Enqueue(args);
		}

		public static ChangeDispatcher<T> operator ++(ChangeDispatcher<T> dispatcher)
		{
			dispatcher._level++;
			return dispatcher;
		}

		public static ChangeDispatcher<T> operator --(ChangeDispatcher<T> dispatcher)
		{
			if (dispatcher._level == 0)
				throw new InvalidOperationException();
			if (--dispatcher._level == 0)
			{
				while (dispatcher._queue.Count > 0)
					dispatcher._dispatch(dispatcher._queue.Dequeue());
			}
			return dispatcher;
		}
	}
}
