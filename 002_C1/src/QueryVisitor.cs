/*
 * Dispatches each operator node to a typed virtual method chosen by its OpType, casting it with as
 * to the interface that kind uses. Each typed method forwards to VisitDefault, which throws
 * NotSupportedException, so subclasses override the kinds they handle and may replace VisitDefault
 * for the rest. An OpType value outside the listed cases throws ArgumentOutOfRangeException. TArg
 * carries per-call context and TResult is what each handler builds.
 */
using System;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// Dispatches a query operator to the method that handles its kind.
/// </summary>
internal class QueryVisitor<TArg, TResult>
{
    /// <summary>
    /// Shared fallback for every typed handler that is not overridden.
    /// </summary>
    protected virtual TResult VisitDefault(IOperatorNode op, TArg arg)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// The as cast yields null when a node's OpType does not match the interface it implements, and
    /// that null is passed on to the handler.
    /// </summary>
    protected virtual TResult Visit(IOperatorNode op, TArg arg)
    {
        switch (op.OpType)
        {
            case OperatorType.Relation:
                return VisitRelation(op, arg);
            case OperatorType.Selection:
                return VisitSelection(op as IWhereNode, arg);
            case OperatorType.Projection:
                return VisitProjection(op as ISelectNode, arg);
            case OperatorType.Join:
                return VisitJoin(op as IOrderNode, arg);
            case OperatorType.CartesianProduct:
                return VisitCartesianProduct(op as IPredicateNode, arg);
            case OperatorType.Expansion:
                return VisitExpansion(op as IProjectionNode, arg);
            case OperatorType.Ordering:
                return VisitOrdering(op as IOrderByNode, arg);
            case OperatorType.Grouping:
                return VisitGrouping(op as IKeyedNode, arg);
            case OperatorType.GroupJoin:
                return VisitGroupJoin(op as IOrderNode, arg);
            case OperatorType.Aggregation:
                return VisitAggregation(op as ISingleSourceNode, arg);
            case OperatorType.Concat:
                return VisitConcat(op as IBinaryNode, arg);
            case OperatorType.Union:
                return VisitUnion(op as IBinaryNode, arg);
            case OperatorType.Other:
                return VisitOther(op, arg);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected virtual TResult VisitUnion(IBinaryNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitConcat(IBinaryNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitAggregation(ISingleSourceNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitGrouping(IKeyedNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitOrdering(IOrderByNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitExpansion(IProjectionNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitGroupJoin(IOrderNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitSelection(IWhereNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitRelation(IOperatorNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitCartesianProduct(IPredicateNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitJoin(IOrderNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    protected virtual TResult VisitProjection(ISelectNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }

    /// <summary>
    /// The kind for nodes that fit no named category; like the others, it falls back to
    /// VisitDefault.
    /// </summary>
    protected virtual TResult VisitOther(IOperatorNode op, TArg arg)
    {
        return VisitDefault(op, arg);
    }
}
