/*
 * Sums a column's numeric cell values over item rows, skipping NaN, infinities and values whose
 * conversion throws.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateSum : DataGridAggregateWithFormat
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            double sum = 0;
            foreach (var row in rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive))
            {
                try
                {
                    // A null cell converts to 0 and adds nothing, and an empty set of rows yields
                    // 0, unlike the average's NaN.
                    var value = Convert.ToDouble(column.GetCellValue(row));
                    if (!(Double.IsNaN(value) || Double.IsInfinity(value)))
                        sum += value;
                }
                catch (Exception) { }
            }
            return sum;
        }
    }
}
