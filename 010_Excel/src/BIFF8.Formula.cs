using System;
using System.Text;
using System.IO;
using System.CodeDom.Compiler;

using C1.WPF.Excel;
using C1.WPF.Excel.Tokens;

#region Ref3dToken
/// <summary>
/// 3D referencing for local sheet reference within a formula. (ref: p 919)
/// </summary>
internal class Ref3dToken : XLPtgToken
{
    #region ** fields
    /// <summary>
    /// Zero-based sheet position in the book; -1 means no sheet qualifier is written when the token
    /// is formatted.
    /// </summary>
    private int _index;
    private int _row;
    private int _column;
    private XLReferenceType _rowType;
    private XLReferenceType _colType = XLReferenceType.Relative;
    /// <summary>
    /// Index into the external sheet table, kept as read and written as is.
    /// </summary>
    private short _xtiIndex;
    #endregion

    #region ** initialization

    /// <summary>
    /// Initializes a new instance of the <see cref="Ref3dToken"/> class with the specified book.
    /// </summary>
    /// <param name="book">Work book</param>
    public Ref3dToken(C1XLBook book) : base(book)
    {
        // -1 marks sheet, row and column as unset until ReadFrom fills them.
        SheetIndex = -1;
        Row = -1;
        Column = -1;
        RowRelativity = XLReferenceType.Relative;
        ColumnRelativity = XLReferenceType.Relative;
        ValueClass = VT.Value;
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="Ref3dToken"/> class with the specified book, sheetName and reference.
    /// </summary>
    /// <param name="book">Work book</param>
    /// <param name="sheetName">sheetName in the reference ("local sheet reference")</param>
    /// <param name="reference">A1-style reference.</param>
    public Ref3dToken(C1XLBook book, string sheetName, string reference) : base(book)
    {
        // Throws when the sheet name is not in the book, so a token never points at a missing
        // sheet.
        _index = book.Sheets.IndexOf(sheetName);
        if (_index == -1)
        {
            throw new IndexOutOfRangeException(sheetName);
        }

        XLReference r = new XLReference(reference, book.ReferenceMode);
        _row = r.Row;
        _column = r.Column;
        _rowType = r.RowType;
        _colType = r.ColType;
        // Only takes effect while the value class is still Missing, its default.
        ResolveValueClass();
    }
    #endregion

    #region ** object model
    /// <summary>
    /// Index of the sheet containing the reference.
    /// </summary>
    public int SheetIndex
    {
        get { return _index; }
        set { _index = value; }
    }

    /// <summary>
    /// First row.
    /// </summary>
    public int Row
    {
        get { return _row; }
        set { _row = value; }
    }
    /// <summary>
    /// First Column.
    /// </summary>
    public int Column
    {
        get { return _column; }
        set { _column = value; }
    }
    /// <summary>
    /// First Row Type.
    /// </summary>
    public XLReferenceType RowRelativity
    {
        get { return _rowType; }
        set { _rowType = value; }
    }
    /// <summary>
    /// First Column Type.
    /// </summary>
    public XLReferenceType ColumnRelativity
    {
        get { return _colType; }
        set { _colType = value; }
    }
    internal short XtiIndex
    {
        get { return _xtiIndex; }
        set { _xtiIndex = value; }
    }
    #endregion

    #region ** overrides

    /// <summary>
    /// Gets the encoded size of the token.
    /// </summary>
    public override int EncodedSize
    {
        // One token byte, a two-byte sheet index, a two-byte row and a two-byte column word.
        get { return 7; }
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Ref3d; }
    }

    /// <summary>
    /// Reads biff8 Ref3d structure from a BinaryReader. (ref: p 919)
    /// </summary>
    /// <param name="reader" type="BinaryReader">BinaryReader where biff8 data are read from.</param>
    public override void ReadFrom(BinaryReader reader)
    {
        // The base call consumes the token byte and takes the value class from its top bits.
        base.ReadFrom(reader);

        ushort xti = reader.ReadUInt16();
        _xtiIndex = (short)xti;
        XLExternSheetEntry entry = XLExternSheetEntry.ParseXti(Book, xti);
        _index = entry.Index;

        _row = reader.ReadUInt16();

        // The column word packs the column in bits 0-13, the column relative flag in bit 14 and
        // the row relative flag in bit 15.
        ushort columnWord = reader.ReadUInt16();
        
        //Bits 0 - 13
        _column = columnWord & 0x3fff;
        
        //Bit 15
        _rowType = (XLReferenceType)((columnWord & 0x8000) >> 15);

        //Bit 14
        _colType = (XLReferenceType)((columnWord & 0x4000) >> 14);
    }

