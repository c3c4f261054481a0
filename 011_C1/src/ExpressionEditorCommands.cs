/// <summary>
/// Defines the token kinds and value kinds that a lexer item pairs with its raw value, and the
/// delegate shape for a function that computes an object from a list of data row items.
/// </summary>
internal enum TokenKind
{
	Unknown = 0,
	Identifier = 1,
	Number = 2,
	Text = 3,
	DateLiteral = 4,
	LeftParen = 5,
	RightParen = 6,
	LeftBracket = 7,
	RightBracket = 8,
	Comma = 9,
	Plus = 10,
	Minus = 11,
	Multiply = 12,
	Divide = 13,
	Equal = 14,
	NotEqual = 15,
	Less = 16,
	Greater = 17,
	And = 18,
	Or = 19,
	Not = 20,
	Dot = 21,
	Colon = 22,
	EndOfInput = 23,
}

internal enum ValueKind
{
	Null = 0,
	Literal = 1,
	Variable = 2,
	Reference = 3,
	Constant = 4,
	Computed = 5,
	Undefined = 6,
}

internal delegate object ExpressionFunction(System.Collections.Generic.List<IDataRowItem> collection);

internal class LexerItem
{
	public TokenKind Kind;
	public ValueKind ValueType;
	public object Value;
	/// <summary>
	/// Stores the three arguments as given; the fields stay public and writable afterwards.
	/// </summary>
	public LexerItem(object value, TokenKind kind, ValueKind valueType)
	{
		Value = value;
		Kind = kind;
		ValueType = valueType;
	}
}
