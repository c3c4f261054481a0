using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// One sort key of a query result: a key selector over the items and a direction.
/// </summary>
internal abstract class OrderKey<T> : IKeyComponent<T>, IKeyComponent
{
	protected OrderKey(LambdaExpression keySelector, bool ascending)
	{
		KeySelector = keySelector;
		Ascending = ascending;
	}

	public LambdaExpression KeySelector { get; private set; }

	public bool Ascending { get; private set; }

	public Order Order
	{
		get { return Ascending ? Order.Ascending : Order.Descending; }
	}

	/// <summary>
	/// The same kind of key (same key type and direction) over items of another type.
	/// </summary>
	public abstract OrderKey<TOther> Create<TOther>(LambdaExpression keySelector);

	public abstract int Compare(T x, T y);

	/// <summary>
	/// The index on this key in the source, if the source has one or may create one.
	/// </summary>
	public abstract IIndexScanner<T> FindIndex(IIndexedSource<T> source);

	public abstract IOrderedEnumerable<T> OrderBy(IEnumerable<T> source);

	public abstract IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source);

	public abstract IKeyComponent Clone(LambdaExpression keySelector, Order order);

	object IKeyComponent.ToOrderKey()
	{
		return this;
	}
}

/// <summary>
/// A sort key whose values are of type TKey, compared with the default comparer of the current
/// culture.
/// </summary>
internal sealed class OrderKey<T, TKey> : OrderKey<T>
{
	private readonly Func<T, TKey> _key;
	private readonly IComparer<TKey> _comparer;

	public OrderKey(LambdaExpression keySelector, bool ascending)
		: base(keySelector, ascending)
	{
		_key = ((Expression<Func<T, TKey>>)keySelector).Compile();
		_comparer = ComparerExtensions.GetDefaultComparer<TKey>(true, CultureInfo.CurrentCulture);
	}

	public override IIndexScanner<T> FindIndex(IIndexedSource<T> source)
	{
		var indexes = source.Indexes;
		return indexes.FindScanner(new Function<T, TKey>(KeySelector), indexes.AutoAdd);
	}

	public override OrderKey<TOther> Create<TOther>(LambdaExpression keySelector)
	{
		return new OrderKey<TOther, TKey>(keySelector, Ascending);
	}

	public override int Compare(T x, T y)
	{
		int result = _comparer.Compare(_key(x), _key(y));
		return Ascending ? result : -result;
	}

	public override IOrderedEnumerable<T> OrderBy(IEnumerable<T> source)
	{
		return Ascending ? source.OrderBy(_key, _comparer) : source.OrderByDescending(_key, _comparer);
	}

	public override IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source)
	{
		return Ascending ? source.ThenBy(_key, _comparer) : source.ThenByDescending(_key, _comparer);
	}

	public override IKeyComponent Clone(LambdaExpression keySelector, Order order)
	{
		return new OrderKey<T, TKey>(keySelector, order != Order.Descending);
	}
}

/// <summary>
/// The order of a query's result, as a list of sort keys over the result items. A query that
/// knows no order has none (null).
/// </summary>
internal sealed class OrderSpec<T>
{
	private readonly ReadOnlyCollection<OrderKey<T>> _keys;

	public OrderSpec(IEnumerable<OrderKey<T>> keys)
	{
		_keys = new ReadOnlyCollection<OrderKey<T>>(keys.ToList());
	}

	public OrderSpec(IEnumerable<IKeyComponent> keys)
		: this(keys.Cast<OrderKey<T>>())
	{
	}

	public ReadOnlyCollection<OrderKey<T>> Keys
	{
		get { return _keys; }
	}

	public ReadOnlyCollection<OrderKey<T>> KeyComponents
	{
		get { return _keys; }
	}

	public ReadOnlyCollection<OrderKey<T>> Skeleton
	{
		get { return _keys; }
	}

	internal OrderSpec(OrderedSource<T> source)
		: this(source.OrderKeys)
	{
	}

	/// <summary>
	/// Whether there is an order that a further step can refine.
	/// </summary>
	public bool IsLinkedToParent
	{
		get { return _keys.Count > 0; }
	}

	/// <summary>
	/// The order without its keys (null), or only its first key when asked.
	/// </summary>
	public OrderSpec<T> RemoveOrder(bool keepFirst)
	{
		return keepFirst && _keys.Count > 0 ? new OrderSpec<T>(new[] { _keys[0] }) : null;
	}

	/// <summary>
	/// The order of items read through an index on the key: by that key first, then by this
	/// order.
	/// </summary>
	public OrderSpec<T> ApplyOrder<TKey>(Function<T, TKey> key, bool ascending)
	{
		if (key == null)
			return this;
		return new OrderSpec<T>(new OrderKey<T>[] { new OrderKey<T, TKey>(key.Expression, ascending) }.Concat(_keys));
	}

