using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using C1.WPF.FlexReport.ScriptEngine;
using Strings = C1.WPF.FlexReport.Strings;
using Utils = C1.WPF.Document.Utils;

// script parser/evaluator
internal class ScriptEvaluator
{
	// constructor
	public ScriptEvaluator()
	{
	}


	// ** object model

	/// <summary>
	/// Gets or sets a value indicating whether the explicit mode is used.
	/// </summary>
	public bool Explicit
	{
		get { return isExplicit; }
		set { isExplicit = value; }
	}

	/// <summary>
	/// Handles lookups when member names are used within the script engine context.
	/// </summary>
	public ValueConverter Host
	{
		get { return host; }
		set { host = value; }
	}

	/// <summary>
	/// Gets the culture used.
	/// </summary>
	public CultureInfo Culture
	{
		get
		{
			return host.Culture;
		}
	}

	/// <summary>
	/// Tries to convert an object to a double value.
	/// </summary>
	/// <param name="val">Value to convert.</param>
	/// <param name="provider">The culture to use, if evaluation is needed for the conversion.</param>
	/// <param name="reVal">Conversion option passed to the value converter.</param>
	/// <param name="reDouble">Returns the value as double.</param>
	/// <returns>Return false, if the evaluation failed.</returns>
	public static bool TryGetDouble(object val, CultureInfo provider, bool reVal, out double reDouble)
	{
		return ValueConverter.TryToNumber(val, provider, reVal, out reDouble);
	}
	/// <summary>
	/// Tries to convert an object to a double value.
	/// </summary>
	public bool TryGetDouble(object val, bool reVal, out double reDouble)
	{
		return host.TryToNumber(val, reVal, out reDouble);
	}

	/// <summary>
	/// Tries to convert an object to an integer value.
	/// </summary>
	public bool TryGetInt(object val, bool reVal, out int reInt)
	{
		return host.TryToInteger(val, reVal, out reInt);
	}

	/// <summary>
	/// Tries to convert an object to DateTime value.
	/// </summary>
	public bool TryGetDate(object val, out DateTime reDateTime)
	{
		return host.TryToDateTime(val, out reDateTime);
	}

	/// <summary>
	/// Converts an object to double value.
	/// </summary>
	public double ToDouble(object val)
	{
		return host.ToNumber(val, true);
	}

	/// <summary>
	/// Converts an object to integer value.
	/// </summary>
	public int ToInt(object val)
	{
		return host.ToInteger(val, true);
	}

	/// <summary>
	/// Converts an object to DateTime value.
	/// </summary>
	public DateTime ToDate(object val)
	{
		return host.ToDateTime(val);
	}

	/// <summary>
	/// Converts an object to string.
	/// </summary>
	public string ToText(object a)
	{
		return host.FormatValue(a);
	}

	/// <summary>
	/// Gets the value of an accessor.
	/// </summary>
	public virtual object GetValue(ScriptAccessor accessor)
	{
		return accessor.GetResolvedValue();
	}

	/// <summary>
	/// Sets the value of an accessor.
	/// </summary>
	public virtual void SetValue(ScriptAccessor accessor, object value)
	{
		accessor.SetValue(value);
	}


	// ** 

	/// <summary>
	/// Compares two objects.<para/>
	/// Returns -1, if <paramref name="a"/> is smaller then <paramref name="b"/>.<para/>
	/// Returns 0, if they are equal.<para/>
	/// Returns 1, if <paramref name="a"/> is greater then <paramref name="b"/>.
	/// </summary>
	public int Compare(object a, object b)
	{
		if (a == null) a = DBNull.Value;
		if (b == null) b = DBNull.Value;

		// null has already become DBNull, which sorts below every value and equals only another
		// DBNull. The array checks keep "null in array" handled by CompareWithArray instead of by
		// this ordering.
		if (a == DBNull.Value && !a.GetType().IsArray && !b.GetType().IsArray) // check for arrays to avoid IComparable
		{
			return b == DBNull.Value ? 0 : -1;
		}
		if (b == DBNull.Value && !a.GetType().IsArray && !b.GetType().IsArray) // check for arrays to avoid IComparable
		{
			return a == DBNull.Value ? 0 : 1;
		}
		// Reference equality is a shortcut only; equal boxed values still fall through to the
		// typed comparisons.
		if (a == b) return 0;

		Type t1 = a.GetType();
		Type t2 = b.GetType();
		int res;

		// When either side is an array, Compare returns 0 if any element matches the other value
		// and -1 otherwise. It expresses membership only, never order. The cast requires an
		// object[]; other array element types would throw.
		if (t1.IsArray)
		{
			object[] arr = (object[])a;
			CompareWithArray(arr, b, out res);
			return res;
		}

		if (t2.IsArray)
		{
			object[] arr = (object[])b;
			CompareWithArray(arr, a, out res);
			return res;
		}

		// Numbers are tried first, so a numeric string and a number compare by value whenever
		// Utils.TryAsNumber accepts both. Dates come next, then culture-aware string comparison.
		if (CompareAsNumbers(a, b, out res)) return res;
		if (CompareAsDates(a, b, out res)) return res;
		if (t1 == typeof(string))
		{
			int compare;
			// A string on one side forces a string comparison against the other side's ToString().
			CompareAsStrings(a, b.ToString(), out compare);
			return compare;
		}
		if (t2 == typeof(string))
		{
			int compare;
			CompareAsStrings(a.ToString(), b, out compare);
			return compare;
		}
		if (CompareAsEnums(a, b, t1, t2, out res)) return res;

		// last chance
		return ((IComparable)a).CompareTo(b);
	}

	/// <summary>
	/// Parses an expression at the context passed in.
	/// </summary>
	/// <remarks>
	/// Calling this method is useful to check the syntax of an expression.<para/>
	/// If an error is found a ScriptException is thrown.
	/// </remarks>
	public ScriptNode ParseText(LabeledIdentifier sec)
	{
		scopeId = sec.Id;
		isLocked = sec.IsLocked;
		text = sec.Name.Trim();
		if (text.StartsWith("=")) text = text.Substring(1);
		length = text.Length;
		position = 0;
		currentName = string.Empty;

		// create node
		ScriptNode node = ParseExpression();

		// make sure we're done
		if (currentToken.TokenId != TKID.END) ThrowError();

		// done
		return node;
	}

