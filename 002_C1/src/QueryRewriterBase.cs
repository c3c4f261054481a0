/// <summary>
/// A visitor that rewrites query operators and leaves unhandled ones unchanged.
/// </summary>
internal class QueryRewriterBase<TArg> : QueryVisitor<TArg, IOperatorNode>
{
    /// <summary>
    /// Unhandled kinds are returned unchanged, so a rewriter touches only the kinds it overrides.
    /// </summary>
    protected override IOperatorNode VisitDefault(IOperatorNode op, TArg arg)
    {
        return op;
    }
}
