using System;
using System.Collections.Generic;
using System.Globalization;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// The links between the index trees: what a bucket knows of the index it belongs to, what a
/// subindex listens to, and the base of the queries that read one tree.
/// </summary>
internal partial class IndexFactory<T>
{
	/// <summary>
	/// What a scan or a bucket links back to: the group it stands for, the scanner over it and
	/// the index that holds it.
	/// </summary>
	internal interface IIndexQuery
	{
		IndexedGroup<T> GetGroup();
		IIndexScanner<T> Scanner { get; }
		IIndexSource Source { get; }
	}

	/// <summary>
	/// An index that holds items of T.
	/// </summary>
	internal interface IIndexSource
	{
		IEnumerable<T> Items { get; }
	}

	/// <summary>
	/// The keyed definition that a tree is built from: its key selector, how keys compare and the
	/// subindexes that each bucket carries.
	/// </summary>
	internal interface IKeyedIndex<TKey> : IIndexSource
	{
		Function<T, TKey> KeySelector { get; }
		IComparer<TKey> Comparer { get; }
		CultureInfo Locale { get; }
		bool CanModifyKey { get; }
		bool HasSubindexes { get; }
		IList<IIndexItemNode> Subindexes { get; }
	}

	/// <summary>
	/// Resolves the hash that a source gives an item.
	/// </summary>
	internal interface IKeyResolver
	{
		int GetKey(T item);
	}

	/// <summary>
	/// Receives the changes of the items of a bucket.
	/// </summary>
	internal interface IIndexListener
	{
		int ItemCount { get; }
		void ApplyChange(T item, SourceChangeType changeType);
		void InsertItem<TNode>(IndexItemNode<TNode> item);
		void RemoveSubindex(Subindex<T> subindex);
	}

	/// <summary>
	/// A subindex definition that makes one listening tree for each bucket of its parent.
	/// </summary>
	internal interface IIndexItemNode
	{
		IIndexListener CreateSubindex(IIndexQuery query);
	}

	/// <summary>
	/// A subindex with key type TSub: each bucket of the parent gets a tree of its items by that
	/// key.
	/// </summary>
	internal sealed class IndexItemNode<TSub> : IIndexItemNode
	{
		private readonly Subindex<T> _definition;
		private readonly Func<IIndexQuery, IIndexListener> _create;

		public IndexItemNode(Subindex<T> definition, Func<IIndexQuery, IIndexListener> create)
		{
			_definition = definition;
			_create = create;
		}

		/// <summary>
		/// The definition the subindex is under (the root index or another subindex).
		/// </summary>
		public IndexDefinition<T> Parent
		{
			get { return _definition.Parent; }
		}

		public IIndexListener CreateSubindex(IIndexQuery query)
		{
			return _create(query);
		}
	}

	/// <summary>
	/// A query that reads buckets of one tree.
	/// </summary>
	private abstract class SubindexBase<TKey> : IndexQuery<T, TKey>
	{
		protected readonly IndexScanBase<TKey> Index;

		protected SubindexBase(IndexScanBase<TKey> index)
		{
			Index = index;
		}

		internal override IIndexScanner<T, TKey> ParentScanner
		{
			get { return Index; }
		}
	}

	private abstract partial class IndexBase<TKey>
	{
		private readonly List<IIndexItemNode> subindexes = new List<IIndexItemNode>();

		protected IndexBase(Function<T, TKey> keySelector, bool unique, IEnumerable<T> source, CultureInfo locale)
			: base(keySelector, unique, locale)
		{
			Items = source;
			Comparer = ComparerExtensions.GetDefaultComparer<TKey>(true, Locale);
			Root = CreateSubindex<TKey>(this, null);
		}

		internal override IJoinableIndex<T, TKey> RootScanner
		{
			get { return Root; }
		}

		/// <summary>
		/// Fills the tree from the items.
		/// </summary>
		public void Build()
		{
			Root.Rebuild();
		}

		internal override void Rebuild()
		{
			Root.Rebuild();
			Version++;
		}

		public void ApplyChange(T item, SourceChangeType changeType)
		{
			Root.ApplyChange(item, changeType);
			Version++;
		}

		IEnumerable<T> IIndexSource.Items
		{
			get { return Items; }
		}

		Function<T, TKey> IKeyedIndex<TKey>.KeySelector
		{
			get { return keyFunction; }
		}

		CultureInfo IKeyedIndex<TKey>.Locale
		{
			get { return Locale; }
		}

		/// <summary>
		/// A key is computed once per change; an item whose key compares equal keeps its bucket.
		/// </summary>
		public bool CanModifyKey
		{
			get { return false; }
		}

		public bool HasSubindexes
		{
			get { return subindexes.Count > 0; }
		}

