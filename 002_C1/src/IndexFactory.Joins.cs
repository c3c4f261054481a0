using System;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using C1.LiveLinq.Indexing.Search;

internal partial class IndexFactory<T>
{
    private abstract partial class IndexScanBase<TKey>
    {
        /// <summary>
        /// Keeps every bucket's subindexes in step with the node hierarchy. A node directly under
        /// the root becomes a new subindex in each bucket. A deeper node is passed to the subindex
        /// at its parent's position.
        /// </summary>
        public void InsertItem<TNode>(IndexItemNode<TNode> item)
        {
            if (ReferenceEquals(item.Parent, ParentRoot))
            {
                foreach (IndexBucket bucket in EnumerateAll())
                    bucket.AddSubindex(item);
            }
            else
            {
                var parent = (Subindex<T>) item.Parent;
                foreach (IndexBucket bucket in EnumerateAll())
                    bucket.Subindexes[parent.cj].InsertItem(item);
            }
        }

        /// <summary>
        /// Reverses InsertItem. A top-level subindex is dropped from each bucket, and a deeper one
        /// is removed through its parent's subindex.
        /// </summary>
        public void RemoveSubindex(Subindex<T> subindex)
        {
            if (ReferenceEquals(subindex.Parent, ParentRoot))
            {
                foreach (IndexBucket bucket in EnumerateAll())
                    RemoveFromLeaf(bucket, subindex);
            }
            else
            {
                var parent = (Subindex<T>) subindex.Parent;
                foreach (IndexBucket bucket in EnumerateAll())
                    bucket.Subindexes[parent.cj].RemoveSubindex(subindex);
            }
        }

        private static void RemoveFromLeaf(IndexBucket bucket, Subindex<T> subindex)
        {
            // When only one subindex is left, the whole list is cleared instead of removing by
            // position.
            if (bucket.Subindexes.Count > 1)
            {
                bucket.Subindexes.RemoveAt(subindex.d);
                return;
            }
            bucket.Subindexes.Clear();
        }

        /// <summary>
        /// This runs only in DEBUG builds; calls to it are removed from release builds.
        /// </summary>
        [Conditional("DEBUG")]
        public void Validate()
        {
            int checksum = 0;
            int count = 0;
            ILookup<TKey, T> lookup = null;
            // A lookup of all items by key is built only when the definition can scan its items.
            var scanner = (object) Definition as IIndexScanner<T>;
            if (scanner != null)
                lookup = scanner.All(Order.Unordered).ToLookup(ParentRoot.bt.AsDelegate());
            foreach (IndexBucket bucket in EnumerateAll())
            {
                count += bucket.ItemCount;
                // XOR makes the checksum independent of bucket order.
                checksum ^= DefaultComparer.GetHashCode(bucket.Key4);
            }
        }

        void IValidatable.Validate()
        {
        }

        /// <summary>
        /// A shared empty array, so empty results need no new allocation.
        /// </summary>
        private static readonly IndexBucket[] EmptyLeaves = new IndexBucket[0];

        private sealed partial class JoinScan<ac, y> : JoinEnumerableBase<T, ac, y>
        {
            private readonly IndexFactory<ac>.IndexScanBase<TKey> otherScan;
            private IEnumerable<y> orderedPairs;
            private IEnumerable<y> forwardPairs;
            private IEnumerable<y> reversePairs;

            public override Function<ac, TKey> RightKeyFunction
            {
                get { return otherScan.ParentRoot.bt; }
            }

            public override Function<T, TKey> LeftKeyFunction
            {
                get { return indexScan.ParentRoot.bt; }
            }

            public JoinScan(IndexScanBase<TKey> scan, IndexFactory<ac>.IndexScanBase<TKey> other, JoinSpec<T, ac, y> spec)
                : base(scan, spec)
            {
                otherScan = other;
            }