	/// <summary>
	/// The same order over the results of a projection, given the function that reads the
	/// source item back from a result; null when a key cannot be rewritten.
	/// </summary>
	public OrderSpec<TResult> PushThrough<TResult>(LambdaExpression inverse)
	{
		if (inverse == null)
			return null;
		var keys = new List<OrderKey<TResult>>();
		foreach (var key in _keys)
		{
			// The key (over the source) read through the inverse (result to source).
			var rewritten = Expression.Lambda(ExpressionExtensions.Replace(key.KeySelector.Body, key.KeySelector.Parameters[0], inverse.Body), inverse.Parameters);
			if (rewritten == null)
				return null;
			keys.Add(key.Create<TResult>(rewritten));
		}
		return new OrderSpec<TResult>(keys);
	}

	public OrderSpec<TResult> PushThrough<TResult>(Lambda<Func<TResult, T>> inverse)
	{
		return inverse == null ? null : PushThrough<TResult>(inverse.Expression);
	}

	public OrderSpec<TResult> ApplyOrder<TResult>(Function<TResult, T> inverse)
	{
		return inverse == null ? null : PushThrough<TResult>(inverse.Expression);
	}

	public int Count
	{
		get { return _keys.Count; }
	}

	/// <summary>
	/// Compares two items by the keys in turn.
	/// </summary>
	public int Compare(T x, T y)
	{
		foreach (var key in _keys)
		{
			int result = key.Compare(x, y);
			if (result != 0)
				return result;
		}
		return 0;
	}

	public IEnumerable<T> Apply(IEnumerable<T> source)
	{
		if (_keys.Count == 0)
			return source;
		var ordered = _keys[0].OrderBy(source);
		for (int i = 1; i < _keys.Count; i++)
			ordered = _keys[i].ThenBy(ordered);
		return ordered;
	}

	public static OrderSpec<T> Create<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
	{
		return new OrderSpec<T>(new OrderKey<T>[] { new OrderKey<T, TKey>(keySelector, ascending) });
	}

	public static OrderSpec<T> FromSelector<TKey>(Function<T, TKey> keySelector, bool ascending)
	{
		return Create(keySelector.Expression, ascending);
	}

	/// <summary>
	/// The order of a join's result when the join runs in key order: the result is ordered by
	/// the join key, as far as the result selector shows that key (the left or right item, or
	/// the key itself, as a member of the result). Null when the result does not show it or no
	/// order is asked for.
	/// </summary>
	public static OrderSpec<T> CreateJoinOrder<TRight, TLeft, TResult, TKey>(Order direction, Function<TLeft, TKey> leftKey, Function<TRight, TKey> rightKey, BinaryFunction<TLeft, TRight, TResult> resultSelector)
	{
		if (direction != Order.Ascending && direction != Order.Descending)
			return null;
		var result = Expression.Parameter(typeof(T), "r");
		var left = resultSelector.FirstParameter;
		var right = resultSelector.SecondParameter;

		var candidates = new List<Expression>();
		if (leftKey != null)
		{
			candidates.Add(leftKey.Body.Replace(leftKey.Parameter, left));
			candidates.Add(left);
		}
		if (rightKey != null)
		{
			candidates.Add(rightKey.Body.Replace(rightKey.Parameter, right));
			candidates.Add(right);
		}

		foreach (var candidate in candidates)
		{
			var path = FindPath(resultSelector.Body, candidate, result);
			if (path == null)
				continue;
			// A whole item found in the result is followed by its key.
			Expression keyBody = path;
			if (candidate == left)
				keyBody = leftKey.Body.Replace(leftKey.Parameter, path);
			else if (candidate == right)
				keyBody = rightKey.Body.Replace(rightKey.Parameter, path);
			if (keyBody.Type != typeof(TKey))
				keyBody = Expression.Convert(keyBody, typeof(TKey));
			var selector = Expression.Lambda<Func<T, TKey>>(keyBody, result);
			return Create(selector, direction == Order.Ascending);
		}
		return null;
	}

	/// <summary>
	/// The expression that reads the target from the result: the result itself, or a member of
	/// an anonymous or initialized object built by the selector.
	/// </summary>
	private static Expression FindPath(Expression body, Expression target, Expression result)
	{
		if (SameExpression(body, target))
			return result.Type == target.Type ? result : null;

		var newExpression = body as NewExpression;
		if (newExpression != null && newExpression.Members != null)
		{
			for (int i = 0; i < newExpression.Arguments.Count; i++)
			{
				var inner = FindPath(newExpression.Arguments[i], target, Expression.MakeMemberAccess(result, newExpression.Members[i]));
				if (inner != null)
					return inner;
			}
		}

		var memberInit = body as MemberInitExpression;
		if (memberInit != null)
		{
			foreach (var binding in memberInit.Bindings.OfType<MemberAssignment>())
			{
				var inner = FindPath(binding.Expression, target, Expression.MakeMemberAccess(result, binding.Member));
				if (inner != null)
					return inner;
			}
		}
		return null;
	}

	private static bool SameExpression(Expression x, Expression y)
	{
		if (ReferenceEquals(x, y))
			return true;
		if (x == null || y == null || x.NodeType != y.NodeType || x.Type != y.Type)
			return false;
		var mx = x as MemberExpression;
		var my = y as MemberExpression;
		if (mx != null && my != null)
			return mx.Member == my.Member && SameExpression(mx.Expression, my.Expression);
		return false;
	}
}
