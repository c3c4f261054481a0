/*
 * MergedScanner presents several inner index scanners as one. Key counts are summed, a key lookup
 * succeeds if any inner scanner has the key, and key listings are concatenated in scanner order.
 * Find, Join and GroupJoin return nested query objects that keep the per-scanner selector and,
 * when enumerated, apply it to each inner scanner in turn, yielding the results back to back.
 * Subindex queries recurse by wrapping each inner scanner's subindex scanner in a new
 * MergedScanner. The filtered scanner sequence is lazy and is walked again by every member that
 * reads it.
 */
using System.Collections.Generic;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// Combines several index scanners into a single scanner.
/// </summary>
internal class MergedScanner<T, TKey> : IndexScanner<T, TKey>
{
    private readonly IEnumerable<IIndexScanner<T, TKey>> _scanners;
    public MergedScanner(IEnumerable<IIndexScanner<T, TKey>> scanners, Subindex<T> definition, IndexQuery<T> parent)
        : base(definition, parent)
    {
        Argument.NotNull(scanners, nameof(scanners));
        // Where is deferred, so nulls are dropped anew on each enumeration and later changes to
        // the passed sequence show through.
        _scanners = scanners.Where(s => s != null);
    }

    /// <summary>
    /// Keys found in more than one scanner are counted once per scanner: scanners holding 3 and 4
    /// keys, one of them shared, give 7. With no scanners the result is 0.
    /// </summary>
    public override int KeyCount
    {
        get
        {
            int count = 0;
            foreach (var scanner in _scanners)
            {
                count += scanner.KeyCount;
            }
            return count;
        }
    }

    /// <summary>
    /// Stops at the first scanner that reports the key and returns false when there are no
    /// scanners.
    /// </summary>
    public override bool ContainsKey(TKey key)
    {
        foreach (var scanner in _scanners)
        {
            if (scanner.ContainsKey(key))
                return true;
        }
        return false;
    }

    /// <summary>
    /// The direction is applied only within each scanner. Ascending scanners [1, 3] and [2] yield
    /// 1, 3, 2, not a merged sort.
    /// </summary>
    public override IEnumerable<TKey> Keys(Order direction)
    {
        foreach (var scanner in _scanners)
        {
            foreach (var key in scanner.Keys(direction))
            {
                yield return key;
            }
        }
    }

    /// <summary>
    /// Only the selector and order are stored here. The selector runs against each inner scanner
    /// when the returned query is enumerated or asked for a subindex.
    /// </summary>
    protected override IndexQuery<T, TKey> Find(System.Func<IIndexScanner<T, TKey>, IndexQuery<T, TKey>> func, Order order)
    {
        return new ScannerQuery(this, func, order);
    }

    protected override IOrderedSequence<TResult> Join<T2, TResult>(System.Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> selector, JoinSpec<T, T2, TResult> joinSpec)
    {
        return new JoinedScannerQuery<T2, TResult>(this, selector, joinSpec);
    }

    protected override IOrderedSequence<TResult> GroupJoin<TResult>(System.Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> selector)
    {
        return new GroupJoinQuery<TResult>(this, selector);
    }

    /// <summary>
    /// Represents a query that runs against each of the merged scanners.
    /// </summary>
    private sealed class ScannerQuery : IndexQueryBase
    {
        public override IIndexScanner<T, TKey2> Subindex<TKey2>(Subindex<T, TKey2> definition)
        {
            Argument.NotNull(definition, nameof(definition));
            // A subindex whose Parent is not Definition2 is rejected with an ArgumentException.
            if (definition.Parent != Definition2)
                throw new System.ArgumentException(EMIndexing.ForeignSubindex);
            // The nested MergedScanner gets one subindex scanner per inner scanner and uses this
            // query as its parent, so further levels recurse the same way.
            return new MergedScanner<T, TKey2>(SubindexScanners(definition), definition, this);
        }

