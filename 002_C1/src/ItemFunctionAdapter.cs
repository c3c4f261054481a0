/*
 * Lifts functions written over plain items into functions over Row wrappers, for one or two
 * arguments. The expression tree is rebuilt so that the item parameter becomes the row's item,
 * under the Row parameter. The unary adapter also builds its delegate from the inner function's
 * own compiled delegate and does not compile the rebuilt tree.
 */
#pragma warning disable

using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

internal class ItemFunctionAdapter<T, TResult> : Function<Row<T>, TResult>
{
	private Function<T, TResult> _innerFunction;

	public Function<T, TResult> InnerFunction
	{
		get { return _innerFunction; }
		private set { _innerFunction = value; }
	}

	/// <summary>
	/// An adapter counts as an identity exactly when the inner item function does.
	/// </summary>
	public override bool IsIdentityFunction(bool strict)
	{
		return InnerFunction.IsIdentityFunction(strict);
	}

	private static Expression<Func<Row<T>, TResult>> ConvertExpression(Expression<Func<T, TResult>> expression)
	{
		// The inner lambda's body is extracted against Row<T>.ParameterItem and wrapped in a new
		// lambda over Row<T>.Parameter.
		return Lambda.Function<Row<T>, TResult>(Lambda.ExtractBody(expression, Row<T>.ParameterItem), Row<T>.Parameter);
	}

	public ItemFunctionAdapter(Function<T, TResult> innerFunction)
		: base(ConvertExpression(innerFunction.Expression))
	{
		InnerFunction = innerFunction;
	}

	protected override Func<Row<T>, TResult> Compile()
	{
		var itemDelegate = InnerFunction.AsDelegate();
		// Calls the inner delegate on row.Item, so rows are unwrapped on every call.
		return row => itemDelegate(row.Item);
	}
}

internal class BinaryItemFunctionAdapter<T1, T2, TResult> : BinaryFunction<Row<T1>, Row<T2>, TResult>
{
	private BinaryFunction<T1, T2, TResult> _innerFunction;

	public BinaryFunction<T1, T2, TResult> InnerFunction
	{
		get { return _innerFunction; }
		private set { _innerFunction = value; }
	}

	private static Expression<Func<Row<T1>, Row<T2>, TResult>> ConvertExpression(Expression<Func<T1, T2, TResult>> expression)
	{
		// Works like the unary version: each item parameter maps to its own row's item, in the
		// same order as the row parameters.
		return Lambda.Function<Row<T1>, Row<T2>, TResult>(Lambda.ExtractBody(expression, Row<T1>.ParameterItem, Row<T2>.ParameterItem), Row<T1>.Parameter, Row<T2>.Parameter);
	}

	public BinaryItemFunctionAdapter(BinaryFunction<T1, T2, TResult> innerFunction)
		: base(ConvertExpression(innerFunction.Expression))
	{
		InnerFunction = innerFunction;
	}
}
