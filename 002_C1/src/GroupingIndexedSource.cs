/*
 * Groups a query source's items by a key. On enumeration it asks the source's indexes for a
 * scanner on the key selector, passing the collection's AutoAdd flag. If a scanner comes back and
 * its algorithm supports grouping, groups are read from the index in ascending key order and their
 * items are mapped through the element selector. Otherwise it falls back to GroupBy over the
 * source. RowKeyComponent pairs a key selector with an order, so it can be cloned or turned into
 * an order key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// The groups of a query's items by a key, read from an index on that key when the source has
/// one (or may create one), otherwise grouped as LINQ does.
/// </summary>
internal sealed class GroupingIndexedSource<TSource, TKey, TElement> : QuerySource<IGrouping<TKey, TElement>>
{
	private readonly QuerySource<TSource> _source;
	private readonly Function<TSource, TKey> _keySelector;
	private readonly Function<TSource, TElement> _elementSelector;

	private GroupingIndexedSource(QuerySource<TSource> source, Function<TSource, TKey> keySelector, Function<TSource, TElement> elementSelector)
		: base(OperatorType.Other)
	{
		_source = source;
		_keySelector = keySelector;
		_elementSelector = elementSelector;
	}

	/// <summary>
	/// Each of the three arguments is checked with Argument.NotNull before the private constructor
	/// runs.
	/// </summary>
	public static QuerySource<IGrouping<TKey, TElement>> Create(QuerySource<TSource> source, Function<TSource, TKey> keySelector, Function<TSource, TElement> elementSelector)
	{
		Argument.NotNull(source, "source");
		Argument.NotNull(keySelector, "keySelector");
		Argument.NotNull(elementSelector, "elementSelector");
		return new GroupingIndexedSource<TSource, TKey, TElement>(source, keySelector, elementSelector);
	}

	public override IEnumerator<IGrouping<TKey, TElement>> GetEnumerator()
	{
		var element = _elementSelector.AsDelegate();
		var indexes = _source.Indexes;
		var scanner = indexes.FindScanner(_keySelector, indexes.AutoAdd);
		// Both conditions are needed: a scanner whose algorithm cannot group is ignored, and the
		// GroupBy path is used.
		if (scanner != null && scanner.Definition.Algorithm.GroupingSupported)
		{
			// Select is lazy, so the element selector runs only when a group is enumerated, once
			// per item each time.
			foreach (var group in scanner.All(C1.LiveLinq.Order.Ascending).GroupByKey())
				yield return new Grouping(group.Key, group.Select(element));
			// Stops here so the GroupBy path below does not run after the index path.
			yield break;
		}
		foreach (var group in _source.GroupBy(_keySelector.AsDelegate(), element))
			yield return group;
	}

	private sealed class Grouping : IGrouping<TKey, TElement>
	{
		private readonly IEnumerable<TElement> _elements;

		public Grouping(TKey key, IEnumerable<TElement> elements)
		{
			Key = key;
			// The sequence is kept as given and is enumerated again on each GetEnumerator call.
			_elements = elements;
		}

		public TKey Key { get; private set; }

		public IEnumerator<TElement> GetEnumerator()
		{
			return _elements.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}

	/// <summary>
	/// The grouping key of a grouping operator, as a key component of the query.
	/// </summary>
	internal sealed class RowKeyComponent<TRowKey> : IKeyComponent
	{
		private readonly Function<TSource, TRowKey> _keySelector;
		private readonly C1.LiveLinq.Order _order;

		public RowKeyComponent(Function<TSource, TRowKey> keySelector, C1.LiveLinq.Order order)
		{
			_keySelector = keySelector;
			_order = order;
		}

		public LambdaExpression KeySelector
		{
			get { return _keySelector.Expression; }
		}

		public C1.LiveLinq.Order Order
		{
			get { return _order; }
		}

		public IKeyComponent Clone(LambdaExpression keySelector, C1.LiveLinq.Order order)
		{
			return new RowKeyComponent<TRowKey>(new Function<TSource, TRowKey>(keySelector), order);
		}

		public object ToOrderKey()
		{
			// Any order other than Descending becomes ascending, so Default and Ascending both
			// give true.
			return new OrderKey<TSource, TRowKey>(_keySelector.Expression, _order != C1.LiveLinq.Order.Descending);
		}
	}
}
