// Stand-in for the data grid's Excel export options and converter (outside code): the grid's rows
// are written as a sheet through NPOI, a header row of property names and a row per item.
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace C1.WPF.DataGrid.Import
{
    /// <summary>
    /// File format of an exported grid.
    /// </summary>
    public enum ExcelFileFormat
    {
        /// <summary>Excel 97-2003 binary workbook (.xls).</summary>
        Xls,
        /// <summary>Office Open XML workbook (.xlsx).</summary>
        Xlsx,
    }

    /// <summary>
    /// Options of an Excel export of a <see cref="C1DataGrid"/>.
    /// </summary>
    public class ExcelSaveOptions
    {
        /// <summary>
        /// Gets or sets the file format written.
        /// </summary>
        public ExcelFileFormat FileFormat { get; set; } = ExcelFileFormat.Xlsx;

        /// <summary>
        /// Gets the converter that writes the grid with these options.
        /// </summary>
        public ExcelConverter GetConverter(C1DataGrid datagrid)
        {
            return new ExcelConverter(datagrid, this);
        }
    }

    /// <summary>
    /// Writes a grid's rows as an Excel sheet.
    /// </summary>
    public class ExcelConverter
    {
        private readonly C1DataGrid _grid;
        private readonly ExcelSaveOptions _options;

        internal ExcelConverter(C1DataGrid grid, ExcelSaveOptions options)
        {
            _grid = grid;
            _options = options;
        }

        /// <summary>
        /// Writes the workbook into the stream, which stays open.
        /// </summary>
        public void Save(Stream stream)
        {
            IWorkbook book = _options.FileFormat == ExcelFileFormat.Xls ? new HSSFWorkbook() : new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            PropertyDescriptorCollection columns = null;
            int rowIndex = 1;
            foreach (object item in _grid.ItemsSource ?? new object[0])
            {
                if (columns == null)
                {
                    columns = TypeDescriptor.GetProperties(item);
                    IRow header = sheet.CreateRow(0);
                    for (int c = 0; c < columns.Count; c++)
                        header.CreateCell(c).SetCellValue(columns[c].DisplayName);
                }
                IRow row = sheet.CreateRow(rowIndex++);
                for (int c = 0; c < columns.Count; c++)
                {
                    object value = columns[c].GetValue(item);
                    ICell cell = row.CreateCell(c);
                    if (value is IConvertible && !(value is string) && !(value is char) && !(value is bool) && !(value is DateTime) && !(value is DBNull))
                        cell.SetCellValue(Convert.ToDouble(value));
                    else if (value is bool)
                        cell.SetCellValue((bool)value);
                    else if (value != null && !(value is DBNull))
                        cell.SetCellValue(value.ToString());
                }
            }
            book.Write(stream, true);
        }

        /// <summary>
        /// Writes the workbook into the file, replacing it.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create))
            {
                Save(stream);
            }
        }
    }
}
