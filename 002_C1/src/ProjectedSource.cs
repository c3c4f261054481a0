using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// Projection node; its order is derived by carrying the source order through the inverse of the
/// selector.
/// </summary>
internal sealed class ProjectedSource<w, y> : QueryBase<y, w>, ISelectNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
  private Function<w, y> selector;

  public Function<w, y> Selector2
  {
    get { return this.selector; }
    private set { this.selector = value; }
  }

  LambdaExpression ISelectNode.Selector
  {
    get { return this.Selector2.Expression; }
  }

  public ProjectedSource(IEnumerable<w> source, Expression<Func<w, y>> selector)
    : base(OperatorType.Projection, IndexedQueryExtensions.AsIndexedSequence<w>(source))
  {
    Argument.NotNull<Expression<Func<w, y>>>(selector, "selector");
    this.Selector2 = new Function<w, y>(selector);
  }

  public ProjectedSource(QuerySource<w> source, Function<w, y> selector)
    : base(OperatorType.Projection, source)
  {
    Argument.NotNull<Function<w, y>>(selector, "selector");
    this.Selector2 = selector;
  }

  public override IEnumerator<y> GetEnumerator()
  {
    // Converted to a delegate once per enumeration rather than once per item.
    var selectorDelegate = this.Selector2.AsDelegate();
    foreach (var item in this.Source)
    {
      yield return selectorDelegate(item);
    }
  }

  protected override QuerySource<y> Clone(QuerySource<w> newSource)
  {
    Argument.NotNull<QuerySource<w>>(newSource, "newSource");
    return new ProjectedSource<w, y>(newSource, this.Selector2);
  }

  OrderSpec<y> orderX;
  /// <summary>
  /// The order is worked out only once; later changes to the source order are not picked up.
  /// </summary>
  bool recalculationRequired = true;

  public override OrderSpec<y> Order
  {
          get
          {
              if (recalculationRequired)
              {
                  // With no source order, orderX stays null and the projection reports no order.
                  if (this.Source.Order != null)
                  {
                      this.orderX = this.Source.Order.PushThrough<y>(this.Selector2.Invert());
                  }

                  this.recalculationRequired = false;
              }

              return this.orderX;
          }
  }
}
