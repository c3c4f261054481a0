/*
 * Style sheet of an RTF document that collects Style2 entries, numbers them, reads them from the
 * stylesheet group and writes them back. Read looks at the first control word of each nested group
 * to choose the style class, lets that style read its own group, and then Add gives it an id if it
 * has none, taking paragraph ids from 0 and all others from 10. Lookups go by name, with a
 * fallback on the last four characters, or by element name and id. Clone refills the target
 * document's own collection.
 */
using System;
using System.IO;
using System.Xml;

/// <summary>
/// Define the styles collection.
/// </summary>
internal class StyleCollection : CollectionBase2
{
    /// <summary>
    /// Next id for paragraph styles, which ParagraphStyleCount reports; it counts only the ids that
    /// Add assigned.
    /// </summary>
    private int nextParagraphId;
    private int nextOtherId;

    // Constructor
    /// <summary>
    /// Construct a <see cref="StyleCollection"/>.
    /// </summary>
    /// <param name="owner">The owner of the object.</param>
    internal StyleCollection(DocumentRoot owner) 
        : base(owner)
    {
        Initialize();
    }

    // Initialize this instance.
    private void Initialize()
    {
        // The first non-paragraph style added without an id gets 10, and the next one gets 11.
        this.nextOtherId = 10;
        this.nextParagraphId = 0;
    }

    // Public Methods
    /// <summary>
    /// Indexer function.
    /// </summary>
    /// <param name="name">The name of the style.</param>
    [System.Runtime.CompilerServices.IndexerName("Style")]
    public Style2 this[string name]
    {
        get
        {
            // Matching ignores case through ToLower; a null name throws here.
            string key = name.ToLower();
            Style2 styleFound = null;
            foreach (Style2 style in this)
            {
                string styleName = style.Name.ToLower();
                // check if name 1:1 matches an existing style
                if (key.Equals(styleName))
                {
                    return style;
                }

                // check if name partially fits an existing style (last 4 chars), store first match
                if (styleFound == null)
                {
                    // safety net
                    if (key.Length >= 4 || styleName.Length >= 4)
                    {
                        // Both names need at least four characters. For example, 'heading 1'
                        // matches a style named 'Subheading 1' because both end in 'ng 1', but
                        // only when no style has the exact name.
                        if (key.Length >= 4 && styleName.Length >= 4 && key.Substring(key.Length - 4).Equals(styleName.Substring(styleName.Length - 4)))
                        {
                            styleFound = style;
                        }
                    }
                }
            }

            // Null when nothing matched exactly or by suffix; otherwise the first suffix match in
            // collection order.
            return styleFound;
        }
    }

    internal int ParagraphStyleCount
    {
        get
        {
            return this.nextParagraphId;
        }
    }

    internal int OtherStyleCount
    {
        get
        {
            // Starts at 10 after Initialize, so it reads 12 once Add has numbered two
            // non-paragraph styles.
            return this.nextOtherId;
        }
    }

    /// <summary>
    /// Finds a style by its element name, preferring the one with the given id.
    /// </summary>
    internal Style2 FindStyle(string elementName, int styleId = -1)
    {
        Style2 firstMatch = null;
        foreach (Style2 style in this)
        {
            // Element names compare without regard to case, so 'S' finds paragraph styles.
            if (elementName.ToLower().Equals(style.ElementName.ToLower()))
            {
                if (firstMatch == null)
                {
                    firstMatch = style;
                }
                // A negative styleId returns the first style of that kind. Otherwise the style
                // with a matching id wins; failing that, the first style of that kind is returned,
                // or null if there is none.
                if (styleId < 0 || styleId == style.StyleId)
                {
                    return style;
                }
            }
        }
        return firstMatch;
    }

