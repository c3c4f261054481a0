// Stand-in for the workbook engine's cell address (outside code): parses and writes one corner of a
// cell reference in the A1 or the R1C1 style.
using System;
using System.Text;

namespace C1.C1Excel
{
    /// <summary>
    /// The styles a cell address is written in: A1 ("$B$3" when absolute) or R1C1
    /// ("R3C2" when absolute, "R[2]C[1]" when relative, counted from the first cell).
    /// </summary>
    internal enum ReferenceStyles
    {
        A1,
        R1C1
    }

    /// <summary>
    /// How a cell range is wrapped in a formula: as written, inside INDIRECT( ) or inside
    /// OFFSET( ).
    /// </summary>
    internal enum ReferenceKind
    {
        None,
        Indirect,
        Offset
    }

    /// <summary>
    /// One cell address: Row is the zero-based row and Col the zero-based column, -1 when the address
    /// leaves that part out ("A" or "3"); RowType and ColType say whether the row and the column are absolute;
    /// Style is the style ToString writes.
    /// </summary>
    internal class ReferenceAddress
    {
        internal int Row;
        internal int Col;
        internal XLReferenceType RowType;
        internal XLReferenceType ColType;
        internal ReferenceStyles Style;

        internal ReferenceAddress(int row, int col, XLReferenceType rowType, XLReferenceType colType)
        {
            Row = row;
            Col = col;
            RowType = rowType;
            ColType = colType;
        }

        /// <summary>
        /// Parses an address such as "B3", "$B$3", "B" or "3" (A1 style) or "R3C2", "R[2]C[1]" (R1C1
        /// style); throws FormatException for anything else.
        /// </summary>
        internal ReferenceAddress(string text, ReferenceStyles style)
        {
            Style = style;
            Row = Col = -1;
            text = text.Trim().ToUpperInvariant();
            if (style == ReferenceStyles.R1C1 && ParseR1C1(text))
                return;
            if (!ParseA1(text))
                throw new FormatException(string.Format("Invalid cell address: '{0}'.", text));
        }

        private bool ParseA1(string text)
        {
            int i = 0;
            XLReferenceType colType = XLReferenceType.Relative;
            if (i < text.Length && text[i] == '$')
            {
                colType = XLReferenceType.Absolute;
                i++;
            }
            int col = 0;
            int letters = 0;
            while (i < text.Length && text[i] >= 'A' && text[i] <= 'Z')
            {
                col = col * 26 + (text[i] - 'A' + 1);
                letters++;
                i++;
            }
            XLReferenceType rowType = XLReferenceType.Relative;
            if (i < text.Length && text[i] == '$')
            {
                rowType = XLReferenceType.Absolute;
                i++;
            }
            else if (letters == 0 && colType == XLReferenceType.Absolute)
            {
                // "$3": the '$' belongs to the row.
                rowType = XLReferenceType.Absolute;
                colType = XLReferenceType.Relative;
            }
            int row = 0;
            int digits = 0;
            while (i < text.Length && char.IsDigit(text[i]))
            {
                row = row * 10 + (text[i] - '0');
                digits++;
                i++;
            }
            if (i != text.Length || (letters == 0 && digits == 0) || (digits > 0 && row == 0))
                return false;
            Col = letters > 0 ? col - 1 : -1;
            Row = digits > 0 ? row - 1 : -1;
            ColType = colType;
            RowType = rowType;
            return true;
        }

        private bool ParseR1C1(string text)
        {
            int i = 0;
            int row, col;
            XLReferenceType rowType, colType;
            if (!ParsePart(text, ref i, 'R', out row, out rowType) | !ParsePart(text, ref i, 'C', out col, out colType))
            {
                if (row < -1 || col < -1)
                    return false;
            }
            if (i != text.Length || (row == -1 && col == -1))
                return false;
            Row = row;
            Col = col;
            RowType = rowType;
            ColType = colType;
            return true;
        }

        // Reads "R3" (absolute, value 2), "R[2]" (relative, value 2) or nothing (value -1).
        private static bool ParsePart(string text, ref int i, char letter, out int value, out XLReferenceType type)
        {
            value = -1;
            type = XLReferenceType.Relative;
            if (i >= text.Length || text[i] != letter)
                return false;
            i++;
            bool relative = i < text.Length && text[i] == '[';
            if (relative)
                i++;
            int start = i;
            while (i < text.Length && (char.IsDigit(text[i]) || (i == start && text[i] == '-')))
                i++;
            int number;
            if (!int.TryParse(text.Substring(start, i - start), out number))
            {
                value = -2;
                return false;
            }
            if (relative)
            {
                if (i >= text.Length || text[i] != ']')
                {
                    value = -2;
                    return false;
                }
                i++;
                value = number;
            }
            else
            {
                value = number - 1;
                type = XLReferenceType.Absolute;
            }
            return true;
        }

        private static string ColumnName(int col)
        {
            StringBuilder sb = new StringBuilder();
            for (int n = col + 1; n > 0; n = (n - 1) / 26)
                sb.Insert(0, (char)('A' + (n - 1) % 26));
            return sb.ToString();
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            if (Style == ReferenceStyles.R1C1)
            {
                if (Row >= 0)
                    sb.Append(RowType == XLReferenceType.Absolute ? string.Format("R{0}", Row + 1) : string.Format("R[{0}]", Row));
                if (Col >= 0)
                    sb.Append(ColType == XLReferenceType.Absolute ? string.Format("C{0}", Col + 1) : string.Format("C[{0}]", Col));
                return sb.ToString();
            }
            if (Col >= 0)
            {
                if (ColType == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append(ColumnName(Col));
            }
            if (Row >= 0)
            {
                if (RowType == XLReferenceType.Absolute)
                    sb.Append('$');
                sb.Append(Row + 1);
            }
            return sb.ToString();
        }
    }
}
