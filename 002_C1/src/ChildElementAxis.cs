/*
 * Selects the direct child elements of a document or element, either all of them or only those
 * with the filter name; removal uses the base axis.
 */
using System.Collections.Generic;
using System.Xml.Linq;

internal sealed class ChildElementAxis<TContainer> : XAxis<TContainer, XElement> where TContainer : XContainer
{
    public ChildElementAxis(XName name)
        : base(name)
    { }

    public ChildElementAxis() : this(UnspecifiedName)
    { }

    public override IEnumerable<XElement> SelectNodes(TContainer item)
    {
        if (this.HasNameFilter)
            return item.Elements(this.Name);
        else
            return item.Elements();
    }
}
