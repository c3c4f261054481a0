/*
 * Applies a selector to each item of a single source, producing a lazily evaluated projection. One
 * constructor adapts any enumerable with AsIndexedSequence and compiles the selector expression
 * into a Function. The other reuses an existing source and Function, which is how Clone rebuilds
 * the node over a new source. The result's order is derived once from the source's order and the
 * inverted selector, then cached.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Optimization.LogicalOperators;

internal sealed class ProjectedSource<TSource, TResult> : QueryBase<TResult, TSource>, ISelectNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
  private Function<TSource, TResult> selector;

  public Function<TSource, TResult> Selector
  {
    get { return this.selector; }
    private set { this.selector = value; }
  }

  LambdaExpression ISelectNode.Selector
  {
    get { return this.Selector.Expression; }
  }

  public ProjectedSource(IEnumerable<TSource> source, Expression<Func<TSource, TResult>> selector)
    : base(OperatorType.Projection, IndexedQueryExtensions.AsIndexedSequence<TSource>(source))
  {
    Argument.NotNull<Expression<Func<TSource, TResult>>>(selector, "selector");
    this.Selector = new Function<TSource, TResult>(selector);
  }

  public ProjectedSource(QuerySource<TSource> source, Function<TSource, TResult> selector)
    : base(OperatorType.Projection, source)
  {
    Argument.NotNull<Function<TSource, TResult>>(selector, "selector");
    this.Selector = selector;
  }

  public override IEnumerator<TResult> GetEnumerator()
  {
    // The delegate is fetched once per enumeration rather than once per item; being an iterator,
    // nothing runs until the first MoveNext.
    var selectorDelegate = this.Selector.AsDelegate();
    foreach (var item in this.Source)
    {
      yield return selectorDelegate(item);
    }
  }

  protected override QuerySource<TResult> Clone(QuerySource<TSource> newSource)
  {
    Argument.NotNull<QuerySource<TSource>>(newSource, "newSource");
    return new ProjectedSource<TSource, TResult>(newSource, this.Selector);
  }

  OrderSpec<TResult> order;
  /// <summary>
  /// Only ever set to false, so Order is computed on its first read and never refreshed afterwards.
  /// </summary>
  bool recalculationRequired = true;

  public override OrderSpec<TResult> Order
  {
          get
          {
              if (recalculationRequired)
              {
                  // With no source order, order stays null and the projection reports no order.
                  if (this.Source.Order != null)
                  {
                      // The source's order is carried over to the result type using the inverse of
                      // the selector.
                      this.order = this.Source.Order.PushThrough<TResult>(this.Selector.Invert());
                  }

                  // Cleared even when the source had no order, so an order the source gains later
                  // is not picked up.
                  this.recalculationRequired = false;
              }

              return this.order;
          }
  }
}
