using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq
{
	/// <summary>
	/// A source that gives its items a hash of their own (the Id of an IndexableObject).
	/// </summary>
	internal interface IOrdinalIndexed<T>
	{
		int ComputeHash(T item);
		bool IsIndexable { get; }
	}

	/// <summary>
	/// Marks a view operator whose rows keep no edit state of their own.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	internal sealed class NoStateTrackingAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a property descriptor or collection that is already prepared to be shown to data
	/// binding.
	/// </summary>
	internal interface IPreparedForExposion
	{
	}

	/// <summary>
	/// Thrown when a query cannot be run with the indexes it asks for.
	/// </summary>
	[Serializable]
	public class QueryOptimizationException : InvalidOperationException
	{
		public QueryOptimizationException(string message)
			: base(message)
		{
		}

		public QueryOptimizationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}

	/// <summary>
	/// The value of an indexing hint in an XML query; hints only mark the query and have no value
	/// of their own.
	/// </summary>
	public sealed class XHint
	{
		private XHint()
		{
		}
	}

	/// <summary>
	/// Shows the items of a collection in the debugger.
	/// </summary>
	internal sealed class CollectionDebugView
	{
		private readonly IEnumerable _collection;

		public CollectionDebugView(IEnumerable collection)
		{
			_collection = collection;
		}

		[DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
		public object[] Items
		{
			get { return _collection.Cast<object>().ToArray(); }
		}
	}
}

/// <summary>
/// A key value given in a query: an expression that does not depend on the query's items, read
/// when the query runs.
/// </summary>
internal sealed class KeyValue<T>
{
	private readonly Expression _expression;
	private Func<T> _value;

	public KeyValue(Expression expression)
	{
		_expression = expression;
	}

	public Expression Body
	{
		get { return _expression; }
	}

	public T GetValue()
	{
		var constant = _expression as ConstantExpression;
		if (constant != null)
			return (T)constant.Value;
		if (_value == null)
		{
			var body = _expression.Type == typeof(T) ? _expression : Expression.Convert(_expression, typeof(T));
			_value = Expression.Lambda<Func<T>>(body).Compile();
		}
		return _value();
	}

	public T Value()
	{
		return GetValue();
	}

	public Expression Function
	{
		get { return _expression; }
	}
}