	/// <summary>
	/// Evaluates a script.
	/// </summary>
	/// <param name="script">The script.</param>
	/// <returns>Returns the evaluated script.</returns>
	public virtual object Evaluate(string script)
	{
		ScriptNode node = ParseText(new LabeledIdentifier(script));
		return node.Evaluate();
	}

	/// <summary>
	/// Compiles program statements.
	/// </summary>
	/// <param name="sec">The context.</param>
	/// <param name="reentrant"><see langword="true"/>, to operate in reentrant mode.</param>
	/// <returns>Returns the statement that heads the compiled program.</returns>
	public ScriptStatement Compile(LabeledIdentifier sec, bool reentrant)
	{
		scopeId = sec.Id;
		isLocked = sec.IsLocked;
		text = ExpandStatements(sec.Name);
		length = text.Length;
		position = 0;
		currentName = string.Empty;
		routinesAdded = false;

		// Holds the routine table in use before this call, so when reentrant is true and routines
		// were replaced by a locked scope, the finally block restores the earlier set.
		Dictionary<string, Routine> oldFunctions = routines;
		if (isLocked)
		{
			// A locked scope starts with a fresh routine table, and AddRoutine registers names
			// without the scope prefix.
			routines = new Dictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);
		}
		else if (reentrant)
		{
			oldFunctions = routines;
		}

