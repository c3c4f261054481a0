using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace C1.LiveLinq.Expressions
{
	/// <summary>
	/// A one-argument function kept both as an expression (for analysis and rewriting) and as a
	/// compiled delegate (for evaluation). The delegate is compiled on first use.
	/// </summary>
	internal class Function<T, TResult>
	{
		private readonly Expression<Func<T, TResult>> _expression;
		private Func<T, TResult> _delegate;

		public Function(Expression<Func<T, TResult>> expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			_expression = expression;
		}

		public Function(LambdaExpression expression)
			: this((Expression<Func<T, TResult>>)expression)
		{
		}

		public Function(Expression body, ParameterExpression parameter)
			: this(System.Linq.Expressions.Expression.Lambda<Func<T, TResult>>(body.Type == typeof(TResult) ? body : System.Linq.Expressions.Expression.Convert(body, typeof(TResult)), parameter))
		{
		}

		public Expression<Func<T, TResult>> Expression
		{
			get { return _expression; }
		}

		public Expression Body
		{
			get { return _expression.Body; }
		}

		public ParameterExpression Parameter
		{
			get { return _expression.Parameters[0]; }
		}

		public ReadOnlyCollection<ParameterExpression> Parameters
		{
			get { return _expression.Parameters; }
		}

		/// <summary>
		/// The function's expression; the name is that of the argument it was given as.
		/// </summary>
		public Expression<Func<T, TResult>> AsLambdaSafe(string name)
		{
			return _expression;
		}

		public Func<T, TResult> AsDelegate()
		{
			if (_delegate == null)
				_delegate = Compile();
			return _delegate;
		}

		protected virtual Func<T, TResult> Compile()
		{
			return _expression.Compile();
		}

		public TResult Invoke(T argument)
		{
			return AsDelegate()(argument);
		}

		/// <summary>
		/// True when the function returns its argument; unless strict, a conversion of the
		/// argument counts too.
		/// </summary>
		public virtual bool IsIdentityFunction(bool strict = false)
		{
			Expression body = Body;
			if (!strict)
			{
				while (body.NodeType == ExpressionType.Convert || body.NodeType == ExpressionType.ConvertChecked)
					body = ((System.Linq.Expressions.UnaryExpression)body).Operand;
			}
			return body == Parameter;
		}

		/// <summary>
		/// The value of a function whose body does not depend on its parameter.
		/// </summary>
		public TResult GetValue()
		{
			return Invoke(default(T));
		}

		public static implicit operator Function<T, TResult>(Expression<Func<T, TResult>> expression)
		{
			return expression == null ? null : new Function<T, TResult>(expression);
		}

		public static explicit operator Func<T, TResult>(Function<T, TResult> function)
		{
			return function == null ? null : function.AsDelegate();
		}

		public static explicit operator Lambda<Func<T, TResult>>(Function<T, TResult> function)
		{
			return function == null ? null : new Lambda<Func<T, TResult>>(function.Expression);
		}

		/// <summary>
		/// The function that reads the argument back from the result, when the result keeps it;
		/// null otherwise.
		/// </summary>
		public Lambda<Func<TResult, T>> Invert()
		{
			var inverse = C1.LiveLinq.Expressions.Lambda.Invert(_expression, 0);
			return inverse == null ? null : new Lambda<Func<TResult, T>>((Expression<Func<TResult, T>>)inverse);
		}

		public override string ToString()
		{
			return _expression.ToString();
		}
	}

	/// <summary>
	/// A two-argument function kept as an expression and as a compiled delegate.
	/// </summary>
	internal class BinaryFunction<T1, T2, TResult>
	{
		private readonly Expression<Func<T1, T2, TResult>> _expression;
		private Func<T1, T2, TResult> _delegate;

		public BinaryFunction(Expression<Func<T1, T2, TResult>> expression)
		{
			if (expression == null)
				throw new ArgumentNullException("expression");
			_expression = expression;
		}

		public BinaryFunction(LambdaExpression expression)
			: this((Expression<Func<T1, T2, TResult>>)expression)
		{
		}

		public Expression<Func<T1, T2, TResult>> Expression
		{
			get { return _expression; }
		}

		public Expression Body
		{
			get { return _expression.Body; }
		}

		public ParameterExpression FirstParameter
		{
			get { return _expression.Parameters[0]; }
		}

		public ParameterExpression SecondParameter
		{
			get { return _expression.Parameters[1]; }
		}

		public ReadOnlyCollection<ParameterExpression> Parameters
		{
			get { return _expression.Parameters; }
		}

		public Func<T1, T2, TResult> AsDelegate()
		{
			if (_delegate == null)
				_delegate = Compile();
			return _delegate;
		}

		protected virtual Func<T1, T2, TResult> Compile()
		{
			return _expression.Compile();
		}

		public TResult Invoke(T1 first, T2 second)
		{
			return AsDelegate()(first, second);
		}

		/// <summary>
		/// The same function with its arguments in the other order.
		/// </summary>
		public BinaryFunction<T2, T1, TResult> Swap()
		{
			return new BinaryFunction<T2, T1, TResult>(System.Linq.Expressions.Expression.Lambda<Func<T2, T1, TResult>>(Body, SecondParameter, FirstParameter));
		}

		/// <summary>
		/// The function that reads the first (or second) argument back from the result, when the
		/// result keeps it; null otherwise.
		/// </summary>
		public Function<TResult, T1> InvertFirst()
		{
			var inverse = C1.LiveLinq.Expressions.Lambda.Invert(_expression, 0);
			return inverse == null ? null : new Function<TResult, T1>(inverse);
		}

		public Function<TResult, T2> InvertSecond()
		{
			var inverse = C1.LiveLinq.Expressions.Lambda.Invert(_expression, 1);
			return inverse == null ? null : new Function<TResult, T2>(inverse);
		}

		/// <summary>
		/// Whether the function returns its first (or second) argument; unless strict, a
		/// conversion of it counts too.
		/// </summary>
		public bool IsFirstArgument(bool strict)
		{
			return (strict ? Body : ExpressionExtensions.StripConversion(Body)) == FirstParameter;
		}

		public bool IsSecondArgument(bool strict)
		{
			return (strict ? Body : ExpressionExtensions.StripConversion(Body)) == SecondParameter;
		}

		// The members under the names that the query nodes use.
		public Function<TResult, T1> GetTargetResultSelecter()
		{
			return InvertFirst();
		}

		public static implicit operator BinaryFunction<T1, T2, TResult>(Expression<Func<T1, T2, TResult>> expression)
		{
			return expression == null ? null : new BinaryFunction<T1, T2, TResult>(expression);
		}

		public override string ToString()
		{
			return _expression.ToString();
		}
	}
}
