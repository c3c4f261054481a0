/*
 * Character style entry of an RTF style sheet. ReadRtf takes its id and name from the reader's
 * tokens until its group closes, and WriteRtf writes them back as an ignorable group that also
 * carries the additive and ssemihidden flags. The RunProperties it owns is created in each
 * constructor, is reset with the style and registers its colors; XML output is a fixed placeholder
 * element, and the plain-text methods do nothing.
 */
using System.IO;
using System.Xml;

/// <summary>
/// Character style.
/// </summary>
internal class CharacterStyle : Style2
{
    /// <summary>
    /// Created in both constructors, so RunProperties never returns null.
    /// </summary>
    private RunProperties charCol;

    /// <summary>
    /// Construct a character style.
    /// </summary>
    public CharacterStyle()
    {
        this.charCol = new RunProperties(this);
    }
    
    internal CharacterStyle(RtfNode2 owner)
        : base(owner)
    {
        this.charCol = new RunProperties(this);
    }

    /// <summary>
    /// The character-level attributes.  
    /// </summary>
    public RunProperties RunProperties
    {
        get 
        { 
            return charCol; 
        }
    }

    /// <summary>
    /// Get the code of this character style element.
    /// </summary>
    internal override string ElementName
    {
        get
        {
            return "cs";
        }
    }

    /// <summary>
    /// Decode the input string into a character style.
    /// </summary>
    /// <param name="reader">The RTF reader.</param>
    internal override void ReadRtf(RtfReader reader)
    {
        // Holds the last text token so that a following delimiter can assign it as the name.
        string styleName = "";

        while (reader.ReadNext(false, false)) 
        {
            switch (reader.CurrentKind)
            {
                case TokenKind.Element:
                    // additive and ssemihidden are skipped with continue; any other element name
                    // leaves through the break and is also ignored, without being reported.
                    switch (reader.Name)
                    {
                        case "additive":
                            continue;

                        case "ssemihidden":
                            continue;
                    }
                    break;

                case TokenKind.Property:
                    ControlWordWithParameterNode singleProp = (ControlWordWithParameterNode)reader.CurrentNode;
                    // Only the first cs parameter is kept, while StyleId is still the -1 set by
                    // Style2; other parameterised words are dropped without a report.
                    if (this.StyleId != -1 || !(singleProp.Name == this.ElementName))
                        break;
                    this.StyleId = singleProp.Parameter;
                    break;

                case TokenKind.GroupStart:
                case TokenKind.GroupEnd:
                    // A closed group ends the style, and GroupEnd tokens go through the same
                    // GroupStartNode cast; an unclosed group only trips an assertion, and reading
                    // goes on.
                    if (((GroupStartNode)reader.CurrentNode).IsClosed)
                    {
                        return;
                    }
                    DocumentSettings.Assert(false);
                    break;

                case TokenKind.Text:
                    styleName = reader.Value;
                    break;

                case TokenKind.Delimiter:
                    // A delimiter with no text before it leaves Name unchanged.
                    if (styleName.Length <= 0)
                        break;
                    this.Name = styleName;
                    break;

                case TokenKind.None:
                    break;

                // Token kinds without a case here are reported as unknown.
                default:
                    DocumentRoot.ReportUnknown(reader);
                    break;
            }
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        // Output order is the ignorable group, cs with StyleId, a separator, the two flags, the
        // name and a semicolon; ReadRtf skips the flags again on input.
        writer.OpenIgnorableGroup();
        writer.WriteControl(this.ElementName, this.StyleId);
        writer.WriteSeparator();
        writer.WriteControl("additive");
        writer.WriteControl("ssemihidden");
        writer.WriteText(this.Name, true, false);
        writer.WriteSemicolon();
        writer.CloseGroup();
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter xmlWriter)
    {
        // dummy WordML style element with a pitch entry
        const string ns = "http://schemas.microsoft.com/office/word/2003/wordml";
        xmlWriter.WriteStartElement("w", "style", ns);
        xmlWriter.WriteStartElement("w", "pitch", ns);
        xmlWriter.WriteAttributeString("w", "val", ns, "variable");
        xmlWriter.WriteEndElement();
        xmlWriter.WriteEndElement();
    }

    internal override void ReadText(TextReader textReader)
    {
    }

    internal override void WriteText(TextWriter textWriter)
    {
    }

    internal override void Reset()
    {
        base.Reset();
        // The owned run properties are reset in place, not recreated.
        this.RunProperties.Reset();
    }

    internal override void RegisterColors(DocumentSettings settings)
    {
        this.RunProperties.RegisterColors(settings);
    }
}
