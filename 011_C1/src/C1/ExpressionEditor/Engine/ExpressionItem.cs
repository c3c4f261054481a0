namespace C1.ExpressionEditor.Engine
{
	/// <summary>
	/// One item of an expression (a field, constant, operator or function) that a lexer lists for
	/// completion and an editor describes in its tooltip.
	/// </summary>
	public class ExpressionItem
	{
	}
}
