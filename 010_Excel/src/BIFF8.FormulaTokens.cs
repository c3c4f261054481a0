/*
 * Holds the shared state of every BIFF8 formula token and reads tokens from a binary stream.
 * ReadToken reads one lead byte, takes the value class from its top three bits and the token kind
 * from the rest, builds the matching subclass, then steps the stream back one byte. The subclass's
 * ReadFrom then reads that lead byte again before its own fields; the reference tokens shown do
 * this through base ReadFrom or SetValueClass. On writing, TokenByte rebuilds the lead byte from
 * the value class and kind. Tokens form a tree through Children, and three internal virtual hooks
 * let reference tokens move their sheet, row and column indexes when sheets, rows or columns are
 * inserted; here those hooks do nothing.
 */
using System;
using System.IO;
using System.Collections.Generic;

using C1.WPF.Excel;
using C1.WPF.Excel.Tokens;

/// <summary>
/// Base abstract class for all formula tokens.
/// </summary>
internal abstract class FormulaToken
{
    #region ** fields
    /// <summary>
    /// Workbook the token resolves sheet indexes against; CloneForBook replaces it on the copy.
    /// </summary>
    private C1XLBook _book;
    /// <summary>
    /// Starts as VT.Missing, which Ref3dToken.ResolveValueClass treats as not yet decided,
    /// computing a class only then; ReadToken and ReadFrom overwrite it from the lead byte.
    /// </summary>
    private VT _valueClass = VT.Missing;
    /// <summary>
    /// Child tokens; each new instance gets its own list, but a copy made by CloneForBook shares
    /// this list with the original.
    /// </summary>
    private List<FormulaToken> _subTokens = new List<FormulaToken>();
    #endregion

    #region ** initialization
    /// <summary>
    /// Initializes a new instance of the <see cref="FormulaToken"/> class for the specified
    /// <see cref="C1XLBook"/>.
    /// </summary>
    /// <param name="book">Excel workbook</param>
    public FormulaToken(C1XLBook book)
    {
        _book = book;
    }
    #endregion

    #region ** object model
    public abstract TokenType TokenKind { get; }

    /// <summary>
    /// Defaults to ToString; CompositeOperatorToken overrides it to append each child's text after
    /// its own.
    /// </summary>
    public virtual string FormulaText
    {
        get { return ToString(); }
    }

    /// <summary>
    /// Gets the encoded size of the token.
    /// </summary>
    public virtual int EncodedSize
    {
        // One byte for the lead token byte; tokens with operand fields override it, such as
        // Ref3dToken with 7 and Area3dToken with 11.
        get { return 1; }
    }

    /// <summary>
    /// False for plain tokens; CompositeOperatorToken returns true.
    /// </summary>
    public virtual bool IsComposite 
    {
        get { return false; }
    }

    /// <summary>
    /// Child formula tokens.
    /// </summary>
    public List<FormulaToken> Children
    {
        get { return _subTokens; }
    }

    /// <summary>
    /// Gets the number of all tokens below this token.
    /// </summary>
    public int TotalChildCount
    {
        // Counts each child plus everything below it, recursively. A token whose two children are
        // a leaf and a token with one child gives 1 + (1 + 1) = 3. Ref3dToken.ResolveValueClass
        // adds this to its loop index to step over a token's whole subtree in a flat token array.
        get
        {
            int size = 0;
            foreach (FormulaToken token in Children)
            {
                size += token.TotalChildCount;
                size++;
            }
            return size;
        }
    }

    /// <summary>
    /// The Value Type for formula value
    /// </summary>
    public VT ValueClass
    {
        get { return _valueClass; }
        set
        {
            if (_valueClass != value)
            {
                _valueClass = value;
            }
        }
    }

    /// <summary>
    /// Gets the Workbook that owns this formula token.
    /// </summary>
    public C1XLBook Book
    {
        get { return _book; }
    }

