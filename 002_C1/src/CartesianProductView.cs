/// <summary>
/// Maintains the full cross product of two live argument views incrementally. It keeps every result
/// pair in two mirrored indexes: one keyed by first-argument row and one keyed by second-argument
/// row. ApplyDeltas passes each argument's change tracker to its own ProductSide, which removes,
/// re-checks or creates pairs and notifies the view, using the other side's index to find partners.
/// The second side is the same nested class with its type arguments swapped, and it reaches the
/// query through a SwappedViewAdapter, so combined results keep the original argument order. Items
/// added through AddNewCore stay in a separate list until the next log maintenance dispatches them.
/// </summary>
internal class CartesianProductView<TFirst, TSecond, TResult> : CartesianProductViewBase<TFirst, TSecond, TResult>
{
    static readonly bool traceEnabled = C1.LiveLinq.Trace.IsEnabledFor(typeof(CartesianProductView<, , >));
    /// <summary>
    /// Index keyed by first-argument rows; its Count is the number of product pairs, and GetCount
    /// reports it.
    /// </summary>
    ProductSide firstSide;
    /// <summary>
    /// Mirror index keyed by second-argument rows that holds the same result rows, so its Count
    /// should equal firstSide's.
    /// </summary>
    CartesianProductView<TSecond, TFirst, TResult>.ProductSide secondSide;
    /// <summary>
    /// Pairs created by AddNewCore that are in neither index yet; they are counted and enumerated
    /// after the indexed pairs.
    /// </summary>
    ResultCollection<TResult> newItems;
    /// <summary>
    /// One half of the product index, written from the view of one argument: TFirst is this side's
    /// argument and TSecond is the other's. Both halves refer to the same result rows, so every
    /// pair change made here is mirrored into otherSide.
    /// </summary>
    private class ProductSide : System.Collections.Generic.IEnumerable<Row<TResult>>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Two-level map from an outer row of this side, to a row of the other side, to the result
        /// row. An outer row can map to an empty inner map when the other argument has no rows.
        /// </summary>
        internal readonly C1.LiveLinq.DataStructures.Dictionary<Row<TFirst>, Row<TSecond>, Row<TResult>> pairsByOuter = new C1.LiveLinq.DataStructures.Dictionary<Row<TFirst>, Row<TSecond>, Row<TResult>>();
        const bool verboseErrors = false;

        ViewArgument<TFirst> firstArg;
        ViewArgument<TSecond> secondArg;
        CartesianProductView<TSecond, TFirst, TResult>.ProductSide otherSide;
        IViewSource<TFirst, TSecond, TResult> source;
        C1.LiveLinq.LiveViews.ViewImpl<TResult> view;
        readonly bool isFirst;
        /// <summary>
        /// Number of pairs across all inner maps, kept by hand rather than summed, so every path
        /// that adds or drops a pair must adjust it.
        /// </summary>
        int count;

        public ProductSide(bool isFirst)
        {
            this.isFirst = isFirst;
        }

        /// <summary>
        /// Must run before ApplyChanges or any pair is added, because those read view, source and
        /// otherSide. For the second side, firstArg is the view's second argument and source is the
        /// swapped adapter.
        /// </summary>
        public void Attach(C1.LiveLinq.LiveViews.ViewImpl<TResult> view, ViewArgument<TFirst> firstArg, ViewArgument<TSecond> secondArg, IViewSource<TFirst, TSecond, TResult> source, CartesianProductView<TSecond, TFirst, TResult>.ProductSide otherSide)
        {
            this.view = view;
            this.firstArg = firstArg;
            this.secondArg = secondArg;
            this.otherSide = otherSide;
            this.source = source;
        }

        /// <summary>
        /// An outer row without a group is an error here, because the removal and update code
        /// expects every tracked row to have one already.
        /// </summary>
        System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> GetInner(Row<TFirst> outer)
        {
            System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner;

            if (!pairsByOuter.TryGetValue(outer, out inner))
            {
                throw new System.InvalidOperationException(C1.StringExtensions.InvariantFormat(C1.EMCommon.KeyNotFound, outer));
            }

            return inner;
        }

        public int Count
        {
            get
            {
                return count;
            }
            set
            {
                count = value;
            }
        }

