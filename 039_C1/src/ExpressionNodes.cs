using System;
using System.Collections;
using System.Globalization;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.ScriptEngine;

/// <summary>
/// Applies a prefix operator (+, - or NOT) to a single child node.
/// </summary>
internal class UnaryNode : ScriptNode {
    internal ScriptNode operand;
    internal UnaryNode(ScriptEvaluator evaluator, ScriptToken scriptToken, ScriptNode node) : base(evaluator, scriptToken) {
        operand = node;
    }
    /// <summary>
    /// Hands the evaluator to the operand before storing it here, so the whole subtree is ready
    /// before Evaluate runs.
    /// </summary>
    public override void SetContext(object data, ScriptEvaluator evaluator) {
        operand.SetContext(data, evaluator);
        base.SetContext(data, evaluator);
    }
    /// <summary>
    /// The operand is evaluated before the token is inspected, so an unsupported operator still
    /// evaluates its child first and then throws.
    /// </summary>
    public override object Evaluate() {
        object obj = operand.Evaluate();
        switch(token.TokenId) {
            case TKID.ADD: {
                // Unary plus does more than pass the value through: it forces numeric conversion,
                // so a numeric text operand comes back as a double.
                return context.ToDouble(obj);
            }
            case TKID.SUBTRACT: {
                return -context.ToDouble(obj);
            }
            // A real bool gets a logical negation, while any other value is truncated to int and
            // bitwise complemented. With the -1/0 truth convention this still works as a logical
            // NOT: ~(-1) is 0 and ~0 is -1. A value such as 5 gives ~5 = -6.
            case TKID.NOT: {
                if(obj is bool) {
                    return !(bool)obj;
                }
                return ~(int)context.ToDouble(obj);
            } default: {
                throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
            }
        }
    }
}
/// <summary>
/// A constant node for true, returned in the -1 form that the comparison and conversion code in
/// this file also uses.
/// </summary>
internal class TrueNode : ScriptNode {
    internal TrueNode(ScriptEvaluator evaluator) : base(evaluator) {
    }
    public override object Evaluate() {
        return -1;
    }
}
/// <summary>
/// Applies an infix operator to two child nodes. Both children are always evaluated before the
/// operator is looked at, so AND and OR never short-circuit.
/// </summary>
internal class BinaryNode : ScriptNode {
    internal ScriptNode left;
    internal ScriptNode right;
    internal BinaryNode(ScriptEvaluator evaluator, ScriptToken scriptToken, ScriptNode leftNode, ScriptNode rightNode) : base(evaluator, scriptToken) {
        left = leftNode;
        right = rightNode;
    }
    /// <summary>
    /// Turns one side of a concatenation into text. Null and DBNull become empty strings, so they
    /// drop out of the result. DateTime values are rendered with the "Short Date" format in the
    /// node's culture. Everything else goes through the evaluator's ToText.
    /// </summary>
    private string FormatOperand(object value) {
        if(value == null || value == DBNull.Value) {
            return string.Empty;
        }
        if(!(value is DateTime)) {
            return (context.ToText(value));
        }
        return (C1.WPF.Document.Utils.FormatValueC1Report("Short Date", Culture, value));
    }
    /// <summary>
    /// Maps the sign of a comparison (negative, zero or positive) onto the -1/0 truth value for the
    /// given operator. For example, LT with sign -1 yields -1 (true), and with sign 0 yields 0
    /// (false). Only the six comparison tokens are accepted; any other token throws.
    /// </summary>
    private int CompareResult(TKID tokenId, int sign) {
        switch(tokenId) {
            case TKID.GT: {
                if(sign <= 0) {
                    return 0;
                }
                return -1;
            }
            case TKID.LT: {
                if(sign >= 0) {
                    return 0;
                }
                return -1;
            }
            case TKID.GE: {
                if(sign < 0) {
                    return 0;
                }
                return -1;
            }
            case TKID.LE: {
                if(sign > 0) {
                    return 0;
                }
                return -1;
            }
            case TKID.EQ: {
                if(sign != 0) {
                    return 0;
                }
                return -1;
            }
            case TKID.NE: {
                if(sign == 0) {
                    return 0;
                }
                return -1;
            } default: {
                throw new Exception(Strings.ScriptEngineExceptionBadToken);
            }
        }
    }
    /// <summary>
    /// Both children receive the evaluator before this node stores it, matching the order used by
    /// UnaryNode and FunctionNode.
    /// </summary>
    public override void SetContext(object data, ScriptEvaluator evaluator) {
        left.SetContext(data, evaluator);
        right.SetContext(data, evaluator);
        base.SetContext(data, evaluator);
    }
    public override object Evaluate() {
        object leftValue = left.Evaluate();
        object rightValue = right.Evaluate();
        TKID tokenId = token.TokenId;
        switch(tokenId) {
            // Operands are converted to int and combined bitwise, so -1 AND 0 is 0 and -1 OR 0 is
            // -1. With other integers the result is a bit mask, not a truth value; for example, 6
            // AND 3 gives 2.
            case TKID.AND: {
                return this.context.ToInt(leftValue) & this.context.ToInt(rightValue);
            }
            case TKID.OR: {
                return this.context.ToInt(leftValue) | this.context.ToInt(rightValue);
            }
            case TKID.GT:
            case TKID.LT:
            case TKID.GE:
            case TKID.LE:
            case TKID.EQ:
            case TKID.NE: {
                double leftNumber;
                double rightNumber;
                // When both sides convert to double, the sign of their difference decides the
                // result. For example, 3 < 5 gives Math.Sign(-2) = -1, and CompareResult turns
                // that into -1 (true). When either side does not convert, the evaluator's general
                // Compare is used instead, so non-numeric values such as strings or dates are
                // still ordered.
                if(this.context.TryGetDouble(leftValue, false, out leftNumber) && this.context.TryGetDouble(rightValue, false, out rightNumber)) {
                    return CompareResult(this.token.TokenId, Math.Sign(leftNumber - rightNumber));
                }
                return CompareResult(token.TokenId, this.context.Compare(leftValue, rightValue));
            }
            case TKID.ADD: {
                ReportScriptContext reportContext = this.context.Host as ReportScriptContext;
                if(reportContext != null && reportContext.Report.BehaviorOptions.AddOperatorAsInC1Report) {
                    if(leftValue is string || rightValue is string) {
                        if(leftValue == null) {
                            leftValue = string.Empty;
                        }
                        if(rightValue == null) {
                            rightValue = string.Empty;
                        }
                        return FormatOperand(leftValue) + FormatOperand(rightValue);
                    }
                    return this.context.ToDouble(leftValue) + this.context.ToDouble(rightValue);
                }
                double leftNumber;
                double rightNumber;
                // Without that option, + adds when both sides convert to double, and otherwise
                // joins the text of both operands.
                if(this.context.TryGetDouble(leftValue, false, out leftNumber) && this.context.TryGetDouble(rightValue, false, out rightNumber)) {
                    return leftNumber + rightNumber;
                }
                return FormatOperand(leftValue) + FormatOperand(rightValue);
            }
            case TKID.SUBTRACT: {
                return this.context.ToDouble(leftValue) - this.context.ToDouble(rightValue);
            }
            case TKID.CONCAT: {
                // The concatenation operator always produces text, even when both operands are
                // numbers.
                return FormatOperand(leftValue) + FormatOperand(rightValue);
            }
            case TKID.MUL: {
                return this.context.ToDouble(leftValue) * this.context.ToDouble(rightValue);
            }
            case TKID.DIV: {
                return this.context.ToDouble(leftValue) / this.context.ToDouble(rightValue);
            }
            case TKID.DIVINT: {
                // The quotient is truncated toward zero by the int cast and returned as a double.
                // For example, 7 / 2 = 3.5 gives 3, and -7 / 2 = -3.5 gives -3.
                return (double)((int)(this.context.ToDouble(leftValue) / this.context.ToDouble(rightValue)));
            }
            case TKID.MOD: {
                // The floating remainder is truncated to an integer, so 7.5 MOD 2 = 1.5 yields 1.
                // The sign follows the left operand, as with C# %: -7 MOD 2 gives -1.
                return (double)((int)(this.context.ToDouble(leftValue) % this.context.ToDouble(rightValue)));
            }
            case TKID.POW: {
                return Math.Pow(this.context.ToDouble(leftValue), this.context.ToDouble(rightValue));
            } default: {
                throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
            }
        }
    }
    /// <summary>
    /// Renders the node fully parenthesised, for example (a+b), with the operator taken from the
    /// token's value.
    /// </summary>
    public override string ToString() {
        return "(" + left.ToString() + token.Value.ToString() + right.ToString() + ")";
    }
}
/// <summary>
/// Calls a built-in function named by its token. Each argument is either a ScriptNode, which is
/// evaluated on demand, or a value that is used as it is.
/// </summary>
internal class FunctionNode : ScriptNode {
    internal ArrayList arguments;
    internal FunctionNode(ScriptEvaluator evaluator, ScriptToken scriptToken, ArrayList argumentList) : base(evaluator, scriptToken) {
        arguments = argumentList;
    }
    /// <summary>
    /// This constructor leaves arguments null, which ArgumentCount reports as zero, so only
    /// functions that accept zero arguments (such as NOW, DATE or RND) can succeed.
    /// </summary>
    internal FunctionNode(ScriptEvaluator evaluator) : base(evaluator) {
    }
    public int ArgumentCount {
        get {
            if(arguments != null) {
                return arguments.Count;
            }
            return 0;
        }
    }
    /// <summary>
    /// A node argument is evaluated anew on every call, so reading the same index twice evaluates
    /// its subtree twice. Non-node entries are returned unchanged.
    /// </summary>
    public object GetArgument(int index) {
        object obj = arguments[index];
        ScriptNode node = obj as ScriptNode;
        if(node != null) {
            return node.Evaluate();
        }
        return obj;
    }
    public string GetString(int index) {
        return this.context.ToText(GetArgument(index));
    }
    public DateTime GetDateTime(int index) {
        return this.context.ToDate(GetArgument(index));
    }
    public double GetDouble(int index) {
        return this.context.ToDouble(GetArgument(index));
    }
    /// <summary>
    /// Returns a double when the argument can be converted (passing true to TryGetDouble), and
    /// otherwise returns the argument unchanged, so the formatting functions still receive
    /// non-numeric input.
    /// </summary>
    public object GetNumeric(int index) {
        object argument = GetArgument(index);
        double number;
        if(this.context.TryGetDouble(argument, true, out number)) {
            return number;
        }
        return argument;
    }
    public int GetInteger(int index) {
        return this.context.ToInt(GetArgument(index));
    }
    /// <summary>
    /// Only node arguments receive the evaluator; stored values need none. The children are updated
    /// before this node's own context is set.
    /// </summary>
    public override void SetContext(object data, ScriptEvaluator evaluator) {
        if(arguments != null) {
            for(int i = 0; i < arguments.Count; i++) {
                object obj = arguments[i];
                ScriptNode node = obj as ScriptNode;
                if(node != null) {
                    node.SetContext(data, evaluator);
                }
            }
        }
        base.SetContext(data, evaluator);
    }
    /// <summary>
    /// Each case converts its arguments through the typed getters and delegates to Math, the
    /// VisualBasic runtime or the report helpers. Cases with optional arguments test ArgumentCount.
    /// An unsupported count breaks out of the switch, and so does an unknown token; both reach the
    /// bad-expression exception at the end.
    /// </summary>
    public override object Evaluate() {
        TKID tokenId = token.TokenId;
        object obj;
        string input;
        string pattern;
        switch(tokenId) {
            case TKID.ABS: {
                return Math.Abs(GetDouble(0));
            }
            case TKID.ACOS: {
                return Math.Acos(GetDouble(0));
            }
            case TKID.ASC: {
                string source = GetString(0);
                // An empty or null string has no first character, so it is rejected before
                // indexing.
                if(string.IsNullOrEmpty(source)) {
                    throw new ArgumentException(Strings.ScriptEngineExceptionNonEmptyStringExpected);
                }
                return VisualBasicFormat._Asc(source[0]);
            }
            case TKID.ASIN: {
                return Math.Asin(GetDouble(0));
            }
            case TKID.ATN: {
                return Math.Atan(GetDouble(0));
            }
            case TKID.CBOOL: {
                // Any non-zero number becomes -1 and zero becomes 0, so 0.5 converts to true.
                return GetDouble(0) == 0 ? 0 : -1;
            }
            case TKID.CBYTE: {
                // These casts truncate toward zero rather than rounding, so CBYTE(2.9) gives 2 and
                // CLNG(-2.9) gives -2.
                return (byte)GetDouble(0);
            }
            case TKID.CCUR: {
                return GetDouble(0);
            }
            case TKID.CDATE: {
                return GetDateTime(0);
            }
            case TKID.CDBL: {
                return GetDouble(0);
            }
            case TKID.CINT: {
                return GetInteger(0);
            }
            case TKID.CLNG: {
                return (long)GetDouble(0);
            }
            case TKID.CSNG: {
                return GetDouble(0);
            }
            case TKID.CSTR: {
                return GetString(0);
            }
            case TKID.COS: {
                return Math.Cos(GetDouble(0));
            }
            case TKID.CHR: {
                return VisualBasicFormat._Chr(GetInteger(0));
            }
            case TKID.DATE: {
                return DateTime.Now.Date;
            }
            case TKID.DATEADD: {
                return DateFunctions._DateAdd(GetString(0), GetDouble(1), GetArgument(2), this.context.Culture);
            }
            case TKID.DATEDIFF: {
                // With three arguments the week-start and first-week settings default to
                // DateInterval.Monday and FirstWeekOfYear.Year. A fourth and a fifth argument
                // replace them as integers cast to those enums.
                if(ArgumentCount == 3) {
                    return DateFunctions._DateDiff(GetString(0), GetArgument(1), GetArgument(2), this.context.Culture, DateFunctions.DateInterval.Monday, DateFunctions.FirstWeekOfYear.Year);
                }
                if(ArgumentCount == 4) {
                    return DateFunctions._DateDiff(GetString(0), GetArgument(1), GetArgument(2), this.context.Culture, (DateFunctions.DateInterval)GetInteger(3), DateFunctions.FirstWeekOfYear.Year);
                }
                if(ArgumentCount == 5) {
                    return DateFunctions._DateDiff(GetString(0), GetArgument(1), GetArgument(2), this.context.Culture, (DateFunctions.DateInterval)GetInteger(3), (DateFunctions.FirstWeekOfYear)GetInteger(4));
                }
                break;
            }
            case TKID.DATEPART: {
                if(ArgumentCount == 2) {
                    return DateFunctions._DatePart(GetString(0), GetArgument(1), this.context.Culture, DateFunctions.DateInterval.Monday, DateFunctions.FirstWeekOfYear.Year);
                }
                if(ArgumentCount == 3) {
                    return DateFunctions._DatePart(GetString(0), GetArgument(1), this.context.Culture, (DateFunctions.DateInterval)GetInteger(2), DateFunctions.FirstWeekOfYear.Year);
                }
                if(ArgumentCount == 4) {
                    return DateFunctions._DatePart(GetString(0), GetArgument(1), this.context.Culture, (DateFunctions.DateInterval)GetInteger(2), (DateFunctions.FirstWeekOfYear)GetInteger(3));
                }
                break;
            }
            case TKID.DATESERIAL: {
                return new DateTime(GetInteger(0), GetInteger(1), GetInteger(2));
            }
            case TKID.DATEFROMTICKS: {
                return new DateTime((long)GetDouble(0));
            }
            case TKID.DATEVALUE: {
                return GetDateTime(0);
            }
            case TKID.DAY: {
                return GetDateTime(0).Day;
            }
            case TKID.EXP: {
                return Math.Exp(GetDouble(0));
            }
            case TKID.FIX: {
                return Microsoft.VisualBasic.Conversion.Fix(GetDouble(0));
            }
            case TKID.FORMAT: {
                // Argument 0 is the value and argument 1 the format string; with one argument an
                // empty format is passed. With three or four arguments only those first two are
                // read.
                if(ArgumentCount == 1) {
                    return C1.WPF.Document.Utils.FormatValueC1Report(string.Empty, this.context.Culture, GetArgument(0));
                }
                if(ArgumentCount == 2) {
                    return C1.WPF.Document.Utils.FormatValueC1Report(GetString(1), this.context.Culture, GetArgument(0));
                }
                if(ArgumentCount == 3) {
                    return C1.WPF.Document.Utils.FormatValueC1Report(GetString(1), this.context.Culture, GetArgument(0));
                }
                if(ArgumentCount == 4) {
                    return C1.WPF.Document.Utils.FormatValueC1Report(GetString(1), this.context.Culture, GetArgument(0));
                }
                break;
            }
            case TKID.FORMATCURRENCY: {
                // For the three Format* number functions, argument 1 is the digit count,
                // defaulting to 0. Arguments 2 to 4 are TriState flags as integers; any that are
                // omitted become UseDefault. GetNumeric lets non-numeric values through to the
                // formatter.
                if(ArgumentCount == 1) {
                    return VisualBasicFormat._FormatCurrency(GetNumeric(0), this.context.Culture, 0, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, 
                        VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._FormatCurrency(GetNumeric(0), this.context.Culture, GetInteger(1), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, 
                        VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._FormatCurrency(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._FormatCurrency(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 5) {
                    return VisualBasicFormat._FormatCurrency(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), (VisualBasicFormat.TriState)GetInteger(4));
                }
                break;
            }
            case TKID.FORMATDATETIME: {
                if(ArgumentCount == 1) {
                    return VisualBasicFormat._FormatDateTime(GetDateTime(0), this.context.Culture, VisualBasicFormat.NamedDateFormat.GeneralDate);
                }
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._FormatDateTime(GetDateTime(0), this.context.Culture, (VisualBasicFormat.NamedDateFormat)GetInteger(1));
                }
                break;
            }
            case TKID.FORMATNUMBER: {
                if(ArgumentCount == 1) {
                    return VisualBasicFormat._FormatNumber(GetNumeric(0), this.context.Culture, 0, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._FormatNumber(GetNumeric(0), this.context.Culture, GetInteger(1), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._FormatNumber(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._FormatNumber(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 5) {
                    return VisualBasicFormat._FormatNumber(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), (VisualBasicFormat.TriState)GetInteger(4));
                }
                break;
            }
            case TKID.FORMATPERCENT: {
                if(ArgumentCount == 1) {
                    return VisualBasicFormat._FormatPercent(GetNumeric(0), this.context.Culture, 0, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._FormatPercent(GetNumeric(0), this.context.Culture, GetInteger(1), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._FormatPercent(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), VisualBasicFormat.TriState.UseDefault, VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._FormatPercent(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), VisualBasicFormat.TriState.UseDefault);
                }
                if(ArgumentCount == 5) {
                    return VisualBasicFormat._FormatPercent(GetNumeric(0), this.context.Culture, GetInteger(1), (VisualBasicFormat.TriState)GetInteger(2), (VisualBasicFormat.TriState)GetInteger(3), (VisualBasicFormat.TriState)GetInteger(4));
                }
                break;
            }
            case TKID.HEX: {
                // The number is truncated to ulong and written as uppercase hexadecimal, so 255
                // gives "FF".
                return ((ulong)GetDouble(0)).ToString("X");
            }
            case TKID.HOUR: {
                return GetDateTime(0).Hour;
            }
            case TKID.IIF: {
                // Only the chosen branch is evaluated, because GetArgument runs a node only when
                // asked. A condition of 0 selects argument 2, and any other integer selects
                // argument 1.
                if(GetInteger(0) == 0) {
                    return GetArgument(2);
                }
                return GetArgument(1);
            }
            case TKID.INPUTBOX: {
                throw new NotSupportedException();
            }
            case TKID.INSTR: {
                // With two arguments no start position is passed. With three or four arguments,
                // argument 0 is the start and the strings shift to positions 1 and 2.
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._InStr(GetString(0), GetString(1), this.context.Culture, VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._InStr(GetInteger(0), GetString(1), GetString(2), this.context.Culture, VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._InStr(GetInteger(0), GetString(1), GetString(2), this.context.Culture, (VisualBasicFormat.CompareMethod)GetInteger(3));
                }
                break;
            }
            case TKID.INSTRREV: {
                if(ArgumentCount == 2) {
                    // An omitted start is passed as -1, and an omitted compare mode as
                    // BinaryCompare.
                    return VisualBasicFormat._InStrRev(GetString(0), GetString(1), this.context.Culture, -1, VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._InStrRev(GetString(0), GetString(1), this.context.Culture, GetInteger(2), VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._InStrRev(GetString(0), GetString(1), this.context.Culture, GetInteger(2), (VisualBasicFormat.CompareMethod)GetInteger(3));
                }
                break;
            }
            case TKID.INT: {
                return Math.Floor(GetDouble(0));
            }
            case TKID.ISDATE: {
                DateTime dateTime;
                // The is-checks return -1 for true and 0 for false. ISEMPTY and ISNULL apply the
                // same Utils.IsNull test.
                return this.context.TryGetDate(GetArgument(0), out dateTime) ? -1 : 0;
            }
            case TKID.ISEMPTY: {
                return C1.WPF.Document.Utils.IsNull(GetArgument(0)) ? -1 : 0;
            }
            case TKID.ISNULL: {
                return C1.WPF.Document.Utils.IsNull(GetArgument(0)) ? -1 : 0;
            }
            case TKID.ISNUMERIC: {
                double number;
                return this.context.TryGetDouble(GetArgument(0), false, out number) ? -1 : 0;
            }
            case TKID.ISOBJECT: {
                // Any value that is not a ValueType counts as an object, including null, because
                // null is ValueType is false.
                return !(GetArgument(0) is ValueType) ? -1 : 0;
            }
            case TKID.LCASE: {
                return GetString(0).ToLower(this.context.Culture);
            }
            case TKID.LEFT: {
                return VisualBasicFormat._Left(GetString(0), GetInteger(1));
            }
            case TKID.LEN: {
                return GetString(0).Length;
            }
            case TKID.LOG: {
                return Math.Log(GetDouble(0));
            }
            case TKID.LTRIM: {
                // An empty char array makes TrimStart and TrimEnd remove whitespace.
                return GetString(0).TrimStart(new char[0]);
            }
            case TKID.MID: {
                if(ArgumentCount == 2) {
                    return VisualBasicFormat._Mid(GetString(0), GetInteger(1));
                }
                if(ArgumentCount == 3) {
                    return VisualBasicFormat._Mid(GetString(0), GetInteger(1), GetInteger(2));
                }
                break;
            }
            case TKID.MINUTE: {
                return GetDateTime(0).Minute;
            }
            case TKID.MONTH: {
                return GetDateTime(0).Month;
            }
            case TKID.MONTHNAME: {
                if(ArgumentCount == 1) {
                    return this.context.Culture.DateTimeFormat.GetMonthName(GetInteger(0));
                }
                if(ArgumentCount == 2) {
                    // A non-zero second argument selects the abbreviated month name; the month
                    // number comes from argument 0.
                    if(GetDouble(1) != 0) {
                        return this.context.Culture.DateTimeFormat.GetAbbreviatedMonthName(GetInteger(0));
                    }
                    return this.context.Culture.DateTimeFormat.GetMonthName(GetInteger(0));
                }
                break;
            }
            case TKID.MSGBOX: {
                throw new NotSupportedException();
            }
            case TKID.NOW: {
                return DateTime.Now;
            }
            case TKID.OCT: {
                return Microsoft.VisualBasic.Conversion.Oct((ulong)GetDouble(0));
            }
            case TKID.PI: {
                return 3.1415926535897931;
            }
            case TKID.REPLACE: {
                if(ArgumentCount == 3) {
                    // Optional arguments default to start 1, count -1 and BinaryCompare; arguments
                    // 3 to 5 replace them in that order.
                    return VisualBasicFormat._Replace(GetString(0), GetString(1), GetString(2), this.context.Culture, 1, -1, VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 4) {
                    return VisualBasicFormat._Replace(GetString(0), GetString(1), GetString(2), this.context.Culture, GetInteger(3), -1, VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 5) {
                    return VisualBasicFormat._Replace(GetString(0), GetString(1), GetString(2), this.context.Culture, GetInteger(3), GetInteger(4), VisualBasicFormat.CompareMethod.BinaryCompare);
                }
                if(ArgumentCount == 6) {
                    return VisualBasicFormat._Replace(GetString(0), GetString(1), GetString(2), this.context.Culture, GetInteger(3), GetInteger(4), (VisualBasicFormat.CompareMethod)GetInteger(5));
                }
                break;
            }
            case TKID.RGB: {
                // Each component is cast to byte, so values above 255 wrap; for example, 256
                // becomes 0.
                return C1.WPF.Document.C1Colors.ToOle((byte)GetInteger(0), (byte)GetInteger(1), (byte)GetInteger(2));
            }
            case TKID.ARGB: {
                // ARGB with one argument returns that integer as it is. With three arguments it
                // behaves like RGB, and with four it uses FromArgb.
                if(ArgumentCount == 1) {
                    return GetInteger(0);
                }
                if(ArgumentCount == 3) {
                    return C1.WPF.Document.C1Colors.ToOle((byte)GetInteger(0), (byte)GetInteger(1), (byte)GetInteger(2));
                }
                if(ArgumentCount == 4) {
                    return C1.WPF.Document.C1Colors.FromArgb((byte)GetInteger(0), (byte)GetInteger(1), (byte)GetInteger(2), (byte)GetInteger(3));
                }
                break;
            }
            case TKID.RIGHT: {
                return VisualBasicFormat._Right(GetString(0), GetInteger(1));
            }
            case TKID.RND: {
                if(ArgumentCount == 0) {
                    return Microsoft.VisualBasic.VBMath.Rnd();
                }
                if(ArgumentCount == 1) {
                    return Microsoft.VisualBasic.VBMath.Rnd((float)GetDouble(0));
                }
                break;
            }
            case TKID.ROUND: {
                if(ArgumentCount == 1) {
                    // Math.Round uses banker's rounding here, so ROUND(2.5) gives 2 and ROUND(3.5)
                    // gives 4.
                    return Math.Round(GetDouble(0), 0);
                }
                if(ArgumentCount == 2) {
                    return Math.Round(GetDouble(0), GetInteger(1));
                }
                break;
            }
            case TKID.RTRIM: {
                return GetString(0).TrimEnd(new char[0]);
            }
            case TKID.SECOND: {
                return GetDateTime(0).Second;
            }
            case TKID.SGN: {
                return Math.Sign(GetDouble(0));
            }
            case TKID.SIGN: {
                return Math.Sign(GetDouble(0));
            }
            case TKID.SIN: {
                return Math.Sin(GetDouble(0));
            }
            case TKID.SPACE: {
                return new String(' ', GetInteger(0));
            }
            case TKID.SQR: {
                return Math.Sqrt(GetDouble(0));
            }
            case TKID.STRCOMP: {
                // The comparison is ordinal with two arguments or when the third argument is 0.
                // Any other third argument switches to the culture's CompareInfo.
                if(ArgumentCount == 2) {
                    return string.Compare(GetString(0), GetString(1), StringComparison.Ordinal);
                }
                if(ArgumentCount == 3) {
                    if(GetInteger(2) == 0) {
                        return string.Compare(GetString(0), GetString(1), StringComparison.Ordinal);
                    }
                    return this.context.Culture.CompareInfo.Compare(GetString(0), GetString(1));
                }
                break;
            }
            case TKID.STRING: {
                // Repeats the first character of argument 1 argument-0 times, so STRING(3, "ab")
                // gives "aaa". An empty string in argument 1 makes the [0] index throw.
                return new string(GetString(1)[0], GetInteger(0));
            }
            case TKID.TAN: {
                return Math.Tan(GetDouble(0));
            }
            case TKID.TIME: {
                return DateTime.Now.TimeOfDay;
            }
            case TKID.TIMER: {
                // A day has 864000000000 ticks of 100 ns. The remainder is the ticks since
                // midnight, and dividing by 10^7 turns them into seconds; 01:00:00.5 gives 3600.5.
                return DateTime.Now.Ticks % 864000000000L / 10000000.0;
            }
            case TKID.TIMESERIAL: {
                return DateFunctions._TimeSerial(GetInteger(0), GetInteger(1), GetInteger(2));
            }
            case TKID.TIMEVALUE: {
                return DateFunctions._TimeValue(GetString(0), this.context.Culture);
            }
            case TKID.TRIM: {
                return GetString(0).Trim();
            }
            case TKID.TYPENAME: {
                // Returns the full runtime type name, such as System.Double. A null argument makes
                // GetType throw a NullReferenceException.
                return GetArgument(0).GetType().ToString();
            }
            case TKID.UCASE: {
                return GetString(0).ToUpper(this.context.Culture);
            }
            case TKID.VARTYPE: {
                // Every TypeCode value has a case, so any non-null argument returns from the inner
                // switch. Only null reaches the final 1, the same code given for DBNull and Empty.
                obj = GetArgument(0);
                if(obj != null) {
                    switch(Type.GetTypeCode(obj.GetType())) {
                        case TypeCode.Int16:
                        case TypeCode.UInt16:
                        case TypeCode.Int32:
                        case TypeCode.UInt32: {
                            return 2;
                        }
                        case TypeCode.Int64:
                        case TypeCode.UInt64: {
                            return 3;
                        }
                        case TypeCode.Boolean: {
                            return 11;
                        }
                        case TypeCode.SByte:
                        case TypeCode.Byte: {
                            return 17;
                        }
                        case TypeCode.Char:
                        case TypeCode.String: {
                            return 8;
                        }
                        case TypeCode.DateTime: {
                            return 7;
                        }
                        case TypeCode.DBNull: {
                            return 1;
                        }
                        case TypeCode.Decimal: {
                            return 6;
                        }
                        case TypeCode.Double: {
                            return 5;
                        }
                        case TypeCode.Single: {
                            return 4;
                        }
                        case TypeCode.Empty: {
                            return 1;
                        }
                        case TypeCode.Object: {
                            return 9;
                        }
                    }
                }
                return 1;
            }
            case TKID.WEEKDAY: {
                if(ArgumentCount == 1) {
                    // The first-day-of-week setting defaults to DateInterval.Monday unless a
                    // second argument supplies it.
                    return DateFunctions._Weekday(GetDateTime(0), this.context.Culture, DateFunctions.DateInterval.Monday);
                }
                if(ArgumentCount == 2) {
                    return DateFunctions._Weekday(GetDateTime(0), this.context.Culture, (DateFunctions.DateInterval)GetInteger(1));
                }
                break;
            }
            case TKID.WEEKDAYNAME: {
                if(ArgumentCount == 1) {
                    return DateFunctions._WeekdayName(GetInteger(0), this.context.Culture, false, DateFunctions.DateInterval.Monday);
                }
                if(ArgumentCount == 2) {
                    // A non-zero second argument passes true for the boolean flag. A third
                    // argument overrides the Monday first day.
                    return DateFunctions._WeekdayName(GetInteger(0), this.context.Culture, !(GetDouble(1) == 0), DateFunctions.DateInterval.Monday);
                }
                if(ArgumentCount == 3) {
                    return DateFunctions._WeekdayName(GetInteger(0), this.context.Culture, !(GetDouble(1) == 0), (DateFunctions.DateInterval)GetInteger(2));
                }
                break;
            }
            case TKID.YEAR: {
                return GetDateTime(0).Year;
            }
            case TKID.CBOOLINVARIANT: {
                object value = GetArgument(0);
                double number;
                // The invariant conversions always parse with InvariantCulture, whatever the
                // context's culture. A value that cannot be converted throws, with its description
                // in the message, instead of being coerced.
                if(!ScriptEvaluator.TryGetDouble(value, CultureInfo.InvariantCulture, true, out number)) {
                    throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotBool, ScriptEvaluator.DescribeValue(value)));
                }
                return number == 0 ? 0 : -1;
            }
            case TKID.CBYTEINVARIANT:
            case TKID.CCURINVARIANT:
            case TKID.CDBLINVARIANT:
            case TKID.CINTINVARIANT:
            case TKID.CLNGINVARIANT:
            case TKID.CSNGINVARIANT: {
                object value = GetArgument(0);
                double number;
                if(!ScriptEvaluator.TryGetDouble(value, CultureInfo.InvariantCulture, true, out number)) {
                    throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotNumber, ScriptEvaluator.DescribeValue(value)));
                }
                // CCUR, CDBL and CSNG fall to the default and return the double unchanged; the
                // other three truncate by casting.
                switch(tokenId) {
                    case TKID.CBYTEINVARIANT: {
                        return (byte)number;
                    }
                    case TKID.CINTINVARIANT: {
                        return (int)number;
                    }
                    case TKID.CLNGINVARIANT: {
                        return (long)number;
                    } default: {
                        return number;
                    }
                }
            }
            case TKID.CDATEINVARIANT: {
                object value = GetArgument(0);
                DateTime dateTime;
                if(!ValueConverter.TryToDateTime(value, CultureInfo.InvariantCulture, out dateTime)) {
                    throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotDateTime, ScriptEvaluator.DescribeValue(value)));
                }
                return dateTime;
            }
            case TKID.CSTRINVARIANT: {
                return ValueConverter.FormatValue(GetArgument(0), CultureInfo.InvariantCulture);
            }
            case TKID.LIKE: {
                input = GetString(0);
                pattern = GetString(1);
                // Only a % at the very start or end is treated as a wildcard; a % anywhere else is
                // compared literally. For example, "%ab" tests EndsWith("ab"). A bare "%" loses
                // its leading %, which leaves an empty pattern, so it matches any input. Unlike
                // the is-functions, LIKE returns a bool.
                bool leadingWildcard = pattern.StartsWith("%");
                if(leadingWildcard) {
                    pattern = pattern.Remove(0, 1);
                }
                bool trailingWildcard = pattern.EndsWith("%");
                if(trailingWildcard) {
                    pattern = pattern.Remove(pattern.Length - 1, 1);
                }
                if(leadingWildcard && trailingWildcard) {
                    return input.Contains(pattern);
                }
                if(leadingWildcard) {
                    return input.EndsWith(pattern);
                }
                if(trailingWildcard) {
                    return input.StartsWith(pattern);
                }
                return pattern == input;
            }
            case TKID.IN: {
                object value = GetArgument(0);
                // Every argument after the first is a candidate. An array candidate is searched
                // along its first dimension. The loop returns true at the first candidate whose
                // Compare result with argument 0 is zero.
                for(int i = 1; i < ArgumentCount; i++) {
                    object candidate = GetArgument(i);
                    Array array = candidate as Array;
                    if(array != null) {
                        int length = array.GetLength(0);
                        for(int j = 0; j < length; j++) {
                            if(this.context.Compare(value, array.GetValue(j)) == 0) {
                                return true;
                            }
                        }
                    }
                    else if(this.context.Compare(value, candidate) == 0) {
                        return true;
                    }
                }
                return false;
            }
        } throw new ArgumentException(Strings.ScriptEngineExceptionBadExpression);
    }
    /// <summary>
    /// Writes the token value followed by the arguments in brackets, for example NAME[a, b].
    /// Brackets appear only when there is at least one argument.
    /// </summary>
    public override string ToString() {
        string text = token.Value.ToString();
        for(int i = 0; i < ArgumentCount; i++) {
            text += ((i == 0) ? "[" : ", ");
            text += arguments[i].ToString();
        }
        if(ArgumentCount > 0) {
            text += "]";
        }
        return text;
    }
}
