/*
 * Tokens for cell references, cell areas and area errors in compiled names, each reporting its own
 * token kind. When the reference mode is Excel2007, the Write overrides temporarily shrink any
 * coordinate past the Excel2003 limit by the gap between the Excel2007 and Excel2003 limits. They
 * then call the base writer and put the original values back, so the token keeps its coordinates
 * after writing. The copy methods build plain base-type tokens whose relative coordinates are
 * rebased onto a given offset, reading large stored values as wrapped negative offsets.
 */
using C1.WPF.Excel.Tokens;
namespace C1.WPF.Excel
{
internal class CellReferenceToken : ReferenceToken
{
  public CellReferenceToken(C1XLBook workbook) : base(workbook) { }
  public CellReferenceToken(C1XLBook workbook, string text) : base(workbook, text) { }
  public override TokenType TokenKind
  {
    get
    {
      return TokenType.RefN;
    }
  }
  /// <summary>
  /// The originals are saved first because the adjustment edits the fields in place. For example, a
  /// column one past the Excel2003 limit is written as that value minus the difference between the
  /// Excel2007 and Excel2003 column limits.
  /// </summary>
  public override void Write(System.IO.BinaryWriter bw)
  {
    int nCol = _nCol;
    int nRow = _nRow;
    if (_referenceMode == CompatibilityMode.Excel2007)
    {
      if (_nCol > C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003))
        _nCol -= C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003);
      if (_nRow > C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003))
        _nRow -= C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003);
    }
    base.Write(bw);
    _nCol = nCol;
    _nRow = nRow;
  }
  /// <summary>
  /// The copy is a ReferenceToken, not a CellReferenceToken. Parts whose reference type is not
  /// Relative keep their stored values.
  /// </summary>
  public ReferenceToken CopyWithOffset(int col, int row)
  {
    ReferenceToken referenceToken = new ReferenceToken(_workbook);
    referenceToken._nCol = _nCol;
    referenceToken._nRow = _nRow;
    referenceToken._rowRefType = _rowRefType;
    referenceToken._colRefType = _colRefType;
    if (referenceToken._rowRefType == XLReferenceType.Relative)
    {
      int maxRowCount = _workbook.MaxRowCount;
      // A stored value of at least half of MaxRowCount counts as a negative offset. With
      // MaxRowCount 100 and col 5: a stored 99 gives 4, a stored 3 gives 8, and a stored 0 gives
      // 5.
      referenceToken._nCol = ((_nCol != 0) ? ((_nCol >= maxRowCount / 2) ? (_nCol + col - maxRowCount) : (_nCol + col)) : col);
    }
    if (referenceToken._colRefType == XLReferenceType.Relative)
    {
      int maxColumnCount = _workbook.MaxColumnCount;
      // The same wrap rule applies to _nRow, here selected by the column reference type and
      // measured against MaxColumnCount.
      referenceToken._nRow = ((_nRow != 0) ? ((_nRow >= maxColumnCount / 2) ? (_nRow + row - maxColumnCount) : (_nRow + row)) : row);
    }
    referenceToken._name = _name;
    return referenceToken;
  }
}
internal class AreaReferenceToken : RangeReferenceToken
{
  public AreaReferenceToken(C1XLBook workbook) : base(workbook) { }
  public AreaReferenceToken(C1XLBook workbook, string text) : base(workbook, text) { }
  public override TokenType TokenKind
  {
    get
    {
      return TokenType.AreaN;
    }
  }
  /// <summary>
  /// Both corners are saved, adjusted and restored in the same way as a single cell reference, so
  /// the area is unchanged after writing.
  /// </summary>
  public override void Write(System.IO.BinaryWriter bw)
  {
    int nCol = _nCol;
    int nRow = _nRow;
    int nCol2 = _nCol2;
    int nRow2 = _nRow2;
    if (_referenceMode == CompatibilityMode.Excel2007)
    {
      if (_nCol > C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003))
        _nCol -= C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003);
      if (_nRow > C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003))
        _nRow -= C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003);
      if (_nCol2 > C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003))
        _nCol2 -= C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxColumnCount(CompatibilityMode.Excel2003);
      if (_nRow2 > C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003))
        _nRow2 -= C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2007) - C1XLBook.GetMaxRowCount(CompatibilityMode.Excel2003);
    }
    base.Write(bw);
    _nCol = nCol;
    _nRow = nRow;
    _nCol2 = nCol2;
    _nRow2 = nRow2;
  }
  /// <summary>
  /// Each of the four coordinates is rebased on its own, selected by its own reference-type field
  /// and using the same wrap rule as CopyWithOffset. The result is a plain RangeReferenceToken.
  /// </summary>
  public RangeReferenceToken CopyAreaWithOffset(int col, int row)
  {
    RangeReferenceToken rangeToken = new RangeReferenceToken(_workbook);
    rangeToken._nCol = _nCol;
    rangeToken._nRow = _nRow;
    rangeToken._nCol2 = _nCol2;
    rangeToken._nRow2 = _nRow2;
    rangeToken._rowRefType = _rowRefType;
    rangeToken._colRefType = _colRefType;
    rangeToken._rowRefType2 = _rowRefType2;
    rangeToken._colRefType2 = _colRefType2;
    if (rangeToken._rowRefType == XLReferenceType.Relative)
    {
      int maxRowCount = _workbook.MaxRowCount;
      rangeToken._nCol = ((_nCol != 0) ? ((_nCol >= maxRowCount / 2) ? (_nCol + col - maxRowCount) : (_nCol + col)) : col);
    }
    if (rangeToken._colRefType == XLReferenceType.Relative)
    {
      int maxColumnCount = _workbook.MaxColumnCount;
      rangeToken._nRow = ((_nRow != 0) ? ((_nRow >= maxColumnCount / 2) ? (_nRow + row - maxColumnCount) : (_nRow + row)) : row);
    }
    if (rangeToken._rowRefType2 == XLReferenceType.Relative)
    {
      int maxRowCount2 = _workbook.MaxRowCount;
      rangeToken._nCol2 = ((_nCol2 != 0) ? ((_nCol2 >= maxRowCount2 / 2) ? (_nCol2 + col - maxRowCount2) : (_nCol2 + col)) : col);
    }
    if (rangeToken._colRefType2 == XLReferenceType.Relative)
    {
      int maxColumnCount2 = _workbook.MaxColumnCount;
      rangeToken._nRow2 = ((_nRow2 != 0) ? ((_nRow2 >= maxColumnCount2 / 2) ? (_nRow2 + row - maxColumnCount2) : (_nRow2 + row)) : row);
    }
    rangeToken._name = _name;
    return rangeToken;
  }
}
/// <summary>
/// An area token of kind AreaErr whose text form is always #REF!, whatever coordinates it holds.
/// </summary>
internal class AreaErrorToken : RangeReferenceToken
{
  public AreaErrorToken(C1XLBook workbook) : base(workbook) { }
  public AreaErrorToken(C1XLBook workbook, string text) : base(workbook, text) { }
  public override TokenType TokenKind => TokenType.AreaErr;
  public override string ToString()
  {
    return "#REF!";
  }
}
}
