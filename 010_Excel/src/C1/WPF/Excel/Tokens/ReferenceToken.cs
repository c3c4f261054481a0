using System.IO;

namespace C1.WPF.Excel.Tokens
{
    /// <summary>
    /// Cell reference within a formula (ptgRef): a row and a column, each absolute or relative.
    /// </summary>
    internal class ReferenceToken : XLPtgToken
    {
        internal C1XLBook _workbook;
        internal int _nRow;
        internal int _nCol;
        internal XLReferenceType _rowRefType = XLReferenceType.Relative;
        internal XLReferenceType _colRefType = XLReferenceType.Relative;
        internal string _name;
        /// <summary>
        /// Grid limits the row and column were counted against.
        /// </summary>
        internal CompatibilityMode _referenceMode;

        public ReferenceToken(C1XLBook workbook) : base(workbook)
        {
            _workbook = workbook;
            _referenceMode = workbook.CompatibilityMode;
            ValueClass = VT.Reference;
        }

        /// <summary>
        /// Creates the token for a reference given as text in the book's reference mode.
        /// </summary>
        public ReferenceToken(C1XLBook workbook, string text) : this(workbook)
        {
            XLReference r = new XLReference(text, workbook.ReferenceMode);
            _nRow = r.Row;
            _nCol = r.Column;
            _rowRefType = r.RowType;
            _colRefType = r.ColType;
        }

        public override TokenType TokenKind
        {
            get { return TokenType.Ref; }
        }

        public override int EncodedSize
        {
            get { return 5; }
        }

        /// <summary>
        /// Reads the row word and the column word: column in bits 0-13, relative column in bit 14,
        /// relative row in bit 15.
        /// </summary>
        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            _nRow = reader.ReadUInt16();
            ReadColumn(reader.ReadUInt16(), out _nCol, out _rowRefType, out _colRefType);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            Write(writer);
        }

        /// <summary>
        /// Writes the token byte, the row word and the column word.
        /// </summary>
        public virtual void Write(BinaryWriter bw)
        {
            base.WriteTo(bw);
            bw.Write((ushort)_nRow);
            bw.Write(ColumnWord(_nCol, _rowRefType, _colRefType));
        }

        public override string ToString()
        {
            return new XLReference(_nRow, _nCol, _rowRefType, _colRefType).ToString();
        }

        internal static void ReadColumn(ushort word, out int column, out XLReferenceType rowType, out XLReferenceType colType)
        {
            column = word & 0x3fff;
            rowType = (XLReferenceType)((word & 0x8000) >> 15);
            colType = (XLReferenceType)((word & 0x4000) >> 14);
        }

        internal static ushort ColumnWord(int column, XLReferenceType rowType, XLReferenceType colType)
        {
            int word = column & 0x3fff;
            if (rowType == XLReferenceType.Relative)
                word |= 0x8000;
            if (colType == XLReferenceType.Relative)
                word |= 0x4000;
            return (ushort)word;
        }
    }

    /// <summary>
    /// Area reference within a formula (ptgArea): two corners, each part absolute or relative.
    /// </summary>
    internal class RangeReferenceToken : ReferenceToken
    {
        internal int _nRow2;
        internal int _nCol2;
        internal XLReferenceType _rowRefType2 = XLReferenceType.Relative;
        internal XLReferenceType _colRefType2 = XLReferenceType.Relative;

        public RangeReferenceToken(C1XLBook workbook) : base(workbook)
        {
        }

        /// <summary>
        /// Creates the token for an area given as text ("A1:C5"; a single cell gives both corners).
        /// </summary>
        public RangeReferenceToken(C1XLBook workbook, string text) : base(workbook)
        {
            XLReferenceRange range = new XLReferenceRange(text, workbook.ReferenceMode);
            XLReference first = range.References[0];
            XLReference last = range.References[range.References.Length - 1];
            _nRow = first.Row;
            _nCol = first.Column;
            _rowRefType = first.RowType;
            _colRefType = first.ColType;
            _nRow2 = last.Row;
            _nCol2 = last.Column;
            _rowRefType2 = last.RowType;
            _colRefType2 = last.ColType;
        }

        public override TokenType TokenKind
        {
            get { return TokenType.Area; }
        }

        public override int EncodedSize
        {
            get { return 9; }
        }

        /// <summary>
        /// Reads the first and last row words, then the first and last column words.
        /// </summary>
        public override void ReadFrom(BinaryReader reader)
        {
            SetValueClass(reader.ReadByte());
            _nRow = reader.ReadUInt16();
            _nRow2 = reader.ReadUInt16();
            ReadColumn(reader.ReadUInt16(), out _nCol, out _rowRefType, out _colRefType);
            ReadColumn(reader.ReadUInt16(), out _nCol2, out _rowRefType2, out _colRefType2);
        }

        public override void Write(BinaryWriter bw)
        {
            bw.Write(TokenByte);
            bw.Write((ushort)_nRow);
            bw.Write((ushort)_nRow2);
            bw.Write(ColumnWord(_nCol, _rowRefType, _colRefType));
            bw.Write(ColumnWord(_nCol2, _rowRefType2, _colRefType2));
        }

        public override string ToString()
        {
            return base.ToString() + ":" + new XLReference(_nRow2, _nCol2, _rowRefType2, _colRefType2).ToString();
        }
    }
}
