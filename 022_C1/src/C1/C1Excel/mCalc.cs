using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Globalization;
using System.Drawing;

namespace C1.C1Excel
{
    #region --- Collection classes

    /// <summary>
    /// A cell reference that can span a run of worksheets, with a row/column rectangle and a
    /// reference type for each corner. Sheet indexes of -1 mean no sheet is attached. A last row or
    /// column of -1 means the range has no rows or columns.
    /// </summary>
    internal class CellRange : ICloneable
    {
	    #region --- attributes

	    private ColorPalette _sheet;
	    private int _firstSheet, _lastSheet, _firstRow, _firstCol, _lastRow, _lastCol;
	    private XLReferenceType _firstRowRefType, _firstColRefType, _lastRowRefType, _lastColRefType;
	    private ReferenceKind _kind;
	    int[] _offsets;
	    private short _flag = -1;
	    #endregion

	    #region ** Constructors

	    /// <summary>
		/// Creates an empty instance of a reference.
		/// </summary>
	    public CellRange()
	    {
		    // With a last row and column of -1, RowCount and ColCount are 0, so a new instance is
		    // empty. IsDefault checks for exactly this state.
		    _firstRowRefType = _firstColRefType = _lastRowRefType = _lastColRefType = XLReferenceType.Relative;
		    _firstSheet = _lastSheet = -1;
		    _firstRow = _firstCol = 0;
		    _lastRow = _lastCol = -1;
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a cell
	    /// or a range of cells given using the cell numeric indexes.
	    /// </summary>
	    /// <param name="startRow"></param>
	    /// <param name="endRow"></param>
	    /// <param name="startCol"></param>
	    /// <param name="endCol"></param>
	    public CellRange(int startRow, int endRow, int startCol, int endCol)
		    : this(0, -1, startRow, endRow, startCol, endCol, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative)
	    {
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a cell
	    /// or a range of cells given using the worksheet and cell numeric indexes.
	    /// </summary>
	    /// <param name="sheet"></param>
	    /// <param name="startRow"></param>
	    /// <param name="endRow"></param>
	    /// <param name="startCol"></param>
	    /// <param name="endCol"></param>
	    public CellRange(Worksheet sheet, int startRow, int endRow, int startCol, int endCol)
		    : this(sheet, startRow, endRow, startCol, endCol, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative, XLReferenceType.Relative)
	    {
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a cell
	    /// or a range of cells given using the worksheet and cell numeric indexes
	    /// also given the reference type of each reference point.
	    /// </summary>
	    /// <param name="sheet"></param>
	    /// <param name="startRow"></param>
	    /// <param name="endRow"></param>
	    /// <param name="startCol"></param>
	    /// <param name="endCol"></param>
	    /// <param name="referenceType1"></param>
	    /// <param name="referenceType2"></param>
	    /// <param name="referenceType3"></param>
	    /// <param name="referenceType4"></param>
	    public CellRange(Worksheet sheet, int startRow, int endRow, int startCol, int endCol, XLReferenceType referenceType1, XLReferenceType referenceType2, XLReferenceType referenceType3, XLReferenceType referenceType4)
		    : this(0, -1, startRow, endRow, startCol, endCol, referenceType1, referenceType2, referenceType3, referenceType4)
	    {
		    // A null sheet keeps the sheet indexes of -1 from the chained constructor. A sheet
		    // with no workbook gets index 0 but no limits check.
		    if (sheet != null)
		    {
			    if (sheet.Workbook != null)
			    {
				    this._sheet = sheet.Workbook;
				    _firstSheet = _lastSheet = this._sheet.Sheets.IndexOf(sheet);

				    // The limits are checked only after the workbook is known. The chained
				    // constructor has already normalized the corners, so only the last row and
				    // column need checking.
				    if (_lastRow >= this._sheet.MaxRows)
					    throw new ArgumentException(string.Format(Strings.TooManyRowsFmt, this._sheet.MaxRows - 1));
				    if (_lastCol >= this._sheet.MaxCols)
					    throw new ArgumentException(string.Format(Strings.TooManyColsFmt, this._sheet.MaxCols - 1));
			    }
			    else
			    {
				    _firstSheet = _lastSheet = 0;
			    }
		    }
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a cell
	    /// given using the worksheet, row and column indices and the
	    /// reference type.
	    /// </summary>
	    /// <param name="sheet"></param>
	    /// <param name="row"></param>
	    /// <param name="col"></param>
	    /// <param name="referenceType1"></param>
	    /// <param name="referenceType2"></param>
	    public CellRange(Worksheet sheet, int row, int col, XLReferenceType referenceType1, XLReferenceType referenceType2)
		    : this(sheet, row, row, col, col, referenceType1, referenceType2, referenceType1, referenceType2)
	    {
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a range of cells given
	    /// sheet indices, starting and ending row and column indices
	    /// and the reference type of each reference point.
	    /// </summary>
	    /// <param name="sheetIndex"></param>
	    /// <param name="sheetLastIndex"></param>
	    /// <param name="startRow"></param>
	    /// <param name="endRow"></param>
	    /// <param name="startCol"></param>
	    /// <param name="endCol"></param>
	    /// <param name="referenceType1"></param>
	    /// <param name="referenceType2"></param>
	    /// <param name="referenceType3"></param>
	    /// <param name="referenceType4"></param>
	    public CellRange(int sheetIndex, int sheetLastIndex, int startRow, int endRow
		    , int startCol, int endCol
		    , XLReferenceType referenceType1, XLReferenceType referenceType2, XLReferenceType referenceType3, XLReferenceType referenceType4)
	    {
		    // This throws only when both starts are negative. A single negative start is later
		    // replaced by the matching last index in Normalize.
		    if (startRow < 0 && startCol < 0)
			    throw new ArgumentException(Strings.NegativeStartIndexOfCellRange);

		    // Sheet indexes must fit in a signed 16-bit value. 32767 is the largest allowed.
		    if (sheetIndex > 32767 || sheetLastIndex > 32767)
			    throw new ArgumentException(Strings.MaxNoOfSheetsExceeded);

		    _firstRowRefType = referenceType1;
		    _firstColRefType = referenceType2;
		    _lastRowRefType = referenceType3;
		    _lastColRefType = referenceType4;
		    _firstSheet = sheetIndex;
		    _lastSheet = sheetLastIndex;
		    _firstRow = startRow;
		    _lastRow = endRow;
		    _firstCol = startCol;
		    _lastCol = endCol;

		    // Normalize may swap the corners. After this call, the first row, column and sheet may
		    // come from the last arguments.
		    Normalize();
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a single cell given
	    /// the worksheet and cell id (like "A1").
	    /// </summary>
	    /// <param name="sheet"></param>
	    /// <param name="cell"></param>
	    public CellRange(Worksheet sheet, string cell)
		    : this(sheet.Workbook, (cell.IndexOf('!') != -1 ? cell :
		    string.Format("{0}!{1}", sheet.Name, cell)))
	    {
	    }
	    /// <summary>
	    /// Initializes a new instance of the <see cref="CellRange"/> class based on a single a node,
	    /// given the worksheets and cell id (like "sheetName!A1") parsed.
	    /// </summary>
	    /// <param name="workbook"></param>
	    /// <param name="cell"></param>
	    public CellRange(ColorPalette workbook, string cell)
		    : this()
	    {
		    this._sheet = workbook;

		    // Parses the text form that ToString produces: an optional INDIRECT( ) or OFFSET( )
		    // wrapper, then an optional sheet part ending in '!', then the address.
		    cell = cell.Trim();

		    if (cell.StartsWith("INDIRECT(") && (cell.EndsWith(")")))
		    {
				// 9 is the length of "INDIRECT(". The second argument also drops the closing ')'.
				cell = cell.Substring(9, cell.Length-10);
			    Kind = ReferenceKind.Indirect;
		    }
			else if (cell.StartsWith("OFFSET(") && (cell.EndsWith(")")))
			{
				// 7 is the length of "OFFSET(". The comma parts after the first become Offsets.
				// Parts that are not integers are skipped. For example, "OFFSET(A1,2,x,3)" gives
				// offsets {2, 3}.
				cell = cell.Substring(7, cell.Length-8);
				Kind = ReferenceKind.Offset;
				var list = new List<int>();
				string[] p = cell.Split(new char[] { ',' });
				for (int i = 1; i < p.Length; i++)
				{
					int cnt;
					if (int.TryParse(p[i], out cnt)) list.Add(cnt);
				}
				Offsets = list.ToArray();
				// The address is the first comma part.
				cell = p[0];
			}

			string[] nodes = cell.Split(new char[] { '!' });
		    
			string sheetRange;
		    if (nodes.Length == 1)
		    {
			    sheetRange = nodes[0];
		    }
		    else
		    {
			    // The address is the text after the last '!'. Everything before it is the sheet
			    // part, which may be "First:Last". Surrounding single quotes are trimmed from each
			    // sheet name.
			    sheetRange = nodes[nodes.Length - 1];
			    string[] sheets = cell.Substring(0, cell.Length - sheetRange.Length - 1).Split(new char[] { ':' });
			    if (sheets.Length == 1)
			    {
				    _firstSheet = _lastSheet = workbook.Sheets.IndexOf(sheets[0].Trim(new char[] { '\'' }));
			    }
			    else
			    {
				    FirstSheet = workbook.Sheets.IndexOf(sheets[0].Trim(new char[] { '\'' }));
				    LastSheet = workbook.Sheets.IndexOf(sheets[1].Trim(new char[] { '\'' }));
			    }
		    }

		    string[] cells = sheetRange.Trim().Split(new char[] { ':' });
		    // A single-cell address sets both corners; a two-cell address sets the first corner
		    // from its first cell and the last from its second. For any other form, the rows and
		    // columns keep the empty defaults from this().
		    if (cells.Length <= 2)
		    {
			    ReferenceAddress first = new ReferenceAddress(cells[0].Trim(), workbook.ReferenceStyle);
			    ReferenceAddress last = new ReferenceAddress(cells[cells.Length - 1].Trim(), workbook.ReferenceStyle);
			    FirstColRefType = first.ColType;
			    LastColRefType = last.ColType;
			    // The last row's reference type is set through the field and the others through
			    // setters. None of these setters calls Normalize.
			    FirstRowRefType = first.RowType;
			    _lastRowRefType = last.RowType;
			    _firstCol = first.Col;
			    _lastCol = last.Col;
			    _firstRow = first.Row;
			    _lastRow = last.Row;
		    }
	    }
	    #endregion

	    #region ** ICloneable interface

	    object ICloneable.Clone()
	    {
		    return this.Copy();
	    }

	    /// <summary>
	    /// Returns a copy of this instance.
	    /// </summary>
	    /// <returns>A cloned object as an instance of this class.</returns>
	    public CellRange Copy()
	    {
		    return this.Copy(null);
	    }

	    /// <summary>
	    /// Returns a copy of this instance's attributes with the new sheet specified (by reference)
	    /// </summary>
	    /// <returns>A cloned object as an instance of this class.</returns>
	    internal CellRange Copy(ColorPalette sheet)
	    {
		    // This is a memberwise copy, so the clone shares the same Offsets array instance. Only
		    // the workbook reference is replaced, and it may be null.
		    CellRange r = (CellRange)this.MemberwiseClone();
		    r._sheet = sheet;
		    return r;
	    }
	    #endregion

	    #region ** overrides

	    /// <summary>
	    /// Gets a reference in the form "Sheet1!A1".
	    /// </summary>
	    /// <returns>A string representing this instance as a reference.</returns>
	    public override string ToString()
	    {
		    if (!this.IsEmpty)
		    {
				StringBuilder sb = new StringBuilder();
				// A sheet prefix is written only when a workbook is attached and the first sheet
				// index lies inside its sheet list. Otherwise the output is the bare address.
				if (this.Sheet != null && this.SheetCount > 0 && this._firstSheet >= 0)
				{
					RowCollection sheets = this.Sheet.Sheets;
					if (this._firstSheet < sheets.Count)
					{
						if (this.FirstSheet != this.LastSheet)
							sb.Append(QuoteSheetName(sheets[this._firstSheet].Name, false)).Append(':').Append(QuoteSheetName(sheets[this._lastSheet].Name, false));
						else
							sb.Append(QuoteSheetName(sheets[this._firstSheet].Name, false));
						if (sb.Length > 0)
							sb.Append('!');
					}
				}
				sb.Append(this.FormatRange(false));
				// The wrapper mirrors the parsing constructor. Offsets follow the address, each
				// preceded by a comma. For example, A1 with offsets {2, 3} becomes OFFSET(A1,2,3).
				switch (Kind)
				{
					case ReferenceKind.Indirect:
						sb.Insert(0, "INDIRECT(");
						sb.Append(')');
						break;
					case ReferenceKind.Offset:
						sb.Insert(0, "OFFSET(");
						for (int i = 0; i < Offsets.Length; i++)
						{
							sb.Append(',');
							sb.Append(Offsets[i]);
						}
						sb.Append(')');
						break;
				}
				return sb.ToString();
		    }
		    else
		    {
			    return string.Empty;
		    }
	    }
	    #endregion

	    /// <summary>
	    /// Gets the a reference in the form "A1".
	    /// </summary>
	    internal string FormatRange()
	    {
		    return this.FormatRange(true);
	    }
	    /// <summary>
	    /// When validate is true, the corners are clamped into the sheet limits. When it is false,
	    /// a full row span or full column span is written with index -1, so that axis is left out
	    /// of the address.
	    /// </summary>
	    private string FormatRange(bool validate)
	    {
		    StringBuilder translatedReference = new StringBuilder();
		    ReferenceAddress address;

		    if (this.FirstRow != this.LastRow || this.FirstCol != this.LastCol)
		    {
			    // Without a workbook, the limits fall back to 65536 rows and 256 columns.
			    int maxRows = this._sheet != null ? this._sheet.MaxRows : 65536;
			    int maxCols = this._sheet != null ? this._sheet.MaxCols : 256;
			    // If the range covers every row, the start row becomes -1. For example, rows
			    // 0..65535 with the default limits give -1.
			    int start_row = (this.RowCount > 0 && this.RowCount != maxRows) ? this.FirstRow : -1;
			    int start_col = (this.ColCount > 0 && this.ColCount != maxCols) ? this.FirstCol : -1;
			    address = CreateAddress(start_row, start_col, this.FirstRowRefType, this.FirstColRefType, this._sheet, validate);
			    translatedReference.Append(address.ToString()).Append(':');
			    // In validate mode, the end corner always keeps its real indexes. Only the start
			    // corner can drop an axis.
			    int end_row = (validate || this.RowCount != maxRows) ? this.LastRow : -1;
			    start_col = (validate || this.ColCount != maxCols) ? this.LastCol : -1;
			    address = CreateAddress(end_row, start_col, this.LastRowRefType, this.LastColRefType, this._sheet, validate);
			    translatedReference.Append(address.ToString());
		    }
		    else
		    {
			    int start_row = (this.RowCount > 0) ? this.FirstRow : -1;
				int start_col;
				// A single cell whose column count equals the sheet width drops its column index
				// in the same way.
				if (this.ColCount <= 0 || this.ColCount == (this._sheet != null ? this._sheet.MaxCols : 256))
				{
					start_col = -1;
				}
				else
				{
					start_col = this.FirstCol;
				}
                address = CreateAddress(start_row, start_col, this.FirstRowRefType, this.FirstColRefType, this._sheet, validate);
			    translatedReference.Append(address.ToString());
		    }

		    return translatedReference.ToString();
	    }
		/// <summary>
		/// With checkRange, row and col are clamped to 0..limit-1. For example, -1 becomes 0 and
		/// 70000 becomes 65535 without a workbook. Without a workbook, the address style falls back
		/// to ReferenceStyles.A1.
		/// </summary>
		static private ReferenceAddress CreateAddress(int row, int col, XLReferenceType r1, XLReferenceType r2, ColorPalette sheet = null, bool checkRange = false)
		{
			if (checkRange)
			{
				int maxR = sheet != null ? sheet.MaxRows-1 : 65535;
				int maxC = sheet != null ? sheet.MaxCols-1 : 255;

				row = Math.Min(Math.Max(0, row), maxR);
				col = Math.Min(Math.Max(0, col), maxC);
			}
			return new ReferenceAddress(row, col, r1, r2) { Style = sheet != null ? sheet.ReferenceStyle : ReferenceStyles.A1 };
		}

		    #region ** internal attributes
		    /// <summary>
			/// Determines if this instance references no cells.
			/// </summary>
			public bool IsEmpty
			{
				// The range is empty only when both counts are below 1. A range with rows but no
				// columns is not empty.
				get { return this.RowCount < 1 && this.ColCount < 1; }
			}

			/// <summary>
			/// Gets the zero-based row (height) of this instance first cell reference.
			/// </summary>
			public int FirstRow { get { return this._firstRow; } }
			/// <summary>
			/// Gets the zero-based column (width) of this instance first cell reference.
			/// </summary>
			public int FirstCol { get { return this._firstCol; } }
			/// <summary>
			/// Gets the number of rows (height) of this instance.
			/// </summary>
			public int RowCount
			{
				get
				{
					// A negative index on either end means that axis has no extent. For example,
					// rows 3..-1 gives 0, not -3.
					if (this._lastRow < 0 || this._firstRow < 0)
						return 0;
					return this._lastRow - this._firstRow + 1;
				}
			}
			/// <summary>
			/// Gets the number of columns (width) of this instance.
			/// </summary>
			public int ColCount
			{
				get
				{
					if (this._lastCol < 0 || this._firstCol < 0)
						return 0;
					return this._lastCol - this._firstCol + 1;
				}
			}
			/// <summary>
			/// Gets the number of sheets spanned by this instance.
			/// </summary>
			public int SheetCount
			{
				get
				{
					if (this._lastSheet < 0 || this._firstSheet < 0)
						return 0;
					return this._lastSheet - this._firstSheet + 1;
				}
			}

		    /// <summary>
		    /// Gets or sets the zero-based row (height) of this instance
		    /// last cell reference.
		    /// </summary>
		    public int LastRow
		    {
			    get { return this._lastRow; }
			    // Setting the last row re-runs Normalize, which can swap it with the first row.
			    // Read FirstRow and LastRow again after the assignment.
			    set { this._lastRow = value; this.Normalize(); }
		    }

		    /// <summary>
		    /// Gets or sets the zero-based column (width) of this instance
		    /// last cell reference.
		    /// </summary>
		    public int LastCol
		    {
			    get { return this._lastCol; }
			    set { this._lastCol = value; this.Normalize(); }
		    }

            /// <summary>
            /// Gets or sets the reference type of this instance's
            /// first cell reference.
            /// </summary>
            public XLReferenceType FirstRowRefType
            {
                get { return this._firstRowRefType; }
                internal set { this._firstRowRefType = value; }
            }

            /// <summary>
            /// Gets or sets the reference type of this instance's
            /// first cell reference.
            /// </summary>
            public XLReferenceType FirstColRefType
            {
                get { return this._firstColRefType; }
                internal set { this._firstColRefType = value; }
            }

            /// <summary>
            /// Gets or sets the reference type of this instance's
            /// last cell reference.
            /// </summary>
            public XLReferenceType LastRowRefType
            {
                get { return this._lastRowRefType; }
                internal set { this._lastRowRefType = value; }
            }

            /// <summary>
            /// Gets or sets the reference type of this instance's
            /// last cell reference.
            /// </summary>
            public XLReferenceType LastColRefType
            {
                get { return this._lastColRefType; }
                internal set { this._lastColRefType = value; }
            }

		    /// <summary>
		    /// Gets or sets the workbook that contains the referenced worksheets.
		    /// </summary>
		    public ColorPalette Sheet
		    {
			    get { return this._sheet; }
			    internal set { this._sheet = value; }
		    }

			public ReferenceKind Kind
			{
				get { return this._kind; }
				set { this._kind = value; }
			}

			internal int[] Offsets
			{
				get
				{
					if (this._offsets == null)
						return new int[0];
					return this._offsets;
				}
				set { this._offsets = value; }
			}

		    /// <summary>
		    /// Gets or sets the sheet index of this instance's
		    /// first cell reference.
		    /// </summary>
		    public int FirstSheet
		    {
			    get { return this._firstSheet; }
			    internal set { this._firstSheet = value; }
		    }

		    /// <summary>
		    /// Gets or sets the sheet index of this instance's
		    /// last cell reference.
		    /// </summary>
		    public int LastSheet
		    {
			    get { return this._lastSheet; }
			    // This also normalizes, unlike the FirstSheet setter. Set FirstSheet first, so the
			    // swap test sees both new values.
			    set { this._lastSheet = value; this.Normalize(); }
		    }

		    /// <summary>
		    /// Gets the worksheets covered by this reference.
		    /// </summary>
		    public Worksheet[] Rows
		    {
			    get
			    {
				    // Returns an empty array when no workbook is attached or either sheet index is
				    // negative. Indexes are used as they are, so they must lie inside the
				    // workbook's sheet list.
				    List<Worksheet> sheets = new List<Worksheet>();
				    if (this.Sheet != null)
				    {
					    if (this._firstSheet >= 0 && this._lastSheet >= 0)
					    {
						    for (int i = this._firstSheet; i <= this._lastSheet; i++)
						    {
							    sheets.Add(this.Sheet.Sheets[i]);
						    }
					    }
				    }
				    return sheets.ToArray();
			    }
		    }

		    /// <summary>
		    /// Gets or sets the value of the referenced cells.
		    /// </summary>
		    public object Value
		    {
			    get
			    {
				    if (this.Sheet == null)
					    return null;

				    Worksheet[] sheets = this.Rows;
				    int numSheets = sheets.Length;
				    if (numSheets == 0)
					    return null;

				    // A single cell returns its raw value, or null if the cell does not exist.
				    // Missing cells are not created.
				    if (numSheets == 1 && this.RowCount == 1 && this.ColCount == 1)
				    {
					    Cell cell = sheets[0].FindCell(this._firstRow, this._firstCol);
					    if (cell == null)
						    return null;
					    return cell.Value;
				    }

				    // A range found in MergedCells on a single sheet reads only its top-left cell.
				    // Indexing with [] may create that cell.
				    if (numSheets == 1 && sheets[0].MergedCells.Contains(this))
					    return sheets[0][this._firstRow, this._firstCol].Value;

				    // Otherwise, existing cells across all sheets are joined with '\n' in sheet,
				    // row, column order. Shapes, images and null values are skipped. A separator
				    // is added before each later existing cell even if it contributes no text.
				    StringBuilder sb = new StringBuilder();
				    foreach (Worksheet sheet in sheets)
				    {
					    for (int ri = this._firstRow; ri <= this._lastRow; ri++)
					    {
						    for (int ci = this._firstCol; ci <= this._lastCol; ci++)
						    {
							    Cell cell = sheet.FindCell(ri, ci);
							    if (cell != null)
							    {
								    if (sb.Length > 0)
									    sb.Append('\n');
								    CellStyle fmt = cell.Style;
								    object o = cell.Value;
								    if (o != null && !(o is ShapeBase) && !(o is Image))
								    {
									    if (o is string)
									    {
										    // Environment.NewLine inside a cell is turned into
										    // '\n', so the joined text uses a single line
										    // separator throughout.
										    sb.Append(((string)o).Replace(Environment.NewLine, "\n"));
									    }
									    else if (o is double || o is Single)
									    {
										    o = Convert.ToDouble(o);
										    // The currency checks run in a fixed order: a "$" in
										    // the format uses invariant currency, then the current
										    // culture's symbol, then the UI culture's symbol. Any
										    // other number gets fixed-point "f" formatting.
										    if (fmt != null && fmt.Format.IndexOf("$") > -1)
										    {
											    sb.Append(((double)o).ToString("c", CultureInfo.InvariantCulture));
										    }
										    else if ((fmt != null && fmt.Format.IndexOf(CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol) > -1))
										    {
											    sb.Append(((double)o).ToString("c", CultureInfo.CurrentCulture));
										    }
										    else if ((fmt != null && fmt.Format.IndexOf(CultureInfo.CurrentUICulture.NumberFormat.CurrencySymbol) > -1))
										    {
											    sb.Append(((double)o).ToString("c", CultureInfo.CurrentUICulture));
										    }
										    else
										    {
											    sb.Append(((double)o).ToString("f"));
										    }
									    }
									    else
									    {
										    sb.Append(o.ToString());
									    }
								    }
							    }
						    }
					    }
				    }
				    return sb.ToString();
			    }
			    set
			    {
				    if (this.Sheet == null)
					    return;

				    // WritingCells stays raised while the cells are written and is lowered at the
				    // end of the loop. The early return inside the fast path leaves lowering to
				    // code outside this setter.
				    this.Sheet.WritingCells = true;    // prevent loop for cell formatting

				    Worksheet[] sheets = this.Rows;
				    int numSheets = sheets.Length;
				    if (numSheets == 0)
					    return;

				    // optimized as common scenario
				    if (numSheets == 1 && sheets[0].MergedCells.Contains(this))
				    {
					    // The fast path writes only the top-left cell of a range found in MergedCells.
					    sheets[0][this._firstRow, this._firstCol].Value = value;
					    return;
				    }

				    foreach (Worksheet sheet in sheets)
				    {
					    for (int ri = this._firstRow; ri <= this._lastRow; ri++)
					    {
						    for (int ci = this._firstCol; ci <= this._lastCol; ci++)
						    {
							    // Indexing with [] is used here, so every cell in the rectangle on
							    // every sheet receives the value.
							    sheet[ri, ci].Value = value;
						    }
					    }
				    }

				    this.Sheet.WritingCells = false;   // clear flag
			    }
		    }
		    /// <summary>
		    /// Gets or sets the style of the referenced cells.
		    /// </summary>
		    public CellStyle Style
		    {
			    get
			    {
				    if (this.Sheet == null)
					    return null;

				    Worksheet[] sheets = this.Rows;
				    int numSheets = sheets.Length;
				    if (numSheets == 0)
					    return null;

				    // optimized as common scenario
				    if (numSheets == 1 && sheets[0].MergedCells.Contains(this))
					    return sheets[0][this._firstRow, this._firstCol].Style;

				    // process multi-cell ranges
				    // we call the cell style trait methods instead of the trait property
				    // since this is more efficient and gets us the same values for
				    // the trait properties of this style
				    CellStyle style = null;
				    // Existing cells are folded into one style with GetCommonStyle, starting from the first
				    // cell's style. Missing cells are skipped. The result is null if no cell
				    // exists.
				    foreach (Worksheet sheet in sheets)
				    {
					    for (int ri = this._firstRow; ri <= this._lastRow; ri++)
					    {
						    for (int ci = this._firstCol; ci <= this._lastCol; ci++)
						    {
							    Cell cell = sheet.FindCell(ri, ci);
							    if (cell != null)
							    {
								    if (style == null)
								    {
									    // first one
									    style = cell.Style;
								    }
								    else
								    {
									    CellStyle current = cell.Style;
									    if (current != null)
										    style = current.GetCommonStyle(style, false);
								    }
							    }
						    }
					    }
				    }

				    return style;
			    }
			    set
			    {
				    if (this.Sheet == null)
					    return;

				    this.Sheet.WritingCells = true;    // prevent loop for cell formatting

				    Worksheet[] sheets = this.Rows;
				    int numSheets = sheets.Length;
				    if (numSheets == 0)
					    return;

				    foreach (Worksheet sheet in sheets)
				    {
					    for (int ri = this._firstRow; ri <= this._lastRow; ri++)
					    {
						    for (int ci = this._firstCol; ci <= this._lastCol; ci++)
						    {
							    sheet[ri, ci].Style = value;
						    }
					    }
				    }

				    this.Sheet.WritingCells = false;   // clear flag
			    }
		    }
	    #endregion

	    #region ** matching functions
	    /// <summary>
	    /// Determines if this instance of reference covers the cell
	    /// given by the specified worksheet and the row and column indices.
	    /// </summary>
	    /// <param name="sheet"></param>
	    /// <param name="row"></param>
	    /// <param name="col"></param>
	    /// <returns>True if the range of this instance covers the cell specified.</returns>
	    public bool Contains(Worksheet sheet, int row, int col)
	    {
		    // The sheet test applies only when the sheet belongs to a workbook. A null or detached
		    // sheet is matched on rows and columns alone.
		    if (sheet != null && sheet.Workbook != null)
		    {
			    if (sheet.Workbook != this.Sheet)
				    return false;
			    else
			    {
				    int idx = sheet.Workbook.Sheets.IndexOf(sheet);
				    if (this._firstSheet > idx || idx > this._lastSheet)
					    return false;
			    }
		    }

		    if (this._firstRow <= row && this._lastRow >= row
			    && this._firstCol <= col && this._lastCol >= col)
		    {
			    return true;
		    }
		    return false;
	    }
	    /// <summary>
	    /// Determines if this instance contains coordinates of the specified range.
	    /// </summary>
	    /// <param name="st"></param>
	    /// <returns>True if the range of this instance covers the specified one.</returns>
	    public bool Contains(CellRange st)
	    {
		    // Sheet spans are compared only when both ranges have a workbook. Otherwise only the
		    // rectangles are compared.
		    if (this.Sheet != null && st.Sheet != null)
		    {
			    if (st.Sheet != this.Sheet)
				    return false;
			    else
			    {
				    if (this._firstSheet > st.FirstSheet || this._lastSheet < st.LastSheet)
					    return false;
			    }
		    }

		    if (this._firstRow <= st.FirstRow && this._lastRow >= st.LastRow
			    && this._firstCol <= st.FirstCol && this._lastCol >= st.LastCol)
		    {
			    return true;
		    }
		    return false;
	    }
	    /// <summary>
	    /// Determines if this instance is partialy contained in the specified range.
	    /// </summary>
	    /// <param name="st"></param>
	    /// <returns>True if the range of this instance is partialy contained in the specified range.</returns>
	    public bool Overlaps(CellRange st)
	    {
		    // Ranges in different workbooks never overlap. Otherwise, they overlap when the sheet
		    // spans, rows and columns all intersect. Touching edges count as overlap, for example
		    // rows 1..3 and 3..5.
		    if (this.Sheet != null && st.Sheet != null)
		    {
			    if (this.Sheet != st.Sheet)
				    return false;
			    else
			    {
				    if (this._firstSheet > st.LastSheet || this._lastSheet < st.FirstSheet)
					    return false;
			    }
		    }

		    if (this._firstRow > st.LastRow || this._lastRow < st.FirstRow)
			    return false;
		    if (this._firstCol > st.LastCol || this._lastCol < st.FirstCol)
			    return false;

		    return true;
	    }
	    #endregion

		/// <summary>
		/// True only for the exact state left by the parameterless constructor.
		/// </summary>
		internal bool IsDefault
		{
			get
			{
				if (this._firstRowRefType != XLReferenceType.Relative) return false;
				if (this._firstColRefType != XLReferenceType.Relative) return false;
				if (this._lastRowRefType != XLReferenceType.Relative) return false;
				if (this._lastColRefType != XLReferenceType.Relative) return false;
				if (this._firstSheet != -1) return false;
				if (this._lastSheet != -1) return false;
				if (this._firstRow != 0) return false;
				if (this._lastRow != -1) return false;
				if (this._firstCol != 0) return false;
				if (this._lastCol != -1) return false;
				return true;
			}
		}

	    #region ** adjustment functions
		internal short Flag
		{
			get { return _flag; }
			set { _flag = value; }
		}
	    /// <summary>
	    /// Rows are moved only when the range lies on exactly this one sheet. Multi-sheet ranges
	    /// are left unchanged.
	    /// </summary>
	    internal void ShiftRows(Worksheet sheet, int position, int delta)
	    {
		    if (sheet == null || position < 0 || delta == 0)
			    return;

		    ColorPalette workbook = this._sheet != null ? this._sheet : sheet.Workbook;
		    // Shift
		    int sheetIndex = workbook != null ? workbook.Sheets.IndexOf(sheet) : this._firstSheet;
		    if (sheetIndex == this._firstSheet && sheetIndex == this._lastSheet)
		    {
			    // Rows at or after the position move by delta. For example, rows 5..9 with
			    // position 3 and delta +2 become 7..11. With position 7 and delta +2 they become
			    // 5..11.
			    if (position <= this._firstRow)
			    {
				    this._firstRow += delta;
			    }

			    if (position <= this._lastRow)
			    {
				    this._lastRow += delta;
			    }
			    else
			    {
				    // A deletion that starts after the last row but reaches back into the range
				    // shrinks it. For example, rows 5..9 with position 11 and delta -3 satisfy 8
				    // <= 9, so the last row becomes 6. A single-row range is not shrunk this way.
				    if (delta < 0 && position + delta <= this._lastRow && this._firstRow < this._lastRow)
					    this._lastRow += delta;
			    }
		    }
	    }
	    internal void ShiftCols(Worksheet sheet, int position, int delta)
	    {
		    if (sheet == null || position < 0 || delta == 0)
			    return;

		    ColorPalette workbook = this._sheet != null ? this._sheet : sheet.Workbook;
		    // Shift
		    int sheetIndex = workbook != null ? workbook.Sheets.IndexOf(sheet) : this._firstSheet;
		    if (sheetIndex == this._firstSheet && sheetIndex == this._lastSheet)
		    {
			    if (position <= this._firstCol)
			    {
				    this._firstCol += delta;
			    }

			    if (position <= this._lastCol)
			    {
				    this._lastCol += delta;
			    }
			    else
			    {
				    // This is the same column rule as for rows. For example, columns 2..6 with
				    // position 8 and delta -3 become 2..3.
				    if (delta < 0 && position + delta <= this._lastCol && this._firstCol < this._lastCol)
					    this._lastCol += delta;
			    }
		    }
	    }

	    /// <summary>
	    /// Clips this instance against a specified range.
	    /// </summary>
	    /// <param name="st"></param>
	    internal void Clip(CellRange st)
	    {
		    // Clipping applies only when the workbooks match or either one is unset. Sheet spans
		    // are not clipped.
		    if (this.Sheet != null && st.Sheet != null && this.Sheet != st.Sheet)
			    return;

		    // Shrink overlapping rows
		    if (this._firstRow < st.FirstRow && this._lastRow >= st.FirstRow)
			    this._lastRow = st.FirstRow - 1;
		    // Each edge that crosses st is trimmed to sit just outside it. For example, rows 2..10
		    // clipped by 5..20 become 2..4, and rows 4..30 clipped by 0..9 become 10..30. A range
		    // fully inside st is not changed.
		    if (this._lastRow > st.LastRow && this._firstRow <= st.LastRow)
			    this._firstRow = st.LastRow + 1;

		    // Shrink overlapping cols
		    if (this._firstCol < st.FirstCol && this._lastCol >= st.FirstCol)
			    this._lastCol = st.FirstCol - 1;
		    if (this._lastCol > st.LastCol && this._firstCol <= st.LastCol)
			    this._firstCol = st.LastCol + 1;
	    }

	    /// <summary>
	    /// Adds to this instance the specified range by extending its dimension.
	    /// </summary>
	    /// <param name="st"></param>
	    internal void Merge(CellRange st)
	    {
		    // Sheet spans are widened only when both workbooks are set and the same. The rectangle
		    // always grows to the bounding box of both ranges.
		    if (this.Sheet != null && st.Sheet != null && this.Sheet == st.Sheet)
		    {
			    this._firstSheet = System.Math.Min(_firstSheet, st.FirstSheet);
			    this._lastSheet = System.Math.Max(_lastSheet, st.LastSheet);
		    }

		    this._firstRow = System.Math.Min(this._firstRow, st.FirstRow);
		    this._lastRow = System.Math.Max(this._lastRow, st.LastRow);
		    this._firstCol = System.Math.Min(this._firstCol, st.FirstCol);
		    this._lastCol = System.Math.Max(this._lastCol, st.LastCol);
	    }

	    #endregion

	    /// <summary>
	    /// Normalizes a range, sets values for zero instead of negative values.
	    /// </summary>
	    internal void Normalize()
	    {
		    // The last values are copied and clamped to 0 only for the comparisons. The stored
		    // last fields change only through the swaps below.
		    int sheetLast = _lastSheet;
		    int rowLast = _lastRow;
		    int colLast = _lastCol;

		    if (sheetLast < -1)
			    sheetLast = 0;

		    if (rowLast < 0)
			    rowLast = 0;

		    if (colLast < 0)
			    colLast = 0;

		    // A negative first index takes the clamped last value. A first sheet of -1 is kept,
		    // because -1 means no sheet.
		    if (_firstSheet < -1)
			    _firstSheet = sheetLast;

		    if (this._firstRow < 0)
			    this._firstRow = rowLast;

		    if (this._firstCol < 0)
			    this._firstCol = colLast;

		    if (this._firstSheet > sheetLast)
		    {
			    this._lastSheet = this._firstSheet;
			    this._firstSheet = sheetLast;
		    }

		    // Rows are swapped only when both corners share a reference type, so a mixed
		    // absolute/relative pair keeps its written order. For example, first 5 and last 2
		    // become 2 and 5.
		    if (this._firstRow > rowLast && this._firstRowRefType == this._lastRowRefType)
		    {
			    this._lastRow = this._firstRow;
			    this._firstRow = rowLast;
		    }

		    if (this._firstCol > colLast &&  this._firstColRefType == this._lastColRefType)
		    {
			    this._lastCol = this._firstCol;
			    this._firstCol = colLast;
		    }
	    }

		/// <summary>
		/// A name is left bare only if every character is a letter A-Z/a-z, '.', '_', '^', or a
		/// digit that is not first. With bLocalWs, wide characters are also allowed. Otherwise the
		/// name is wrapped in quotes and inner quotes are doubled. For example, My Sheet becomes
		/// 'My Sheet', and 1a becomes '1a'.
		/// </summary>
		static internal string QuoteSheetName(string s_, bool bLocalWs = false)
		{
			bool hasSpace = false;

			for (int i = 0; i < s_.Length; i++)
			{

				char c = s_[i];
				if (c == '.' || c == '_' || c == '^' || ((i > 0) && c >= '0' && c <= '9')
					|| (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z'))
					continue;

				if (bLocalWs && IsWideChar(c))
					continue;

				hasSpace = true;
				break;
			}
			if (hasSpace)
				return "'" + s_.Replace("'", "''") + "'";

			return s_;
		}

		/// <summary>
		/// The Unicode ranges cover CJK radicals through Hangul syllables, CJK compatibility
		/// ideographs, and CJK compatibility forms.
		/// </summary>
		static internal bool IsWideChar(char ch)
		{
			if (ch >= '\u2E80' && ch <= '\uD7FF')
				return true;

			if (ch >= '\uF900' && ch <= '\uFAFF')
				return true;


			if (ch >= '\uFE30' && ch <= '\uFE4F')
				return true;

			return false;
		}

        void CopyFrom(CellRange tmpRan)
        {
            _firstSheet = tmpRan.FirstSheet;
            _lastSheet = tmpRan.LastSheet;

            _firstColRefType = tmpRan.FirstColRefType;
            _lastColRefType = tmpRan.LastColRefType;
            _firstRowRefType = tmpRan.FirstRowRefType;
            _lastRowRefType = tmpRan.LastRowRefType;

            _firstCol = tmpRan.FirstCol;
            _lastCol = tmpRan.LastCol;
            _firstRow = tmpRan.FirstRow;
            _lastRow = tmpRan.LastRow;
        }

		/// <summary>
		/// There is no workbook, so limits are not checked and the default address style is used.
		/// </summary>
		public static string FormatCell(int row, int col, XLReferenceType r1 = XLReferenceType.Relative, XLReferenceType r2 = XLReferenceType.Relative)
		{
			return CreateAddress(row, col, r1, r2).ToString();
		}

		public static string FormatCellAlt(int row, int col, XLReferenceType r1 = XLReferenceType.Relative, XLReferenceType r2 = XLReferenceType.Relative)
		{
			ReferenceAddress address = CreateAddress(row, col, r1, r2);
			// This is the same address as FormatCell, but written in the ReferenceStyles.R1C1
			// style.
			address.Style = ReferenceStyles.R1C1;
			return address.ToString();
		}

    }


    /// <summary>
    /// Font definitions with a map from CacheKey to position. For duplicate keys, IndexOfName
    /// returns the index recorded when that key was first added.
    /// </summary>
    internal class WorksheetCollection : Collection<FontSpec>
	{
		private Dictionary<string, int> _indexByKey;

		/// <summary>
		/// Creates an instance of the font collection.
		/// </summary>
		internal WorksheetCollection()
			: base()
		{
			this._indexByKey = new Dictionary<string, int>();
		}

		public int IndexOfName(string name)
		{
			if (this._indexByKey.ContainsKey(name))
				return this._indexByKey[name];
			return -1;
		}

		protected override void InsertItem(int index, FontSpec item)
		{
			string key = item.CacheKey;
			base.InsertItem(index, item);
			ShiftIndices(index, 1);

			// A second item with an existing key is stored in the list but not added to the map.
			if (!this._indexByKey.ContainsKey(key))
			{
				this._indexByKey.Add(key, index);
			}
		}

		protected override void SetItem(int index, FontSpec item)
		{
			string key = this.Items[index].CacheKey;

			if (this._indexByKey.ContainsKey(key))
				this._indexByKey.Remove(key);

			base.SetItem(index, item);

			// Add throws ArgumentException if the new item's key is already mapped to another
			// position.
			this._indexByKey.Add(item.CacheKey, index);
		}

		protected override void RemoveItem(int index)
		{
			string key = this.Items[index].CacheKey;

			base.RemoveItem(index);

			// The key is removed even if another item with the same key is still in the list.
			// After that, IndexOfName returns -1 for it.
			if (this._indexByKey.ContainsKey(key))
				this._indexByKey.Remove(key);

			ShiftIndices(index + 1, -1);
		}

		private void ShiftIndices(int from, int delta)
		{
			foreach (string k in new List<string>(this._indexByKey.Keys))
			{
				if (this._indexByKey[k] >= from)
					this._indexByKey[k] += delta;
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			this._indexByKey.Clear();
		}
	}

    #endregion
}
