/*
 * Finds the largest comparable cell value in a column over item rows; the first comparable value
 * seeds the maximum and only strictly greater values replace it.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateMax : DataGridAggregateWithFormat
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            object maximum = null;
            foreach (var row in rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive))
            {
                try
                {
                    var val = column.GetCellValue(row);
                    if (val is IComparable)
                    {
                        if (maximum == null)
                            maximum = val;
                        else if (((IComparable)val).CompareTo(maximum) > 0)
                        {
                            maximum = val;
                        }
                    }
                }
                catch (Exception) { }
            }
            // Null when no cell held an IComparable value; otherwise the value keeps its own type,
            // for the column's converter to format.
            return maximum;

        }
    }
}
