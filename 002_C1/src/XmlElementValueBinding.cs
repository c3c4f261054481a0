/*
 * Binds a value to the text of a named child element. Reading returns the child's Value, or null
 * when there is no such child. Writing adds the child when it is missing. Clearing leaves an empty
 * element.
 */
#region Using Directives

using System;
using System.Xml.Linq;

#endregion

internal class XmlElementValueBinding : XmlValueBinding<XContainer>
{
    public XmlElementValueBinding(XName elementName, Type propertyType)
        : base(elementName, propertyType)
    {
    }

    protected override string ReadText(XContainer parentElement)
    {
        var element = parentElement.Element(ElementName);
        if (element != null)
        {
            return element.Value;
        }
        return null;
    }

    protected override void WriteText(XContainer parentElement, string value)
    {
        var element = parentElement.Element(ElementName);
        if (element == null)
        {
            parentElement.Add(new XElement(ElementName, value));
        }
        else if (element.Value != value)
        {
            element.Value = value;
        }
    }

    protected override void ClearValue(XContainer parentElement)
    {
        var element = parentElement.Element(ElementName);
        if (element != null)
        {
            element.Value = string.Empty;
        }
    }
}