        /// <summary>
        /// Yields results grouped by outer row, in the order of pairsByOuter and then of each inner
        /// map.
        /// </summary>
        public System.Collections.Generic.IEnumerator<Row<TResult>> GetEnumerator()
        {
            foreach (System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner in this.pairsByOuter.Values)
            {
                foreach (Row<TResult> item in inner.Values)
                {
                    yield return item;
                }
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException when the other-side row is already paired with
        /// this outer row; that is reported as unsupported duplicates. Count stays unchanged in
        /// that case because the increment comes after Add.
        /// </summary>
        public void AddPair(Row<TFirst> outer, Row<TSecond> inner, Row<TResult> result)
        {
            System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> map = pairsByOuter.SafeGetInnerDictionary(outer);
            try
            {
                map.Add(inner, result);
                Count++;
            }
            catch (System.ArgumentException)
            {
                throw new System.InvalidOperationException(C1.StringExtensions.InvariantFormat(C1.LiveLinq.LiveViews.EMLiveViews.LiveViewsDuplicatesNotSupported, inner));
            }
        }

        /// <summary>
        /// Called only by the opposite side while it drops an outer row, so it touches only this
        /// side's inner entry and count; the caller raises the notifications.
        /// </summary>
        void RemovePair(Row<TFirst> outer, Row<TSecond> inner)
        {
            pairsByOuter.Remove(outer, inner);
            Count--;
        }

        /// <summary>
        /// Removals run first, so the pairs of dropped rows and their entries on the other side are
        /// gone before anything else reads the maps. Updates are skipped when this side has no
        /// groups, which also keeps GetInner from being reached. Additions run last and pair new
        /// rows with every row the other side currently holds.
        /// </summary>
        internal void ApplyChanges(ChangeTracker<TFirst> changes)
        {
            this.ProcessRemovals(changes);
            if (pairsByOuter.Count > 0)
            {
                this.ProcessUpdates(changes);
            }
            this.ProcessAdditions(changes);
        }

        void ProcessRemovals(ChangeTracker<TFirst> changes)
        {
            // With no groups there is nothing to remove, and GetInner would throw for any removed
            // row.
            if (pairsByOuter.Count == 0)
            {
                return;
            }

            foreach (System.Collections.Generic.KeyValuePair<Row<TFirst>, ChangeTracker<TFirst>.TrackedEntry> change in changes)
            {
                ChangeTracker<TFirst>.TrackedEntry entry = change.Value;
                if (entry.ChangeType == ChangeKind.Removed)
                {
                    Row<TFirst> outer = change.Key;
                    System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner = this.GetInner(outer);
                    if (inner.Count > 0)
                    {
                        foreach (System.Collections.Generic.KeyValuePair<Row<TSecond>, Row<TResult>> pair in inner)
                        {
                            Row<TResult> result = pair.Value;
                            if (entry.Pending != null)
                            {
                                source.TryAdd(result, -1, entry.Pending.Flag);
                            }

                            // Drops the mirrored entry from the other side's group for that row,
                            // lowering the other side's count by one per pair.
                            otherSide.RemovePair(pair.Key, outer);
                        }
                    }

                    // Example: a removed row paired with 4 other-side rows lowers this Count by 4
                    // here and the other side's by 4 through RemovePair, so both counts stay
                    // equal.
                    Count -= inner.Count;
                    pairsByOuter.Remove(outer);
                    // Notifications go out only after both maps and both counts are updated.
                    foreach (Row<TResult> removed in inner.Values)
                    {
                        view.OnChanged(removed, ChangeKind.Removed);
                    }
                }
            }
        }

        /// <summary>
        /// For rows marked Added or Changed, each existing result of the row is passed to
        /// source.TryAdd with index -1 and a flag telling whether the row was Added. Such rows must
        /// already have a group, or GetInner throws.
        /// </summary>
        void ProcessUpdates(ChangeTracker<TFirst> changes)
        {
            foreach (System.Collections.Generic.KeyValuePair<Row<TFirst>, ChangeTracker<TFirst>.TrackedEntry> change in changes)
            {
                ChangeTracker<TFirst>.TrackedEntry entry = change.Value;
                if (entry.ChangeType == ChangeKind.Added || entry.ChangeType == ChangeKind.Changed)
                {
                    Row<TFirst> outer = change.Key;
                    bool isAdded = entry.ChangeType == ChangeKind.Added;
                    foreach (Row<TResult> result in this.GetInner(outer).Values)
                    {
                        source.TryAdd(result, -1, isAdded);
                    }
                }
            }
        }

        /// <summary>
        /// Rows whose entry is ChangeKind.None get a new group here. Example: with the other side
        /// holding 3 rows, one such row yields 3 results, each stored in both maps, raising both
        /// counts by 3 and firing 3 notifications.
        /// </summary>
        void ProcessAdditions(ChangeTracker<TFirst> changes)
        {
            foreach (System.Collections.Generic.KeyValuePair<Row<TFirst>, ChangeTracker<TFirst>.TrackedEntry> change in changes)
            {
                if (change.Value.ChangeType == ChangeKind.None)
                {
                    Row<TFirst> outer = change.Key;
                    System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner = this.AddGroup(outer);

                    // Iterates the other side's groups rather than its argument view, so every row
                    // of the other argument needs a group, even one with no pairs.
                    foreach (System.Collections.Generic.KeyValuePair<Row<TSecond>, System.Collections.Generic.Dictionary<Row<TFirst>, Row<TResult>>> other in otherSide.pairsByOuter)
                    {
                        Row<TSecond> second = other.Key;
                        Row<TResult> result = this.CreateResult(outer, second);

                        inner.Add(second, result);

                        other.Value.Add(outer, result);
                        otherSide.Count++;
                        Count++;

                        view.OnChanged(result, ChangeKind.None);
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the pair count. With clearKeys the groups themselves are removed; otherwise each
        /// outer row keeps an empty group.
        /// </summary>
        public void Reset(bool clearKeys)
        {
            Count = 0;

            if (clearKeys)
            {
                pairsByOuter.Clear();
            }
            else
            {
                foreach (System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner in pairsByOuter.Values)
                {
                    inner.Clear();
                }
            }
        }

        /// <summary>
        /// Registers an outer row with an empty inner map and returns the map so callers can fill
        /// it directly; callers that do so must adjust Count themselves.
        /// </summary>
        public System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> AddGroup(Row<TFirst> outer)
        {
            System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner =
                new System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>>();

            pairsByOuter.Add(outer, inner);

            return inner;
        }

        /// <summary>
        /// Total pairs must equal the product of both view counts (3 × 4 = 12). Each outer row
        /// needs a group with one entry per other-side row, and every stored result must match a
        /// fresh combination from source.
        /// </summary>
        public void Verify()
        {
            if (Count != firstArg.View2.Count * secondArg.View2.Count)
            {
                C1.Ensure.Fail("Invalid result count");
            }

            foreach (Row<TFirst> outer in firstArg)
            {
                System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner;
                C1.Ensure.That(pairsByOuter.TryGetValue(outer, out inner));
                if (inner.Count != secondArg.View2.Count)
                {
                    C1.Ensure.Fail("Invalid item count in inner map. Outer item = " + outer);
                }

                foreach (Row<TSecond> second in secondArg.View2)
                {
                    TResult expected = C1.LiveLinq.LiveViewExtensions.ApplyItems<TFirst, TSecond, TResult>(source, outer, second);
                    if (!inner[second].Matches(expected))
                    {
                        C1.Ensure.Fail(
                            C1.StringExtensions.InvariantFormat(
                                "Invalid result. Items: {0} and {1}. Expected result: {2}, actual result: {3}", outer, second, expected, inner[second]));
                    }
                }
            }
        }

        /// <summary>
        /// ProductPairItem always stores the view's real first-argument row first. On the second
        /// side, TFirst here is the view's second argument, so the rows are swapped and the view is
        /// cast to the matching base type. There, source is the swapped adapter, which restores the
        /// argument order when combining.
        /// </summary>
        Row<TResult> CreateResult(Row<TFirst> first, Row<TSecond> second)
        {
            return isFirst
                       ? new CartesianProductViewBase<TFirst, TSecond, TResult>.ProductPairItem(first, second, source.Combine(first.Item, second.Item), (CartesianProductViewBase<TFirst, TSecond, TResult>) view)
                       : new CartesianProductViewBase<TSecond, TFirst, TResult>.ProductPairItem(second, first, source.Combine(first.Item, second.Item), (CartesianProductViewBase<TSecond, TFirst, TResult>) view);
        }
    }

    public CartesianProductView(ViewState2<TFirst, TSecond> state, LiveQuery<TFirst, TSecond, TResult> query) : base(state, query)
    {
    }

    /// <summary>
    /// Both sides are created and linked to each other before base.Initialize. The second side gets
    /// the query wrapped in a SwappedViewAdapter because it passes its own row first.
    /// </summary>
    protected override void Initialize()
    {
        this.newItems = new ResultCollection<TResult>(this);
        this.firstSide = new ProductSide(true);
        this.secondSide = new CartesianProductView<TSecond, TFirst, TResult>.ProductSide(false);
        this.firstSide.Attach(this, this.FirstArg, this.SecondArg, Transformer, this.secondSide);
        this.secondSide.Attach(this, this.SecondArg, this.FirstArg, new SwappedViewAdapter<TSecond, TFirst, TResult>(Transformer), this.firstSide);

        base.Initialize();
    }

    /// <summary>
    /// The copy gets a cloned query, since the base constructor points the query's View at the new
    /// instance.
    /// </summary>
    protected override BinaryViewImpl<TFirst, TSecond, TResult> Clone(ViewState2<TFirst, TSecond> state)
    {
        return new CartesianProductView<TFirst, TSecond, TResult>(state, Transformer.Clone());
    }

    /// <summary>
    /// Reuses a copy of this view's state with a different query whose result type is TResult2.
    /// </summary>
    protected override BinaryViewImpl<TFirst, TSecond, TResult2> Clone<TResult2>(LiveQuery<TFirst, TSecond, TResult2> query)
    {
        return new CartesianProductView<TFirst, TSecond, TResult2>(this.State.Copy(), query);
    }

    public override Visibility Type
    {
        get
        {
            return Visibility.Shown;
        }
    }

    /// <summary>
    /// The first side runs before the second, so new rows on both arguments pair exactly once. New
    /// first rows meet the existing second groups, then new second rows meet all first groups,
    /// including those just added. A null tracker means that argument did not change.
    /// </summary>
    protected override void ApplyDeltas(ChangeTracker<TFirst> firstChanges, ChangeTracker<TSecond> secondChanges)
    {
        if (firstChanges != null)
        {
            this.firstSide.ApplyChanges(firstChanges);
        }

        if (secondChanges != null)
        {
            this.secondSide.ApplyChanges(secondChanges);
        }
    }

    /// <summary>
    /// After base log maintenance, pending new items are dispatched and dropped; the base result is
    /// returned as is.
    /// </summary>
    internal override bool MaintainFromLogs()
    {
        bool result = base.MaintainFromLogs();
        this.MaintainNewItems();
        return result;
    }

    /// <summary>
    /// Each pending pair goes through DispatchCheck with index -1, a true flag and whether Side is
    /// Descending. The list is then cleared, so each item is dispatched once.
    /// </summary>
    void MaintainNewItems()
    {
        foreach (Row<TResult> item in this.newItems)
        {
            C1.LiveLinq.LiveViewExtensions.DispatchCheck<TFirst, TSecond, TResult>(Transformer, item, -1, true, this.Side == SortDirection2.Descending);
        }
        this.newItems.Clear();
    }

    /// <summary>
    /// Side chooses which argument receives the real add through output; the other argument only
    /// creates a new item. The pair goes to newItems rather than into the side indexes, and
    /// maintenance stays deferred meanwhile.
    /// </summary>
    protected override void AddNewCore(C1.LiveLinq.LiveViews.ViewImpl.ItemAddingOutput output)
    {
        using (DeferMaintenance())
        {
            Row<TFirst> first;
            Row<TSecond> second;
            if (this.Side == SortDirection2.Ascending)
            {
                first = this.FirstArg.AddNewItem(output);
                second = this.SecondArg.NewItem();
            }
            else
            {
                first = this.FirstArg.NewItem();
                second = this.SecondArg.AddNewItem(output);
            }

            this.newItems.Add(this.CreatePair(first, second));
        }
    }

    /// <summary>
    /// Rebuilds both indexes from the argument views. Example: 3 first rows and 2 second rows give
    /// 3 first-side groups of 2 and, through AddPair, 2 second-side groups of 3, with both Counts
    /// at 6. firstSide.Count is raised per group because its inner map is filled directly rather
    /// than through AddPair.
    /// </summary>
    protected override void RebuildCore()
    {
        this.firstSide.Reset(true);
        this.secondSide.Reset(true);

        if (this.FirstArg.View2.Count > 0)
        {
            foreach (Row<TFirst> first in this.FirstArg.View2)
            {
                System.Collections.Generic.Dictionary<Row<TSecond>, Row<TResult>> inner = this.firstSide.AddGroup(first);
                this.firstSide.Count += this.SecondArg.View2.Count;
                foreach (Row<TSecond> second in this.SecondArg.View2)
                {
                    ProductPairItem pair = this.CreatePair(first, second);
                    inner.Add(second, pair);
                    this.secondSide.AddPair(second, first, pair);
                }
            }
        }
        else if (this.SecondArg.View2.Count > 0)
        {
            // With no first rows there are no pairs, but each second row still gets an empty
            // group, so later first-row additions find partners by iterating secondSide's groups.
            foreach (Row<TSecond> second in this.SecondArg.View2)
            {
                this.secondSide.AddGroup(second);
            }
        }
    }

    /// <summary>
    /// Indexed pairs come first, then pending new items; GetCount adds up the same two parts.
    /// </summary>
    protected override System.Collections.Generic.IEnumerator<Row<TResult>> GetEnumeratorCore()
    {
        return System.Linq.Enumerable.Concat<Row<TResult>>(this.firstSide, this.newItems).GetEnumerator();
    }

    protected override int GetCount()
    {
        return this.firstSide.Count + this.newItems.Count;
    }

    /// <summary>
    /// Maintain(false) brings the indexes up to date before both sides and newItems are verified.
    /// </summary>
    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        this.Maintain(false);

        this.firstSide.Verify();
        this.secondSide.Verify();
        this.newItems.Verify();

        base.ValidateAnyway(suppressItemValidation);
    }
}