		ScriptStatement node = null;
		try
		{
			NextToken();
			node = ParseStatements();

			// Sub and function definitions are found only while parsing, so the first pass may
			// resolve calls to routines defined later as plain variables. A second pass from the
			// start re-parses with every routine known.
			if (routinesAdded)
			{
				position = 0;
				currentName = string.Empty;
				NextToken();
				node = ParseStatements();
			}

			// make sure we're done
			if (currentToken.TokenId != TKID.END) ThrowError(Strings.ScriptEngineUnexpectedEndOfExpression);
		}
		finally
		{
			if (reentrant)
			{
				routines = oldFunctions;
			}
		}
		return node;
	}

	/// <summary>
	/// Splits statements into lines and closes single-line if then statements with an end if.
	/// </summary>
	private string ExpandStatements(string script)
	{
		if (script.IndexOf(':') > -1)
		{
			// convert script lines to actual lines
			StringBuilder sb = new StringBuilder();
			// A quote, date or comment state ends at each line break, so an unclosed quote cannot turn
			// colons on later lines into literal text.
			bool quot = false, cmnt = false, date = false;
			for (int i = 0; i < script.Length; i++)
			{
				char c = script[i];
				// Comment text is dropped entirely, so a colon inside a comment never splits a
				// line. A quote inside a comment is still flipped, but that has no effect until
				// the next line break resets both states.
				if (c == '\'' && !quot) cmnt = true;
				if (c == '"') quot = !quot;
				if (c == '#' && !quot && !cmnt) date = !date;
				if (c == '\r' || c == '\n') cmnt = quot = date = false;
				if (!cmnt)
				{
					if (c == ':' && !quot && !date)
					{
						sb.Append("\r\n");
					}
					else
					{
						sb.Append(c);
					}
				}
			}
			script = sb.ToString();
		}

		// important for the parser
		script = ifThenRegex.Replace(script + "\r\n", "${stmt} EndIf\r\n");
		// Runs after the if-then rewrite so that "end if" and the generated "EndIf" both reach the
		// tokenizer as the single ENDIF keyword.
		script = endIfRegex.Replace(script, "EndIf");

		return script;
	}

	/// <summary>
	/// Executes program statements passed in a string.
	/// </summary>
	public virtual void Execute(string script)
	{
		Execute(new LabeledIdentifier(script));
	}

	/// <summary>
	/// Executes program statements passed in as an evaluation context.
	/// </summary>
	/// <param name="sec"></param>
	public virtual void Execute(LabeledIdentifier sec)
	{
		ScriptStatement node = Compile(sec, false);
		node.Execute(this);
	}

	/// <summary>
	/// Parses a program or subprogram at the current position.
	/// </summary>
	private ScriptStatement ParseStatements()
	{
		return ParseStatements(new ScriptStatement());
	}
	private ScriptStatement ParseStatements(ScriptStatement parent)
	{
		// assignment or call?
		if (currentToken.TokenId == TKID.USER)
		{
			AssignStatement assign = new AssignStatement();
			// testn is false because the argument count of a statement-level call is not checked
			// here.
			assign.Target = ParseOperand(false) as ScriptAccessor;
			if (assign.Target == null)
				ThrowError(Strings.ScriptEnginelvalueExpected);
			// Without '=', the accessor is a call statement: it becomes the Source with no Target,
			// so it is evaluated only for its side effects.
			if (currentToken.TokenId == TKID.EQ)
				assign.Source = ParseExpression();
			else
			{
				assign.Source = assign.Target;
				assign.Target = null;
			}
			if (HasMoreStatements())
			{
				ParseStatements(assign);
			}
			parent.NextStatement = assign;
			return parent;
		}

		// constant declaration?
		if (currentToken.TokenId == TKID.CONST)
		{
			NextToken();
			AssignStatement assign = new AssignStatement();
			assign.Target = ParseOperand() as ScriptAccessor;
			if (assign.Target == null || currentToken.TokenId != TKID.EQ)
				ThrowError(Strings.ScriptEngineInvalidConstantDeclaration);
			// Only a plain variable can become a constant; a host object or routine name is
			// rejected.
			if (assign.Target.CurrentObject is VariableSymbol) (assign.Target.CurrentObject as VariableSymbol).IsConstant = true;
			else ThrowError(Strings.ScriptEngineInvalidConstantDeclaration);
			assign.Source = ParseExpression();
			if (HasMoreStatements()) ParseStatements(assign);
			parent.NextStatement = assign;
			return parent;
		}

		// variable declaration?
		if (currentToken.TokenId == TKID.DIM)
		{
			// Dim lines are skipped entirely; variables spring into existence on first lookup.
			SkipLine();
			return ParseStatements(parent);
		}

		// msgbox declaration?
		if (currentToken.TokenId == TKID.MSGBOX)
		{
			AssignStatement msg = new AssignStatement();
			msg.Source = ParseOperand();
			if (HasMoreStatements()) ParseStatements(msg);
			parent.NextStatement = msg;
			return parent;
		}

		// if statement?
		if (currentToken.TokenId == TKID.IF)
		{
			IfElseStatement blIf = new IfElseStatement();
			blIf.Conditions.Add(ParseExpression());
			if (currentToken.TokenId != TKID.THEN)
				ThrowError(Strings.ScriptEngineThenExpected);
			NextToken();
			blIf.Branches.Add(ParseStatements());
			while (currentToken.TokenId == TKID.ELSEIF)
			{
				// Each ELSEIF condition is read directly after the keyword. The token that
				// follows, normally THEN, is skipped without being checked.
				blIf.Conditions.Add(ParseExpression());
				NextToken();
				blIf.Branches.Add(ParseStatements());
			}
			if (currentToken.TokenId == TKID.ELSE)
			{
				// Add an expression, that's always true for the else branch
				blIf.Conditions.Add(new ScriptNode(this, keywords["true"]));
				NextToken();
				blIf.Branches.Add(ParseStatements());
			}
			if (currentToken.TokenId != TKID.ENDIF)
				ThrowError(Strings.ScriptEngineEndIfExpected);
			NextToken();
			if (HasMoreStatements()) ParseStatements(blIf);
			parent.NextStatement = blIf;
			return parent;
		}

		// while statement?
		if (currentToken.TokenId == TKID.WHILE)
		{
			WhileStatement bl = new WhileStatement();
			bl.Condition = ParseExpression();
			bl.Body = ParseStatements();
			if (currentToken.TokenId != TKID.WEND)
				ThrowError(Strings.ScriptEngineWendExpected);
			NextToken();
			if (HasMoreStatements()) ParseStatements(bl);
			parent.NextStatement = bl;
			return parent;
		}

		// for statement?
		if (currentToken.TokenId == TKID.FOR)
		{
			ForStatement fl = new ForStatement();
			NextToken();
			ScriptStatement lv = ParseStatements();
			// The for header must parse to exactly one assignment statement, such as "i = 1",
			// before TO.
			if (lv.NextStatement is AssignStatement && lv.NextStatement.NextStatement == null)
				fl.Initializer = (AssignStatement)lv.NextStatement;
			if (fl.Initializer == null)
				ThrowError(Strings.ScriptEngineAssignmentAfterForExpected);
			if (currentToken.TokenId != TKID.TO)
				ThrowError(Strings.ScriptEngineToExpected);
			fl.LimitExpression = ParseExpression();
			if (currentToken.TokenId == TKID.STEP)
				fl.StepExpression = ParseExpression();
			fl.Body = ParseStatements();
			if (currentToken.TokenId != TKID.NEXT)
				ThrowError(Strings.ScriptEngineNextExpected);
			// Anything after NEXT on the same line, such as the loop variable name, is ignored.
			SkipLine();
			if (HasMoreStatements()) ParseStatements(fl);
			parent.NextStatement = fl;
			return parent;
		}

		// call statement?
		if (currentToken.TokenId == TKID.CALL)
		{
			AssignStatement call = new AssignStatement();
			NextToken();
			call.Target = ParseOperand() as ScriptAccessor;
			if (call.Target == null)
				ThrowError(Strings.ScriptEnginelvalueExpected);
			call.Source = call.Target;
			call.Target = null;
			if (HasMoreStatements()) ParseStatements(call);
			parent.NextStatement = call;
			return parent;
		}

		// sub statement?
		if (currentToken.TokenId == TKID.SUB)
		{
			FunctionCall fd = new FunctionCall();
			NextToken();
			if (currentToken.TokenId != TKID.USER)
				ThrowError(Strings.ScriptEngineNameOfSubExpected);
			fd.FunctionName = currentName;
			// allowByref is true so that the parameter list accepts ByRef and ByVal markers; the
			// routine is registered before its body is parsed so that it can call itself
			// recursively.
			fd.Arguments = ParseArguments(true);
			AddRoutine(new Routine(fd, false));
			NextToken();
			fd.Body = ParseStatements();
			if (currentToken.TokenId != TKID.ENDSUB)
				ThrowError(Strings.ScriptEngineEndSubExpected);
			NextToken();
			if (HasMoreStatements()) ParseStatements(fd);
			parent.NextStatement = fd;
			return parent;
		}

		// function statement?
		if (currentToken.TokenId == TKID.FUNCTION)
		{
			FunctionCall fd = new FunctionCall();
			NextToken();
			if (currentToken.TokenId != TKID.USER)
				ThrowError(Strings.ScriptEngineNameOfFunctionExpected);
			fd.FunctionName = currentName;
			fd.Arguments = ParseArguments(true);
			AddRoutine(new Routine(fd, true));
			NextToken();
			fd.Body = ParseStatements();
			if (currentToken.TokenId != TKID.ENDFUNCTION)
				ThrowError(Strings.ScriptEngineEndFunctionExpected);
			NextToken();
			if (HasMoreStatements()) ParseStatements(fd);
			parent.NextStatement = fd;
			return parent;
		}

		// done: return parent node
		return parent;
	}

	/// <summary>
	/// Searches the array for an object so that the a == b relation returns true. 
	/// </summary>
	private bool CompareWithArray(object[] a, object b, out int compare)
	{
		foreach (object o in a)
		{
			// special case: null can be converted to a DBNull, if b is DBNull
			if (o == null && b is DBNull)
			{
				compare = 0;
				return true;
			}
			if (o != null)
			{
				// try to convert to numerics
				if (CompareAsNumbers(o, b, out compare))
				{
					if (compare == 0)
						return true;
				}
				if (CompareAsDates(o, b, out compare))
				{
					if (compare == 0)
						return true;
				}
				// String matching is tried in both directions, but each direction succeeds only
				// when that side is already a string; the other side is converted with ToString.
				if (CompareAsStrings(o, b.ToString(), out compare))
				{
					if (compare == 0)
						return true;
				}
				if (CompareAsStrings(b, o.ToString(), out compare))
				{
					if (compare == 0)
						return true;
				}
				if (CompareAsEnums(o, b, o.GetType(), b.GetType(), out compare))
				{
					if (compare == 0)
						return true;
				}
			}
		}
		compare = -1;
		return false;
	}

	/// <summary>
	/// Converts both objects to double values and compares them. 
	/// </summary>
	private bool CompareAsNumbers(object a, object b, out int compare)
	{
		double a1, b1;
		if (Utils.TryAsNumber(a, out a1) && Utils.TryAsNumber(b, out b1))
		{
			// Math.Sign of the difference maps any gap to -1, 0 or 1; a NaN operand throws
			// ArithmeticException.
			compare = Math.Sign(a1 - b1);
			return true;
		}

		compare = -1;
		return false;
	}

	/// <summary>
	/// Compares two DateTime objects.
	/// </summary>
	private bool CompareAsDates(object a, object b, out int compare)
	{
		if (a is DateTime)
		{
			DateTime t1 = (DateTime)a;
			if (b is DateTime)
			{
				DateTime t2 = (DateTime)b;
				compare = t1.CompareTo(t2);
				return true;
			}
		}
		compare = -1;
		return false;
	}
	private bool CompareAsStrings(object a, object b, out int compare)
	{
		string s1 = a as string;
		if (s1 != null)
		{
			string s2 = b as string;
			if (s2 != null)
			{
				compare = string.Compare(s1, s2, StringComparison.CurrentCulture);
				return true;
			}
		}
		compare = -1;
		return false;
	}

	/// <summary>
	/// Compares two enum by converting them to double values. 
	/// </summary>
	private bool CompareAsEnums(object a, object b, Type t1, Type t2, out int compare)
	{
		if (Utils.IsEnum(t1) && Utils.IsEnum(t2))
		{
			double x1 = Convert.ToDouble(a, Culture);
			double x2 = Convert.ToDouble(b, Culture);
			compare = Math.Sign(x1 - x2);
			return true;
		}

		compare = -1;
		return false;
	}

	/// <summary>
	/// Throws an exception.
	/// </summary>
	private void ThrowError()
	{
		ThrowError(Strings.ScriptEngineSyntaxError);
	}
	private void ThrowError(string message)
	{
		ThrowError(message, null);
	}
	private void ThrowError(string message, object value)
	{
		int pos, line;
		// Points at the last consumed character. GetPosition then steps back over whitespace so
		// the reported column lands on the offending text, not on the gap after it.
		GetPosition(position - 1, out pos, out line);

		throw new ScriptException(string.Format(message, value), currentName, line, pos);
	}

	/// <summary>
	/// Calculates position and line of an expression.
	/// </summary>
	private void GetPosition(int i, out int pos, out int line)
	{
		// Leading whitespace is skipped backwards. Index 0 is never tested, so an error at the
		// very start reports column 1, line 1.
		for (; i > 0 && char.IsWhiteSpace(text, i); i--)
			continue;

		pos = 1;
		line = 1;

		// Columns and lines are 1-based. For example, index 5 in "ab\ncdef" gives line 2, pos 3.
		for (int p = 0; p < i; p++)
		{
			if (text[p] == '\n')
			{
				line++;
				pos = 1;
			}
			else
			{
				pos++;
			}
		}
	}

	/// <summary>
	/// Returns whether more statements follow in the current block.
	/// </summary>
	private bool HasMoreStatements()
	{
		// Tokens that close a block end the statement chain. ELSEIF, END SUB and END FUNCTION are
		// not listed, so ParseStatements stops at them simply because they match no statement
		// branch.
		switch (currentToken.TokenId)
		{
			case TKID.ELSE:
			case TKID.ENDIF:
			case TKID.NEXT:
			case TKID.WEND:
			case TKID.END:
				return false;
		}
		return true;
	}

	/// <summary>
	/// Creates a node from the next token in the evaluation context.
	/// </summary>
	private ScriptNode ParseExpression()
	{
		NextToken();
		return ParseOr();
	}

	/// <summary>
	/// 'or' operator.
	/// </summary>
	private ScriptNode ParseOr()
	{
		ScriptNode node = ParseCompare();
		while (currentToken.TokenKind == TKTYPE.OROP)
		{
			// save operator
			ScriptToken tk = currentToken;

			// get next token
			NextToken();

			// get right node and combine
			ScriptNode node2 = ParseCompare();
			node = new BinaryNode(this, tk, node, node2);
		}

		return node;
	}

	/// <summary>
	/// 'compare' operator.
	/// </summary>
	private ScriptNode ParseCompare()
	{
		ScriptNode node = ParseAddSub();
		while (currentToken.TokenKind == TKTYPE.COMPARE)
		{
			ScriptToken tk = currentToken;
			NextToken();
			ScriptNode node2 = ParseAddSub();
			node = new BinaryNode(this, tk, node, node2);
		}
		return node;
	}

	/// <summary>
	/// 'add-subtract' operator.
	/// </summary>
	private ScriptNode ParseAddSub()
	{
		ScriptNode node = ParseMulDiv();
		while (currentToken.TokenKind == TKTYPE.ADDSUB)
		{
			ScriptToken tk = currentToken;
			NextToken();
			ScriptNode node2 = ParseMulDiv();
			node = new BinaryNode(this, tk, node, node2);
		}
		return node;
	}

	/// <summary>
	/// 'multiplication-divide' operator.
	/// </summary>
	private ScriptNode ParseMulDiv()
	{
		ScriptNode node = ParsePower();
		while (currentToken.TokenKind == TKTYPE.MULDIV)
		{
			ScriptToken tk = currentToken;
			NextToken();
			ScriptNode node2 = ParsePower();
			node = new BinaryNode(this, tk, node, node2);
		}
		return node;
	}

	/// <summary>
	/// 'power' operator.
	/// </summary>
	private ScriptNode ParsePower()
	{
		ScriptNode node = ParseUnary();
		while (currentToken.TokenKind == TKTYPE.POWER)
		{
			ScriptToken tk = currentToken;
			NextToken();
			ScriptNode node2 = ParseUnary();
			node = new BinaryNode(this, tk, node, node2);
		}
		return node;
	}

	/// <summary>
	/// '+' operator, '-' operator, '!' operator, number, literals, built-ins and user defined symbols.
	/// </summary>
	private ScriptNode ParseUnary()
	{
		if (currentToken.TokenId == TKID.ADD || currentToken.TokenId == TKID.SUBTRACT || currentToken.TokenId == TKID.NOT)
		{
			ScriptToken tk = currentToken;
			NextToken();
			// A unary operator binds only to the single operand that follows, so "-2^2" applies
			// the sign to 2 before the power.
			return new UnaryNode(this, tk, ParseOperand());
		}

		// A '*' followed by a group token is accepted as an always-true node; any other token
		// after '*' is a syntax error.
		if (currentToken.TokenId == TKID.MUL)
		{
			NextToken();
			if (currentToken.TokenKind != TKTYPE.GROUP)
				ThrowError();
			return new TrueNode(this);
		}

		return ParseOperand();
	}

	private ScriptNode ParseOperand()
	{
		return ParseOperand(true);
	}

	private ScriptNode ParseOperand(bool testn)
	{
		ScriptNode node;
		ScriptToken tk;
		switch (currentToken.TokenKind)
		{
			case TKTYPE.LIT:
				node = new ScriptNode(this, currentToken);
				break;

			case TKTYPE.BUILTIN:
				tk = currentToken;
				var argTk = ParseArguments();

				if (testn)
				{
					// A MinArgCount or MaxArgCount of -1 means no limit on that side.
					int n = argTk == null ? 0 : argTk.Count;
					if (tk.MinArgCount != -1 && n < tk.MinArgCount)
						ThrowError(Strings.ScriptEngineExceptionMissingParameters, tk.Value);
					if (tk.MaxArgCount != -1 && n > tk.MaxArgCount)
						ThrowError(Strings.ScriptEngineExceptionTooManyParameters, tk.Value);
				}

				node = new FunctionNode(this, tk, argTk);
				break;
			
			case TKTYPE.USER:
				tk = currentToken;
				var arg = ParseMembers();

				if (arg == null)
				{
					var list = ParseArguments();
					if (testn && tk.Value is Routine)
					{
						FunctionCall df = (tk.Value as Routine).Definition;
						int n = list == null ? 0 : list.Count;
						int nd = df.Arguments == null ? 0 : df.Arguments.Count;
						// The argument count must match the routine's parameter count exactly; no
						// argument is optional.
						if (nd > n)
							ThrowError(Strings.ScriptEngineExceptionMissingParameters, tk.Value);
						else if (nd < n)
							ThrowError(Strings.ScriptEngineExceptionTooManyParameters, tk.Value);
					}

					// Call arguments are wrapped as a single-item list, in the same form as the
					// member chain ParseMembers produces.
					if (list != null)
					{
						arg = new ArrayList();
						arg.Add(list);
					}
				}

				node = new ScriptAccessor(this, tk, arg);
				break;

			case TKTYPE.GROUP:
				if (currentToken.TokenId == TKID.CLOSE)
					ThrowError(Strings.ScriptEngineUnbalancedParenthesis);	// groups out of balance
				if (currentToken.TokenId != TKID.OPEN)
					ThrowError(Strings.ScriptEngineExpressionExpected);

				NextToken();
				node = ParseOr();			// parses a sub expression in parenthesis
				if (currentToken.TokenId != TKID.CLOSE)
					ThrowError(Strings.ScriptEngineUnbalancedParenthesis);
				break;

			default:
				// missing node
				ThrowError();
				return null;
		}

		// move on, node is valid
		NextToken();
		return node;
	}

	/// <summary>
	/// Gets the next token in the script.
	/// </summary>
	private void NextToken()
	{
		// get next token
		ReadToken();

		// update 'current name'
		if (currentToken.TokenKind == TKTYPE.LIT || currentToken.TokenKind == TKTYPE.USER)
		{
			// currentName records the last literal or user name read, and ThrowError reports it as
			// the error context.
			if (currentToken.Value != null)
				currentName = currentToken.Value.ToString();
		}

		// A line-continuation token is never exposed; the next real token replaces it through
		// recursion.
		if (currentToken.TokenId == TKID.LINECONT)
		{
			NextToken();
			return;
		}
	}

	/// <summary>
	/// Indicates whether a character is a hex digit.
	/// </summary>
	private bool IsHexDigit(char c)
	{
		switch (c)
		{
			case '0':
			case '1':
			case '2':
			case '3':
			case '4':
			case '5':
			case '6':
			case '7':
			case '8':
			case '9':
			case 'a':
			case 'b':
			case 'c':
			case 'd':
			case 'e':
			case 'f':
			case 'A':
			case 'B':
			case 'C':
			case 'D':
			case 'E':
			case 'F':
				return true;
		}
		return false;
	}

	/// <summary>
	/// Parses the next token in the script.
	/// </summary>
	private void ReadToken()
	{
		// scan until first non-space
		while (position < length && text[position] <= ' ') position++;

		// do we have a comment?
		if (position < length && text[position] == '\'')
		{
			SkipLine();
			return;
		}

		// end of script?
		if (position >= length)
		{
			currentToken.TokenKind = TKTYPE.GROUP;
			currentToken.TokenId = TKID.END;
			currentToken.Value = null;
			return;
		}

		// general token vars
		int p0;
		string sLit, sToken;

		// use first char to help determine token type
		char cFirst = text[position];

		// hex number?
		if (cFirst == '&' && position < length && (text[position + 1] == 'H' || text[position + 1] == 'h'))
		{
			// skip '&hXXX&'
			position += 2;
			p0 = position;
			while (position < length && IsHexDigit(text[position]))
				position++;
			if (position == p0)
				// no hex digits
				ThrowError(Strings.ScriptEngineExceptionInvalidHEXNumber);
			sLit = text.Substring(p0, position - p0);
			if (position < length && text[position] == '&')
				position++;

			// return hex number
			currentToken.TokenKind = TKTYPE.LIT;
			currentToken.TokenId = TKID.NUMBER;
			currentToken.Value = int.Parse(sLit, NumberStyles.HexNumber, Culture);
			return;
		}

		// operator?
		if (!char.IsLetterOrDigit(cFirst) && !(cFirst == '.' && position < length && char.IsDigit(text[position + 1])))
		{
			// check for two-character token
			ScriptToken op;
			if (operators.TryGetValue(cFirst.ToString(), out op))
			{
				currentToken = op;
				position++;
				if (position < length)
				{
					if (cFirst == '>' || cFirst == '<')
					{
						// Only '<' and '>' can start a two-character operator. The pair is looked
						// up as a whole, and if it is not found the single-character operator
						// stays.
						if (operators.TryGetValue(text.Substring(position - 1, 2), out op))
						{
							currentToken = op;
							position++;
						}
					}
				}
				return;
			}
		}

		// number?
		if (char.IsDigit(cFirst) || cFirst == '+' || cFirst == '-' || cFirst == '.')
		{
			// handle integer and decimal
			bool bDot = false;
			bool bExp = false;
			int n = 0;
			for (; n + position < length; n++)
			{
				char c = text[position + n];
				if (!char.IsDigit(c))
				{
					if (c == '.' && !bDot)
					{
						bDot = true;
					}
					else if ((c == 'E' || c == 'e') && !bExp)
					{
						// valid floating point number expression is n+([Ee](+|-)?n+)?
						bExp = bDot = true;
						// Reads one character beyond the 'e' to accept an optional sign. If the
						// 'e' is the last character, this index is out of range.
						c = text[position + n + 1];
						if (c == '+' || c == '-')
							n++;
					}
					else
					{
						break;
					}
				}
			}
			sLit = text.Substring(position, n);
			position += n;

			// return number
			currentToken.TokenKind = TKTYPE.LIT;
			currentToken.TokenId = TKID.NUMBER;
			// Numbers always use the invariant culture, so "1.5" means one and a half in every
			// locale. Dates on 1139 and hex on 1019 use the host culture instead.
			currentToken.Value = double.Parse(sLit, NumberStyles.Any, CultureInfo.InvariantCulture);
			return;
		}

		// quoted string?
		if (cFirst == '"')
		{
			// scan till next quote
			// double quotes inside strings are doubled
			int n = 1;
			char c = cFirst;
			for (; n + position < length; n++)
			{
				c = text[position + n];
				if (c == '"')
				{
					int ahead;
					// A closing quote at the end of the text has no look-ahead character, so a
					// space stands in and the quote ends the string.
					if (n + position >= length - 1)
						ahead = ' ';
					else
						ahead = text[position + n + 1];	// look ahead for additional quote
					// A doubled quote is kept inside the literal and collapsed to one quote on
					// 1116, so ""a"""" yields a".
					if (ahead != '"') break;
					n++;
				}
			}
			// c keeps the last character scanned, so if the loop runs off the end without a
			// closing quote, c is not '"' and the literal is rejected.
			if (c != '"')
				ThrowError(Strings.ScriptEngineExceptionMatchQuote);
			sLit = text.Substring(position + 1, n - 1);
			position += n + 1;

			// return string
			currentToken.TokenKind = TKTYPE.LIT;
			currentToken.TokenId = TKID.STRING;
			currentToken.Value = sLit.Replace("\"\"", "\"");
			return;
		}

		// date?
		if (cFirst == '#')
		{
			// scan till next date delimiter
			int n = 1;
			char c = cFirst;
			for (; n + position < length; n++)
			{
				c = text[position + n];
				if (c == '#') break;
			}
			if (c != '#')
				ThrowError(Strings.ScriptEngineExceptionMatchDateDelimiter);
			sLit = text.Substring(position + 1, n - 1);
			position += n + 1;

			// return string
			currentToken.TokenKind = TKTYPE.LIT;
			currentToken.TokenId = TKID.DATE;
			currentToken.Value = DateTime.Parse(sLit, Culture);
			return;
		}

		// must be a user token or a keyword
		bool quoted;
		sToken = ReadIdentifier(out quoted);
		if (sToken == null)
		{
			ThrowError();
		}

		// user keyword?
		if (quoted || !keywords.TryGetValue(sToken, out currentToken))
		{
			// look up in core object model
			currentToken.TokenKind = TKTYPE.USER;
			currentToken.TokenId = TKID.USER;
			// LookupSymbol never returns null; an unknown name becomes a new VariableSymbol. Any
			// name that gets this far is therefore implicitly declared.
			currentToken.Value = LookupSymbol(sToken);
			if (currentToken.Value == null)
			{
				ThrowError();
			}
		}
	}

	/// <summary>
	/// Parses the next token in the script as a Comment.
	/// </summary>
	private void SkipLine()
	{
		while (position < length && text[position] != '\r' && text[position] != '\n') position++;

		NextToken();
	}

	/// <summary>
	/// Parses the next token in the script as a user-defined symbol.
	/// </summary>
	private string ReadIdentifier(out bool quoted)
	{
		string sToken;
		char c = text[position];
		quoted = false;
		if (c == '[')
		{
			// search for closing quote
			for (int n = 1; n + position < length; n++)
			{
				c = text[position + n];
				// A control character, including a line break, inside [..] fails the identifier so
				// that a bracket cannot span lines.
				if (c < ' ')
					return null;
				if (c == ']')
				{
					sToken = text.Substring(position + 1, n - 1);
					position += n + 1;
					quoted = true;
					return sToken;
				}
			}
			return null;
		}

		if (!char.IsLetter(c) && c != '_')
			return null;

		// tramp through next identifier
		int p1 = 1;
		for (; p1 + position < length; p1++)
		{
			c = text[position + p1];
			if (!char.IsLetterOrDigit(c) && (c != '_'))
				break;
		}
		sToken = text.Substring(position, p1);
		// Merges "end sub" and "end function" into one token only when exactly one space follows
		// "end"; with a tab or two spaces the words stay separate tokens. The position is rewound
		// when the next word is neither, so "end if" keeps its own path.
		position += p1;

		// merge with next token if it is 'end'
		// for instance, merges two tokens 'end' and 'sub' to form token 'end sub'
		if (CompareNames(sToken, "end") == 0 && position < length && text[position] == ' ')
		{
			int p0 = position;
			position++;
			string sNext = ReadIdentifier(out quoted);
			if (CompareNames(sNext, "sub") == 0 || CompareNames(sNext, "function") == 0)
			{
				sToken = sToken + " " + sNext;
			}
			else
			{
				// not 'sub' or 'function', reset position
				position = p0;
			}
		}

		// done
		return sToken;
	}

	/// <summary>
	/// Parses the next parameters in the script if they are enclosed by '(' and ')'.
	/// </summary>
	private ArrayList ParseArguments()
	{
		return ParseArguments(false);
	}
	private ArrayList ParseArguments(bool allowByref)
	{
		// save position in case we don't have any arguments
		int p0 = position;
		ScriptToken tk = currentToken;
		NextToken();
		if (currentToken.TokenId != TKID.OPEN)
		{
			// Any token other than '(' restores the saved position and token, so a name without
			// parentheses consumes nothing.
			position = p0;
			currentToken = tk;
			return null;
		}

		// parse arguments
		p0 = position;
		NextToken();
		// Empty parentheses return null, the same as having no parentheses, so "f()" and "f" both
		// count as zero arguments.
		if (currentToken.TokenId == TKID.CLOSE)
			return null;
		else
			position = p0;

		ArrayList al = new ArrayList();
		int arg_type = ParseArgumentKind(allowByref);
		p0 = position;
		ScriptNode node = ParseExpression();
		// The label is the source text of the argument without its terminating ',' or ')', which
		// is the final character consumed.
		node.Label = text.Substring(p0, position - p0 - 1).Trim();
		node.Position = arg_type;
		al.Add(node);

		while (currentToken.TokenId == TKID.COMMA)
		{
			arg_type = ParseArgumentKind(allowByref);
			p0 = position;
			node = ParseExpression();
			node.Label = text.Substring(p0, position - p0 - 1).Trim();
			node.Position = arg_type;
			al.Add(node);
		}
		if (currentToken.TokenId != TKID.CLOSE)
			ThrowError();

		return al;
	}
	private int ParseArgumentKind(bool allowByref)
	{
		int rt = BYDEFAULT;
		if (allowByref)
		{
			int p0 = position;
			ScriptToken tk = currentToken;
			NextToken();
			if (currentToken.TokenId == TKID.BYREF || currentToken.TokenId == TKID.BYVAL)
			{
				rt = currentToken.TokenId == TKID.BYREF ? BYREF : BYVAL;
			}
			else
			{
				position = p0;
				currentToken = tk;
			}
		}
		return rt;
	}

	private const int BYDEFAULT = 0;
	private const int BYREF = 1;
	private const int BYVAL = 2;

	/// <summary>
	/// Parses the member accesses that follow in the script.
	/// </summary>
	private ArrayList ParseMembers()
	{
		// save position in case we don't have any parameters
		int p0 = position;
		ScriptToken tk = currentToken;
		NextToken();

		// not a member access?
		if (currentToken.TokenId != TKID.MEMBER)
		{
			position = p0;
			currentToken = tk;
			return null;
		}

		// parse member names with following parameters
		ArrayList al = new ArrayList();
		while (currentToken.TokenId == TKID.MEMBER)
		{
			// add member name
			bool quoted;
			// A member name is read directly after the '.' token, so it is never checked against
			// keywords or symbols.
			string sNext = ReadIdentifier(out quoted);
			if (sNext == null)
			{
				ThrowError();
			}
			al.Add(sNext);

			// add parameters
			ArrayList par = ParseArguments();
			if (par != null)
			{
				al.Add(par);
			}

			// continue
			p0 = position;
			NextToken();
		}

		// The position is rewound to just before the token that ended the chain. currentToken
		// still holds that token, so the caller's NextToken rescans it.
		position = p0;
		return al;
	}

	/// <summary>
	/// Compares two strings ignoring case. Returns 0 if they are equal.
	/// </summary>
	public static int CompareNames(string a, string b)
	{
		return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Returns the description of an object.
	/// </summary>
	public static string DescribeValue(object target)
	{
		if (target == null || target == DBNull.Value)
			return C1.WPF.FlexReport.Strings.Null;
		else
			return string.Format("{0}({1})", target, target.GetType().FullName);
	}


	// ** token maps

	// dictionary of functions
	private Dictionary<string, Routine> routines = new Dictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);


	// ** core object model

	// dictionary of script objects
	private Dictionary<string, ScriptProperty> symbols = new Dictionary<string, ScriptProperty>(StringComparer.OrdinalIgnoreCase);

	/// <summary>
	/// Forgets the routines and variables of earlier scripts and registers the standard constants again.
	/// </summary>
	public void Reset()
	{
		routines.Clear();
		RegisterConstants();
	}

	/// <summary>
	/// Clears the object model and recreates the standard constants defined in the core.
	/// </summary>
	public virtual void RegisterConstants()
	{
		// Clears every symbol, including implicitly created variables, before adding the constants
		// again.
		symbols.Clear();

		// standard vb constants
		AddConstant("vbCr", "\r");
		AddConstant("vbCrLf", "\r\n");
		AddConstant("vbLf", "\n");
		AddConstant("vbFormFeed", ((char)12).ToString());
		AddConstant ("vbNewLine", "\r\n");
		AddConstant("vbNullChar", new string(new char[1] { '\0' }));
		AddConstant("vbTab", "\t");
		AddConstant("vbVerticalTab", ((char)11).ToString());

		AddConstant("vbBlack", 0);
		AddConstant("vbRed", 0xff);
		AddConstant("vbGreen", 0xff00);
		AddConstant("vbYellow", 0xffff);
		AddConstant("vbBlue", 0xff0000);
		AddConstant("vbMagenta", 0xff00ff);
		AddConstant("vbCyan", 0xffff00);
		AddConstant("vbWhite", 0xffffff);

		AddConstant("vbEmpty", 0);
		AddConstant("vbNull", 1);
		AddConstant("vbInteger", 2);
		AddConstant("vbLong", 3);
		AddConstant("vbSingle", 4);
		AddConstant("vbDouble", 5);
		AddConstant("vbCurrency", 6);
		AddConstant("vbDate", 7);
		AddConstant("vbString", 8);
		AddConstant("vbObject", 9);
		AddConstant("vbError", 10);
		AddConstant("vbBoolean", 11);
		AddConstant("vbVariant", 12);
		AddConstant("vbDataObject", 13);
		AddConstant("vbDecimal", 14);
		AddConstant("vbByte", 17);
		AddConstant("vbArray", 8192);

		AddConstant("vbOKOnly", 0);
		AddConstant("vbOKCancel", 1);
		AddConstant("vbAbortRetryIgnore", 2);
		AddConstant("vbYesNoCancel", 3);
		AddConstant("vbYesNo", 4);
		AddConstant("vbRetryCancel", 5);
		AddConstant("vbCritical", 16);
		AddConstant("vbQuestion", 32);
		AddConstant("vbExclamation", 48);
		AddConstant("vbInformation", 64);
		AddConstant("vbDefaultButton1", 0);
		AddConstant("vbDefaultButton2", 256);
		AddConstant("vbDefaultButton3", 512);
		AddConstant("vbDefaultButton4", 768);
		AddConstant("vbApplicationModal", 0);
		AddConstant("vbSystemModal", 4096);
	}
	private object LookupSymbol(string name)
	{
		// check local functions
		Routine df = FindRoutine(name);
		if (df != null)
			return df;

		// search external code model
		if (host != null)
		{
			object ot = host.LookupValue(name);
			if (ot != null) return ot;
		}

		// not found, return token wrapper
		ScriptProperty to;
		if (!symbols.TryGetValue(name, out to))
		{
			to = new VariableSymbol(name);
			symbols.Add(name, to);
		}

		return to;
	}
	private void AddConstant(string name, object content)
	{
		ConstantSymbol to = new ConstantSymbol(name, content);
		// Dictionary.Add throws on a duplicate key. This is safe after the Clear in
		// RegisterConstants, but a name added twice would fail.
		symbols.Add(name, to);
	}
	private void AddRoutine(Routine fn)
	{
		// In an unlocked scope, routines are stored as "scopeId.name", so identically named
		// routines from different scopes do not collide. A later definition replaces an earlier
		// one with the same key.
		string name = (isLocked ? "" : scopeId + ".") + fn.Definition.FunctionName;
		routines[name] = fn;
		routinesAdded = true;
	}
	private Routine FindRoutine(string name)
	{
		// avoid dynamic addition of objects to 'this'
		string fQualifiedName = scopeId + "." + name;
		Routine routine;
		// A scope-qualified name takes precedence over an unqualified name from a locked scope.
		if (routines.TryGetValue(fQualifiedName, out routine))
		{
			return routine;
		}

		routines.TryGetValue(name, out routine);
		return routine;
	}

	/// <summary>
	/// Specifies kind of routines to be retrieved with the method GetRoutineNames.
	/// </summary>
	public enum RoutineKind
	{
		/// <summary>
		/// Retrieves both, functions and subs.
		/// </summary>
		All,
		/// <summary>
		/// Retrieves only subs.
		/// </summary>
		Subs,
		/// <summary>
		/// Retrieves only functions.
		/// </summary>
		Functions,
	}

	/// <summary>
	/// Returns the defined subs.
	/// </summary>
	/// <returns>An array of the defined sub names, each followed by parentheses that hold a comma for each argument after the first.</returns>
	public string[] GetSubNames()
	{
		return GetSubNames(false);
	}
	/// <summary>
	/// Returns the defined subs.
	/// </summary>
	/// <param name="useCompoundName">Indicates whether the names are returned in simple or compound format.</param>
	/// <returns>An array of the defined sub names, each followed by parentheses that hold a comma for each argument after the first.</returns>
	public string[] GetSubNames(bool useCompoundName)
	{
		return GetRoutineNames(RoutineKind.Subs, useCompoundName);
	}
	/// <summary>
	/// Returns the defined functions.
	/// </summary>
	/// <returns>An array of the defined function names, each followed by parentheses that hold a comma for each argument after the first.</returns>
	public string[] GetFunctionNames()
	{
		return GetFunctionNames(false);
	}
	/// <summary>
	/// Returns the defined functions.
	/// </summary>
	/// <param name="useCompoundName">Indicates whether the names are returned in simple or compound format.</param>
	/// <returns>An array of the defined function names, each followed by parentheses that hold a comma for each argument after the first.</returns>
	public string[] GetFunctionNames(bool useCompoundName)
	{
		return GetRoutineNames(RoutineKind.Functions, useCompoundName);
	}
	public string[] GetRoutineNames(RoutineKind filter, bool useCompoundName)
	{
		List<string> methodNames = new List<string>();
		foreach (var fc in routines)
		{
			if (filter == RoutineKind.All || (filter == RoutineKind.Functions) == fc.Value.IsFunction)
			{
				string methodName = null;
				string qualName = fc.Key;
				// Unqualified names are always listed. When useCompoundName is false, qualified
				// names are listed only for the current scope, without the prefix; when it is
				// true, qualified names are listed whole.
				if (!(qualName.Contains(".")))
				{
					methodName = qualName;
				}
				else if (!useCompoundName)
				{
					int pos = qualName.LastIndexOf('.');
					if (qualName.Substring(0, pos) == scopeId)
					{
						methodName = qualName.Substring(pos + 1);
					}
				}
				else
				{
					methodName = qualName;
				}
				if (methodName != null)
				{
					FunctionCall funcExpr = fc.Value.Definition;
					int n = funcExpr.Arguments != null ? funcExpr.Arguments.Count : 0;
					string resultName = methodName + "(";
					// Writes one comma for each argument after the first. For example, 3 arguments
					// give "f(,,)", and 0 or 1 arguments give "f()".
					for (int i = 0; i < n - 1; i++)
						resultName += ",";
					resultName += ")";
					methodNames.Add(resultName);
				}
			}
		}
		return methodNames.ToArray();
	}


	// ** regex
	// regex to close single-line 'if ... then ...' statements with an 'EndIf'
	private static Regex ifThenRegex = new Regex(
		@"(?<stmt>if[ \t]+.*[ \t]+then[ \t]+[^'\n\r]+)[^\n\r]*[\n\r]+",
		RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
	private static Regex endIfRegex = new Regex(
		@"end if",
		RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);


	// ** tokens

	// dictionary of operators
	private static Dictionary<string, ScriptToken> operators = ScriptToken.Operators;

	// dictionary of keywords (built-ins)
	private static Dictionary<string, ScriptToken> keywords = ScriptToken.Keywords;

	// script engine context
	private string text;
	private int length, position;
	private ScriptToken currentToken;
	private string currentName;
	private string scopeId;
	private bool isLocked;
	private bool routinesAdded;
	private ValueConverter host;
	private bool isExplicit;
}