    /// <summary>
    /// Writes biff8 Ref3d structure to a BinaryWriter. (ref: p 919)
    /// </summary>
    /// <param name="writer" type="BinaryWriter">BinaryWriter where biff8 data are written to.</param>
    public override void WriteTo(BinaryWriter writer)
    {
        // Resolved before the base writes the token byte, because that byte carries the value
        // class.
        ResolveValueClass();
        base.WriteTo(writer);
        writer.Write(_xtiIndex);

        ushort columnWord = 0;
        if (_rowType == XLReferenceType.Relative)
        {
            // Same bit layout ReadFrom decodes: bit 15 for a relative row, bit 14 for a relative
            // column.
            columnWord |= 0x8000;
        }
        if (_colType == XLReferenceType.Relative)
        {
            columnWord |= 0x4000;
        }

        writer.Write((ushort)_row);
        // The column must fit in 14 bits; larger values would spill into the flag bits.
        columnWord |= (ushort)_column;
        writer.Write(columnWord);
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        StringBuilder b = new StringBuilder();
        // With no sheet the reference is formatted unqualified, e.g. A1 instead of 'Sheet 1'!A1.
        if (_index >= 0) // check if it has a "local sheet reference"
        {
            XLSheet sheet = this.Book.Sheets[_index];
            b.Append(XLCellRange.Qualify(sheet.Name, true));
            b.Append('!');
        }
        XLReference r = new XLReference(_row, _column, _rowType, _colType);
        b.Append(r.ToString());
        return b.ToString();
    }
    #endregion

    #region ** internal methods
    /// <summary>
    /// Moves the sheet index forward when sheets are inserted at or before the referenced sheet,
    /// e.g. inserting 2 at index 1 turns 3 into 5.
    /// </summary>
    internal override void AdjustSheetIndex(XLSheet sheet, int insCount)
    {
        if (sheet == null || insCount == 0)
        {
            return;
        }

        int idx = Book.Sheets.IndexOf(sheet);

        // The inserted sheet's index is compared, so it is already in the collection when this
        // runs.
        if (idx <= _index)
        {
            _index += insCount;
        }
    }

    /// <summary>
    /// Rows shift only for references on the sheet that got the insert, and only at or below the
    /// insert row, e.g. start 4, count 3 turns row 6 into 9 and leaves row 2.
    /// </summary>
    internal override void ShiftRowsOnInsert(XLSheet sheet, int start, int insCount)
    {
        if (sheet == null || start < 0 || insCount == 0)
        {
            return;
        }

        int idx = this.Book.Sheets.IndexOf(sheet);
        if (idx != _index)
        {
            return;
        }

        if (start <= _row)
        {
            _row += insCount;
        }
    }

    /// <summary>
    /// Same rule as rows, applied to the column index.
    /// </summary>
    internal override void ShiftColumnsOnInsert(XLSheet sheet, int start, int insCount)
    {
        if (sheet == null || start < 0 || insCount == 0)
        {
            return;
        }

        int idx = this.Book.Sheets.IndexOf(sheet);
        if (idx != _index)
        {
            return;
        }

        if (start <= _column)
        {
            _column += insCount;
        }
    }
    #endregion