            /// <summary>
            /// Picks the cheapest strategy from the key counts on each side; an empty side means no
            /// matches, so it returns before touching either tree.
            /// </summary>
            public override IEnumerator<y> GetEnumerator()
            {
                // optimization: empty source(s)
                if (indexScan.Count == 0 || otherScan.Count == 0)
                    return EmptyEnumerator<y>.Instance;

                // optimization: a side has a single key
                if (indexScan.Count == 1)
                {
                    // With one key on each side, the sorted inner join yields at most one bucket
                    // pair.
                    if (otherScan.Count == 1)
                        return ScanForward();
                    // With one key on the left only, that key is looked up directly in the other
                    // index instead of walking it.
                    return ScanProbe();
                }
                // The mirror case: the right side's single key is looked up in this index.
                if (otherScan.Count == 1)
                    return ScanBackward();
                
                // optimization: matching dimensions?
                if (indexScan.Count == otherScan.Count && indexScan.HashChecksum == otherScan.HashChecksum)
                {
                    // storing the result of an index operation is easy if they are matching
                    if (orderedPairs == null)
                        orderedPairs = BuildOrderedPairs(definition.g != C1.LiveLinq.Order.Descending);

                    return orderedPairs.GetEnumerator();
                }

                // When this side has no more keys than the other, it drives the outer join. The
                // result is lazy and kept for reuse, like the ordered case.
                if (indexScan.Count <= otherScan.Count)
                {
                    if (forwardPairs == null)
                        forwardPairs = BuildPairs(indexScan, otherScan, Project, definition.g != C1.LiveLinq.Order.Descending);

                    return forwardPairs.GetEnumerator();
                }

                // Otherwise the other index drives the join. That needs a selector taking the
                // other side's item first, so the join function is wrapped for the swapped
                // argument order.
                if (reversePairs == null)
                {
                    var foo = definition.d.f().AsDelegate();
                    Func<ac, T, y> fin = (other, item) =>
                    {
                        // Any failure inside the user's join function comes out as an
                        // InvalidOperationException, with the original as the inner exception.
                        try { return foo(other, item); }
                        catch (Exception execption) { throw new InvalidOperationException(EMCommon.ab, execption); }
                    };
                    reversePairs = IndexFactory<ac>.IndexScanBase<TKey>.JoinScan<T, y>.BuildPairs(otherScan, indexScan, fin, definition.g != C1.LiveLinq.Order.Descending);
                }

                return reversePairs.GetEnumerator();
            }

            private IEnumerator<y> ScanInnerJoin()
            {
                // Walks matching key pairs in the direction set by the definition; any order other
                // than Descending counts as ascending.
                foreach (RedBlackTree2<TKey>.NodePair pair in indexScan.InnerJoin(otherScan, definition.g != C1.LiveLinq.Order.Descending))
                {
                    var foo = (IndexBucket) pair.a;
                    var bar = (IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket) pair.b;
                    // Single-item buckets skip the inner loop. Only many-to-many buckets need a
                    // nested loop, and there the smaller bucket is the outer loop.
                    if (foo.ItemCount == 1)
                    {
                        if (bar.ItemCount == 1)
                            yield return Project(foo.GetSingleItem(), bar.GetSingleItem());
                        else
                            foreach (ac other in bar)
                                yield return Project(foo.GetSingleItem(), other);
                    }
                    else
                    {
                        if (bar.ItemCount == 1)
                        {
                            ac single = bar.GetSingleItem();
                            foreach (T item in foo)
                                yield return Project(item, single);
                        }
                        else
                        {
                            // The larger bucket is the inner loop, so it is cached and enumerated
                            // repeatedly. Example: 2 items against 5 gives 2 passes over the
                            // cached 5, yielding 10 results. When the right bucket is the smaller
                            // one, results are grouped by right item, not left item.
                            if (foo.ItemCount < bar.ItemCount)
                            {
                                IEnumerable<ac> cached = C1.LiveLinq.Sequence.CacheIfQuery(bar);
                                foreach (T item in foo)
                                    foreach (ac other in cached)
                                        yield return Project(item, other);
                            }
                            else
                            {
                                IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(foo);
                                foreach (ac other in bar)
                                    foreach (T item in cached)
                                        yield return Project(item, other);
                            }
                        }
                    }
                }
            }

