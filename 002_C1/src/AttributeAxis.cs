/*
 * Selects and removes an element's attributes: all of them, or only the one named by the filter
 * when a filter is set.
 */
using System.Collections.Generic;
using System.Xml.Linq;

internal sealed class AttributeAxis : XAxis<XElement, XAttribute>
{
    public AttributeAxis(XName name)
        : base(name)
    { }

    public AttributeAxis() : this(UnspecifiedName)
    { }

    public override IEnumerable<XAttribute> SelectNodes(XElement item)
    {
        if (this.HasNameFilter)
            return item.Attributes(this.Name);
        else
            return item.Attributes();
    }
    public override void RemoveNodes(XElement item)
    {
        if (this.HasNameFilter)
        {
            // An element holds at most one attribute with a given name, so a single lookup covers
            // the filtered case.
            XAttribute attr = item.Attribute(this.Name);
            if (attr != null)
                attr.Remove();
        }
        else
        {
            item.RemoveAttributes();
        }
    }
}
