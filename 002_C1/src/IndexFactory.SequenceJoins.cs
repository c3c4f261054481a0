/*
 * Joins an index tree of T items with an outer sequence by key. ConstantScan walks the index
 * buckets with one of two hand-written iterators, ConstantIterator in key order or
 * LookupJoinEnumerator in no set order, and projects each bucket item together with the outer
 * items of its key. ExpressionJoin pairs each outer item with the buckets whose keys are below or
 * above its key. EnumerableJoin and EnumerableSelfGroupJoin choose a result sequence in their
 * constructors, one for a default Order and another for any other Order. Both iterators keep one
 * state number: -2 created, 0 ready, -1 running or ended, -3 walking buckets, -4 walking the items
 * of one bucket, and 1 or 2 paused after yielding a single-item bucket or an item from a larger
 * bucket.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

partial class IndexFactory<T>
{
    private abstract partial class IndexScanBase<TKey>
    {
        private sealed partial class ConstantScan<TInner, TResult> : IndexFactory<T>.IndexScanBase<TKey>.JoinEnumerableBase<T, IEnumerable<TInner>, TResult>
        {
            private sealed partial class ConstantIterator : IEnumerable<TResult>, IEnumerable, IEnumerator<TResult>, IDisposable, IEnumerator
            {
                /// <summary>
                /// On the first call the outer source is grouped by key, and the index scan is
                /// asked to pair its buckets with those groups. Each later call resumes from the
                /// state it left. A one-item bucket yields at once and pauses at 1. A larger bucket
                /// gets an item enumerator that is walked under -4 and pauses at 2.
                /// </summary>
                bool IEnumerator.MoveNext()
                {
                    // Set just before each return; if anything throws first, the finally block
                    // disposes whatever enumerators the state shows open.
                    bool finished = false;
                    try
                    {
                        IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<TInner, TResult> scan = this.owner;
                        switch (state)
                        {
                            case 0:
                            {
                                // While grouping runs the state is -1, so if the key function or
                                // the source throws, Dispose finds no enumerator to release.
                                state = -1;
                                // Example: outer items a, b and c with keys 5, 3 and 5 give the
                                // groups {3: [b], 5: [a, c]}, so all outer items of one key share
                                // one list.
                                TreeDictionary<TKey, List<TInner>> groups = new TreeDictionary<TKey, List<TInner>>();
                                Func<TInner, TKey> func = scan.keyFunction.AsDelegate();
                                foreach (TInner value in scan.source)
                                {
                                    // A node with no list yet has a null Value, and the check
                                    // below gives it one; later items with an equal key add to
                                    // that same list.
                                    EntryNode<TKey, List<TInner>> entry = groups.FindOrAdd(func(value)) as EntryNode<TKey, List<TInner>>;
                                    if (entry.Value == null)
                                    {
                                        entry.Value = new List<TInner>();
                                    }

                                    entry.Value.Add(value);
                                }

                                // Only Order.Ascending passes true; every other Order value passes
                                // false. State -3 then means the outer enumerator is open and must
                                // be disposed.
                                this.outerEnumerator = scan.indexScan.OuterJoin(groups, scan.definition.Order == C1.LiveLinq.Order.Ascending).GetEnumerator();
                                state = -3;
                                break;
                            }

                            // Resuming after a single-item bucket: its outer list is dropped and
                            // the loop moves to the next pair.
                            case 1:
                                state = -3;
                                this.innerSeq = null;
                                break;

                            // Resuming inside a larger bucket: the loop continues with that
                            // bucket's item enumerator.
                            case 2:
                                state = -4;
                                break;

                            // State -1 (ended, disposed or failed) and any unknown state keep
                            // returning false.
                            default:
                                finished = true;
                                return false;
                        }

                        while (true)
                        {
                            if (state == -4)
                            {
                                // Every item of the current bucket is projected with the same
                                // outer list, innerSeq, which is set when the bucket was reached.
                                if (this.innerEnumerator.MoveNext())
                                {
                                    T item = this.innerEnumerator.Current;
                                    current = scan.Project(item, this.innerSeq);
                                    state = 2;
                                    finished = true;
                                    return true;
                                }

                                // DisposeInnerEnumerator resets the state to -3, so the loop falls
                                // through to fetch the next pair.
                                DisposeInnerEnumerator();
                                this.innerEnumerator = null;
                                this.innerSeq = null;
                            }

                            if (!this.outerEnumerator.MoveNext())
                            {
                                break;
                            }

                            RedBlackTree2<TKey>.NodePair pair = this.outerEnumerator.Current;
                            IndexBucket bucket = pair.First as IndexBucket;
                            this.innerSeq = null;
                            // A bucket with no matching group still yields its items, projected
                            // with a null outer sequence.
                            if (pair.Second != null)
                            {
                                EntryNode<TKey, List<TInner>> matched = pair.Second as EntryNode<TKey, List<TInner>>;
                                this.innerSeq = matched.Value;
                            }

                            // A one-item bucket is projected straight from GetSingleItem, without
                            // opening an item enumerator.
                            if (bucket.ItemCount == 1)
                            {
                                current = scan.Project(bucket.GetSingleItem(), this.innerSeq);
                                state = 1;
                                finished = true;
                                return true;
                            }

                            this.innerEnumerator = bucket.GetEnumerator();
                            state = -4;
                        }

                        // DisposeOuterEnumerator sets -1, so any later MoveNext reaches the
                        // default case and returns false.
                        DisposeOuterEnumerator();
                        this.outerEnumerator = null;
                        finished = true;
                        return false;
                    }
                    finally
                    {
                        // Reached with finished false only when an exception escaped; Dispose then
                        // closes the enumerators that the current state shows open.
                        if (!finished)
                        {
                            ((IDisposable)this).Dispose();
                        }
                    }
                }

                /// <summary>
                /// Sets -1 before disposing, so a second Dispose or MoveNext does nothing more.
                /// </summary>
                private void DisposeOuterEnumerator()
                {
                    state = -1;
                    if (this.outerEnumerator != null)
                    {
                        this.outerEnumerator.Dispose();
                    }
                }

                /// <summary>
                /// Sets -3, not -1, because the outer enumerator is still open and Dispose must
                /// still release it.
                /// </summary>
                private void DisposeInnerEnumerator()
                {
                    state = -3;
                    if (this.innerEnumerator != null)
                    {
                        this.innerEnumerator.Dispose();
                    }
                }

                TResult IEnumerator<TResult>.Current
                {
                    [DebuggerHidden] get { return current; }
                }

                [DebuggerHidden]
                void IEnumerator.Reset()
                {
                    // A new pass needs a new call to GetEnumerator, which starts from the grouping
                    // step again.
                    throw new NotSupportedException();
                }

                object IEnumerator.Current
                {
                    [DebuggerHidden] get { return current; }
                }

                [DebuggerHidden]
                IEnumerator<TResult> IEnumerable<TResult>.GetEnumerator()
                {
                    ConstantIterator iterator;
                    // Only the first request on the creating thread reuses this object, moving it
                    // from -2 to 0. Every other request gets a fresh iterator with the same owner,
                    // so two passes never share their walk state.
                    if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                    {
                        state = 0;
                        iterator = this;
                    }
                    else
                    {
                        iterator = new ConstantIterator(0);
                        iterator.owner = owner;
                    }

                    return iterator;
                }

                [DebuggerHidden]
                IEnumerator IEnumerable.GetEnumerator()
                {
                    return ((IEnumerable<TResult>)this).GetEnumerator();
                }
            }

            /// <summary>
            /// Unordered twin of ConstantIterator: same states and disposal rules, but outer items
            /// are indexed in an ILookup and buckets come from EnumerateAll.
            /// </summary>
            private sealed class LookupJoinEnumerator : IEnumerable<TResult>, IEnumerable, IEnumerator<TResult>, IDisposable, IEnumerator
            {
                private int state;

                private TResult current;

                private int threadId;

                public IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<TInner, TResult> owner;

                /// <summary>
                /// Built on the first MoveNext from the whole outer source, keyed by the scan's key
                /// function.
                /// </summary>
                private ILookup<TKey, TInner> keyLookup;

                /// <summary>
                /// Yields tree nodes, each of which is cast to IndexBucket when read.
                /// </summary>
                private IEnumerator<TreeNode<TKey>> groupEnumerator;

                /// <summary>
                /// The outer items for the current bucket's key; kept while that bucket's items are
                /// walked.
                /// </summary>
                private IEnumerable<TInner> matchedItems;

                private IEnumerator<T> innerEnumerator;

                [DebuggerHidden]
                public LookupJoinEnumerator(int initialState)
                {
                    state = initialState;
                    this.threadId = Environment.CurrentManagedThreadId;
                }

                [DebuggerHidden]
                void IDisposable.Dispose()
                {
                    // States -3, 1, 2 and -4 mean the bucket enumerator is open; states -4 and 2
                    // mean an item enumerator is open as well, and that one is closed first.
                    if (state == -4 || state == -3 || state == 1 || state == 2)
                    {
                        try
                        {
                            if (state == -4 || state == 2)
                            {
                                DisposeInnerEnumerator();
                            }
                        }
                        finally
                        {
                            DisposeGroupEnumerator();
                        }
                    }
                }

                bool IEnumerator.MoveNext()
                {
                    bool finished = false;
                    try
                    {
                        IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<TInner, TResult> scan = this.owner;
                        switch (state)
                        {
                            case 0:
                                state = -1;
                                // Building the lookup reads the whole outer source before the
                                // first result; if it throws, the state is still -1 and nothing is
                                // left to dispose.
                                this.keyLookup = scan.source.ToLookup(scan.keyFunction.AsDelegate());
                                this.groupEnumerator = scan.indexScan.EnumerateAll().GetEnumerator();
                                state = -3;
                                break;

                            case 1:
                                state = -3;
                                this.matchedItems = null;
                                break;

                            case 2:
                                state = -4;
                                break;

                            default:
                                finished = true;
                                return false;
                        }

                        while (true)
                        {
                            if (state == -4)
                            {
                                if (this.innerEnumerator.MoveNext())
                                {
                                    T item = this.innerEnumerator.Current;
                                    current = scan.Project(item, this.matchedItems);
                                    state = 2;
                                    finished = true;
                                    return true;
                                }

                                DisposeInnerEnumerator();
                                this.innerEnumerator = null;
                                this.matchedItems = null;
                            }

                            if (!this.groupEnumerator.MoveNext())
                            {
                                break;
                            }

                            IndexBucket bucket = (IndexBucket)this.groupEnumerator.Current;
                            // A null bucket key is given a null outer sequence and is not looked
                            // up. For any other key the lookup gives an empty sequence when no
                            // outer item has that key, so every bucket is projected.
                            this.matchedItems = (bucket.Key4 == null) ? null : this.keyLookup[bucket.Key4];
                            // Same shortcut as in the ordered iterator: one item is projected
                            // without an item enumerator and the state pauses at 1.
                            if (bucket.ItemCount == 1)
                            {
                                current = scan.Project(bucket.GetSingleItem(), this.matchedItems);
                                state = 1;
                                finished = true;
                                return true;
                            }

                            this.innerEnumerator = bucket.GetEnumerator();
                            state = -4;
                        }

                        // Ends the walk; the state becomes -1 so further calls return false.
                        DisposeGroupEnumerator();
                        this.groupEnumerator = null;
                        finished = true;
                        return false;
                    }
                    finally
                    {
                        if (!finished)
                        {
                            ((IDisposable)this).Dispose();
                        }
                    }
                }

                private void DisposeGroupEnumerator()
                {
                    state = -1;
                    if (this.groupEnumerator != null)
                    {
                        this.groupEnumerator.Dispose();
                    }
                }

                private void DisposeInnerEnumerator()
                {
                    // Leaves -3 so the group enumerator is still released by a later Dispose.
                    state = -3;
                    if (this.innerEnumerator != null)
                    {
                        this.innerEnumerator.Dispose();
                    }
                }

                TResult IEnumerator<TResult>.Current
                {
                    [DebuggerHidden] get { return current; }
                }

                [DebuggerHidden]
                void IEnumerator.Reset()
                {
                    throw new NotSupportedException();
                }

                object IEnumerator.Current
                {
                    [DebuggerHidden] get { return current; }
                }

                [DebuggerHidden]
                IEnumerator<TResult> IEnumerable<TResult>.GetEnumerator()
                {
                    LookupJoinEnumerator enumerator;
                    // Same rule as ConstantIterator: reuse only from -2 on the creating thread,
                    // otherwise a fresh enumerator at 0.
                    if (state == -2 && threadId == Environment.CurrentManagedThreadId)
                    {
                        state = 0;
                        enumerator = this;
                    }
                    else
                    {
                        enumerator = new LookupJoinEnumerator(0);
                        enumerator.owner = owner;
                    }

                    return enumerator;
                }

                [DebuggerHidden]
                IEnumerator IEnumerable.GetEnumerator()
                {
                    return ((IEnumerable<TResult>)this).GetEnumerator();
                }
            }
        }

        /// <summary>
        /// Inequality join: each outer item is paired with every index item whose key lies on one
        /// side of the outer item's key. Results follow outer order and then the walk direction,
        /// and no order spec is reported.
        /// </summary>
        private class ExpressionJoin<TOuter, TResult> : IOrderedSequence<TResult>, IEnumerable<TResult>, IEnumerable
        {
            private readonly IEnumerable<TOuter> outerItems;

            private readonly IndexFactory<T>.IndexScanBase<TKey> indexScan;

            private readonly Func<TOuter, TKey> keySelector;

            private readonly JoinSpec<T, TOuter, TResult> joinDescriptor;

            public OrderSpec<TResult> Order
            {
                get { return null; }
            }

            public ExpressionJoin(IndexFactory<T>.IndexScanBase<TKey> scan, IEnumerable<TOuter> items, Func<TOuter, TKey> selector, JoinSpec<T, TOuter, TResult> descriptor)
            {
                // Any Order other than the default is refused here, before any field is set.
                if (descriptor.Order != default(C1.LiveLinq.Order))
                {
                    throw new NotSupportedException(EMIndexing.l);
                }

                indexScan = scan;
                this.keySelector = selector;
                this.joinDescriptor = descriptor;
                outerItems = items;
            }

            public IEnumerator<TResult> GetEnumerator()
            {
                // The buckets are flattened on each enumeration. Any operator other than the four
                // inequalities throws through EnumValidator.
                IndexBucket[] buckets = indexScan.FlattenNodes();
                switch (this.joinDescriptor.Operator)
                {
                    case JoinOperator.Less:
                        return CreateLessIterator(buckets, false);
                    case JoinOperator.LessOrEqual:
                        return CreateLessIterator(buckets, true);
                    case JoinOperator.Greater:
                        return CreateGreaterIterator(buckets, false);
                    case JoinOperator.GreaterOrEqual:
                        return CreateGreaterIterator(buckets, true);
                    default:
                        throw EnumValidator.InvalidValue(this.joinDescriptor.Operator);
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            /// <summary>
            /// Walks the buckets from the front and stops at the first one whose key is not below
            /// the outer key, or not at or below it when inclusive, so it depends on the flattened
            /// buckets being in ascending key order. Example: keys 1, 3, 5 and outer key 3: Less
            /// yields bucket 1 and stops at 3; LessOrEqual yields 1 and 3 and stops at 5.
            /// </summary>
            private IEnumerator<TResult> CreateLessIterator(IndexBucket[] buckets, bool inclusive)
            {
                // The comparison stops when Compare(bucketKey, key) >= bound; a bound of 1 lets an
                // equal key (0) through, a bound of 0 stops on it.
                int bound = inclusive ? 1 : 0;
                Func<T, TOuter, TResult> projector = joinDescriptor.ResultSelector.AsDelegate();
                foreach (TOuter outer in outerItems)
                {
                    TKey key = keySelector(outer);
                    for (int index = 0; index < buckets.Length; index++)
                    {
                        if (indexScan.KeyComparer.Compare(buckets[index].Key4, key) >= bound)
                        {
                            break;
                        }

                        foreach (T item in buckets[index])
                        {
                            yield return projector(item, outer);
                        }
                    }
                }
            }

            /// <summary>
            /// Mirror of the Less walk, from the last bucket down. Example: keys 1, 3, 5 and outer
            /// key 3: Greater yields 5 and stops at 3; GreaterOrEqual, with bound -1, yields 5 and
            /// 3 and stops at 1. An outer item with no such bucket yields nothing.
            /// </summary>
            private IEnumerator<TResult> CreateGreaterIterator(IndexBucket[] buckets, bool inclusive)
            {
                int bound = inclusive ? -1 : 0;
                Func<T, TOuter, TResult> projector = joinDescriptor.ResultSelector.AsDelegate();
                foreach (TOuter outer in outerItems)
                {
                    TKey key = keySelector(outer);
                    for (int index = buckets.Length - 1; index >= 0; index--)
                    {
                        if (indexScan.KeyComparer.Compare(buckets[index].Key4, key) <= bound)
                        {
                            break;
                        }

                        foreach (T item in buckets[index])
                        {
                            yield return projector(item, outer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Equality join of an outer sequence with the index, inner style: outer items whose key
        /// has no bucket give no results.
        /// </summary>
        private sealed class EnumerableJoin<TOuter, TResult> : IndexFactory<T>.IndexScanBase<TKey>.JoinEnumerableBase<T, TOuter, TResult>
        {
            private readonly IEnumerable<TOuter> sourceItems;

            private readonly Function<TOuter, TKey> keyFunction;

            private readonly IEnumerable<TResult> results;

            public override Function<T, TKey> LeftKeyFunction
            {
                get { return indexScan.ParentRoot.KeySelector; }
            }

            public override Function<TOuter, TKey> RightKeyFunction
            {
                get { return keyFunction; }
            }

            public EnumerableJoin(IEnumerable<TOuter> items, Function<TOuter, TKey> keys, IndexFactory<T>.IndexScanBase<TKey> scan, JoinSpec<T, TOuter, TResult> spec)
                : base(scan, spec)
            {
                sourceItems = items;
                keyFunction = keys;
                // The sequence is chosen once, from the join spec's Order, and is enumerated again
                // on each GetEnumerator.
                if (definition.Order == default(C1.LiveLinq.Order))
                {
                    results = EnumerateUnordered();
                }
                else
                {
                    results = BuildOrderedResults();
                }
            }

            public override IEnumerator<TResult> GetEnumerator()
            {
                // An empty index returns at once, without reading the outer sequence or computing
                // any key.
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<TResult>.Instance;
                }

                return results.GetEnumerator();
            }

            private IEnumerable<TResult> BuildOrderedResults()
            {
                // The index scan pairs the outer items with buckets of equal key, in ascending
                // order only when Order is Ascending.
                return EnumerateOrderedGroups(this.indexScan.MatchKeys(sourceItems, keyFunction, definition.Order == C1.LiveLinq.Order.Ascending));
            }

            /// <summary>
            /// Each pair yields one result per item of its bucket, all projected with the pair's
            /// outer element; a one-item bucket skips the item enumerator.
            /// </summary>
            private IEnumerable<TResult> EnumerateOrderedGroups(IEnumerable<RedBlackTree2<TKey>.ElementNodePair<TOuter>> sourceGroups)
            {
                Func<T, TOuter, TResult> projector = definition.ResultSelector.AsDelegate();
                foreach (RedBlackTree2<TKey>.ElementNodePair<TOuter> group in sourceGroups)
                {
                    IndexBucket bucket = group.Node as IndexBucket;
                    if (bucket.ItemCount == 1)
                    {
                        yield return projector(bucket.GetSingleItem(), group.Element);
                    }
                    else
                    {
                        foreach (T item in bucket)
                        {
                            yield return projector(item, group.Element);
                        }
                    }
                }
            }

            /// <summary>
            /// Walks the outer items in source order and looks up the bucket for each key. An outer
            /// key that repeats brings the same bucket again. Example: outer a and b both with key
            /// 5, and bucket 5 holding x and y, give (x, a), (y, a), (x, b), (y, b).
            /// </summary>
            public IEnumerable<TResult> EnumerateUnordered()
            {
                Func<TOuter, TKey> keySelector = keyFunction.AsDelegate();
                foreach (TOuter outer in sourceItems)
                {
                    TKey key = keySelector(outer);
                    // A null key is skipped before FindNode is called, so such outer items never
                    // match.
                    if (key == null)
                    {
                        continue;
                    }

                    IndexBucket bucket = (IndexBucket)indexScan.FindNode(key);
                    if (bucket == null)
                    {
                        continue;
                    }

                    foreach (T item in bucket)
                    {
                        yield return Project(item, outer);
                    }
                }
            }
        }

        private sealed partial class EnumerableSelfGroupJoin<TOuter, TResult> : IndexFactory<T>.IndexScanBase<TKey>.JoinEnumerableBase<IEnumerable<T>, TOuter, TResult>
        {
            /// <summary>
            /// The outer items, kept for whichever result sequence the constructor picks.
            /// </summary>
            private readonly IEnumerable<TOuter> source;

            private readonly Function<TOuter, TKey> keyFunction;

            private readonly IEnumerable<TResult> results;

            public override Function<IEnumerable<T>, TKey> LeftKeyFunction
            {
                // Returns null; only the outer side of this join has a key function.
                get { return null; }
            }

            public override Function<TOuter, TKey> RightKeyFunction
            {
                get { return keyFunction; }
            }

            public EnumerableSelfGroupJoin(IEnumerable<TOuter> items, Function<TOuter, TKey> keys, IndexFactory<T>.IndexScanBase<TKey> scan, JoinSpec<IEnumerable<T>, TOuter, TResult> spec)
                : base(scan, spec)
            {
                source = items;
                keyFunction = keys;
                // As in EnumerableJoin, a default Order selects the unordered scan, and any other
                // value the ordered one.
                if (definition.Order == default(C1.LiveLinq.Order))
                {
                    results = ScanSelected();
                }
                else
                {
                    results = BuildOrderedScan();
                }
            }

            /// <summary>
            /// There is no empty-index check here, so the chosen sequence runs even when the index
            /// has no items.
            /// </summary>
            public override IEnumerator<TResult> GetEnumerator()
            {
                return results.GetEnumerator();
            }
        }
    }
}