        /// <summary>
        /// Lazy: queryFactory is called for each inner scanner only as the new MergedScanner walks
        /// this sequence, and again on each later walk.
        /// </summary>
        private IEnumerable<IIndexScanner<T, TKey2>> SubindexScanners<TKey2>(Subindex<T, TKey2> definition)
        {
            var mergedScanner = (this.scanner) as MergedScanner<T, TKey>;
            foreach (var innerScanner in mergedScanner._scanners)
            {
                var indexQuery = this.queryFactory(innerScanner);
                var subscannerQuery = indexQuery.Subindex(definition);
                yield return subscannerQuery;
            }
        }

        /// <summary>
        /// Each inner scanner's query is built and drained fully before the next scanner starts, so
        /// items come grouped by scanner.
        /// </summary>
        public override IEnumerator<T> GetEnumerator()
        {
            var mergedScanner = (this.scanner) as MergedScanner<T, TKey>;
            foreach (var innerScanner in mergedScanner._scanners)
            {
                if (innerScanner != null)
                {
                    var query = this.queryFactory(innerScanner);
                    foreach (var item in query)
                    {
                        yield return item;
                    }
                }

            }
        }

        public ScannerQuery(MergedScanner<T, TKey> parent, System.Func<IIndexScanner<T, TKey>, IndexQuery<T, TKey>> selector, Order order)
            : base(parent, selector, order)
        { }

        public override GroupingQuery<TKey, T> GroupByKey()
        {
            return new ScannerGroupingQuery(this);
        }

        private class ScannerGroupingQuery : GroupingQueryBase
        {
            public ScannerGroupingQuery(IndexQueryBase parent)
                : base(parent)
            { }

            /// <summary>
            /// Groups are produced per scanner and never combined. A key present in two scanners
            /// yields two separate IndexedGroup entries.
            /// </summary>
            public override IEnumerator<IndexedGroup<TKey, T>> GetEnumerator()
            {
                var query = this.parent as ScannerQuery;
                var mergedScanner = (query.scanner) as MergedScanner<T, TKey>;
                foreach (var innerScanner in mergedScanner._scanners)
                {
                    foreach (var item in query.queryFactory(innerScanner).GroupByKey())
                    {
                        yield return item;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Represents a join that runs against each of the merged scanners.
    /// </summary>
    private sealed class JoinedScannerQuery<T2, TResult> : OrderedSequence<T2, TResult>
    {
        public JoinedScannerQuery(MergedScanner<T, TKey> parent, System.Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> selector, JoinSpec<T, T2, TResult> joinSpec)
            : base(parent, selector, joinSpec)
        { }
        /// <summary>
        /// Join results are concatenated scanner by scanner, with each scanner's own result order
        /// kept inside its block.
        /// </summary>
        public override IEnumerator<TResult> GetEnumerator()
        {
            var mergedScanner = ((this.scanner) as MergedScanner<T, TKey>);
            foreach (var innerScanner in mergedScanner._scanners)
            {
                foreach (var item in this.sequenceSource(innerScanner))
                {
                    yield return item;
                }
            }
        }
    }

    /// <summary>
    /// Represents a group join that runs against each of the merged scanners.
    /// </summary>
    private sealed class GroupJoinQuery<TResult> : UnorderedSequence<TResult>
    {
        public GroupJoinQuery(MergedScanner<T, TKey> parent, System.Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> selector)
            : base(parent, selector)
        { }

        /// <summary>
        /// Group join results are concatenated in inner scanner order, one scanner's output after
        /// another.
        /// </summary>
        public override IEnumerator<TResult> GetEnumerator()
        {
            var mergedScanner = ((this.scanner) as MergedScanner<T, TKey>);
            foreach (var innerScanner in mergedScanner._scanners)
            {
                foreach (var item in this.sequenceSource(innerScanner))
                {
                    yield return item;
                }
            }
        }
    }
}