    internal override void Read(RtfReader reader)
    {
        // The loop returns on a closed group only when the reader index is below this starting
        // index.
        int startIndex = reader.Index;
        while (reader.ReadNext(true, false))
        {
            switch (reader.CurrentKind)
            {
                case TokenKind.GroupStart:
                case TokenKind.GroupEnd:
                    GroupStartNode group = (GroupStartNode)reader.CurrentNode;
                    if (startIndex > reader.Index && group.IsClosed)
                    {
                        return;
                    }
                    // Reads the next token, whose Name selects the style class below, and calls
                    // Unread before the chosen style starts reading.
                    if (!reader.ReadNext(false, false))
                    {
                        continue;
                    }
                    reader.Unread();
                    switch (reader.Name)
                    {
                        // Each style reads up to the end of its group and is added afterwards, so
                        // Add keeps the id the style read and assigns one only when none was
                        // found.
                        case "s":
                            ParagraphStyle paragraphStyle = new ParagraphStyle(this);
                            paragraphStyle.ReadRtf(reader);
                            Add(paragraphStyle);
                            continue;
                        case "cs":
                            CharacterStyle characterStyle = new CharacterStyle(this);
                            characterStyle.ReadRtf(reader);
                            Add(characterStyle);
                            continue;
                        case "ts":
                            TableStyle tableStyle = new TableStyle(this);
                            tableStyle.ReadRtf(reader);
                            Add(tableStyle);
                            continue;
                        case "ls":
                            ListStyle listStyle = new ListStyle(this);
                            listStyle.ReadRtf(reader);
                            Add(listStyle);
                            continue;
                        default:
                            // A group with an unrecognised first word becomes a paragraph style
                            // only while the collection is empty; later ones are passed over here.
                            if (Length != 0)
                            {
                                continue;
                            }
                            ParagraphStyle defaultStyle = new ParagraphStyle(this);
                            defaultStyle.ReadRtf(reader);
                            Add(defaultStyle);
                            continue;
                    }
                case TokenKind.None:
                    continue;
                case TokenKind.Text:
                    continue;
            }
            // Text and None are ignored; any other token kind outside a group case is reported.
            DocumentRoot.ReportUnknown(reader);
        }
    }

    internal override void Write(RtfWriter writer)
    {
        writer.OpenGroup();
        // Styles are written in collection order inside a single stylesheet group.
        writer.WriteControl("stylesheet");
        foreach (Style2 style in this)
        {
            style.WriteRtf(writer);
        }
        writer.CloseGroup();
    }

    internal override void Read(XmlReader reader)
    {
    }

    internal override void Write(XmlWriter xmlWriter)
    {
        const string ns = "http://schemas.microsoft.com/office/word/2003/wordml";
        // A styles element holding versionOfBuiltInStylenames with the value 4, then each style's
        // own XML element.
        xmlWriter.WriteStartElement("w", "styles", ns);
        xmlWriter.WriteStartElement("w", "versionOfBuiltInStylenames", ns);
        xmlWriter.WriteAttributeString("w", "val", ns, "4");
        xmlWriter.WriteEndElement();
        foreach (Style2 style in this)
        {
            style.WriteXml(xmlWriter);
        }
        xmlWriter.WriteEndElement();
    }

    internal override void Read(TextReader textReader)
    {
    }

    internal override void Write(TextWriter textWriter)
    {
    }

    /// <summary>
    /// Indexer function.
    /// </summary>
    /// <param name="index">The index of a <see cref="Style2"/>.</param>
    [System.Runtime.CompilerServices.IndexerName("Style")]
    public new Style2 this[int index]
    {
        get
        {
            return (Style2)base[index];
        }

        set
        {
            base[index] = value;
        }
    }

    /// <summary>
    /// Create deep copy of this object.
    /// </summary>
    /// <param name="owner">the owner section of the copy.</param>
    /// <returns>the copy object.</returns>
    public override CollectionBase2 Clone(RtfNode2 owner)
    {
        // Only a DocumentRoot owner is accepted; any other owner raises a FormatException.
        if (!(owner is DocumentRoot))
        {
            throw new FormatException("The owner is RTF document main section only.");
        }

        // The result is the owner's existing Styles collection, cleared and refilled with clones
        // of each style. If this collection is that same object, Clear empties it before the loop
        // runs.
        StyleCollection styleCol = ((DocumentRoot)owner).Styles;

        styleCol.Clear();
        for (int i = 0; i < this.Length; i++)
        {
            Style2 localStyle = (Style2)this[i].Clone();
            styleCol.Add(localStyle);
        }

        return styleCol;
    }

    /// <summary>
    /// Add a style into this collection.
    /// </summary>
    /// <param name="obj">The insert object.</param>
    internal override bool Add(RtfNode2 obj)
    {
        // Anything that is not a Style2 raises an ArgumentException.
        if (!(obj is Style2))
        {
            throw new ArgumentException("Collection for only RTF style objects.");
        }

        // Styles that already have an id keep it. TableStyle derives from ParagraphStyle, so on an
        // empty collection a TableStyle gets 0 from the paragraph counter, while a ListStyle gets
        // 10.
        if (((Style2)obj).StyleId < 0)
        {
            if (obj is ParagraphStyle) 
            {
                ((Style2)obj).StyleId = this.nextParagraphId;
                this.nextParagraphId++;
            }
            else
            {
                ((Style2)obj).StyleId = this.nextOtherId;
                this.nextOtherId++;
            }
        }

        return base.Add(obj);
    }

    internal override void Reset()
    {
        base.Reset();
        // After the base reset, the counters return to 0 and 10.
        Initialize();
    }
}
