/*
 * Keeps a live copy of its source view's rows, sorted by one or more key components. Each row is
 * stored as a SortEntry holding the row and a cached vector of its key values, so comparisons
 * reuse cached keys instead of calling selectors again. Both constructors call
 * InitializeComparers, which builds the composite key comparer and the rowOrder tracker holding
 * the sorted entries. When a change log is applied, Unchanged first reports tracked rows and
 * settles those that can stay in place, then Added merges every remaining non-removed change into
 * position. RebuildCore sorts everything from scratch.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;

internal sealed class SortedViewImpl<T> : UnaryView<T, T>, IOrderByNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
    /// <summary>
    /// Sort keys in priority order; slot i of every SortEntry.KeyValues holds the value produced by
    /// KeyComponents[i].
    /// </summary>
    internal readonly IKeyComparer<T>[] KeyComponents;

    /// <summary>
    /// The key vector is captured when the entry is built and is replaced only explicitly, so it
    /// can differ from the row's current keys until the change log is applied.
    /// </summary>
    private struct SortEntry
    {
        public Row<T> Row;
        public object[] KeyValues;
        public override string ToString() {
            return System.Convert.ToString(Row);
        }
    }

    /// <summary>
    /// Compares key vectors lexicographically, and the first non-zero component result wins; e.g.
    /// [1, "b"] against [1, "a"] ties on slot 0 and is decided by slot 1. Both arrays need at least
    /// comparers.Length elements.
    /// </summary>
    private class CompositeComparer : IComparer<object[]>
    {
        private readonly IComparer<object>[] comparers;

        public CompositeComparer(IComparer<object>[] comparers)
        {
            this.comparers = comparers;
        }

        public int Compare(object[] x, object[] y)
        {
            for (int i = 0; i < comparers.Length; i++) {
                int result = comparers[i].Compare(x[i], y[i]);
                if (result != 0) return result;
            }
            return 0;
        }
    }


    private static readonly bool traceIsEnabled = C1.LiveLinq.Trace.IsEnabledFor(typeof(SortedViewImpl<>));
    /// <summary>
    /// unprojectedComparer works on raw key vectors for key-based searches; comparer wraps it so
    /// SortEntry values are compared by their KeyValues.
    /// </summary>
    private IComparer<object[]> unprojectedComparer;
    private IComparer<SortEntry> comparer;
    private ScopedChangeTracker<SortEntry, T> rowOrder;

    private IList<IKeyComponent> keys;

    public SortedViewImpl(UnaryViewArguments<T> args, IEnumerable<IKeyComparer<T>> keys)
        : base(args.DestroyOrder())
    {
        KeyComponents = keys.ToArray();
        InitializeComparers();
    }

    public SortedViewImpl(UnaryViewArguments<T> args, IKeyComparer<T> key)
        : base(args.DestroyOrder())
    {
        KeyComponents = new[] { key };
        InitializeComparers();
    }

    private void InitializeComparers() {
        {
            // A component whose IsDescending is false gets a negated comparer, matching the
            // direction that OrderKey2.Compare and CreateQuery use for the same flag.
            var projectedKeyComparers = KeyComponents.Select(x => {
                var keyComparer = x.Comparer;
                if (!x.IsDescending)
                    keyComparer = keyComparer.Negate();
                return keyComparer;
            });

            unprojectedComparer = new CompositeComparer(projectedKeyComparers.ToArray());
            comparer = unprojectedComparer.Project((SortEntry y) => y.KeyValues);
            // rowOrder tracks each entry's Row, reports changes to OnChanged, and receives the
            // source view's current count.
            rowOrder = new ScopedChangeTracker<SortEntry, T>((SortEntry y) => y.Row, new Action<ChangeRecord<T>>(OnChanged), Entries.View.Count);
        }
    }

    protected override UnaryView<T, T> Clone(UnaryViewArguments<T> args)
    {
        return new SortedViewImpl<T>(args, KeyComponents);
    }

    internal override View<T> CreateWrapper()
    {
        return new OrderedView<T>(this);
    }

    internal new OrderedView<T> Wrapper
    {
        get { return (OrderedView<T>)(object)base.Wrapper; }
    }

    public override ViewOrder Order
    {
        get { return ViewOrder.NotPreserved; }
    }

    /// <summary>
    /// Dropping the order exposes the unsorted source view, which is cloned only when its
    /// update-target setting differs from this view's.
    /// </summary>
    internal override ViewImpl<T> DestroyOrder()
    {
        ViewImpl<T> result = Entries.View;
        if (result.IsUpdateTarget != IsUpdateTarget) {
            result = result.Clone(IsUpdateTarget);
        }
        return result;
    }

    public override OperatorType OpType
    {
        get { return OperatorType.Ordering; }
    }

    public override ViewOrder OrderForNewOperators
    {
        get { return ViewOrder.Preserved; }
    }

    public override Visibility Type
    {
        get { return Visibility.Hidden; }
    }

    internal override bool ProducesNewRows
    {
        get { return false; }
    }

    protected override bool HasRowsOfCore(ViewImpl<T> other)
    {
        return Entries.View.HasRowsOf(other);
    }

    [Conditional("DEBUG")]
    private void ValidateRows()
    {
        ValidateRowsImpl();
    }

    /// <summary>
    /// Walks the entries in order, skipping destroyed rows, and fails if a cached key no longer
    /// matches its row or an entry sorts above the one before it.
    /// </summary>
    private void ValidateRowsImpl()
    {
        if (rowOrder.Count < 0 || rowOrder.Count > rowOrder.Count) Ensure.Fail("Invalid count");
        if (rowOrder.Count == 0) return;

        var previous = rowOrder[0];
        for (int i = 0; i < rowOrder.Count; i++) {
            var rowOrderSortInfo = rowOrder[i];
            if (i >= rowOrder.Count) {
                if (!object.Equals(rowOrderSortInfo.Row, null))
                    Ensure.Fail("Default value expected");
            } else {
                if (rowOrderSortInfo.Row == null) {
                    Ensure.Fail("Row expected");
                } else if (rowOrderSortInfo.Row.destroyed) continue;

                for (int j = 0; j < KeyComponents.Length; j++) {
                    if (!KeyComponents[j].MatchesKey(rowOrderSortInfo.Row.Item, rowOrderSortInfo.KeyValues[j])) {
                        Ensure.Fail("Invalid keys");
                    }
                }

                if (comparer.Compare(previous, rowOrderSortInfo) > 0) {
                    Ensure.Fail("Invalid order");
                }

                previous = rowOrderSortInfo;
            }
        }
    }

    private SortEntry CreateSortInfo(Row<T> item)
    {
        // Every key selector is evaluated once here, and all later comparisons reuse this vector.
        return new SortEntry { Row = item, KeyValues = GetComparisonVector(item.Item) };
    }

    private object[] GetComparisonVector(T item) {
        var result = new object[KeyComponents.Length];
        PopulateComparisonVector(item, result);
        return result;
    }

    private void PopulateComparisonVector(T item, object[] comparisonVector) {
        for (int i = 0; i < KeyComponents.Length; i++) {
            comparisonVector[i] = KeyComponents[i].GetKey(item);
        }
    }

    protected override void ApplyLog(ChangeSet<T> log)
    {
        // Unchanged must run before Added because it removes from changes the rows that keep their
        // current place; otherwise Added would insert those rows a second time.
        var changes = (log as ChangeSet<T>.CoalescingChangeSet).changes;
        Unchanged(changes);
        Added(changes);
    }

    #region Added
    private void Added(ChangeTracker<T> changes)
    {
        // Sized for every change, but removals are skipped, so only the first rowsLength slots are
        // filled.
        var rows = new SortEntry[changes.Count];
        int rowsLength = 0;
        foreach (var item in changes) {
            Row<T> item2 = item.Key;
            if (item.Value.ChangeType == ChangeKind.Removed) continue;
            rows[rowsLength++] = CreateSortInfo(item2);
        }
        if (rowsLength == 0) return;

        // Sorting the new entries first lets them be merged into rowOrder in one forward pass of
        // blocks instead of one search per entry.
        Array.Sort(rows, 0, rowsLength, comparer);

        rowOrder.EnsureCapacity(rowOrder.Count + rowsLength);

        if (rowsLength == 1) {
            OrderInsert(rows[0], 0);

            return;
        }
        int previousIndexInRowOrder = 0;
        int rowsCorrectRangeStart = 0;
        int itemsCount = 0;

        // With no existing rows, the whole sorted array goes in as one block at index 0.
        if (rowOrder.Count == 0) {
            itemsCount = rowsLength;
        } else {
            // previousIndexInRowOrder is the current insert point, rowsCorrectRangeStart the start
            // of the pending run in rows, and itemsCount its length. E.g. rowOrder [2, 8] with new
            // [1, 3, 5, 9]: 1 is at most 2, so [1] is flushed at 0 and 3 searches to index 2; 5 is
            // at most 8 and joins it, 9 flushes [3, 5] at 2 and searches to index 5, which is past
            // the end, so 9 is appended.
            for (int i = 0; i < rowsLength; i++) {
                SortEntry r = rows[i];
                if (comparer.Compare(r, rowOrder[previousIndexInRowOrder]) <= 0) {
                    itemsCount++;
                } else {
                    AddRowArrayItemsToOrder(rows, previousIndexInRowOrder, itemsCount, rowsCorrectRangeStart);
                    rowsCorrectRangeStart = i;
                    itemsCount = 1;
                    // The search starts at the last insert point because the new entries ascend,
                    // so no later entry belongs before it.
                    previousIndexInRowOrder = Algorithms.BinarySearchForInsert(rowOrder.items, previousIndexInRowOrder, rowOrder.Count - previousIndexInRowOrder, comparer, r);
                    if (previousIndexInRowOrder >= rowOrder.Count) {
                        itemsCount = rowsLength - i;
                        AddRowArrayItemsToOrder(rows, previousIndexInRowOrder, itemsCount, rowsCorrectRangeStart);
                        return;
                    }
                }
            }
        }
        AddRowArrayItemsToOrder(rows, previousIndexInRowOrder, itemsCount, rowsCorrectRangeStart);
    }

    /// <summary>
    /// Opens a gap of count slots at targetIndex by shifting the tail right, copies the block in,
    /// then raises the count directly on the backing array; Added calls EnsureCapacity first so the
    /// shift fits. Each inserted row is then reported to OnChanged at its final index.
    /// </summary>
    private void AddRowArrayItemsToOrder(SortEntry[] destination, int targetIndex, int count, int sourceIndex)
    {
        if (count == 0) return;

        Array.Copy(rowOrder.items, targetIndex, rowOrder.items, targetIndex + count, rowOrder.Count - targetIndex);

        Array.Copy(destination, sourceIndex, rowOrder.items, targetIndex, count);


        rowOrder.count += count;
        for (int i = 0; i < count; i++) {
            SortEntry row = destination[sourceIndex + i];
            OnChanged(row.Row, ChangeKind.None, targetIndex + i);
        }
    }
    #endregion

    /// <summary>
    /// Walks rowOrder from the last index down. Added or Changed rows are reported; a row that is
    /// not destroyed stays put and leaves changes if its recomputed keys equal the cached ones or
    /// still fit between its neighbours. Removed rows with a pending change are reported as Changed
    /// or Added. Any row not settled is passed to TrackChange with the item chosen here.
    /// </summary>
    private void Unchanged(ChangeTracker<T> changes)
    {
        for (int i = rowOrder.Count - 1; i >= 0; i--) {
            SortEntry current = rowOrder[i];
            T item = default(T);
            bool unchanged = false;
            ChangeTracker<T>.TrackedEntry itemState;
            if (changes.TryGetValue(current.Row, out itemState)) {
                unchanged = true;
                switch (itemState.ChangeType) {
                    case ChangeKind.None:
                        unchanged = false;
                        break;
                    case ChangeKind.Added:
                    case ChangeKind.Changed:
                        if (itemState.ChangeType == ChangeKind.Changed) item = itemState.TypedValue;
                        OnChanged(new ChangeRecord<T>(rowOrder[i].Row, itemState.ChangeType, i, itemState.Value));
                        bool shouldRemove = current.Row.destroyed;
                        if (!shouldRemove) {
                            var keys = new object[current.KeyValues.Length];
                            PopulateComparisonVector(current.Row.Item, keys);

                            // SequenceEqual compares the key vectors element by element with
                            // default equality.
                            if (current.KeyValues.SequenceEqual(keys)) {
                                shouldRemove = true;
                            } else if (i == 0 || unprojectedComparer.Compare(keys, rowOrder[i - 1].KeyValues) >= 0) {
                                if (i == rowOrder.Count - 1 || unprojectedComparer.Compare(keys, rowOrder[i + 1].KeyValues) <= 0) {
                                    shouldRemove = true;
                                    rowOrder.items[i].KeyValues = keys;
                                }
                            }
                        }
                        if (shouldRemove) {
                            changes.Remove(current.Row);
                            unchanged = false;
                            break;
                        }
                        if (itemState.ChangeType == ChangeKind.Added)
                            item = current.Row.Item;
                        break;
                    case ChangeKind.Removed:
                        if (itemState.Pending != null) {
                            OnChanged(new ChangeRecord<T>(current.Row, itemState.Pending.IsModified ? ChangeKind.Changed : ChangeKind.Added, i, itemState.Value));
                        }
                        item = itemState.TypedValue;
                        break;
                }
            }
            if (unchanged) rowOrder.TrackChange(i, item);
        }
    }

    protected override void RebuildCore()
    {
        // Refills rowOrder from the source view, then sorts the whole array once instead of
        // inserting each row in order.
        rowOrder.Clear(false);
        rowOrder.EnsureCapacity(Entries.View.Count);
        foreach (Row<T> row in Entries.View) {
            rowOrder.Add(CreateSortInfo(row), false);
        }
        Array.Sort(rowOrder.items, 0, rowOrder.count, comparer);
    }

    private void OrderInsert(SortEntry row, int beginIndex)
    {
        // The binary search covers only the range from beginIndex to Count.
        var index = Algorithms.BinarySearchForInsert(rowOrder.items, beginIndex, rowOrder.Count - beginIndex, comparer, row);
        rowOrder.Insert(index, row);
    }

    /// <summary>
    /// First tries the index cached by the last successful search. Otherwise it binary-searches by
    /// key vector and, on an equal key, lets SearchEqual scan the run of equal keys for an entry
    /// that satisfies predicate. Returns -1 when no key or entry matches.
    /// </summary>
    private int OrderIndexOf(object[] keys, Predicate<SortEntry> predicate)
    {
        if (rowOrder.CachedWhere >= 0 &&
            rowOrder.CachedWhere < rowOrder.Count &&
            predicate(rowOrder[rowOrder.CachedWhere])) {
            return rowOrder.CachedWhere;
        }
        if (rowOrder.Count == 0) return -1;
        int left = 0;
        int right = rowOrder.Count - 1;
        do {
            int middle = left + ((right - left) >> 1);
            int comparison = unprojectedComparer.Compare(keys, rowOrder[middle].KeyValues);
            if (comparison == 0) {
                return SearchEqual(keys, middle, predicate);
            } else if (comparison > 0) { // midItem <= item
                left = middle + 1;
            } else {
                right = middle - 1;
            }
        } while (left <= right);
        return -1;
    }

    /// <summary>
    /// Equal keys form a contiguous run in sorted order, so scanning up from beginIndex and then
    /// down from beginIndex - 1 covers all of it. A hit is stored in CachedWhere for the next
    /// lookup.
    /// </summary>
    private int SearchEqual(object[] keys, int beginIndex, Predicate<SortEntry> predicate)
    {
        // We will search upwards.
        int i = beginIndex;
        do {
            if (predicate(rowOrder[i])) {
                return rowOrder.CachedWhere = i;
            }
            i++;
        } while (i < rowOrder.Count && unprojectedComparer.Compare(keys, rowOrder[i].KeyValues) == 0);
        // Now, downwards.
        i = beginIndex - 1;
        for (; i >= 0 && unprojectedComparer.Compare(keys, rowOrder[i].KeyValues) == 0; i--) {
            if (predicate(rowOrder[i])) {
                return rowOrder.CachedWhere = i;
            }
        }
        return -1;
    }

    protected override IEnumerator<Row<T>> GetEnumeratorCore()
    {
        foreach (SortEntry sortInfo in rowOrder) {
            yield return sortInfo.Row;
        }
    }

    protected override int GetCount()
    {
        return rowOrder.Count;
    }

    protected override IEnumerable<T> CreateQuery()
    {
        // Builds the same ordering as a LINQ query over the source items: OrderBy on the first
        // key, then ThenBy on each later key.
        var result = KeyComponents[0].OrderBy(Entries.View.AsItems());
        for (int i = 1; i < KeyComponents.Length; i++) {
            result = KeyComponents[i].ThenBy(result);
        }
        return result;
    }

    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        base.ValidateAnyway(suppressItemValidation);
        ValidateRowsImpl();
        // Beyond the per-row checks, the whole sequence must be ascending under comparer.
        if (!Sequence.IsAscending(rowOrder, comparer))
            Ensure.Fail("Invalid item order");
    }

    public override bool SupportsItemOrdinals
    {
        get { return true; }
    }

    public override int IndexOf(T item)
    {
        // The item's current key vector guides the binary search, and among entries with equal
        // keys a match is found by default equality of T.
        return OrderIndexOf(GetComparisonVector(item), r => EqualityComparer<T>.Default.Equals(item, r.Row.Item));
    }

    public override Row<T> this[int ordinal]
    {
        get { return rowOrder[ordinal].Row; }
    }

    IList<IKeyComponent> IOrderByNode.Keys
    {
        get
        {
            // The adapter over KeyComponents is created on first access and reused after that.
            if (keys == null) keys = new ListAdapter<IKeyComponent>(KeyComponents);
            return keys;
        }
    }

    protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
    {
        var results = base.GetUsedExpressions();
        foreach (var keyComponent in KeyComponents)
            results.Add(0, keyComponent.KeySelector);
        return results;
    }
}
