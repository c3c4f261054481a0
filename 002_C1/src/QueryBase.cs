using C1;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// A query operation that has a single source.
/// </summary>
/// <typeparam name="T">Type of the result objects.</typeparam>
/// <typeparam name="TSource">Type of the source objects.</typeparam>
internal abstract class QueryBase<T, TSource> : QuerySource<T>, ISingleSourceNode, IOperatorNode, IQueryNode
{
    private QuerySource<TSource> source;

    /// <summary>
    /// Clones the node with another source.
    /// </summary>
    protected abstract QuerySource<T> Clone(QuerySource<TSource> newSource);

    protected QueryBase(OperatorType operatorType, QuerySource<TSource> source)
        : base(operatorType)
    {
        Argument.NotNull(source, "source");
        this.Source = source;
    }

    /// <summary>
    /// Gets the source of the operation.
    /// </summary>
    public QuerySource<TSource> Source
    {
        get { return this.source; }
        private set { this.source = value; }
    }

    IOperatorNode ISingleSourceNode.Entries
    {
        get { return this.Source; }
    }

    /// <summary>
    /// A new source of the wrong element type becomes null here, and the class's own Clone is then
    /// called with null.
    /// </summary>
    ISingleSourceNode ISingleSourceNode.Clone(IOperatorNode newSource)
    {
        QuerySource<TSource> typedSource = newSource as QuerySource<TSource>;
        return this.Clone(typedSource) as ISingleSourceNode;
    }

    /// <summary>
    /// Gets the order of the result.
    /// </summary>
    public override OrderSpec<T> Order
    {
        // Null when the source order is not an OrderSpec of T.
        get { return (object)this.Source.Order as OrderSpec<T>; }
    }
}
