/*
 * List style entry of an RTF style sheet. ReadRtf reads tokens until its group closes and picks up
 * the ls id, language, snext value and name; WriteRtf emits an ignorable group holding the ls id
 * and the name. Unlike the character style, it reports unknown elements and properties. It owns no
 * run or paragraph properties, so Reset adds nothing to the base reset and RegisterColors does
 * nothing; XML output is a fixed placeholder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// List style
/// </summary>
internal class ListStyle : Style2
{
    /// <summary>
    /// Construct a <see cref="ListStyle"/>.
    /// </summary>
    public ListStyle()
    {
    }

    internal ListStyle(RtfNode2 owner)
        : base(owner)
    {
    }

    /// <summary>
    /// Get the code of this list style element.
    /// </summary>
    internal override string ElementName
    {
        get
        {
            return "ls";
        }
    }

    /// <summary>
    /// Decode the input string into a <see cref="ListStyle"/>.
    /// </summary>
    /// <param name="reader">The RTF reader.</param>
    internal override void ReadRtf(RtfReader reader)
    {
        string styleName = "";

        while (reader.ReadNext(false, false)) 
        {
            switch (reader.CurrentKind)
            {
                case TokenKind.Element:
                    // ssemihidden is the only element accepted; every other element is reported as
                    // unknown.
                    if (reader.Name == "ssemihidden")
                    {
                        continue;
                    }
                    DocumentRoot.ReportUnknown(reader);
                    continue;

                case TokenKind.Property:
                    ControlWordWithParameterNode singleProp = (ControlWordWithParameterNode)reader.CurrentNode;
                    switch (reader.Name)
                    {
                        case "langfenp":
                            // Bidi property, ignore
                            continue;

                        // The first ls parameter wins: StyleId starts at -1 and is set only while
                        // it still holds that value.
                        case "ls":
                            if (this.StyleId != -1)
                                continue;
                            this.StyleId = singleProp.Parameter;
                            continue;

                        case "langnp":
                            // A culture equal to the default is not stored, so Culture keeps its
                            // current value.
                            CultureInfo info = DocumentSettings.GetCulture(singleProp.Parameter);
                            if (info == DefaultValues.DefaultCulture)
                                continue;
                            this.Culture = info;
                            continue;

                        case "snext":
                            this.SortOrder = singleProp.Parameter;
                            continue;

                        default:
                            DocumentRoot.ReportUnknown(reader);
                            continue;
                    }

                case TokenKind.GroupStart:
                case TokenKind.GroupEnd:
                    if (((GroupStartNode)reader.CurrentNode).IsClosed)
                    {
                        return;
                    }
                    DocumentRoot.ReportUnknown(reader);
                    continue;

                // Text ending in a semicolon sets the name at once, with spaces and semicolons
                // trimmed from both ends, so ' Bullets;' becomes 'Bullets'; other text waits for a
                // delimiter.
                case TokenKind.Text:
                    styleName = reader.Value;
                    if (!styleName.EndsWith(";"))
                    {
                        continue;
                    }
                    this.Name = styleName.Trim(new char[] { ' ', ';' });
                    continue;

                case TokenKind.Delimiter:
                    // styleName still holds the untrimmed text, so a later delimiter sets Name to
                    // that text exactly as read.
                    if (styleName.Length <= 0)
                        continue;
                    this.Name = styleName;
                    continue;

                case TokenKind.None:
                    continue;
            }
            // Reached only for token kinds without a case, because every handled kind ends in
            // continue or return.
            DocumentRoot.ReportUnknown(reader);
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        // Unlike ParagraphStyle, the id is written even when it is 0 or negative.
        writer.OpenIgnorableGroup();
        writer.WriteControl(this.ElementName, this.StyleId);
        writer.WriteSeparator();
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
    }

    internal override void RegisterColors(DocumentSettings settings)
    {
    }
}
