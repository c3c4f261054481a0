// Stand-in for the PDF engine's page render context (outside code): the PdfWriter that draws a page's
// content (text, form fields, hyperlinks) and measures text with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Writes page content: text and field widgets drawn while a metafile page is converted, and the
/// text measuring the annotation appearances use. Coordinates are points, y down.
/// </summary>
internal class RenderContext : PdfWriter
{
    internal RenderContext(Stream stream) : base(stream)
    {
        Hyperlinks = new List<KeyValuePair<string, RectangleF>>();
    }

    /// <summary>The zero-based number of the page being written.</summary>
    internal int CurrentPageNumber { get; set; }

    /// <summary>The hyperlink areas of the current page, with their targets.</summary>
    internal List<KeyValuePair<string, RectangleF>> Hyperlinks { get; private set; }

    /// <summary>The "Tf" operator of the font set by SetFont.</summary>
    internal string FontOperator
    {
        get
        {
            return CurrentFont == null ? string.Empty
                : string.Format("/{0} {1} Tf\r\n", CurrentFont.Name.Replace(" ", string.Empty), FormatNumber(CurrentFont.SizeInPoints));
        }
    }

    internal void SetFont(Font font)
    {
        CurrentFont = font;
    }

    /// <summary>Escapes a text for a PDF string.</summary>
    internal static string EscapeText(string text)
    {
        return EscapeString(text ?? string.Empty);
    }

    /// <summary>The text a run keeps: line breaks and tabs become spaces, null becomes empty.</summary>
    internal static string ToSingleLine(string text)
    {
        return text == null ? string.Empty : text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ').Replace('\t', ' ');
    }

    internal PointF ToPdfPoint(PointF point)
    {
        return new PointF(point.X, PageBounds.Bottom - point.Y);
    }

    internal float GetLineHeight(Font font)
    {
        font = font ?? CurrentFont ?? SystemFonts.DefaultFont;
        return font.SizeInPoints * font.FontFamily.GetLineSpacing(font.Style) / font.FontFamily.GetEmHeight(font.Style);
    }

    /// <summary>
    /// Splits text into the lines that fit the width of bounds, breaking at spaces (or inside a word
    /// too long for a line) and at line feeds; each line is (start index, length).
    /// </summary>
    internal PointF[] GetLineRanges(string text, Font font, RectangleF bounds, StringFormat format, int start)
    {
        List<PointF> ranges = new List<PointF>();
        int lineStart = start;
        while (lineStart < text.Length)
        {
            int end = lineStart;
            int lastBreak = -1;
            while (end < text.Length && text[end] != '\n')
            {
                if (MeasureString(text.Substring(lineStart, end - lineStart + 1), font).Width > bounds.Width && end > lineStart)
                    break;
                if (text[end] == ' ')
                    lastBreak = end;
                end++;
            }
            if (end < text.Length && text[end] != '\n' && lastBreak > lineStart)
                end = lastBreak + 1;
            ranges.Add(new PointF(lineStart, end - lineStart));
            lineStart = end < text.Length && text[end] == '\n' ? end + 1 : end;
        }
        return ranges.ToArray();
    }

    /// <summary>Cuts a line to the width, ending it with "..." when it does not fit or more text follows.</summary>
    internal string TrimLine(string line, bool isLastLine, Font font, float width, StringFormat format)
    {
        if (isLastLine && MeasureString(line, font).Width <= width)
            return line;
        string trimmed = line.TrimEnd();
        while (trimmed.Length > 0 && MeasureString(trimmed + "...", font).Width > width)
            trimmed = trimmed.Substring(0, trimmed.Length - 1);
        return trimmed + "...";
    }

    /// <summary>Writes text at a point of the page, in the brush's colour.</summary>
    internal void RenderText(string text, Font font, Brush brush, PointF point)
    {
        SetFont(font);
        SolidBrush solid = brush as SolidBrush;
        Write("BT\r\n");
        if (solid != null)
            Write(FormatColorOperator(solid.Color, false));
        Write(FontOperator);
        PointF pdf = ToPdfPoint(new PointF(point.X, point.Y + font.SizeInPoints));
        Write("{0} {1} Td\r\n", FormatNumber(pdf.X), FormatNumber(pdf.Y));
        Write("(" + EscapeText(text) + ") Tj\r\nET\r\n");
    }

    /// <summary>Adds a form field on the current page: it joins the document's fields (AcroFields) and its border is drawn.</summary>
    internal void RenderUI(FormFieldBase field, RectangleF bounds)
    {
        AcroFields.Add(new AcroField(field, 1));
        PointF corner = ToPdfPoint(new PointF(bounds.Left, bounds.Bottom));
        if (field.BorderColor.A != 0)
        {
            Write(FormatColorOperator(field.BorderColor, true));
            Write("{0} {1} {2} {3} re S\r\n", FormatNumber(corner.X), FormatNumber(corner.Y), FormatNumber(bounds.Width), FormatNumber(bounds.Height));
        }
    }

    /// <summary>Records a hyperlink area of the current page.</summary>
    internal void AddHyperlink(string target, RectangleF area)
    {
        Hyperlinks.Add(new KeyValuePair<string, RectangleF>(target, area));
    }
}
