/*
 * Binds a value to a named attribute of an element. Reading returns the attribute's text, or null
 * when the attribute is absent. Clearing empties an existing attribute and keeps it in place.
 */
#region Using Directives

using System;
using System.Xml.Linq;

#endregion

internal class XmlAttributeValueBinding : XmlValueBinding<XElement>
{
    public XmlAttributeValueBinding(XName attributeName, Type propertyType)
        : base(attributeName, propertyType)
    {
    }

    protected override string ReadText(XElement element)
    {
        var attributeLocator = element.Attribute(ElementName);
        if (attributeLocator != null)
        {
            return attributeLocator.Value;
        }
        return null;
    }

    protected override void WriteText(XElement element, string value)
    {
        // SetAttributeValue creates or replaces the attribute, and a null value removes it.
        element.SetAttributeValue(ElementName, value);
    }

    protected override void ClearValue(XElement element)
    {
        var attributeLocator = element.Attribute(ElementName);
        if (attributeLocator != null)
        {
            attributeLocator.Value = string.Empty;
        }
    }
}
