/*
 * Filters a source view by a predicate while keeping matching rows in source order. sourceRows
 * mirrors the whole source list, matching or not, so a source ordinal can be mapped to a filtered
 * position. This is done by scanning back for the nearest earlier source row that is kept. Each
 * change must carry a valid source ordinal, because sourceRows is updated at that ordinal;
 * ValidateAnyway checks that the mirror still equals the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Selection;

internal sealed class PreservedWhereOperator<T> : FilterViewBase<T>
{
    private ItemCollection<T> items;
    private bool preserveOrder;
    private List<Row<T>> sourceRows;

    protected override ICollection<Row<T>> Rows { get { return items; } }

    public override ViewOrder Order { get { return ViewOrder.Preserved; } }

    internal override ViewImpl<T> DestroyOrder()
    {
        // Without order, the same predicate runs as a SelectionSetView over unordered source
        // arguments.
        return new SelectionSetView<T>(base.Arguments.DestroyOrder(), Predicate);
    }

    public override Visibility Type { get { return Visibility.Group; } }

    public PreservedWhereOperator(UnaryViewArguments<T> args, Function<T, bool> predicate, bool preserveOrder)
        : base(args, predicate)
    {
        // Only the order-keeping form is supported; passing false throws.
        if (!preserveOrder)
            throw new NotSupportedException();

        this.preserveOrder = preserveOrder;
    }

    protected override void Initialize()
    {
        // Item ordinals are enabled on the source because every change here is placed by its
        // ordinal.
        Entries.View.EnableItemOrdinals();
        items = new ItemCollection<T>(new Action<ChangeRecord<T>>(OnChanged), Entries.View.Count);
        sourceRows = new List<Row<T>>(Entries.View);
        base.Initialize();
    }

    protected override FilterViewBase<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate)
    {
        return new PreservedWhereOperator<T>(args, predicate, preserveOrder);
    }

    public override int IndexOf(Row<T> row)
    {
        return items.IndexOf(row);
    }

    protected override void RebuildCore()
    {
        // Both lists are refilled in one pass: every source row goes into sourceRows, and only
        // matching rows go into items.
        items.Reset(false);
        sourceRows.Clear();
        sourceRows.Capacity = Math.Max(sourceRows.Capacity, Entries.View.Count);

        foreach (var row in Entries.View)
        {
            if (Matches(row.Item))
                items.Append(row, false);

            sourceRows.Add(row);
        }
    }

    protected override void ProcessAddition(Row<T> row, int ordinal)
    {
        InsertRow(row, ordinal, true);
    }

    private void InsertRow(Row<T> row, int ordinal, bool addToSource)
    {
        // Additions insert into sourceRows first; edits pass false because the row is already
        // there.
        if (addToSource)
            sourceRows.Insert(ordinal, row);

        if (!IsAddingNew && !Matches(row.Item))
            return;

        // The check runs after the insert, so valid ordinals are 0 through sourceRows.Count; it is
        // skipped under deferred maintenance.
        if (!DeferredMaintenance && (ordinal < 0 || ordinal > sourceRows.Count))
            throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, ordinal, row, ChangeKind.Added2));

        int index;
        // The position is 0 for the first source row or an empty filter, and Count for the last
        // source row; otherwise it is one past the nearest earlier kept row. Example: sourceRows
        // A,B,C,D with A and C kept; inserting X at ordinal 2 gives A,B,X,C,D. The scan misses B,
        // finds A at 0, so X goes to index 1.
        if (ordinal == 0 || items.RowCount == 0)
            index = 0;
        else if (ordinal >= sourceRows.Count - 1)
            index = Count;
        else
            index = FindPrecedingIndex(ordinal) + 1;

        items.Insert(index, row);
    }

    private int FindPrecedingIndex(int ordinal)
    {
        for (int i = ordinal - 1; i >= 0; i--)
        {
            // A row's filtered index cannot exceed its source index, so source position i, clamped
            // to the last item index, is the search hint.
            int index = items.IndexOfNear(sourceRows[i], Math.Min(i, items.Count - 1));
            if (index != -1)
                return index;
        }

        // No earlier source row is kept, so the caller inserts at 0.
        return -1;
    }

    protected override void ProcessEdit(ChangeRecord<T> change)
    {
        int ordinal = change.Ordinal;
        Row<T> row = change.Source;
        int index = FindRowIndex(row, ordinal);
        bool contains = index != -1;
        bool matches = Matches(row.Item);

        // Edits use the same three cases as additions and removals, but never touch sourceRows,
        // since the row keeps its source position.
        if (!contains & matches)
        {
            InsertRow(row, ordinal, false);
            return;
        }

        if (contains && !matches)
        {
            items.RemoveAt(index, change.Source.Item);
            return;
        }

        if (matches)
        {
            // The ordinal is rewritten to the filtered index only when item ordinals are provided.
            if (_provideItemOrdinals)
                change = change.WithOrdinal(index);

            OnChanged(change);
        }
    }

    private int FindRowIndex(Row<T> row, int ordinal)
    {
        // An empty filter cannot contain the row.
        if (items.RowCount == 0)
            return -1;

        if (!DeferredMaintenance)
        {
            if (ordinal < 0 || ordinal >= Entries.View.Count)
                throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, ordinal, row, ChangeKind.Removed2));
        }

        // The filtered index is at most the source ordinal, so the ordinal, clamped to the last
        // item, serves as the search hint.
        int hint = ordinal;
        if (hint >= items.Count)
            hint = items.Count - 1;

        return items.IndexOfNear(row, hint);
    }

    protected override void ProcessRemove(Row<T> row, T oldItem, int realOrdinal)
    {
        // The mirror drops the row at its source ordinal whether or not the row passed the filter.
        sourceRows.RemoveAt(realOrdinal);

        if (!DeferredMaintenance)
        {
            if (realOrdinal < 0 || realOrdinal > sourceRows.Count)
                throw new InvalidOperationException(EMLiveViews.ViewInvalidOrdinalInOrderedView.InvariantFormat(this, realOrdinal, row, ChangeKind.Removed2));
        }

        if (items.RowCount == 0)
            return;

        // The hint is clamped to the last filtered index; IndexOfNear then locates the row, and -1
        // means it was filtered out.
        if (realOrdinal >= items.RowCount)
            realOrdinal = items.RowCount - 1;

        int index = items.IndexOfNear(row, realOrdinal);
        if (index >= 0)
            items.RemoveAt(index, oldItem);
    }

    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        base.ValidateAnyway(suppressItemValidation);
        // sourceRows must equal the source, row by row.
        Ensure.That(sourceRows.SequenceEqual(Entries.View));
    }

    public override Row<T> this[int ordinal]
    {
        get { return items[ordinal]; }
    }
}
