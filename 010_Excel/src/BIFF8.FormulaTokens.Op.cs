using System;
using System.Text;
using System.CodeDom.Compiler;
using System.Resources;
using System.Runtime.CompilerServices;

using C1.WPF.Excel;
using C1.WPF.Excel.Tokens;

#region OperatorToken
/// <summary>
/// Abstract base class for formula operators.
/// </summary>
internal abstract class OperatorToken : FormulaToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="OperatorToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public OperatorToken(C1XLBook book) : base(book)
    {
    }

    #region ** object model
    /// <summary>
    /// Gets the largest number of operands.
    /// </summary>
    public abstract int MaxOperands { get; }

    /// <summary>
    /// Gets the smallest number of operands.
    /// </summary>
    public abstract int MinOperands { get; }

    /// <summary>
    /// Joins the already formatted operand strings with this operator's symbol.
    /// </summary>
    public abstract string FormatOperands(string[] operand);
    #endregion
}
#endregion

#region CompositeOperatorToken
/// <summary>
/// Abstract base class for operators that wrap their child tokens.
/// </summary>
internal abstract class CompositeOperatorToken : OperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeOperatorToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public CompositeOperatorToken(C1XLBook book)
        : base(book)
    {
    }

    #region ** overrides
    /// <summary>
    /// Gets the smallest number of operands.
    /// </summary>
    public override int MinOperands
    {
        get { return 0; }
    }

    /// <summary>
    /// Gets the largest number of operands.
    /// </summary>
    public override int MaxOperands
    {
        get { return 1; }
    }

    public override bool IsComposite 
    {
        get { return true; }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token and its children.
    /// </summary>
    public override string FormulaText
    {
        get
        {
            int count = Children.Count;
            // Starts from the operator's own text and appends each child's text after it, e.g. "-"
            // and "A1" give "-A1".
            StringBuilder builder = new StringBuilder(base.FormulaText);

            for (int i = 0; i < count; i++)
            {
                builder.Append(Children[i].FormulaText);
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token.
    /// </summary>
    /// <param name="operands">String arguments.</param>
    /// <returns>Returns a string with an excel equivalent representation of the token.</returns>
    public override string FormatOperands(string[] operands)
    {
        // Writes the symbol and then the operands joined with nothing between them.
        StringBuilder builder = new StringBuilder(ToString());

        for (int i = 0; i < operands.Length; i++)
        {
            builder.Append(operands[i]);
        }

        return builder.ToString();
    }
    #endregion
}
#endregion

#region EmptyToken
/// <summary>
/// EmptyToken (token without value). (ref: p 839)
/// </summary>
internal class EmptyToken : CompositeOperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EmptyToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public EmptyToken(C1XLBook book)
        : base(book)
    {
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.No; }
    }

    /// <summary>
    /// Returns a string representation of the token.
    /// </summary>
    /// <returns>Returns a string representation of the token.</returns>
    public override string ToString()
    {
        return string.Empty;
    }
}
#endregion

#region UnaryPlusToken
/// <summary>
/// UnaryPlusToken (unary "+" operator). (ref: p 918).
/// </summary>
internal class UnaryPlusToken : CompositeOperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UnaryPlusToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public UnaryPlusToken(C1XLBook book)
        : base(book)
    {
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Uplus; }
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        return "+";
    }
}
#endregion

#region UnaryMinusToken
/// <summary>
/// UnaryMinusToken (unary "-" operator). (ref: p 923).
/// </summary>
internal class UnaryMinusToken : CompositeOperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="UnaryMinusToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public UnaryMinusToken(C1XLBook book)
        : base(book)
    {
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Uminus; }
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        return "-";
    }
}
#endregion

#region PercentToken
/// <summary>
/// PercentToken (percent "%" operator). (ref: p 922).
/// </summary>
internal class PercentToken : CompositeOperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="PercentToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public PercentToken(C1XLBook book)
        : base(book)
    {
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Percent; }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token.
    /// </summary>
    public override string FormulaText
    {
        get
        {
            // Percent goes after its operand, so it needs exactly one child; any other count
            // throws.
            if (Children.Count != 1)
                throw new FormatException(TokenKind.ToString());
            return Children[0].FormulaText + "%";
        }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token.
    /// </summary>
    /// <param name="operands">String arguments.</param>
    /// <returns>Returns a string with an excel equivalent representation of the token.</returns>
    public override string FormatOperands(string[] operands)
    {
        // Postfix form, e.g. "A1" gives "A1%"; only the first operand is used.
        return operands[0] + "%";
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        return "%";
    }
}
#endregion

#region ParenToken
/// <summary>
/// ParenToken (parenthesized expression). (ref: p 918).
/// </summary>
internal class ParenToken : CompositeOperatorToken
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ParenToken"/> class for the specified
    /// workbook.
    /// </summary>
    /// <param name="book">The <see cref="C1XLBook"/> this formula belongs to.</param>
    public ParenToken(C1XLBook book)
        : base(book)
    {
    }

    /// <summary>
    /// Gets the Excel representation of this token.
    /// </summary>
    public override TokenType TokenKind
    {
        get { return TokenType.Paren; }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token.
    /// </summary>
    public override string FormulaText
    {
        get
        {
            // Exactly one enclosed expression is allowed; any other count throws.
            if (Children.Count != 1)
                throw new FormatException(TokenKind.ToString());
            return "(" + Children[0].FormulaText + ")";
        }
    }

    /// <summary>
    /// Returns a string with an excel equivalent representation of the token.
    /// </summary>
    /// <param name="operands">String arguments.</param>
    /// <returns>Returns a string with an excel equivalent representation of the token.</returns>
    public override string FormatOperands(string[] operands)
    {
        // Only the first operand is put inside the parentheses.
        return "(" + operands[0] + ")";
    }

    /// <summary>
    /// Returns a String that represents the current formula token.
    /// </summary>
    /// <returns>A String that represents the current formula token.</returns>
    public override string ToString()
    {
        return "()";
    }
}
#endregion
