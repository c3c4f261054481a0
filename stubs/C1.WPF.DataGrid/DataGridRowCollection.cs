// Stand-in for the data grid's row collection (outside code): the rows at one level, group rows
// holding the rows below them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A collection of rows of a <see cref="C1DataGrid"/>.
    /// </summary>
    public class DataGridRowCollection : ObservableCollection<DataGridRow>
    {
        /// <summary>
        /// Enumerates the rows that match <paramref name="predicate"/>, in display order, descending
        /// into the rows of each group row for which <paramref name="recurse"/> is true.
        /// </summary>
        public IEnumerable<DataGridRow> AsEnumerable(Func<DataGridRow, bool> predicate, Func<DataGridGroupRow, bool> recurse)
        {
            foreach (var row in this)
            {
                if (predicate(row))
                    yield return row;
                var group = row as DataGridGroupRow;
                if (group != null && recurse(group))
                {
                    foreach (var child in group.Rows.AsEnumerable(predicate, recurse))
                        yield return child;
                }
            }
        }
    }
}