    #region *** private methods
    /// <summary>
    /// Picks the value class only while it is still Missing, from the target cell: a formula cell
    /// follows its tokens, a plain value or empty cell gives Reference.
    /// </summary>
    protected void ResolveValueClass()
    {
        if (ValueClass != VT.Missing)
        {
            return;
        }
        ValueClass = VT.Value;

        XLSheet sheet = null;
        if (_index >= 0 && _index < this.Book.Sheets.Count)
        {
            sheet = this.Book.Sheets[_index];
        }

        // An index outside the sheet list leaves the sheet null, so no cell is looked up and the
        // class stays Value.
        XLCell current = sheet == null ? null : sheet.GetCell(_row, _column);

        // iterate through the sub tokens, and get type.
        if (current != null && current.Formula != null)
        {
            VT vt = VT.Missing;
            FormulaToken[] tokens = current.Formula.Tokens;

            // Tracks the first class seen: an Exp token with the same class turns it into
            // Reference, and a second, different class settles on Value.
            for (int i = 0; i < tokens.Length; i++)
            {
                if (tokens[i].ValueClass == vt)
                {
                    if (tokens[i] is XLPtgExp)
                    {
                        vt = VT.Reference;
                    }
                }
                else if (vt != VT.Missing)
                {
                    vt = VT.Value;
                    break;
                }
                else
                {
                    vt = tokens[i].ValueClass;
                    // Skips that token's whole subtree so its children do not count toward the
                    // class.
                    i += tokens[i].TotalChildCount;
                }
            }

            ValueClass = vt == VT.Missing ? VT.Value : vt;
        }
        else if (current != null && current.Value != null)
        {
            ValueClass = VT.Reference;
        }
        else if (sheet != null && current == null)
        {
            // An existing sheet with no cell at the position still yields Reference.
            ValueClass = VT.Reference;
        }
    }
    #endregion
}
#endregion

#region Area3dToken

/// <summary>
/// Area3d for local sheet reference within a formula. (ref: p 913)
/// </summary>
internal class Area3dToken : Ref3dToken
{
    #region ** fields
    /// <summary>
    /// Last sheet of a multi-sheet range; equal to the first sheet for a range on one sheet.
    /// </summary>
    private int _endIdx;
    private int _lastRow;
    private int _lastCol;
    private XLReferenceType _lastRowType;
    private XLReferenceType _lastColType;
    #endregion

    #region ** object model
    /// <summary>
    /// Index of the last sheet in the reference.
    /// </summary>
    public int LastSheetIndex
    {
        get { return _endIdx; }
        set { _endIdx = value; }
    }
    /// <summary>
    /// Last Row index.
    /// </summary>
    public int LastRow
    {
        get { return _lastRow; }
        set { _lastRow = value; }
    }
    /// <summary>
    /// Last column index.
    /// </summary>
    public int LastColumn
    {
        get { return _lastCol; }
        set { _lastCol = value; }
    }
    /// <summary>
    /// Last Row Type.
    /// </summary>
    public XLReferenceType LastRowRelativity
    {
        get { return _lastRowType; }
        set { _lastRowType = value; }
    }
    /// <summary>
    /// Last Column Type.
    /// </summary>
    public XLReferenceType LastColumnRelativity
    {
        get { return _lastColType; }
        set { _lastColType = value; }
    }
    /// <summary>
    /// Calculates range area.
    /// </summary>
    public int CellCount
    {
        // Inclusive count, e.g. rows 2-4 and columns 1-3 give 3 * 3 = 9; a reversed range gives
        // zero or a negative number.
        get { return (_lastRow - this.Row + 1) * (_lastCol - this.Column + 1); }
    }
    #endregion

