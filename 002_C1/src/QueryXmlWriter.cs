/*
 * Builds an XElement tree that mirrors an operator tree: one element per node, its inputs as child
 * elements, and its lambdas and keys as attributes. Each child is written through Write, so
 * recursion always restarts at indent 0, and the indent value is never read. Node types marked
 * with SerializedOperatorAttribute become empty elements named after their type. Kinds without an
 * override, Aggregation aside, become empty elements named after their OpType value, through
 * VisitDefault.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;

using System.Xml;
using System.Xml.Linq;

/// <summary> Dump a comprehensive representation of the expression.</summary>
internal class QueryXmlWriter : QueryVisitor<int, XElement>
{
    /// <summary>
    /// Marker attribute checked in Visit, also on base types, since IsDefined is called with
    /// inherit true.
    /// </summary>
    public class SerializedOperatorAttribute : Attribute { }

    protected override XElement VisitDefault(IOperatorNode op, int indent)
    {
        return new XElement(op.OpType.ToString());
    }

    public XElement Write(IOperatorNode op)
    {
        return Visit(op, 0);
    }

    protected override XElement Visit(IOperatorNode op, int indent)
    {
        if (op != null && op.GetType().IsDefined(typeof(SerializedOperatorAttribute), true))
        {
            // EncodeName turns characters that are not allowed in XML names, such as the backtick
            // in generic type names, into escape sequences.
            return new XElement(XmlConvert.EncodeName(op.GetType().Name));
        }
        return base.Visit(op, indent);
    }

    protected override XElement VisitUnion(IBinaryNode op, int indent)
    {
        return new XElement("Union",
            Write(op.Left), 
            Write(op.Right));
    }

    protected override XElement VisitConcat(IBinaryNode op, int indent)
    {
        return new XElement("Concat",
            Write(op.Left),
            Write(op.Right));
    }

    protected override XElement VisitAggregation(ISingleSourceNode op, int indent)
    {
        return new XElement("Aggregation", 
            Write(op.Entries));
    }

    protected override XElement VisitGrouping(IKeyedNode op, int indent)
    {
        System.Text.StringBuilder arguments = new System.Text.StringBuilder();
        // Assumes at least one key, and labels the output with the first key's parameter name.
        // Example: keys x => x.A ascending and y => y.B unordered give "|x| x.A asc, x.B".
        arguments.AppendFormat("|{0}| ", op.Keys[0].KeySelector.Parameters[0].Name);

        ParameterExpression parameter = op.Keys[0].KeySelector.Parameters[0];
        for (int i = 0; i < op.Keys.Count; i++)
        {
            if (i > 0)
                arguments.Append(", ");

            IKeyComponent key = op.Keys[i];
            LambdaExpression keySelector = key.KeySelector;
            Expression body = keySelector.Body;

            // Keys whose parameter has a different name are rewritten to use the first key's
            // parameter, so all keys read against one name.
            if (keySelector.Parameters[0].Name != parameter.Name)
                body = ExpressionExtensions.Replace(body, keySelector.Parameters[0], parameter);

            arguments.Append(body);

            // Unordered keys get no suffix.
            if (key.Order == Order.Ascending)
                arguments.Append(" asc");
            else if (key.Order == Order.Descending)
                arguments.Append(" desc");
        }

        return new XElement("Grouping", new XAttribute("keys", arguments),
            Write(op.Entries));
    }

    protected override XElement VisitOrdering(IOrderByNode op, int indent)
    {
        return new XElement("Ordering", 
            new XAttribute("keys", LiveLinqExtensions.KeysToString(op.Keys, true)),
            Write(op.Entries));
    }

    protected override XElement VisitExpansion(IProjectionNode op, int indent)
    {
        return new XElement("SelectMany",
            new XAttribute("collectionSelector", Lambda.ToXmlFriendlyString(op.Projection)),
            new XAttribute("resultSelector", Lambda.ToXmlFriendlyString(op.Selector)),
            Write(op.Entries));
    }

    /// <summary>
    /// Shared by Join and GroupJoin: Outer holds the left input with KeySelector, Inner holds the
    /// right input with ThenKeySelector.
    /// </summary>
    XElement VisitGroupJoin(IOrderNode op, string elementName)
    {
        return new XElement(elementName,
            new XAttribute("resultSelector", Lambda.ToXmlFriendlyString(op.Selector)),
            new XAttribute("keyOrder", op.Direction),
            new XElement("Outer",
                new XAttribute("keySelector", Lambda.ToXmlFriendlyString(op.KeySelector)),
                Write(op.Left)
                ),
            new XElement("Inner",
                new XAttribute("keySelector", Lambda.ToXmlFriendlyString(op.ThenKeySelector)),
                Write(op.Right)
                ));
    }

    protected override XElement VisitGroupJoin(IOrderNode op, int indent)
    {
        return VisitGroupJoin(op, "GroupJoin");
    }

    protected override XElement VisitJoin(IOrderNode op, int indent)
    {
        return VisitGroupJoin(op, "Join");
    }

    protected override XElement VisitSelection(IWhereNode op, int indent)
    {
        return new XElement("Selection", 
            new XAttribute("predicate", Lambda.ToXmlFriendlyString(op.Predicate)),
            Write(op.Entries));
    }

    protected override XElement VisitRelation(IOperatorNode op, int indent)
    {
        // A leaf element, with the node's ItemType as its text content.
        return new XElement("Source", op.ItemType);
    }

    protected override XElement VisitCartesianProduct(IPredicateNode op, int indent)
    {
        return new XElement("CartesianProduct",
            Write(op.Left),
            Write(op.Right));
    }

    protected override XElement VisitProjection(ISelectNode op, int indent)
    {
        return new XElement("Projection", 
            new XAttribute("selector", Lambda.ToXmlFriendlyString(op.Selector)),
            Write(op.Entries));
    }
}
