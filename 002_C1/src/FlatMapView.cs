/*
 * Flattens a live source: each source row gets a group holding the results of combining the row
 * with the items of its own inner observable collection, and the view lists the rows of all groups
 * in turn. The grouped base class creates, attaches and replaces groups. This class keeps a
 * running total of rows across groups, updated from group change events, group replacement and row
 * removal. Items added through AddNewCore stay in newItems until the next change or log
 * application dispatches them.
 */
using C1.LiveLinq.Expressions;
using C1.LiveLinq;
internal sealed class FlatMapView<TSource, TInner, TResult> : GroupedView<TSource, TInner, TResult>
{
    static readonly bool traceEnabled = C1.LiveLinq.Trace.IsEnabledFor(typeof(FlatMapView<, , >));
    /// <summary>
    /// Total rows across all groups, excluding newItems; it must change whenever a group gains,
    /// loses or replaces rows.
    /// </summary>
    int count;
    ResultCollection<TResult> newItems;

    public FlatMapView(
        C1.LiveLinq.LiveViews.UnaryViewArguments<TSource> arguments,
        C1.LiveLinq.Expressions.Function<TSource, C1.LiveLinq.IObservableSource<TInner>> selector,
        LiveQuery<TSource, TInner, TResult> query) : base(arguments, selector, query)
    {
        this.newItems = new ResultCollection<TResult>(this);
    }

    protected override UnaryView<TSource, TResult> Clone(C1.LiveLinq.LiveViews.UnaryViewArguments<TSource> arguments)
    {
        return new FlatMapView<TSource, TInner, TResult>(arguments, this.CollectionSelector, this.ResultQuery.Clone());
    }

    protected override UnaryView<TSource, TResult2> Clone<TResult2>(FunctionView<TSource, TResult2> function)
    {
        throw new C1.InternalException();
    }

    /// <summary>
    /// Projects the current result query to TResult2 and keeps the same collection selector on
    /// cloned arguments.
    /// </summary>
    internal override C1.LiveLinq.LiveViews.ViewImpl<TResult2> Clone<TResult2>(System.Linq.Expressions.LambdaExpression expression)
    {
        BinaryFunction<TSource, TInner, TResult2> function = new BinaryFunction<TSource, TInner, TResult2>(expression);
        LiveQuery<TSource, TInner, TResult2> query = this.ResultQuery.Project<TResult2>(function);
        return new FlatMapView<TSource, TInner, TResult2>(this.Arguments.Clone(), this.CollectionSelector, query);
    }

    public override Visibility Type
    {
        get
        {
            return Visibility.Shown;
        }
    }

    protected override Group CreateRowView(Row<TSource> row, C1.LiveLinq.LiveViews.UnaryViewArguments<TInner> arguments, FunctionView<TInner, TResult> function)
    {
        return new Group(this, row, arguments, function);
    }

    protected override void ApplyChanges(ChangeTracker<TSource> changes)
    {
        base.ApplyChanges(changes);
        this.MaintainNewItems();
    }

    void MaintainNewItems()
    {
        foreach (Row<TResult> item in this.newItems)
        {
            C1.LiveLinq.LiveViewExtensions.DispatchCheck<TSource, TInner, TResult>(this.ResultQuery, item, -1, true, false);
        }

        this.newItems.Clear();
    }

    /// <summary>
    /// Adds a source row through the entries view, takes the first row returned and combines it
    /// with default(TInner). The result is held in newItems with a null inner row.
    /// </summary>
    protected override void AddNewCore(C1.LiveLinq.LiveViews.ViewImpl.ItemAddingOutput output)
    {
        using (DeferMaintenance())
        {
            Row<TSource> row = System.Linq.Enumerable.First<Row<TSource>>(
                System.Linq.Enumerable.Cast<Row<TSource>>(this.Entries.View2.AddNewOpInternal(output)));
            TResult result = this.ResultQuery.Combine(row.Item, default(TInner));
            this.newItems.Add(new GroupRow(row, null, result, this));
        }
    }

    protected override void ResetRows()
    {
        this.count = 0;
    }

