using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// Building and taking apart lambda expressions: typed lambdas from a body and parameters,
	/// bodies with their parameters replaced, inverses of projections.
	/// </summary>
	internal static class Lambda
	{
		#region Functions from expressions and delegates
		public static Function<T, TResult> ToFunc<T, TResult>(this Expression<Func<T, TResult>> expression)
		{
			return expression == null ? null : new Function<T, TResult>(expression);
		}

		public static BinaryFunction<T1, T2, TResult> ToFunc<T1, T2, TResult>(this Expression<Func<T1, T2, TResult>> expression)
		{
			return expression == null ? null : new BinaryFunction<T1, T2, TResult>(expression);
		}

		/// <summary>
		/// A function that calls a delegate; its expression is the call of the delegate.
		/// </summary>
		public static Function<T, TResult> ToFunc<T, TResult>(Func<T, TResult> function)
		{
			if (function == null)
				return null;
			var parameter = Expression.Parameter(typeof(T), "x");
			return new Function<T, TResult>(Expression.Lambda<Func<T, TResult>>(Expression.Invoke(Expression.Constant(function), parameter), parameter));
		}

		public static BinaryFunction<T1, T2, TResult> ToFunc<T1, T2, TResult>(Func<T1, T2, TResult> function)
		{
			if (function == null)
				return null;
			var first = Expression.Parameter(typeof(T1), "x");
			var second = Expression.Parameter(typeof(T2), "y");
			return new BinaryFunction<T1, T2, TResult>(Expression.Lambda<Func<T1, T2, TResult>>(Expression.Invoke(Expression.Constant(function), first, second), first, second));
		}
		#endregion

		#region Building lambdas
		public static LambdaExpression Function(Expression body, params ParameterExpression[] parameters)
		{
			return Expression.Lambda(body, parameters);
		}

		public static Expression<Func<T, TResult>> Function<T, TResult>(Expression body, ParameterExpression parameter)
		{
			return Expression.Lambda<Func<T, TResult>>(ExpressionExtensions.EnsureType(body, typeof(TResult)), parameter);
		}

		public static Expression<Func<T1, T2, TResult>> Function<T1, T2, TResult>(Expression body, ParameterExpression first, ParameterExpression second)
		{
			return Expression.Lambda<Func<T1, T2, TResult>>(ExpressionExtensions.EnsureType(body, typeof(TResult)), first, second);
		}

		/// <summary>
		/// The body of the lambda with its parameters replaced by the given expressions, in order.
		/// </summary>
		public static Expression ExtractBody(LambdaExpression lambda, params Expression[] arguments)
		{
			var body = lambda.Body;
			for (int i = 0; i < arguments.Length && i < lambda.Parameters.Count; i++)
				body = ExpressionExtensions.Replace(body, lambda.Parameters[i], arguments[i]);
			return body;
		}

		public static Expression ExtractBody<T1, T2, TResult>(Expression<Func<T1, T2, TResult>> lambda, Expression first, Expression second)
		{
			return ExtractBody((LambdaExpression)lambda, first, second);
		}

		/// <summary>
		/// The lambda with its body converted to the type.
		/// </summary>
		public static LambdaExpression MakeReturnType(LambdaExpression lambda, Type type)
		{
			if (lambda.Body.Type == type)
				return lambda;
			return Expression.Lambda(Expression.Convert(lambda.Body, type), lambda.Parameters);
		}

		/// <summary>
		/// The lambda taking parameters of the type, converted to the original parameter types
		/// inside.
		/// </summary>
		public static LambdaExpression MakeParameterTypes(LambdaExpression lambda, Type type)
		{
			var parameters = lambda.Parameters.Select(p => p.Type == type ? p : Expression.Parameter(type, p.Name)).ToArray();
			var body = lambda.Body;
			for (int i = 0; i < parameters.Length; i++)
			{
				if (parameters[i] != lambda.Parameters[i])
					body = ExpressionExtensions.Replace(body, lambda.Parameters[i], Expression.Convert(parameters[i], lambda.Parameters[i].Type));
			}
			return Expression.Lambda(body, parameters);
		}

		/// <summary>
		/// The lambda without a conversion of its result.
		/// </summary>
		public static LambdaExpression RemoveResultConversion(LambdaExpression lambda)
		{
			var body = ExpressionExtensions.StripConversion(lambda.Body);
			return body == lambda.Body ? lambda : Expression.Lambda(body, lambda.Parameters);
		}
		#endregion

		#region Dependencies
		public static bool IsDependentOnParameters(this LambdaExpression lambda)
		{
			return lambda.Parameters.Any(p => ExpressionExtensions.Contains(lambda.Body, p));
		}

		public static bool DependsOnParameter(LambdaExpression lambda, int index)
		{
			return ExpressionExtensions.Contains(lambda.Body, lambda.Parameters[index]);
		}
		#endregion

		#region Inverses
		/// <summary>
		/// For a projection that keeps its parameter at the given position (the parameter itself,
		/// or a member of a new object), the lambda that reads that parameter back from the
		/// projection's result; null when the projection does not keep it.
		/// </summary>
		public static LambdaExpression Invert(LambdaExpression projection, int parameterIndex)
		{
			if (projection == null || parameterIndex >= projection.Parameters.Count)
				return null;
			var target = projection.Parameters[parameterIndex];
			var result = Expression.Parameter(projection.Body.Type, "r");
			var path = FindPath(ExpressionExtensions.StripConversion(projection.Body), target, result);
			return path == null ? null : Expression.Lambda(path, result);
		}

		private static Expression FindPath(Expression body, ParameterExpression target, Expression result)
		{
			if (body == target)
				return result;
			var newExpression = body as NewExpression;
			if (newExpression != null && newExpression.Members != null)
			{
				for (int i = 0; i < newExpression.Arguments.Count; i++)
				{
					var path = FindPath(ExpressionExtensions.StripConversion(newExpression.Arguments[i]), target, Expression.MakeMemberAccess(result, newExpression.Members[i]));
					if (path != null)
						return path;
				}
			}
			var memberInit = body as MemberInitExpression;
			if (memberInit != null)
			{
				foreach (var binding in memberInit.Bindings.OfType<MemberAssignment>())
				{
					var path = FindPath(ExpressionExtensions.StripConversion(binding.Expression), target, Expression.MakeMemberAccess(result, binding.Member));
					if (path != null)
						return path;
				}
			}
			return null;
		}

		/// <summary>
		/// The expression rewritten in terms of the inverse's result: every part of its body that
		/// is the inverse's body (read on the same parameter) becomes the new lambda's parameter.
		/// For example p => p.City == "Oslo" with the key p => p.City gives k => k == "Oslo".
		/// Null when the body still uses its parameter otherwise (p => p.Age > 30 with the same
		/// key), or without an inverse.
		/// </summary>
		public static LambdaExpression InvertSubstitution(LambdaExpression expression, LambdaExpression inverse)
		{
			if (expression == null || inverse == null || expression.Parameters.Count != 1 || inverse.Parameters.Count != 1)
				return null;
			var source = expression.Parameters[0];
			if (inverse.Parameters[0].Type != source.Type)
				return null;
			var pattern = ExpressionExtensions.Replace(ExpressionExtensions.StripConversion(inverse.Body), inverse.Parameters[0], source);
			var result = Expression.Parameter(pattern.Type, "k");
			var body = ExpressionExtensions.Replace(expression.Body,
				e => ExpressionExtensions.DeepEquals(ExpressionExtensions.StripConversion(e), pattern, ExpressionComparisonOptions.None),
				result);
			if (ExpressionExtensions.Contains(body, source))
				return null;
			return Expression.Lambda(body, result);
		}
		#endregion

		/// <summary>
		/// The lambda as text, as it goes in an XML attribute.
		/// </summary>
		public static string ToXmlFriendlyString(LambdaExpression lambda)
		{
			return lambda == null ? string.Empty : lambda.ToString();
		}
	}

	/// <summary>
	/// A lambda of the delegate type TDelegate, compiled when it is used as a delegate.
	/// </summary>
	internal sealed class Lambda<TDelegate> where TDelegate : class
	{
		private readonly Expression<TDelegate> _expression;
		private TDelegate _compiled;

		public Lambda(Expression<TDelegate> expression)
		{
			_expression = expression;
		}

		public Expression<TDelegate> Expression
		{
			get { return _expression; }
		}

		public static explicit operator TDelegate(Lambda<TDelegate> lambda)
		{
			if (lambda == null)
				return null;
			if (lambda._compiled == null)
				lambda._compiled = lambda._expression.Compile();
			return lambda._compiled;
		}
	}
}
