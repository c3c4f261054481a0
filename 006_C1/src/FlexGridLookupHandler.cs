/*
 * Adapts a C1 FlexGrid, reached only through dynamic calls, to lookup columns and virtual
 * scrolling. ApplyToLookupColumn screens a column, then hands GetLookupInfo a callback that clones
 * the binding and installs a ColumnValueConverter built from the lookup dictionary. GetVisibleRows
 * reports the grid's visible row span from its ViewRange.
 */
using C1.LiveLinq;
using C1.WPF.Data;
using System;
using System.Collections;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

internal class FlexGridLookupHandler : ControlHandler
{
    internal const string FlexGridTypeName = "C1.WPF.FlexGrid.C1FlexGrid";

    System.Type converterType;

    public new object HostControl => base.HostControl;

    internal override bool ApplyToLookupColumn(object columns, int columnIndex)
    {
        if (Source == null)
            return false;

        dynamic column = ((dynamic)columns)[columnIndex];

        // Columns whose converter already holds values are left untouched.
        if (column.ValueConverter != null && column.ValueConverter.Values != null)
            return false;

        Binding binding = column.Binding as Binding;
        if (binding == null || binding.Path == null)
            return false;

        // A dotted path such as "Order.CustomerId" is rejected; only a direct property name
        // qualifies.
        if (String.IsNullOrEmpty(binding.Path.Path) || binding.Path.Path.Contains("."))
            return false;

        return GetLookupInfo(binding.Path.Path, (dict) => SetColumnValueConverter(column, dict)) != null;
    }

    private void SetColumnValueConverter(dynamic column, IDictionary dict)
    {
        var value = BindingHelper.CloneBinding(((Binding)column.Binding));
        column.Binding = value;
        // The cached type is reloaded when the column comes from another assembly, so the
        // converter matches the column's FlexGrid assembly.
        if (converterType == null || converterType.Assembly != column.GetType().Assembly)
        {
            converterType = (System.Type)column.GetType().Assembly.GetType("C1.WPF.FlexGrid.ColumnValueConverter");
        }
        column.ValueConverter = Activator.CreateInstance(converterType, new object[] { dict });
    }

    public override bool SupportsVirtualMode => true;

    internal override bool GetVisibleRows(ScrollBar targetBar, out int rowTop, out int rowBottomDelta)
    {
        dynamic viewRange = ((dynamic)HostControl).ViewRange;
        if (!(bool)viewRange.IsValid || (int)viewRange.Row2 < (int)viewRange.Row)
        {
            rowBottomDelta = rowTop = -1;
            return false;
        }
        rowTop = (int)viewRange.Row;
        // For example, Row 10 and Row2 25 give rowTop 10 and rowBottomDelta 15.
        rowBottomDelta = ((int)viewRange.Row2) - rowTop;
        return true;
    }
}
