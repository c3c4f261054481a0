/*
 * Adds property-based sorting, text filtering and lookup by property value on top of
 * SortableListBase. Sort descriptions are turned into one comparer that the base applies to the
 * source. The descriptions are kept so the single-column sort property and direction can be read
 * back.
 */
using System;
using System.ComponentModel;
using System.Linq;
using C1;
using C1.LiveLinq;

internal class SortableView<T> : SortableListBase<T>
{
    private ListSortDescriptionCollection _sort;

    private FilterState filterPredicate;

    public SortableView(IIndexedList<T> source)
        : base(source)
    {
    }

    public ISortableSource<T> SourceList
    {
        get { return (ISortableSource<T>)base.Source; }
    }

    public ListSortDescriptionCollection SortDescriptions
    {
        get { return _sort; }
        private set { _sort = value; }
    }

    /// <summary>
    /// Hides the base comparer. It reports the sort property only when exactly one description is
    /// active, and returns null for a multi-column sort even though one is applied.
    /// </summary>
    public new PropertyDescriptor Comparer
    {
        get
        {
            return SortDescriptions == null || SortDescriptions.Count != 1
                ? null
                : SortDescriptions[0].PropertyDescriptor;
        }
    }

    public ListSortDirection SortDirection
    {
        get
        {
            return SortDescriptions == null || SortDescriptions.Count != 1
                ? ListSortDirection.Ascending
                : SortDescriptions[0].SortDirection;
        }
    }

    /// <summary>
    /// Each description becomes a comparer that reads its property through
    /// PropertyDescriptor.GetValue. An empty collection combines to null, which clears the sort
    /// without reordering. The descriptions are stored only after Sort returns, so a failing
    /// comparison leaves the previous ones in place.
    /// </summary>
    public void ApplySortDescriptions(ListSortDescriptionCollection sorts)
    {
        Argument.NotNull(sorts, nameof(sorts));
        var comparer = Combine(sorts.Cast<ListSortDescription>().Select(sort =>
            CreateComparer(item => sort.PropertyDescriptor.GetValue(item),
                sort.PropertyDescriptor.PropertyType, sort.SortDirection)));
        Sort(comparer);
        SortDescriptions = sorts;
    }

    public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
    {
        Argument.NotNull(property, nameof(property));
        var sort = new ListSortDescription[] { new ListSortDescription(property, direction) };
        ApplySortDescriptions(new ListSortDescriptionCollection(sort));
    }

    /// <summary>
    /// Hides the base Refresh: instead of re-sorting, it drops the sort state and keeps the current
    /// order. Because it is not virtual, a call through a SortableListBase reference still runs the
    /// base version, which re-sorts.
    /// </summary>
    public new void Refresh()
    {
        SortDescriptions = null;
        base.Comparer = null;
    }

    public override bool CanSort
    {
        get { return true; }
    }

    public override bool IsFiltered
    {
        get { return !string.IsNullOrEmpty(FilterText); }
    }

    public string FilterText
    {
        get { return filterPredicate.Filter; }
        set { filterPredicate.Filter = value; }
    }

    public override bool Matches(T item)
    {
        return filterPredicate.PassesFilter(item);
    }

    public override void ClearFilter()
    {
        FilterText = string.Empty;
    }

    public int FindIndex(PropertyDescriptor property, object key)
    {
        Argument.NotNull(property, nameof(property));
        // Scans item by item, so no sort is needed. object.Equals handles null on either side and
        // compares boxed values through their Equals.
        return Sequence.LinearSearch<T>(SourceList, item => object.Equals(property.GetValue(item), key));
    }
}
