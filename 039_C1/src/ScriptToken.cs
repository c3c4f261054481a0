/*
 * ScriptToken is a small value type that describes one lexical token: an id, a kind, a value, and
 * for functions the allowed range of argument counts. A static constructor fills two
 * case-insensitive lookup tables once. Operators maps symbol text to tokens. Keywords maps word
 * operators, literal names, built-in functions and statement keywords to tokens. Function entries
 * carry their minimum and maximum argument counts, and literal entries carry their value with kind
 * LIT. Both tables are static and shared, so their contents are the same for every caller;
 * ToString builds a short debugging label from a token.
 */
using System;
using System.Collections.Generic;
using C1.WPF.FlexReport.ScriptEngine;

/// <summary>
/// Because this is a struct, reading a token out of Operators or Keywords yields a copy, so
/// changing that copy's fields does not alter the entry stored in the table.
/// </summary>
internal struct ScriptToken
{
    /// <summary>
    /// Runs once, before either table is first read, so every lookup sees the complete set. A
    /// duplicate key in any Add call below throws, and that would surface as a
    /// TypeInitializationException that leaves the type unusable.
    /// </summary>
    static ScriptToken()
    {
        // operators
        Operators = new Dictionary<string, ScriptToken>(StringComparer.OrdinalIgnoreCase);
        // Each symbol must be a distinct key. The two-character forms further down are separate
        // entries, so "<" resolves to LT while "<=" resolves to LE.
        AddOperator(new ScriptToken("+", TKID.ADD, TKTYPE.ADDSUB));       // Add
        AddOperator(new ScriptToken("-", TKID.SUBTRACT, TKTYPE.ADDSUB));  // Subtract
        AddOperator(new ScriptToken("&", TKID.CONCAT, TKTYPE.ADDSUB));    // Concatenate
        AddOperator(new ScriptToken("(", TKID.OPEN, TKTYPE.GROUP));       // Open group
        AddOperator(new ScriptToken(")", TKID.CLOSE, TKTYPE.GROUP));      // Close group
        AddOperator(new ScriptToken("*", TKID.MUL, TKTYPE.MULDIV));       // Multiply
        AddOperator(new ScriptToken(",", TKID.COMMA, TKTYPE.GROUP));      // List separator
        AddOperator(new ScriptToken("/", TKID.DIV, TKTYPE.MULDIV));       // Divide
        AddOperator(new ScriptToken(@"\", TKID.DIVINT, TKTYPE.MULDIV));   // Divide (returns integer)
        AddOperator(new ScriptToken("=", TKID.EQ, TKTYPE.COMPARE));       // Equals
        AddOperator(new ScriptToken(">", TKID.GT, TKTYPE.COMPARE));       // Greater than
        AddOperator(new ScriptToken("<", TKID.LT, TKTYPE.COMPARE));       // Less than
        AddOperator(new ScriptToken("^", TKID.POW, TKTYPE.POWER));        // Power
        AddOperator(new ScriptToken(".", TKID.MEMBER, TKTYPE.MEMBER));    // Member access
        // Line continuation and the statement separator are registered among the symbols, but
        // their kind is STATEMENT rather than an arithmetic group.
        AddOperator(new ScriptToken("_", TKID.LINECONT, TKTYPE.STATEMENT)); // Line continuation
        AddOperator(new ScriptToken(":", TKID.STMTSEP, TKTYPE.STATEMENT));  // Statement separator
        // Multi-character comparison operators share their first character with single-character
        // entries above; the table only maps exact text and does not decide between them.
        AddOperator(new ScriptToken("<>", TKID.NE, TKTYPE.COMPARE));      // Not equals
        AddOperator(new ScriptToken(">=", TKID.GE, TKTYPE.COMPARE));      // Greater than or equals
        AddOperator(new ScriptToken("<=", TKID.LE, TKTYPE.COMPARE));      // Less than or equals

        // operator names
        Keywords = new Dictionary<string, ScriptToken>(StringComparer.OrdinalIgnoreCase);
        // Word operators live in Keywords, not Operators, so they are found by name lookup.
        // Because the table ignores case, "and", "AND" and "And" all return this same token.
        AddName(new ScriptToken("And", TKID.AND, TKTYPE.LOGICAL));           // And
        AddName(new ScriptToken("Or", TKID.OR, TKTYPE.LOGICAL));             // Or
        AddName(new ScriptToken("Not", TKID.NOT, TKTYPE.LOGICAL));           // Not
        // Mod gets the MULDIV kind, the same kind as "*", "/" and "\".
        AddName(new ScriptToken("Mod", TKID.MOD, TKTYPE.MULDIV));            // Modulo
        // Literals use the two-argument AddName because their Value is not the key. Casting the
        // boxed int -1 to string in the one-argument overload would throw. True stores the int -1
        // and False stores 0, both as LIT tokens with id BOOL.
        AddName("True", new ScriptToken(-1, TKID.BOOL));                     // True
        AddName("False", new ScriptToken(0, TKID.BOOL));                     // False
        // A null Value cannot serve as a dictionary key, so the name is passed separately. Nothing
        // and Null map to equal tokens.
        AddName("Nothing", new ScriptToken(null, TKID.NULL));                // Nothing
        AddName("Null", new ScriptToken(null, TKID.NULL));                   // Null

        // built-in functions
        AddName(new ScriptToken("Abs", TKID.ABS, TKTYPE.BUILTIN, 1));               // Abs
        // For built-ins, a single count fixes both the minimum and the maximum. For example, Acos
        // stores MinArgCount = MaxArgCount = 1.
        AddName(new ScriptToken("Acos", TKID.ACOS, TKTYPE.BUILTIN, 1));             // Acos
        AddName(new ScriptToken("Asc", TKID.ASC, TKTYPE.BUILTIN, 1));               // Asc
        AddName(new ScriptToken("Asin", TKID.ASIN, TKTYPE.BUILTIN, 1));             // Asin
        AddName(new ScriptToken("Atn", TKID.ATN, TKTYPE.BUILTIN, 1));               // Atn
        AddName(new ScriptToken("CBool", TKID.CBOOL, TKTYPE.BUILTIN, 1));           // CBool
        AddName(new ScriptToken("CByte", TKID.CBYTE, TKTYPE.BUILTIN, 1));           // CByte
        AddName(new ScriptToken("CCur", TKID.CCUR, TKTYPE.BUILTIN, 1));             // CCur
        AddName(new ScriptToken("CDate", TKID.CDATE, TKTYPE.BUILTIN, 1));           // CDate
        AddName(new ScriptToken("CDbl", TKID.CDBL, TKTYPE.BUILTIN, 1));             // CDbl
        AddName(new ScriptToken("Chr", TKID.CHR, TKTYPE.BUILTIN, 1));               // Chr
        AddName(new ScriptToken("CInt", TKID.CINT, TKTYPE.BUILTIN, 1));             // CInt
        AddName(new ScriptToken("CLng", TKID.CLNG, TKTYPE.BUILTIN, 1));             // CLng
        AddName(new ScriptToken("Cos", TKID.COS, TKTYPE.BUILTIN, 1));               // Cos
        AddName(new ScriptToken("CSng", TKID.CSNG, TKTYPE.BUILTIN, 1));             // CSng
        AddName(new ScriptToken("CStr", TKID.CSTR, TKTYPE.BUILTIN, 1));             // CStr
        // Date takes no arguments, so both counts are 0.
        AddName(new ScriptToken("Date", TKID.DATE, TKTYPE.BUILTIN, 0));             // Date
        AddName(new ScriptToken("DateAdd", TKID.DATEADD, TKTYPE.BUILTIN, 3));       // DateAdd
        // The five-argument constructor gives a range: DateDiff accepts from 3 up to 5 arguments.
        AddName(new ScriptToken("DateDiff", TKID.DATEDIFF, TKTYPE.BUILTIN, 3, 5));  // DateDiff
        AddName(new ScriptToken("DatePart", TKID.DATEPART, TKTYPE.BUILTIN, 2, 4));  // DatePart
        AddName(new ScriptToken("DateSerial", TKID.DATESERIAL, TKTYPE.BUILTIN, 3)); // DateSerial
        AddName(new ScriptToken("DateValue", TKID.DATEVALUE, TKTYPE.BUILTIN, 1));   // DateValue
        AddName(new ScriptToken("Day", TKID.DAY, TKTYPE.BUILTIN, 1));               // Day
        AddName(new ScriptToken("Exp", TKID.EXP, TKTYPE.BUILTIN, 1));               // Exp
        AddName(new ScriptToken("Fix", TKID.FIX, TKTYPE.BUILTIN, 1));               // Fix
        AddName(new ScriptToken("Format", TKID.FORMAT, TKTYPE.BUILTIN, 1, 4));      // Format
        AddName(new ScriptToken("FormatCurrency", TKID.FORMATCURRENCY, TKTYPE.BUILTIN, 1, 5)); // FormatCurrency
        AddName(new ScriptToken("FormatDateTime", TKID.FORMATDATETIME, TKTYPE.BUILTIN, 1, 2)); // FormatDateTime
        AddName(new ScriptToken("FormatNumber", TKID.FORMATNUMBER, TKTYPE.BUILTIN, 1, 5));  // FormatNumber
        AddName(new ScriptToken("FormatPercent", TKID.FORMATPERCENT, TKTYPE.BUILTIN, 1, 5)); // FormatPercent
        AddName(new ScriptToken("Hex", TKID.HEX, TKTYPE.BUILTIN, 1));               // Hex
        AddName(new ScriptToken("Hour", TKID.HOUR, TKTYPE.BUILTIN, 1));             // Hour
        AddName(new ScriptToken("Iif", TKID.IIF, TKTYPE.BUILTIN, 3));               // Iif
        AddName(new ScriptToken("InputBox", TKID.INPUTBOX, TKTYPE.BUILTIN, 1, 5));  // Inputbox
        AddName(new ScriptToken("InStr", TKID.INSTR, TKTYPE.BUILTIN, 2, 4));        // InStr
        AddName(new ScriptToken("InStrRev", TKID.INSTRREV, TKTYPE.BUILTIN, 2, 4)); // InstrRev
        AddName(new ScriptToken("Int", TKID.INT, TKTYPE.BUILTIN, 1));               // Int
        AddName(new ScriptToken("IsDate", TKID.ISDATE, TKTYPE.BUILTIN, 1));         // IsDate
        AddName(new ScriptToken("IsEmpty", TKID.ISEMPTY, TKTYPE.BUILTIN, 1));       // IsEmpty
        AddName(new ScriptToken("IsNull", TKID.ISNULL, TKTYPE.BUILTIN, 1));         // IsNull
        AddName(new ScriptToken("IsNumeric", TKID.ISNUMERIC, TKTYPE.BUILTIN, 1));   // IsNumeric
        AddName(new ScriptToken("IsObject", TKID.ISOBJECT, TKTYPE.BUILTIN, 1));     // IsObject
        AddName(new ScriptToken("LCase", TKID.LCASE, TKTYPE.BUILTIN, 1));           // LCase
        AddName(new ScriptToken("Left", TKID.LEFT, TKTYPE.BUILTIN, 2));             // Left
        AddName(new ScriptToken("Len", TKID.LEN, TKTYPE.BUILTIN, 1));               // Len
        AddName(new ScriptToken("Log", TKID.LOG, TKTYPE.BUILTIN, 1));               // Log
        AddName(new ScriptToken("LTrim", TKID.LTRIM, TKTYPE.BUILTIN, 1));           // LTrim
        AddName(new ScriptToken("Mid", TKID.MID, TKTYPE.BUILTIN, 2, 3));            // Mid
        AddName(new ScriptToken("Minute", TKID.MINUTE, TKTYPE.BUILTIN, 1));         // Minute
        AddName(new ScriptToken("Month", TKID.MONTH, TKTYPE.BUILTIN, 1));           // Month
        AddName(new ScriptToken("MonthName", TKID.MONTHNAME, TKTYPE.BUILTIN, 1, 2)); // MonthName
        AddName(new ScriptToken("MsgBox", TKID.MSGBOX, TKTYPE.BUILTIN, 1, 3));      // MsgBox
        AddName(new ScriptToken("Now", TKID.NOW, TKTYPE.BUILTIN, 0));               // Now
        AddName(new ScriptToken("Oct", TKID.OCT, TKTYPE.BUILTIN, 1));               // Oct
        AddName(new ScriptToken("Pi", TKID.PI, TKTYPE.BUILTIN, 0));                 // PI
        AddName(new ScriptToken("Replace", TKID.REPLACE, TKTYPE.BUILTIN, 3, 6));    // Replace
        AddName(new ScriptToken("RGB", TKID.RGB, TKTYPE.BUILTIN, 3));               // RGB
        // ARGB accepts anywhere from 1 to 4 arguments, unlike RGB's fixed 3.
        AddName(new ScriptToken("ARGB", TKID.ARGB, TKTYPE.BUILTIN, 1, 4));           // ARGB
        AddName(new ScriptToken("Right", TKID.RIGHT, TKTYPE.BUILTIN, 2));           // Right
        // Rnd accepts 0 or 1 argument.
        AddName(new ScriptToken("Rnd", TKID.RND, TKTYPE.BUILTIN, 0, 1));            // Rnd
        AddName(new ScriptToken("Round", TKID.ROUND, TKTYPE.BUILTIN, 1, 2));        // Round
        AddName(new ScriptToken("RTrim", TKID.RTRIM, TKTYPE.BUILTIN, 1));           // RTrim
        AddName(new ScriptToken("Second", TKID.SECOND, TKTYPE.BUILTIN, 1));         // Second
        AddName(new ScriptToken("Sgn", TKID.SGN, TKTYPE.BUILTIN, 1));               // Sgn
        AddName(new ScriptToken("Sin", TKID.SIN, TKTYPE.BUILTIN, 1));               // Sin
        AddName(new ScriptToken("Sign", TKID.SIGN, TKTYPE.BUILTIN, 1));               // Sign
        AddName(new ScriptToken("Space", TKID.SPACE, TKTYPE.BUILTIN, 1));           // Space
        AddName(new ScriptToken("Sqr", TKID.SQR, TKTYPE.BUILTIN, 1));               // Sqr
        AddName(new ScriptToken("StrComp", TKID.STRCOMP, TKTYPE.BUILTIN, 2, 3));    // StrComp
        AddName(new ScriptToken("String", TKID.STRING, TKTYPE.BUILTIN, 2));         // String
        AddName(new ScriptToken("Tan", TKID.TAN, TKTYPE.BUILTIN, 1));               // Tan
        AddName(new ScriptToken("Time", TKID.TIME, TKTYPE.BUILTIN, 0));             // Time
        AddName(new ScriptToken("Timer", TKID.TIMER, TKTYPE.BUILTIN, 0));           // Timer
        AddName(new ScriptToken("TimeSerial", TKID.TIMESERIAL, TKTYPE.BUILTIN, 3)); // TimeSerial
        AddName(new ScriptToken("TimeValue", TKID.TIMEVALUE, TKTYPE.BUILTIN, 1));   // TimeValue
        AddName(new ScriptToken("Trim", TKID.TRIM, TKTYPE.BUILTIN, 1));             // Trim
        AddName(new ScriptToken("TypeName", TKID.TYPENAME, TKTYPE.BUILTIN, 1));     // TypeName
        AddName(new ScriptToken("UCase", TKID.UCASE, TKTYPE.BUILTIN, 1));           // UCase
        AddName(new ScriptToken("VarType", TKID.VARTYPE, TKTYPE.BUILTIN, 1));       // VarType
        AddName(new ScriptToken("WeekDay", TKID.WEEKDAY, TKTYPE.BUILTIN, 1, 2));    // WeekDay
        AddName(new ScriptToken("WeekDayName", TKID.WEEKDAYNAME, TKTYPE.BUILTIN, 1, 3));  // WeekDayName
        AddName(new ScriptToken("Year", TKID.YEAR, TKTYPE.BUILTIN, 1));             // Year

        // invariant cultural functions
        AddName(new ScriptToken("CBoolInvariant", TKID.CBOOLINVARIANT, TKTYPE.BUILTIN, 1)); // CBool
        // Each Invariant conversion has its own TKID, separate from the plain CBool through CStr
        // entries, and each takes exactly one argument.
        AddName(new ScriptToken("CByteInvariant", TKID.CBYTEINVARIANT, TKTYPE.BUILTIN, 1)); // CByte
        AddName(new ScriptToken("CCurInvariant", TKID.CCURINVARIANT, TKTYPE.BUILTIN, 1)); // CCur
        AddName(new ScriptToken("CDateInvariant", TKID.CDATEINVARIANT, TKTYPE.BUILTIN, 1)); // CDate
        AddName(new ScriptToken("CDblInvariant", TKID.CDBLINVARIANT, TKTYPE.BUILTIN, 1)); // CDbl
        AddName(new ScriptToken("CIntInvariant", TKID.CINTINVARIANT, TKTYPE.BUILTIN, 1)); // CInt
        AddName(new ScriptToken("CLngInvariant", TKID.CLNGINVARIANT, TKTYPE.BUILTIN, 1)); // CLng
        AddName(new ScriptToken("CSngInvariant", TKID.CSNGINVARIANT, TKTYPE.BUILTIN, 1)); // CSng
        AddName(new ScriptToken("CStrInvariant", TKID.CSTRINVARIANT, TKTYPE.BUILTIN, 1)); // CStr

        // comparison functions
        AddName(new ScriptToken("Like", TKID.LIKE, TKTYPE.BUILTIN, 2));             // Like

        // containment functions
        AddName(new ScriptToken("In", TKID.IN, TKTYPE.BUILTIN, 2, -1));         // Contained In

        // other
        AddName(new ScriptToken("DateFromTicks", TKID.DATEFROMTICKS, TKTYPE.BUILTIN, 1)); // DateFromTicks

        // keywords
        AddName(new ScriptToken("If", TKID.IF, TKTYPE.STATEMENT));           // If
        // Statement keywords use the three-argument constructor, so their argument counts stay 0.
        AddName(new ScriptToken("Then", TKID.THEN, TKTYPE.STATEMENT));       // Then
        AddName(new ScriptToken("Else", TKID.ELSE, TKTYPE.STATEMENT));       // Else
        AddName(new ScriptToken("ElseIf", TKID.ELSEIF, TKTYPE.STATEMENT));   // ElseIf
        AddName(new ScriptToken("Endif", TKID.ENDIF, TKTYPE.STATEMENT));     // Endif
        AddName(new ScriptToken("For", TKID.FOR, TKTYPE.STATEMENT));         // For
        AddName(new ScriptToken("To", TKID.TO, TKTYPE.STATEMENT));           // To
        AddName(new ScriptToken("Next", TKID.NEXT, TKTYPE.STATEMENT));       // Next
        AddName(new ScriptToken("Step", TKID.STEP, TKTYPE.STATEMENT));       // Step
        AddName(new ScriptToken("While", TKID.WHILE, TKTYPE.STATEMENT));     // While
        AddName(new ScriptToken("Wend", TKID.WEND, TKTYPE.STATEMENT));       // Wend
        AddName(new ScriptToken("Const", TKID.CONST, TKTYPE.STATEMENT));     // Const
        AddName(new ScriptToken("Dim", TKID.DIM, TKTYPE.STATEMENT));         // Dim
        AddName(new ScriptToken("Redim", TKID.REDIM, TKTYPE.STATEMENT));     // ReDim
        AddName(new ScriptToken("Sub", TKID.SUB, TKTYPE.STATEMENT));         // Sub
        // This key contains a space, and the comparer only ignores case. A lookup matches only
        // when it is given "End Sub" with exactly one space between the words.
        AddName(new ScriptToken("End Sub", TKID.ENDSUB, TKTYPE.STATEMENT));         // End Sub
        AddName(new ScriptToken("Function", TKID.FUNCTION, TKTYPE.STATEMENT));         // Function
        // The same single-space rule applies to "End Function".
        AddName(new ScriptToken("End Function", TKID.ENDFUNCTION, TKTYPE.STATEMENT));         // End Function
        AddName(new ScriptToken("As", TKID.AS, TKTYPE.STATEMENT));   // As
        AddName(new ScriptToken("Call", TKID.CALL, TKTYPE.STATEMENT));   // Call
        AddName(new ScriptToken("ByRef", TKID.BYREF, TKTYPE.STATEMENT));   // ByRef
        AddName(new ScriptToken("ByVal", TKID.BYVAL, TKTYPE.STATEMENT));   // ByVal
    }

    // ** static
    #region ** static
    private static void AddOperator(ScriptToken token)
    {
        // The key comes from the token itself, so Value must be a non-null string. A token built
        // with the char constructor would fail this cast.
        Operators.Add((string)token.Value, token);
    }
    private static void AddName(ScriptToken token)
    {
        // Suits only tokens whose Value is a non-null string name; literal tokens use the overload
        // below.
        AddName((string)token.Value, token);
    }
    private static void AddName(string value, ScriptToken token)
    {
        // Add throws ArgumentException if the key already exists under any casing, because the
        // comparer is OrdinalIgnoreCase.
        Keywords.Add(value, token);
    }
    #endregion

    // ** object model
    #region ** object models

    // construction
    internal ScriptToken(char value, TKID id, TKTYPE type)
    {
        // Value holds a boxed char here, not a string, so this token cannot be registered through
        // AddOperator or the one-argument AddName, which both cast Value to string.
        this.TokenId = id;
        this.TokenKind = type;
        this.Value = value;
        // Every field of the struct is assigned before the constructor returns; a non-function
        // token gets zero for both counts.
        MinArgCount = MaxArgCount = 0;
    }
    internal ScriptToken(string value, TKID id, TKTYPE type)
    {
        this.TokenId = id;
        this.TokenKind = type;
        this.Value = value;
        MinArgCount = MaxArgCount = 0;
    }
    internal ScriptToken(string value, TKID id, TKTYPE type, int args)
    {
        this.TokenId = id;
        this.TokenKind = type;
        this.Value = value;
        // One count sets both bounds, so the function takes exactly that many arguments.
        MinArgCount = MaxArgCount = args;
    }
    internal ScriptToken(string value, TKID id, TKTYPE type, int minArgs, int maxArgs)
    {
        this.TokenId = id;
        this.TokenKind = type;
        this.Value = value;
        // Both bounds are stored exactly as given. For example, DateDiff stores 3 and 5, and In
        // stores 2 and -1.
        this.MinArgCount = minArgs;
        this.MaxArgCount = maxArgs;
    }
    internal ScriptToken(object value, TKID id)
    {
        this.TokenId = id;
        // The kind is always LIT on this path; True, False, Nothing and Null are built with it.
        this.TokenKind = TKTYPE.LIT;
        this.Value = value;
        MinArgCount = MaxArgCount = 0;
    }

    // debugging
    public override string ToString()
    {
        // The label joins kind and id, so the Abs entry prints as "BUILTIN.ABS".
        var s = TokenKind.ToString() + "." + TokenId.ToString();
        // Only LIT and USER tokens append their value; for example, the True entry prints
        // "LIT.BOOL (-1)".
        if (TokenKind == TKTYPE.LIT || TokenKind == TKTYPE.USER)
        {
            s += " (" + Value.ToString() + ")";
        }
        return s;
    }

    // known operators (lookup table)
    public static readonly Dictionary<string, ScriptToken> Operators;
    /// <summary>
    /// Holds every named token: word operators, literal names, built-in functions and statement
    /// keywords. The readonly modifier fixes the dictionary reference, but not its contents.
    /// </summary>
    public static readonly Dictionary<string, ScriptToken> Keywords;
    #endregion

    #region ** fields

    // arguments
    internal TKID TokenId;       // token type as enum
    /// <summary>
    /// Groups tokens into broader classes such as ADDSUB, MULDIV, COMPARE, BUILTIN or STATEMENT;
    /// several ids can share one kind.
    /// </summary>
    internal TKTYPE TokenKind;   // token type as enum
    /// <summary>
    /// Holds the symbol text for operators, the name for keywords and built-ins, and the literal
    /// for LIT tokens. It is null for Nothing and Null.
    /// </summary>
    internal object Value;  // literal value
    /// <summary>
    /// This is 0 for every token that is not a built-in function.
    /// </summary>
    internal int MinArgCount;       // for functions: min # expected arguments
    /// <summary>
    /// This equals MinArgCount when the arity is fixed; In stores -1 here.
    /// </summary>
    internal int MaxArgCount;       // for functions: max # expected arguments
    #endregion
}