            private IEnumerator<y> ScanBackward()
            {
                var foo = otherScan.Root as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                // A null key on the single root bucket matches nothing, so no lookup is made.
                if (foo.Key4 == null)
                    yield break;
                // A missing match in this index ends the enumeration with no results.
                var bar = indexScan.Find2(foo.Key4) as IndexBucket;
                if (bar == null)
                    yield break;
                if (bar.ItemCount == 1)
                {
                    if (foo.ItemCount == 1)
                        yield return Project(bar.GetSingleItem(), foo.GetSingleItem());
                    else
                        foreach (ac other in foo)
                            yield return Project(bar.GetSingleItem(), other);
                }
                else
                {
                    if (foo.ItemCount == 1)
                    {
                        ac single = foo.GetSingleItem();
                        foreach (T item in bar)
                            yield return Project(item, single);
                    }
                    else
                    {
                        if (bar.ItemCount < foo.ItemCount)
                        {
                            IEnumerable<ac> cached = C1.LiveLinq.Sequence.CacheIfQuery(foo);
                            foreach (T item in bar)
                                foreach (ac other in cached)
                                    yield return Project(item, other);
                        }
                        else
                        {
                            IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(bar);
                            foreach (ac other in foo)
                                foreach (T item in cached)
                                    yield return Project(item, other);
                        }
                    }
                }
            }

            private IEnumerator<y> ScanProbe()
            {
                var foo = indexScan.Root as IndexBucket;
                // Same null-key rule as the backward scan, applied to this side's root bucket.
                if (foo.Key4 == null)
                    yield break;
                var bar = otherScan.Find2(foo.Key4) as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                if (bar == null)
                    yield break;
                if (foo.ItemCount == 1)
                {
                    if (bar.ItemCount == 1)
                        yield return Project(foo.GetSingleItem(), bar.GetSingleItem());
                    else
                        foreach (ac other in bar)
                            yield return Project(foo.GetSingleItem(), other);
                }
                else
                {
                    if (bar.ItemCount == 1)
                    {
                        ac single = bar.GetSingleItem();
                        foreach (T item in foo)
                            yield return Project(item, single);
                    }
                    else
                    {
                        if (foo.ItemCount < bar.ItemCount)
                        {
                            IEnumerable<ac> cached = C1.LiveLinq.Sequence.CacheIfQuery(bar);
                            foreach (T item in foo)
                                foreach (ac other in cached)
                                    yield return Project(item, other);
                        }
                        else
                        {
                            IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(foo);
                            foreach (ac other in bar)
                                foreach (T item in cached)
                                    yield return Project(item, other);
                        }
                    }
                }
            }

            /// <summary>
            /// Shared by the ordered and outer join paths. The bucket pairs must come from this
            /// index and the other index in that order, because the casts assume it.
            /// </summary>
            private static IEnumerable<y> CreatePairEnumerable(IEnumerable<RedBlackTree2<TKey>.NodePair> pairs, Func<T, ac, y> selector)
            {
                foreach (RedBlackTree2<TKey>.NodePair pair in pairs)
                {
                    var foo = pair.a as IndexBucket;
                    var bar = pair.b as IndexFactory<ac>.IndexScanBase<TKey>.IndexBucket;
                    if (foo.ItemCount == 1)
                    {
                        if (bar.ItemCount == 1)
                            yield return selector(foo.GetSingleItem(), bar.GetSingleItem());
                        else
                            foreach (ac other in bar)
                                yield return selector(foo.GetSingleItem(), other);
                    }
                    else
                    {
                        if (bar.ItemCount == 1)
                        {
                            ac single = bar.GetSingleItem();
                            foreach (T item in foo)
                                yield return selector(item, single);
                        }
                        else
                        {
                            // Same sizing rule as the forward scan: cache the larger bucket and
                            // loop over it once per item of the smaller one.
                            if (foo.ItemCount < bar.ItemCount)
                            {
                                IEnumerable<ac> cached = C1.LiveLinq.Sequence.CacheIfQuery(bar);
                                foreach (T item in foo)
                                    foreach (ac other in cached)
                                        yield return selector(item, other);
                            }
                            else
                            {
                                IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(foo);
                                foreach (ac other in bar)
                                    foreach (T item in cached)
                                        yield return selector(item, other);
                            }
                        }
                    }
                }
            }

            private IEnumerable<y> BuildOrderedPairs(bool ascending)
            {
                return CreatePairEnumerable(indexScan.InnerJoin(otherScan, ascending), Project);
            }

            private static IEnumerable<y> BuildPairs(RedBlackTree2<TKey> left, RedBlackTree2<TKey> right, Func<T, ac, y> selector, bool ascending)
            {
                return CreatePairEnumerable(left.JoinOuter(right, ascending), selector);
            }
        }
    }
}
