/*
 * Bundles a join's result selector, join operator and result order. Each constructor rejects a
 * null selector and fills in defaults: the Equal operator and Unordered order. IsValid lets
 * callers check a value before using it.
 */
using System;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

internal struct JoinSpec<TOuter, TInner, TResult>
{
	BinaryFunction<TOuter, TInner, TResult> resultSelector;
	JoinOperator joinOperator;
	Order order;

	internal BinaryFunction<TOuter, TInner, TResult> ResultSelector
	{
		get { return this.resultSelector; }
		private set { this.resultSelector = value; }
	}

	public Expression<Func<TOuter, TInner, TResult>> ResultExpression
	{ get { return this.ResultSelector.Expression; } }

	public JoinOperator Operator
	{
		get { return this.joinOperator; }
		private set { this.joinOperator = value; }
	}

	public Order Order
	{
		get { return this.order; }
		private set { this.order = value; }
	}

	/// <summary>
	/// Every constructor except the one taking only a selector chains down to this one.
	/// </summary>
	internal JoinSpec(BinaryFunction<TOuter, TInner, TResult> resultSelector, JoinOperator joinOperator, Order order)
		: this()
	{
		Argument.NotNull(resultSelector, "resultSelector");
		ResultSelector = resultSelector;
		Order = order;
		Operator = joinOperator;
	}

	public JoinSpec(BinaryFunction<TOuter, TInner, TResult> resultSelector, JoinOperator joinOperator)
		: this(resultSelector, joinOperator, C1.LiveLinq.Order.Unordered)
	{ }

	public JoinSpec(Func<TOuter, TInner, TResult> resultSelector, JoinOperator joinOperator)
		: this(Lambda.ToFunc<TOuter, TInner, TResult>(resultSelector), joinOperator)
	{ }

	public JoinSpec(BinaryFunction<TOuter, TInner, TResult> resultSelector, Order order)
		: this(resultSelector, JoinOperator.Equal, order)
	{ }

	/// <summary>
	/// Gives the same result as chaining through the other constructors: Equal and Unordered.
	/// </summary>
	public JoinSpec(BinaryFunction<TOuter, TInner, TResult> resultSelector)
		: this()
	{
		Argument.NotNull(resultSelector, "resultSelector");
		ResultSelector = resultSelector;
		Order = C1.LiveLinq.Order.Unordered;
		Operator = JoinOperator.Equal;
	}

	public JoinSpec(Func<TOuter, TInner, TResult> resultSelector)
		: this(Lambda.ToFunc<TOuter, TInner, TResult>(resultSelector))
	{ }

	/// <summary>
	/// Operator under the name that the index scans read.
	/// </summary>
	internal JoinOperator JoinOperator
	{
		// Reads the same field as Operator, so the two always agree.
		get { return this.joinOperator; }
	}

	internal bool IsValid
	{
		get
		{
			// A default(JoinSpec) fails here because its selector is null. An enum cast from an
			// undefined number, such as (Order)99, also fails Enum.IsDefined.
			return ResultSelector != null
				&& Enum.IsDefined(typeof(C1.LiveLinq.Order), Order)
				&& Enum.IsDefined(typeof(JoinOperator), Operator);
		}
	}
}
