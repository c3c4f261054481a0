using System;
using System.Collections.Generic;

using C1.ExpressionEditor.Engine;

namespace C1.ExpressionEditor.Engine
{
	/// <summary>
	/// Represents possible error types.
	/// </summary>
	public enum ErrorType
	{
		/// <summary>
		/// Can't find final date delimiter ('#').
		/// </summary>
		CanNotFindFinalDateDelimiter = 1,
		/// <summary>
		/// Can't find final quote (").
		/// </summary>
		CanNotFindFinalQuote,
		/// <summary>
		/// Can't final square bracket(]).
		/// </summary>
		CanNotFindFinalSquareBracket,
		/// <summary>
		/// Expression expected
		/// </summary>
		ExpressionExpected,
		/// <summary>
		/// Field or variable not found
		/// </summary>
		FieldOrVariableDidNotFound,
		/// <summary>
		/// Identifier expected
		/// </summary>
		IdentifierExpected,
		/// <summary>
		/// Syntax error occured
		/// </summary>
		SyntaxError,
		/// <summary>
		/// Too few params supplied for the function
		/// </summary>
		TooFewParameters,
		/// <summary>
		/// Too many params supplied for the function
		/// </summary>
		TooManyParameters,
		/// <summary>
		/// Unbalanced parenthesis (not even number of them)
		/// </summary>
		UnbalancedParenthesis,
		/// <summary>
		/// Unexpected error occured
		/// </summary>
		UnexpectedError,
		/// <summary>
		/// Unexpected identifier found
		/// </summary>
		UnexpectedIdentifier,
		/// <summary>
		/// Can't final bracket
		/// </summary>
		CanNotFindFinalBracket,
		/// <summary>
		/// comparison error 
		/// </summary>
		ComparisonError,
		/// <summary>
		/// incorrect date format
		/// </summary>
		IncorrectDateFormat,
	}

	//	--------------------------------------------------------------------------------------------
	/// <summary>
	/// Represents parsing engine.
	/// </summary>
	public interface IEngine
	{
		/// <summary>
		/// Expression text.
		/// </summary>
		string Expression
		{
			// Setting the expression replaces the text that Evaluate, TryEvaluate, IsValid and
			// GetErrors work on.
			get;
			set;
		}
		/// <summary>
		/// Evaluate expression.
		/// </summary>
		/// <returns>Result of the expression evaluating.</returns>
		/// <remarks>This method uses a flat data source to evaluate the current expression.</remarks>
		object Evaluate();
		/// <summary>
		/// Evaluate expression.
		/// </summary>
		/// <param name="result">Result of the expression evaluating.</param>
		/// <returns>Flag of succesull evaluating.</returns>
		/// <remarks>This method uses a flat data source to evaluate the current expression.</remarks>
		bool TryEvaluate(out object result);
		/// <summary>
		/// Gets bool value that indicates whether expression has correct syntax.
		/// </summary>
		bool IsValid
		{
			get;
		}
		/// <summary>
		/// Gets the list of errors.
		/// </summary>
		/// <returns>Error list.</returns>
		/// <remarks>This method may return null if no errors ximet.</remarks>
		List<ErrorInfo> GetErrors();
		/// <summary>
		/// Gets or sets data context.
		/// </summary>
		object DataSource
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets item context.
		/// </summary>
		object ItemContext
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets <see cref="CultureInfo"/>.
		/// </summary>
		System.Globalization.CultureInfo CultureInfo
		{
			get;
			set;
		}
		/// <summary>
		/// Maps an alias to a field, so an expression can name the field by either name.
		/// </summary>
		void AddAlias(string field, string alias);
	}

	//	--------------------------------------------------------------------------------------------
	/// <summary>
	/// Represents one lexem.
	/// </summary>
	public enum ItemType
	{
		/// <summary>
		/// No type.
		/// </summary>
		None = 0x00,
		/// <summary>
		/// Column.
		/// </summary>
		Field = 0x02,
		/// <summary>
		/// Constant.
		/// </summary>
		Constant = 0x04,
		/// <summary>
		/// Operator.
		/// </summary>
		Operator = 0x08,
		/// <summary>
		/// Aggregative functions.
		/// </summary>
		AggregateFuncs = 0x10,
		/// <summary>
		/// Text functions.
		/// </summary>
		TextFuncs = 0x20,
		/// <summary>
		/// Date and time functions.
		/// </summary>
		DateTimeFuncs = 0x40,
		/// <summary>
		/// Logical functions.
		/// </summary>
		LogicalFuncs = 0x80,
		/// <summary>
		/// Math functions.
		/// </summary>
		MathFuncs = 0x100,
		/// <summary>
		/// Conversion functions.
		/// </summary>
		ConvertFuncs = 0x200
	}

	//--------------------------------------------------------------------------------
	/// <summary>
	/// Provides an interface for lexical parsing
	/// </summary>
	/// <remarks>The parser main role is to provide completions for expressions editors</remarks>
	public interface IExpressionLexer
	{
		/// <summary>
		/// Gets the expression items
		/// </summary>
		/// <returns></returns>
		List<ExpressionItem> GetExpressionItems();

		/// <summary>
		/// Adds the function to expression items
		/// </summary>
		/// <param name="items"></param>
		/// <param name="function"></param>
		/// <param name="minArgsCount"></param>
		/// <param name="maxArgsCount"></param>
		void AddFunction(List<ExpressionItem> items, Func<List<object>, object> function, int minArgsCount, int maxArgsCount);
	}
}
