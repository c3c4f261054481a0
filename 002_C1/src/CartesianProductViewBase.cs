/*
 * Supplies the parts of a Cartesian product view that do not depend on incremental maintenance:
 * the query that combines a first and a second item, the plain LINQ query producing the whole
 * product, pair-row creation and new-item creation. It reports itself as a CartesianProduct
 * operator whose predicate is the query's lookup expression and which cannot be negated.
 */
using C1.LiveLinq;
internal abstract class CartesianProductViewBase<TFirst, TSecond, TResult> : BinaryViewImpl<TFirst, TSecond, TResult>, IPredicateNode, IBinaryNode, IOperatorNode, IQueryNode
{
    protected LiveQuery<TFirst, TSecond, TResult> Transformer;
    System.Linq.Expressions.LambdaExpression IPredicateNode.Predicate
    {
        get
        {
            return this.Transformer.Lookup.Expression;
        }
    }

    bool IPredicateNode.IsNegated
    {
        get
        {
            return false;
        }
    }

    public IPredicateNode Negate()
    {
        throw new System.NotSupportedException();
    }

    public override ViewBase<TResult> Transformation
    {
        get
        {
            return this.Transformer;
        }
    }

    public override C1.LiveLinq.Optimization.LogicalOperators.OperatorType OpType
    {
        get
        {
            return C1.LiveLinq.Optimization.LogicalOperators.OperatorType.CartesianProduct;
        }
    }

    /// <summary>
    /// The base receives a detached state, and the query's View is pointed back at this instance.
    /// </summary>
    protected CartesianProductViewBase(ViewState2<TFirst, TSecond> state, LiveQuery<TFirst, TSecond, TResult> query)
        : base(state.Detach())
    {
        this.Transformer = query;
        this.Transformer.View = this;
    }

    protected override System.Collections.Generic.IEnumerable<TResult> CreateQuery()
    {
        // Pairs each first item with every second item in first-major order: first {a, b} and
        // second {x, y} give (a,x), (a,y), (b,x), (b,y).
        return System.Linq.Enumerable.SelectMany<TFirst, TSecond, TResult>(this.FirstArg.View2.AsItems(), this.GetSecondItems, this.CombineItems);
    }

    protected ProductPairItem CreatePair(Row<TFirst> first, Row<TSecond> second)
    {
        return new ProductPairItem(first, second, C1.LiveLinq.LiveViewExtensions.ApplyItems<TFirst, TSecond, TResult>(this.Transformer, first, second), this);
    }

    /// <summary>
    /// Null when either argument cannot create new items; otherwise CreateItem creates one item per
    /// argument and combines them.
    /// </summary>
    public override System.Func<TResult> CreateNewItem
    {
        get
        {
            if (this.FirstArg.View2.CreateNewItem == null || this.SecondArg.View2.CreateNewItem == null)
            {
                return null;
            }
            else
            {
                return this.CreateItem;
            }
        }
    }

    TResult CreateItem()
    {
        if (this.FirstArg.View2.CreateNewItem == null || this.SecondArg.View2.CreateNewItem == null)
        {
            throw new System.InvalidOperationException(C1.EMCommon.CannotCreateNewItem);
        }
        return this.Transformer.Combine(this.FirstArg.View2.CreateNewItem(), this.SecondArg.View2.CreateNewItem());
    }

    System.Collections.Generic.IEnumerable<TSecond> GetSecondItems(TFirst item)
    {
        return this.SecondArg.View2.AsItems();
    }

    TResult CombineItems(TFirst first, TSecond second)
    {
        return this.Transformer.GetColumns()(first, second);
    }

    protected class ProductPairItem : JoinViewRow<TFirst, TSecond, TResult>
    {
        internal ProductPairItem(Row<TFirst> first, Row<TSecond> second, TResult result, CartesianProductViewBase<TFirst, TSecond, TResult> view)
            : base(first, second, result, view)
        {
        }
    }
}
