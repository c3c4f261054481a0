/*
 * Expands each row of a parent view into a child view (Group) over the observable collection that
 * SourceFunction returns for the parent item, and merges the groups' outputs into one live view of
 * TOut. innerViews maps each parent row to a GroupSlot holding the child source, the parent item
 * and the Group. Each Group projects its children through a selector that fixes its parent row
 * into the query's two-argument lookup, and hands its changes to the owner's RaiseChange. Parent
 * changes come from the log in MaintainFromLogs and are applied in ApplyLog: removals, then edits
 * and replacements, then additions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;

internal abstract class GroupedView<TParent, TChild, TOut> : UnaryView<TParent, TOut>, IProjectionNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
    private static readonly bool _enableTrace = Trace.IsEnabledFor(typeof(GroupedView<,,>));

    private Function<TParent, IObservableSource<TChild>> _childSource;
    protected LiveQuery<TParent, TChild, TOut> transformer;
    /// <summary>
    /// One slot per parent row; a parent row seen twice is rejected in RebuildCore and
    /// ProcessAdded.
    /// </summary>
    protected Dictionary<Row<TParent>, GroupSlot> innerViews;
    /// <summary>
    /// True only while ApplyChanges walks the groups; it is reset in a finally block so an
    /// exception cannot leave it set.
    /// </summary>
    internal bool isApplyingChanges;
    /// <summary>
    /// Depth of MaintainFromLogs calls on the stack; zero means the next call is the outermost.
    /// </summary>
    int _nestingCount;

    protected abstract void InitializeRowView(Group group);
    protected abstract void ResetRows();
    protected abstract void ReplaceSource(GroupSlot slot, IObservableSource<TChild> source);
    protected abstract void RemoveRow(Row<TParent> row, int ordinal);
    protected abstract void RaiseChange(object sender, ChangeRecord<TOut> change);

    public Function<TParent, IObservableSource<TChild>> SourceFunction
    {
        get { return _childSource; }
        private set { _childSource = value; }
    }

    LambdaExpression IProjectionNode.Projection { get { return SourceFunction.Expression; } }
    LambdaExpression IProjectionNode.Selector { get { return transformer.Lookup.Expression; } }

    public override ViewBase<TOut> Transformation { get { return transformer; } }
    public override OperatorType OpType { get { return OperatorType.Expansion; } }
    internal override bool ProducesNewRows { get { return true; } }

    protected GroupedView(UnaryViewArguments<TParent> parentView, Function<TParent, IObservableSource<TChild>> childSource, LiveQuery<TParent, TChild, TOut> outputs)
        : base(parentView)
    {
        _childSource = childSource;
        transformer = outputs;
        // Links the query back to this view; the query later supplies the lookup, the columns, the
        // uniqueness flag and Combine.
        transformer.View = this;
    }

    protected override void Initialize()
    {
        // Capacity matches the parent count, since every parent row gets one slot.
        innerViews = new Dictionary<Row<TParent>, GroupSlot>(Entries.View.Count);
        base.Initialize();
    }

    protected override IEnumerable<TOut> CreateQuery()
    {
        // Re-types the child-source lambda body as IEnumerable<TChild>, keeping its parameter.
        // This lets the plain query flatten parents and children with SelectMany, using the result
        // selector from transformer.GetColumns().
        var newChildSource = new Function<TParent, IEnumerable<TChild>>(Expression.Convert(_childSource.Body, typeof(IEnumerable<TChild>)), _childSource.Parameter);

        return Entries.View.AsItems().SelectMany(newChildSource.AsDelegate(), transformer.GetColumns());
    }

    protected override void RebuildCore()
    {
        // A rebuild discards every group: rows are reset, each old group is unsubscribed and
        // disposed, and then a fresh group is built for each current parent row, in parent order.
        ResetRows();

        foreach (var info in innerViews.Values)
            DetachRow(info.view);
        innerViews.Clear();

        foreach (var row in Entries.View)
        {
            var info = CreateEntryFor(row);
            // The order matters: maintain the group, let the subclass initialize it, record the
            // slot, and only then attach it to the shared listeners.
            info.view.Maintain(false);

            InitializeRowView(info.view);

            try
            {
                // Dictionary.Add throws ArgumentException on a duplicate key; here that is turned
                // into an unsupported-duplicates error naming the row.
                innerViews.Add(row, info);
            }
            catch (ArgumentException)
            {
                throw new InvalidOperationException(EMLiveViews.LiveViewsDuplicatesNotSupported.InvariantFormat(row));
            }

            AttachListeners(info.view);
        }
    }

    protected GroupSlot GetEntry(Row<TParent> row)
    {
        GroupSlot info;
        // A parent row with no slot is treated as an internal error; no slot is created on demand.
        if (!innerViews.TryGetValue(row, out info))
            throw new InvalidOperationException(EMCommon.InternalError.InvariantFormat(info));

        return info;
    }

    protected Function<TChild, TOut> CreateSelector(Row<TParent> row)
    {
        // Each group gets its own selector with the parent row fixed, so the two-argument lookup
        // becomes a function of the child alone.
        return new BoundItemFunction(transformer.Lookup, row);
    }

    protected GroupSlot CreateEntry(Row<TParent> row, IObservableSource<TChild> childSource)
    {
        var childInfo = new FunctionView<TChild, TOut>(CreateSelector(row), Entries.View.ResultInfo, true);
        // The slot records the child source the group was built from. ApplyChanges compares it
        // with a freshly computed source to detect that the parent now yields a different
        // collection.
        return new GroupSlot { item = row.Item, source = childSource, view = BuildInnerView(row, childSource, childInfo) };
    }

    protected GroupSlot CreateEntryFor(Row<TParent> row)
    {
        return CreateEntry(row, GetSource(row.Item));
    }

    protected Group BuildInnerView(Row<TParent> row, IObservableSource<TChild> childSource, FunctionView<TChild, TOut> fragmentInfo)
    {
        // A null child source is replaced by a new EnumerableObservableSource for the group, while
        // the slot still records the original null.
        childSource = childSource ?? new EnumerableObservableSource<TChild>();
        var args = new UnaryViewArguments<TChild> { Source = LiveViewExtensions.ToViewImpl(childSource).ToArg() };
        var view = CreateRowView(row, args, fragmentInfo);
        // The group is initialized before it is returned, so callers can maintain and attach it
        // right away.
        view.EnsureInitialized();
        return view;
    }

    protected virtual Group CreateRowView(Row<TParent> row, UnaryViewArguments<TChild> args, FunctionView<TChild, TOut> fragmentInfo)
    {
        return new Group(this, row, args, fragmentInfo);
    }

    public IObservableSource<TChild> GetSource(TParent row)
    {
        try
        {
            // Any exception from the selector is rethrown as InvalidOperationException, with the
            // original as the inner exception.
            return SourceFunction.Invoke(row);
        }
        catch (Exception e)
        {
            throw new InvalidOperationException(EMCommon.ViewInitializationFailure, e);
        }
    }

    protected virtual void ApplyChanges(ChangeTracker<TParent> changes)
    {
        // A null tracker means no parent was edited or replaced; every group is just maintained
        // from its own source.
        if (changes == null)
        {
            foreach (var childInfo in innerViews.Values)
                childInfo.view.Maintain(false);
            return;
        }

        isApplyingChanges = true;
        try
        {
            foreach (var rowInfo in innerViews)
            {
                var parentRow = rowInfo.Key;
                var childInfo = rowInfo.Value;
                var view = childInfo.view;

                ChangeTracker<TParent>.TrackedEntry parentChanges;

                if (changes.TryGetValue(parentRow, out parentChanges))
                {
                    // Only edited or replaced parents get special handling here; every other group
                    // falls through to the plain Maintain call at the end of the loop.
                    if (parentChanges.ChangeType == ChangeKind.Replaced || parentChanges.ChangeType == ChangeKind.Edited)
                    {
                        // Values are refreshed before the source check, so the group's rows are
                        // updated even when the collection is then swapped.
                        RefreshGroup(view);
                        bool replaced = false;
                        // For a pinned parent row, the selector is not re-evaluated and the
                        // current child source stays.
                        if (!parentRow.HasPins)
                        {
                            var newSource = GetSource(parentRow.Item);
                            // A replacement always swaps the source. An edit swaps it only when
                            // the selector now returns a different object, compared by reference.
                            if (parentChanges.ChangeType == ChangeKind.Replaced || newSource != childInfo.source)
                            {
                                ReplaceSource(childInfo, newSource);
                                replaced = true;
                            }
                        }

                        // If the source was kept but has pending log changes, the rebuild is
                        // posted to the trampoline rather than run now. The closure checks for
                        // disposal because the group may be detached before the rebuild runs.
                        if (!replaced && view.SourceLogsHasChanges)
                        {
                            Trampoline.Current.Post(() =>
                            {
                                if (view.IsDisposedOrDisposing)
                                    return;

                                // The group's current rows are held in snapshot (PreviousItems)
                                // while Rebuild runs and cleared in finally, so code run by the
                                // rebuild can read what the group held before.
                                view.snapshot = view.ToArray();
                                try
                                {
                                    view.Rebuild();
                                }
                                finally
                                {
                                    view.snapshot = null;
                                }
                            });
                        }
                        // Edited and replaced parents skip the plain Maintain call below.
                        continue;
                    }
                }

                view.Maintain(false);
            }
        }
        finally
        {
            isApplyingChanges = false;
        }
    }

    private void RefreshGroup(Group group)
    {
        // With a unique transformer, every current row of the group is reported again through
        // RaiseChange with its position inside the group, counted from 0, before values are
        // refreshed.
        if (transformer.IsUnique)
        {
            int ordinal = 0;
            foreach (var row in group)
                RaiseChange(group, ChangeRecord<TOut>.Create(row, ordinal++));
        }
        group.RefreshValues();
    }

    public override ViewMaintenanceMode MaintenanceMode
    {
        get { return base.MaintenanceMode; }
        // Groups are set to Default, the owner's mode is changed, and each group then takes the
        // owner's resulting mode even if the base setter throws. This keeps owner and groups
        // equal, as ValidateAnyway requires.
        set
        {
            if (base.MaintenanceMode == value)
                return;

            // innerViews is null before Initialize, so the mode can be set on a view that has no
            // groups yet.
            if (innerViews != null)
            {
                foreach (var childInfo in innerViews.Values)
                    childInfo.view.MaintenanceMode = ViewMaintenanceMode.Default;
            }

            try
            {
                base.MaintenanceMode = value;
            }
            finally
            {
                if (innerViews != null)
                {
                    foreach (var childInfo in innerViews.Values)
                        childInfo.view.MaintenanceMode = base.MaintenanceMode;
                }
            }
        }
    }

    protected void AttachListeners(Group childView)
    {
        // The group's listener list is subscribed into the owner's listeners, and the handle is
        // kept so DetachRow can undo it; the group also takes the owner's maintenance mode.
        childView.subscription = childView.Listeners.Subscribe(Listeners);
        childView.MaintenanceMode = MaintenanceMode;
    }

    protected void DetachRow(Group childView)
    {
        // Unsubscribe first, then dispose. Because subscription starts as Disposable.Empty, a
        // group that was never attached can still be detached.
        childView.subscription.Dispose();
        childView.Dispose();
    }

    protected virtual void ProcessAdded(Row<TParent> parent)
    {
        var childInfo = CreateEntryFor(parent);

        // Count is read before the new group's rows are reported, so they are placed at the end.
        // Example: with Count 5 and a group of 2 rows, RaiseChanges announces them at ordinals 5
        // and 6.
        int ordinal = Count;

        try
        {
            innerViews.Add(parent, childInfo);
        }
        catch (ArgumentException)
        {
            throw new InvalidOperationException(EMLiveViews.LiveViewsDuplicatesNotSupported.InvariantFormat(parent));
        }

        // Same order as in RebuildCore: maintain, initialize, then attach, and only then report
        // the group's rows as added.
        childInfo.view.Maintain(false);

        InitializeRowView(childInfo.view);
        AttachListeners(childInfo.view);

        RaiseEntryChange(childInfo, ChangeKind.Added2, ordinal);
    }

    internal override sealed bool MaintainFromLogs()
    {
        // True only for the outermost call. A nested call that finds no changes still maintains
        // every group through ApplyChanges(null); the outermost one does not.
        var increaseNesting = _nestingCount == 0;

        _nestingCount++;

        try
        {
            // The log comes in preserved form only when this view keeps order. Null means nothing
            // to apply, an empty set forces a full rebuild (the only case returning true), and
            // anything else is applied incrementally.
            var changes = Entries.GetChanges(Order == ViewOrder.Preserved);

            if (changes == null)
            {
                if (!increaseNesting)
                    ApplyChanges(null);

                return false;
            }
            else if (changes.IsEmpty)
            {
                Rebuild();
                return true;
            }
            else
            {
                ApplyLog(changes);
                return false;
            }
        }
        finally
        {
            _nestingCount--;
        }
    }

    protected override void ApplyLog(ChangeSet<TParent> changes)
    {
        // Reads the coalesced dictionary of the CoalescingChangeSet, with one entry and one change
        // type per parent row.
        var changeTypes = (changes as ChangeSet<TParent>.CoalescingChangeSet).changes;
        var parentChanged = false;

        // Removed parents lose their groups first. Edited or replaced parents are then handled in
        // one ApplyChanges pass, or all groups are simply maintained when there are none.
        // Additions come last.
        foreach (var change in changeTypes)
        {
            var changeType = change.Value.ChangeType;
            if (changeType == ChangeKind.Removed2)
            {
                var parentRow = change.Key;
                // The ordinal is -1; finding the position is left to the subclass's RemoveRow.
                RemoveRow(parentRow, -1);
            }
            else if (changeType == ChangeKind.Edited || changeType == ChangeKind.Replaced)
            {
                parentChanged = true;
            }
        }

        ApplyChanges(parentChanged ? changeTypes : null);

        // Additions are taken from the change set's own enumeration, not from the dictionary, and
        // each gets a new group at the end of the output.
        foreach (ListChangeRow<TParent> parent in changes)
            if (parent.ChangeType == ChangeKind.Added2)
                ProcessAdded(parent.Source);
    }

    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        // Every group must hold no nulls and match the owner's maintenance mode, listener presence
        // and deferred-maintenance flag.
        if (innerViews != null)
            foreach (var childInfo in innerViews.Values)
            {
                var childView = childInfo.view;
                Ensure.DoesNotContainNulls(childView);
                Ensure.AreEqual(MaintenanceMode, childView.MaintenanceMode);
                Ensure.AreEqual(HasListeners, childView.HasListeners);
                Ensure.AreEqual(DeferredMaintenance, childView.DeferredMaintenance);
            }

        base.ValidateAnyway(suppressItemValidation);
    }

    protected void RaiseEntryChange(GroupSlot slot, ChangeKind changeType, int ordinal)
    {
        RaiseChanges(slot.view, changeType, ordinal);
    }

    protected void RaiseChanges(IEnumerable<Row<TOut>> rows, ChangeKind changeType, int ordinal)
    {
        foreach (var row in rows)
            OnChanged(row, changeType, ordinal++);
    }

    public override void InitUpdaterProperties(PropertyBinding[] properties)
    {
        transformer.InitializeWith(Entries.View, SortDirection2.Ascending, properties);
    }

    public override Func<TOut> CreateNewItem
    {
        get
        {
            // Reading this property creates a parent item and evaluates the selector on it. A
            // creator is offered only if that parent's child source can create items too.
            if (Entries.View.CreateNewItem != null)
            {
                var source = GetSource(Entries.View.CreateNewItem());
                if (source != null && source.CreateNew != null)
                    return CreateNewResultItem;
            }

            return null;
        }
    }

    private TOut CreateNewResultItem()
    {
        // Both checks are repeated because the delegate can be called after the property was read.
        // Each call creates a fresh parent and child and joins them through transformer.Combine.
        if (Entries.View.CreateNewItem == null)
            throw new InvalidOperationException(EMCommon.NewItemNotSupported);

        TParent parent = Entries.View.CreateNewItem();
        var childSource = GetSource(parent);
        if (childSource.CreateNew == null)
            throw new InvalidOperationException(EMCommon.NewItemNotSupported);

        return transformer.Combine(parent, childSource.CreateNew());
    }

    protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
    {
        var expressions = new List<KeyValuePair<int?, LambdaExpression>>();
        // Only the child-source selector is listed, under key 0.
        expressions.Add<int?, LambdaExpression>(0, SourceFunction.Expression);
        return expressions;
    }

    /// <summary>
    /// Output row of a group. Its Parent is the child row, and SourceRow is the parent-side row, so
    /// both are enumerated as its parents.
    /// </summary>
    protected class GroupRow : ChainedItem<TChild, TOut>, IViewRowHolder
    {
        public Row<TParent> SourceRow;

        public Row<TChild> ParentItem
        {
            get { return base.Parent; }
        }

        internal override object Value
        {
            get
            {
                // Without a child row, Value and ProposedValue fall back to default(TChild).
                if (ParentItem == null)
                    return default(TChild);

                return ParentItem.ValueInternal;
            }
        }

        internal override object ProposedValue
        {
            get { return ParentItem == null ? default(TChild) : ParentItem.Item; }
        }

        internal override bool IsSameOrChildOf(ViewRow row)
        {
            // Ancestry is decided by the parent-side row alone.
            return SourceRow.IsSameOrChildOf(row);
        }

        ViewRow IViewRowHolder.Row
        {
            get { return base.Parent; }
        }

        internal GroupRow(Row<TParent> sourceRow, Row<TChild> parent, TOut value, GroupedView<TParent, TChild, TOut> owner)
            : base(parent, value, owner)
        {
            SourceRow = sourceRow;
        }

        internal override ViewRow ParentRow()
        {
            return SourceRow;
        }

        internal override IEnumerable<ViewRow> EnumerateParents()
        {
            // The parent-side row is yielded first, then the child row when there is one.
            yield return SourceRow;

            if (ParentItem != null)
                yield return ParentItem;
        }
    }

    /// <summary>
    /// Child view for one parent row. Its rows are GroupRow instances carrying that parent row, and
    /// its changes go to the owner's RaiseChange.
    /// </summary>
    protected class Group : UnorderedProjectionView<TChild, TOut>
    {
        /// <summary>
        /// Previous rows during a rebuild posted by ApplyChanges; null otherwise.
        /// </summary>
        internal Row<TOut>[] snapshot;
        internal readonly GroupedView<TParent, TChild, TOut> owner;
        private Row<TParent> _sourceRow;

        public Row<TParent> SourceRow
        {
            get { return _sourceRow; }
            private set { _sourceRow = value; }
        }

        internal IDisposable subscription = Disposable.Empty;

        // The members under the names that FlatMapView uses.
        public Row<TParent> Outer { get { return SourceRow; } }
        public FunctionView<TChild, TOut> Transform { get { return Transformer; } }
        internal Row<TOut>[] PreviousItems { get { return snapshot; } set { snapshot = value; } }

        public Group(GroupedView<TParent, TChild, TOut> owner, Row<TParent> row, UnaryViewArguments<TChild> args, FunctionView<TChild, TOut> fragmentInfo)
            : base(args, fragmentInfo)
        {
            this.owner = owner;
            SourceRow = row;
        }

        protected override UnaryView<TChild, TOut> Clone(UnaryViewArguments<TChild> args)
        {
            // A clone keeps the owner and parent row but gets a cloned transformer.
            return new Group(owner, SourceRow, args, Transformer.Clone());
        }

        protected override ChainedItem<TChild, TOut> CreateEntry(Row<TChild> row, TOut value)
        {
            return new GroupRow(SourceRow, row, value, owner);
        }

        protected override void SendChange(ChangeRecord<TOut> change)
        {
            // Changes raised during or after disposal are dropped.
            if (!IsDisposedOrDisposing)
                owner.RaiseChange(this, change);
        }
    }

    /// <summary>
    /// Per-parent record stored in innerViews; item is the parent item at the time the slot was
    /// created.
    /// </summary>
    protected class GroupSlot
    {
        public IObservableSource<TChild> source;
        public Group view;
        public TParent item;

        // The fields under the names that FlatMapView uses.
        public IObservableSource<TChild> Source { get { return source; } set { source = value; } }
        public Group Group { get { return view; } set { view = value; } }
        public TParent OuterItem { get { return item; } set { item = value; } }
    }

    // The members under the names that FlatMapView uses.
    protected Function<TParent, IObservableSource<TChild>> CollectionSelector { get { return SourceFunction; } }
    protected LiveQuery<TParent, TChild, TOut> ResultQuery { get { return transformer; } }
    protected Dictionary<Row<TParent>, GroupSlot> Groups { get { return innerViews; } }
    protected GroupSlot GetSlot(Row<TParent> row) { return GetEntry(row); }
    protected Group BuildGroup(Row<TParent> row, IObservableSource<TChild> source, FunctionView<TChild, TOut> transform) { return BuildInnerView(row, source, transform); }
    protected void AttachGroup(Group group) { AttachListeners(group); }
    protected void DetachGroup(Group group) { DetachRow(group); }

    /// <summary>
    /// Turns the query's two-argument lookup into a one-argument function by fixing one parent row.
    /// </summary>
    private class BoundItemFunction : Function<TChild, TOut>
    {
        private readonly BinaryFunction<TParent, TChild, TOut> _function;
        private readonly Row<TParent> _row;

        private static Expression<Func<TChild, TOut>> BindParent(BinaryFunction<TParent, TChild, TOut> function, Row<TParent> row)
        {
            // The expression reads Item from the row held as a constant, so it sees the row's item
            // when evaluated, not when bound.
            var parentItem = System.Linq.Expressions.Expression.Property(System.Linq.Expressions.Expression.Constant(row), Row<TParent>.ItemProperty);
            return Lambda.Function<TChild, TOut>(Lambda.ExtractBody<TParent, TChild, TOut>(function.Expression, parentItem, function.SecondParameter), function.SecondParameter);
        }

        public BoundItemFunction(BinaryFunction<TParent, TChild, TOut> function, Row<TParent> row)
            : base(BindParent(function, row))
        {
            _function = function;
            _row = row;
        }

        protected override Func<TChild, TOut> Compile()
        {
            var selector = _function.AsDelegate();
            // The compiled form behaves the same way: it calls the compiled two-argument delegate
            // with the row's current item on each call.
            return child => selector(_row.Item, child);
        }
    }
}
