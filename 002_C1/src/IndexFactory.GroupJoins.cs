/*
 * Joins an indexed outer sequence either to a second index with the same key type or to a constant
 * inner sequence, and yields projected results. JoinScan.ScanForward pairs every item of two root
 * buckets whose keys match. OrderedJoinScan does a group join: each outer item is paired with the
 * whole inner bucket for its key, or an empty sequence when there is none, and the strategy is
 * chosen from the two indexes' counts. JoinEnumerableBase holds the index scan, the join spec and
 * the compiled result selector, builds the result ordering lazily, and wraps selector failures.
 * ConstantScan prepares its result sequence in its constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;

internal partial class IndexFactory<T>
{
    private abstract partial class IndexScanBase<TKey>
    {
        private sealed partial class JoinScan<TInner, TResult>
        {
            private IEnumerator<TResult> ScanForward()
            {
                // Nothing is yielded unless both root keys compare equal under the outer index's
                // comparer, and a null key never joins, even with another null key.
                if (!ComparerExtensions.Equal<TKey>(indexScan.KeyComparer, indexScan.Root.Key4, otherScan.Root.Key4) || indexScan.Root.Key4 == null)
                {
                    yield break;
                }

                // Both roots are treated as buckets that hold every item sharing the matched key,
                // so the join is the cross product of the two buckets.
                IndexBucket outerBucket = indexScan.Root as IndexBucket;
                IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket innerBucket = otherScan.Root as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                // A bucket with one item is read with GetSingleItem rather than enumerated; when
                // both sides hold one item, exactly one result is produced.
                if (outerBucket.ItemCount == 1)
                {
                    if (innerBucket.ItemCount == 1)
                    {
                        yield return Project(outerBucket.GetSingleItem(), innerBucket.GetSingleItem());
                        yield break;
                    }

                    T outerKey = outerBucket.GetSingleItem();
                    foreach (TInner inner in innerBucket)
                    {
                        yield return Project(outerKey, inner);
                    }
                }
                else if (innerBucket.ItemCount == 1)
                {
                    TInner innerKey = innerBucket.GetSingleItem();
                    foreach (T outer in outerBucket)
                    {
                        yield return Project(outer, innerKey);
                    }
                }
                else if (outerBucket.ItemCount < innerBucket.ItemCount)
                {
                    IEnumerable<TInner> innerCached = Sequence.CacheIfQuery<TInner>(innerBucket);
                    foreach (T outer in outerBucket)
                    {
                        foreach (TInner inner in innerCached)
                        {
                            yield return Project(outer, inner);
                        }
                    }
                }
                else
                {
                    // Otherwise the loops are swapped: the outer bucket is cached and the results
                    // come grouped by inner item rather than by outer item.
                    IEnumerable<T> outerCached = Sequence.CacheIfQuery<T>(outerBucket);
                    foreach (TInner inner in innerBucket)
                    {
                        foreach (T outer in outerCached)
                        {
                            yield return Project(outer, inner);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each outer item is projected with an IEnumerable of inner matches rather than a single
        /// inner item, so the inner type of the join spec is IEnumerable&lt;TInner&gt;.
        /// </summary>
        private sealed class OrderedJoinScan<TInner, TResult> : JoinEnumerableBase<T, IEnumerable<TInner>, TResult>
        {
            private readonly IndexFactory<TInner>.IndexScanBase<TKey> rightIndex;
            /// <summary>
            /// Each cache is built on first use in its branch of GetEnumerator and then reused.
            /// CreateOrderedJoin is an iterator, so every enumeration of a cached sequence runs its
            /// pairing loop again.
            /// </summary>
            private IEnumerable<TResult> ascendingCache;
            private IEnumerable<TResult> descendingCache;
            public OrderedJoinScan(IndexScanBase<TKey> left, IndexFactory<TInner>.IndexScanBase<TKey> right, JoinSpec<T, IEnumerable<TInner>, TResult> spec)
                : base(left, spec)
            {
                rightIndex = right;
            }

            public override IEnumerator<TResult> GetEnumerator()
            {
                // An empty outer index returns the shared empty enumerator without touching either
                // index's root.
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<TResult>.Instance;
                }

                // With one outer bucket, IterateBothSorted compares the two roots directly when
                // the right side also has one bucket. Otherwise IterateLeftOnly looks the key up
                // in the right index.
                if (indexScan.Count == 1)
                {
                    if (rightIndex.Count == 1)
                    {
                        return IterateBothSorted();
                    }

                    return IterateLeftOnly();
                }

                // With one right bucket and several left buckets, the left index is walked in the
                // requested order and each bucket's key is checked against that single right key.
                if (rightIndex.Count == 1)
                {
                    return IterateRightOrdered(definition.Order);
                }

                // Equal counts and equal HashChecksum values select the pairing from OuterJoin,
                // and any other case selects JoinInner. Both are passed true unless the spec's
                // order is Descending.
                if (indexScan.Count == rightIndex.Count && indexScan.HashChecksum == rightIndex.HashChecksum)
                {
                    if (ascendingCache == null)
                    {
                        ascendingCache = BuildAscendingJoin(definition.Order != C1.LiveLinq.Order.Descending);
                    }

                    return ascendingCache.GetEnumerator();
                }

                if (descendingCache == null)
                {
                    descendingCache = BuildDescendingJoin(definition.Order != C1.LiveLinq.Order.Descending);
                }

                return descendingCache.GetEnumerator();
            }

            /// <summary>
            /// The inner side is a group, not a keyed item, so only the left key selector is given
            /// to the join ordering and RightKeyFunction is null.
            /// </summary>
            public override Function<T, TKey> LeftKeyFunction => indexScan.ParentRoot.KeySelector;
            public override Function<IEnumerable<TInner>, TKey> RightKeyFunction => null;

            private IEnumerator<TResult> IterateBothSorted()
            {
                IndexBucket leftBucket = indexScan.Root as IndexBucket;
                IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.Root as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                IEnumerable<TInner> matches = null;
                // When the keys differ or the left key is null, matches stays null and every left
                // item is projected with an empty group.
                if (indexScan.KeyComparer.Compare(leftBucket.Key4, rightBucket.Key4) == 0 && leftBucket.Key4 != null)
                {
                    matches = rightBucket;
                    // The same matches object is handed to every left item, so a right bucket with
                    // more than one item goes through CacheIfQuery.
                    if (rightBucket.ItemCount > 1)
                    {
                        matches = Sequence.CacheIfQuery<TInner>(matches);
                    }
                }

                if (leftBucket.ItemCount == 1)
                {
                    yield return Project(leftBucket.GetSingleItem(), matches);
                    yield break;
                }

                foreach (T item in leftBucket)
                {
                    yield return Project(item, matches);
                }
            }

            private IEnumerator<TResult> IterateLeftOnly()
            {
                IndexBucket leftBucket = indexScan.Root as IndexBucket;
                IEnumerable<TInner> matches = null;
                if (leftBucket.Key4 != null)
                {
                    // FindNode looks up the left key in the right index; a missing bucket leaves
                    // matches null, which Project turns into an empty sequence.
                    IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.FindNode(leftBucket.Key4) as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                    if (rightBucket != null)
                    {
                        matches = rightBucket;
                        // Caching here depends on the left bucket's size, because that is how many
                        // times the shared matches sequence will be handed out.
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<TInner>(matches);
                        }
                    }
                }

                if (leftBucket.ItemCount == 1)
                {
                    yield return Project(leftBucket.GetSingleItem(), matches);
                    yield break;
                }

                foreach (T item in leftBucket)
                {
                    yield return Project(item, matches);
                }
            }

            private IEnumerator<TResult> IterateRightOrdered(C1.LiveLinq.Order order)
            {
                IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.Root as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                // Buckets come from EnumerateOrdered, so results follow the key order given in
                // order, and items within one bucket keep the bucket's own order.
                foreach (TreeNode<TKey> node in indexScan.EnumerateOrdered(order))
                {
                    IndexBucket leftBucket = (IndexBucket)node;
                    IEnumerable<TInner> matches = null;
                    // Only the left bucket whose key equals the single right key gets matches;
                    // every other left bucket yields its items with empty groups.
                    if (indexScan.KeyComparer.Compare(leftBucket.Key4, rightBucket.Key4) == 0 && leftBucket.Key4 != null)
                    {
                        matches = rightBucket;
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<TInner>(matches);
                        }
                    }

                    if (leftBucket.ItemCount == 1)
                    {
                        yield return Project(leftBucket.GetSingleItem(), matches);
                        // continue moves to the next left bucket; yield break here would drop
                        // every bucket after the first.
                        continue;
                    }

                    foreach (T item in leftBucket)
                    {
                        yield return Project(item, matches);
                    }
                }
            }

            /// <summary>
            /// Each pair carries a left bucket in First and, in Second, either the right node with
            /// the same key or null when no right node matches.
            /// </summary>
            private static IEnumerable<TResult> CreateOrderedJoin(IEnumerable<RedBlackTree2<TKey>.NodePair> pairs, Func<T, IEnumerable<TInner>, TResult> projector)
            {
                foreach (RedBlackTree2<TKey>.NodePair pair in pairs)
                {
                    IndexBucket leftBucket = pair.First as IndexBucket;
                    IEnumerable<TInner> matches = null;
                    if (pair.Second != null)
                    {
                        // Second is cast to the right index's bucket type and shared by every item
                        // of the left bucket, so it is cached when that bucket has more than one
                        // item.
                        matches = pair.Second as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<TInner>(matches);
                        }
                    }

                    if (leftBucket.ItemCount == 1)
                    {
                        yield return projector(leftBucket.GetSingleItem(), matches);
                        continue;
                    }

                    foreach (T item in leftBucket)
                    {
                        yield return projector(item, matches);
                    }
                }
            }

            private IEnumerable<TResult> BuildAscendingJoin(bool ascending)
            {
                return CreateOrderedJoin(indexScan.OuterJoin(rightIndex, ascending), Project);
            }

            private IEnumerable<TResult> BuildDescendingJoin(bool ascending)
            {
                return CreateOrderedJoin(indexScan.JoinInner(rightIndex, ascending), Project);
            }

            protected override TResult Project(T outer, IEnumerable<TInner> inner)
            {
                // A missing group becomes Enumerable.Empty, so the result selector never receives
                // a null inner sequence.
                return base.Project(outer, inner ?? Enumerable.Empty<TInner>());
            }
        }

        /// <summary>
        /// Shared base for join results: derived classes supply enumeration and key selectors, and
        /// the base supplies ordering metadata and projection.
        /// </summary>
        private abstract class JoinEnumerableBase<TOuter, TInner, TResult> : IOrderedSequence<TResult>, IEnumerable<TResult>, IEnumerable
        {
            protected readonly JoinSpec<TOuter, TInner, TResult> definition;
            protected readonly IndexScanBase<TKey> indexScan;
            private Func<TOuter, TInner, TResult> selector;
            private OrderSpec<TResult> orderedResult;
            private bool orderBuilt;
            public abstract IEnumerator<TResult> GetEnumerator();
            public abstract Function<TInner, TKey> RightKeyFunction { get; }
            public abstract Function<TOuter, TKey> LeftKeyFunction { get; }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public OrderSpec<TResult> Order
            {
                get
                {
                    // The orderBuilt flag, rather than a null check on orderedResult, makes
                    // CreateJoinOrder run at most once even if it returns null.
                    if (!orderBuilt)
                    {
                        orderedResult = OrderSpec<TResult>.CreateJoinOrder<TInner, TOuter, TResult, TKey>(definition.Order, LeftKeyFunction, RightKeyFunction, definition.ResultSelector);
                        orderBuilt = true;
                    }

                    return orderedResult;
                }
            }

            protected int CompareKeys(TKey left, TKey right)
            {
                // Comparison always uses the outer index's comparer, the same one the scans use to
                // match keys.
                return indexScan.KeyComparer.Compare(left, right);
            }

            protected JoinEnumerableBase(IndexScanBase<TKey> index, JoinSpec<TOuter, TInner, TResult> spec)
            {
                indexScan = index;
                definition = spec;
                // The result selector expression is turned into a delegate once, at construction,
                // and not on each projection.
                selector = definition.ResultSelector.AsDelegate();
            }

            protected virtual TResult Project(TOuter outer, TInner inner)
            {
                // Any exception from the selector is rethrown as InvalidOperationException, with
                // the original kept as the inner exception.
                try
                {
                    return selector(outer, inner);
                }
                catch (Exception ex)
                {
                    throw new InvalidOperationException(EMCommon.ab, ex);
                }
            }
        }

        private sealed partial class ConstantScan<TInner, TResult> : JoinEnumerableBase<T, IEnumerable<TInner>, TResult>
        {
            private readonly IEnumerable<TInner> source;
            private readonly Function<TInner, TKey> keyFunction;
            private readonly IEnumerable<TResult> cachedResult;
            public override Function<IEnumerable<TInner>, TKey> RightKeyFunction => null;
            public override Function<T, TKey> LeftKeyFunction => indexScan.ParentRoot.KeySelector;
            public ConstantScan(IEnumerable<TInner> source, Function<TInner, TKey> keyFunction, IndexScanBase<TKey> index, JoinSpec<T, IEnumerable<TInner>, TResult> spec)
                : base(index, spec)
            {
                this.source = source;
                this.keyFunction = keyFunction;
                // The result sequence is chosen by the spec's order: BuildCachedSequence when the
                // order is None, BuildSequence otherwise. Either way it is prepared once, here in
                // the constructor.
                if (definition.Order == C1.LiveLinq.Order.None)
                {
                    cachedResult = BuildCachedSequence();
                    return;
                }

                cachedResult = BuildSequence();
            }

            public override IEnumerator<TResult> GetEnumerator()
            {
                // The index count is checked on every enumeration, so an index that is currently
                // empty yields nothing without using cachedResult.
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<TResult>.Instance;
                }

                return cachedResult.GetEnumerator();
            }

            protected override TResult Project(T outer, IEnumerable<TInner> inner)
            {
                // As in OrderedJoinScan, a null group is replaced by an empty sequence before the
                // base projection runs.
                return base.Project(outer, inner ?? Enumerable.Empty<TInner>());
            }
        }
    }
}
