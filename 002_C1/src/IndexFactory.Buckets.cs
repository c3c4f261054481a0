/*
 * Groups items that share a key into tree-node buckets and exposes them as joins, groups and key
 * scanners. The self group join pairs each outer element with the bucket for its key, either from
 * ordered key matches or by looking up each element's key, and substitutes an empty sequence where
 * no bucket exists. Each bucket keeps one listener per subindex and a group view over itself. Key
 * and multi-key queries enumerate items or groups from the buckets they find, and route subindex
 * requests to bucket listeners by the definition's position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

internal partial class IndexFactory<T>
{
	private abstract partial class IndexScanBase<TKey>
	{
		private sealed partial class EnumerableSelfGroupJoin<TOuter, TResult> : JoinEnumerableBase<IEnumerable<T>, TOuter, TResult>
		{
			private IEnumerable<TResult> BuildOrderedScan()
			{
				// Only Ascending is passed as true; Default and every other order value are passed
				// as false.
				return ScanOrdered(indexScan.MatchKeysOrdered(source, keyFunction, definition.Order == C1.LiveLinq.Order.Ascending));
			}

			private IEnumerable<TResult> ScanOrdered(IEnumerable<RedBlackTree2<TKey>.ElementNodePair<TOuter>> pairs)
			{
				foreach (RedBlackTree2<TKey>.ElementNodePair<TOuter> pair in pairs)
				{
					// The `as` cast yields null when the node is not a bucket; the overridden
					// Project then supplies an empty group.
					yield return Project(pair.Node as IndexBucket, pair.Element);
				}
			}

			public IEnumerable<TResult> ScanSelected()
			{
				// Converted once before the loop, so every outer item reuses the same delegate.
				Func<TOuter, TKey> keyOf = keyFunction.AsDelegate();
				foreach (TOuter item in source)
				{
					// Casting a null lookup result yields null without throwing, so outer items
					// with no bucket still reach Project.
					IndexBucket bucket = (IndexBucket)indexScan.FindNode(keyOf(item));
					yield return Project(bucket, item);
				}
			}

			/// <summary>
			/// Replacing a null group with an empty sequence keeps group-join behaviour: every
			/// outer element appears once, even when no item shares its key.
			/// </summary>
			protected override TResult Project(IEnumerable<T> group, TOuter outer)
			{
				return base.Project(group ?? Enumerable.Empty<T>(), outer);
			}
		}

		/// <summary>
		/// A tree node for one key that also enumerates the items stored under that key. Subclasses
		/// decide how items are held and must keep ItemCount and GetSingleItem consistent with the
		/// enumerator.
		/// </summary>
		internal abstract class IndexBucket : TreeNode<TKey>, IEnumerable<T>, IIndexQuery, IValidatable
		{
			private readonly IndexGroupView groupView;
			/// <summary>
			/// One listener per root subindex, in the root's order, so a definition's Position
			/// selects its listener. It stays null when the root had no subindexes at construction.
			/// </summary>
			public List<IIndexListener> Subindexes;

			public abstract int ItemCount { get; }

			public abstract IEnumerator<T> GetEnumerator();

			public abstract T GetSingleItem();

			protected IndexBucket(TKey key, IndexScanBase<TKey> scan)
				: base(key)
			{
				groupView = new IndexGroupView(this, scan);
				IKeyedIndex<TKey> keyed = scan.ParentRoot;
				if (keyed.HasSubindexes)
				{
					// Sized to the root's subindex count, since exactly one listener is added per
					// root subindex.
					Subindexes = new List<IIndexListener>(keyed.Subindexes.Count);
					foreach (IIndexItemNode subindex in keyed.Subindexes)
					{
						Subindexes.Add(subindex.CreateSubindex(this));
					}
				}
			}

			public IndexedGroup<TKey, T> GetGroup()
			{
				return groupView;
			}

			IndexedGroup<T> IIndexQuery.GetGroup()
			{
				return GetGroup();
			}

			IIndexScanner<T> IIndexQuery.Scanner
			{
				get { return groupView.ParentIndex; }
			}

			public IndexDefinition<T> Definition
			{
				get { return groupView.ParentIndex.Definition; }
			}

			IIndexSource IIndexQuery.Source
			{
				get { return groupView.ParentIndex.ParentRoot; }
			}

			public bool IsEmpty
			{
				get { return ItemCount == 0; }
			}

			public bool HasSubindexes
			{
				get { return Subindexes != null && Subindexes.Count > 0; }
			}

			/// <summary>
			/// Because of the Conditional attribute, calls to this method are dropped unless DEBUG
			/// is defined.
			/// </summary>
			[Conditional("DEBUG")]
			internal virtual void Validate()
			{
				if (HasSubindexes)
				{
					_ = Subindexes[0].ItemCount;
				}
			}

			void IValidatable.Validate()
			{
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// The new listener replays every current item as an Add before it is registered, so it
			/// starts in step with the bucket's contents.
			/// </summary>
			public void AddSubindex<TSub>(IndexItemNode<TSub> node)
			{
				IIndexListener listener = node.CreateSubindex(this);
				foreach (T item in this)
				{
					listener.ApplyChange(item, SourceChangeType.Add);
				}
				// The list is created here because the constructor leaves it null when the root
				// had no subindexes.
				if (Subindexes == null)
				{
					Subindexes = new List<IIndexListener>();
				}
				Subindexes.Add(listener);
			}

			public override void CopyFrom(TreeNode<TKey> other)
			{
				// Other must be an IndexBucket, or the cast throws InvalidCastException.
				IndexBucket bucket = (IndexBucket)other;
				base.CopyFrom(other);
				// The listener list reference is shared, not copied, so both buckets see later
				// additions.
				Subindexes = bucket.Subindexes;
			}

			private class IndexGroupView : IndexedGroup<TKey, T>
			{
				private readonly IndexBucket owner;
				public readonly IndexScanBase<TKey> ParentIndex;

				internal override IIndexScanner<T, TKey> ParentScanner
				{
					get { return ParentIndex; }
				}

				/// <summary>
				/// A scanner with no link has no parent group, so the base receives null.
				/// </summary>
				private static IndexedGroup<T> GetParentGroup(IndexScanBase<TKey> scan)
				{
					if (scan.scannerLink == null)
						return null;
					return scan.scannerLink.GetGroup();
				}

				public IndexGroupView(IndexBucket owner, IndexScanBase<TKey> parentIndex)
					: base(GetParentGroup(parentIndex))
				{
					this.owner = owner;
					ParentIndex = parentIndex;
				}

				public override TKey Key
				{
					get { return owner.Key4; }
				}

				public override IEnumerator<T> GetEnumerator()
				{
					// With exactly one item, GetSingleItem is used instead of walking the bucket's
					// enumerator.
					if (owner.ItemCount == 1)
					{
						yield return owner.GetSingleItem();
					}
					else
					{
						foreach (T item in owner)
						{
							yield return item;
						}
					}
				}

				public override IIndexScanner<T, TKey2> Subindex<TKey2>(Subindex<T, TKey2> definition)
				{
					Argument.NotNull(definition, "definition");
					// The lookup is deferred, so compound definitions are rejected and the
					// listener is fetched only when the wrapper evaluates. The `as` cast gives
					// null when the listener's key type differs from TKey2.
					return ScannerExtensions.WrapDeferred<T, TKey2>(() =>
					{
						if (definition.IsCompound)
							throw new InvalidOperationException(EMIndexing.IndexingMustInheritRootIndexOrSpecialIndex.InvariantFormat(definition.Name));
						return owner.Subindexes[definition.Position] as IIndexScanner<T, TKey2>;
					}, definition, this);
				}
			}
		}

		private sealed class KeyQuery : SubindexBase<TKey>
		{
			private readonly TKey key;
			private OrderSpec<T> cachedOrder;

			public KeyQuery(IndexScanBase<TKey> index, TKey key)
				: base(index)
			{
				this.key = key;
			}

			public override IEnumerator<T> GetEnumerator()
			{
				// The bucket is looked up on each enumeration, so results follow the index's
				// current contents; a missing key gives an empty enumerator.
				IndexBucket bucket = Index.FindNode(key) as IndexBucket;
				if (bucket == null)
					return EmptyEnumerator<T>.Instance;
				if (bucket.ItemCount == 1)
					return new SingleEnumerator<T>(bucket.GetSingleItem());
				return bucket.GetEnumerator();
			}

			internal override OrderSpec<T> Order
			{
				get
				{
					if (cachedOrder == null)
						cachedOrder = OrderSpec<T>.FromSelector<TKey>(Index.ParentRoot.KeySelector, true);
					return cachedOrder;
				}
			}

			public override IIndexScanner<T, TKey2> Subindex<TKey2>(Subindex<T, TKey2> definition)
			{
				Argument.NotNull(definition, "definition");
				// Reference equality requires the definition to be the very object whose parent is
				// this index's definition, not merely an equal one.
				if (!ReferenceEquals(definition.Parent, Index.Definition))
					throw new ArgumentException(EMIndexing.DefinitionMustBeInScanner);

				return ScannerExtensions.MergeScanners<T, TKey2>(CreateSubindexScanners(definition), definition, this);
			}

			private IEnumerable<IIndexScanner<T, TSub>> CreateSubindexScanners<TSub>(Subindex<T, TSub> definition)
			{
				// Yields zero or one scanner: none when the key has no bucket, so the merge then
				// covers nothing.
				IndexBucket bucket = (IndexBucket)Index.FindNode(key);
				if (bucket == null)
					yield break;

				// Position selects the bucket's listener for this definition; a listener of
				// another key type throws rather than returning null.
				IIndexScanner<T, TSub> scanner = bucket.Subindexes[definition.Position] as IIndexScanner<T, TSub>;
				if (scanner == null)
					throw new InvalidCastException(EMIndexing.IndexUnsupported);

				yield return scanner;
			}

			public override GroupingQuery<TKey, T> GroupByKey()
			{
				return new KeyGroupingQuery(this);
			}

			private sealed class KeyGroupingQuery : GroupingQuery<TKey, T>, IEnumerable
			{
				private readonly KeyQuery index;
				private OrderSpec<IndexedGroup<TKey, T>> cachedOrder;

				internal override IndexQuery<T, TKey> Query
				{
					get { return index; }
				}

				public KeyGroupingQuery(KeyQuery index)
				{
					this.index = index;
				}

				internal override OrderSpec<IndexedGroup<TKey, T>> Order
				{
					get
					{
						if (cachedOrder == null)
							cachedOrder = OrderSpec<IndexedGroup<TKey, T>>.Create<TKey>(x => x.Key, true);
						return cachedOrder;
					}
				}

				public override IEnumerator<IndexedGroup<TKey, T>> GetEnumerator()
				{
					// Yields at most one group, the bucket for the stored key if it currently
					// exists.
					IndexBucket bucket = index.Index.FindNode(index.key) as IndexBucket;
					if (bucket != null)
					{
						yield return bucket.GetGroup();
					}
				}

				IEnumerator IEnumerable.GetEnumerator()
				{
					return GetEnumerator();
				}
			}
		}

		private sealed partial class MultiKeyIndex : SubindexBase<TKey>
		{
			/// <summary>
			/// Each node must be an IndexBucket; the grouping enumerator casts every one.
			/// </summary>
			private readonly IEnumerable<TreeNode<TKey>> nodes;
			private readonly C1.LiveLinq.Order orderDirection;
			private OrderSpec<T> cachedOrder;

			internal override OrderSpec<T> Order
			{
				get
				{
					// With Default direction the cache stays null, so Order returns null and the
					// check repeats on every call.
					if (cachedOrder == null && orderDirection != C1.LiveLinq.Order.Default)
						cachedOrder = OrderSpec<T>.Create<TKey>(Index.ParentRoot.KeySelector.Expression, orderDirection == C1.LiveLinq.Order.Ascending);
					return cachedOrder;
				}
			}

			public MultiKeyIndex(IndexScanBase<TKey> index, IEnumerable<TreeNode<TKey>> nodes, C1.LiveLinq.Order orderDirection)
				: base(index)
			{
				this.nodes = nodes;
				this.orderDirection = orderDirection;
			}

			public override IIndexScanner<T, TKey2> Subindex<TKey2>(Subindex<T, TKey2> definition)
			{
				Argument.NotNull(definition, "definition");
				if (!ReferenceEquals(definition.Parent, Definition2))
					throw new ArgumentException(EMIndexing.DefinitionMustBeInScanner);

				return ScannerExtensions.MergeScanners<T, TKey2>(CreateSubindexScanners(definition), definition, this);
			}

			public override GroupingQuery<TKey, T> GroupByKey()
			{
				return new MultiKeyGroupingQuery(this);
			}

			private sealed class MultiKeyGroupingQuery : GroupingQuery<TKey, T>, IEnumerable
			{
				private readonly MultiKeyIndex index;
				private OrderSpec<IndexedGroup<TKey, T>> cachedOrder;

				internal override IndexQuery<T, TKey> Query
				{
					get { return index; }
				}

				public MultiKeyGroupingQuery(MultiKeyIndex index)
				{
					this.index = index;
				}

				internal override OrderSpec<IndexedGroup<TKey, T>> Order
				{
					get
					{
						// As for the item order, Default direction leaves the group order null;
						// otherwise groups are ordered by key in the given direction.
						if (cachedOrder == null && index.orderDirection != C1.LiveLinq.Order.Default)
							cachedOrder = OrderSpec<IndexedGroup<TKey, T>>.Create<TKey>(x => x.Key, index.orderDirection == C1.LiveLinq.Order.Ascending);
						return cachedOrder;
					}
				}

				public override IEnumerator<IndexedGroup<TKey, T>> GetEnumerator()
				{
					// Groups come out in the order of the stored node sequence, one per node.
					foreach (TreeNode<TKey> node in index.nodes)
					{
						IndexBucket bucket = (IndexBucket)node;
						yield return bucket.GetGroup();
					}
				}

				IEnumerator IEnumerable.GetEnumerator()
				{
					return GetEnumerator();
				}
			}
		}
	}
}
