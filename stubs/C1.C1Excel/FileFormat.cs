// Stand-in for the workbook library's file format enumeration (outside code), holding the formats
// that DataGridExtensions.Save takes.
namespace C1.C1Excel
{
    /// <summary>
    /// Format of a saved workbook file.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>Excel 97-2003 binary workbook (.xls).</summary>
        Xls,
        /// <summary>Office Open XML workbook (.xlsx).</summary>
        Xlsx,
    }
}
