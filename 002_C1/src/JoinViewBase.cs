/*
 * Base for key joins over two key-function views: the first argument is the outer side and the
 * second the inner. It repacks the arguments as ViewSources for cloning. As an order node, it
 * exposes the outer key as the key selector, the inner key as the then-key and the transformation
 * as the selector. It reports the join as unordered and not stable, and reordering it throws. Both
 * key lambdas are added to the used expressions.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

internal abstract class JoinViewBase<X, I, K, Y> : BinaryViewImpl<X, I, Y>, IOrderNode, IBinaryNode, IOperatorNode, IQueryNode
{
	protected abstract BinaryViewImpl<X, I, Y> Clone(ViewSources<X, I, K> sources);

	public FunctionView2<X, K> OuterView
	{
		get
		{
			// The `as` cast yields null when the first argument is not a FunctionView2 with this
			// key type.
			return FirstArg as FunctionView2<X, K>;
		}
	}

	public FunctionView2<I, K> InnerView
	{
		get
		{
			return SecondArg as FunctionView2<I, K>;
		}
	}

	internal ViewSources<X, I, K> Options
	{
		get
		{
			return new ViewSources<X, I, K>
			{
				OuterView = OuterView,
				InnerView = InnerView,
				IsUpdating = IsUpdateTarget
			};
		}
	}

	protected JoinViewBase(ViewSources<X, I, K> sources) : base(sources.ToOptions())
	{
	}

	protected override BinaryViewImpl<X, I, Y> Clone(ViewState2<X, I> options)
	{
		// The base clone options are turned back into ViewSources, and the subclass's Clone builds
		// the copy.
		return Clone(ViewSources<X, I, K>.FromOptions(options));
	}

	IOrderNode IOrderNode.WithOrder(Order order)
	{
		throw new NotSupportedException();
	}

	LambdaExpression IOrderNode.ThenKeySelector
	{
		get
		{
			return InnerView.Function.Expression;
		}
	}

	Order IOrderNode.Direction
	{
		get
		{
			return C1.LiveLinq.Order.Unordered;
		}
	}

	LambdaExpression IOrderNode.KeySelector
	{
		get
		{
			return OuterView.Function.Expression;
		}
	}

	LambdaExpression IOrderNode.Selector
	{
		get
		{
			return Transformation.ItemExpression;
		}
	}

	bool IOrderNode.IsStable
	{
		get
		{
			return false;
		}
	}

	protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
	{
		List<KeyValuePair<int?, LambdaExpression>> expressions = base.GetUsedExpressions();
		// The outer key expression is filed under parameter index 0 and the inner under 1.
		expressions.Add(0, OuterView.Function.Expression);
		expressions.Add(1, InnerView.Function.Expression);
		return expressions;
	}
}
