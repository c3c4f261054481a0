// Stand-in for the grid's value-map converter and its view range (outside code), used by 006's
// FlexGridLookupHandler: a column shows mapped values (an entity as its display text), and the grid
// reports the rows its scroll area shows.
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace C1.WPF.FlexGrid
{
    /// <summary>
    /// Shows each value as the text the map gives it, and turns a text back into its value.
    /// </summary>
    public class ColumnValueConverter : IValueConverter
    {
        public ColumnValueConverter(IDictionary values)
        {
            Values = values;
        }

        /// <summary>
        /// Gets the map from values to the texts shown for them.
        /// </summary>
        public IDictionary Values { get; private set; }

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && Values.Contains(value) ? Values[value] : value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            foreach (DictionaryEntry entry in Values)
            {
                if (Equals(entry.Value, value))
                    return entry.Key;
            }
            return value;
        }
    }

    public partial class Column
    {
        /// <summary>
        /// Gets or sets the converter between the column's values and the texts it shows.
        /// </summary>
        public IValueConverter ValueConverter { get; set; }
    }

    public partial class C1FlexGrid
    {
        /// <summary>
        /// Gets the rows the scroll area shows (all columns), or an invalid range when none.
        /// </summary>
        public CellRange ViewRange
        {
            get
            {
                double from = -ScrollPosition.Y;
                double to = from + System.Math.Max(0, ActualHeight - ColumnHeaders.ActualHeight);
                int first = -1, last = -1;
                double top = 0;
                for (int i = 0; i < Rows.Count; i++)
                {
                    var row = Rows[i];
                    if (!row.Visible)
                        continue;
                    if (top + row.ActualHeight > from && top < to)
                    {
                        if (first < 0)
                            first = i;
                        last = i;
                    }
                    top += row.ActualHeight;
                }
                return new CellRange(first, first < 0 ? -1 : 0, last, first < 0 ? -1 : Columns.Count - 1);
            }
        }
    }
}
