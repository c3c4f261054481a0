/*
 * Finds the smallest comparable cell value in a column over item rows; the first comparable value
 * seeds the minimum and only strictly smaller values replace it, so ties keep the earliest.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateMin : DataGridAggregateWithFormat
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            object minimum = null;
            foreach (var row in rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive))
            {
                try
                {
                    var val = column.GetCellValue(row);
                    if (val is IComparable)
                    {
                        if (minimum == null)
                            minimum = val;
                        else if (((IComparable)val).CompareTo(minimum) < 0)
                        {
                            minimum = val;
                        }
                    }
                }
                catch (Exception) { }
            }
            // Null when no cell held an IComparable value, for example when every cell is null.
            return minimum;
        }
    }
}
