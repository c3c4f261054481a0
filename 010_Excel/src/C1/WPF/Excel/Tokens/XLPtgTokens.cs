/*
 * Token classes for BIFF8 formula bytes. The tokens that carry data override ReadFrom and WriteTo,
 * which read and write the same fields in the same order after the token byte that the base class
 * handles. EncodedSize gives that byte plus the data length. ToString gives a token's text in a
 * formula, and XLPtgBinaryOperator.FormatOperands places an operator's symbol between two operand
 * strings. Tokens whose data is not interpreted derive from XLPtgRawToken and keep their bytes
 * unchanged, so the bytes are written back exactly as read.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace C1.WPF.Excel.Tokens
{
    #region XLPtgToken
    /// <summary>
    /// Base class of the BIFF8 parsed-thing tokens that are not composite operators.
    /// </summary>
    internal abstract class XLPtgToken : FormulaToken
    {
        public XLPtgToken(C1XLBook book) : base(book)
        {
        }
    }

    /// <summary>
    /// Token whose data after the token byte is kept as raw bytes of a fixed length.
    /// </summary>
    internal abstract class XLPtgRawToken : XLPtgToken
    {
        /// <summary>
        /// Unparsed bytes after the token byte. ReadFrom replaces the array, so its length follows
        /// what was actually read.
        /// </summary>
        internal byte[] Data;

        public XLPtgRawToken(C1XLBook book) : base(book)
        {
            // Allocated zero-filled at DataLength, so a token built in code writes a record of
            // full length. The virtual call in the constructor gets a usable value because every
            // override returns a constant.
            Data = new byte[DataLength];
        }

        /// <summary>
        /// Number of bytes after the token byte.
        /// </summary>
        protected abstract int DataLength { get; }

        public override int EncodedSize
        {
            // Counts the array actually held, e.g. 1 + 6 = 7 for ptgMemArea.
            // BinaryReader.ReadBytes returns fewer bytes when the stream ends early, and the size
            // then follows the shorter array.
            get { return 1 + Data.Length; }
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // Reads exactly DataLength bytes, so the next token starts right after this one's
            // data.
            Data = reader.ReadBytes(DataLength);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            // Writes the held bytes unchanged, which makes the read-write round trip byte for
            // byte.
            writer.Write(Data);
        }
    }
    #endregion

    #region control tokens
    /// <summary>
    /// ptgExp: the cell's formula is the shared or array formula anchored at Row, Column.
    /// </summary>
    internal class XLPtgExp : XLPtgToken
    {
        internal ushort Row;
        internal ushort Column;

        public XLPtgExp(C1XLBook book) : base(book)
        {
        }

        public override TokenType TokenKind
        {
            get { return TokenType.Exp; }
        }

        public override int EncodedSize
        {
            // Token byte plus two 2-byte words.
            get { return 5; }
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // Row is read before Column, the same order WriteTo uses; BinaryReader and
            // BinaryWriter use little-endian words.
            Row = reader.ReadUInt16();
            Column = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Row);
            writer.Write(Column);
        }
    }

    /// <summary>
    /// ptgTbl: the cell belongs to the data table anchored at Row, Column.
    /// </summary>
    internal class XLPtgTblShared : XLPtgExp
    {
        public XLPtgTblShared(C1XLBook book) : base(book)
        {
        }

        /// <summary>
        /// Only TokenKind differs from XLPtgExp; the row and column words are read and written by
        /// the inherited methods.
        /// </summary>
        public override TokenType TokenKind
        {
            get { return TokenType.Tbl; }
        }
    }

    /// <summary>
    /// ptgAttr: control data (volatile, IF/CHOOSE jumps, SUM of one argument, spaces).
    /// </summary>
    internal class XLPtgAttr : XLPtgToken
    {
        /// <summary>
        /// Option bits; bit 2 (0x04) selects the CHOOSE form, whose jump table follows Data.
        /// </summary>
        internal byte Options;
        /// <summary>
        /// For the CHOOSE form this is the choice count that sizes Offsets; other forms keep it as
        /// read.
        /// </summary>
        internal ushort Data;
        /// <summary>
        /// Jump offsets of a CHOOSE attribute (option bit 2): one per choice plus one.
        /// </summary>
        internal ushort[] Offsets = new ushort[0];

        public XLPtgAttr(C1XLBook book) : base(book)
        {
        }

        public override TokenType TokenKind
        {
            get { return TokenType.Attr; }
        }

        public override int EncodedSize
        {
            // Token byte, option byte and data word make 4. For example, CHOOSE with Data = 3
            // reads 4 offsets, so the size is 4 + 8 = 12 bytes.
            get { return 4 + 2 * Offsets.Length; }
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            Options = reader.ReadByte();
            Data = reader.ReadUInt16();
            // Only option bit 2 brings a table, and the table holds Data + 1 words; with the bit
            // clear Offsets becomes empty. The offsets must be read after Data, because Data gives
            // their count.
            Offsets = new ushort[(Options & 0x04) != 0 ? Data + 1 : 0];
            for (int i = 0; i < Offsets.Length; i++)
                Offsets[i] = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Options);
            writer.Write(Data);
            // Offsets are written as held. For the bytes to read back the same, bit 2 must be set
            // exactly when Offsets is non-empty, and Data must equal Offsets.Length - 1.
            foreach (ushort offset in Offsets)
                writer.Write(offset);
        }

        public override string ToString()
        {
            // Attributes add no text to a formula.
            return string.Empty;
        }
    }

    /// <summary>
    /// ptgNatFmla (extended token): a sub-type byte and the data of that sub-type.
    /// </summary>
    internal class XLPtgNatFmla : XLPtgToken
    {
        internal byte SubType;
        /// <summary>
        /// Four bytes by default, the length ReadFrom uses for every sub-type outside the three
        /// listed there.
        /// </summary>
        internal byte[] Data = new byte[4];

        public XLPtgNatFmla(C1XLBook book) : base(book)
        {
        }

        public override TokenType TokenKind
        {
            get { return TokenType.NatFmla; }
        }

        public override int EncodedSize
        {
            // Token byte, sub-type byte and data: 6 bytes by default, 15 for the sub-types with 13
            // bytes.
            get { return 2 + Data.Length; }
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            SubType = reader.ReadByte();
            // Sub-types 0x0B, 0x0D and 0x0F carry 13 reserved bytes, all others 4 bytes.
            Data = reader.ReadBytes(SubType == 0x0B || SubType == 0x0D || SubType == 0x0F ? 13 : 4);
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            // The sub-type is written before the data, matching ReadFrom, which needs the sub-type
            // to know how many data bytes follow.
            writer.Write(SubType);
            writer.Write(Data);
        }
    }

    /// <summary>
    /// ptgSheet: start of a sheet-level formula part (no data in BIFF8).
    /// </summary>
    internal class XLPtgSheet : XLPtgToken
    {
        public XLPtgSheet(C1XLBook book) : base(book)
        {
        }

        /// <summary>
        /// No ReadFrom or WriteTo override, so only what the base class reads and writes is used
        /// for this token.
        /// </summary>
        public override TokenType TokenKind
        {
            get { return TokenType.Sheet; }
        }
    }

    /// <summary>
    /// ptgEndSheet: end of a sheet-level formula part (no data in BIFF8).
    /// </summary>
    internal class XLPtgEndSheet : XLPtgToken
    {
        public XLPtgEndSheet(C1XLBook book) : base(book)
        {
        }

        public override TokenType TokenKind
        {
            get { return TokenType.EndSheet; }
        }
    }
    #endregion

    #region binary operators
    /// <summary>
    /// Operator with two operands, written between them.
    /// </summary>
    internal abstract class XLPtgBinaryOperator : OperatorToken
    {
        public XLPtgBinaryOperator(C1XLBook book) : base(book)
        {
        }

        /// <summary>
        /// Exactly two operands, so FormatOperands can index operand[0] and operand[1] without
        /// checks.
        /// </summary>
        public override int MinOperands
        {
            get { return 2; }
        }

        public override int MaxOperands
        {
            get { return 2; }
        }

        public override string FormatOperands(string[] operand)
        {
            // Joins the operands in order around the subclass's ToString symbol, with no spaces or
            // parentheses added. For example, operands "A1" and "B2" give "A1-B2" for XLPtgSub.
            return operand[0] + ToString() + operand[1];
        }
    }

    internal class XLPtgAdd : XLPtgBinaryOperator
    {
        public XLPtgAdd(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Add; } }
        public override string ToString() { return "+"; }
    }

    internal class XLPtgSub : XLPtgBinaryOperator
    {
        public XLPtgSub(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Sub; } }
        public override string ToString() { return "-"; }
    }

    internal class XLPtgMul : XLPtgBinaryOperator
    {
        public XLPtgMul(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Mul; } }
        public override string ToString() { return "*"; }
    }

    internal class XLPtgDiv : XLPtgBinaryOperator
    {
        public XLPtgDiv(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Div; } }
        public override string ToString() { return "/"; }
    }

    internal class XLPtgPower : XLPtgBinaryOperator
    {
        public XLPtgPower(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Power; } }
        public override string ToString() { return "^"; }
    }

    internal class XLPtgConcat : XLPtgBinaryOperator
    {
        public XLPtgConcat(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Concat; } }
        public override string ToString() { return "&"; }
    }

    internal class XLPtgLT : XLPtgBinaryOperator
    {
        public XLPtgLT(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.LT; } }
        public override string ToString() { return "<"; }
    }

    internal class XLPtgLE : XLPtgBinaryOperator
    {
        public XLPtgLE(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.LE; } }
        public override string ToString() { return "<="; }
    }

    internal class XLPtgEQ : XLPtgBinaryOperator
    {
        public XLPtgEQ(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.EQ; } }
        public override string ToString() { return "="; }
    }

    internal class XLPtgGE : XLPtgBinaryOperator
    {
        public XLPtgGE(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.GE; } }
        public override string ToString() { return ">="; }
    }

    internal class XLPtgGT : XLPtgBinaryOperator
    {
        public XLPtgGT(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.GT; } }
        public override string ToString() { return ">"; }
    }

    internal class XLPtgNE : XLPtgBinaryOperator
    {
        public XLPtgNE(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.NE; } }
        public override string ToString() { return "<>"; }
    }

    internal class XLPtgIsect : XLPtgBinaryOperator
    {
        public XLPtgIsect(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Isect; } }
        /// <summary>
        /// A single space is the intersection operator in formula text, so operands "A1:C3" and
        /// "B2:D4" give "A1:C3 B2:D4".
        /// </summary>
        public override string ToString() { return " "; }
    }

    internal class XLPtgUnion : XLPtgBinaryOperator
    {
        public XLPtgUnion(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Union; } }
        /// <summary>
        /// A comma joins the two operands into a union, e.g. "A1,B2".
        /// </summary>
        public override string ToString() { return ","; }
    }

    internal class XLPtgRange : XLPtgBinaryOperator
    {
        public XLPtgRange(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.Range; } }
        /// <summary>
        /// The colon makes a range from two reference operands, e.g. "A1:B2".
        /// </summary>
        public override string ToString() { return ":"; }
    }
    #endregion

    #region constants
    /// <summary>
    /// ptgMissArg: an omitted function argument.
    /// </summary>
    internal class XLPtgMissArg : XLPtgToken
    {
        public XLPtgMissArg(C1XLBook book) : base(book) { }
        public override TokenType TokenKind { get { return TokenType.MissArg; } }
        /// <summary>
        /// Empty text, so an omitted argument shows as nothing.
        /// </summary>
        public override string ToString() { return string.Empty; }
    }

    /// <summary>
    /// ptgStr: a string constant (character count byte, option byte, then 8-bit or UTF-16
    /// characters).
    /// </summary>
    internal class XLPtgStr : XLPtgToken
    {
        /// <summary>
        /// Starts empty rather than null, so EncodedSize and WriteTo work on a new token.
        /// </summary>
        internal string Value = string.Empty;

        public XLPtgStr(C1XLBook book) : base(book)
        {
        }

        public override TokenType TokenKind
        {
            get { return TokenType.Str; }
        }

        public override int EncodedSize
        {
            // The 3 counts the token, count and option bytes; each character then takes 1 byte
            // when compressible, else 2. For example, "abc" is 6 bytes and "a€" is 7.
            get { return 3 + Value.Length * (IsCompressible ? 1 : 2); }
        }

        /// <summary>
        /// Whether every character fits in one byte, so the string is written without high bytes.
        /// </summary>
        private bool IsCompressible
        {
            get
            {
                foreach (char ch in Value)
                {
                    // Any character above 0xFF forces UTF-16 for the whole string; é (0xE9) still
                    // fits in one byte.
                    if (ch > 0xFF)
                        return false;
                }
                return true;
            }
        }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // The character count is a single byte, so a string read here has at most 255
            // characters.
            int count = reader.ReadByte();
            // Only bit 0 of the option byte is tested; set means two bytes per character.
            bool unicode = (reader.ReadByte() & 0x01) != 0;
            if (unicode)
            {
                // Encoding.Unicode is UTF-16 little-endian; count characters take 2 * count bytes.
                Value = Encoding.Unicode.GetString(reader.ReadBytes(2 * count));
            }
            else
            {
                StringBuilder sb = new StringBuilder(count);
                // Each byte becomes the char with the same code, 0 to 255, the reverse of how
                // WriteTo compresses.
                foreach (byte b in reader.ReadBytes(count))
                    sb.Append((char)b);
                Value = sb.ToString();
            }
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            bool compressed = IsCompressible;
            // Value must be at most 255 characters, the range of this count byte.
            writer.Write((byte)Value.Length);
            // 0 means one byte per character and 1 means UTF-16, the same bit ReadFrom tests.
            writer.Write((byte)(compressed ? 0 : 1));
            if (compressed)
            {
                foreach (char ch in Value)
                    writer.Write((byte)ch);
            }
            else
            {
                writer.Write(Encoding.Unicode.GetBytes(Value));
            }
        }

        public override string ToString()
        {
            // Wraps the text in quotes and doubles each inner quote, so a"b becomes "a""b".
            return "\"" + Value.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// ptgErr: an error constant.
    /// </summary>
    internal class XLPtgErr : XLPtgToken
    {
        internal byte Code;

        public XLPtgErr(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Err; } }

        /// <summary>
        /// Token byte plus one code byte.
        /// </summary>
        public override int EncodedSize { get { return 2; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            Code = reader.ReadByte();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Code);
        }

        public override string ToString()
        {
            // The listed codes map to their error text; any other code gives "#N/A".
            switch (Code)
            {
                case 0x00: return "#NULL!";
                case 0x07: return "#DIV/0!";
                case 0x0F: return "#VALUE!";
                case 0x17: return "#REF!";
                case 0x1D: return "#NAME?";
                case 0x24: return "#NUM!";
                default: return "#N/A";
            }
        }
    }

    /// <summary>
    /// ptgBool: a boolean constant.
    /// </summary>
    internal class XLPtgBool : XLPtgToken
    {
        internal bool Value;

        public XLPtgBool(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Bool; } }

        public override int EncodedSize { get { return 2; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // Any nonzero byte reads as TRUE; WriteTo writes only 1 or 0, so other nonzero bytes
            // are not written back as read.
            Value = reader.ReadByte() != 0;
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write((byte)(Value ? 1 : 0));
        }

        public override string ToString()
        {
            return Value ? "TRUE" : "FALSE";
        }
    }

    /// <summary>
    /// ptgInt: an integer constant from 0 to 65535.
    /// </summary>
    internal class XLPtgInt : XLPtgToken
    {
        internal ushort Value;

        public XLPtgInt(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Int; } }

        /// <summary>
        /// Token byte plus a 2-byte word. Negative, larger or fractional values cannot be held
        /// here; XLPtgNum holds a double.
        /// </summary>
        public override int EncodedSize { get { return 3; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            Value = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Value);
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// ptgNum: a floating-point constant.
    /// </summary>
    internal class XLPtgNum : XLPtgToken
    {
        internal double Value;

        public XLPtgNum(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Num; } }

        /// <summary>
        /// Token byte plus an 8-byte double.
        /// </summary>
        public override int EncodedSize { get { return 9; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            Value = reader.ReadDouble();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(Value);
        }

        public override string ToString()
        {
            // Invariant culture keeps "." as the decimal point, so 1.5 prints as "1.5" even where
            // the current culture uses a comma.
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// ptgArray: an array constant; its 7 bytes are reserved, the values follow the formula.
    /// </summary>
    internal class XLPtgArrayShared : XLPtgRawToken
    {
        public XLPtgArrayShared(C1XLBook book) : base(book) { }
        /// <summary>
        /// Seven reserved bytes, kept raw so they are written back unchanged.
        /// </summary>
        protected override int DataLength { get { return 7; } }
        public override TokenType TokenKind { get { return TokenType.Array; } }
    }
    #endregion

    #region functions and names
    /// <summary>
    /// ptgFunc: a call of a built-in function with a fixed number of arguments.
    /// </summary>
    internal class XLPtgFunc : XLPtgToken
    {
        internal ushort FunctionIndex;

        public XLPtgFunc(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Func; } }

        /// <summary>
        /// Token byte plus the 2-byte function index; a fixed-argument function needs no argument
        /// count.
        /// </summary>
        public override int EncodedSize { get { return 3; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            FunctionIndex = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(FunctionIndex);
        }
    }

    /// <summary>
    /// ptgFuncVar: a call of a function with a variable number of arguments.
    /// </summary>
    internal class XLPtgFuncVar : XLPtgToken
    {
        internal byte ArgumentCount;
        internal ushort FunctionIndex;

        public XLPtgFuncVar(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.FuncVar; } }

        /// <summary>
        /// Token byte, argument count byte and index word.
        /// </summary>
        public override int EncodedSize { get { return 4; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // The argument count is read before the index, the same order WriteTo uses.
            ArgumentCount = reader.ReadByte();
            FunctionIndex = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(ArgumentCount);
            writer.Write(FunctionIndex);
        }
    }

    /// <summary>
    /// ptgName: a defined name of the book (one-based index; two reserved bytes).
    /// </summary>
    internal class XLPtgName : XLPtgToken
    {
        internal ushort NameIndex;
        internal ushort Reserved;

        public XLPtgName(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.Name; } }

        /// <summary>
        /// Token byte, the index word and the reserved word; Reserved is written back as read.
        /// </summary>
        public override int EncodedSize { get { return 5; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            NameIndex = reader.ReadUInt16();
            Reserved = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(NameIndex);
            writer.Write(Reserved);
        }
    }

    /// <summary>
    /// ptgNameX: a name of another book or an add-in function, through the EXTERNSHEET table.
    /// </summary>
    internal class XLPtgNameX : XLPtgToken
    {
        internal ushort XtiIndex;
        internal ushort NameIndex;
        internal ushort Reserved;

        public XLPtgNameX(C1XLBook book) : base(book) { }

        public override TokenType TokenKind { get { return TokenType.NameX; } }

        /// <summary>
        /// Token byte plus three words: the EXTERNSHEET index, the name index and a reserved word.
        /// </summary>
        public override int EncodedSize { get { return 7; } }

        public override void ReadFrom(BinaryReader reader)
        {
            base.ReadFrom(reader);
            // The three words are read in the order WriteTo writes them.
            XtiIndex = reader.ReadUInt16();
            NameIndex = reader.ReadUInt16();
            Reserved = reader.ReadUInt16();
        }

        public override void WriteTo(BinaryWriter writer)
        {
            base.WriteTo(writer);
            writer.Write(XtiIndex);
            writer.Write(NameIndex);
            writer.Write(Reserved);
        }
    }
    #endregion

    #region memory and error references
    /// <summary>
    /// ptgMemArea: 4 reserved bytes and the size of the sub-expression that follows.
    /// </summary>
    internal class XLPtgMemArea : XLPtgRawToken
    {
        public XLPtgMemArea(C1XLBook book) : base(book) { }
        /// <summary>
        /// Four reserved bytes plus the 2-byte size. The bytes are kept raw, so the size is not
        /// checked against the tokens that follow.
        /// </summary>
        protected override int DataLength { get { return 6; } }
        public override TokenType TokenKind { get { return TokenType.MemArea; } }
    }

    /// <summary>
    /// ptgMemErr: like ptgMemArea for a sub-expression that gives an error.
    /// </summary>
    internal class XLPtgMemErr : XLPtgRawToken
    {
        public XLPtgMemErr(C1XLBook book) : base(book) { }
        protected override int DataLength { get { return 6; } }
        public override TokenType TokenKind { get { return TokenType.MemErr; } }
    }

    /// <summary>
    /// ptgMemNoMem: like ptgMemArea for a sub-expression that could not be kept in memory.
    /// </summary>
    internal class XLPtgMemNoMem : XLPtgRawToken
    {
        public XLPtgMemNoMem(C1XLBook book) : base(book) { }
        protected override int DataLength { get { return 6; } }
        public override TokenType TokenKind { get { return TokenType.MemNoMem; } }
    }

    /// <summary>
    /// ptgMemFunc: the size of a sub-expression that gives a reference.
    /// </summary>
    internal class XLPtgMemFunc : XLPtgRawToken
    {
        public XLPtgMemFunc(C1XLBook book) : base(book) { }
        /// <summary>
        /// Only the 2-byte size of the sub-expression.
        /// </summary>
        protected override int DataLength { get { return 2; } }
        public override TokenType TokenKind { get { return TokenType.MemFunc; } }
    }

    /// <summary>
    /// ptgMemAreaN: the size of a sub-expression of relative references.
    /// </summary>
    internal class XLPtgMemAreaN : XLPtgRawToken
    {
        public XLPtgMemAreaN(C1XLBook book) : base(book) { }
        protected override int DataLength { get { return 2; } }
        public override TokenType TokenKind { get { return TokenType.MemAreaN; } }
    }

    /// <summary>
    /// ptgMemNoMemN: the size of a sub-expression of relative references that could not be kept in memory.
    /// </summary>
    internal class XLPtgMemNoMemN : XLPtgRawToken
    {
        public XLPtgMemNoMemN(C1XLBook book) : base(book) { }
        protected override int DataLength { get { return 2; } }
        public override TokenType TokenKind { get { return TokenType.MemNoMemN; } }
    }

    /// <summary>
    /// ptgRefErr: a cell reference that was deleted (4 unused bytes).
    /// </summary>
    internal class XLPtgRefErr : XLPtgRawToken
    {
        public XLPtgRefErr(C1XLBook book) : base(book) { }
        /// <summary>
        /// Four unused bytes, kept raw.
        /// </summary>
        protected override int DataLength { get { return 4; } }
        public override TokenType TokenKind { get { return TokenType.RefErr; } }
        /// <summary>
        /// The text is "#REF!" whatever the data bytes hold.
        /// </summary>
        public override string ToString() { return "#REF!"; }
    }
    #endregion
}
