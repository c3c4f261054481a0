/*
 * Produces the results of an equi-join between two indexes that share the key type TKey, and keeps
 * per-bucket subindex lists in step when items or subindexes are added or removed.
 * JoinScan.GetEnumerator picks a strategy from the key counts of both sides. It returns nothing
 * when either side is empty, probes the other side for a lone key, or merges the two key trees
 * into pairs of matching buckets. Each pair of buckets is expanded into the cross product of their
 * items through Project or a selector. The merged-pair sequences are built lazily on the first
 * call and kept in fields for later enumerations.
 */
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
        /// When the item hangs directly off ParentRoot, every bucket gets it as a new subindex.
        /// Otherwise the item's parent is a Subindex, and its Position picks the matching entry in
        /// each bucket's Subindexes list, so all buckets must keep those lists aligned by position.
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
                    bucket.Subindexes[parent.Position].InsertItem(item);
            }
        }

        /// <summary>
        /// Mirrors InsertItem: root-level subindexes are dropped from each bucket's own list, and
        /// nested ones are removed from the subindex at the parent's Position in every bucket.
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
                    bucket.Subindexes[parent.Position].RemoveSubindex(subindex);
            }
        }

        /// <summary>
        /// With two or more entries, only the entry at the subindex's Position is removed, which
        /// shifts later positions down by one. A list of exactly one entry is emptied with Clear
        /// instead.
        /// </summary>
        private static void RemoveFromLeaf(IndexBucket bucket, Subindex<T> subindex)
        {
            if (bucket.Subindexes.Count > 1)
            {
                bucket.Subindexes.RemoveAt(subindex.Position);
                return;
            }
            bucket.Subindexes.Clear();
        }

        /// <summary>
        /// Because of the Conditional attribute, call sites are compiled away unless DEBUG is
        /// defined. The method builds a lookup of all items from Definition grouped by the root key
        /// selector, when Definition is an IIndexScanner. It then totals ItemCount over all buckets
        /// and XORs the hash codes of their keys, so two buckets with hashes 5 and 3 give a
        /// checksum of 6.
        /// </summary>
        [Conditional("DEBUG")]
        public void Validate()
        {
            int checksum = 0;
            int count = 0;
            ILookup<TKey, T> lookup = null;
            var scanner = (object) Definition as IIndexScanner<T>;
            if (scanner != null)
                lookup = scanner.All(Order.Unordered).ToLookup(ParentRoot.KeySelector.AsDelegate());
            foreach (IndexBucket bucket in EnumerateAll())
            {
                count += bucket.ItemCount;
                checksum ^= DefaultComparer.GetHashCode(bucket.Key4);
            }
        }

        /// <summary>
        /// The explicit interface implementation has an empty body, so calls made through
        /// IValidatable do nothing in any build.
        /// </summary>
        void IValidatable.Validate()
        {
        }

        /// <summary>
        /// A shared zero-length array, so a fresh empty array need not be allocated each time one
        /// is required.
        /// </summary>
        private static readonly IndexBucket[] EmptyLeaves = new IndexBucket[0];

        private sealed partial class JoinScan<TInner, TResult> : JoinEnumerableBase<T, TInner, TResult>
        {
            /// <summary>
            /// The right-hand index of the join, whose items are of type TInner and whose keys are
            /// compared with those of indexScan.
            /// </summary>
            private readonly IndexFactory<TInner>.IndexScanBase<TKey> otherScan;
            /// <summary>
            /// Each of these three holds a lazily built result sequence for one strategy and is
            /// reused on later calls to GetEnumerator.
            /// </summary>
            private IEnumerable<TResult> orderedPairs;
            private IEnumerable<TResult> forwardPairs;
            private IEnumerable<TResult> reversePairs;

            /// <summary>
            /// Hands the base class the key selector of the right side's root, mirrored by
            /// LeftKeyFunction for the left side.
            /// </summary>
            public override Function<TInner, TKey> RightKeyFunction
            {
                get { return otherScan.ParentRoot.KeySelector; }
            }

            public override Function<T, TKey> LeftKeyFunction
            {
                get { return indexScan.ParentRoot.KeySelector; }
            }

            public JoinScan(IndexScanBase<TKey> scan, IndexFactory<TInner>.IndexScanBase<TKey> other, JoinSpec<T, TInner, TResult> spec)
                : base(scan, spec)
            {
                otherScan = other;
            }

            /// <summary>
            /// Count is treated here as the number of distinct keys on a side. The strategy follows
            /// from it: two sides with one key each use ScanForward, and a single left key is
            /// looked up in the right with ScanProbe. A single right key is looked up in the left
            /// with ScanBackward. Larger sides are merged through their key trees.
            /// </summary>
            public override IEnumerator<TResult> GetEnumerator()
            {
                // optimization: empty source(s)
                if (indexScan.Count == 0 || otherScan.Count == 0)
                    return EmptyEnumerator<TResult>.Instance;

                // optimization: a side has a single key
                if (indexScan.Count == 1)
                {
                    // Both sides hold exactly one key, so neither needs a tree lookup.
                    if (otherScan.Count == 1)
                        return ScanForward();
                    return ScanProbe();
                }
                // The left side has several keys and the right side has one, so the left tree is
                // searched for the right key.
                if (otherScan.Count == 1)
                    return ScanBackward();
                
                // optimization: matching dimensions?
                if (indexScan.Count == otherScan.Count && indexScan.HashChecksum == otherScan.HashChecksum)
                {
                    // storing the result of an index operation is easy if they are matching
                    if (orderedPairs == null)
                        orderedPairs = BuildOrderedPairs(definition.Order != C1.LiveLinq.Order.Descending);

                    // Chosen when both sides have the same key count and the same HashChecksum.
                    // The pairs come from InnerJoin over the two trees, in descending order only
                    // when the definition says Descending.
                    return orderedPairs.GetEnumerator();
                }

                // The side with fewer keys, or the left side on a tie, drives BuildPairs. For
                // example, 3 left keys against 10 right keys walk the left tree and join it
                // against the right tree.
                if (indexScan.Count <= otherScan.Count)
                {
                    if (forwardPairs == null)
                        forwardPairs = BuildPairs(indexScan, otherScan, Project, definition.Order != C1.LiveLinq.Order.Descending);

                    return forwardPairs.GetEnumerator();
                }

                // The right side has more keys, so the trees are passed in reversed roles through
                // the TInner instantiation. That code calls its selector as (inner, outer), so the
                // result selector is swapped to keep the caller's (T, TInner) order.
                if (reversePairs == null)
                {
                    var swappedSelector = definition.ResultSelector.Swap().AsDelegate();
                    Func<TInner, T, TResult> swappedProject = (other, item) =>
                    {
                        // Any exception from the user's selector is wrapped in an
                        // InvalidOperationException that keeps the original as its inner
                        // exception.
                        try { return swappedSelector(other, item); }
                        catch (Exception exception) { throw new InvalidOperationException(EMCommon.ab, exception); }
                    };
                    reversePairs = IndexFactory<TInner>.IndexScanBase<TKey>.JoinScan<T, TResult>.BuildPairs(otherScan, indexScan, swappedProject, definition.Order != C1.LiveLinq.Order.Descending);
                }

                return reversePairs.GetEnumerator();
            }

            /// <summary>
            /// Walks the node pairs from InnerJoin and casts each side back to its bucket type. It
            /// then expands every matched pair into all item combinations, as CreatePairEnumerable
            /// does.
            /// </summary>
            private IEnumerator<TResult> ScanInnerJoin()
            {
                foreach (RedBlackTree2<TKey>.NodePair pair in indexScan.InnerJoin(otherScan, definition.Order != C1.LiveLinq.Order.Descending))
                {
                    var leftBucket = (IndexBucket) pair.First;
                    var rightBucket = (IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket) pair.Second;
                    // When a bucket holds exactly one item, GetSingleItem reads it directly
                    // instead of enumerating the bucket.
                    if (leftBucket.ItemCount == 1)
                    {
                        if (rightBucket.ItemCount == 1)
                            yield return Project(leftBucket.GetSingleItem(), rightBucket.GetSingleItem());
                        else
                            foreach (TInner other in rightBucket)
                                yield return Project(leftBucket.GetSingleItem(), other);
                    }
                    else
                    {
                        if (rightBucket.ItemCount == 1)
                        {
                            TInner single = rightBucket.GetSingleItem();
                            foreach (T item in leftBucket)
                                yield return Project(item, single);
                        }
                        else
                        {
                            // When both buckets hold several items, the smaller one is the outer
                            // loop. The larger one goes through CacheIfQuery and is replayed once
                            // per outer item. For 2 left and 3 right items, the right side is
                            // cached and replayed twice, yielding 6 results grouped by left item.
                            if (leftBucket.ItemCount < rightBucket.ItemCount)
                            {
                                IEnumerable<TInner> cached = C1.LiveLinq.Sequence.CacheIfQuery(rightBucket);
                                foreach (T item in leftBucket)
                                    foreach (TInner other in cached)
                                        yield return Project(item, other);
                            }
                            else
                            {
                                IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(leftBucket);
                                foreach (TInner other in rightBucket)
                                    foreach (T item in cached)
                                        yield return Project(item, other);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The right side's Root is its only bucket. A null Key4 ends the sequence with no
            /// results, and so does a key that FindNode cannot locate in the left tree. For
            /// example, a right key of 7 against left keys 3, 7 and 9 pairs only with the left
            /// bucket for key 7.
            /// </summary>
            private IEnumerator<TResult> ScanBackward()
            {
                var rightBucket = otherScan.Root as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                if (rightBucket.Key4 == null)
                    yield break;
                var leftBucket = indexScan.FindNode(rightBucket.Key4) as IndexBucket;
                if (leftBucket == null)
                    yield break;
                if (leftBucket.ItemCount == 1)
                {
                    if (rightBucket.ItemCount == 1)
                        yield return Project(leftBucket.GetSingleItem(), rightBucket.GetSingleItem());
                    else
                        foreach (TInner other in rightBucket)
                            yield return Project(leftBucket.GetSingleItem(), other);
                }
                else
                {
                    if (rightBucket.ItemCount == 1)
                    {
                        TInner single = rightBucket.GetSingleItem();
                        foreach (T item in leftBucket)
                            yield return Project(item, single);
                    }
                    else
                    {
                        if (leftBucket.ItemCount < rightBucket.ItemCount)
                        {
                            IEnumerable<TInner> cached = C1.LiveLinq.Sequence.CacheIfQuery(rightBucket);
                            foreach (T item in leftBucket)
                                foreach (TInner other in cached)
                                    yield return Project(item, other);
                        }
                        else
                        {
                            IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(leftBucket);
                            foreach (TInner other in rightBucket)
                                foreach (T item in cached)
                                    yield return Project(item, other);
                        }
                    }
                }
            }

            /// <summary>
            /// The mirror of ScanBackward. The single left bucket's key is looked up in the right
            /// tree, and a null key or a missing right bucket yields no results.
            /// </summary>
            private IEnumerator<TResult> ScanProbe()
            {
                var leftBucket = indexScan.Root as IndexBucket;
                if (leftBucket.Key4 == null)
                    yield break;
                var rightBucket = otherScan.FindNode(leftBucket.Key4) as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                if (rightBucket == null)
                    yield break;
                if (leftBucket.ItemCount == 1)
                {
                    if (rightBucket.ItemCount == 1)
                        yield return Project(leftBucket.GetSingleItem(), rightBucket.GetSingleItem());
                    else
                        foreach (TInner other in rightBucket)
                            yield return Project(leftBucket.GetSingleItem(), other);
                }
                else
                {
                    if (rightBucket.ItemCount == 1)
                    {
                        TInner single = rightBucket.GetSingleItem();
                        foreach (T item in leftBucket)
                            yield return Project(item, single);
                    }
                    else
                    {
                        if (leftBucket.ItemCount < rightBucket.ItemCount)
                        {
                            IEnumerable<TInner> cached = C1.LiveLinq.Sequence.CacheIfQuery(rightBucket);
                            foreach (T item in leftBucket)
                                foreach (TInner other in cached)
                                    yield return Project(item, other);
                        }
                        else
                        {
                            IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(leftBucket);
                            foreach (TInner other in rightBucket)
                                foreach (T item in cached)
                                    yield return Project(item, other);
                        }
                    }
                }
            }

            /// <summary>
            /// Uses the same per-bucket expansion as the scan methods, but through a passed-in
            /// selector so the swapped projection can reuse it. As an iterator method it does no
            /// work until enumerated, and it runs again for every new enumeration of the cached
            /// field.
            /// </summary>
            private static IEnumerable<TResult> CreatePairEnumerable(IEnumerable<RedBlackTree2<TKey>.NodePair> pairs, Func<T, TInner, TResult> selector)
            {
                foreach (RedBlackTree2<TKey>.NodePair pair in pairs)
                {
                    var leftBucket = pair.First as IndexBucket;
                    var rightBucket = pair.Second as IndexFactory<TInner>.IndexScanBase<TKey>.IndexBucket;
                    if (leftBucket.ItemCount == 1)
                    {
                        if (rightBucket.ItemCount == 1)
                            yield return selector(leftBucket.GetSingleItem(), rightBucket.GetSingleItem());
                        else
                            foreach (TInner other in rightBucket)
                                yield return selector(leftBucket.GetSingleItem(), other);
                    }
                    else
                    {
                        if (rightBucket.ItemCount == 1)
                        {
                            TInner single = rightBucket.GetSingleItem();
                            foreach (T item in leftBucket)
                                yield return selector(item, single);
                        }
                        else
                        {
                            // For 3 left and 2 right items this takes the else branch below: the
                            // left bucket is cached, the right bucket is the outer loop, and
                            // results come out as (l1,r1), (l2,r1), (l3,r1), then the same for r2.
                            if (leftBucket.ItemCount < rightBucket.ItemCount)
                            {
                                IEnumerable<TInner> cached = C1.LiveLinq.Sequence.CacheIfQuery(rightBucket);
                                foreach (T item in leftBucket)
                                    foreach (TInner other in cached)
                                        yield return selector(item, other);
                            }
                            else
                            {
                                IEnumerable<T> cached = C1.LiveLinq.Sequence.CacheIfQuery(leftBucket);
                                foreach (TInner other in rightBucket)
                                    foreach (T item in cached)
                                        yield return selector(item, other);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// The ascending flag is captured the first time GetEnumerator stores the result, and
            /// the stored sequence is reused after that.
            /// </summary>
            private IEnumerable<TResult> BuildOrderedPairs(bool ascending)
            {
                return CreatePairEnumerable(indexScan.InnerJoin(otherScan, ascending), Project);
            }

            /// <summary>
            /// The static form lets the reversed case call the TInner instantiation with the sides
            /// swapped. Key pairs come from left.JoinOuter against right in the requested order.
            /// </summary>
            private static IEnumerable<TResult> BuildPairs(RedBlackTree2<TKey> left, RedBlackTree2<TKey> right, Func<T, TInner, TResult> selector, bool ascending)
            {
                return CreatePairEnumerable(left.JoinOuter(right, ascending), selector);
            }
        }
    }
}