    /// <summary>
    /// Gets the biff8 token identifer of this token.
    /// </summary>
    internal byte TokenByte
    {
        // Shift binds tighter than & and & tighter than |, so this is (class << 5) | (kind &
        // 0x1f): only the low five bits of the kind survive and the class fills the bits above. A
        // class of 1 with kind low bits 0x04 gives 0x24; a class of 2 gives 0x44.
        get { return (byte)((byte)_valueClass << 5 | (byte)TokenKind & 0x1f); }
    }

    /// <summary>
    /// Gets the corresponding Excel save file format.
    /// </summary>
    internal FileFormat TargetFormat
    {
        // Every token here targets BIFF8, whatever the book.
        get { return FileFormat.Biff8; }
    }
    #endregion

    #region ** virtual methods

    internal void SetValueClass(byte tokenID)
    {
        // Keeps the top three bits of the lead byte as the value class and drops the kind bits;
        // 0x44 >> 5 gives 2.
        _valueClass = (VT)(tokenID >> 5);
    }

    /// <summary>
    /// Loads inherent information from a biff8 stream formula.
    /// </summary>
    /// <param name="reader">
    /// The <see cref="BinaryReader"/> to read from.
    /// </param>
    public virtual void ReadFrom(BinaryReader reader)
    {
        // Consumes the lead byte that ReadToken stepped back over, so a subclass that calls this
        // first is left at its operand fields.
        SetValueClass(reader.ReadByte());
    }

    /// <summary>
    /// Writes the inheirent data to a biff8 stream.
    /// </summary>
    /// <param name="writer">
    /// The <see cref="BinaryWriter"/> to write to.
    /// </param>
    public virtual void WriteTo(BinaryWriter writer)
    {
        // Writes only the lead byte; subclasses write their operands after it, either after
        // calling this or after writing TokenByte themselves.
        writer.Write(TokenByte);
    }

    /// <summary>
    /// Copies this instance to antoher <see cref="C1XLBook"/> object.
    /// </summary>
    public FormulaToken CloneForBook(C1XLBook book)
    {
        // MemberwiseClone copies fields shallowly, so the clone keeps the same value class and the
        // same Children list object; only the book reference is replaced.
        FormulaToken token = (FormulaToken)MemberwiseClone();
        token._book = book;//sheet: copying to

        return token;
    }
    #endregion

    #region ** static methods
    #region *** object model

