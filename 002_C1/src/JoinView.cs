/*
 * Maintains an incrementally updated equi-join of an outer view of T1 rows and an inner view of T2
 * rows on a TKey, producing TResult rows. Two mirrored JoinSide objects, one per input, each map
 * their rows to a key entry, index those rows by key, and record every link from their own end, so
 * a row whose key changes finds partners through the other side's key index. ApplyDeltas feeds
 * left changes and then right changes through each side. Each side first detaches affected links,
 * then relinks rows against their new keys, reusing detached result rows where possible. A
 * separate matchingEntries map holds result rows kept outside the links, and those rows are
 * counted and enumerated after the linked results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal sealed class JoinView<T1, T2, TKey, TResult> : JoinView2<T1, T2, TKey, TResult>
{
    /// <summary>
    /// Join state for one input: T1 is this side's row type and T2 the opposite side's. The right
    /// side is this same class instantiated with T1 and T2 swapped, so each link (own row, other
    /// row, result) is stored once on each side. Enumerating yields every result linked from this
    /// side.
    /// </summary>
    private abstract class JoinSide : IEnumerable<Row<TResult>>
    {
        /// <summary>
        /// Per-row record of the row's current join key and its links; linkedRows stays null until
        /// the first link is made, and every reader must treat null as no links.
        /// </summary>
        public class KeyEntry
        {
            public Dictionary<Row<T2>, Row<TResult>> linkedRows;
            public TKey key;

            public void CreateLinks()
            {
                linkedRows = new Dictionary<Row<T2>, Row<TResult>>();
            }

            internal void EnsureLinks()
            {
                if (linkedRows == null)
                {
                    CreateLinks();
                }
            }

            public bool HasKey(TKey other)
            {
                // Uses the default equality comparer, the same one Validate uses, so a null key
                // compares equal only to another null key.
                return EqualityComparer<TKey>.Default.Equals(other, key);
            }

            public KeyEntry(TKey key)
            {
                linkedRows = null;
                this.key = key;
            }
        }

        /// <summary>
        /// A row waiting to be relinked once all changes are collected: isExisting tells
        /// ApplyPending whether an entry already exists, newKey is the key to match on, and
        /// pendingRows holds detached result rows to reuse, or null.
        /// </summary>
        private struct PendingChange
        {
            internal Row<T1> row;
            internal bool isExisting;
            internal KeyEntry entry;
            internal TKey newKey;
            internal Queue<Row<TResult>> pendingRows;
        }

        private FunctionView2<T1, TKey> ownView;
        private FunctionView2<T2, TKey> otherView;
        private JoinView<T2, T1, TKey, TResult>.JoinSide opposite;
        private readonly ViewImpl<TResult> view;
        private readonly IViewSource<T1, T2, TResult> source;
        /// <summary>
        /// Number of links held on this side; each link is recorded and counted on both sides, so
        /// this equals the number of joined result rows.
        /// </summary>
        private int itemCount;

        /// <summary>
        /// Rows of this side that have an entry; GetEntry throws for a row without one.
        /// </summary>
        private readonly Dictionary<Row<T1>, KeyEntry> entries = new Dictionary<Row<T1>, KeyEntry>();
        /// <summary>
        /// Maps a key to the rows of this side that currently have it; the opposite side reads this
        /// index directly in ApplyPending to find partners.
        /// </summary>
        private readonly KeyLinkedListMap<TKey, LinkedList<Row<T1>>> keyIndex = new KeyLinkedListMap<TKey, LinkedList<Row<T1>>>();

        public abstract void AssignOppositeKey(Row<TResult> row, Row<T2> other);

        public abstract Row<TResult> BuildEntry(Row<T1> row, Row<T2> other);

        public int ItemCount
        {
            get { return itemCount; }
            private set { itemCount = value; }
        }

        protected JoinSide(ViewImpl<TResult> view, IViewSource<T1, T2, TResult> source)
        {
            this.source = source;
            this.view = view;
        }

        private void RemoveFromKeyIndex(TKey key, Row<T1> row)
        {
            LinkedList<Row<T1>> rows = keyIndex[key];
            // When the key holds a single row the whole key is dropped rather than left with an
            // empty list, so a successful TryGetValue yields at least one row.
            if (rows.Count == 1)
            {
                keyIndex.Remove(key);
                return;
            }
            rows.Remove(row);
        }

        private void AddToKeyIndex(TKey key, Row<T1> row)
        {
            LinkedList<Row<T1>> rows;
            if (!keyIndex.TryGetValue(key, out rows))
            {
                keyIndex[key] = rows = new LinkedList<Row<T1>>();
            }
            rows.AddLast(row);
        }

        /// <summary>
        /// Must run before any other use: ownView supplies this side's rows and keys, otherView is
        /// read only by Validate, and opposite is the mirror side whose links and key index are
        /// kept in step with this one.
        /// </summary>
        public void Attach(FunctionView2<T1, TKey> ownView, FunctionView2<T2, TKey> otherView, JoinView<T2, T1, TKey, TResult>.JoinSide opposite)
        {
            this.ownView = ownView;
            this.otherView = otherView;
            this.opposite = opposite;
        }

        /// <summary>
        /// Entries whose links were never created are skipped, so unmatched rows contribute
        /// nothing.
        /// </summary>
        public IEnumerator<Row<TResult>> GetEnumerator()
        {
            foreach (KeyEntry entry in entries.Values)
            {
                if (entry.linkedRows == null)
                {
                    continue;
                }
                foreach (Row<TResult> row in entry.linkedRows.Values)
                {
                    yield return row;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private KeyEntry GetEntry(Row<T1> row)
        {
            KeyEntry entry;
            if (!entries.TryGetValue(row, out entry))
            {
                throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.RowNotFound, row));
            }
            return entry;
        }

        /// <summary>
        /// Called by the mirror side when it drops a link; a missing entry or link goes through
        /// Ensure.Fail, and the count drops by one to match the mirror's own decrement.
        /// </summary>
        public void RemoveLink(Row<T1> row, Row<T2> other)
        {
            KeyEntry entry;
            if (!entries.TryGetValue(row, out entry))
            {
                Ensure.Fail();
            }
            if (!entry.linkedRows.Remove(other))
            {
                Ensure.Fail();
            }
            ItemCount--;
        }

        /// <summary>
        /// Creates the row's entry on first use, computing its key from ownView, so RebuildCore can
        /// link rows without ApplyPending. Linking the same other row twice for one row fails,
        /// because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public void AddLink(Row<T1> row, Row<T2> other, Row<TResult> result)
        {
            KeyEntry entry;
            if (!entries.TryGetValue(row, out entry))
            {
                entry = new KeyEntry(ownView.EvaluateWrapped(row));
                entries.Add(row, entry);
                AddToKeyIndex(entry.key, row);
            }
            entry.EnsureLinks();
            entry.linkedRows.Add(other, result);
            ItemCount++;
        }

        /// <summary>
        /// Recreates an unlinked entry for every row of ownView and resets the count; the caller
        /// must then add the links, as RebuildCore does.
        /// </summary>
        public void Rebuild()
        {
            entries.Clear();
            keyIndex.Clear();
            foreach (Row<T1> row in ownView)
            {
                TKey key = ownView.EvaluateWrapped(row);
                entries.Add(row, new KeyEntry(key));
                AddToKeyIndex(key, row);
            }
            ItemCount = 0;
        }

        /// <summary>
        /// Handles an added or changed row, which must already have an entry or GetEntry throws.
        /// Every current result is first reported to source.TryAdd with -1. Otherwise the row moves
        /// in the key index and all its links are detached on both sides, with their result rows
        /// queued so ApplyPending can reuse them.
        /// </summary>
        private void ProcessChange(Row<T1> row, ChangeTracker<T1>.TrackedEntry change, List<PendingChange> pending)
        {
            KeyEntry entry = GetEntry(row);
            if (entry.linkedRows != null)
            {
                foreach (Row<TResult> result in entry.linkedRows.Values)
                {
                    source.TryAdd(result, -1, change.ChangeType != ChangeKind.Changed);
                }
            }
            TKey newKey = ownView.EvaluateWrapped(row);
            // An unchanged key means the same partner set, so the links are kept and only the
            // tracked change type is rewritten to Reset.
            if (entry.HasKey(newKey))
            {
                change.ChangeType = ChangeKind.Reset;
                return;
            }
            RemoveFromKeyIndex(entry.key, row);
            entry.key = newKey;
            AddToKeyIndex(entry.key, row);
            Queue<Row<TResult>> reusedRows = null;
            if (entry.linkedRows != null)
            {
                reusedRows = new Queue<Row<TResult>>();
                foreach (KeyValuePair<Row<T2>, Row<TResult>> pair in entry.linkedRows)
                {
                    reusedRows.Enqueue(pair.Value);
                    // The mirror decrements its own count here; this side's count is lowered in
                    // one step after the loop.
                    opposite.RemoveLink(pair.Key, row);
                }
                ItemCount -= entry.linkedRows.Count;
                entry.linkedRows.Clear();
            }
            pending.Add(new PendingChange { row = row, isExisting = true, entry = entry, newKey = newKey, pendingRows = reusedRows });
        }

        /// <summary>
        /// Drops a removed row. Each link is removed from the mirror side, and source.TryAdd is
        /// called first only when the view reports deleted state and the change carries a pending
        /// update. The entry and its key-index slot are removed next. Only then is Removed raised
        /// for each former result, read from the linkedRows dictionary that was left uncleared.
        /// </summary>
        private void ProcessRemoval(Row<T1> row, PendingUpdate pending)
        {
            KeyEntry entry = GetEntry(row);
            if (entry.linkedRows != null && entry.linkedRows.Count != 0)
            {
                foreach (KeyValuePair<Row<T2>, Row<TResult>> pair in entry.linkedRows)
                {
                    if (ownView.View2.IsDeletedStateAvailable && pending != null)
                    {
                        source.TryAdd(pair.Value, -1, !pending.IsPrimary);
                    }
                    opposite.RemoveLink(pair.Key, row);
                }
                ItemCount -= entry.linkedRows.Count;
            }
            entries.Remove(row);
            RemoveFromKeyIndex(entry.key, row);
            if (entry.linkedRows != null && entry.linkedRows.Count >= 0)
            {
                foreach (Row<TResult> result in entry.linkedRows.Values)
                {
                    view.OnChanged(result, ChangeKind.Removed);
                }
            }
        }

        /// <summary>
        /// First pass over the tracker: detaches changed and removed rows and gathers the rows that
        /// need linking, so ApplyPending matches only after every key move in the batch is done.
        /// Moved changes are ignored and an unknown kind throws. With snapshot set, iteration runs
        /// over a list copy of the tracker instead of the tracker itself.
        /// </summary>
        private List<PendingChange> CollectChanges(ChangeTracker<T1> changes, bool snapshot)
        {
            List<PendingChange> pending = new List<PendingChange>(changes.Count);
            IEnumerable<KeyValuePair<Row<T1>, ChangeTracker<T1>.TrackedEntry>> items = changes.AsEnumerable();
            if (snapshot)
            {
                items = changes.ToList();
            }
            foreach (KeyValuePair<Row<T1>, ChangeTracker<T1>.TrackedEntry> pair in items)
            {
                Row<T1> row = pair.Key;
                ChangeTracker<T1>.TrackedEntry change = pair.Value;
                switch (change.ChangeType)
                {
                    case ChangeKind.Added:
                    case ChangeKind.Changed:
                        ProcessChange(row, change, pending);
                        break;
                    case ChangeKind.Removed:
                        ProcessRemoval(row, change.Pending);
                        break;
                    // A None row has no entry yet; ApplyPending creates one keyed by the value
                    // evaluated here.
                    case ChangeKind.None:
                        pending.Add(new PendingChange { row = row, isExisting = false, newKey = ownView.EvaluateWrapped(row) });
                        break;
                    case ChangeKind.Moved:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            return pending;
        }

        /// <summary>
        /// Second pass: looks up each pending key in the opposite side's key index and links the
        /// row to every partner, on both sides. Detached result rows are reused first, each rebound
        /// to its new partner with Item recomputed, and raised as replaced. Extra partners get new
        /// rows raised with ChangeKind.None, and leftover detached rows are raised as Removed.
        /// Example: a row with 3 links moves to a key with 1 partner, so 1 row is replaced and 2
        /// are removed.
        /// </summary>
        private void ApplyPending(IEnumerable<PendingChange> pending)
        {
            foreach (PendingChange change in pending)
            {
                Row<T1> row = change.row;
                TKey key = change.newKey;
                KeyEntry entry;
                if (change.isExisting)
                {
                    entry = entries[row];
                }
                else
                {
                    entry = new KeyEntry(key);
                    entries.Add(row, entry);
                    AddToKeyIndex(key, row);
                }
                IEnumerable<Row<T2>> matches = Enumerable.Empty<Row<T2>>();
                LinkedList<Row<T2>> matchList;
                // A null key never matches, not even a null key on the other side, which is what
                // Validate expects when it requires no links for a null key.
                if (key != null && opposite.keyIndex.TryGetValue(key, out matchList))
                {
                    matches = matchList;
                }
                using (IEnumerator<Row<T2>> enumerator = matches.GetEnumerator())
                {
                    if (enumerator.MoveNext())
                    {
                        // Links are created only once a partner exists, so a row that matches
                        // nothing keeps linkedRows null.
                        entry.EnsureLinks();
                        do
                        {
                            Row<T2> other = enumerator.Current;
                            bool reused = false;
                            Row<TResult> result;
                            TResult oldItem = default(TResult);
                            if (change.pendingRows != null && change.pendingRows.Count > 0)
                            {
                                reused = true;
                                result = change.pendingRows.Dequeue();
                                // The old item is captured before Item is overwritten so that
                                // OnReplaced can report it.
                                oldItem = result.Item;
                                AssignOppositeKey(result, other);
                                result.Item = source.Combine(row.Item, other.Item);
                            }
                            else
                            {
                                result = BuildEntry(row, other);
                            }
                            // The partner came from the opposite key index, so it already has an
                            // entry there, and AddLink only records the link and raises that
                            // side's count.
                            opposite.AddLink(other, row, result);
                            entry.linkedRows.Add(other, result);
                            ItemCount++;
                            if (reused)
                            {
                                view.OnReplaced(result, oldItem);
                            }
                            else
                            {
                                view.OnChanged(result, ChangeKind.None);
                            }
                        }
                        while (enumerator.MoveNext());
                    }
                }
                if (change.pendingRows != null)
                {
                    while (change.pendingRows.Count > 0)
                    {
                        view.OnChanged(change.pendingRows.Dequeue(), ChangeKind.Removed);
                    }
                }
            }
        }

        /// <summary>
        /// The second pass is skipped when nothing needs linking, for example a batch holding only
        /// removals or only changes that kept their keys.
        /// </summary>
        public void ApplyChanges(ChangeTracker<T1> changes, bool snapshot)
        {
            List<PendingChange> pending = CollectChanges(changes, snapshot);
            if (pending.Count > 0)
            {
                ApplyPending(pending);
            }
        }

        /// <summary>
        /// Consistency check for this side. Every row's stored key must equal a fresh evaluation,
        /// and a null key must have no links. The linked other rows must be exactly the other
        /// view's rows with the same key, and each stored result must equal a freshly built one.
        /// </summary>
        public void Validate()
        {
            EqualityComparer<TKey> comparer = EqualityComparer<TKey>.Default;
            foreach (Row<T1> row in ownView)
            {
                KeyEntry entry = entries[row];
                if (!comparer.Equals(ownView.EvaluateWrapped(row), entry.key))
                {
                    Ensure.Fail("Invalid key in entry");
                }
                Dictionary<Row<T2>, Row<TResult>> links = entry.linkedRows ?? new Dictionary<Row<T2>, Row<TResult>>();
                if (entry.key == null)
                {
                    Ensure.That(links.Count == 0);
                }
                else
                {
                    Ensure.That(Sequence.SetEquals<ViewRow>(
                        otherView.View2.AsRowSequence().Where(other => EqualityComparer<TKey>.Default.Equals(otherView.EvaluateWrapped((Row<T2>)other), entry.key)),
                        links.Keys));
                    foreach (KeyValuePair<Row<T2>, Row<TResult>> pair in links)
                    {
                        if (!comparer.Equals(entry.key, otherView.EvaluateWrapped(pair.Key)))
                        {
                            Ensure.Fail("Invalid inner item in entry");
                        }
                        if (!object.Equals(BuildEntry(row, pair.Key).Item, pair.Value.Item))
                        {
                            Ensure.Fail("Invalid result in entry");
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Outer side: its rows are T1, and its results are built with the outer row first.
    /// </summary>
    private sealed class LeftJoinSide : JoinSide
    {
        private readonly JoinView<T1, T2, TKey, TResult> outer;

        public LeftJoinSide(JoinView<T1, T2, TKey, TResult> outer)
            : base(outer, outer.JoinTransformation)
        {
            this.outer = outer;
        }

        /// <summary>
        /// When a reused result is rebound from this side, the new partner is an inner row, so it
        /// goes into Second.
        /// </summary>
        public override void AssignOppositeKey(Row<TResult> row, Row<T2> other)
        {
            ((JoinRow)row).Second = other;
        }

        public override Row<TResult> BuildEntry(Row<T1> row, Row<T2> other)
        {
            return outer.CreateRow(row, other);
        }
    }

    /// <summary>
    /// Inner side, built from the swapped instantiation of JoinSide. Its source adapts
    /// JoinTransformation to the (T2, T1) type order, and BuildEntry swaps the arguments back so
    /// CreateRow always receives (outer, inner).
    /// </summary>
    private sealed class RightJoinSide : JoinView<T2, T1, TKey, TResult>.JoinSide
    {
        private readonly JoinView<T1, T2, TKey, TResult> outer;

        public RightJoinSide(JoinView<T1, T2, TKey, TResult> outer)
            : base(outer, new SwappedViewAdapter<T2, T1, TResult>(outer.JoinTransformation))
        {
            this.outer = outer;
        }

        public override void AssignOppositeKey(Row<TResult> row, Row<T1> other)
        {
            ((JoinRow)row).First = other;
        }

        public override Row<TResult> BuildEntry(Row<T2> row, Row<T1> other)
        {
            return outer.CreateRow(other, row);
        }
    }

    private static readonly bool isTraceEnabled = Trace.IsEnabledFor(typeof(JoinView<,,,>));

    private JoinSide leftSide;
    private JoinView<T2, T1, TKey, TResult>.JoinSide rightSide;

    public override Visibility Type
    {
        get { return Visibility.Shown; }
    }

    /// <summary>
    /// Result rows held outside the join links, keyed by the row that SelectSourceRow returns: rows
    /// added by AddNewCore and removed stand-alone rows. NewRow may reuse the first one for a
    /// matching row, and all of them are counted and enumerated after the linked results.
    /// </summary>
    private readonly Dictionary<ViewRow, List<Row<TResult>>> matchingEntries =
        new Dictionary<ViewRow, List<Row<TResult>>>();

    public JoinView(ViewSources<T1, T2, TKey> sources, LiveQuery<T1, T2, TResult> query)
        : base(sources, query)
    {
    }

    /// <summary>
    /// Each side is attached to its own view, the other view and the mirror side before
    /// base.Initialize runs.
    /// </summary>
    protected override void Initialize()
    {
        leftSide = new LeftJoinSide(this);
        rightSide = new RightJoinSide(this);
        leftSide.Attach(OuterView, InnerView, rightSide);
        rightSide.Attach(InnerView, OuterView, leftSide);

        base.Initialize();
    }

    protected override BinaryViewImpl<T1, T2, TResult> Clone(ViewSources<T1, T2, TKey> sources)
    {
        return new JoinView<T1, T2, TKey, TResult>(sources, JoinTransformation.Clone());
    }

    protected override BinaryViewImpl<T1, T2, TResult2> Clone<TResult2>(LiveQuery<T1, T2, TResult2> query)
    {
        return new JoinView<T1, T2, TKey, TResult2>(Options.Duplicate(), query);
    }

    /// <summary>
    /// Left changes are fully applied, including relinking, before right changes are looked at, and
    /// each input first rechecks the held entries.
    /// </summary>
    protected override void ApplyDeltas(ChangeTracker<T1> leftChanges, ChangeTracker<T2> rightChanges)
    {
        if (leftChanges != null)
        {
            ReevaluateMatchingEntries(leftChanges, false);
            leftSide.ApplyChanges(leftChanges, true);
        }
        if (rightChanges != null)
        {
            ReevaluateMatchingEntries(rightChanges, true);
            rightSide.ApplyChanges(rightChanges, false);
        }
    }

    /// <summary>
    /// Acts only on the input that Side selects: left changes when Side is Ascending, right changes
    /// when Side is Descending. With Side Unsorted, nothing passes both checks. For each added or
    /// changed row that owns held entries, DispatchCheck runs on every entry, with the add flag set
    /// for additions.
    /// </summary>
    private void ReevaluateMatchingEntries<T>(ChangeTracker<T> changes, bool isRight)
    {
        if (matchingEntries.Count == 0 || isRight != (Side == SortDirection2.Descending))
        {
            return;
        }

        SortDirection2 side = isRight ? SortDirection2.Descending : SortDirection2.Ascending;
        foreach (KeyValuePair<Row<T>, ChangeTracker<T>.TrackedEntry> pair in changes)
        {
            ChangeKind kind = pair.Value.ChangeType;
            if (kind == ChangeKind.Added || kind == ChangeKind.Changed)
            {
                List<Row<TResult>> entries;
                if (Side == side && matchingEntries.TryGetValue(pair.Key, out entries))
                {
                    foreach (Row<TResult> item in entries)
                    {
                        LiveViewExtensions.DispatchCheck<T1, T2, TResult>(JoinTransformation, item, -1, kind == ChangeKind.Added, isRight);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when the entry was held under its source row; a list left empty is dropped
    /// so that lookups and GetCount never see empty keys.
    /// </summary>
    internal bool RemoveEntry(Row<TResult> entry)
    {
        ViewRow match = entry.SelectSourceRow();
        List<Row<TResult>> entries;
        if (match != null && matchingEntries.TryGetValue(match, out entries) && entries.Remove(entry))
        {
            if (entries.Count == 0)
            {
                matchingEntries.Remove(match);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Registers an entry under its source row; an entry without a source row is not held.
    /// </summary>
    private void IncreaseCountForMatchingEntry(Row<TResult> entry)
    {
        ViewRow match = entry.SelectSourceRow();
        if (match == null)
        {
            return;
        }

        List<Row<TResult>> entries;
        if (!matchingEntries.TryGetValue(match, out entries))
        {
            matchingEntries[match] = entries = new List<Row<TResult>>();
        }

        entries.Add(entry);
    }

    private Row<TResult> GetCandidateEntryForMatchingRow(ViewRow row)
    {
        List<Row<TResult>> entries;
        return row == null || !matchingEntries.TryGetValue(row, out entries) ? null : entries.FirstOrDefault();
    }

    /// <summary>
    /// Rewrites notifications for held entries before passing them on. A removed stand-alone row is
    /// put back into matchingEntries and its notification is dropped. A None change for a held
    /// entry removes it from the map and becomes Added when Output equals Item, or Changed carrying
    /// Output as the old value otherwise. Moved clears every held entry.
    /// </summary>
    internal override void OnChanged(ChangeRecord<TResult> args)
    {
        var oldEntry = (JoinRow)args.Source;
        switch (args.ChangeType)
        {
            case ChangeKind.Removed:
                if (oldEntry.isAddedToStandAloneView)
                {
                    IncreaseCountForMatchingEntry(oldEntry);
                    return;
                }
                break;

            case ChangeKind.None:
                if (RemoveEntry(oldEntry))
                {
                    if (object.Equals(oldEntry.Output, oldEntry.Item))
                    {
                        args = new ChangeRecord<TResult>(args.Source, ChangeKind.Added, -1, null);
                    }
                    else
                    {
                        args = new ChangeRecord<TResult>(args.Source, ChangeKind.Changed, -1, oldEntry.Output);
                    }
                }
                break;

            case ChangeKind.Moved:
                matchingEntries.Clear();
                break;
        }
        base.OnChanged(args);
    }

    /// <summary>
    /// With a sorted Side, a new join row whose chosen row has a held entry reuses that entry: row1
    /// is chosen when Ascending and row2 when Descending. The previous Item is kept in Output so
    /// OnChanged can compare, and the new result goes into Item. Otherwise the base creates a fresh
    /// row.
    /// </summary>
    protected override JoinRow NewRow(Row<T1> row1, Row<T2> row2, TKey key, TResult result)
    {
        if (Side != SortDirection2.Unsorted)
        {
            ViewRow match;
            if (Side != SortDirection2.Ascending)
            {
                match = row2;
            }
            else
            {
                match = row1;
            }
            JoinRow candidateEntry = (JoinRow)GetCandidateEntryForMatchingRow(match);
            if (candidateEntry != null)
            {
                candidateEntry.First = row1;
                candidateEntry.Second = row2;
                candidateEntry.Output = candidateEntry.Item;
                candidateEntry.Item = result;
                return candidateEntry;
            }
        }
        return base.NewRow(row1, row2, key, result);
    }

    /// <summary>
    /// Adds the new item through the input that Side selects (outer when Ascending, inner
    /// otherwise), while the other input only supplies NewItem. The pair becomes a held entry
    /// raised as None through the base handler, which skips this class's OnChanged rewrite.
    /// </summary>
    protected override void AddNewCore(ViewImpl.ItemAddingOutput output)
    {
        using (DeferMaintenance())
        {
            Row<T1> outerRow;
            Row<T2> innerRow;
            if (Side == SortDirection2.Ascending)
            {
                outerRow = OuterView.AddNewItem(output);
                innerRow = InnerView.NewItem();
            }
            else
            {
                outerRow = OuterView.NewItem();
                innerRow = InnerView.AddNewItem(output);
            }

            JoinRow entry = CreateRow(outerRow, innerRow);
            entry.SetMatchOnEntry();
            IncreaseCountForMatchingEntry(entry);
            base.OnChanged(new ChangeRecord<TResult>(entry, ChangeKind.None, -1, null));
        }
    }

    /// <summary>
    /// Clears held entries and resets both sides to unlinked entries, then records each existing
    /// joined row as a link on both sides, which brings both ItemCounts back to the joined row
    /// count.
    /// </summary>
    protected override void RebuildCore()
    {
        matchingEntries.Clear();
        leftSide.Rebuild();
        rightSide.Rebuild();

        foreach (JoinRow entry in JoinedRows)
        {
            leftSide.AddLink(entry.First, entry.Second, entry);
            rightSide.AddLink(entry.Second, entry.First, entry);
        }
    }

    /// <summary>
    /// Pending entries follow the matched rows, in line with GetCount, which adds them to leftSide's
    /// count.
    /// </summary>
    protected override IEnumerator<Row<TResult>> GetEnumeratorCore()
    {
        foreach (Row<TResult> entry in rightSide)
        {
            yield return entry;
        }
        foreach (KeyValuePair<ViewRow, List<Row<TResult>>> pairList in matchingEntries)
        {
            foreach (Row<TResult> entry in pairList.Value)
            {
                yield return entry;
            }
        }
    }

    /// <summary>
    /// Only the left count is used, since both sides count every link; held entries are added on
    /// top, matching GetEnumeratorCore.
    /// </summary>
    protected override int GetCount()
    {
        return leftSide.ItemCount + matchingEntries.Values.Sum(e => e.Count);
    }

    /// <summary>
    /// Adds the per-side consistency checks after the base validation.
    /// </summary>
    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        base.ValidateAnyway(suppressItemValidation);
        leftSide.Validate();
        rightSide.Validate();
    }
}
