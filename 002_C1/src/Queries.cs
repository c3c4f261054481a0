/*
 * Wraps sources as live queries that either filter items with a predicate or pass them through
 * while exposing the source's indexes for lookups.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

internal sealed class FilteredSequence<T> : LiveQueryBase<T>
{

	public Function<T, bool> Filter;
	public readonly IEnumerable<T> Source;

	public FilteredSequence(IEnumerable<T> underlying, Function<T, bool> filter)
	{
		Filter = filter;
		Source = underlying;
	}

	public override Function<T, bool> Predicate
	{
		get { return Filter; }
	}

	public override IEnumerator<T> GetEnumerator()
	{
		// Compiled on each enumeration, so a new Filter assigned to the public field takes effect
		// on the next pass.
		var predicate = Filter.AsDelegate();
		foreach (var value in Source)
			if (predicate(value))
				yield return value;
	}

	protected override IndexBinding<T> BuildSource(LambdaExpression expression, bool addIndex)
	{
		return IndexBinding<T>.Empty;
	}

	public override void Invalidate()
	{
		// Invalidation is forwarded only when the source is itself a live query; otherwise nothing
		// happens.
		var source = Source as LiveQueryBase<T>;
		if (source != null)
			source.Invalidate();
	}
}

internal sealed class IndexedSequence<T> : LiveQueryBase<T>
{
	private readonly QuerySource<T> _source;

	public IndexedSequence(QuerySource<T> source)
	{
		_source = source;
	}

	public override Function<T, bool> Predicate
	{
		get { return null; }
	}

	public override IEnumerator<T> GetEnumerator()
	{
		return _source.GetEnumerator();
	}

	protected override IndexBinding<T> BuildSource(LambdaExpression expression, bool addIndex)
	{
		IIndexScanner<T> index = _source.Indexes.Find(expression);

		// A missing index is created only if the caller allows it and the source enables AutoAdd;
		// otherwise the binding is empty.
		if (index == null && addIndex && _source.Indexes.AutoAdd)
			index = _source.Indexes.Add(expression);

		if (index == null)
			return IndexBinding<T>.Empty;

		return new IndexBinding<T>(
			() => index,
			index.Definition,
			_source,
			addIndex,
			_source.Indexes);
	}
}
