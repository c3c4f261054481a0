// Stand-in for the RTF document library's elements (outside code): the document root, paragraphs,
// runs, sections, table rows and cells, with the RTF properties they read and write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

/// <summary>
/// The root of an RTF document: its settings (colour table) and style sheet. The static members
/// skip what a reader does not understand.
/// </summary>
internal class DocumentRoot : ElementBase
{
    private readonly DocumentSettings _settings;

    internal DocumentRoot()
    {
        _settings = new DocumentSettings(this);
        Styles = new StyleCollection(this);
    }

    public override DocumentSettings ColorTable
    {
        get { return _settings; }
    }

    internal StyleCollection Styles { get; private set; }

    /// <summary>Skips to the end of the group the reader is in.</summary>
    internal static void SkipGroup(RtfReader reader)
    {
        int depth = reader.Index;
        if (reader.IsGroupStart)
            depth--;
        while (reader.Read(false, false))
        {
            if (reader.IsGroupEnd && reader.Index <= depth - 1)
                return;
            if (reader.Index < depth)
            {
                reader.Unread();
                return;
            }
        }
    }

    /// <summary>Skips the current element: the whole group when it starts one, else only the token.</summary>
    internal static void SkipElement(RtfReader reader)
    {
        if (reader.IsGroupStart)
            SkipGroup(reader);
    }

    /// <summary>Passes over a token the reader does not know.</summary>
    internal static void ReportUnknown(RtfReader reader)
    {
        SkipElement(reader);
    }

    internal override void ReadRtf(RtfReader reader)
    {
        Styles.ReadRtf(reader);
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        Styles.WriteRtf(writer);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        Styles.WriteXml(writer);
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
    }
}

/// <summary>
/// The properties of a run of text (font size, bold, italic, colour), read from and written as RTF
/// control words.
/// </summary>
internal class RunProperties : ElementBase
{
    private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

    internal RunProperties(RtfNode2 owner)
        : base(owner)
    {
    }

    private static readonly string[] Known = { "b", "i", "ul", "ulnone", "strike", "fs", "f", "cf", "cb", "highlight", "lang", "super", "sub", "nosupersub", "plain" };

    /// <summary>Takes the reader's control word when it is a run property.</summary>
    internal bool TryReadProperty(RtfReader reader)
    {
        string name = reader.Name;
        if (Array.IndexOf(Known, name) < 0)
            return false;
        ControlWordWithParameterNode parameter = reader.Node as ControlWordWithParameterNode;
        _values[name] = parameter != null ? parameter.Parameter : 1;
        return true;
    }

    internal void BeginProperties(RtfWriter writer)
    {
        writer.WriteControl("plain");
    }

    internal void WriteProperties(RtfWriter writer, bool inline)
    {
        foreach (KeyValuePair<string, int> value in _values)
        {
            if (value.Key == "plain")
                continue;
            if (value.Value == 1 && (value.Key == "b" || value.Key == "i" || value.Key == "strike" || value.Key == "ul"))
                writer.WriteControl(value.Key);
            else
                writer.WriteControl(value.Key, value.Value);
        }
    }

    internal void EndProperties(RtfWriter writer)
    {
        writer.WriteSeparator();
    }

    public override bool IsEmpty
    {
        get { return _values.Count == 0; }
    }

    internal override void ReadRtf(RtfReader reader)
    {
        TryReadProperty(reader);
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        WriteProperties(writer, true);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
    }
}

/// <summary>A run of text.</summary>
internal class TextElement : ElementBase
{
    internal TextElement(RtfNode2 owner, string text)
        : base(owner)
    {
        Text = text;
    }

    internal string Text { get; set; }

    public override bool IsEmpty
    {
        get { return string.IsNullOrEmpty(Text); }
    }

    internal override void ReadRtf(RtfReader reader)
    {
        Text = reader.Value;
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.WriteText(Text);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        writer.WriteString(Text);
    }

    internal override void ReadText(TextReader reader)
    {
        Text = reader.ReadToEnd();
    }

    internal override void WriteText(TextWriter writer)
    {
        writer.Write(Text);
    }
}

/// <summary>
/// A paragraph: its properties (alignment, indents, spacing) and its children (run properties and
/// text). ReadRtf reads up to \par or the end of the enclosing group.
/// </summary>
internal class Paragraph : ElementBase
{
    private static readonly string[] Known = { "ql", "qc", "qr", "qj", "li", "ri", "fi", "sb", "sa", "sl", "slmult", "keep", "keepn" };
    private readonly Dictionary<string, int> _values = new Dictionary<string, int>();

    internal Paragraph(RtfNode2 owner)
        : base(owner)
    {
        Children = new ChildList(this);
    }

    internal ChildList Children { get; private set; }