    /// <summary>
    /// Adds each built group's row count to the running total, which ResetRows sets back to zero.
    /// </summary>
    protected override void InitializeRowView(Group group)
    {
        this.count += group.Count;
    }

    /// <summary>
    /// Rows come group by group, then the pending new items, matching the two parts that GetCount
    /// adds.
    /// </summary>
    protected override System.Collections.Generic.IEnumerator<Row<TResult>> GetEnumeratorCore()
    {
        foreach (GroupSlot slot in this.Groups.Values)
        {
            foreach (Row<TResult> item in slot.Group)
            {
                yield return item;
            }
        }

        foreach (Row<TResult> item in this.newItems)
        {
            yield return item;
        }
    }

    protected override int GetCount()
    {
        return this.count + this.newItems.Count;
    }

    /// <summary>
    /// Old rows are copied to an array before the old group is detached, so the removal
    /// notifications can still list them. The new group uses a clone of the old transform. Example:
    /// 3 old rows and 5 new ones raise count by 2, followed by 3 Removed and 5 None notifications.
    /// </summary>
    protected override void ReplaceSource(GroupSlot slot, C1.LiveLinq.IObservableSource<TInner> source)
    {
        Group oldGroup = slot.Group;
        Row<TSource> row = oldGroup.Outer;
        Row<TResult>[] oldItems = oldGroup.ToArray();
        Group newGroup = this.BuildGroup(row, source, oldGroup.Transform.Clone());
        this.DetachGroup(oldGroup);
        slot.Source = source;
        slot.Group = newGroup;
        slot.OuterItem = row.Item;
        this.count += (newGroup.Count - oldItems.Length);
        this.AttachGroup(newGroup);
        this.RaiseChanges(oldItems, ChangeKind.Removed, -1);
        this.RaiseChanges(newGroup, ChangeKind.None, -1);
    }

    /// <summary>
    /// The slot is read before it leaves Groups; count drops by the group's size, and each of its
    /// rows is reported as Removed.
    /// </summary>
    protected override void RemoveRow(Row<TSource> row, int index)
    {
        Group group = this.GetSlot(row).Group;
        this.Groups.Remove(row);
        this.count -= group.Count;
        this.DetachGroup(group);
        this.RaiseChanges(group, ChangeKind.Removed, -1);
    }

    /// <summary>
    /// Keeps count in step with a group's changes before forwarding them: None counts as one added
    /// row and Removed as one dropped row.
    /// </summary>
    protected override void RaiseChange(object sender, ChangeRecord<TResult> change)
    {
        Group group = (Group) sender;
        switch (change.ChangeType)
        {
            case ChangeKind.None:
                this.count++;
                break;

            case ChangeKind.Removed:
                this.count--;
                break;

            // With PreviousItems set, a move is replayed as removal of every previous row and
            // addition of every current one. Count changes by the size difference, PreviousItems
            // is cleared so it is not replayed, and the change itself is not forwarded. Without
            // PreviousItems, count is recomputed over all groups.
            case ChangeKind.Moved:
                if (group.PreviousItems != null)
                {
                    foreach (Row<TResult> removed in group.PreviousItems)
                    {
                        this.OnChanged(removed, ChangeKind.Removed);
                    }

                    foreach (Row<TResult> added in group)
                    {
                        this.OnChanged(added, ChangeKind.None);
                    }

                    this.count = this.count - group.PreviousItems.Length + group.Count;
                    group.PreviousItems = null;
                    return;
                }
                else
                {
                    this.count = System.Linq.Enumerable.Sum(this.Groups.Values, slot => slot.Group.Count);
                }

                break;
        }

        this.OnChanged(change);
    }

    protected override void ApplyLog(ChangeSet<TSource> changes)
    {
        base.ApplyLog(changes);
        this.MaintainNewItems();
    }

    /// <summary>
    /// Compares the running count with the count from Sequence.ActualCount, then verifies the
    /// pending new items.
    /// </summary>
    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        int actual = C1.LiveLinq.Sequence.ActualCount(this);
        C1.Ensure.AreEqual(this.count, actual);
        this.newItems.Verify();

        base.ValidateAnyway(suppressItemValidation);
    }
}
