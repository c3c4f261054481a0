/*
 * Tracks rows added as placeholders, in insertion order, and reports each add and remove through
 * the view's OnChanged. A row leaves when it raises Unpinned, when Remove is called, or through
 * RemoveDetached once its base row is detached. Clear forgets all rows silently and unhooks their
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.LiveViews;

internal class ResultCollection<T> : IEnumerable<Row<T>>
{
    protected LinkedList<Row<T>> rows;
    private ViewImpl<T> view;

    public ResultCollection(ViewImpl<T> view)
    {
        this.view = view;
        rows = new LinkedList<Row<T>>();
    }

    public int Count
    {
        get { return rows.Count; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerator<Row<T>> GetEnumerator()
    {
        return rows.GetEnumerator();
    }

    public void Add(Row<T> row)
    {
        rows.AddLast(row);
        row.BecomePlaceholder();
        view.OnChanged(row, ChangeKind.Added2);
        // This handler is what removes the row once it is unpinned; Clear unhooks it.
        row.Unpinned += OnRowUnpinned;
    }

    public void Remove(Row<T> row)
    {
        // Only a row actually present raises Removed2, so a repeated removal is silent.
        if (rows.Remove(row))
            view.OnChanged(row, ChangeKind.Removed2);
    }

    /// <summary>
    /// Forgets every row without reporting them, as a rebuild does.
    /// </summary>
    public void Clear()
    {
        foreach (var row in rows)
            row.Unpinned -= OnRowUnpinned;
        rows.Clear();
    }

    /// <summary>
    /// Checks that every row is still a placeholder for an item being added.
    /// </summary>
    public void Verify()
    {
        C1.Ensure.That(rows.All(r => r.IsPlaceholderState || r.HasPins), "Invalid new row");
    }

    public void RemoveDetached()
    {
        // Iterates a copy because Remove changes the linked list during the loop.
        foreach (var row in this.ToList())
        {
            if (row.GetBaseRow().CurrentRowState == ViewRowState.Detached)
                Remove(row);
        }
    }

    public void Touch()
    {
        foreach (var row in this)
        {
        }
    }

    private void OnRowUnpinned(object sender, EventArgs e)
    {
        Remove((Row<T>)sender);
    }
}
