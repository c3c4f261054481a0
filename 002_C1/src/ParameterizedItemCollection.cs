/// <summary>
/// Collection of PositionedItem entries that wraps the passed list rather than copying it, with an
/// array of parameter expressions alongside.
/// </summary>
internal class ParameterizedItemCollection : System.Collections.ObjectModel.Collection<PositionedItem>
{
    public readonly System.Linq.Expressions.ParameterExpression[] Parameters;

    public ParameterizedItemCollection(System.Collections.Generic.IList<PositionedItem> items, System.Linq.Expressions.ParameterExpression[] parameters)
        : base(items)
    {
        this.Parameters = parameters;
    }
}
