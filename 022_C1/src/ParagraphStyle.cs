/*
 * Paragraph style entry of an RTF style sheet, keeping its formatting in a Paragraph whose first
 * child is a RunProperties. ReadRtf handles s, langnp and snext itself and offers each other
 * control word first to the paragraph, then to the run properties. WriteRtf and WriteBody both
 * output the s id and the two property sets, and WriteRtf also adds snext and the name inside a
 * group. TableStyle overrides the two container properties, and all the code here except Init
 * reaches the formatting through them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>
/// Base paragraph style
/// </summary>
internal class ParagraphStyle : Style2
{
    /// <summary>
    /// Created on the first Init; later Init calls, such as the one from Reset, keep it and add
    /// another RunProperties child.
    /// </summary>
    private Paragraph parCol;

    /// <summary>
    /// Construct a paragraph style.
    /// </summary>
    public ParagraphStyle()
        : base()
    {
        Init();
    }
    
    internal ParagraphStyle(RtfNode2 owner)
        : base(owner)
    {
        Init();
    }

    /// <summary>
    /// RunProperties reads Children[0], so the run properties added here are found only while they
    /// are the paragraph's first child.
    /// </summary>
    private void Init()
    {
        if (this.parCol == null)
            this.parCol = new Paragraph(this);

        RunProperties parAttr = new RunProperties(this.parCol);
        this.parCol.Add(parAttr);
    }

    /// <summary>
    /// The paragraph holding the attributes of this style.  
    /// </summary>
    public virtual Paragraph ParagraphContainer
    {
        get 
        { 
            return this.parCol; 
        }
    }

    /// <summary>
    /// The character-level attributes.  
    /// </summary>
    public virtual RunProperties RunProperties
    {
        get
        {
            return (RunProperties)parCol.Children[0];
        }
    }

    /// <summary>
    /// Get the code of this paragraph style element.
    /// </summary>
    internal override string ElementName
    {
        get
        {
            return "s";
        }
    }

    /// <summary>
    /// Decode the input string into a <see cref="ParagraphStyle"/>.
    /// </summary>
    /// <param name="reader">The RTF reader.</param>
    internal override void ReadRtf(RtfReader reader)
    {
        string styleName = string.Empty;

        // Start position, used to assert that an unclosed nested group lies after the point where
        // reading began.
        int sectionAbsPos = reader.Index;

        while (reader.ReadNext(false, false)) 
        {
            switch (reader.CurrentKind)
            {
                case TokenKind.Element:
                    // An element goes to the paragraph first and then to the run properties; the
                    // first one that accepts it ends the chain, and it is reported only when
                    // neither does.
                    if (this.ParagraphContainer.TryReadProperty(reader) || this.RunProperties.TryReadProperty(reader))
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

                        // Only the first s parameter is kept, while StyleId is still -1.
                        case "s":
                            if (this.StyleId != -1)
                                continue;
                            this.StyleId = singleProp.Parameter;
                            continue;

                        case "langnp":
                            // The default culture is not stored; any other culture replaces
                            // Culture.
                            CultureInfo info = DocumentSettings.GetCulture(singleProp.Parameter);
                            if (info == DefaultValues.DefaultCulture)
                                continue;
                            this.Culture = info;
                            continue;

                        case "snext":
                            this.SortOrder = singleProp.Parameter;
                            continue;

                        default:
                            // Other parameterised words get the same paragraph-then-run fallback
                            // as elements.
                            if (this.ParagraphContainer.TryReadProperty(reader) || this.RunProperties.TryReadProperty(reader))
                            {
                                continue;
                            }
                            DocumentRoot.ReportUnknown(reader);
                            continue;
                    }

                case TokenKind.GroupStart:
                case TokenKind.GroupEnd:
                    // A closed group ends the style; an unclosed one is only checked with an
                    // assertion, and reading continues inside it.
                    if (((GroupStartNode)reader.CurrentNode).IsClosed)
                    {
                        return;
                    }

                    DocumentSettings.Assert(sectionAbsPos < reader.Index);
                    continue;

                case TokenKind.Text:
                    styleName = reader.Value;
                    continue;

                // A delimiter assigns the most recent text as the name, provided there is any.
                case TokenKind.Delimiter:
                    if (styleName.Length <= 0)
                    {
                        continue;
                    }
                    this.Name = styleName;
                    continue;

                case TokenKind.None:
                    continue;
            }
            // Only token kinds without a case reach this report.
            DocumentRoot.ReportUnknown(reader);
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.OpenGroup();
        // Ids of 0 or less are not written; for example, the first paragraph style that
        // StyleCollection.Add numbers gets id 0, so no s control is written for it.
        if (this.StyleId > 0)
            writer.WriteControl(this.ElementName, this.StyleId);
        
        this.WriteProperties(writer);
        writer.WriteSeparator();

        // snext is always written from SortOrder, the same field ReadRtf fills from snext.
        writer.WriteControl("snext", this.SortOrder);
        
        writer.WriteText(this.Name, true, false);
        
        writer.WriteSemicolon();

        writer.CloseGroup();
    }

    /// <summary>
    /// Writes the paragraph format and a separator, then the run properties between BeginProperties
    /// and EndProperties; WriteRtf, WriteBody and TableStyle.WriteRtf all share this method.
    /// </summary>
    internal void WriteProperties(RtfWriter writer)
    {
        this.ParagraphContainer.WriteFormat(writer);
        writer.WriteSeparator();
        this.RunProperties.BeginProperties(writer);
        this.RunProperties.WriteProperties(writer, false);
        this.RunProperties.EndProperties(writer);
    }

    /// <summary>
    /// Uses the same s id rule as WriteRtf, but without a group, snext or the name.
    /// </summary>
    internal void WriteBody(RtfWriter writer)
    {
        if (this.StyleId > 0)
            writer.WriteControl(this.ElementName, this.StyleId);
        this.WriteProperties(writer);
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

    /// <summary>
    /// The virtual container is reset, then ParagraphStyle's private Init adds run properties to
    /// parCol, even in a TableStyle, whose own Reset then rebuilds its table.
    /// </summary>
    internal override void Reset()
    {
        base.Reset();
        this.ParagraphContainer.Reset();

        this.Init();
    }

    internal override void RegisterColors(DocumentSettings settings)
    {
        this.ParagraphContainer.RegisterColors(settings);
    }
}
