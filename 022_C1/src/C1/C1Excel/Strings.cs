/*
 * Supplies the library's user-facing error and format messages as static read-only properties.
 * Each getter calls StringsManager.GetString with the MethodBase of its own accessor plus an
 * English default text. Nothing is cached here, so every read makes a fresh reflection call and a
 * fresh call into the manager. Callers that need a formatted message pass the returned string to
 * String.Format themselves.
 */
namespace C1.C1Excel {
    /// <summary>
    /// To add a message, copy one property as written: the getter must call GetCurrentMethod
    /// itself, because the MethodBase it passes is that of the accessor it runs in. Moving the call
    /// into a shared helper would hand the manager the helper's method instead.
    /// </summary>
    public static class Strings {
        public static string CannotSaveWithoutSheets {
            // The second argument is the English default text. Renaming the property changes the
            // MethodBase passed to the manager but leaves this literal untouched.
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save book without any visible sheets."); }
        }
        public static string CannotSaveEmptyBook {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save empty book (need at least one sheet)."); }
        }
        /// <summary>
        /// Like every other message here, this text has no placeholders, so it can be used as an
        /// exception message without a String.Format step.
        /// </summary>
        public static string CannotSeekToEndOfStream {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot seek to end of stream."); }
        }
        public static string CannotSetStreamLength {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot set stream length."); }
        }
        public static string ColumnFromOtherSheet {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Column belongs to another sheet."); }
        }
        public static string ColumnAlreadyInSheet {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Column is already a member of this sheet."); }
        }
        public static string RowFromOtherSheet {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Row belongs to another sheet."); }
        }
        public static string RowAlreadyInSheet {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Row is already a member of this sheet."); }
        }
        public static string SheetFromOtherBook {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Sheet belongs to another book."); }
        }
        public static string SheetAlreadyInBook {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Sheet is already a member of this book."); }
        }
        public static string DuplicateSheetName {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Sheet names must be unique."); }
        }
        public static string SheetNameInUse {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "This sheet name is already in use."); }
        }
        public static string CannotCreateStorageFile {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to create storage file."); }
        }
        public static string CannotCreateStream {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to create stream."); }
        }
        public static string CannotOpenStorageFile {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to open storage file."); }
        }
        public static string CannotCreateStorageStream {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to create storage stream."); }
        }
        public static string CannotOpenStream {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Failed to open stream."); }
        }
        public static string InvalidFileFormat {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid file format."); }
        }
        public static string BadParamInSheetCtor {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid parameter in XLSheet ctor ('book' must be non-null)."); }
        }
        public static string BadParamInStyleCtor {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid parameter in XLStyle ctor ('book' must be non-null)."); }
        }
        /// <summary>
        /// The escaped \\ in this literal produces a single backslash, so the displayed list of
        /// forbidden characters is : * [ ] / \ and ?, next to a length rule of 1 to 31 characters.
        /// </summary>
        public static string InvalidSheetName {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "This sheet name is invalid (must be between 1 and 31 characters and not contain any of the following characters: : * [ ] / \\ or ?."); }
        }
        /// <summary>
        /// This is a composite format string: the caller must supply the limit as argument 0. The
        /// N0 specifier prints it with group separators and no decimals, so 16384 becomes 16,384
        /// under an en-US culture.
        /// </summary>
        public static string TooManyColsFmt {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Maximum number of columns exceeded ({0:N0})."); }
        }
        /// <summary>
        /// Same {0:N0} pattern as TooManyColsFmt; for example, a limit of 65536 formats as 65,536
        /// under an en-US culture.
        /// </summary>
        public static string TooManyRowsFmt {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Maximum number of rows exceeded ({0:N0})."); }
        }
        public static string FilePasswordProtected {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "This file cannot be read because it is password-protected."); }
        }
        /// <summary>
        /// Argument 0 goes between the quotes as is, with no format specifier, so a sheet name Data
        /// yields Sheet 'Data' not found.
        /// </summary>
        public static string SheetNotFoundFmt {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Sheet '{0}' not found."); }
        }
        public static string ShapeAlreadyInSheet {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Graphic canvas shape is already a member of this sheet."); }
        }
        public static string BadOpenXmlFile {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Invalid Excel OpenXml file (*.xlsx)."); }
        }
        /// <summary>
        /// This and the two following CannotSaveBook messages differ only in the limit they name
        /// (styles, rows, columns). None takes an argument, so the actual limit never appears in
        /// the text.
        /// </summary>
        public static string CannotSaveBookTooManyStyles {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save this book using this format, it has too many styles."); }
        }
        public static string CannotSaveBookTooManyRows {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save this book using this format, at least one sheet has too many rows."); }
        }
        public static string CannotSaveBookTooManyCols {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Cannot save this book using this format, at least one sheet has too many columns."); }
        }
        public static string NegativeStartIndexOfCellRange {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Negative starting index of cell range."); }
        }
        /// <summary>
        /// The number 32767 is part of the literal text rather than a format argument, so this
        /// property needs no String.Format step.
        /// </summary>
        public static string MaxNoOfSheetsExceeded {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Maximum number of sheets exceeded (32767)."); }
        }
        public static string NamedRangeAlreadyInBook {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "This named range is already a member of this workbook."); }
        }
        /// <summary>
        /// The method name C1XLBook.Load() is plain text inside the literal, so renaming that
        /// method does not change this message.
        /// </summary>
        public static string WorkbookMustBeLoaded {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "The workbook must be loaded prior to loading the workseets using the C1XLBook.Load() method."); }
        }
        /// <summary>
        /// Argument 0 is printed in its default form, so a length of 7 produces Bad format run data
        /// length (7).
        /// </summary>
        public static string BadFormatRunDataLenFmt {
            get { return C1.Win.Localization.StringsManager.GetString(System.Reflection.MethodBase.GetCurrentMethod(), "Bad format run data length ({0})."); }
        }
    }
}
