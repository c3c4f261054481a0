namespace C1.WPF.Excel
{
    /// <summary>
    /// File formats a book is saved in.
    /// </summary>
    internal enum FileFormat
    {
        /// <summary>Excel 97-2003 binary workbook (BIFF8).</summary>
        Biff8,
    }

    /// <summary>
    /// Parts of a stored object that changed since it was loaded.
    /// </summary>
    [System.Flags]
    internal enum XLStoreFlags
    {
        /// <summary>Nothing changed.</summary>
        None = 0,
        /// <summary>The object's child collections changed.</summary>
        Collections = 1,
    }

    /// <summary>
    /// Grid limits a book keeps to.
    /// </summary>
    public enum CompatibilityMode
    {
        /// <summary>1,048,576 rows and 16,384 columns.</summary>
        Excel2007 = 0,
        /// <summary>65,536 rows and 256 columns.</summary>
        Excel2003 = 1,
    }
}
