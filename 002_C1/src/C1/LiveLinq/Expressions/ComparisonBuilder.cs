using System;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// Builds the comparisons that indexed queries plan with: bounds of a key range, and year
	/// ranges of dates.
	/// </summary>
	internal static class ComparisonBuilder
	{
		/// <summary>
		/// A predicate as the planner takes it; predicates are planned as written.
		/// </summary>
		public static Expression<Func<T, TResult>> PrepareLambda<T, TResult>(Expression<Func<T, TResult>> lambda)
		{
			return lambda;
		}

		public static Function<T, TResult> PrepareFunction<T, TResult>(Function<T, TResult> function)
		{
			return function;
		}

		public static Function<T, TResult> PrepareKeySelector<T, TResult>(Function<T, TResult> keySelector)
		{
			return keySelector;
		}

		/// <summary>
		/// key &gt;= bound (or &gt; when not inclusive).
		/// </summary>
		public static BinaryExpression GreaterThan(Expression key, Expression bound, bool inclusive)
		{
			return Compare(key, bound, inclusive ? ExpressionType.GreaterThanOrEqual : ExpressionType.GreaterThan);
		}

		/// <summary>
		/// key &lt;= bound (or &lt; when not inclusive).
		/// </summary>
		public static BinaryExpression LessThan(Expression key, Expression bound, bool inclusive)
		{
			return Compare(key, bound, inclusive ? ExpressionType.LessThanOrEqual : ExpressionType.LessThan);
		}

		/// <summary>
		/// Compares two values; strings and other types without comparison operators are compared
		/// through Comparer&lt;T&gt;.Default.
		/// </summary>
		private static BinaryExpression Compare(Expression left, Expression right, ExpressionType comparison)
		{
			right = ExpressionExtensions.EnsureType(right, left.Type);
			var type = Nullable.GetUnderlyingType(left.Type) ?? left.Type;
			if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan))
				return Expression.MakeBinary(comparison, left, right);
			var comparerType = typeof(System.Collections.Generic.Comparer<>).MakeGenericType(left.Type);
			var comparer = Expression.Property(null, comparerType.GetProperty("Default"));
			var call = Expression.Call(comparer, comparerType.GetMethod("Compare", new[] { left.Type, left.Type }), left, right);
			return Expression.MakeBinary(comparison, call, Expression.Constant(0));
		}

		/// <summary>
		/// The first day of the year given by an integer expression.
		/// </summary>
		public static Expression StartOfYear(Expression year)
		{
			return Expression.New(typeof(DateTime).GetConstructor(new[] { typeof(int), typeof(int), typeof(int) }),
				ExpressionExtensions.EnsureType(year, typeof(int)), Expression.Constant(1), Expression.Constant(1));
		}

		public static Expression StartOfNextYear(Expression year)
		{
			return StartOfYear(Expression.Add(ExpressionExtensions.EnsureType(year, typeof(int)), Expression.Constant(1)));
		}
	}
}
