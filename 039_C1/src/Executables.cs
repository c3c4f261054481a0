using C1.WPF.Document;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.ScriptEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Represents a non-returing, statement-type element.
/// </summary>
class ScriptStatement
{
	/// <summary>
	/// Statements form a singly linked chain; each Execute runs its own work and then calls the
	/// base, which runs the rest of the chain recursively.
	/// </summary>
	internal ScriptStatement NextStatement;
	virtual public void Execute(ScriptEvaluator se)
	{
		if (this.NextStatement != null)
		{
			this.NextStatement.Execute(se);
		}
	}
}

#region Assign
/// <summary>
/// Represents a statement that assigns value to a name or a field.
/// </summary>
class AssignStatement : ScriptStatement
{	
	internal ScriptAccessor Target;
	internal ScriptNode Source;

	public override void Execute(ScriptEvaluator se)
	{
		// A null Target means an expression statement: the source is still evaluated for its side
		// effects and the result is dropped.
		if (Target != null)
			Target.SetValue(Source.Evaluate());
		else
			Source.Evaluate();

		base.Execute(se);
	}
}

#endregion

#region If

/// <summary>
/// Represents a statement that branches the control flow according to a condition.
/// </summary>
class IfElseStatement : ScriptStatement
{
	internal List<ScriptNode> Conditions = new List<ScriptNode>();
	/// <summary>
	/// Stores the statements corresponding to each of the conditions in 
	/// the if-elseif-else statement construct.
	/// </summary>
	internal List<ScriptStatement> Branches = new List<ScriptStatement>();

	public override void Execute(ScriptEvaluator se)
	{
		int i, N;
		// Conditions are tested in order and only the first one whose value converts to a nonzero
		// double runs its branch; a trailing else branch in Branches has no matching condition and
		// is never reached by this loop.
		for (N = Conditions.Count, i = 0; i < N; ++i)
			if (se.ToDouble(Conditions[i].Evaluate()) != 0.0)
			{
				Branches[i].Execute(se);
				break;
			}
		base.Execute(se);
	}
}

#endregion

#region For

/// <summary>
/// Represents the 'for' construct.
/// </summary>
class ForStatement : ScriptStatement
{
	internal AssignStatement Initializer;
	internal ScriptNode LimitExpression;
	internal ScriptNode StepExpression;
	internal ScriptStatement Body;
	public override void Execute(ScriptEvaluator se)
	{
		Initializer.Execute(se);	// init loop variable
		// Step and limit are evaluated once, before the first iteration, so changes made by the
		// body to their source expressions do not affect the loop; a missing step defaults to 1.
		double step = (StepExpression == null ? 1 : se.ToDouble(StepExpression.Evaluate()));
		double limit = se.ToDouble(LimitExpression.Evaluate());

		// check for infinite loop
		if (step == 0)
			throw new Exception(Strings.ScriptEngineExceptionInfiniteLoop);

		// loop
		while (true)
		{
			// The loop variable is re-read each pass, so a body that assigns to it changes the
			// iteration. The limit is inclusive: from 1 to 3 with step 1 runs for 1, 2 and 3 and
			// stops at 4.
			double i = se.ToDouble(Initializer.Target.Evaluate());  // get i
			if (step > 0 && i > limit || step < 0 && i < limit) break;
			Body.Execute(se);
			Initializer.Target.SetValue(i + step);  // i += step
		}
		base.Execute(se);
	}
}

/// <summary>
/// Represents the 'while' construct.
/// </summary>
class WhileStatement : ScriptStatement
{
	internal ScriptNode Condition;
	internal ScriptStatement Body;
	public override void Execute(ScriptEvaluator se)
	{
		// The condition is re-evaluated before every pass; any value that converts to zero ends
		// the loop, and nothing here bounds the number of passes.
		while (se.ToDouble(Condition.Evaluate()) != 0)
		{
			Body.Execute(se);
		}
		base.Execute(se);
	}
}

#endregion

#region Function

/// <summary>
/// Represents a user-defined function.
/// </summary>
class FunctionCall : ScriptStatement
{
	internal string FunctionName;
	/// <summary>
	/// Stores a list of formal parameters of the function.
	/// </summary>
	internal ArrayList Arguments;
	/// <summary>
	/// Stores the body of the function.
	/// </summary>
	internal ScriptStatement Body;

	/// <summary>
	/// Evalutes the function's body with a specified list of arguments.
	/// </summary>
	/// <param name="se">A <c>ScriptEvaluator</c> object. </param>
	/// <param name="args">The list of arguments.</param>
	public void InvokeFunction(ScriptEvaluator se, ArrayList args)
	{
		// The actual argument expressions are taken from the last element of args when it is an
		// ArrayList; otherwise the call binds no parameters.
		ArrayList argSrcs = ((args != null) && (args.Count > 0) && (args[args.Count - 1] is ArrayList)) ? args[args.Count - 1] as ArrayList : new ArrayList();  // sourece parameter objects

		// assign actual params to formal params 
		for (int i = 0; i < argSrcs.Count; ++i)
		{
			// Every actual argument is evaluated before the body runs, and parameters are bound by
			// position, so Arguments needs at least as many entries as argSrcs.
			object obj = (argSrcs[i] as ScriptNode).Evaluate();
			(Arguments[i] as ScriptAccessor).SetValue(obj);	// assigning value to variable
		}
		Body.Execute(se);	// execute function body
		// After the body runs, values are copied back only for actual arguments that are
		// themselves accessors, and only for formal parameters at Position 0 or 1, which gives
		// those arguments by-reference behaviour.
		for (int i = 0; i < argSrcs.Count; i++)
		{
			ScriptNode expr = Arguments[i] as ScriptNode;
			if (argSrcs[i] is ScriptAccessor)
			{
				if (expr.Position == 0 || expr.Position == 1)
				{ 
					object obj = expr.Evaluate(); // get the return value of variable by the index 'i'
					(argSrcs[i] as ScriptAccessor).SetValue(obj);
				}
			}
		}
	}
}

#endregion
