namespace C1.WPF.Excel
{
    /// <summary>
    /// Exposes error message strings.
    /// </summary>
    internal static class ErrorMessages
    {
        /// <summary>
        /// Error message when trying to save a book without any visible sheets.
        /// </summary>
        public static string SaveWithoutVisibleSheetsError { get { return "Cannot save book without any visible sheets."; } }
        /// <summary>
        /// Error message when trying to save an empty book.
        /// </summary>
        public static string SaveEmptyBookError { get { return "Cannot save empty book (need at least one sheet)."; } }
        /// <summary>
        /// Error message when trying to seek to the end of an unseekable steam.
        /// </summary>
        public static string SeekToEndError { get { return "Cannot seek to end of stream."; } }
        /// <summary>
        /// Error message when trying to set the length of an unseekable steam.
        /// </summary>
        public static string SetStreamLengthError { get { return "Cannot set stream length."; } }
        /// <summary>
        /// Error message when trying to add an XLColumn that already belongs to another XLSheet.
        /// </summary>
        public static string ColumnOtherSheetError { get { return "Column belongs to another sheet."; } }
        /// <summary>
        /// Error message when trying to add duplicate XLColumns to an XLSheet.
        /// </summary>
        public static string ColumnDuplicateError { get { return "Column is already a member of this sheet."; } }
        /// <summary>
        /// Error message when trying to add an XLRow that already belongs to another XLSheet.
        /// </summary>
        public static string RowOtherSheetError { get { return "Row belongs to another sheet."; } }
        /// <summary>
        /// Error message when trying to add duplicate XLRows to an XLSheet.
        /// </summary>
        public static string RowDuplicateError { get { return "Row is already a member of this sheet."; } }
        /// <summary>
        /// Error message when trying to add an XLSheet that already belongs to another book.
        /// </summary>
        public static string SheetOtherBookError { get { return "Sheet belongs to another book."; } }
        /// <summary>
        /// Error message when trying to add duplicate XLSheets to a book.
        /// </summary>
        public static string SheetDuplicateError { get { return "Sheet is already a member of this book."; } }
        /// <summary>
        /// Error message when two sheets have the same name.
        /// </summary>
        public static string SheetNamesUniqueError { get { return "Sheet names must be unique."; } }
        /// <summary>
        /// Error message when setting a sheet name that is already in use.
        /// </summary>
        public static string SheetNameInUseError { get { return "This sheet name is already in use."; } }
        /// <summary>
        /// Error message when not being able to create a storage file.
        /// </summary>
        public static string CreateStorageFileFailed { get { return "Failed to create storage file."; } }
        /// <summary>
        /// Error message when not being able to create a stream.
        /// </summary>
        public static string CreateStreamFailed { get { return "Failed to create stream."; } }
        /// <summary>
        /// Error message when not being able to open a storage file.
        /// </summary>
        public static string OpenStorageFileFailed { get { return "Failed to open storage file."; } }
        /// <summary>
        /// Error message when not being able to create a storage stream.
        /// </summary>
        public static string CreateStorageStreamFailed { get { return "Failed to create storage stream."; } }
        /// <summary>
        /// Error message when not being able to open a stream.
        /// </summary>
        public static string OpenStreamFailed { get { return "Failed to open stream."; } }
        /// <summary>
        /// Error message when file format is not as expected.
        /// </summary>
        public static string InvalidFileFormat { get { return "Invalid file format."; } }
        /// <summary>
        /// Error message when trying to create an XLSheet with a null book.
        /// </summary>
        public static string XLSheetCtorInvalidBook { get { return "Invalid parameter in XLSheet ctor ('book' must be non-null)."; } }
        /// <summary>
        /// Error message when trying to create an XLStyle with a null book.
        /// </summary>
        public static string XLStyleCtorInvalidBook { get { return "Invalid parameter in XLStyle ctor ('book' must be non-null)."; } }
        /// <summary>
        /// Error message when trying to set an invalid sheet name.
        /// </summary>
        public static string InvalidSheetName { get { return "This sheet name is invalid (must be between 1 and 31 characters " +
            "and not contain any of the following characters: : * [ ] / \\ or ?."; } }
        /// <summary>
        /// Error message when trying to exceed the maximum number of columns.
        /// </summary>
        public static string MaxColumnsExceeded { get { return "Maximum number of columns exceeded ({0:N0})."; } }
        /// <summary>
        /// Error message when trying to exceed the maximum number of rows.
        /// </summary>
        public static string MaxRowsExceeded { get { return "Maximum number of rows exceeded ({0:N0})."; } }
        /// <summary>
        /// Error message when reading a password-protected file.
        /// </summary>
        public static string PasswordProtected { get { return "This file cannot be read because it is password-protected."; } }
        /// <summary>
        /// Error message when a sheet is not found.
        /// </summary>
        public static string SheetNotFound { get { return "Sheet '{0}' not found."; } }
        /// <summary>
        /// Error message when the shape already belongs to this sheet.
        /// </summary>
        public static string CanvasShapeDuplicate { get { return "Graphic canvas shape is already a member of this sheet."; } }
        /// <summary>
        /// Error message when loading a non-xlsx file.
        /// </summary>
        public static string InvalidOpenXmlFile { get { return "Invalid Excel OpenXml file (*.xlsx)."; } }
        /// <summary>
        /// Error message when limit exceeded for style index
        /// </summary>
        public static string TooManyStylesForFormat { get { return "Cannot save this book using this format, it has too many styles."; } }
        /// <summary>
        /// Error message when limit exceeded for row index
        /// </summary>
        public static string TooManyRowsForFormat { get { return "Cannot save this book using this format, at least one sheet has too many rows."; } }
        /// <summary>
        /// Error message when limit exceeded for column index
        /// </summary>
        public static string TooManyColumnsForFormat { get { return "Cannot save this book using this format, at least one sheet has too many columns."; } }
        /// <summary>
        /// Error message when a cell range has a negative starting index.
        /// </summary>
        public static string NegativeCellRangeIndex { get { return "Negative starting index of cell range."; } }
        /// <summary>
        /// Error message when trying to exceed the maximum number of sheets.
        /// </summary>
        public static string MaxSheetsExceeded { get { return "Maximum number of sheets exceeded (32767)."; } }
        /// <summary>
        /// Error message when adding a named range that already belongs to the workbook.
        /// </summary>
        public static string NamedRangeDuplicate { get { return "This named range is already a member of this workbook."; } }
        /// <summary>
        /// Error message when the workbook has not been loaded yet.
        /// </summary>
        public static string WorkbookNotLoaded { get { return "The workbook must be loaded prior to loading the workseets using the C1XLBook.Load() method."; } }
        /// <summary>
        /// Bad number of bytes of format run data.
        /// </summary>
        public static string BadFormatRunDataLength { get { return "Bad format run data length ({0})."; } }
    }
}
