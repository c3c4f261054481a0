// Stand-in for the PDF engine's object writer (outside code): writes numbered PDF objects, their
// dictionaries and streams to a stream, recording each object's offset for the cross-reference
// table, with the formatting helpers the outline, annotation and form field classes call.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using C1.WPF.Pdf;

/// <summary>
/// Writes the body of a PDF file. BeginObject starts object n ("n 0 obj"), EndObject ends it;
/// WriteEntry writes "/Key value" lines inside BeginDictionary/EndDictionary.
/// </summary>
internal class PdfWriter
{
    private static readonly Graphics Measurer = Graphics.FromImage(new Bitmap(1, 1));
    private StreamWriter _output;

    internal PdfWriter(Stream stream)
    {
        _output = new StreamWriter(stream, Encoding.GetEncoding(1252));
        _output.AutoFlush = true;
        Objects = new PdfObjectList(this);
        Pages = new List<PdfPage>();
        Outline = new Outline(this);
        Annotations = new List<MarkupAnnotation>();
        FontFields = new List<FormField>();
        GraphicsStates = new GraphicsStateList();
        AcroFields = new AcroFieldList();
        PageBounds = new RectangleF(0, 0, 612, 792);
        ColorMode = PdfColorMode.Color;
    }

    /// <summary>Where the content is written; swapped by callers that collect a content stream.</summary>
    internal StreamWriter Output
    {
        get { return _output; }
        set { _output = value; }
    }

    /// <summary>The objects written so far, with their offsets.</summary>
    internal PdfObjectList Objects { get; private set; }

    internal List<PdfPage> Pages { get; private set; }

    internal Outline Outline { get; private set; }

    internal List<MarkupAnnotation> Annotations { get; private set; }

    /// <summary>The fields whose fonts the document's form resources list.</summary>
    internal List<FormField> FontFields { get; private set; }

    internal GraphicsStateList GraphicsStates { get; private set; }

    /// <summary>The form fields written, in order.</summary>
    internal AcroFieldList AcroFields { get; private set; }

    /// <summary>The bounds of the current page, in points.</summary>
    internal RectangleF PageBounds { get; set; }

    internal PdfColorMode ColorMode { get; set; }

    /// <summary>Whether streams are written Flate-compressed.</summary>
    internal bool Compress { get; set; }

    /// <summary>The font text is measured with when MeasureString is given no font.</summary>
    internal Font CurrentFont { get; set; }

    /// <summary>Starts a new object; returns its number.</summary>
    internal int BeginObject(string comment)
    {
        _output.Flush();
        Objects.ObjectCount++;
        int number = Objects.ObjectCount;
        Objects.Add(new PdfObject(number, _output.BaseStream.Position));
        if (!string.IsNullOrEmpty(comment))
            _output.Write("% {0}\r\n", comment);
        _output.Write("{0} 0 obj\r\n", number);
        return number;
    }

    internal void EndObject()
    {
        _output.Write("endobj\r\n");
    }

    internal void BeginDictionary()
    {
        _output.Write("<<\r\n");
    }

    internal void EndDictionary()
    {
        _output.Write(">>\r\n");
    }

    internal void WriteEntry(string key, string value)
    {
        WriteEntry(key, value, false);
    }

    /// <summary>Writes "/key value"; a text value is written as a PDF string.</summary>
    internal void WriteEntry(string key, string value, bool isText)
    {
        _output.Write("/{0} {1}\r\n", key, isText ? "(" + EscapeString(value ?? string.Empty) + ")" : value);
    }

    internal void WriteEntry(string key, long value)
    {
        _output.Write("/{0} {1}\r\n", key, value);
    }

    internal void Write(string text)
    {
        _output.Write(text);
    }

    internal void Write(string format, params object[] args)
    {
        _output.Write(string.Format(CultureInfo.InvariantCulture, format, args));
    }

