/*
 * Rewrites each visited expression with the converter found for it, if any, before the base
 * visitor continues.
 */
using C1.LiveLinq;
using System.Linq.Expressions;

internal class HintApplyingVisitor : ExpressionVisitorBase
{
    protected override Expression Visit(Expression expression)
    {
        IExpressionConverter converter = Hints.FindConverter(expression);
        if (converter != null)
            expression = converter.Visit(expression);
        return base.Visit(expression);
    }
}
