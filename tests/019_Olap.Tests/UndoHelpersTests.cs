/*
 * Calls each helper directly with hand-built input and checks its result. For ValidatePart, that
 * is the message text built up over several calls. For each XmlAttributeReader getter, it is the
 * value it returns or the fallback it uses. For FilterItem, it is the value-change event.
 */
using System.ComponentModel;
using System.IO;
using System.Xml;
using C1.WPF.Olap;
using Xunit;

// The undo history runs here up to the WPF page: the template checks every control makes (PartValidator), the attribute
// reader behind the report options' ReadXml (XmlAttributeReader) and the filter editor's list items (FilterItem).
public class UndoHelpersTests
{
    [Fact]
    public void PartValidator_ReportsMissingRequiredAndWrongTypedPartsOnly()
    {
        // The string is passed by ref, so each call can append to the same text.
        string missing = string.Empty;
        PartValidator.ValidatePart(typeof(string), "template part", "Root", null, true, ref missing);
        PartValidator.ValidatePart(typeof(string), "template part", "CmdMoveUp", null, false, ref missing);
        PartValidator.ValidatePart(typeof(string), "template part", "Fields", 42, true, ref missing);
        PartValidator.ValidatePart(typeof(string), "template part", "Rows", "a list", true, ref missing);

        // Of four calls, two add a message: the required null Root and the int given for a String
        // part. A null that is not required and a correctly typed value add nothing. The newline
        // appears once, before the first message, and the messages are not separated.
        Assert.Equal("\nThe template part Root is null!The template part Fields isn't an instance of String!", missing);
    }

    [Fact]
    public void XmlAttributeReader_ReadsAttributesAsReportOptionsWritesThem()
    {
        var xr = XmlReader.Create(new StringReader(
            "<Grid Text=\"L&#9;C&#9;R\" ShowGrid=\"False\" GridOptions=\"2\" Scale=\"1.5\" Mode=\"singlepage\" Bad=\"?\" />"));
        xr.MoveToContent();

        // The &#9; character references become tab characters as the XmlReader reads the
        // attribute.
        Assert.Equal("L\tC\tR", XmlAttributeReader.GetStringAttribute(xr, "Text", string.Empty));
        Assert.Equal("none", XmlAttributeReader.GetStringAttribute(xr, "Missing", "none"));
        Assert.False(XmlAttributeReader.GetBoolAttribute(xr, "ShowGrid", true));
        Assert.True(XmlAttributeReader.GetBoolAttribute(xr, "Missing", true));
        Assert.Equal(2, XmlAttributeReader.GetIntAttribute(xr, "GridOptions", 1));
        Assert.Equal(7, XmlAttributeReader.GetIntAttribute(xr, "Missing", 7));
        Assert.Equal(1.5f, XmlAttributeReader.GetFloatAttribute(xr, "Scale", 0f));
        // "singlepage" still yields SinglePage, so the enum match ignores case; "?" matches no
        // member, so the default is returned.
        Assert.Equal(TestScale.SinglePage, XmlAttributeReader.GetEnumAttribute(xr, "Mode", TestScale.PageWidth));
        Assert.Equal(TestScale.PageWidth, XmlAttributeReader.GetEnumAttribute(xr, "Bad", TestScale.PageWidth));
    }

    [Fact]
    public void FilterItem_NotifiesValueChangesToTheFilterEditor()
    {
        var item = new FilterItem("East", true);
        string changed = null;
        // The handler keeps the last property name raised.
        item.PropertyChanged += (s, e) => changed = e.PropertyName;

        item.Value = false;

        Assert.Equal("East", item.Key);
        Assert.False(item.Value);
        Assert.Equal("Value", changed);
    }

    /// <summary>
    /// Enum used only to exercise the generic enum getter.
    /// </summary>
    enum TestScale { ActualSize, PageWidth, SinglePage }
}
