/*
 * Provides one IEqualityComparer<T> per type through the static Instance. The private constructor
 * picks a strategy: anonymous types compare property by property, View types compare as sets of
 * elements, AggregationView types compare their Value, and any other type uses
 * EqualityComparer<T>.Default. The first three strategies compile expression trees that call the
 * Instance of the comparer for the nested type, so comparison recurses through nested anonymous
 * types and views. Equals settles nulls before the compiled delegate runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

internal class ExpressionEqualityComparer2<T> : IEqualityComparer<T>
{
	/// <summary>
	/// Both delegates are assigned only by the strategy the constructor chooses.
	/// </summary>
	private Func<T, int> hashFunction;
	private Func<T, T, bool> equalsFunction;

	/// <summary>
	/// Checks run in order: anonymous type, View, AggregationView, then default. A type matching
	/// several checks uses the first one.
	/// </summary>
	private ExpressionEqualityComparer2()
	{
		if (ReflectionExtensions.IsAnonymous(typeof(T)))
		{
			InitForAnonymousType();
			return;
		}
		if (typeof(View).IsAssignableFrom(typeof(T)))
		{
			InitForView();
			return;
		}
		if (ReflectionExtensions.IsOfGenericType(typeof(T), typeof(AggregationView<,>)))
		{
			InitForAggregationView();
			return;
		}
		EqualityComparer<T> comparer = EqualityComparer<T>.Default;
		hashFunction = new Func<T, int>(comparer.GetHashCode);
		equalsFunction = new Func<T, T, bool>(comparer.Equals);
	}

	/// <summary>
	/// XOR of element hashes does not depend on order, which fits a set comparison. Equal hashes
	/// cancel in pairs; for example, hashes 5, 5 and 3 give 3.
	/// </summary>
	private static int GetHashCodeOfView<T2>(View<T2> view)
	{
		int hash = 0;
		foreach (T2 item in view)
		{
			hash ^= ExpressionEqualityComparer2<T2>.Instance.GetHashCode(item);
		}
		return hash;
	}

	private static bool ViewsEqual<T2>(View<T2> first, View<T2> second)
	{
		return Sequence.SetEquals<T2>(first, second, ExpressionEqualityComparer2<T2>.Instance);
	}

	/// <summary>
	/// Static-field access to the comparer of another type; reading it inside a compiled delegate
	/// creates that comparer on first use.
	/// </summary>
	private static MemberExpression InstanceField(Type type)
	{
		return Expression.Field(null, typeof(ExpressionEqualityComparer2<>).MakeGenericType(type).GetField("Instance"));
	}

	/// <summary>
	/// Closes the generic helpers over the view's element type and compiles a call to each; the
	/// equality delegate reuses parameter v as its first argument.
	/// </summary>
	private void InitForView()
	{
		Type elementType = ReflectionExtensions.GetSequenceElementType(typeof(T));
		ParameterExpression view = Expression.Parameter(typeof(T), "v");
		MethodInfo hashMethod = typeof(ExpressionEqualityComparer2<T>).GetMethod("GetHashCodeOfView", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(elementType);
		hashFunction = Lambda.Function<T, int>(Expression.Call(null, hashMethod, view), view).Compile();
		MethodInfo equalsMethod = typeof(ExpressionEqualityComparer2<T>).GetMethod("ViewsEqual", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(elementType);
		ParameterExpression view2 = Expression.Parameter(typeof(T), "v2");
		equalsFunction = Lambda.Function<T, T, bool>(Expression.Call(null, equalsMethod, view, view2), view, view2).Compile();
	}

	/// <summary>
	/// Compares and hashes only the Value property, using the comparer of T's sequence element
	/// type.
	/// </summary>
	private void InitForAggregationView()
	{
		Expression comparer = InstanceField(ReflectionExtensions.GetSequenceElementType(typeof(T)));
		ParameterExpression first = Expression.Parameter(typeof(T), "a");
		ParameterExpression second = Expression.Parameter(typeof(T), "a2");
		MemberExpression firstValue = Expression.Property(first, "Value");
		equalsFunction = Lambda.Function<T, T, bool>(Expression.Call(comparer, "Equals", null, firstValue, Expression.Property(second, "Value")), first, second).Compile();
		hashFunction = Lambda.Function<T, int>(Expression.Call(comparer, "GetHashCode", null, firstValue), first).Compile();
	}

	private void InitForAnonymousType()
	{
		PropertyInfo[] properties = typeof(T).GetProperties();
		// With no properties, all instances are equal and hash to 0.
		if (properties.Length == 0)
		{
			equalsFunction = (x, y) => true;
			hashFunction = x => 0;
			return;
		}
		ParameterExpression left = Expression.Parameter(typeof(T), "x");
		ParameterExpression right = Expression.Parameter(typeof(T), "y");
		Expression[] leftProperties = SelectProperties(left, properties);
		Expression[] rightProperties = SelectProperties(right, properties);
		Expression[] comparers = leftProperties.Select(p => InstanceField(p.Type)).ToArray();

		Expression equals = null;
		for (int i = 0; i < leftProperties.Length; i++)
		{
			// Per-property Equals calls are joined in property order into one AND chain, starting
			// from null.
			equals = ExpressionExtensions.SafeAndAlso(equals, Expression.Call(comparers[i], "Equals", null, leftProperties[i], rightProperties[i]));
		}
		equalsFunction = Lambda.Function<T, T, bool>(equals, left, right).Compile();

		Expression hash = null;
		for (int i = 0; i < leftProperties.Length; i++)
		{
			Expression property = leftProperties[i];
			Expression propertyHash = Expression.Call(InstanceField(property.Type), "GetHashCode", null, property);
			// A null reference-type property adds 0 instead of being hashed; for properties A = 7
			// and B = null, the hash is hash(7) XOR 0.
			if (!property.Type.IsValueType)
			{
				propertyHash = Expression.Condition(Expression.NotEqual(property, Expression.Constant(null, property.Type)), propertyHash, Expression.Constant(0));
			}
			if (hash == null)
			{
				hash = propertyHash;
			}
			else
			{
				hash = Expression.MakeBinary(ExpressionType.ExclusiveOr, hash, propertyHash);
			}
		}
		hashFunction = Lambda.Function<T, int>(hash, left).Compile();
	}

	private static Expression[] SelectProperties(Expression instance, PropertyInfo[] properties)
	{
		Expression[] result = new Expression[properties.Length];
		for (int i = 0; i < result.Length; i++)
		{
			result[i] = Expression.Property(instance, properties[i]);
		}
		return result;
	}

	/// <summary>
	/// Two nulls are equal and one null is not; only non-null pairs reach the compiled delegate.
	/// </summary>
	public bool Equals(T x, T y)
	{
		if (x != null)
		{
			return y != null && equalsFunction(x, y);
		}
		if (y != null)
		{
			return false;
		}
		return true;
	}

	public int GetHashCode(T obj)
	{
		return hashFunction(obj);
	}

	/// <summary>
	/// One comparer per closed type, built the first time that type is used.
	/// </summary>
	public static readonly ExpressionEqualityComparer2<T> Instance = new ExpressionEqualityComparer2<T>();
}
