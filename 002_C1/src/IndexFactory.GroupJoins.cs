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
        private sealed partial class JoinScan<ac, y>
        {
            private IEnumerator<y> ScanForward()
            {
                // No key match, or a null key on the outer root, produces no pairs; null keys
                // never join even when both sides are null.
                if (!ComparerExtensions.Equal<TKey>(indexScan.KeyComparer, indexScan.Root.Key4, otherScan.Root.Key4) || indexScan.Root.Key4 == null)
                {
                    yield break;
                }

                IndexBucket outerBucket = indexScan.Root as IndexBucket;
                IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket innerBucket = otherScan.Root as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                // Single-item buckets are read with GetSingleItem rather than enumerated, so the
                // common one-to-one case avoids an enumerator.
                if (outerBucket.ItemCount == 1)
                {
                    if (innerBucket.ItemCount == 1)
                    {
                        yield return Project(outerBucket.GetSingleItem(), innerBucket.GetSingleItem());
                        yield break;
                    }

                    T outerKey = outerBucket.GetSingleItem();
                    foreach (ac inner in innerBucket)
                    {
                        yield return Project(outerKey, inner);
                    }
                }
                else if (innerBucket.ItemCount == 1)
                {
                    ac innerKey = innerBucket.GetSingleItem();
                    foreach (T outer in outerBucket)
                    {
                        yield return Project(outer, innerKey);
                    }
                }
                else if (outerBucket.ItemCount < innerBucket.ItemCount)
                {
                    IEnumerable<ac> innerCached = Sequence.CacheIfQuery<ac>(innerBucket);
                    foreach (T outer in outerBucket)
                    {
                        foreach (ac inner in innerCached)
                        {
                            yield return Project(outer, inner);
                        }
                    }
                }
                else
                {
                    // Equal counts land here, so with 5 and 5 the outer bucket is cached and the
                    // inner one drives.
                    IEnumerable<T> outerCached = Sequence.CacheIfQuery<T>(outerBucket);
                    foreach (ac inner in innerBucket)
                    {
                        foreach (T outer in outerCached)
                        {
                            yield return Project(outer, inner);
                        }
                    }
                }
            }
        }

        private sealed class OrderedJoinScan<ac, y> : JoinEnumerableBase<T, IEnumerable<ac>, y>
        {
            private readonly IndexFactory<ac>.IndexScanBase<TKey> rightIndex;
            private IEnumerable<y> ascendingCache;
            private IEnumerable<y> descendingCache;
            public OrderedJoinScan(IndexScanBase<TKey> left, IndexFactory<ac>.IndexScanBase<TKey> right, JoinSpec<T, IEnumerable<ac>, y> spec)
                : base(left, spec)
            {
                rightIndex = right;
            }

            public override IEnumerator<y> GetEnumerator()
            {
                // An empty left index yields nothing, whatever the right side holds.
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<y>.Instance;
                }

                if (indexScan.Count == 1)
                {
                    if (rightIndex.Count == 1)
                    {
                        return IterateBothSorted();
                    }

                    return IterateLeftOnly();
                }

                JoinSpec<T, IEnumerable<ac>, y> spec;
                if (rightIndex.Count == 1)
                {
                    spec = definition;
                    return IterateRightOrdered(spec.g);
                }

                // Equal counts and equal hash checksums select the OuterJoin path, otherwise
                // JoinInner is used; each built sequence is cached per instance and reused on
                // later enumerations.
                if (indexScan.Count == rightIndex.Count && indexScan.HashChecksum == rightIndex.HashChecksum)
                {
                    if (ascendingCache == null)
                    {
                        spec = definition;
                        // The flag passed is true unless the join order is Descending, so
                        // Order.None enumerates ascending.
                        ascendingCache = BuildAscendingJoin(spec.g != C1.LiveLinq.Order.Descending);
                    }

                    return ascendingCache.GetEnumerator();
                }

                if (descendingCache == null)
                {
                    spec = definition;
                    descendingCache = BuildDescendingJoin(spec.g != C1.LiveLinq.Order.Descending);
                }

                return descendingCache.GetEnumerator();
            }

            /// <summary>
            /// Output order follows the left index key, so only the left key selector is published;
            /// the right side is a grouped sequence with no key of its own.
            /// </summary>
            public override Function<T, TKey> LeftKeyFunction => indexScan.ParentRoot.KeySelector2;
            public override Function<IEnumerable<ac>, TKey> RightKeyFunction => null;

            private IEnumerator<y> IterateBothSorted()
            {
                IndexBucket leftBucket = indexScan.Root as IndexBucket;
                IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.Root as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                IEnumerable<ac> matches = null;
                // Matching needs both a comparer result of zero and a non-null key; otherwise
                // every left item is projected with no matches.
                if (indexScan.KeyComparer.Compare(leftBucket.Key4, rightBucket.Key4) == 0 && leftBucket.Key4 != null)
                {
                    matches = rightBucket;
                    // The right bucket is cached only when it holds several items, since Project
                    // may enumerate it once per left item.
                    if (rightBucket.ItemCount > 1)
                    {
                        matches = Sequence.CacheIfQuery<ac>(matches);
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

            private IEnumerator<y> IterateLeftOnly()
            {
                IndexBucket leftBucket = indexScan.Root as IndexBucket;
                IEnumerable<ac> matches = null;
                if (leftBucket.Key4 != null)
                {
                    // Find2 looks up the left key in the right index; a missing bucket leaves
                    // matches null, which Project turns into an empty sequence.
                    IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.Find2(leftBucket.Key4) as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                    if (rightBucket != null)
                    {
                        matches = rightBucket;
                        // Caching depends on how many left items will reuse the matches: one left
                        // item reads them once, so no cache is built.
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<ac>(matches);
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

            private IEnumerator<y> IterateRightOrdered(C1.LiveLinq.Order order)
            {
                IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket rightBucket = rightIndex.Root as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                // Left buckets are visited in the requested key order, which is what makes the
                // output ordered; the right index holds one bucket, so each left bucket compares
                // against that same root.
                foreach (TreeNode<TKey> node in indexScan.EnumerateOrdered(order))
                {
                    IndexBucket leftBucket = (IndexBucket)node;
                    IEnumerable<ac> matches = null;
                    if (indexScan.KeyComparer.Compare(leftBucket.Key4, rightBucket.Key4) == 0 && leftBucket.Key4 != null)
                    {
                        matches = rightBucket;
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<ac>(matches);
                        }
                    }

                    if (leftBucket.ItemCount == 1)
                    {
                        yield return Project(leftBucket.GetSingleItem(), matches);
                        continue;
                    }

                    foreach (T item in leftBucket)
                    {
                        yield return Project(item, matches);
                    }
                }
            }

            private static IEnumerable<y> CreateOrderedJoin(IEnumerable<RedBlackTree2<TKey>.NodePair> pairs, Func<T, IEnumerable<ac>, y> projector)
            {
                foreach (RedBlackTree2<TKey>.NodePair pair in pairs)
                {
                    IndexBucket leftBucket = pair.a as IndexBucket;
                    IEnumerable<ac> matches = null;
                    // A null right node means the left key has no partner, and the left items
                    // still appear with empty matches.
                    if (pair.b != null)
                    {
                        matches = pair.b as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                        if (leftBucket.ItemCount > 1)
                        {
                            matches = Sequence.CacheIfQuery<ac>(matches);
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

            private IEnumerable<y> BuildAscendingJoin(bool ascending)
            {
                return CreateOrderedJoin(indexScan.OuterJoin(rightIndex, ascending), Project);
            }

            private IEnumerable<y> BuildDescendingJoin(bool ascending)
            {
                return CreateOrderedJoin(indexScan.JoinInner(rightIndex, ascending), Project);
            }

            /// <summary>
            /// A null inner sequence becomes empty so the selector always receives a sequence,
            /// giving group-join semantics where unmatched outer items are kept.
            /// </summary>
            protected override y Project(T outer, IEnumerable<ac> inner)
            {
                return base.Project(outer, inner ?? Enumerable.Empty<ac>());
            }
        }

        private abstract class JoinEnumerableBase<z, aa, y> : IOrderedSequence<y>, IEnumerable<y>, IEnumerable
        {
            protected readonly JoinSpec<z, aa, y> definition;
            protected readonly IndexScanBase<TKey> indexScan;
            private Func<z, aa, y> selector;
            private OrderSpec<y> orderedResult;
            private bool orderBuilt;
            public abstract IEnumerator<y> GetEnumerator();
            public abstract Function<aa, TKey> RightKeyFunction { get; }
            public abstract Function<z, TKey> LeftKeyFunction { get; }
            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            public OrderSpec<y> Order
            {
                get
                {
                    // The order description is built lazily once and reused; the flag, not a null
                    // check, marks it as built.
                    if (!orderBuilt)
                    {
                        JoinSpec<z, aa, y> spec = definition;
                        C1.LiveLinq.Order sortOrder = spec.g;
                        Function<z, TKey> leftKey = LeftKeyFunction;
                        Function<aa, TKey> rightKey = RightKeyFunction;
                        orderedResult = OrderSpec<y>.m<aa, z, y, TKey>(sortOrder, leftKey, rightKey, spec.d);
                        orderBuilt = true;
                    }

                    return orderedResult;
                }
            }

            protected int CompareKeys(TKey left, TKey right)
            {
                return indexScan.KeyComparer.Compare(left, right);
            }

            protected JoinEnumerableBase(IndexScanBase<TKey> index, JoinSpec<z, aa, y> spec)
            {
                indexScan = index;
                definition = spec;
                selector = definition.d.AsDelegate();
            }

            /// <summary>
            /// Any exception from the user's selector is wrapped in InvalidOperationException with
            /// the original kept as the inner exception.
            /// </summary>
            protected virtual y Project(z outer, aa inner)
            {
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

        private sealed partial class ConstantScan<ac, y> : JoinEnumerableBase<T, IEnumerable<ac>, y>
        {
            private readonly IEnumerable<ac> source;
            private readonly Function<ac, TKey> keyFunction;
            private readonly IEnumerable<y> cachedResult;
            public override Function<IEnumerable<ac>, TKey> RightKeyFunction => null;
            public override Function<T, TKey> LeftKeyFunction => indexScan.ParentRoot.KeySelector2;
            public ConstantScan(IEnumerable<ac> source, Function<ac, TKey> keyFunction, IndexScanBase<TKey> index, JoinSpec<T, IEnumerable<ac>, y> spec)
                : base(index, spec)
            {
                this.source = source;
                this.keyFunction = keyFunction;
                JoinSpec<T, IEnumerable<ac>, y> current = definition;
                // With no requested order the constructor builds the cached sequence; any other
                // order uses BuildSequence instead.
                if (current.g == C1.LiveLinq.Order.None)
                {
                    cachedResult = BuildCachedSequence();
                    return;
                }

                cachedResult = BuildSequence();
            }

            public override IEnumerator<y> GetEnumerator()
            {
                // The index count is checked on every enumeration, so a left index emptied after
                // construction returns nothing instead of the prebuilt sequence.
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<y>.Instance;
                }

                return cachedResult.GetEnumerator();
            }

            protected override y Project(T outer, IEnumerable<ac> inner)
            {
                return base.Project(outer, inner ?? Enumerable.Empty<ac>());
            }
        }
    }
}
