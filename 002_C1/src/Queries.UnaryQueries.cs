/*
 * Builds query operators over indexed sources. Keyed queries scan an index for key prefixes or
 * combine two keyed queries with a logical or. Binary nodes pair the elements of two sources,
 * either every pair or the pairs whose keys are equal. Each join side has its key selector
 * prepared once, and at execution it either gets an ordered index scanner or falls back to plain
 * enumeration; which sides have a scanner decides how the join runs. The join caches its result
 * together with each side's index version and the current culture, and recomputes when any of them
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// An indexed query based on string indices.
/// </summary>
/// <typeparam name="T">The type of the data.</typeparam>
internal class StartsWithQuery<T> : KeyedQueryBase<T, string>
{
	/// <summary>
	/// Supplies the prefix. Its current value is read on each CreateIndexQuery call, and its
	/// expression body is used to build the predicate.
	/// </summary>
	private readonly KeyValue<string> _indexFunction;
	/// <summary>
	/// The prefix that _indexQuery was built for, kept so that a repeated prefix reuses the cached
	/// query.
	/// </summary>
	private string _extractedValue;
	private IndexQuery<T> _indexQuery;
	/// <summary>
	/// Built on first access and never reset, because it holds the prefix expression rather than
	/// its current value.
	/// </summary>
	private Function<T, bool> _mainFilter;

	public StartsWithQuery(
		IndexBinding<T> source,
		KeyValue<string> indexFunction,
		Order order)
		: base(source, order)
	{
		_indexFunction = indexFunction;
	}

	protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, string> scanner)
	{
		// Double dispatch: the given scanner does the enumeration and receives this query as its
		// argument.
		return scanner.EnumerateKeyed(this);
	}

	public override IndexQuery<T> CreateIndexQuery()
	{
		// The index query is rebuilt only on the first call or when the prefix changed. For
		// example, "ab" then "ab" reuses the query, and a later "ac" rebuilds it. A null prefix on
		// the first call is built once and then reused, since null equals null.
		var extractedValue = _indexFunction.GetValue();
		if (_indexQuery == null || _extractedValue != extractedValue)
		{
			_indexQuery = GetScanner().FindStartingWith(
				extractedValue,
				(Func<string, bool>)ValueFilter,
				ResultOrder);
			// Recorded only after FindStartingWith returns, so an exception leaves the previous
			// prefix and query paired.
			_extractedValue = extractedValue;
		}
		return _indexQuery;
	}

	public override Function<T, bool> Predicate
	{
		get
		{
			if (_mainFilter == null)
			{
				// A template whose two parameters line up by position with KeyBody and the index
				// function's body. string.StartsWith(string) compares using the current culture.
				Expression<Func<string, string, bool>> indexFunction = (str, value) => str.StartsWith(value);
				var index = Lambda.ExtractBody(indexFunction, KeyBody, _indexFunction.Body);
				_mainFilter = MakeFilter(index);
			}
			return _mainFilter;
		}
	}
}

/// <summary>
/// The union of two input IEnumerables using binary or.
/// </summary>
/// <typeparam name="T">The type of the records in the lists.</typeparam>
/// <typeparam name="TK">The type of the index key.</typeparam>
internal sealed class OrSequence<T, TK> : LiveQueryBase<T>
{
	private readonly KeyedQueryBase<T, TK> _first;
	private readonly KeyedQueryBase<T, TK> _second;
	/// <summary>
	/// Built lazily from both operands' predicates.
	/// </summary>
	private Function<T, bool> _filter;

	public OrSequence(KeyedQueryBase<T, TK> first, KeyedQueryBase<T, TK> second)
	{
		_first = first;
		_second = second;
	}

	public override Function<T, bool> Predicate
	{
		get
		{
			if (_filter == null)
			{
				var fb1 = _first.Predicate.Body;
				var fb2 = _second.Predicate.Body;
				// OrElse short-circuits, so the second predicate runs only for items the first
				// rejects.
				BinaryExpression or = Expression.OrElse(fb1, fb2);
				// Only the first predicate's parameter is bound, so the second body is expected to
				// use that same ParameterExpression instance.
				_filter = new Function<T, bool>(or, _first.Predicate.Parameter);
			}
			return _filter;
		}
	}

	public override IEnumerator<T> GetEnumerator()
	{
		// The first query enumerates against the second; how duplicates are handled is up to
		// EnumerateKeyed.
		return _first.EnumerateKeyed(_second);
	}

	protected override IndexBinding<T> BuildSource(LambdaExpression expression, bool addIndex)
	{
		// An or of two queries offers no index of its own.
		return IndexBinding<T>.Empty;
	}

	/// <summary>
	/// Invalidation is forwarded to both operands.
	/// </summary>
	public override void Invalidate()
	{
		_first.Invalidate();
		_second.Invalidate();
	}
}

/// <summary>
/// Cartesian product of two input <see cref="IEnumerable{T}"/>s.
/// </summary>
/// <typeparam name="T">The type of the first input.</typeparam>
/// <typeparam name="T2">The type of the second input.</typeparam>
/// <typeparam name="TR">The result type.</typeparam>
internal class CartesianProductSequence<T, T2, TR> : QuerySource<TR>, IPredicateNode, IBinaryNode, IOperatorNode, IQueryNode
{
	private QuerySource<T> query1;
	private QuerySource<T2> query2;
	private BinaryFunction<T, T2, TR> resultSelector;
	private Function<TR, T> extractor1;
	/// <summary>
	/// Separate flags are needed because Lambda.Invert can return null; the flag caches a missing
	/// inverse so the inversion is not retried.
	/// </summary>
	private bool extractor1initialized;
	private Function<TR, T2> extractor2;
	private bool extractor2initialized;

	public QuerySource<T> OuterSource
	{
		get { return query1; }
		private set { query1 = value; }
	}

	IOperatorNode IBinaryNode.Left
	{
		get { return OuterSource; }
	}

	public QuerySource<T2> InnerSource
	{
		get { return query2; }
		private set { query2 = value; }
	}

	IOperatorNode IBinaryNode.Right
	{
		get { return InnerSource; }
	}

	public BinaryFunction<T, T2, TR> Selector
	{
		get { return resultSelector; }
		private set { resultSelector = value; }
	}

	LambdaExpression IPredicateNode.Predicate
	{
		get { return Selector.Expression; }
	}

	bool IPredicateNode.IsNegated
	{
		get { return true; }
	}

	internal Function<TR, T> OuterInverse
	{
		get
		{
			if (!extractor1initialized)
			{
				// Inverts the selector with respect to parameter 0, the outer element. A null
				// result leaves extractor1 null but still marks it initialized.
				var inverse = (Expression<Func<TR, T>>)Lambda.Invert(Selector.Expression, 0);
				if (inverse != null)
					extractor1 = new Function<TR, T>(inverse);
				extractor1initialized = true;
			}
			return extractor1;
		}
	}

	internal Function<TR, T2> InnerInverse
	{
		get
		{
			if (!extractor2initialized)
			{
				var inverse = (Expression<Func<TR, T2>>)Lambda.Invert(Selector.Expression, 1);
				if (inverse != null)
					extractor2 = new Function<TR, T2>(inverse);
				extractor2initialized = true;
			}
			return extractor2;
		}
	}

	#region Constructor

	public CartesianProductSequence(
		QuerySource<T> query1,
		QuerySource<T2> query2,
		BinaryFunction<T, T2, TR> resultSelector)
		: base(OperatorType.CartesianProduct)
	{
		Selector = resultSelector;
		OuterSource = query1;
		InnerSource = query2;
	}

	public CartesianProductSequence(
		IEnumerable<T> query1,
		IEnumerable<T2> query2,
		Expression<Func<T, T2, TR>> resultSelector)
		: base(OperatorType.CartesianProduct)
	{
		Selector = new BinaryFunction<T, T2, TR>(resultSelector);
		OuterSource = IndexedQueryExtensions.AsIndexedSequence<T>(query1);
		InnerSource = IndexedQueryExtensions.AsIndexedSequence<T2>(query2);
	}

	#endregion

	/// <summary>
	/// Evaluates the product and produces an enumeration of the results.
	/// </summary>
	/// <returns></returns>
	public override IEnumerator<TR> GetEnumerator()
	{
		var selector = Selector.AsDelegate();
		// The inner source is cached once so that it is not re-evaluated for every outer item.
		// Output is outer-major: 3 outer and 4 inner items give 12 results, and an empty side
		// gives none.
		var secondListCache = Sequence.CacheIfQuery<T2>(InnerSource);
		foreach (var item1 in OuterSource)
			foreach (var item2 in secondListCache)
				yield return selector(item1, item2);
	}

	public IBinaryNode Clone(IOperatorNode left, IOperatorNode right)
	{
		// Returns the same instance when the children are unchanged by reference, so a rewrite can
		// detect that nothing changed.
		if (OuterSource == left && InnerSource == right)
			return this;

		return new CartesianProductSequence<T, T2, TR>(left as QuerySource<T>, right as QuerySource<T2>, Selector);
	}

	IPredicateNode IPredicateNode.Negate()
	{
		// Swaps the sources and the selector's parameters, which keeps each result value but
		// reverses the order of the loops.
		return new CartesianProductSequence<T2, T, TR>(InnerSource, OuterSource, Selector.Swap());
	}
}

/// <summary>
/// A join of two sources on equal keys.
/// </summary>
/// <typeparam name="T">The type of the elements in the first (left) list.</typeparam>
/// <typeparam name="T2">The type of the elements in the second (right) list.</typeparam>
/// <typeparam name="TK">The type of the join key expression.</typeparam>
/// <typeparam name="TR">The output result type.</typeparam>
internal sealed class JoinSequence<T, T2, TK, TR> : JoinBase<T, T2, TK, TR>, IOrderNode, IBinaryNode, IOperatorNode, IQueryNode
{
	private BinaryFunction<T, T2, TR> resultSelector;
	/// <summary>
	/// Selector with parameters swapped, used when only the inner side has an index scanner and so
	/// drives the join.
	/// </summary>
	private BinaryFunction<T2, T, TR> swappedResultSelector;
	private Function<TR, T> extractor1;
	private bool extractor1initialized;
	private Function<TR, T2> extractor2;
	private bool extractor2initialized;
	/// <summary>
	/// Cached result sequence. It can be deferred: the unordered path stores an Enumerable.Join,
	/// which is re-run on each enumeration.
	/// </summary>
	private IEnumerable<TR> executionResult;
	/// <summary>
	/// Culture at the last execution. String keys order differently per culture, so a culture
	/// change forces re-execution.
	/// </summary>
	private CultureInfo executionCulture;
	/// <summary>
	/// Created on the first ordered merge join and reused for later executions.
	/// </summary>
	private IComparer<TK> keyComparer;
	/// <summary>
	/// Set by ExecuteQuery; null when the result has no known order.
	/// </summary>
	private OrderSpec<TR> executionOrder;

	public BinaryFunction<T, T2, TR> ResultSelector
	{
		get { return resultSelector; }
		private set { resultSelector = value; }
	}

	public override LambdaExpression ResultLambda()
	{
		return ResultSelector.Expression;
	}

	private BinaryFunction<T2, T, TR> SwappedResultSelector
	{
		get
		{
			if (swappedResultSelector == null)
				swappedResultSelector = ResultSelector.Swap();
			return swappedResultSelector;
		}
	}

	internal override Function<TR, T> OuterInverse
	{
		get
		{
			if (!extractor1initialized)
			{
				// InvertFirst may return null; the flag keeps that null from being recomputed.
				extractor1 = ResultSelector.InvertFirst();
				extractor1initialized = true;
			}
			return extractor1;
		}
	}

	internal override Function<TR, T2> InnerInverse
	{
		get
		{
			if (!extractor2initialized)
			{
				extractor2 = ResultSelector.InvertSecond();
				extractor2initialized = true;
			}
			return extractor2;
		}
	}

	#region Constructor

	/// <summary>
	/// Wraps plain enumerables and expressions as indexed sequences and functions, checking every
	/// argument for null first.
	/// </summary>
	public JoinSequence(
		IEnumerable<T> outer,
		IEnumerable<T2> inner,
		Expression<Func<T, TK>> outerKeySelector,
		Expression<Func<T2, TK>> innerKeySelector,
		Expression<Func<T, T2, TR>> resultSelector, Order order)
		: this(IndexedQueryExtensions.AsIndexedSequence<T>(Argument.ArgNotNull(outer, "outer")),
				IndexedQueryExtensions.AsIndexedSequence<T2>(Argument.ArgNotNull(inner, "inner")),
				Lambda.ToFunc<T, TK>(Argument.ArgNotNull(outerKeySelector, "outerKeySelector")),
				Lambda.ToFunc<T2, TK>(Argument.ArgNotNull(innerKeySelector, "innerKeySelector")),
				Lambda.ToFunc<T, T2, TR>(Argument.ArgNotNull(resultSelector, "resultSelector")), order)
	{
	}

	public JoinSequence(
		QuerySource<T> outer,
		QuerySource<T2> inner,
		Function<T, TK> outerKeySelector,
		Function<T2, TK> innerKeySelector,
		BinaryFunction<T, T2, TR> resultSelector, Order order)
		: base(OperatorType.Join,
				new JoinSide<T>(Argument.ArgNotNull(outer, "outer"), Argument.ArgNotNull(outerKeySelector, "outerKeySelector")),
				new JoinSide<T2>(Argument.ArgNotNull(inner, "inner"), Argument.ArgNotNull(innerKeySelector, "innerKeySelector")),
				order)
	{
		Argument.NotNull(resultSelector, "resultSelector");
		ResultSelector = resultSelector;
	}

	/// <summary>
	/// Reuses already prepared sides, including their index versions; used by WithOrder.
	/// </summary>
	internal JoinSequence(JoinSide<T> outer, JoinSide<T2> inner, BinaryFunction<T, T2, TR> resultSelector, Order order)
		: base(OperatorType.Join, outer, inner, order)
	{
		ResultSelector = resultSelector;
	}

	#endregion

	public override OrderSpec<TR> Order
	{
		get
		{
			// The order is only known after a strategy has been chosen, so reading it forces
			// execution.
			EnsureExecuted();
			return executionOrder;
		}
	}

	/// <summary>
	/// Evaluates the join and produces an enumeration of the results.
	/// </summary>
	/// <returns></returns>
	public override IEnumerator<TR> GetEnumerator()
	{
		EnsureExecuted();
		return executionResult.GetEnumerator();
	}

	private void EnsureExecuted()
	{
		// Re-executes on first use, when either source's index version moved (for example from 3
		// to 4 after an index was added), or when the current culture differs from the one used
		// last time.
		if (executionResult == null || outerSide.IsIndexStale || innerSide.IsIndexStale || executionCulture != CultureInfo.CurrentCulture)
		{
			executionResult = ExecuteQuery();
			// outerSide and innerSide are mutable struct fields, so these calls update the stored
			// sides in place. Calling them through Outer or Inner would change only copies.
			outerSide.MarkIndexCurrent();
			innerSide.MarkIndexCurrent();
			executionCulture = CultureInfo.CurrentCulture;
		}
	}

	private IEnumerable<TR> ExecuteQuery()
	{
		// Reset so that paths which produce no ordered result leave the order unknown.
		executionOrder = null;
		var firstOrder = outerSide.CreateSideState();
		var secondOrder = innerSide.CreateSideState();
		IEnumerable<TR> result;

		if (firstOrder.indexScanner == null)
		{
			if (secondOrder.indexScanner == null)
			{
				// if neither input has an index, use the LINQ join method
				if (Direction == C1.LiveLinq.Order.Unordered)
					return Enumerable.Join(firstOrder.items, secondOrder.items,
										   firstOrder.keySelector.AsDelegate(),
										   secondOrder.keySelector.AsDelegate(),
										   ResultSelector.AsDelegate());

				executionOrder = OrderSpec<TR>.CreateJoinOrder<T2, T, TR, TK>(
					Direction,
					outerSide.KeySelector,
					innerSide.KeySelector,
					ResultSelector);

				// The comparer is built from the outer key selector with the culture current at
				// first creation.
				if (keyComparer == null)
					keyComparer = ComparerExtensions.CreateKeyComparer<T, TK>(outerSide.KeySelector.Expression, true, CultureInfo.CurrentCulture);

				// Merge join on the raw sources, passing true for Ascending and false for any
				// other ordered direction.
				return Algorithms.MergeJoin<T, T2, TK, TR>(
					Enumerable.AsEnumerable<T>(outerSide.Source),
					innerSide.Source,
					outerSide.KeySelector.AsDelegate(),
					innerSide.KeySelector.AsDelegate(),
					keyComparer,
					Direction == C1.LiveLinq.Order.Ascending,
					ResultSelector.AsDelegate());
			}

			// inverting the order of the inner and outer loops
			result = ScannerExtensions.JoinEnumerableWithOperator<T2, T, TK, TR>(
				secondOrder.indexScanner, firstOrder.items, firstOrder.keySelector, SwappedResultSelector, JoinOperator.Equal, Direction);
		}
		else if (secondOrder.indexScanner == null)
		{
			result = ScannerExtensions.JoinEnumerableWithOperator<T, T2, TK, TR>(
				firstOrder.indexScanner, secondOrder.items, secondOrder.keySelector, ResultSelector, JoinOperator.Equal, Direction);
		}
		else
		{
			result = ScannerExtensions.JoinScannersWithOperator<T, T2, TK, TR>(
				firstOrder.indexScanner, secondOrder.indexScanner, ResultSelector, JoinOperator.Equal, Direction);
		}

		// Only results that report themselves ordered provide executionOrder.
		var ordered = result as IOrderedSequence<TR>;
		if (ordered != null)
			executionOrder = ordered.Order;

		return result;
	}

	public override IOrderNode WithOrder(Order order)
	{
		if (order == Direction)
			return this;

		// A new join with the same sides; its cache is empty, so it executes on first use.
		return new JoinSequence<T, T2, TK, TR>(outerSide, innerSide, ResultSelector, order);
	}

	public override IBinaryNode Clone(IOperatorNode left, IOperatorNode right)
	{
		if (Outer.Source == left && Inner.Source == right)
			return this;

		return new JoinSequence<T, T2, TK, TR>(left as QuerySource<T>, right as QuerySource<T2>, Outer.KeySelector, Inner.KeySelector, ResultSelector, Direction);
	}
}

internal abstract class JoinBase<T, T2, TK, TR> : QuerySource<TR>, IOrderNode, IBinaryNode, IOperatorNode, IQueryNode
{
	/// <summary>
	/// Mutable structs held in fields so that index version marks persist; the Outer and Inner
	/// properties return copies.
	/// </summary>
	internal JoinSide<T> outerSide;
	internal JoinSide<T2> innerSide;
	private Order order;

	public abstract IBinaryNode Clone(IOperatorNode left, IOperatorNode right);

	public abstract LambdaExpression ResultLambda();

	public abstract IOrderNode WithOrder(Order order);

	public JoinSide<T> Outer
	{
		get { return outerSide; }
	}

	public JoinSide<T2> Inner
	{
		get { return innerSide; }
	}

	IOperatorNode IBinaryNode.Left
	{
		get { return Outer.Source; }
	}

	/// <summary>
	/// For ordering, the outer key is the primary key and the inner key breaks ties.
	/// </summary>
	LambdaExpression IOrderNode.KeySelector
	{
		get { return Outer.KeySelector.Expression; }
	}

	IOperatorNode IBinaryNode.Right
	{
		get { return Inner.Source; }
	}

	LambdaExpression IOrderNode.ThenKeySelector
	{
		get { return Inner.KeySelector.Expression; }
	}

	LambdaExpression IOrderNode.Selector
	{
		get { return ResultLambda(); }
	}

	public Order Direction
	{
		get { return order; }
		private set { order = value; }
	}

	/// <summary>
	/// Null means no inverse is available; subclasses override to supply one.
	/// </summary>
	internal virtual Function<TR, T> OuterInverse
	{
		get { return null; }
	}

	internal virtual Function<TR, T2> InnerInverse
	{
		get { return null; }
	}

	protected JoinBase(OperatorType opType, JoinSide<T> outer, JoinSide<T2> inner, Order order)
		: base(opType)
	{
		// Rejects sides whose source or key selector is null, including default-constructed sides.
		Argument.ThrowIf(!outer.IsValid, "outer");
		Argument.ThrowIf(!inner.IsValid, "inner");
		outerSide = outer;
		innerSide = inner;
		Direction = order;
	}

	/// <summary>
	/// Removes hints from the key body. A new lambda on the original parameter is built only when
	/// stripping changed the body.
	/// </summary>
	private static ConversionResult ExtractHints<TSide>(ref Expression<Func<TSide, TK>> keySelector)
	{
		Expression body = keySelector.Body;
		ConversionResult result = Hints.Strip(ref body);
		if (body != keySelector.Body)
			keySelector = Expression.Lambda<Func<TSide, TK>>(body, keySelector.Parameters[0]);
		return result;
	}

	/// <summary>
	/// Writes the stripped key selector back through keySelector. Returns null when hint conversion
	/// fails. Auto-indexing is used only if the hints allow it and the source enables AutoAdd. A
	/// required index that cannot be found raises an error.
	/// </summary>
	private static IIndexScanner<TSide, TK> FindIndexScanner<TSide>(QuerySource<TSide> source, ref Function<TSide, TK> keySelector)
	{
		Expression<Func<TSide, TK>> expression = keySelector.Expression;
		ConversionResult hints = ExtractHints(ref expression);
		if (expression != keySelector.Expression)
			keySelector = Lambda.ToFunc<TSide, TK>(expression);

		if (hints == ConversionResult.Failed)
			return null;

		IIndexScanner<TSide, TK> scanner = source.Indexes.FindScanner<TK>(keySelector, Hints.AllowsAutoIndex(hints) && source.Indexes.AutoAdd);
		if (scanner == null && Hints.RequiresIndex(hints))
			throw Hints.IndexRequiredError(keySelector.Expression, null);

		return scanner;
	}

	bool IOrderNode.IsStable
	{
		get { return true; }
	}

	public struct JoinSide<TSide>
	{
		private QuerySource<TSide> source;
		private Function<TSide, TK> keySelector;
		/// <summary>
		/// Index version last seen by the join. It starts at -1, so the side reads as stale unless
		/// the source reports -1.
		/// </summary>
		internal int indexVersion;
		private IComparer<TSide> comparer;

		public QuerySource<TSide> Source
		{
			get { return source; }
			private set { source = value; }
		}

		public Function<TSide, TK> KeySelector
		{
			get { return keySelector; }
			private set { keySelector = value; }
		}

		internal JoinSide(QuerySource<TSide> source, Function<TSide, TK> keySelector)
			: this()
		{
			Source = source;
			KeySelector = ComparisonBuilder.PrepareKeySelector<TSide, TK>(keySelector);
			indexVersion = -1;
		}

		internal JoinSideResult<TSide> CreateSideState()
		{
			// Items are always the raw source, so every side can fall back to enumeration.
			var result = new JoinSideResult<TSide> { items = Source };
			Function<TSide, TK> normalized = KeySelector;
			result.indexScanner = FindIndexScanner(Source, ref normalized);
			if (result.indexScanner != null)
			{
				// A scanner is discarded when its algorithm is unordered, or when the key is a
				// string and the index locale differs from the current culture (&& binds tighter
				// than ||). The normalized key selector is kept either way.
				if (!result.indexScanner.Definition.Algorithm.IsOrdered ||
					KeySelector.Expression.Body.Type == typeof(string) && result.indexScanner.Definition.Locale != CultureInfo.CurrentCulture)
					result.indexScanner = null;
			}
			result.keySelector = normalized;
			return result;
		}

		internal bool IsIndexStale
		{
			get { return Source.Indexes.Version != indexVersion; }
		}

		internal void MarkIndexCurrent()
		{
			indexVersion = Source.Indexes.Version;
		}

		public bool IsValid
		{
			get { return Source != null && KeySelector != null; }
		}

		/// <summary>
		/// Unwraps one Ordering node, snapshots the result and replaces Source if that changed,
		/// reporting whether it did. Because JoinSide is a struct, this must be called on the
		/// stored field.
		/// </summary>
		internal bool PromoteSource()
		{
			var sortedBy = Source;
			if (sortedBy.OpType == OperatorType.Ordering)
				sortedBy = (sortedBy as OrderedSource<TSide>).Source;

			sortedBy = sortedBy.Snapshot();

			if (Source == sortedBy)
				return false;

			Source = sortedBy;
			return true;
		}

		internal void SetComparer(IComparer<TSide> comparer)
		{
			this.comparer = comparer;
		}

		internal void Materialize(out TSide[] items, out int length)
		{
			// Buffers the source using the comparer from SetComparer, which is null if SetComparer
			// was never called.
			var buffer = new NodeBuffer<TSide>(Source);
			buffer.SetComparer(comparer);
			items = buffer.Items;
			length = buffer.Length;
		}
	}

	/// <summary>
	/// Per-execution state of one side; a null indexScanner means the side is joined by
	/// enumeration.
	/// </summary>
	internal struct JoinSideResult<TSide>
	{
		public Function<TSide, TK> keySelector;
		public IIndexScanner<TSide, TK> indexScanner;
		public IEnumerable<TSide> items;
	}
}