		public IList<IIndexItemNode> Subindexes
		{
			get { return subindexes; }
		}
	}

	/// <summary>
	/// An index whose keys are unique: each bucket holds one item, and a second item with the
	/// same key is refused.
	/// </summary>
	private sealed class UniqueIndex<T1> : IndexBase<T1>
	{
		public UniqueIndex(Function<T, T1> keySelector, IEnumerable<T> source, CultureInfo locale)
			: base(keySelector, true, source, locale)
		{
		}

		public override IndexScanBase<TKey> CreateSubindex<TKey>(IKeyedIndex<TKey> definition, IIndexQuery query)
		{
			return new UniqueIndex<TKey>.UniqueIndexNode(definition, query);
		}

		private sealed class UniqueIndexNode : IndexScanBase<T1>
		{
			public UniqueIndexNode(IKeyedIndex<T1> definition, IIndexQuery query)
				: base(definition, query)
			{
			}

			protected override TreeNode<T1> CreateNode(T1 key, T item)
			{
				return new SingleBucket(key, this);
			}

			protected override void AddItem(IndexBucket value, T item)
			{
				var bucket = (SingleBucket)value;
				if (bucket.hasItem)
					throw new NotSupportedException(StringExtensions.InvariantFormat(EMIndexing.DuplicateItem, item));
				bucket.item = item;
				bucket.hasItem = true;
			}

			protected override bool RemoveItem(IndexBucket value, T item, T1 key)
			{
				var bucket = (SingleBucket)value;
				if (!bucket.hasItem || !EqualityComparer<T>.Default.Equals(bucket.item, item))
					return false;
				bucket.item = default(T);
				bucket.hasItem = false;
				return true;
			}

			private sealed class SingleBucket : IndexBucket
			{
				internal T item;
				internal bool hasItem;

				public SingleBucket(T1 key, UniqueIndexNode owner)
					: base(key, owner)
				{
				}

				public override int ItemCount
				{
					get { return hasItem ? 1 : 0; }
				}

				public override IEnumerator<T> GetEnumerator()
				{
					if (hasItem)
						yield return item;
				}

				public override T GetSingleItem()
				{
					return item;
				}

				public override void CopyFrom(TreeNode<T1> node)
				{
					var other = (SingleBucket)node;
					base.CopyFrom(node);
					item = other.item;
					hasItem = other.hasItem;
				}
			}
		}
	}
}

internal partial class IndexFactory<T>
{
	private abstract partial class IndexScanBase<TKey>
	{
		private sealed partial class ConstantScan<TInner, TResult>
		{
			/// <summary>
			/// The state of the iterator: the outer walk over the index buckets paired with the
			/// grouped outer items, and the walk over the items of the current bucket.
			/// </summary>
			/// <summary>
			/// The join in key order: the outer items grouped by key and merged with the index.
			/// </summary>
			private IEnumerable<TResult> BuildSequence()
			{
				return new ConstantIterator(-2) { owner = this };
			}

			/// <summary>
			/// The join with no order asked: each index bucket with the outer items of its key,
			/// looked up.
			/// </summary>
			private IEnumerable<TResult> BuildCachedSequence()
			{
				return new LookupJoinEnumerator(-2) { owner = this };
			}

			private sealed partial class ConstantIterator
			{
				private int state;
				private readonly int threadId;
				private TResult current;
				internal ConstantScan<TInner, TResult> owner;
				private IEnumerator<RedBlackTree2<TKey>.NodePair> outerEnumerator;
				private IEnumerator<T> innerEnumerator;
				private IEnumerable<TInner> innerSeq;

				public ConstantIterator(int initialState)
				{
					state = initialState;
					threadId = Environment.CurrentManagedThreadId;
				}

				void IDisposable.Dispose()
				{
					if (state == -4 || state == -3 || state == 1 || state == 2)
					{
						try
						{
							if (state == -4 || state == 2)
								DisposeInnerEnumerator();
						}
						finally
						{
							DisposeOuterEnumerator();
						}
					}
				}
			}
		}
	}
}

internal partial class IndexFactory<T>
{
	private abstract partial class IndexScanBase<TKey>
	{
		private sealed partial class MultiKeyIndex
		{
			/// <summary>
			/// The buckets that the query reads.
			/// </summary>
			private IEnumerable<TreeNode<TKey>> Buckets
			{
				get { return nodes; }
			}

			public override IEnumerator<T> GetEnumerator()
			{
				return new ScanResultEnumerator(0) { Owner = this };
			}

			private IEnumerable<IIndexScanner<T, TSub>> CreateSubindexScanners<TSub>(Subindex<T, TSub> definition)
			{
				return new SubindexScanEnumerator<TSub>(-2) { Owner = this, SubindexTarget = definition };
			}
		}
	}
}
