using System.IO;
using C1.C1Excel;
using C1.WPF.DataGrid.Import;

#if ASPNETCORE
using Microsoft.AspNetCore.Hosting;
#elif WPF
#if FRAMEWORK4
using System.Windows.Controls;
#else
using Windows.UI.Xaml.Controls;
#endif
#else // WinRT
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Controls;
#endif

#if ASPNETCORE
namespace C1.Web.Mvc.Grid
#else
namespace C1.WPF.DataGrid.Excel
#endif
{
  /// <summary>
  /// Lightweight extensions that allow to save files in XLS and XLSX formats.
  /// </summary>
  public static class DataGridExtensions
  {
    #region Stream

    /// <summary>
    /// Saves the document into the stream using simple file format ("XLS" or "XLSX").
    /// </summary>
    public static void Save(this C1DataGrid datagrid, Stream stream, FileFormat format)
    {
      switch (format)
      {
        case FileFormat.Xls:
          datagrid.Save(stream, new ExcelSaveOptions() { FileFormat = ExcelFileFormat.Xls });
          break;
        case FileFormat.Xlsx:
          datagrid.Save(stream, new ExcelSaveOptions() { FileFormat = ExcelFileFormat.Xlsx });
          break;
      }
    }

    /// <summary>
    /// Saves the document into the stream using document save options.
    /// </summary>
    public static void Save(this C1DataGrid datagrid, Stream stream, ExcelSaveOptions options)
    {
      options = options ?? new ExcelSaveOptions();
      options.GetConverter(datagrid).Save(stream);
    }
    #endregion

    #region File
    /// <summary>
    /// Saves the document into the specified file using simple file format ("XLS" or "XLSX").
    /// </summary>
    public static void Save(this C1DataGrid datagrid, string fileName, FileFormat format)
    {
      using (var stream = new FileStream(fileName, FileMode.Create))
      {
        datagrid.Save(stream, format);
      }
    }

    /// <summary>
    /// Saves the document into the specified file using document save options.
    /// </summary>
    public static void Save(this C1DataGrid datagrid, string fileName, ExcelSaveOptions options)
    {
      options = options ?? new ExcelSaveOptions();
      options.GetConverter(datagrid).Save(fileName);
    }
    #endregion
  }
}
