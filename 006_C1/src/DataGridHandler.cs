/*
 * Handles the standard WPF DataGrid: bound columns whose path has lookup data become combo-box
 * columns, and DataGridScrollHelper computes the visible row range for virtual mode. HostControl
 * is re-exposed as DataGrid by casting the base control.
 */
using C1.Data.DataSource;
using C1.Data.Util;
using C1.WPF.Data;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

internal class DataGridHandler : ControlHandler
{
    internal const string DataGridTypeName = "System.Windows.Controls.DataGrid";
    public new DataGrid HostControl
    {
        get { return (DataGrid)base.HostControl; }
    }

    /// <summary>
    /// Only a DataGridBoundColumn with a single-segment Binding path and no path parameters
    /// qualifies: "CategoryID" does, "Category.Name" does not. The column is replaced in place and
    /// true returned; otherwise false.
    /// </summary>
    internal override bool ApplyToLookupColumn(dynamic columns, int columnIndex)
    {
        if (Source == null) return false;
        var boundColumn = columns[columnIndex] as DataGridBoundColumn;
        if (boundColumn == null) return false;
        Binding binding = boundColumn.Binding as Binding;
        if (binding == null || binding.Path == null || binding.Path.Path.Contains(".") || binding.Path.PathParameters.Any()) return false;

        var table = GetLookupInfo(binding.Path.Path);
        if (table == null) return false;
        DataGridComboBoxColumn lookupColumn = LookUp(binding.Path.Path, boundColumn, table);
        columns[columnIndex] = lookupColumn;
        return true;
    }
    /// <summary>
    /// Copies the DataGridColumn-level properties from the original column, shows
    /// table.DisplayPath, and binds SelectedItem two-way to the same path, updating on every
    /// property change.
    /// </summary>
    private static DataGridComboBoxColumn LookUp(string target, DataGridColumn sourceColumn, LookupInfo table)
    {
        DataGridComboBoxColumn column = new DataGridComboBoxColumn();

        Misc.CopyProperties(sourceColumn, column, typeof(DataGridColumn));

        column.DisplayMemberPath = table.DisplayPath;
        // Each change notification rebuilds ItemsSource as a fresh list snapshot of the lookup
        // view.
        NotifyCollectionChangedEventHandler updateItemsSource = (s, e) => column.ItemsSource = table.ItemsSourceView.Cast<object>().ToList();
        ((INotifyCollectionChanged)table.ItemsSource).CollectionChanged += updateItemsSource;
        // The lookup view comes unloaded; loading it fills the column through the handler above.
        table.ItemsSource.Load();
        // Fills the column from the view's current contents whether or not the load raised a
        // notification.
        updateItemsSource(null, null);

        Binding binding = new Binding(target);
        binding.Mode = BindingMode.TwoWay;
        binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
        column.SelectedItemBinding = binding;

        column.SortMemberPath = table.SortPath;
        column.CanUserSort = true;
        return column;
    }

    public override bool SupportsVirtualMode
    {
        get { return true; }
    }

    internal override bool GetVisibleRows(ScrollBar scrollBar, out int firstVisibleRowIndex, out int visibleRowCount)
    {
        // Outs are 0 on failure; only a ClientViewSource is supported, and a new
        // DataGridScrollHelper computes the range from the grid and scroll bar.
        firstVisibleRowIndex = visibleRowCount = 0;
        var clientViewSource = Source as ClientViewSource;
        if (clientViewSource == null) return false;
        var scrollHelper = new DataGridScrollHelper();
        return scrollHelper.TryGetScrollRange(clientViewSource, HostControl, scrollBar, out firstVisibleRowIndex, out visibleRowCount);
    }
}