    internal void Add(RtfNode2 node)
    {
        Children.Add(node);
    }

    /// <summary>Takes the reader's control word when it is a paragraph property.</summary>
    internal bool TryReadProperty(RtfReader reader)
    {
        string name = reader.Name;
        if (Array.IndexOf(Known, name) < 0)
            return false;
        ControlWordWithParameterNode parameter = reader.Node as ControlWordWithParameterNode;
        _values[name] = parameter != null ? parameter.Parameter : 1;
        return true;
    }

    public override bool IsEmpty
    {
        get
        {
            foreach (object child in Children)
            {
                if (!((RtfNode2)child).IsEmpty)
                    return false;
            }
            return true;
        }
    }

    internal override void ReadRtf(RtfReader reader)
    {
        int depth = reader.Index;
        RunProperties run = null;
        while (reader.Read(false, false))
        {
            if (reader.IsGroupEnd && reader.Index < depth)
            {
                reader.Unread();
                return;
            }
            switch (reader.Kind)
            {
                case TokenKind.Text:
                    Add(new TextElement(this, reader.Value));
                    break;
                case TokenKind.Element:
                case TokenKind.Property:
                    if (reader.Name == "par")
                        return;
                    if (TryReadProperty(reader))
                        break;
                    if (run == null)
                    {
                        run = new RunProperties(this);
                        Add(run);
                    }
                    run.TryReadProperty(reader);
                    break;
            }
        }
    }

    /// <summary>Writes the paragraph's properties.</summary>
    internal void WriteFormat(RtfWriter writer)
    {
        foreach (KeyValuePair<string, int> value in _values)
            writer.WriteControl(value.Key, value.Value);
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.WriteControl("pard");
        WriteFormat(writer);
        foreach (object child in Children)
            ((RtfNode2)child).WriteRtf(writer);
        writer.WriteControl("par");
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        foreach (object child in Children)
            ((RtfNode2)child).WriteXml(writer);
    }

    internal override void ReadText(TextReader reader)
    {
        Add(new TextElement(this, reader.ReadLine()));
    }

    internal override void WriteText(TextWriter writer)
    {
        foreach (object child in Children)
            ((RtfNode2)child).WriteText(writer);
        writer.WriteLine();
    }

    internal override void RegisterColors(DocumentSettings table)
    {
        Children.RegisterColors(table);
    }
}

/// <summary>A document section: a list of paragraphs and tables.</summary>
internal class Section : ElementBase
{
    internal Section(RtfNode2 owner)
        : base(owner)
    {
        Children = new ChildList(this);
    }

    internal ChildList Children { get; private set; }

    internal override void ReadRtf(RtfReader reader)
    {
        Paragraph paragraph = new Paragraph(this);
        paragraph.ReadRtf(reader);
        Children.Add(paragraph);
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.WriteControl("sectd");
        Children.WriteRtf(writer);
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
        Children.WriteXml(writer);
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
        Children.WriteText(writer);
    }
}

/// <summary>A character style of the style sheet (\cs).</summary>
internal class RtfCharacterStyle : RunProperties
{
    internal RtfCharacterStyle(RtfNode2 owner)
        : base(owner)
    {
    }
}

/// <summary>The font table of a document (\fonttbl): the font names by number.</summary>
internal class RtfFontTable : ElementBase
{
    private readonly Dictionary<int, string> _fonts = new Dictionary<int, string>();

    internal RtfFontTable(RtfNode2 owner)
        : base(owner)
    {
    }

    internal string this[int number]
    {
        get
        {
            string name;
            return _fonts.TryGetValue(number, out name) ? name : null;
        }
    }

    internal override void ReadRtf(RtfReader reader)
    {
        int depth = reader.Index;
        int number = -1;
        while (reader.Read(false, false))
        {
            if (reader.IsGroupEnd && reader.Index < depth)
                return;
            if (reader.Kind == TokenKind.Property && reader.Name == "f")
                number = ((ControlWordWithParameterNode)reader.Node).Parameter;
            else if (reader.Kind == TokenKind.Text && number >= 0)
                _fonts[number] = reader.Value.Trim();
        }
    }

    internal override void WriteRtf(RtfWriter writer)
    {
        writer.OpenGroup();
        writer.WriteControl("fonttbl");
        foreach (KeyValuePair<int, string> font in _fonts)
        {
            writer.OpenGroup();
            writer.WriteControl("f", font.Key);
            writer.WriteText(font.Value);
            writer.WriteSemicolon();
            writer.CloseGroup();
        }
        writer.CloseGroup();
    }

    internal override void ReadXml(XmlReader reader)
    {
    }

    internal override void WriteXml(XmlWriter writer)
    {
    }

    internal override void ReadText(TextReader reader)
    {
    }

    internal override void WriteText(TextWriter writer)
    {
    }
}
