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
        private sealed partial class ConstantScan<ac, y> : IndexFactory<T>.IndexScanBase<TKey>.JoinEnumerableBase<T, IEnumerable<ac>, y>
        {
            private sealed partial class ConstantIterator : IEnumerable<y>, IEnumerable, IEnumerator<y>, IDisposable, IEnumerator
            {
                bool IEnumerator.MoveNext()
                {
                    bool finished = false;
                    try
                    {
                        IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<ac, y> scan = this.owner;
                        switch (state)
                        {
                            case 0:
                            {
                                state = -1;
                                TreeDictionary<TKey, List<ac>> groups = new TreeDictionary<TKey, List<ac>>();
                                Func<ac, TKey> func = scan.keyFunction.AsDelegate();
                                foreach (ac value in scan.source)
                                {
                                    EntryNode<TKey, List<ac>> entry = groups.Find3(func(value)) as EntryNode<TKey, List<ac>>;
                                    if (entry.Value == null)
                                    {
                                        entry.Value = new List<ac>();
                                    }

                                    entry.Value.Add(value);
                                }

                                JoinSpec<T, IEnumerable<ac>, y> spec = scan.definition;
                                this.outerEnumerator = scan.indexScan.OuterJoin(groups, spec.g == C1.LiveLinq.Order.Ascending).GetEnumerator();
                                state = -3;
                                break;
                            }

                            case 1:
                                state = -3;
                                this.innerSeq = null;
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
                                    current = scan.Project(item, this.innerSeq);
                                    state = 2;
                                    finished = true;
                                    return true;
                                }

                                DisposeInnerEnumerator();
                                this.innerEnumerator = null;
                                this.innerSeq = null;
                            }

                            if (!this.outerEnumerator.MoveNext())
                            {
                                break;
                            }

                            RedBlackTree2<TKey>.NodePair pair = this.outerEnumerator.Current;
                            IndexBucket bucket = pair.a as IndexBucket;
                            this.innerSeq = null;
                            if (pair.b != null)
                            {
                                EntryNode<TKey, List<ac>> matched = pair.b as EntryNode<TKey, List<ac>>;
                                this.innerSeq = matched.Value;
                            }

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

                        DisposeOuterEnumerator();
                        this.outerEnumerator = null;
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

                private void DisposeOuterEnumerator()
                {
                    state = -1;
                    if (this.outerEnumerator != null)
                    {
                        this.outerEnumerator.Dispose();
                    }
                }

                private void DisposeInnerEnumerator()
                {
                    state = -3;
                    if (this.innerEnumerator != null)
                    {
                        this.innerEnumerator.Dispose();
                    }
                }

                y IEnumerator<y>.Current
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
                IEnumerator<y> IEnumerable<y>.GetEnumerator()
                {
                    ConstantIterator iterator;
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
                    return ((IEnumerable<y>)this).GetEnumerator();
                }
            }

            private sealed class LookupJoinEnumerator : IEnumerable<y>, IEnumerable, IEnumerator<y>, IDisposable, IEnumerator
            {
                private int state;

                private y current;

                private int threadId;

                public IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<ac, y> owner;

                private ILookup<TKey, ac> keyLookup;

                private IEnumerator<TreeNode<TKey>> groupEnumerator;

                private IEnumerable<ac> matchedItems;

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
                    int num = state;
                    if (num == -4 || num == -3 || num == 1 || num == 2)
                    {
                        try
                        {
                            if (num == -4 || num == 2)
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
                        IndexFactory<T>.IndexScanBase<TKey>.ConstantScan<ac, y> scan = this.owner;
                        switch (state)
                        {
                            case 0:
                                state = -1;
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
                            this.matchedItems = (bucket.Key4 == null) ? null : this.keyLookup[bucket.Key4];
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
                    state = -3;
                    if (this.innerEnumerator != null)
                    {
                        this.innerEnumerator.Dispose();
                    }
                }

                y IEnumerator<y>.Current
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
                IEnumerator<y> IEnumerable<y>.GetEnumerator()
                {
                    LookupJoinEnumerator enumerator;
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
                    return ((IEnumerable<y>)this).GetEnumerator();
                }
            }
        }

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
                if (descriptor.g != default(C1.LiveLinq.Order))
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
                IndexBucket[] x = indexScan.FlattenNodes();
                JoinSpec<T, TOuter, TResult> md = this.joinDescriptor;
                switch (md.f)
                {
                    case JoinOperator.Less:
                        return CreateLessIterator(x, false);
                    case JoinOperator.LessOrEqual:
                        return CreateLessIterator(x, true);
                    case JoinOperator.Greater:
                        return CreateGreaterIterator(x, false);
                    case JoinOperator.GreaterOrEqual:
                        return CreateGreaterIterator(x, true);
                    default:
                        md = this.joinDescriptor;
                        throw EnumValidator.a(md.f);
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private IEnumerator<TResult> CreateLessIterator(IndexBucket[] buckets, bool inclusive)
            {
                int bound = inclusive ? 1 : 0;
                Func<T, TOuter, TResult> projector = joinDescriptor.d.AsDelegate();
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

            private IEnumerator<TResult> CreateGreaterIterator(IndexBucket[] buckets, bool inclusive)
            {
                int bound = inclusive ? -1 : 0;
                Func<T, TOuter, TResult> projector = joinDescriptor.d.AsDelegate();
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

        private sealed class EnumerableJoin<TOuter, TResult> : IndexFactory<T>.IndexScanBase<TKey>.JoinEnumerableBase<T, TOuter, TResult>
        {
            private readonly IEnumerable<TOuter> sourceItems;

            private readonly Function<TOuter, TKey> keyFunction;

            private readonly IEnumerable<TResult> results;

            public override Function<T, TKey> LeftKeyFunction
            {
                get { return indexScan.ParentRoot.KeySelector2; }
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
                JoinSpec<T, TOuter, TResult> md = definition;
                if (md.g == default(C1.LiveLinq.Order))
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
                if (indexScan.Count == 0)
                {
                    return EmptyEnumerator<TResult>.Instance;
                }

                return results.GetEnumerator();
            }

            private IEnumerable<TResult> BuildOrderedResults()
            {
                IndexFactory<T>.IndexScanBase<TKey> scan = this.indexScan;
                IEnumerable<TOuter> items = sourceItems;
                Function<TOuter, TKey> keys = keyFunction;
                JoinSpec<T, TOuter, TResult> md = definition;
                return EnumerateOrderedGroups(scan.MatchKeys(items, keys, md.g == C1.LiveLinq.Order.Ascending));
            }

            private IEnumerable<TResult> EnumerateOrderedGroups(IEnumerable<RedBlackTree2<TKey>.ElementNodePair<TOuter>> sourceGroups)
            {
                JoinSpec<T, TOuter, TResult> md = definition;
                Func<T, TOuter, TResult> projector = md.d.AsDelegate();
                foreach (RedBlackTree2<TKey>.ElementNodePair<TOuter> group in sourceGroups)
                {
                    IndexBucket bucket = group.a as IndexBucket;
                    if (bucket.ItemCount == 1)
                    {
                        yield return projector(bucket.GetSingleItem(), group.b);
                    }
                    else
                    {
                        foreach (T item in bucket)
                        {
                            yield return projector(item, group.b);
                        }
                    }
                }
            }

            public IEnumerable<TResult> EnumerateUnordered()
            {
                Func<TOuter, TKey> keySelector = keyFunction.AsDelegate();
                foreach (TOuter outer in sourceItems)
                {
                    TKey key = keySelector(outer);
                    if (key == null)
                    {
                        continue;
                    }

                    IndexBucket bucket = (IndexBucket)indexScan.Find2(key);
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
            private readonly IEnumerable<TOuter> source;

            private readonly Function<TOuter, TKey> keyFunction;

            private readonly IEnumerable<TResult> results;

            public override Function<IEnumerable<T>, TKey> LeftKeyFunction
            {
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
                JoinSpec<IEnumerable<T>, TOuter, TResult> md = definition;
                if (md.g == default(C1.LiveLinq.Order))
                {
                    results = ScanSelected();
                }
                else
                {
                    results = BuildOrderedScan();
                }
            }

            public override IEnumerator<TResult> GetEnumerator()
            {
                return results.GetEnumerator();
            }
        }
    }
}
