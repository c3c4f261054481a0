/*
 * Filters a source view by a predicate into an ItemCollection that raises the change notifications
 * itself. When preserveOrder is set, the source arguments keep their order and the view reports
 * PartiallyPreserved; otherwise the order is dropped and NotPreserved is reported. Matching rows
 * are added without using the source ordinal.
 */
using System;
using System.Collections.Generic;
using C1;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

internal sealed class PartialWhereOperator<T> : FilterViewBase<T>
{
    private readonly bool preserveOrder;
    private ItemCollection<T> items;

    protected override ICollection<Row<T>> Rows { get { return items; } }

    public override ViewOrder Order
    {
        get
        {
            if (!preserveOrder)
                return ViewOrder.NotPreserved;

            return ViewOrder.PartiallyPreserved;
        }
    }

    public override Visibility Type { get { return Visibility.Group; } }

    public PartialWhereOperator(UnaryViewArguments<T> args, Function<T, bool> predicate, bool preserveOrder)
        : base(preserveOrder ? args : args.DestroyOrder(), predicate)
    {
        this.preserveOrder = preserveOrder;
    }

    protected override void Initialize()
    {
        // The collection is given OnChanged, so its adds and removals notify listeners;
        // ProcessAddition and the removals here do not call OnChanged themselves.
        items = new ItemCollection<T>(new Action<ChangeRecord<T>>(OnChanged), Entries.View.Count);
        base.Initialize();
    }

    protected override FilterViewBase<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate)
    {
        return new PartialWhereOperator<T>(args, predicate, preserveOrder);
    }

    public override int IndexOf(Row<T> row)
    {
        return items.IndexOf(row);
    }

    protected override void ProcessAddition(Row<T> row, int ordinal)
    {
        if (IsAddingNew || Matches(row.Item))
            items.Add(row);
    }

    protected override void ProcessEdit(ChangeRecord<T> change)
    {
        Row<T> row = change.Source;
        int ordinal = change.Ordinal;
        int index = items.IndexOf(row);
        bool contains = index != -1;
        bool matches = Matches(row.Item);

        // A non-member that now matches is added, and a member that no longer matches is removed
        // with its current item. A member that still matches is forwarded with its ordinal
        // replaced by its index in this view.
        if (!contains & matches)
        {
            ProcessAddition(row, ordinal);
            return;
        }

        if (contains && !matches)
        {
            items.RemoveAt(index, change.Source.Item);
            return;
        }

        if (matches)
        {
            change = change.WithOrdinal(index);
            OnChanged(change);
        }
    }

    protected override void ProcessRemove(Row<T> row, T oldItem, int realOrdinal)
    {
        int index;
        // When SameItem accepts realOrdinal, it is used directly; otherwise IndexOf searches. A
        // result of -1 means the row was never in the filter, and nothing happens.
        if (items.SameItem(row, realOrdinal))
            index = realOrdinal;
        else
            index = items.IndexOf(row);

        if (index >= 0)
            items.RemoveAt(index, oldItem);
    }

    public override Row<T> this[int ordinal]
    {
        get { return items[ordinal]; }
    }
}
