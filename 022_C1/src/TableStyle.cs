/*
 * Table style entry of an RTF style sheet that keeps its formatting in a one-row, one-cell Table2
 * whose cell holds a Paragraph with RunProperties. The overridden ParagraphContainer and
 * RunProperties point into that cell, so the reading and writing code inherited from
 * ParagraphStyle works on it. ReadRtf handles the ts id and the table border words itself, uses
 * the row only after tsrowd, and passes the rest to the paragraph and run containers. WriteRtf
 * outputs an ignorable ts group with row, border, paragraph and run formatting, snext, ssemihidden
 * and the name.
 */
using System.Globalization;
using System.Xml;

/// <summary>
/// Table style
/// </summary>
internal class TableStyle : ParagraphStyle
{
    /// <summary>
    /// The format table, rebuilt by every Init.
    /// </summary>
    private Table2 rowCol;

    /// <summary>
    /// Construct a table style.
    /// </summary>
    public TableStyle()
        : base()
    {
        Init();
    }
            
    internal TableStyle(RtfNode2 owner)
        : base(owner)
    {
        Init();
    }

    /// <summary>
    /// The base constructor has already run ParagraphStyle's Init on that class's own paragraph,
    /// which the overrides here no longer expose.
    /// </summary>
    private void Init()
    {
        this.rowCol = new Table2(this);
        // Creates the single row, with a cell count of 1, that rowCol[0, 0] reads; FirstRow,
        // FirstCell, ParagraphContainer and RunProperties all depend on it.
        TableRow2 col = new TableRow2(this.rowCol.Rows, 1);
        this.rowCol.Rows.Add(col);

        // Default section.
        Paragraph sect = new Paragraph(this.rowCol);
        RunProperties pf = new RunProperties(sect);
        sect.Add(pf);
        // The paragraph must be the cell's first child and the run properties the paragraph's
        // first child, because the overrides read Children[0] at both levels.
        this.rowCol[0, 0].Children.Add(sect);
    }

    /// <summary>
    /// The table holding the format of this style.  
    /// </summary>
    public Table2 TableFormat
    {
        get 
        { 
            return this.rowCol; 
        }
    }

    /// <summary>
    /// The first row of the table format.  
    /// </summary>
    public TableRow2 FirstRow
    {
        get 
        { 
            return rowCol.Rows[0]; 
        }
    }

    /// <summary>
    /// Gets the cell object.
    /// </summary>
    public RtfParagraphFormat FirstCell
    {
        get 
        {
            return rowCol[0, 0];
        }
    }

    /// <summary>
    /// The paragraph holding the attributes of this style.  
    /// </summary>
    public override Paragraph ParagraphContainer
    {
        get
        {
            return (Paragraph)rowCol[0, 0].Children[0];
        }
    }

    /// <summary>
    /// The character-level attributes.  
    /// </summary>
    public override RunProperties RunProperties
    {
        get 
        { 
            return (RunProperties)((Paragraph)rowCol[0, 0].Children[0]).Children[0]; 
        }
    }

    /// <summary>
    /// Get the code of this table style element.
    /// </summary>
    internal override string ElementName
    {
        get
        {
            return "ts";
        }
    }

