using System;
using System.Collections.Generic;

namespace C1.WPF.Excel
{
    /// <summary>
    /// A workbook: its sheets and the settings its formulas are read and written with.
    /// </summary>
    public class C1XLBook
    {
        private XLSheetCollection _sheets;
        private List<XLExternSheetEntry> _externSheets = new List<XLExternSheetEntry>();

        public C1XLBook()
        {
            _sheets = new XLSheetCollection(this);
            ReferenceMode = XLReferenceMode.A1;
            CompatibilityMode = CompatibilityMode.Excel2003;
        }

        /// <summary>
        /// Gets the sheets of the book.
        /// </summary>
        public XLSheetCollection Sheets
        {
            get { return _sheets; }
        }

        /// <summary>
        /// Gets or sets the notation of cell references in formula text.
        /// </summary>
        public XLReferenceMode ReferenceMode { get; set; }

        /// <summary>
        /// Gets or sets the grid limits the book keeps to.
        /// </summary>
        public CompatibilityMode CompatibilityMode { get; set; }

        /// <summary>
        /// EXTERNSHEET table: the sheet spans that 3D references point to by index.
        /// </summary>
        internal List<XLExternSheetEntry> ExternSheets
        {
            get { return _externSheets; }
        }

        /// <summary>
        /// Gets the number of rows a sheet of this book can hold.
        /// </summary>
        public int MaxRowCount
        {
            get { return GetMaxRowCount(CompatibilityMode); }
        }

        /// <summary>
        /// Gets the number of columns a sheet of this book can hold.
        /// </summary>
        public int MaxColumnCount
        {
            get { return GetMaxColumnCount(CompatibilityMode); }
        }

        /// <summary>
        /// Same as <see cref="MaxRowCount"/>.
        /// </summary>
        internal int MaxRows
        {
            get { return MaxRowCount; }
        }

        /// <summary>
        /// Same as <see cref="MaxColumnCount"/>.
        /// </summary>
        internal int MaxCols
        {
            get { return MaxColumnCount; }
        }

        /// <summary>
        /// Gets the number of rows a sheet holds under the given limits.
        /// </summary>
        public static int GetMaxRowCount(CompatibilityMode mode)
        {
            return mode == CompatibilityMode.Excel2003 ? 65536 : 1048576;
        }

        /// <summary>
        /// Gets the number of columns a sheet holds under the given limits.
        /// </summary>
        public static int GetMaxColumnCount(CompatibilityMode mode)
        {
            return mode == CompatibilityMode.Excel2003 ? 256 : 16384;
        }
    }
}
