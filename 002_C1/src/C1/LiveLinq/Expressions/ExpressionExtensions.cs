using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// Rewriting and reading expression trees.
	/// </summary>
	internal static class ExpressionExtensions
	{
		/// <summary>
		/// Returned by a replacer to keep a node and go on into its children.
		/// </summary>
		public static readonly Expression Nothing = Expression.Empty();

		/// <summary>
		/// Rewrites the tree top-down: for each node the replacer gives a replacement (used as
		/// is, not entered) or Nothing (the node is kept and its children are visited).
		/// </summary>
		public static Expression Replace(this Expression expression, Func<Expression, Expression> replacer)
		{
			return expression == null ? null : new Replacer(replacer).Visit(expression);
		}

		public static Expression Replace(this Expression expression, Expression target, Expression replacement)
		{
			return Replace(expression, e => e == target ? replacement : Nothing);
		}

		public static Expression Replace(this Expression expression, Func<Expression, bool> predicate, Expression replacement)
		{
			return Replace(expression, e => predicate(e) ? replacement : Nothing);
		}

		public static Expression Replace(this Expression expression, Func<Expression, bool> predicate, Func<Expression, Expression> replacement)
		{
			return Replace(expression, e => predicate(e) ? replacement(e) : Nothing);
		}

		private sealed class Replacer : ExpressionVisitor
		{
			private readonly Func<Expression, Expression> _replacer;

			public Replacer(Func<Expression, Expression> replacer)
			{
				_replacer = replacer;
			}

			public override Expression Visit(Expression node)
			{
				if (node == null)
					return null;
				var replacement = _replacer(node);
				if (replacement != Nothing)
					return replacement;
				return base.Visit(node);
			}
		}

		/// <summary>
		/// The nodes of the tree, parents before children, entering only the nodes the filter
		/// accepts (the root always).
		/// </summary>
		public static IEnumerable<Expression> Expand(this Expression expression, Func<Expression, bool> enter = null)
		{
			var nodes = new List<Expression>();
			new Collector(nodes, enter).Visit(expression);
			return nodes;
		}

		private sealed class Collector : ExpressionVisitor
		{
			private readonly List<Expression> _nodes;
			private readonly Func<Expression, bool> _enter;

			public Collector(List<Expression> nodes, Func<Expression, bool> enter)
			{
				_nodes = nodes;
				_enter = enter;
			}

			public override Expression Visit(Expression node)
			{
				if (node == null)
					return null;
				_nodes.Add(node);
				if (_nodes.Count > 1 && _enter != null && !_enter(node))
					return node;
				return base.Visit(node);
			}
		}

		/// <summary>
		/// Whether the tree holds the node.
		/// </summary>
		public static bool Contains(this Expression expression, Expression node)
		{
			return Expand(expression).Contains(node);
		}

		/// <summary>
		/// The expression without the conversions around it.
		/// </summary>
		public static Expression StripConversion(this Expression expression)
		{
			while (expression != null && (expression.NodeType == ExpressionType.Convert || expression.NodeType == ExpressionType.ConvertChecked))
				expression = ((System.Linq.Expressions.UnaryExpression)expression).Operand;
			return expression;
		}

		/// <summary>
		/// Whether the tree holds a node of the kind.
		/// </summary>
		public static bool Contains(this Expression expression, ExpressionType nodeType)
		{
			return Expand(expression).Any(e => e.NodeType == nodeType);
		}

		/// <summary>
		/// The expression with every member read of an object that may be null guarded, so that
		/// reading a member of null gives the member type's default instead of failing.
		/// </summary>
		public static Expression EliminateNulls(this Expression expression)
		{
			return Replace(expression, e =>
			{
				var member = e as MemberExpression;
				if (member == null || member.Expression == null || member.Expression.Type.IsValueType)
					return Nothing;
				var target = EliminateNulls(member.Expression);
				var read = Expression.MakeMemberAccess(target, member.Member);
				return Expression.Condition(Expression.Equal(target, Expression.Constant(null, target.Type)),
					Expression.Default(read.Type), read);
			});
		}

		public static Expression EnsureType(Expression expression, Type type)
		{
			return expression.Type == type ? expression : Expression.Convert(expression, type);
		}

		/// <summary>
		/// The value of an expression that does not depend on parameters.
		/// </summary>
		public static T Eval<T>(this Expression expression)
		{
			var constant = expression as ConstantExpression;
			if (constant != null)
				return (T)constant.Value;
			return Expression.Lambda<Func<T>>(EnsureType(expression, typeof(T))).Compile()();
		}

		public static KeyValue<T> ToConst<T>(Expression expression)
		{
			return new KeyValue<T>(expression);
		}

		public static bool IsIdentityFunction(LambdaExpression lambda)
		{
			return lambda != null && lambda.Parameters.Count == 1 && StripConversion(lambda.Body) == lambda.Parameters[0];
		}

		public static bool IsLogicalAnd(Expression expression)
		{
			return expression != null && (expression.NodeType == ExpressionType.AndAlso || expression.NodeType == ExpressionType.And)
				&& expression.Type == typeof(bool);
		}

		/// <summary>
		/// Both conditions; a null condition is left out.
		/// </summary>
		public static Expression SafeAndAlso(Expression left, Expression right)
		{
			if (left == null)
				return right;
			if (right == null)
				return left;
			return Expression.AndAlso(left, right);
		}

		/// <summary>
		/// A predicate that holds when both predicates (over the same kind of parameter) hold;
		/// a null predicate is left out.
		/// </summary>
		public static LambdaExpression AndAlso(LambdaExpression left, LambdaExpression right)
		{
			if (left == null)
				return right;
			if (right == null)
				return left;
			var body = Replace(right.Body, right.Parameters[0], left.Parameters[0]);
			return Expression.Lambda(Expression.AndAlso(left.Body, body), left.Parameters);
		}

		public static Expression<Func<T, bool>> AndAlso<T>(Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
		{
			return (Expression<Func<T, bool>>)AndAlso((LambdaExpression)left, (LambdaExpression)right);
		}

		public static Function<T, bool> AndAlso<T>(Function<T, bool> left, Expression<Func<T, bool>> right)
		{
			var combined = AndAlso((LambdaExpression)(left == null ? null : left.Expression), right);
			return combined == null ? null : new Function<T, bool>(combined);
		}

		public static LambdaExpression SafeAndAlso(LambdaExpression left, LambdaExpression right)
		{
			return AndAlso(left, right);
		}

		public static bool DeepEquals(Expression x, Expression y, ExpressionComparisonOptions options)
		{
			return new ExpressionEqualityComparer(options).Equals(x, y);
		}
	}
}
