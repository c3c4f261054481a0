using System;
using System.Globalization;
using System.Text;

namespace C1.WPF.Excel
{
    /// <summary>
    /// Whether a row or column part of a reference is absolute ($A$1) or relative (A1).
    /// </summary>
    public enum XLReferenceType
    {
        /// <summary>Absolute part, written with '$'.</summary>
        Absolute = 0,
        /// <summary>Relative part.</summary>
        Relative = 1,
    }

    /// <summary>
    /// Notation used for cell references in formula text.
    /// </summary>
    public enum XLReferenceMode
    {
        /// <summary>Column letters and row numbers, e.g. $B$3.</summary>
        A1,
        /// <summary>Row and column numbers, e.g. R3C2 or R[1]C[-1].</summary>
        R1C1,
    }

    /// <summary>
    /// A single cell reference: zero-based row and column and the type of each part.
    /// </summary>
    internal class XLReference
    {
        internal int Row;
        internal int Column;
        internal XLReferenceType RowType;
        internal XLReferenceType ColType;

        internal XLReference(int row, int column, XLReferenceType rowType, XLReferenceType colType)
        {
            Row = row;
            Column = column;
            RowType = rowType;
            ColType = colType;
        }

        /// <summary>
        /// Parses an A1 ("$B$3") or R1C1 ("R3C2", "R[1]C[-1]") reference; relative R1C1 parts keep
        /// their offset.
        /// </summary>
        internal XLReference(string text, XLReferenceMode mode)
        {
            text = text.Trim();
            if (mode == XLReferenceMode.R1C1)
            {
                int pos = 0;
                Row = ParseR1C1Part(text, 'R', ref pos, out RowType);
                Column = ParseR1C1Part(text, 'C', ref pos, out ColType);
                if (pos != text.Length)
                    throw new FormatException(text);
                return;
            }

            int i = 0;
            ColType = XLReferenceType.Relative;
            if (i < text.Length && text[i] == '$')
            {
                ColType = XLReferenceType.Absolute;
                i++;
            }
            int col = 0;
            int start = i;
            while (i < text.Length && char.IsLetter(text[i]))
                col = col * 26 + (char.ToUpperInvariant(text[i++]) - 'A' + 1);
            RowType = XLReferenceType.Relative;
            if (i < text.Length && text[i] == '$')
            {
                RowType = XLReferenceType.Absolute;
                i++;
            }
            int row;
            if (i == start || !int.TryParse(text.Substring(i), NumberStyles.None, CultureInfo.InvariantCulture, out row) || row < 1)
                throw new FormatException(text);
            Row = row - 1;
            Column = col - 1;
        }

        private static int ParseR1C1Part(string text, char letter, ref int pos, out XLReferenceType type)
        {
            if (pos >= text.Length || char.ToUpperInvariant(text[pos]) != letter)
                throw new FormatException(text);
            pos++;
            bool bracket = pos < text.Length && text[pos] == '[';
            if (bracket)
                pos++;
            int start = pos;
            while (pos < text.Length && (char.IsDigit(text[pos]) || (bracket && text[pos] == '-' && pos == start)))
                pos++;
            int value = pos > start ? int.Parse(text.Substring(start, pos - start), CultureInfo.InvariantCulture) : 0;
            if (bracket)
            {
                if (pos >= text.Length || text[pos] != ']')
                    throw new FormatException(text);
                pos++;
                type = XLReferenceType.Relative;
                return value;
            }
            if (pos == start)
            {
                // "R" or "C" alone is the current row or column: a relative offset of zero.
                type = XLReferenceType.Relative;
                return 0;
            }
            type = XLReferenceType.Absolute;
            return value - 1;
        }

        /// <summary>
        /// Column letters of a zero-based column index, e.g. 0 gives "A" and 27 gives "AB".
        /// </summary>
        internal static string ColumnName(int column)
        {
            StringBuilder sb = new StringBuilder();
            for (int c = column + 1; c > 0; c = (c - 1) / 26)
                sb.Insert(0, (char)('A' + (c - 1) % 26));
            return sb.ToString();
        }

        /// <summary>
        /// A1 text of the reference, e.g. "$B3".
        /// </summary>
        public override string ToString()
        {
            return (ColType == XLReferenceType.Absolute ? "$" : "") + ColumnName(Column) +
                (RowType == XLReferenceType.Absolute ? "$" : "") + (Row + 1).ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A reference of one or two corners, e.g. "A1" or "A1:C5".
    /// </summary>
    internal class XLReferenceRange
    {
        internal XLReference[] References;

        internal XLReferenceRange(string text, XLReferenceMode mode)
        {
            string[] parts = text.Split(':');
            References = new XLReference[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                References[i] = new XLReference(parts[i], mode);
        }
    }

    /// <summary>
    /// A rectangular block of cells on a sheet, inclusive at both ends.
    /// </summary>
    public class XLCellRange
    {
        internal int RowFirst;
        internal int RowLast;
        internal int ColumnFirst;
        internal int ColumnLast;

        internal XLCellRange(int rowFirst, int rowLast, int columnFirst, int columnLast)
        {
            RowFirst = rowFirst;
            RowLast = rowLast;
            ColumnFirst = columnFirst;
            ColumnLast = columnLast;
        }

        /// <summary>
        /// Moves the range for rows inserted at <paramref name="row"/>: a range at or below the
        /// insert moves down, a range that spans it grows.
        /// </summary>
        internal void MinimizeRangesByRow(int row, int count)
        {
            if (row <= RowFirst)
                RowFirst += count;
            if (row <= RowLast)
                RowLast += count;
        }

        /// <summary>
        /// Same rule as <see cref="MinimizeRangesByRow"/> for inserted columns.
        /// </summary>
        internal void MinimizeRangesByColumn(int column, int count)
        {
            if (column <= ColumnFirst)
                ColumnFirst += count;
            if (column <= ColumnLast)
                ColumnLast += count;
        }

        /// <summary>
        /// Returns the sheet name as written before '!' in a formula: when <paramref name="quote"/>
        /// is set, a name holding anything but letters, digits, '_' and '.' (or starting with a
        /// digit) is put in single quotes with its own quotes doubled.
        /// </summary>
        internal static string Qualify(string sheetName, bool quote)
        {
            if (!quote || sheetName.Length == 0)
                return sheetName;
            bool plain = !char.IsDigit(sheetName[0]);
            foreach (char ch in sheetName)
            {
                if (!char.IsLetterOrDigit(ch) && ch != '_' && ch != '.')
                {
                    plain = false;
                    break;
                }
            }
            return plain ? sheetName : "'" + sheetName.Replace("'", "''") + "'";
        }
    }

    /// <summary>
    /// One entry of the EXTERNSHEET table that 3D references point into: the first and last sheet
    /// of the span.
    /// </summary>
    internal class XLExternSheetEntry
    {
        internal int SupBookIndex;
        internal int Index;
        internal int EndIndex;

        internal XLExternSheetEntry(int supBookIndex, int index, int endIndex)
        {
            SupBookIndex = supBookIndex;
            Index = index;
            EndIndex = endIndex;
        }

        /// <summary>
        /// Resolves a 3D token's EXTERNSHEET index; an index outside the book's table refers to no
        /// sheet (-1).
        /// </summary>
        internal static XLExternSheetEntry ParseXti(C1XLBook book, ushort xti)
        {
            if (xti < book.ExternSheets.Count)
                return book.ExternSheets[xti];
            return new XLExternSheetEntry(-1, -1, -1);
        }
    }
}
