/*
 * Turns a filter text into a tree of Expression2 nodes and evaluates that tree against values a
 * subclass supplies. Compile runs a recursive-descent Parser whose methods call each other from
 * lowest to highest precedence: OR, AND, NOT, a single comparison, + and -, then *, / and %, then
 * unary signs, then primaries. The parser moves one position through the text, skipping white
 * space before each token, and builds ConstantNode, MemberExpression and BinaryNode objects as it
 * goes. Evaluate walks the finished tree, and member nodes call back into the owning ASTEvaluator
 * through ResolveProperty, so the result depends on what the subclass returns at evaluation time.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// A node of a parsed filter expression.
/// </summary>
internal abstract class Expression2
{
	/// <summary>
	/// Set once by each node's constructor; BinaryNode chooses its operation from Info.Kind, so the
	/// kind passed in decides what Evaluate computes.
	/// </summary>
	internal UnaryInfo Info;

	public abstract object Evaluate();
}

/// <summary>
/// What a node does: the kind of operation.
/// </summary>
internal sealed class UnaryInfo
{
	public UnaryInfo(CodeKind kind)
	{
		Kind = kind;
	}

	public CodeKind Kind { get; private set; }
}

/// <summary>
/// Parses filter texts (as in IBindingListView.Filter: comparisons of properties with
/// literals, joined by AND, OR and NOT) into expressions and evaluates them. A subclass says what
/// a property name and a bare word stand for.
/// </summary>
internal abstract class ASTEvaluator
{
	internal abstract object ResolveLiteral(string identifier);

	/// <summary>
	/// Called each time a MemberExpression is evaluated, so property values are read at evaluation
	/// time, not at parse time.
	/// </summary>
	internal abstract object ResolveProperty(MemberExpression member);

	/// <summary>
	/// Parses a filter text.
	/// </summary>
	public Expression2 Compile(string text)
	{
		var parser = new Parser(this, text);
		var result = parser.ParseOr();
		// Rejects leftover text: for "a = 1 b", ParseOr stops after 1 and ExpectEnd throws on b.
		parser.ExpectEnd();
		return result;
	}

	/// <summary>
	/// A property of the current item, by name.
	/// </summary>
	internal sealed class MemberExpression : Expression2
	{
		private readonly ASTEvaluator _owner;

		public MemberExpression(ASTEvaluator owner, string name)
		{
			_owner = owner;
			MemberName = name;
			Info = new UnaryInfo(CodeKind.Member);
		}

		public string MemberName { get; private set; }

		public override object Evaluate()
		{
			return _owner.ResolveProperty(this);
		}
	}

	/// <summary>
	/// Returns the value fixed at parse time: a string, int, double, bool or null.
	/// </summary>
	private sealed class ConstantNode : Expression2
	{
		private readonly object _value;

		public ConstantNode(object value)
		{
			_value = value;
			Info = new UnaryInfo(CodeKind.Constant);
		}

		public override object Evaluate()
		{
			return _value;
		}
	}

	private sealed class LiteralNode : Expression2
	{
		private readonly ASTEvaluator _owner;
		private readonly string _identifier;

		public LiteralNode(ASTEvaluator owner, string identifier)
		{
			_owner = owner;
			_identifier = identifier;
			Info = new UnaryInfo(CodeKind.Parameter);
		}

		public override object Evaluate()
		{
			return _owner.ResolveLiteral(_identifier);
		}
	}

	/// <summary>
	/// One class serves logic, comparison and arithmetic, with Info.Kind choosing the operation.
	/// </summary>
	private sealed class BinaryNode : Expression2
	{
		private readonly Expression2 _left;
		private readonly Expression2 _right;

		public BinaryNode(CodeKind kind, Expression2 left, Expression2 right)
		{
			Info = new UnaryInfo(kind);
			_left = left;
			_right = right;
		}

		public override object Evaluate()
		{
			// AND and OR are handled before both sides are evaluated, so the right side is skipped
			// when the left decides the result; only a boxed true counts as true, so a null or
			// non-bool operand acts as false.
			switch (Info.Kind)
			{
				case CodeKind.And:
					return Equals(true, _left.Evaluate()) && Equals(true, _right.Evaluate());
				case CodeKind.Or:
					return Equals(true, _left.Evaluate()) || Equals(true, _right.Evaluate());
			}

			object left = _left.Evaluate();
			object right = _right.Evaluate();
			switch (Info.Kind)
			{
				case CodeKind.Equal:
					return Compare(left, right) == 0;
				case CodeKind.NotEqual:
					return Compare(left, right) != 0;
				case CodeKind.Less:
					return Compare(left, right) < 0;
				case CodeKind.LessOrEqual:
					return Compare(left, right) <= 0;
				case CodeKind.Greater:
					return Compare(left, right) > 0;
				case CodeKind.GreaterOrEqual:
					return Compare(left, right) >= 0;
				// If either side is a string the values are concatenated, so 'a' + 1 gives "a1";
				// otherwise both become doubles, so 1 + 2 yields the double 3, not an int.
				case CodeKind.Add:
					if (left is string || right is string)
						return Convert.ToString(left, CultureInfo.InvariantCulture) + Convert.ToString(right, CultureInfo.InvariantCulture);
					return ToDouble(left) + ToDouble(right);
				case CodeKind.Subtract:
					return ToDouble(left) - ToDouble(right);
				case CodeKind.Multiply:
					return ToDouble(left) * ToDouble(right);
				case CodeKind.Divide:
					return ToDouble(left) / ToDouble(right);
				case CodeKind.Modulo:
					return ToDouble(left) % ToDouble(right);
				default:
					throw new ArgumentException("Bad expression.");
			}
		}

		private static double ToDouble(object value)
		{
			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Nulls sort first; numbers compare as numbers, strings without case, others through
		/// IComparable after converting the right value to the left one's type.
		/// </summary>
		private static int Compare(object left, object right)
		{
			// Example: null compared with 5 gives -1, so null < 5 is true, and null = null is
			// true.
			if (left == null || right == null)
				return left == null ? (right == null ? 0 : -1) : 1;
			// Mixed numeric types meet as doubles, so 1 = 1.0 holds.
			if (IsNumber(left) && IsNumber(right))
				return ToDouble(left).CompareTo(ToDouble(right));
			// A string against a non-string compares as text, so 10 < '9' is true because "10"
			// sorts before "9"; 'abc' = 'ABC' is also true.
			if (left is string || right is string)
				return string.Compare(Convert.ToString(left, CultureInfo.InvariantCulture), Convert.ToString(right, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
			var comparable = left as IComparable;
			if (comparable != null)
				return comparable.CompareTo(Convert.ChangeType(right, left.GetType(), CultureInfo.InvariantCulture));
			// Values that reach this point compare only for equality; unequal ones give 1, so >
			// holds and < does not.
			return Equals(left, right) ? 0 : 1;
		}

		private static bool IsNumber(object value)
		{
			return value is byte || value is sbyte || value is short || value is ushort || value is int || value is uint
				|| value is long || value is ulong || value is float || value is double || value is decimal;
		}
	}

	/// <summary>
	/// Holds a position into one text, so each Compile call creates a new Parser.
	/// </summary>
	private sealed class Parser
	{
		private readonly ASTEvaluator _owner;
		private readonly string _text;
		/// <summary>
		/// Index of the next unread character; each Take, TakeWord and Read method moves it past
		/// what it consumed, and a failed Take or TakeWord moves it only past skipped white space.
		/// </summary>
		private int _position;

		public Parser(ASTEvaluator owner, string text)
		{
			_owner = owner;
			_text = text;
		}

		public void ExpectEnd()
		{
			SkipSpaces();
			if (_position < _text.Length)
				throw Error();
		}

		/// <summary>
		/// The loop builds a left-leaning tree, so a OR b OR c becomes (a OR b) OR c; the word OR
		/// in any case and the symbol || are both accepted.
		/// </summary>
		public Expression2 ParseOr()
		{
			var left = ParseAnd();
			while (TakeWord("OR") || Take("||"))
				left = new BinaryNode(CodeKind.Or, left, ParseAnd());
			return left;
		}

		private Expression2 ParseAnd()
		{
			var left = ParseNot();
			while (TakeWord("AND") || Take("&&"))
				left = new BinaryNode(CodeKind.And, left, ParseNot());
			return left;
		}

		/// <summary>
		/// NOT binds tighter than AND, so NOT a AND b parses as (NOT a) AND b, and recursing lets
		/// NOT NOT x nest.
		/// </summary>
		private Expression2 ParseNot()
		{
			if (TakeWord("NOT") || Take("!"))
				return new UnaryExpression(new UnaryInfo(CodeKind.Constant), ParseNot());
			return ParseComparison();
		}

		private Expression2 ParseComparison()
		{
			var left = ParseAdditive();
			CodeKind kind;
			// Two-character symbols are tried before their one-character prefixes; trying < first
			// would read <= as < followed by a stray =.
			if (Take("<>") || Take("!="))
				kind = CodeKind.NotEqual;
			else if (Take("<="))
				kind = CodeKind.LessOrEqual;
			else if (Take(">="))
				kind = CodeKind.GreaterOrEqual;
			else if (Take("==") || Take("="))
				kind = CodeKind.Equal;
			else if (Take("<"))
				kind = CodeKind.Less;
			else if (Take(">"))
				kind = CodeKind.Greater;
			else
				return left;
			// Only one comparison is parsed per level: in a < b < c the second < is left unread
			// and ExpectEnd throws.
			return new BinaryNode(kind, left, ParseAdditive());
		}

		private Expression2 ParseAdditive()
		{
			var left = ParseMultiplicative();
			while (true)
			{
				if (Take("+"))
					left = new BinaryNode(CodeKind.Add, left, ParseMultiplicative());
				else if (Take("-"))
					left = new BinaryNode(CodeKind.Subtract, left, ParseMultiplicative());
				else
					return left;
			}
		}

		private Expression2 ParseMultiplicative()
		{
			var left = ParseUnary();
			while (true)
			{
				if (Take("*"))
					left = new BinaryNode(CodeKind.Multiply, left, ParseUnary());
				else if (Take("/"))
					left = new BinaryNode(CodeKind.Divide, left, ParseUnary());
				else if (Take("%"))
					left = new BinaryNode(CodeKind.Modulo, left, ParseUnary());
				else
					return left;
			}
		}

		/// <summary>
		/// Unary plus and minus are the operator kinds that UnaryExpression evaluates as Negate and
		/// Not.
		/// </summary>
		private Expression2 ParseUnary()
		{
			if (Take("-"))
				return new UnaryExpression(new UnaryInfo(CodeKind.Not), ParseUnary());
			if (Take("+"))
				return new UnaryExpression(new UnaryInfo(CodeKind.Negate), ParseUnary());
			return ParsePrimary();
		}

		/// <summary>
		/// A primary is a parenthesized expression, a quoted string, a bracketed name, a number or
		/// a bare word; anything else, or the end of the text, throws.
		/// </summary>
		private Expression2 ParsePrimary()
		{
			SkipSpaces();
			if (_position >= _text.Length)
				throw Error();
			char c = _text[_position];
			if (c == '(')
			{
				_position++;
				var inner = ParseOr();
				if (!Take(")"))
					throw Error();
				return inner;
			}
			if (c == '\'' || c == '"')
				return new ConstantNode(ReadString(c));
			if (c == '[')
			{
				// The name runs to the first ], so brackets allow spaces, as in [Unit Price], but
				// cannot contain ].
				int end = _text.IndexOf(']', _position);
				if (end < 0)
					throw Error();
				var name = _text.Substring(_position + 1, end - _position - 1);
				_position = end + 1;
				return new MemberExpression(_owner, name);
			}
			if (char.IsDigit(c) || c == '.')
				return new ConstantNode(ReadNumber());
			// ReadWord also accepts dots, so Address.City becomes a single member name; true,
			// false and null in any case become constants instead.
			if (char.IsLetter(c) || c == '_')
			{
				var word = ReadWord();
				if (string.Equals(word, "true", StringComparison.OrdinalIgnoreCase))
					return new ConstantNode(true);
				if (string.Equals(word, "false", StringComparison.OrdinalIgnoreCase))
					return new ConstantNode(false);
				if (string.Equals(word, "null", StringComparison.OrdinalIgnoreCase))
					return new ConstantNode(null);
				return new MemberExpression(_owner, word);
			}
			throw Error();
		}

		/// <summary>
		/// Either quote character may open a string, and only the same character closes it; 'it''s'
		/// reads as it's.
		/// </summary>
		private string ReadString(char quote)
		{
			var builder = new StringBuilder();
			_position++;
			while (_position < _text.Length)
			{
				char c = _text[_position++];
				if (c == quote)
				{
					// A doubled quote stands for one quote character.
					if (_position < _text.Length && _text[_position] == quote)
					{
						builder.Append(quote);
						_position++;
						continue;
					}
					return builder.ToString();
				}
				builder.Append(c);
			}
			// Reached when the text ends before the closing quote.
			throw Error();
		}

		private object ReadNumber()
		{
			int start = _position;
			while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
				_position++;
			var text = _text.Substring(start, _position - start);
			int integer;
			// Digits without a dot become an int; 1.5, or a value too large for int such as
			// 3000000000, falls through to double parsing.
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out integer))
				return integer;
			return double.Parse(text, CultureInfo.InvariantCulture);
		}

		private string ReadWord()
		{
			int start = _position;
			while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_' || _text[_position] == '.'))
				_position++;
			return _text.Substring(start, _position - start);
		}

		private void SkipSpaces()
		{
			while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
				_position++;
		}

		private bool Take(string symbol)
		{
			SkipSpaces();
			// Matching is exact and case-sensitive, unlike TakeWord.
			if (string.CompareOrdinal(_text, _position, symbol, 0, symbol.Length) != 0)
				return false;
			_position += symbol.Length;
			return true;
		}

		private bool TakeWord(string word)
		{
			SkipSpaces();
			if (_position + word.Length > _text.Length
				|| string.Compare(_text, _position, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0)
				return false;
			int end = _position + word.Length;
			// The word must end at a character that cannot continue an identifier, so ORDER is not
			// taken as OR followed by DER, and a name such as ANDROID stays whole.
			if (end < _text.Length && (char.IsLetterOrDigit(_text[end]) || _text[end] == '_'))
				return false;
			_position = end;
			return true;
		}

		/// <summary>
		/// Every syntax failure gives the same message, without a position.
		/// </summary>
		private Exception Error()
		{
			return new ArgumentException("Bad expression.");
		}
	}
}
