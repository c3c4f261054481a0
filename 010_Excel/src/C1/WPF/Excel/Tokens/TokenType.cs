namespace C1.WPF.Excel.Tokens
{
    /// <summary>
    /// BIFF8 formula token identifiers (bits 0-5 of the token byte, operand class bits cleared to
    /// the reference class).
    /// </summary>
    internal enum TokenType : byte
    {
        No = 0x00,
        Exp = 0x01,
        Tbl = 0x02,
        Add = 0x03,
        Sub = 0x04,
        Mul = 0x05,
        Div = 0x06,
        Power = 0x07,
        Concat = 0x08,
        LT = 0x09,
        LE = 0x0A,
        EQ = 0x0B,
        GE = 0x0C,
        GT = 0x0D,
        NE = 0x0E,
        Isect = 0x0F,
        Union = 0x10,
        Range = 0x11,
        Uplus = 0x12,
        Uminus = 0x13,
        Percent = 0x14,
        Paren = 0x15,
        MissArg = 0x16,
        Str = 0x17,
        NatFmla = 0x18,
        Attr = 0x19,
        Sheet = 0x1A,
        EndSheet = 0x1B,
        Err = 0x1C,
        Bool = 0x1D,
        Int = 0x1E,
        Num = 0x1F,
        Array = 0x20,
        Func = 0x21,
        FuncVar = 0x22,
        Name = 0x23,
        Ref = 0x24,
        Area = 0x25,
        MemArea = 0x26,
        MemErr = 0x27,
        MemNoMem = 0x28,
        MemFunc = 0x29,
        RefErr = 0x2A,
        AreaErr = 0x2B,
        RefN = 0x2C,
        AreaN = 0x2D,
        MemAreaN = 0x2E,
        MemNoMemN = 0x2F,
        NameX = 0x39,
        Ref3d = 0x3A,
        Area3d = 0x3B,
        RefErr3d = 0x3C,
        AreaErr3d = 0x3D,
    }

    /// <summary>
    /// Operand class of a token (bits 5-6 of the token byte).
    /// </summary>
    internal enum VT : byte
    {
        /// <summary>No class: operators and control tokens.</summary>
        Missing = 0,
        /// <summary>Reference class.</summary>
        Reference = 1,
        /// <summary>Value class.</summary>
        Value = 2,
        /// <summary>Array class.</summary>
        Array = 3,
    }
}