    /// <summary>
    /// Decode the input string into a table style.
    /// </summary>
    /// <param name="reader">The RTF reader.</param>
    internal override void ReadRtf(RtfReader reader)
    {
        string styleName = "";
        // Set by tsrowd and cleared by text, it lets the first row try a control word before the
        // paragraph and run properties do.
        bool isCellBound = false;

        while (reader.ReadNext(false, false)) 
        {
            ControlWordWithParameterNode singleProp;
            TokenKind rtfType = reader.CurrentKind;
            switch (rtfType)
            {
                case TokenKind.Element:
                    switch (reader.Name)
                    {
                        case "tsvertalt":
                            continue;

                        case "ssemihidden":
                            continue;

                        case "tsrowd":
                            isCellBound = true;
                            continue;

                        case "tsbrdrdgl":
                        case "tsbrdrdgr":
                        case "tsbrdrt":
                        case "tsbrdrl":
                        case "tsbrdrr":
                        case "tsbrdrb":
                        case "tsbrdrh":
                        case "tsbrdrv":
                            // ReadSideBorder receives the reader and the border word itself as the
                            // side.
                            this.TableFormat.ReadSideBorder(reader, reader.Name);
                            continue;

                        default:
                            // && binds tighter than ||, so the row is tried only after tsrowd,
                            // while the paragraph and then the run properties are tried either
                            // way; outside the row section a word goes straight to the paragraph.
                            if (isCellBound && this.FirstRow.TryReadProperty(reader) || (this.ParagraphContainer.TryReadProperty(reader) || this.RunProperties.TryReadProperty(reader)))
                            {
                                continue;
                            }
                            DocumentRoot.ReportUnknown(reader);
                            continue;
                    }

                case TokenKind.Property:
                    singleProp = (ControlWordWithParameterNode)reader.CurrentNode;
                    switch (reader.Name)
                    {
                        // tscellwidthfts is dropped without being stored.
                        case "tscellwidthfts":
                            continue;

                        case "langfenp":
                            // Bidi property, ignore
                            continue;

                        // The first ts parameter wins while StyleId is still -1.
                        case "ts":
                            if (this.StyleId != -1)
                                continue;
                            this.StyleId = singleProp.Parameter;
                            continue;

                        case "langnp":
                            CultureInfo info = DocumentSettings.GetCulture(singleProp.Parameter);
                            if (info == DefaultValues.DefaultCulture)
                                continue;
                            this.Culture = info;
                            continue;

                        case "snext":
                            this.SortOrder = singleProp.Parameter;
                            continue;
                    }

                    // Reached only by parameterised words without a case above, since every case
                    // continues; they get the same row, paragraph and run fallback.
                    if (isCellBound && this.FirstRow.TryReadProperty(reader) || (this.ParagraphContainer.TryReadProperty(reader) || this.RunProperties.TryReadProperty(reader)))
                    {
                        continue;
                    }
                    DocumentRoot.ReportUnknown(reader);
                    continue;

                case TokenKind.GroupStart:
                case TokenKind.GroupEnd:
                    // A closed group ends the style; unlike ParagraphStyle, an unclosed group is
                    // reported.
                    if (((GroupStartNode)reader.CurrentNode).IsClosed)
                    {
                        return;
                    }
                    DocumentRoot.ReportUnknown(reader);
                    continue;

                case TokenKind.Text:
                    styleName = reader.Value;
                    // Text ends the row section, so later controls skip the row.
                    isCellBound = false;
                    continue;

                case TokenKind.Delimiter:
                    if (styleName.Length <= 0)
                        continue;
                    this.Name = styleName;
                    continue;

                case TokenKind.None:
                    continue;
            }
            DocumentRoot.ReportUnknown(reader);
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.OpenIgnorableGroup();
        // The ts id is written whatever its value.
        writer.WriteControl(this.ElementName, this.StyleId);
        writer.WriteSeparator();

        writer.WriteControl("tsrowd");
        // Four controls with an empty name are written with the parameters 3, 1, 1 and 0, around
        // the first row's cell width.
        writer.WriteControl("", 3);
        this.FirstRow.WriteCellWidth(writer);
        writer.WriteControl("", 1);
        writer.WriteControl("", 1);
        writer.WriteControl("", 0);
        writer.WriteControl("tsvertalt");

        // These are the eight border words that ReadRtf handles, written in the same order as its
        // case list.
        this.TableFormat.WriteBorderSide(writer, "tsbrdrdgl");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrdgr");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrt");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrl");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrr");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrb");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrh");
        this.TableFormat.WriteBorderSide(writer, "tsbrdrv");
        writer.WriteSeparator();

        // Paragraph and run formatting come from the cell's paragraph through the overridden
        // containers.
        this.WriteProperties(writer);
        writer.WriteSeparator();
        
        writer.WriteControl("snext", this.SortOrder);
        writer.WriteSeparator();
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

    internal override void Reset()
    {
        // base.Reset resets the current cell's paragraph and adds run properties to
        // ParagraphStyle's own paragraph; Init then replaces the whole format table, dropping
        // earlier row, border and cell settings.
        base.Reset();

        Init();
    }

    /// <summary>
    /// Does nothing, so the call in Table2.Apply registers no colors for a table style.
    /// </summary>
    internal override void RegisterColors(DocumentSettings settings)
    {
    }
}
