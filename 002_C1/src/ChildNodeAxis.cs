/*
 * Selects every direct child node of a container, of any node type, with no name filter.
 */
using System.Collections.Generic;
using System.Xml.Linq;

internal class ChildNodeAxis<TContainer> : XAxis<TContainer, XNode> where TContainer : XContainer
{
    public ChildNodeAxis() : base(UnspecifiedName)
    { }

    public override IEnumerable<XNode> SelectNodes(TContainer item)
    {
        return item.Nodes();
    }
}
