// Stand-in for the data grid's columns (outside code): a column reads its cell values from the
// row's item; a bound column through the property path of its Binding.
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A column of a <see cref="C1DataGrid"/>.
    /// </summary>
    public abstract class DataGridColumn : DependencyObject
    {
        /// <summary>
        /// Gets the grid holding the column.
        /// </summary>
        public C1DataGrid DataGrid { get; internal set; }

        /// <summary>
        /// Gets or sets the horizontal alignment of the column's cell contents.
        /// </summary>
        public HorizontalAlignment HorizontalAlignment { get; set; }

        /// <summary>
        /// Gets or sets the vertical alignment of the column's cell contents.
        /// </summary>
        public VerticalAlignment VerticalAlignment { get; set; }

        /// <summary>
        /// Gets the position of the column on screen, or -1 outside a grid.
        /// </summary>
        public int DisplayIndex
        {
            get { return DataGrid == null ? -1 : DataGrid.Columns.IndexOf(this); }
        }

        /// <summary>
        /// Gets the distance from the start of the columns to this column.
        /// </summary>
        public double HorizontalOffset { get; internal set; }

        /// <summary>
        /// Gets the width the column was laid out with: its widest cell.
        /// </summary>
        public double ActualWidth { get; internal set; }

        /// <summary>
        /// Gets the value the column shows for the row.
        /// </summary>
        public abstract object GetCellValue(DataGridRow row);

        /// <summary>
        /// Refreshes this column's cells in every shown row (see <see cref="DataGridRow.Refresh"/>).
        /// </summary>
        public void Refresh(bool cellContent, bool rowPresenter, bool cellPresenters)
        {
            if (DataGrid == null)
                return;
            foreach (var row in DataGrid.Rows.AsEnumerable(p => true, p => true))
                row.Refresh(cellContent, rowPresenter, cellPresenters);
        }
    }

    /// <summary>
    /// A column showing a property of each row's item, named by the path of its <see cref="Binding"/>.
    /// </summary>
    public class DataGridBoundColumn : DataGridColumn
    {
        /// <summary>
        /// Gets or sets the binding from the row's item to the cell.
        /// </summary>
        public Binding Binding { get; set; }

        /// <summary>
        /// Gets or sets the format string of the column's values.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Walks the binding's dotted property path from the row's item; a missing property or a
        /// null on the way gives null. No path (or ".") gives the item itself.
        /// </summary>
        public override object GetCellValue(DataGridRow row)
        {
            object value = row.DataItem;
            string path = Binding == null || Binding.Path == null ? null : Binding.Path.Path;
            if (string.IsNullOrEmpty(path) || path == ".")
                return value;
            foreach (var name in path.Split('.'))
            {
                if (value == null)
                    return null;
                var property = TypeDescriptor.GetProperties(value)[name];
                if (property == null)
                    return null;
                value = property.GetValue(value);
            }
            return value;
        }
    }

    /// <summary>
    /// Shows numbers with the format string passed as the converter parameter.
    /// </summary>
    public class DataGridNumericConverter : IValueConverter
    {
        /// <summary>
        /// Formats <paramref name="value"/> with the format in <paramref name="parameter"/> and the
        /// culture; a value that cannot be formatted shows its plain text.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var format = parameter as string;
            var formattable = value as System.IFormattable;
            if (formattable != null)
                return formattable.ToString(string.IsNullOrEmpty(format) ? null : format, culture);
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Reads the text back as the target type.
        /// </summary>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Convert.ChangeType(value, targetType, culture);
        }
    }
}
