namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Specifies the kind of a syntax highlighting rule.
	/// </summary>
	public enum SyntaxType
	{
		/// <summary>
		/// No type.
		/// </summary>
		None = 0,
		/// <summary>
		/// Regular expression.
		/// </summary>
		Regex = 1,
		/// <summary>
		/// Keyword.
		/// </summary>
		Keyword = 2,
		/// <summary>
		/// String.
		/// </summary>
		String = 3,
		/// <summary>
		/// Number.
		/// </summary>
		Number = 4,
		/// <summary>
		/// Field.
		/// </summary>
		Field = 5,
		/// <summary>
		/// Functions.
		/// </summary>
		Functions = 6,
	}
}