    #region ** initializers
    /// <summary>
    /// Initializes a new instance of the <see cref="Area3dToken"/> class for the specified <see cref="C1XLBook"/>.
    /// </summary>
    /// <param name="book">Excel workbook</param>
    public Area3dToken(C1XLBook book) : base(book)
    {
        Row = -1;
        Column = -1;
        LastSheetIndex = -1;
        RowRelativity = XLReferenceType.Relative;
        ColumnRelativity = XLReferenceType.Relative;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Area3dToken"/> class for the specified <see cref="C1XLBook"/> with specified 
    /// reference.
    /// </summary>
    /// <param name="book">Excel workbook</param>
    /// <param name="reference">A1-style reference.</param>
    public Area3dToken(C1XLBook book, string reference) : base(book)
    {
        string sheetName;
        XLReferenceRange range;
        // Only references with ':' are parsed; otherwise every field keeps its default of zero.
        int split = reference.IndexOf(':');
        if (split > 0)
        {
            string endRef = reference.Substring(split + 1);
            // A '!' after the colon means the second half names its own sheet, as in
            // Sheet1!A1:Sheet3!C5.
            bool hasEndSheetName = endRef.IndexOf('!') > 0; // could be like 'sheetname'!A1
            if (hasEndSheetName)
            {
                // Cut to the first half so its range holds a single corner and the end corner
                // comes from the second half.
                reference = reference.Substring(0, split);
            }
            if (ParseReferenceString(book, reference, out sheetName, out range  ))
            {
                // Both sheet indexes start at the first sheet and stay there unless the end half
                // names a sheet; an unknown name gives -1.
                SheetIndex = LastSheetIndex = book.Sheets.IndexOf(sheetName);
                Row = range.References[0].Row;
                Column = range.References[0].Column;
                RowRelativity = range.References[0].RowType;
                ColumnRelativity = range.References[0].ColType;
                if (range.References.Length > 1)
                {
                    _lastRow = range.References[1].Row;
                    _lastCol = range.References[1].Column;
                    _lastRowType = range.References[1].RowType;
                    _lastColType = range.References[1].ColType;
                }
            }
            if (hasEndSheetName && ParseReferenceString(book, endRef, out sheetName, out range)) // sheetname come after ":"
            {
                LastSheetIndex = book.Sheets.IndexOf(sheetName);
                _lastRow = range.References[0].Row;
                _lastCol = range.References[0].Column;
                _lastRowType = range.References[0].RowType;
                _lastColType = range.References[0].ColType;
            }
        }
        // A multi-cell range with both start coordinates relative is given the Value class.
        if (CellCount > 1 && RowRelativity == XLReferenceType.Relative && ColumnRelativity == XLReferenceType.Relative)
        {
            ValueClass = VT.Value;
        }
    }
    /// <summary>
    /// Splits "Sheet!A1:B2" at '!' and returns true only when a sheet name was present.
    /// </summary>
    bool ParseReferenceString(C1XLBook book, string refString, out string sheetName, out XLReferenceRange range)
    {
        string[] parts = refString.Split('!');
        sheetName = string.Empty;
        if (parts.Length == 1)
        {
            range = new XLReferenceRange(parts[0], book.ReferenceMode);
        }
        else
        {
            sheetName = parts[0];
            range = new XLReferenceRange(parts[1], book.ReferenceMode);
        }
        return !string.IsNullOrEmpty(sheetName);
    }
    #endregion

    #region ** overrides

    /// <summary>
    /// Gets the encoded size of the token.
    /// </summary>
    public override int EncodedSize
    {
        // One token byte, a two-byte sheet index, two two-byte rows and two two-byte column words.
        get { return 11; }
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Area3d; }
    }

    /// <summary>
    /// Reads biff8 Area3d structure from a BinaryReader. (ref: p 913)
    /// </summary>
    /// <param name="reader" type="BinaryReader">BinaryReader where biff8 data are read from.</param>
    public override void ReadFrom(BinaryReader reader)
    {
        // Reads the token byte itself instead of calling the Ref3d read, whose layout has one row
        // and one column.
        SetValueClass(reader.ReadByte());
       
        XtiIndex = reader.ReadInt16();
        XLExternSheetEntry entry = XLExternSheetEntry.ParseXti(Book, (ushort)XtiIndex);
        SheetIndex = entry.Index;
        // The external sheet entry gives both ends of the sheet span.
        LastSheetIndex = entry.EndIndex;

        Row = reader.ReadUInt16();
        _lastRow = reader.ReadUInt16();

        ushort columnWord = reader.ReadUInt16();
        ushort lastColumnWord = reader.ReadUInt16();

        Column = columnWord & 0x3fff;
        _lastCol = lastColumnWord & 0x3fff;

        RowRelativity = (XLReferenceType)((columnWord & 0x8000) >> 15);
        ColumnRelativity = (XLReferenceType)((columnWord & 0x4000) >> 14);

        _lastRowType = (XLReferenceType)((lastColumnWord & 0x8000) >> 15);
        _lastColType = (XLReferenceType)((lastColumnWord & 0x4000) >> 14);
    }

