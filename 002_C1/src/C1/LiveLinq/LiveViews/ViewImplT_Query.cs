/*
 * Lets the optimizer turn a predicate or ordering keys into view operators stacked on this view.
 * Where picks its operator from the order mode. CreateOrderingKey builds a typed key by
 * reflection, since the key type is known only at run time from the lambda body's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews.Selection;
using C1.LiveLinq.Optimization.LogicalOperators;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// A view as a node of a query that the optimizer rewrites: filtering and sorting on top of
	/// it make the same operators as View&lt;T&gt;.Where and OrderBy.
	/// </summary>
	internal abstract partial class ViewImpl<T>
	{
		private bool _isOptimized;
		private bool _orderIsRemoved;

		bool IOperatorNode.IsOptimized
		{
			get { return _isOptimized; }
			set { _isOptimized = value; }
		}

		bool IOperatorNode.OrderIsRemoved
		{
			get { return _orderIsRemoved; }
			set { _orderIsRemoved = value; }
		}

		IWhereNode IQueryNode.Where(LambdaExpression predicate, ViewOrderMode order)
		{
			var function = new Function<T, bool>(predicate);
			// Preserved and PartiallyPreserved get where operators that keep order; any other mode
			// gets a selection set.
			switch (ViewOrderMode.ToViewOrder(order))
			{
				case ViewOrder.Preserved:
					return new PreservedWhereOperator<T>(MakeUnaryViewArgs(), function, true);
				case ViewOrder.PartiallyPreserved:
					return new PartialWhereOperator<T>(MakeUnaryViewArgs(), function, true);
				default:
					return new SelectionSetView<T>(MakeUnaryViewArgs(), function);
			}
		}

		IOrderByNode IQueryNode.OrderBy(IList<IKeyComponent> keys)
		{
			// Every key must be an IKeyComparer<T>; otherwise Cast throws once the keys are
			// enumerated.
			return new SortedViewImpl<T>(MakeUnaryViewArgs(), keys.Cast<IKeyComparer<T>>());
		}

		IKeyComponent IQueryNode.CreateOrderingKey(LambdaExpression keySelector, Order order)
		{
			// The string must match the private static method below; if it is renamed, GetMethod
			// returns null.
			var method = typeof(ViewImpl<T>).GetMethod("CreateOrderKey", BindingFlags.NonPublic | BindingFlags.Static)
				.MakeGenericMethod(keySelector.Body.Type);
			// Any order other than Descending counts as ascending.
			return (IKeyComponent)method.Invoke(null, new object[] { keySelector, order != C1.LiveLinq.Order.Descending });
		}

		private static IKeyComponent CreateOrderKey<TKey>(LambdaExpression keySelector, bool ascending)
		{
			return new OrderKey2<T, TKey>(new Function<T, TKey>((Expression<Func<T, TKey>>)keySelector), ascending);
		}
	}
}
