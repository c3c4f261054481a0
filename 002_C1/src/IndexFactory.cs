/*
 * Builds key indexes over a sequence of items and keeps them in step with change notifications
 * from the source. CreateIndex picks the index kind and builds it. BuildIndex then attaches a
 * SourceChangeSubscriber that passes each source event to the index's ApplyChange. IndexScanBase
 * is a red-black tree whose nodes are buckets of items sharing one key. It keeps a map from each
 * item to the key it was filed under, so that modify and remove events can find the old bucket.
 * Queries and joins wrap node enumerations of that tree in query or join objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Listeners.Weak;

internal partial class IndexFactory<T>
{
	/// <summary>
	/// Chooses the index kind: unique indexes get UniqueIndex; non-unique ones get either hash-set
	/// buckets (EnumerableIndex) or buckets keyed by the source's own item hash (ObservableIndex).
	/// The index is built before it is returned.
	/// </summary>
	private static IndexBase<TKey> CreateIndex<TKey>(
		Function<T, TKey> keySelector, IEnumerable<T> source, bool unique, CultureInfo locale)
	{
		// A null locale falls back to the culture current at the time of this call, not at query
		// time.
		locale = locale ?? CultureInfo.CurrentCulture;

		IndexBase<TKey> index;

		if (unique)
			index = new UniqueIndex<TKey>(keySelector, source, locale);
		else
		{
			var hashable = source as IHashable<T>;
			// ObservableIndex is chosen only when the source implements IHashable and reports
			// IsEmpty as true; a source without IHashable, or one reporting false, gets
			// EnumerableIndex.
			if (hashable == null || !hashable.IsEmpty)
				index = new EnumerableIndex<TKey>(keySelector, source, locale);
			else
				index = new ObservableIndex<TKey>(keySelector, source, hashable, locale);
		}

		// Build runs here, so the caller receives an index already filled from the source.
		index.Build();

		return index;
	}

	public static Index<T, TKey> BuildIndex<TKey>(
		IObservableSource<T> source, Function<T, TKey> keySelector, bool unique, CultureInfo locale)
	{
		Argument.NotNull(keySelector, "keySelector");
		Argument.NotNull(source, "source");

		// CreateIndex builds the index before the subscriber below is created and starts
		// listening.
		var index = CreateIndex(keySelector, source, unique, locale);

		// Storing the subscriber on the index ties the subscriber's lifetime to the index, since
		// the registration goes through a weak-listener manager.
		index.storage =
			new SourceChangeSubscriber<TKey>(source, index);

		return index;
	}

	/// <summary>
	/// Connects one observable source to one index and passes its change events on.
	/// </summary>
	private class SourceChangeSubscriber<TKey> : ScannerBase
	{
		readonly IndexBase<TKey> index;
		readonly IObservableSource<T> source;
		/// <summary>
		/// Each subscriber owns its own listener manager, used once in the constructor.
		/// </summary>
		readonly EventWeakListenerManager listenerManager = new EventWeakListenerManager();

		public SourceChangeSubscriber(IObservableSource<T> source, IndexBase<TKey> index)
		{
			this.index = index;
			this.source = source;

			// Subscription starts as soon as the subscriber is constructed, so no separate start
			// call is needed.
			listenerManager.OnObservableSourceChanged(source, OnSourceChanged);
		}

		void OnSourceChanged(object sender, SourceChangeEventArgs<T> e)
		{
			// Every change type other than Reset must carry a non-null item or a
			// NotSupportedException is thrown; Reset passes even with a null item because the
			// index then rebuilds from its item list.
			if (!(e.ChangeType == SourceChangeType.Reset || e.Item != null))
				throw new NotSupportedException(EMIndexing.GetIndexOfEmptyNotSupported);

			index.ApplyChange(e.Item, e.ChangeType);
		}
	}

	/// <summary>
	/// Non-unique index whose buckets hold items in a HashSet, so items within one key are told
	/// apart by their default equality.
	/// </summary>
	private sealed class EnumerableIndex<T1> : IndexBase<T1>
	{
		public EnumerableIndex(Function<T, T1> keySelector, IEnumerable<T> source, CultureInfo locale)
			: base(keySelector, false, source, locale)
		{
		}

		public override IndexScanBase<TKey> CreateSubindex<TKey>(IKeyedIndex<TKey> definition, IIndexQuery query)
		{
			// The subindex node is created for the subindex's own key type TKey, which may differ
			// from this index's key type T1.
			return new EnumerableIndex<TKey>.EnumerableIndexNode(definition, query);
		}

		private sealed class EnumerableIndexNode : IndexScanBase<T1>
		{
			public EnumerableIndexNode(IKeyedIndex<T1> definition, IIndexQuery query)
				: base(definition, query)
			{
			}

			protected override TreeNode<T1> CreateNode(T1 key, T item)
			{
				return new HashBucket(key, this);
			}

			/// <summary>
			/// The bucket's first item is recorded only when the bucket is empty, so GetSingleItem
			/// returns the earliest item still present. Adding an item equal to one already in the
			/// bucket throws NotSupportedException.
			/// </summary>
			protected override void AddItem(IndexBucket value, T item)
			{
				var bucket = value as HashBucket;
				if (bucket.items.Count == 0)
					bucket.firstItem = item;

				if (!bucket.items.Add(item))
					throw new NotSupportedException(
						StringExtensions.InvariantFormat(EMIndexing.DuplicateItem, item));
			}

			/// <summary>
			/// Returns false when the item is not in this bucket, and the bucket is left unchanged.
			/// If the removed item was the recorded first item, another remaining item takes its
			/// place. For example, with {a, b} and a recorded first, removing a makes the set's
			/// first enumerated item, b, the new first item. Removing the last item leaves
			/// default(T).
			/// </summary>
			protected override bool RemoveItem(IndexBucket value, T item, T1 key)
			{
				var bucket = value as HashBucket;
				if (!bucket.items.Remove(item))
					return false;

				if (bucket.items.Comparer.Equals(bucket.firstItem, item))
					bucket.firstItem = bucket.items.FirstOrDefault();

				return true;
			}

			private sealed class HashBucket : IndexBucket
			{
				/// <summary>
				/// Kept public and non-readonly because CopyFrom replaces it with another bucket's
				/// set.
				/// </summary>
				public HashSet<T> items;
				internal T firstItem;

				public override IEnumerator<T> GetEnumerator()
				{
					return items.GetEnumerator();
				}

				public override int ItemCount
				{
					get { return items.Count; }
				}

				public HashBucket(T1 key, EnumerableIndexNode owner)
					: base(key, owner)
				{
					items = new HashSet<T>();
				}

				/// <summary>
				/// Takes over the other bucket's set by reference, so both buckets share one
				/// HashSet afterwards.
				/// </summary>
				public override void CopyFrom(TreeNode<T1> node)
				{
					var other = node as HashBucket;

					base.CopyFrom(node);

					items = other.items;
					firstItem = other.firstItem;
				}

				/// <summary>
				/// Returns the recorded first item rather than enumerating the set, so the result
				/// is stable while that item stays in the bucket.
				/// </summary>
				public override T GetSingleItem()
				{
					return firstItem;
				}
			}
		}
	}

	/// <summary>
	/// Non-unique index whose buckets key their items by the integer the source's IHashable
	/// computes for each item. It is also the IKeyResolver handed to its subindex nodes.
	/// </summary>
	private sealed class ObservableIndex<T1> : IndexBase<T1>, IKeyResolver
	{
		private readonly IHashable<T> source;

		public ObservableIndex(Function<T, T1> keySelector, IEnumerable<T> items, IHashable<T> source, CultureInfo locale)
			: base(keySelector, false, items, locale)
		{
			this.source = source;
		}

		public override IndexScanBase<TKey> CreateSubindex<TKey>(IKeyedIndex<TKey> definition, IIndexQuery query)
		{
			return new ObservableIndex<TKey>.ObservableIndexNode(definition, this, query);
		}

		/// <summary>
		/// Any exception from the source's hash computation is rethrown as
		/// InvalidOperationException, with the original kept as the inner exception.
		/// </summary>
		public int GetKey(T item)
		{
			try
			{
				return source.ComputeHash(item);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(EMIndexing.HashComputationFailed, ex);
			}
		}

		private sealed class ObservableIndexNode : IndexScanBase<T1>
		{
			private readonly IKeyResolver keyResolver;

			public ObservableIndexNode(IKeyedIndex<T1> definition, IKeyResolver keyResolver, IIndexQuery query)
				: base(definition, query)
			{
				this.keyResolver = keyResolver;
			}

			protected override TreeNode<T1> CreateNode(T1 key, T item)
			{
				return new DictionaryBucket(key, this);
			}

			/// <summary>
			/// Items are stored under the source-computed hash, so two distinct items with the same
			/// hash in one bucket count as duplicates. For example, if x and y both hash to 7,
			/// Dictionary.Add throws ArgumentException for y, and that is reported as
			/// NotSupportedException.
			/// </summary>
			protected override void AddItem(IndexBucket value, T item)
			{
				var bucket = value as DictionaryBucket;
				if (bucket.items.Count == 0)
					bucket.firstItem = item;

				int hash = keyResolver.GetKey(item);
				try
				{
					bucket.items.Add(hash, item);
				}
				catch (ArgumentException)
				{
					throw new NotSupportedException(
						StringExtensions.InvariantFormat(EMIndexing.DuplicateItem, item));
				}
			}

			/// <summary>
			/// Removal goes by hash alone: any item whose hash matches an entry removes that entry.
			/// When the removed item was the recorded first item, the first remaining dictionary
			/// value replaces it, or default(T) when none is left.
			/// </summary>
			protected override bool RemoveItem(IndexBucket value, T item, T1 key)
			{
				var bucket = value as DictionaryBucket;
				int hash = keyResolver.GetKey(item);
				if (!bucket.items.Remove(hash))
					return false;

				if (EqualityComparer<T>.Default.Equals(bucket.firstItem, item))
					bucket.firstItem = bucket.items.Values.FirstOrDefault();

				return true;
			}

			private sealed class DictionaryBucket : IndexBucket
			{
				/// <summary>
				/// Keyed by the source-computed hash, not by the index key. The index key is the
				/// same for every item in one bucket.
				/// </summary>
				public Dictionary<int, T> items;
				public T firstItem;

				public override IEnumerator<T> GetEnumerator()
				{
					return items.Values.GetEnumerator();
				}

				public override int ItemCount
				{
					get { return items.Count; }
				}

				public DictionaryBucket(T1 key, IndexScanBase<T1> owner)
					: base(key, owner)
				{
					items = new Dictionary<int, T>();
				}

				/// <summary>
				/// Shares the other bucket's dictionary by reference rather than copying its
				/// entries.
				/// </summary>
				public override void CopyFrom(TreeNode<T1> node)
				{
					var other = (DictionaryBucket)node;

					base.CopyFrom(node);

					items = other.items;
					firstItem = other.firstItem;
				}

				public override T GetSingleItem()
				{
					return firstItem;
				}
			}
		}
	}

	private abstract partial class IndexScanBase<TKey> : RedBlackTreeBase<TKey, T>, IJoinableIndex<T, TKey>, IIndexScanner<T, TKey>, IIndexScanner<T>, IIndexListener, IEnumerable<T>, IEnumerable, IValidatable
	{
		/// <summary>
		/// XOR of the hash codes of every key that currently has a tree node. Adding and later
		/// removing a key node toggles the same value, so the result depends only on which keys are
		/// present. For example, keys hashing to 5 and 3 give 6, and removing the 5 key gives 6 ^ 5
		/// = 3.
		/// </summary>
		private int hashChecksum;
		public readonly IKeyedIndex<TKey> ParentRoot;
		private readonly IIndexQuery scannerLink;
		/// <summary>
		/// Maps each indexed item to the key it was filed under. UpdateItem and RemoveEntry need
		/// the old key because the key selector may already return a new one. Dictionary.Add
		/// requires each item to appear only once.
		/// </summary>
		private Dictionary<T, TKey> items = new Dictionary<T, TKey>();

		protected abstract void AddItem(IndexBucket value, T item);

		protected abstract bool RemoveItem(IndexBucket value, T item, TKey key);

		/// <summary>
		/// The tree is ordered by the parent definition's key comparer.
		/// </summary>
		protected IndexScanBase(IKeyedIndex<TKey> parentRoot, IIndexQuery scannerLink)
			: base(parentRoot.Comparer)
		{
			ParentRoot = parentRoot;
			this.scannerLink = scannerLink;
		}

		#region Joins

		public IEnumerable<TResult> Join<TSource, TResult>(
			IIndexScanner<TSource, TKey> secondIndex,
			Func<T, TSource, TResult> resultSelector,
			JoinOperator joinOperator)
		{
			Argument.NotNull(secondIndex, "secondIndex");
			Argument.NotNull(resultSelector, "resultSelector");
			var options = new JoinSpec<T, TSource, TResult>(resultSelector, joinOperator);
			return Join<TSource, TResult>(secondIndex, options);
		}

		/// <summary>
		/// An inner join against another tree scan walks both trees through JoinScan. If the second
		/// side is an IndexBase, its Root scan is used. In every other case the second side is
		/// enumerated with All and joined through its key selector, in the requested order only
		/// when its algorithm is sorted, otherwise unordered.
		/// </summary>
		public IOrderedSequence<TResult> Join<TSource, TResult>(IIndexScanner<TSource, TKey> second, JoinSpec<T, TSource, TResult> options)
		{
			if (options.Operator == JoinOperator.Inner)
			{
				// String keys compare by locale, so the tree-walk join needs both sides to share a
				// locale; keys of other types skip this check.
				if (typeof(TKey) != typeof(string) || ParentRoot.Locale == second.Definition.Locale)
				{
					var baseIndex = second as IndexFactory<TSource>.IndexBase<TKey>;
					if (baseIndex != null)
						second = baseIndex.Root;

					var scan = second as IndexFactory<TSource>.IndexScanBase<TKey>;
					if (scan != null)
						return new JoinScan<TSource, TResult>(this, scan, options);
				}
			}

			Order order = second.Definition.Algorithm.IsSorted ? options.Order : Order.Unordered;
			return Join<TSource, TResult>(second.All(order), ScannerExtensions.ToDefinitionFunction<TSource, TKey>(second), options);
		}

		public IEnumerable<TResult> GroupJoin<TSource, TResult>(
			IIndexScanner<TSource, TKey> second, Func<T, IEnumerable<TSource>, TResult> resultSelector)
		{
			Argument.NotNull(second, "source");
			Argument.NotNull(resultSelector, "resultSelector");
			var options = new JoinSpec<T, IEnumerable<TSource>, TResult>(resultSelector);
			return GroupJoin<TSource, TResult>(second, options);
		}

		public IOrderedSequence<TResult> GroupJoin<TSource, TResult>(IIndexScanner<TSource, TKey> second, JoinSpec<T, IEnumerable<TSource>, TResult> options)
		{
			// Only inner group joins are accepted here; other operators throw
			// NotSupportedException.
			Argument.ThrowIf(!options.IsValid, "options");
			if (options.Operator != JoinOperator.Inner)
				throw new NotSupportedException(EMIndexing.UseLookupToGroupCoIndexedIndices);

			if (typeof(TKey) != typeof(string) || ParentRoot.Locale == second.Definition.Locale)
			{
				var baseIndex = second as IndexFactory<TSource>.IndexBase<TKey>;
				if (baseIndex != null)
					return new OrderedJoinScan<TSource, TResult>(this, baseIndex.Root, options);

				var scan = second as IndexFactory<TSource>.IndexScanBase<TKey>;
				if (scan != null)
					return new OrderedJoinScan<TSource, TResult>(this, scan, options);
			}

			// Falls back to a sequence group join over the second side's items, keyed by its
			// definition's key selector.
			return GroupJoin<TSource, TResult>(second.All(options.Order), ScannerExtensions.ToDefinitionFunction<TSource, TKey>(second), options);
		}

		public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> second, Func<T2, TKey> keySelector,
			Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			Argument.NotNull(second, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			return GroupJoin<T2, TResult>(second, Lambda.ToFunc<T2, TKey>(keySelector), new JoinSpec<T, IEnumerable<T2>, TResult>(resultSelector));
		}

		public IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> second, Function<T2, TKey> keySelector,
			JoinSpec<T, IEnumerable<T2>, TResult> options)
		{
			// The sequence side is scanned and each element's key is looked up in this index.
			return new ConstantScan<T2, TResult>(second, keySelector, this, options);
		}

		public IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> second, Func<T2, TKey> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator joinOperator)
		{
			Argument.NotNull(second, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			var options = new JoinSpec<T, T2, TResult>(resultSelector, joinOperator);
			return Join<T2, TResult>(second, Lambda.ToFunc<T2, TKey>(keySelector), options);
		}

		public IOrderedSequence<TResult> Join<T2, TResult>(IEnumerable<T2> second, Function<T2, TKey> keySelector,
			JoinSpec<T, T2, TResult> options)
		{
			// Inner joins use EnumerableJoin. Other operators use ExpressionJoin, which receives
			// the key selector converted through Lambda<Func<T2, TKey>> to a plain delegate.
			if (options.Operator == JoinOperator.Inner)
				return new EnumerableJoin<T2, TResult>(second, keySelector, this, options);
			return new ExpressionJoin<T2, TResult>(this, second, (Func<T2, TKey>)(Lambda<Func<T2, TKey>>)keySelector, options);
		}

		public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> second, Func<T2, TKey> keySelector,
			Func<IEnumerable<T>, T2, TResult> resultSelector)
		{
			Argument.NotNull(second, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			return GroupJoin<T2, TResult>(second, Lambda.ToFunc<T2, TKey>(keySelector), new JoinSpec<IEnumerable<T>, T2, TResult>(resultSelector));
		}

		public IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> second, Function<T2, TKey> keySelector, JoinSpec<IEnumerable<T>, T2, TResult> options)
		{
			// Groups index items per element of the sequence; only the inner operator is accepted.
			if (options.Operator != JoinOperator.Inner)
				throw new NotSupportedException(EMIndexing.UseLookupToGroupCoIndexedIndices);
			return new EnumerableSelfGroupJoin<T2, TResult>(second, keySelector, this, options);
		}

		#endregion

		/// <summary>
		/// Iterative in-order traversal with an explicit stack, so the array comes out in ascending
		/// key order. For example, root 5 with children 3 and 8: push 5 and 3, pop 3, pop 5 and
		/// push 8, pop 8, giving [3, 5, 8]. An empty tree returns the shared EmptyLeaves array.
		/// </summary>
		protected IndexBucket[] FlattenNodes()
		{
			if (Root == null)
				return EmptyLeaves;

			// Count is the number of tree nodes (distinct keys), which equals the number of
			// buckets written below.
			var nodes = new IndexBucket[Count];
			var pending = new Stack<IndexBucket>();

			for (var node = (IndexBucket)Root; node != null; node = (IndexBucket)node.Left)
				pending.Push(node);

			int position = 0;
			while (pending.Count > 0)
			{
				var current = pending.Pop();
				nodes[position++] = current;

				for (var node = (IndexBucket)current.Right; node != null; node = (IndexBucket)node.Left)
					pending.Push(node);
			}

			return nodes;
		}

		#region IIndexScanner<T> Members

		/// <summary>
		/// The untyped scanner members convert each object key to TKey with ConvertTo and then call
		/// the typed overloads.
		/// </summary>
		IndexQuery<T> IIndexScanner<T>.Find(object key)
		{
			return Find(IndexedQueryExtensions.ConvertTo<TKey>(key));
		}

		IndexQuery<T> IIndexScanner<T>.FindKeys(IEnumerable keys, Order order)
		{
			Argument.NotNull(keys, "keys");
			return FindKeys(IndexedQueryExtensions.AsTypedSequence<TKey>(keys), order);
		}

		IndexQuery<T> IIndexScanner<T>.FindGreater(object key, bool length, Order order)
		{
			// The flag is passed through unchanged, and no direction test is applied.
			return FindGreater(IndexedQueryExtensions.ConvertTo<TKey>(key), length, null, order);
		}

		IndexQuery<T> IIndexScanner<T>.FindLess(object key, bool length, Order order)
		{
			return FindLess(IndexedQueryExtensions.ConvertTo<TKey>(key), length, null, order);
		}

		IndexQuery<T> IIndexScanner<T>.FindBetween(object key1, bool exclusive1, object key2, bool exclusive2, Order order)
		{
			return FindBetween(IndexedQueryExtensions.ConvertTo<TKey>(key1), exclusive1, IndexedQueryExtensions.ConvertTo<TKey>(key2), exclusive2, null, order);
		}

		/// <summary>
		/// Adapts an object-returning selector into a TKey-returning one through
		/// KeySelectorAdapter.Project, so the typed join overloads can be reused.
		/// </summary>
		private static Func<TSource, TKey> ToKeySelector<TSource>(Func<TSource, object> keySelector)
		{
			return new KeySelectorAdapter<TSource> { Projection = keySelector }.Project;
		}

		IEnumerable<TResult> IIndexScanner<T>.Join<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector,
			Func<T, T2, TResult> resultSelector, JoinOperator joinOperator)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			return Join<T2, TResult>(source, ToKeySelector<T2>(keySelector), resultSelector, joinOperator);
		}

		IEnumerable<TResult> IIndexScanner<T>.Join<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator joinOperator)
		{
			Argument.NotNull(resultSelector, "resultSelector");
			Argument.NotNull(source, "source");
			// The cast throws InvalidCastException when the other scanner's key type is not TKey.
			var src = (IIndexScanner<T2, TKey>)source;
			return Join<T2, TResult>(src, resultSelector, joinOperator);
		}

		IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(
			IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(resultSelector, "resultSelector");
			var src = (IIndexScanner<T2, TKey>)source;
			return GroupJoin<T2, TResult>(src, resultSelector);
		}

		IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(
			IEnumerable<T2> source, Func<T2, object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			return GroupJoin<T2, TResult>(source, ToKeySelector<T2>(keySelector), resultSelector);
		}

		IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(
			IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(resultSelector, "resultSelector");

			return GroupJoin<T2, TResult>(source, ToKeySelector<T2>(keySelector), resultSelector);
		}

		bool IIndexScanner<T>.ContainsKey(object key)
		{
			// A key is present when the tree has a node for it; the bucket's contents are not
			// checked.
			return FindNode(IndexedQueryExtensions.ConvertTo<TKey>(key)) != null;
		}
		#endregion

		public IEnumerator<T> GetEnumerator()
		{
			// Enumerates every item in every bucket of this tree.
			return new AllEntriesIterator(0) { Owner = this };
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#region Query interface

		private IndexQuery<T, TKey> CreateQuery(IEnumerable<TreeNode<TKey>> nodes, Order sortOrder)
		{
			return new MultiKeyIndex(this, nodes, sortOrder);
		}

		public IndexQuery<T, TKey> All(Order order)
		{
			return CreateQuery(EnumerateOrdered(order), order);
		}

		IndexQuery<T> IIndexScanner<T>.All(Order order)
		{
			return All(order);
		}

		public IEnumerable<TKey> Keys(Order order)
		{
			return new KeysIterator(-2) { Owner = this, SortOrder = order };
		}

		public IndexQuery<T, TKey> Find(TKey key)
		{
			return new KeyQuery(this, key);
		}

		/// <summary>
		/// Returns default(T) when no bucket exists for the key, otherwise that bucket's single
		/// item.
		/// </summary>
		public T GetItem(TKey key)
		{
			var bucket = FindNode(key) as IndexBucket;
			return bucket == null ? default(T) : bucket.GetSingleItem();
		}

		public IndexQuery<T, TKey> FindKeys(IEnumerable<TKey> keys, Order order)
		{
			Argument.NotNull(keys, "keys");
			return CreateQuery(EnumerateKeyNodes(keys, order), order);
		}

		public IEnumerable<TreeNode<TKey>> EnumerateKeyNodes(IEnumerable<TKey> keys, Order order)
		{
			return new KeyNodesIterator(-2) { Owner = this, Source = keys, SortOrder = order };
		}

		public IndexQuery<T, string> FindStartingWith(string value, Func<string, bool> directionTest, Order order)
		{
			Argument.NotNull(value, "value");
			// The cast through object succeeds only when TKey is string; any other key type throws
			// InvalidOperationException.
			var stringIndex = (object)this as IndexScanBase<string>;

			if (stringIndex == null)
				throw new InvalidOperationException(EMIndexing.QueriesWorkOnOnlyStringIndices);

			return stringIndex.CreateQuery(CreateStartsWithNodes(stringIndex, value, directionTest, order), order);
		}

		private static IEnumerable<TreeNode<string>> CreateStartsWithNodes(IndexScanBase<string> index, string value, Func<string, bool> directionTest, Order order)
		{
			// Picks a prefix iterator by order; any value other than the three listed throws
			// ArgumentOutOfRangeException.
			switch (order)
			{
				case Order.Unordered:
					return StartsWithUnordered(index, value, directionTest);
				case Order.Ascending:
					return StartsWithAscending(index, value, directionTest);
				case Order.Descending:
					return StartsWithDescending(index, value, directionTest);
				default:
					throw new ArgumentOutOfRangeException("order");
			}
		}

		private static IEnumerable<TreeNode<string>> StartsWithAscending(IndexScanBase<string> index, string value, Func<string, bool> directionTest)
		{
			return new AscendingPrefixIterator(-2) { Source = index, Prefix = value, Filter = directionTest };
		}

		private static IEnumerable<TreeNode<string>> StartsWithDescending(IndexScanBase<string> index, string value, Func<string, bool> directionTest)
		{
			return new DescendingPrefixIterator(-2) { Source = index, Prefix = value, Filter = directionTest };
		}

		private static IEnumerable<TreeNode<string>> StartsWithUnordered(IndexScanBase<string> index, string value, Func<string, bool> directionTest)
		{
			return new PrefixTreeEnumerator(-2) { Source = index, Prefix = value, Filter = directionTest };
		}

		/// <summary>
		/// A node whose key starts with the value, compared case-insensitively under the locale,
		/// counts as a match (0). Otherwise the locale's ordinary comparison decides the direction.
		/// For example, with prefix "ab", node "Abc" gives 0 and node "b" gives a positive result.
		/// </summary>
		private static int CompareToPrefix(CompareInfo localeComparer, TreeNode<string> node, string value)
		{
			if (localeComparer.IsPrefix(node.Key4, value, CompareOptions.IgnoreCase))
				return 0;
			return localeComparer.Compare(node.Key4, value);
		}

		public IndexQuery<T, TKey> FindGreater(TKey key, bool length, Func<TKey, bool> directionTest, Order order)
		{
			return CreateQuery(
				EnumerateAbove(key, length, directionTest, order),
				order);
		}

		public IndexQuery<T, TKey> FindLess(TKey key, bool length, Func<TKey, bool> directionTest, Order order)
		{
			return
				CreateQuery(
					EnumerateBelow(key, length, directionTest, order), order);
		}

		public IndexQuery<T, TKey> FindBetween(TKey key1, bool exclusive1, TKey key2, bool exclusive2, Func<TKey, bool> directionTest, Order order)
		{
			return CreateQuery(EnumerateRange(key1, exclusive1, key2, exclusive2, directionTest, order), order);
		}

		/// <summary>
		/// Returns the root bucket's item; a red-black root is not necessarily the smallest key.
		/// </summary>
		public T GetFirstItem()
		{
			return (Root as IndexBucket).GetSingleItem();
		}
		#endregion

		#region Index properties

		public int HashChecksum
		{
			get { return hashChecksum; }
			private set { hashChecksum = value; }
		}

		IIndexScanner<T> IIndexScanner<T>.ParentScanner
		{
			get { return scannerLink.Scanner; }
		}

		public IndexDefinition<T> Definition
		{
			get { return ParentRoot as IndexDefinition<T>; }
		}

		/// <summary>
		/// Counts distinct keys (tree nodes); ItemCount below counts the items across all buckets.
		/// </summary>
		int IIndexScanner<T>.KeyCount
		{
			get { return Count; }
		}

		private static IEqualityComparer<TKey> DefaultComparer
		{
			get { return EqualityComparer<TKey>.Default; }
		}

		public int ItemCount
		{
			get { return items.Count; }
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		#endregion

		#region Change tracking

		private TKey ComputeKey(T item)
		{
			// The key selector runs through CallSafe instead of being invoked directly.
			return LiveLinqExtensions.CallSafe<T, TKey>(ParentRoot.KeySelector.AsDelegate(), item);
		}

		/// <summary>
		/// Clears the tree, the item-to-key map and the checksum, then reinserts every item from
		/// the parent index, so all three are recomputed together.
		/// </summary>
		public void Rebuild()
		{
			var index = (IndexBase<TKey>)ParentRoot;

			Clear();
			items.Clear();
			HashChecksum = 0;

			foreach (T item in index.Items)
				Insert(item);
		}

		public void ApplyChange(T item, SourceChangeType changeType)
		{
			// Change types not listed here are ignored, since the switch has no default branch.
			switch (changeType)
			{
				case SourceChangeType.Add:
					Insert(item);
					break;
				case SourceChangeType.Modify:
					UpdateItem(item);
					break;
				case SourceChangeType.Remove:
					RemoveEntry(item);
					break;
				case SourceChangeType.Reset:
					Rebuild();
					break;
			}
		}

		private IndexBucket Insert(T item)
		{
			return InsertWithKey(item, ComputeKey(item));
		}

		/// <summary>
		/// Finds or creates the node for the key, adds the item to its bucket and passes an Add to
		/// any subindexes of that bucket. The item is then recorded under its key. The checksum
		/// changes only when a new key node was created.
		/// </summary>
		private IndexBucket InsertWithKey(T item, TKey key)
		{
			bool isNodeNew;
			var bucket = (IndexBucket)FindOrAdd(key, out isNodeNew);
			AddItem(bucket, item);
			if (bucket.HasSubindexes)
			{
				foreach (IIndexListener listener in bucket.Subindexes)
				{
					listener.ApplyChange(item, SourceChangeType.Add);
				}
			}

			items.Add(item, key);
			if (isNodeNew)
				HashChecksum ^= DefaultComparer.GetHashCode(key);

			return bucket;
		}

		private IndexBucket UpdateItem(T item)
		{
			TKey existingKey;

			if (!items.TryGetValue(item, out existingKey))
				throw ErrorFactory.ItemNotInIndex(item);

			var newKey = ComputeKey(item);

			// When the definition does not allow key modification and the new key compares equal
			// to the old one, nothing changes and null is returned. Otherwise the item moves: for
			// example, a key change from 10 to 12 removes it from the 10 bucket and inserts it
			// into the 12 bucket.
			if (!ParentRoot.CanModifyKey && KeyComparer.Compare(existingKey, newKey) == 0)
				return null;

			if (!RemoveWithKey(item, existingKey))
				throw new InvalidOperationException(EMIndexing.CannotFindItem);

			return InsertWithKey(item, newKey);
		}

		private bool RemoveEntry(T item)
		{
			TKey key;
			if (!items.TryGetValue(item, out key))
				throw ErrorFactory.ItemNotInIndex(item);

			return RemoveWithKey(item, key);
		}

		/// <summary>
		/// The tree's Remove calls back into RemovalContext.TryRemove, and context.removed records
		/// whether the item actually left its bucket. The item map is updated only in that case. A
		/// non-null result from Remove is taken as the key node being gone, and only then is the
		/// key's hash toggled out of the checksum.
		/// </summary>
		private bool RemoveWithKey(T item, TKey key)
		{
			var context = new RemovalContext();
			context.Owner = this;
			context.key = item;
			context.indexKey = key;
			context.removed = false;

			bool wasNodeRemoved = Remove(context.indexKey, context.TryRemove) != null;

			if (context.removed)
			{
				items.Remove(context.key);
				if (wasNodeRemoved)
					HashChecksum ^= DefaultComparer.GetHashCode(context.indexKey);
			}

			return context.removed;
		}

		#endregion
	}
}
