using System.Collections.Generic;
using System.Windows.Documents;

namespace C1.WPF.ExpressionEditor
{
	/// <summary>
	/// Interface provides functionality to highlight or colorize expressions. 
	/// </summary>
	public interface IHighlighter
	{
		/// <summary>
		/// Highlights or colorize the expression.
		/// </summary>
		/// <param name="pointer">TextPointer the start position for the parsing expression.</param>
		void Highlight(TextPointer pointer);

		/// <summary>
		/// Splits script text into tokens on its own, without touching the document that Highlight
		/// colours.
		/// </summary>
		IEnumerable<Token> Tokenize(string scriptText);

		/// <summary>
		/// Initialize the supplied rules.
		/// </summary>
		/// <param name="rules"></param>
		void InitRules(List<BaseRule> rules);

		/// <summary>
		/// Update of the supplied fields. 
		/// </summary>
		/// <param name="fields"></param>
		void UpdateFields(List<string> fields);

		/// <summary>
		/// Updates of the supplied functions.
		/// </summary>
		/// <param name="functions"></param>
		void UpdateFunctionss(List<string> functions);
	}
}
