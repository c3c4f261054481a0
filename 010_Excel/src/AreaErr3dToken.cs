using C1.WPF.Excel;
using C1.WPF.Excel.Tokens;

/// <summary>
/// Detached error area reference within a workbook.
/// </summary>
internal class AreaErr3dToken : Area3dToken
{
    #region ** Construction
    /// <summary>
    /// Constructs a new token instance.
    /// </summary>
    /// <param name="externalBook">External workbook.</param>
    public AreaErr3dToken(C1XLBook externalBook)
        : base(externalBook)
    {
    }
    /// <summary>
    /// Constructs a new token instance.
    /// </summary>
    /// <param name="externalBook">External workbook.</param>
    /// <param name="token">External token.</param>
    public AreaErr3dToken(C1XLBook externalBook, string token)
        : base(externalBook, token)
    {
    }
    #endregion

    #region ** Preferences

    /// <summary>
    /// Gets the token type.
    /// </summary>
    public override TokenType TokenKind
    {
        // Always reports AreaErr3d instead of the base class's kind, so the formula engine treats
        // this reference as invalid.
        get { return TokenType.AreaErr3d; }
    }
    #endregion

    #region ** Overrides
    /// <summary>
    /// Returns string representation of the token.
    /// </summary>
    /// <returns>?</returns>
    public override string ToString()
    {
        // The text form is a fixed "?" that ignores the book and token text passed to the
        // constructor, so any formula printed with this token shows a question mark in place of
        // the broken range.
        return "?";
    }
    #endregion
}
