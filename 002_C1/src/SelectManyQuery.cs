/*
 * Flattens each source item into a collection and projects every pair of item and element, lazily,
 * in source order and then collection order. Order is derived once from the source's order through
 * the inverse of the result selector and then cached. Clone keeps both selectors and swaps only
 * the source. The collection selector and the result selector double as the projection and
 * selector seen through IProjectionNode.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Optimization.LogicalOperators;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

internal sealed class SelectManyQuery<TSource, TCollection, TResult> : QueryBase<TResult, TSource>, IProjectionNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
    private OrderSpec<TResult> order;
    /// <summary>
    /// The flag, not a null check, records that the order was computed, because null is a valid
    /// result for an unordered source.
    /// </summary>
    private bool orderComputed;

    public Function<TSource, IEnumerable<TCollection>> CollectionSelector { get; private set; }

    public BinaryFunction<TSource, TCollection, TResult> ResultSelector { get; private set; }

    LambdaExpression IProjectionNode.Projection
    {
        get { return CollectionSelector.Expression; }
    }

    LambdaExpression IProjectionNode.Selector
    {
        get { return ResultSelector.Expression; }
    }

    public SelectManyQuery(QuerySource<TSource> source, Function<TSource, IEnumerable<TCollection>> collectionSelector, BinaryFunction<TSource, TCollection, TResult> resultSelector)
      : base(OperatorType.Expansion, source)
    {
        Argument.NotNull(collectionSelector, "collectionSelector");
        Argument.NotNull(resultSelector, "resultSelector");
        CollectionSelector = collectionSelector;
        ResultSelector = resultSelector;
    }

    public SelectManyQuery(IEnumerable<TSource> source, Expression<Func<TSource, IEnumerable<TCollection>>> collectionSelector, Expression<Func<TSource, TCollection, TResult>> resultSelector)
      : base(OperatorType.Expansion, IndexedQueryExtensions.AsIndexedSequence<TSource>(source))
    {
        Argument.NotNull(collectionSelector, "collectionSelector");
        Argument.NotNull(resultSelector, "resultSelector");
        CollectionSelector = new Function<TSource, IEnumerable<TCollection>>(collectionSelector);
        ResultSelector = new BinaryFunction<TSource, TCollection, TResult>(resultSelector);
    }

    public override IEnumerator<TResult> GetEnumerator()
    {
        // The delegates are taken once before the loops rather than once for each item.
        var collectionSelector = CollectionSelector.AsDelegate();
        var resultSelector = ResultSelector.AsDelegate();
        // Nothing runs until enumeration starts; for example, with a mapped to [1,2] and b mapped
        // to an empty list, the query yields r(a,1) and r(a,2), and b yields nothing.
        foreach (var item in Source)
        {
            foreach (var element in collectionSelector(item))
                yield return resultSelector(item, element);
        }
    }

    protected override QuerySource<TResult> Clone(QuerySource<TSource> newSource)
    {
        Argument.NotNull(newSource, "newSource");
        return new SelectManyQuery<TSource, TCollection, TResult>(newSource, CollectionSelector, ResultSelector);
    }

    public override OrderSpec<TResult> Order
    {
        get
        {
            if (!orderComputed)
            {
                // An unordered source leaves the order null; otherwise the source order is mapped
                // onto results through the inverse of the result selector's first argument.
                if (Source.Order != null)
                    order = Source.Order.ApplyOrder<TResult>(ResultSelector.InvertFirst());
                orderComputed = true;
            }
            return order;
        }
    }
}