    /// <summary>
    /// Returns a new instance of <see cref="FormulaToken"/> class populated from
    /// a biff8 data stream.
    /// </summary>
    /// <param name="reader">
    /// The <see cref="BinaryReader"/> to read from.
    /// </param>
    /// <param name="book">
    /// The <see cref="C1XLBook"/> the token belongs to.
    /// </param>
    /// <returns>A new instance of <see cref="FormulaToken"/> class.</returns>
    public static FormulaToken ReadToken(BinaryReader reader, C1XLBook book)
    {
        FormulaToken token = null;
        byte tokenBase = reader.ReadByte();
        // The top three bits give the value class; it is applied to the token after the kind is
        // matched below.
        VT vt = (VT)(tokenBase >> 5);
        // Folds the class-tagged forms onto one kind number: when bit 0x40 is set, bit 0x20 is
        // forced on, then everything above the low six bits is cut off. So 0x44 becomes 0x64 &
        // 0x3f = 0x24, 0x24 stays 0x24, and 0x04, with no class bits, stays 0x04.
        TokenType tokenType = (TokenType)(((tokenBase & 0x40) != 0 ? tokenBase | 0x20 : tokenBase) & 0x3f);
        // A kind with no case leaves token null; the method then returns null with the stream
        // already one byte past the lead byte.
        switch (tokenType)
        {
            case TokenType.No:
                token = new EmptyToken(book);
                break;
            case TokenType.Exp:
                token = new XLPtgExp(book);
                break;
            case TokenType.Tbl:
                long pos = reader.BaseStream.Position;
                byte[] bytes = new byte[40];
                reader.Read(bytes, 0, 40);
                reader.BaseStream.Position = pos;
                token = new XLPtgTblShared(book);
                break;

            case TokenType.Add:
                token = new XLPtgAdd(book);
                break;
            case TokenType.Sub:
                token = new XLPtgSub(book);
                break;
            case TokenType.Mul:
                token = new XLPtgMul(book);
                break;
            case TokenType.Div:
                token = new XLPtgDiv(book);
                break;
            case TokenType.Power:
                token = new XLPtgPower(book);
                break;
            case TokenType.Concat:
                token = new XLPtgConcat(book);
                break;
            case TokenType.LT:
                token = new XLPtgLT(book);
                break;
            case TokenType.LE:
                token = new XLPtgLE(book);
                break;
            case TokenType.EQ:
                token = new XLPtgEQ(book);
                break;
            case TokenType.GE:
                token = new XLPtgGE(book);
                break;
            case TokenType.GT:
                token = new XLPtgGT(book);
                break;
            case TokenType.NE:
                token = new XLPtgNE(book);
                break;
            case TokenType.Isect:
                token = new XLPtgIsect(book);
                break;
            case TokenType.Union:
                token = new XLPtgUnion(book);
                break;
            case TokenType.Range:
                token = new XLPtgRange(book);
                break;
            case TokenType.Uplus:
                token = new UnaryPlusToken(book);
                break;
            case TokenType.Uminus:
                token = new UnaryMinusToken(book);
                break;
            case TokenType.Percent:
                token = new PercentToken(book);
                break;
            case TokenType.Paren:
                token = new ParenToken(book);
                break;
            case TokenType.MissArg:
                token = new XLPtgMissArg(book);
                break;
            case TokenType.Str:
                token = new XLPtgStr(book);
                break;
            case TokenType.NatFmla:
                token = new XLPtgNatFmla(book);
                break;
            case TokenType.Attr:
                token = new XLPtgAttr(book);
                break;
            case TokenType.Sheet:
                token = new XLPtgSheet(book);
                break;
            case TokenType.EndSheet:
                token = new XLPtgEndSheet(book);
                break;
            case TokenType.Err:
                token = new XLPtgErr(book);
                break;
            case TokenType.Bool:
                token = new XLPtgBool(book);
                break;
            case TokenType.Int:
                token = new XLPtgInt(book);
                break;
            case TokenType.Num:
                token = new XLPtgNum(book);
                break;
            case TokenType.Array:
                token = new XLPtgArrayShared(book);
                break;
            case TokenType.Func:
                token = new XLPtgFunc(book);
                break;
            case TokenType.FuncVar:
                token = new XLPtgFuncVar(book);
                break;
            case TokenType.Name:
                token = new XLPtgName(book);
                break;
            case TokenType.Ref:
                token = new ReferenceToken(book);
                break;
            case TokenType.Area:
                token = new RangeReferenceToken(book);
                break;
            case TokenType.MemArea:
                token = new XLPtgMemArea(book);
                break;
            case TokenType.MemErr:
                token = new XLPtgMemErr(book);
                break;
            case TokenType.MemNoMem:
                token = new XLPtgMemNoMem(book);
                break;
            case TokenType.MemFunc:
                token = new XLPtgMemFunc(book);
                break;
            case TokenType.RefErr:
                token = new XLPtgRefErr(book);
                break;
            case TokenType.AreaErr:
                token = new AreaErrorToken(book);
                break;
            case TokenType.RefN:
                token = new CellReferenceToken(book);
                break;
            case TokenType.AreaN:
                token = new AreaReferenceToken(book);
                break;
            case TokenType.MemAreaN:
                token = new XLPtgMemAreaN(book);
                break;
            case TokenType.MemNoMemN:
                token = new XLPtgMemNoMemN(book);
                break;
            case TokenType.NameX:
                token = new XLPtgNameX(book);
                break;
            case TokenType.Ref3d:
                token = new Ref3dToken(book);
                break;
            case TokenType.Area3d:
                token = new Area3dToken(book);
                break;
            case TokenType.RefErr3d:
                token = new RefErr3dToken(book);
                break;
            case TokenType.AreaErr3d:
                token = new AreaErr3dToken(book);
                break;
        }
        if (token != null)
        {
            // Steps back over the lead byte so ReadFrom can read it again; for tokens whose
            // ReadFrom reads the class from that byte, the value set on the next line is replaced
            // by the same bits.
            reader.BaseStream.Position--;
            token.ValueClass = vt;
            token.ReadFrom(reader);
        }
        return token;
    }
    #endregion