    /// <summary>
    /// Writes biff8 Area3d structure to a BinaryWriter. (ref: p 913)
    /// </summary>
    /// <param name="writer" type="BinaryWriter">BinaryWriter where biff8 data are written to.</param>
    public override void WriteTo(BinaryWriter writer)
    {
        ResolveValueClass();
        writer.Write(TokenByte);

        writer.Write((ushort)XtiIndex);

        ushort columnWord = 0;
        ushort lastColumnWord = 0;

        if (RowRelativity == XLReferenceType.Relative)
        {
            columnWord |= 0x8000;
        }
        if (ColumnRelativity == XLReferenceType.Relative)
        {
            columnWord |= 0x4000;
        }
        if (_lastRowType == XLReferenceType.Relative)
        {
            lastColumnWord |= 0x8000;
        }
        if (_lastColType == XLReferenceType.Relative)
        {
            lastColumnWord |= 0x4000;
        }

        //write cells
        writer.Write((ushort)Row);
        // The end row and column are cut down to the book's last row and column, so ranges grown
        // by inserts stay within the grid.
        writer.Write((ushort)Math.Min(this.Book.MaxRows - 1, _lastRow));
        columnWord |= (ushort)Column;
        lastColumnWord |= (ushort)Math.Min(this.Book.MaxCols - 1, (ushort)_lastCol);

        writer.Write(columnWord);
        writer.Write(lastColumnWord);
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        StringBuilder b = new StringBuilder();
        if (SheetIndex != -1)
        {
            b.Append(XLCellRange.Qualify(this.Book.Sheets[SheetIndex].Name, true));
            // A span over several sheets is written as First:Last!, e.g. Sheet1:Sheet3!A1:B2.
            if (LastSheetIndex != SheetIndex)
            {
                b.Append(':');
                b.Append(XLCellRange.Qualify(this.Book.Sheets[LastSheetIndex].Name, true));
            }
            b.Append('!');
        }

        XLReference reference = new XLReference(Row, Column, RowRelativity, ColumnRelativity);
        b.Append(reference.ToString());
        b.Append(':');
        reference = new XLReference(_lastRow, _lastCol, _lastRowType, _lastColType);
        b.Append(reference.ToString());

        return b.ToString();
    }
    #endregion

    internal override void AdjustSheetIndex(XLSheet sheet, int insCount)
    {
        if (sheet == null || insCount == 0)
        {
            return;
        }

        int idx = Book.Sheets.IndexOf(sheet);
        // Updates the end sheet first, then the start through the base call, using the same
        // at-or-after rule.
        if (idx <= LastSheetIndex)
        {
            LastSheetIndex += insCount;
        }

        base.AdjustSheetIndex(sheet, insCount);
        
    }

    internal override void ShiftRowsOnInsert(XLSheet sheet, int start, int insCount)
    {
        if (sheet == null || start < 0 || insCount == 0)
        {
            return;
        }

        int idx = this.Book.Sheets.IndexOf(sheet);
        // Inserts on any sheet within the span shift the range; the base call then checks the
        // sheet index again and only shifts the start corner when the insert is on the first
        // sheet.
        if (idx < SheetIndex || idx > LastSheetIndex)
        {
            return;
        }

        base.ShiftRowsOnInsert(sheet, start, insCount);

        // The end corner moves on its own, so an insert inside the range widens it, e.g. rows 2-8
        // with 3 rows inserted at 5 become 2-11.
        if (start <= _lastRow)
        {
            _lastRow += insCount;
        }
    }

    internal override void ShiftColumnsOnInsert(XLSheet sheet, int start, int insCount)
    {
        if (sheet == null || start < 0 || insCount == 0)
        {
            return;
        }

        int idx = this.Book.Sheets.IndexOf(sheet);
        if (idx < SheetIndex || idx > LastSheetIndex)
        {
            return;
        }

        base.ShiftColumnsOnInsert(sheet, start, insCount);

        if (start <= _lastCol)
        {
            _lastCol += insCount;
        }
    }
}
#endregion

#region RefErr3dToken

/// <summary>
/// RefErr3dToken for local sheet ref error within a formula.
/// </summary>
internal class RefErr3dToken : Ref3dToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RefErr3dToken"/> class with the specified <see cref="C1XLBook"/>. 
    /// </summary>
    /// <param name="book">Excel workbook</param>
    public RefErr3dToken(C1XLBook book) : base(book)
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RefErr3dToken"/> class with the specified <see cref="C1XLBook"/>, sheet name and reference. 
    /// </summary>
    /// <param name="book">Excel workbook</param>
    /// <param name="sheetName">sheetName in the reference ("local sheet reference")</param>
    /// <param name="reference">A1-style reference.</param>
    public RefErr3dToken(C1XLBook book, string sheetName, string reference) : base(book, sheetName, reference)
    {

    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.RefErr3d; }
    }

    /// <summary>
    /// Returns a String populated with '?'.
    /// </summary>
    /// <returns>A String populated with '?'.</returns>
    public override string ToString()
    {
        // An error reference always prints as "?" whatever its sheet and cell fields hold.
        return "?";
    }
}
#endregion