    /// <summary>Writes "stream", the bytes and "endstream".</summary>
    internal void WriteStream(int objectNumber, byte[] bytes)
    {
        _output.Write("stream\r\n");
        _output.Flush();
        _output.BaseStream.Write(bytes, 0, bytes.Length);
        _output.Write("\r\nendstream\r\n");
    }

    internal string FormatNumber(double value)
    {
        return Math.Round(value, 3).ToString("0.###", CultureInfo.InvariantCulture);
    }

    internal string FormatReference(int objectNumber)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0} 0 R", objectNumber);
    }

    /// <summary>The colour as "r g b" (or one grey value in grayscale mode), each 0 to 1.</summary>
    internal string FormatColor(Color color)
    {
        if (ColorMode == PdfColorMode.Grayscale)
            return FormatNumber((0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255.0);
        return string.Format("{0} {1} {2}", FormatNumber(color.R / 255.0), FormatNumber(color.G / 255.0), FormatNumber(color.B / 255.0));
    }

    /// <summary>The operator that sets the colour: "RG"/"G" for strokes, "rg"/"g" for fills.</summary>
    internal string FormatColorOperator(Color color, bool stroke)
    {
        string op = ColorMode == PdfColorMode.Grayscale ? "g" : "rg";
        return string.Format("{0} {1}\r\n", FormatColor(color), stroke ? op.ToUpperInvariant() : op);
    }

    /// <summary>The text as bytes of a PDF string: code page 1252, or UTF-16BE with a byte order mark.</summary>
    internal byte[] EncodeText(string text, bool unicode)
    {
        if (!unicode)
            return Encoding.GetEncoding(1252).GetBytes(text);
        byte[] body = Encoding.BigEndianUnicode.GetBytes(text);
        byte[] bytes = new byte[body.Length + 2];
        bytes[0] = 0xFE;
        bytes[1] = 0xFF;
        Array.Copy(body, 0, bytes, 2, body.Length);
        return bytes;
    }

    /// <summary>Escapes '\', '(' and ')' for a PDF string.</summary>
    internal static string EscapeString(string text)
    {
        return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    }

    /// <summary>The size of the text in the font (the current font when null), in points.</summary>
    internal SizeF MeasureString(string text, Font font)
    {
        font = font ?? CurrentFont ?? SystemFonts.DefaultFont;
        GraphicsUnit unit = Measurer.PageUnit;
        Measurer.PageUnit = GraphicsUnit.Point;
        try
        {
            return Measurer.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
        }
        finally
        {
            Measurer.PageUnit = unit;
        }
    }

    internal void WriteColor(Color color, bool stroke) { Write(FormatColorOperator(color, stroke)); }
}

/// <summary>Whether colours are written as RGB or as grey values.</summary>
internal enum PdfColorMode
{
    Color,
    Grayscale
}

/// <summary>
/// The graphics states (transparency) the content uses; GetResources gives their resource entries
/// and the object number of the colour space they need (0 when none).
/// </summary>
internal class GraphicsStateList : List<float>
{
    internal string GetResources(out int colorSpaceObject)
    {
        colorSpaceObject = 0;
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < Count; i++)
            sb.AppendFormat(CultureInfo.InvariantCulture, "/GS{0}<</CA {1}/ca {1}/Type/ExtGState>>", i, this[i]);
        return sb.ToString();
    }
}

/// <summary>One form field the writer writes: Field is the field, GetObjectCount the number of objects it takes.</summary>
internal class AcroField
{
    internal AcroField(FormFieldBase field, int objectCount)
    {
        Field = field;
        ObjectCount = objectCount;
    }

    internal FormFieldBase Field { get; private set; }

    internal int ObjectCount { get; private set; }

    internal int GetObjectCount(PdfWriter writer)
    {
        return ObjectCount;
    }
}

/// <summary>The form fields of the document in writing order; IndexOf finds a field's position.</summary>
internal class AcroFieldList : List<AcroField>
{
    internal int IndexOf(FormFieldBase field)
    {
        return FindIndex(f => f.Field == field);
    }
}
