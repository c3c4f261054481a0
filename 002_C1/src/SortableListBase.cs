/*
 * Base for sortable, filterable views over an IIndexedList. It holds the source and the active
 * comparer, builds per-property comparers, and sorts the source's item list in place between
 * Reindex and Rebuild calls on the source. A null comparer stands for the unsorted state. The
 * filter members here accept every item until a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Metadata;

internal class SortableListBase<T> : SortState<T>
{
    private IIndexedList<T> _collection;

    public IIndexedList<T> Source
    {
        get { return _collection; }
        private set { _collection = value; }
    }

    public int Count
    {
        get { return Source.Count; }
    }

    protected SortableListBase(IIndexedList<T> collection)
    {
        Source = collection;
    }

    internal static IComparer<T> CreateComparer(Func<T, object> properyGetter, Type propertyType, ListSortDirection direction)
    {
        return PropertyDescriptorExtensions.CreateItemComparer(properyGetter, propertyType,
            direction == ListSortDirection.Ascending, PropertyDescriptorExtensions.DifferentTypeComparison.CompareTypeNames);
    }

    /// <summary>
    /// Zero comparers yield null, which Sort treats as clearing the sort. One comparer is returned
    /// as is, and several are wrapped into a composite in the given order.
    /// </summary>
    protected IComparer<T> Combine(IEnumerable<IComparer<T>> comparers)
    {
        var array = comparers.ToArray();
        if (array.Length == 0)
        {
            return null;
        }
        if (array.Length == 1)
        {
            return array.First();
        }
        return new ComparerExtensions.CompositeComparer<T>(array);
    }

    /// <summary>
    /// Re-sorts with the current comparer, and does nothing while unsorted.
    /// </summary>
    public void Refresh()
    {
        if (Comparer != null)
        {
            Sort(Comparer);
        }
    }

    /// <summary>
    /// A null comparer only drops Comparer and leaves the items in their current order. Otherwise
    /// Reindex runs before reordering and Rebuild runs in finally, so the source is rebuilt even if
    /// a comparison throws. Comparer is assigned before sorting and stays set in that case. Items
    /// that compare equal may change order, since QuickSort is not stable.
    /// </summary>
    internal void Sort(IComparer<T> comparer)
    {
        if (comparer == null)
        {
            Comparer = null;
            return;
        }
        Source.Reindex();
        try
        {
            Comparer = comparer;
            Algorithms.QuickSort(Source.Items, Comparer);
        }
        finally
        {
            Source.Rebuild();
        }
    }

    public IComparer<T> Comparer { get; protected set; }
    public bool IsSorted { get { return Comparer != null; } }
    public virtual bool IsFiltered { get { return false; } }
    public virtual bool CanSort { get { return false; } }
    public virtual bool Matches(T item) { return true; }
    public virtual void ClearFilter() { }
}
