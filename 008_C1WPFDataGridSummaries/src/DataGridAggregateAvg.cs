/*
 * Averages a column's numeric cell values over item rows; null, NaN, infinite and unconvertible
 * values affect neither the sum nor the count.
 */
using System;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateAvg : DataGridAggregateWithFormat
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            double sum = 0;
            double count = 0;
            foreach (var row in rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive))
            {
                try
                {
                    var cellValue = column.GetCellValue(row);
                    if (cellValue == null)
                        continue;
                    var value = Convert.ToDouble(cellValue);
                    if (!(Double.IsNaN(value) || Double.IsInfinity(value)))
                    {
                        sum += value;
                        count++;
                    }
                }
                catch (Exception) { }
            }
            // With no qualifying value the result is NaN rather than zero; for cells 2, null, 4 it
            // is 6 / 2 = 3.
            return count > 0 ? sum / count : Double.NaN;
        }
    }
}