    /// <summary>
    /// Handle the insterting sheet
    /// </summary>
    internal virtual void AdjustSheetIndex(XLSheet sheet, int insCount)
    {
    }

    /// <summary>
    /// No-op hook; Ref3dToken moves its row down when rows are inserted at or before it on its own
    /// sheet, and Area3dToken does the same for both of its rows when the sheet lies in its sheet
    /// range.
    /// </summary>
    internal virtual void ShiftRowsOnInsert(XLSheet sheet, int start, int insCount)
    {
    }

    /// <summary>
    /// Column counterpart of the row hook, with the same start &lt;= column rule and the same sheet
    /// checks in the reference tokens.
    /// </summary>
    internal virtual void ShiftColumnsOnInsert(XLSheet sheet, int start, int insCount)
    {
    }

    static private string GetBinOpFromExcelData(BinaryReader stream)
    {
        string retVal = String.Empty;

        for (int i = 0; i < stream.BaseStream.Length; i++)
        {
            TokenType tokenType = (TokenType)stream.ReadByte();
            switch (tokenType)
            {
                case TokenType.No:
                case TokenType.Exp:
                case TokenType.Tbl:

                case TokenType.Isect:
                case TokenType.Union:
                case TokenType.Range:

                case TokenType.Uplus:
                case TokenType.Uminus:
                case TokenType.Percent:
                case TokenType.Paren:
                case TokenType.MissArg:
                case TokenType.Str:
                case TokenType.NatFmla:
                case TokenType.Attr:
                case TokenType.Sheet:
                case TokenType.EndSheet:

                case TokenType.Err:
                case TokenType.Bool:
                case TokenType.Int:
                case TokenType.Num:
                case TokenType.Array:
                case TokenType.Func:
                case TokenType.FuncVar:
                case TokenType.Name:
                case TokenType.Ref:
                case TokenType.Area:
                case TokenType.MemArea:
                case TokenType.MemErr:
                case TokenType.MemNoMem:
                case TokenType.MemFunc:
                case TokenType.RefErr:
                case TokenType.AreaErr:

                case TokenType.RefN:
                case TokenType.AreaN:
                case TokenType.MemAreaN:
                case TokenType.MemNoMemN:
                case TokenType.NameX:
                case TokenType.Ref3d:
                case TokenType.Area3d:
                case TokenType.RefErr3d:
                case TokenType.AreaErr3d:
                    break;

                case TokenType.Add:
                    retVal += "+";
                    break;
                case TokenType.Sub:
                    retVal += "-";
                    break;
                case TokenType.Mul:
                    retVal += "*";
                    break;
                case TokenType.Div:
                    retVal += "/";
                    break;
                case TokenType.LT:
                    retVal += "<";
                    break;
                case TokenType.LE:
                    retVal += "<=";
                    break;
                case TokenType.EQ:
                    retVal += "=";
                    break;
                case TokenType.GE:
                    retVal += ">=";
                    break;
                case TokenType.GT:
                    retVal += ">";
                    break;
                case TokenType.NE:
                    retVal += "!=";
                    break;
            }
        }
        return retVal;
    }	
    #endregion
}
