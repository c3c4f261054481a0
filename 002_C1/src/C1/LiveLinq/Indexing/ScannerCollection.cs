using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

namespace C1.LiveLinq.Indexing
{
	/// <summary>
	/// The scanners (indexes) over a source, found by their key selector. Queries look here for
	/// an index on the key they filter, join or order by, and add one when AutoAdd allows it.
	/// </summary>
	/// <typeparam name="T">The type of the source items.</typeparam>
	/// <summary>
	/// A listener added to or removed from an index collection.
	/// </summary>
	internal enum IndexEvent
	{
		Add,
		Remove
	}

	internal sealed class ListenerCountChangedEventArgs : EventArgs
	{
		public ListenerCountChangedEventArgs(IndexEvent element, Delegate listener)
		{
			Element = element;
			DelegateToIncrease = listener;
		}

		public IndexEvent Element { get; private set; }

		public Delegate DelegateToIncrease { get; private set; }
	}

	public abstract class ScannerCollection<T> : IEnumerable<IIndexScanner<T>>, IIndexRemover<T>
	{
		/// <summary>
		/// Counts the changes of the collection; a query that planned with an older version plans
		/// again.
		/// </summary>
		internal int version;

		internal ScannerCollection()
		{
			AutoAdd = true;
		}

		/// <summary>
		/// A collection with no scanners, for sources that have no indexes.
		/// </summary>
		internal static readonly ScannerCollection<T> Empty = new EmptyScanners();

		/// <summary>
		/// The version of the collection, changed whenever an index is added, removed or changes.
		/// </summary>
		public int Version
		{
			get { return version; }
		}

		/// <summary>
		/// Whether queries may create the indexes they need.
		/// </summary>
		public bool AutoAdd { get; set; }

		internal virtual bool IsKeyed
		{
			get { return false; }
		}

		internal virtual bool IsLive
		{
			get { return false; }
		}

		private EventHandler<IndexChangeEventArgs<T>> _changed;

		/// <summary>
		/// Raised when an index is added, removed or changes. Its subscribers count as listeners
		/// of the indexed view (see ExternalListenerCountChanged).
		/// </summary>
		internal event EventHandler<IndexChangeEventArgs<T>> Changed
		{
			add
			{
				_changed += value;
				OnExternalListenerCountChanged(IndexEvent.Add, value);
			}
			remove
			{
				_changed -= value;
				OnExternalListenerCountChanged(IndexEvent.Remove, value);
			}
		}

		internal event EventHandler<ListenerCountChangedEventArgs> ExternalListenerCountChanged;

		private void OnExternalListenerCountChanged(IndexEvent kind, Delegate listener)
		{
			var handler = ExternalListenerCountChanged;
			if (handler != null && listener != null)
				handler(this, new ListenerCountChangedEventArgs(kind, listener));
		}

		internal void OnChanged(IndexChangeEventArgs<T> e)
		{
			var handler = _changed;
			if (handler != null)
				handler(this, e);
		}

		internal void OnCommonChanged(IndexDefinition<T> definition, IndexState state)
		{
			OnChanged(new IndexChangeEventArgs<T>(state, definition));
		}

		#region Abstract members
		public abstract int Count { get; }

		public abstract IEnumerator<IIndexScanner<T>> GetEnumerator();

		public abstract bool Remove(LambdaExpression keySelector);

		public abstract void Clear();

		internal abstract bool RemoveDefinition(IndexDefinition<T> definition);

		internal abstract IIndexScanner<T> FindScanner(LambdaExpression keySelector);

		internal abstract bool ContainsScanner(IIndexScanner<T> scanner);

		internal abstract IIndexScanner<T, TKey> GetOrCreateScanner<TKey>(Function<T, TKey> keySelector, bool keyIsUnique, bool onlyOnce,
			IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated);
		#endregion

		#region Finding and adding
		public IIndexScanner<T> Find(LambdaExpression keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			return FindScanner(keySelector);
		}

		public IIndexScanner<T, TKey> Find<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return Find((LambdaExpression)keySelector) as IIndexScanner<T, TKey>;
		}

		/// <summary>
		/// The scanner on the key, created if there is none and autoAdd allows it; null otherwise.
		/// </summary>
		internal IIndexScanner<T, TKey> FindScanner<TKey>(Function<T, TKey> keySelector, bool autoAdd)
		{
			var scanner = FindScanner(keySelector.Expression) as IIndexScanner<T, TKey>;
			if (scanner == null && autoAdd)
			{
				bool wasCreated;
				scanner = GetOrCreateScanner(keySelector, false, false, IndexingAlgorithm.RedBlackTree, CultureInfo.CurrentCulture, out wasCreated);
			}
			return scanner;
		}

		/// <summary>
		/// Adds an index on a key selector whose key type is known only at run time.
		/// </summary>
		public IIndexScanner<T> Add(LambdaExpression keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			var method = typeof(ScannerCollection<T>).GetMethods()
				.First(m => m.Name == "Add" && m.IsGenericMethodDefinition && m.GetParameters().Length == 1)
				.MakeGenericMethod(keySelector.Body.Type);
			return (IIndexScanner<T>)method.Invoke(this, new object[] { keySelector });
		}

		public IIndexScanner<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return Add(keySelector, false);
		}

		public IIndexScanner<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique)
		{
			Argument.NotNull(keySelector, "keySelector");
			bool wasCreated;
			return GetOrCreateScanner(keySelector.ToFunc(), keyIsUnique, false, IndexingAlgorithm.RedBlackTree, CultureInfo.CurrentCulture, out wasCreated);
		}
		#endregion

		#region Collection members
		public bool Contains(IIndexScanner<T> scanner)
		{
			return ContainsScanner(scanner);
		}

		public void Add(IIndexScanner<T> scanner)
		{
			throw new NotSupportedException();
		}

		public bool Remove(IndexDefinition<T> definition)
		{
			return RemoveDefinition(definition);
		}

		public void CopyTo(IIndexScanner<T>[] array, int arrayIndex)
		{
			foreach (var scanner in this)
				array[arrayIndex++] = scanner;
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		private sealed class EmptyScanners : ScannerCollection<T>
		{
			public EmptyScanners()
			{
				AutoAdd = false;
			}

			public override int Count
			{
				get { return 0; }
			}

			public override IEnumerator<IIndexScanner<T>> GetEnumerator()
			{
				return Enumerable.Empty<IIndexScanner<T>>().GetEnumerator();
			}

			public override bool Remove(LambdaExpression keySelector)
			{
				return false;
			}

			public override void Clear()
			{
			}

			internal override bool RemoveDefinition(IndexDefinition<T> definition)
			{
				return false;
			}

			internal override IIndexScanner<T> FindScanner(LambdaExpression keySelector)
			{
				return null;
			}

			internal override bool ContainsScanner(IIndexScanner<T> scanner)
			{
				return false;
			}

			internal override IIndexScanner<T, TKey> GetOrCreateScanner<TKey>(Function<T, TKey> keySelector, bool keyIsUnique, bool onlyOnce,
				IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated)
			{
				wasCreated = false;
				return null;
			}
		}
	}
}
