/*
 * Selects a document's root element as a sequence of zero or one items, and removes that root when
 * the document has one.
 */
using System.Collections.Generic;
using System.Xml.Linq;

internal sealed class RootElementAxis : XAxis<XDocument, XElement>
{
    public RootElementAxis() : base(UnspecifiedName)
    { }

    public override IEnumerable<XElement> SelectNodes(XDocument item)
    {
        if (item.Root != null) yield return item.Root;
    }

    public override void RemoveNodes(XDocument item)
    {
        if (item.Root != null)
            item.Root.Remove();
    }
}
