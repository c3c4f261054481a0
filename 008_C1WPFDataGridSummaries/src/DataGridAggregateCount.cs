/*
 * Counts the item rows reached by the enumeration; the column is ignored, so rows with empty cells
 * are counted too.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateCount : DataGridAggregate
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            return rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive).Count();
        }
    }
}
