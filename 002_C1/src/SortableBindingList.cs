/*
 * Adds sorting to BindingList by recording the requested property and direction. It sorts the
 * underlying Items in place with a LiveLinq comparer, then raises a Reset change so bound views
 * reload all rows.
 */
using System.Collections.Generic;
using System.ComponentModel;
using C1.LiveLinq;
using C1.LiveLinq.Metadata;

internal class SortableBindingList<T> : BindingList<T>
{
    private PropertyDescriptor _sortProperty;
    private ListSortDirection _sortDirection;

    protected override bool SupportsSortingCore => true;
    protected override ListSortDirection SortDirectionCore => _sortDirection;
    protected override PropertyDescriptor SortPropertyCore => _sortProperty;
    protected override bool IsSortedCore => _sortProperty != null;

    protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
    {
        _sortProperty = prop;
        _sortDirection = direction;

        // The comparer takes ascending as a flag, and CompareTypeNames governs values whose types
        // differ.
        IComparer<T> comparer = prop.CreateItemComparer<T>(direction == ListSortDirection.Ascending, PropertyDescriptorExtensions.DifferentTypeComparison.CompareTypeNames);
        Algorithms.QuickSort<T>(Items, comparer);
        OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    /// <summary>
    /// Clearing the property makes IsSortedCore false, but Items keep their sorted order because
    /// nothing restores the earlier sequence.
    /// </summary>
    protected override void RemoveSortCore() => _sortProperty = null;
}
