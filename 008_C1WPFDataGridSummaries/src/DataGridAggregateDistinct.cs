/*
 * Counts distinct comparable cell values over item rows by checking each value against a list of
 * the values already seen.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;

namespace C1.WPF.DataGrid.Summaries
{
    public class DataGridAggregateDistinct : DataGridAggregate
    {
        public override object Compute(DataGridRowCollection rows, DataGridColumn column, bool recursive)
        {
            var distinctList = new List<object>();
            foreach (var row in rows.AsEnumerable(p => p.Type == DataGridRowType.Item, p => recursive))
            {
                try
                {
                    var val = column.GetCellValue(row);
                    if (val is IComparable)
                    {
                        bool found = false;
                        foreach (var c in distinctList)
                        {
                            // Equality means CompareTo returns 0; the scan is linear per row, and
                            // a CompareTo that throws on mismatched types drops that row through
                            // the catch.
                            if (((IComparable)val).CompareTo(c) == 0)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found)
                        {
                            distinctList.Add(val);
                        }

                    }
                }
                catch (Exception) { }
            }
            // For cells 1, 1, 2, null the result is 2, because null is not IComparable.
            return distinctList.Count;
        }
    }
}
