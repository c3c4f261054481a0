// Stand-in for the RTF document library's helpers (outside code): colour tests, URI test, the shape
// text parser, defaults and messages.
using System;
using System.Drawing;
using System.Globalization;

/// <summary>Tests on colours as the RTF writer treats them.</summary>
internal static class ColorHelper
{
    /// <summary>No colour set (RTF "auto").</summary>
    internal static bool IsAuto(Color color)
    {
        return color.IsEmpty;
    }

    internal static bool IsEmpty(Color color)
    {
        return color.IsEmpty || color.A == 0;
    }

    internal static bool IsTransparent(Color color)
    {
        return color.A == 0;
    }

    internal static bool IsBlack(Color color)
    {
        return color.A == 255 && color.R == 0 && color.G == 0 && color.B == 0;
    }

    /// <summary>The default line colour of a shape: opaque black.</summary>
    internal static bool IsDefault(Color color)
    {
        return IsBlack(color);
    }
}

internal static class UriUtil
{
    internal static bool IsAbsoluteUri(string path)
    {
        return Uri.IsWellFormedUriString(path, UriKind.Absolute);
    }
}

/// <summary>Reads the text of a shape ({\shptxt ...}) into paragraphs.</summary>
internal static class ShapeTextParser
{
    /// <summary>
    /// Reads paragraphs from the reader's current token to the end of the shape text group and adds
    /// those that are not empty to body; true when the end of the group was reached.
    /// </summary>
    internal static bool Parse(RtfReader reader, IElementWriter body)
    {
        int depth = reader.Index;
        if (reader.IsGroupEnd)
            return true;
        reader.Unread();
        while (true)
        {
            Paragraph paragraph = new Paragraph(body.Items);
            paragraph.ReadRtf(reader);
            if (!paragraph.IsEmpty)
                body.Add(paragraph);
            if (!reader.Read(false, false))
                return false;
            if (reader.IsGroupEnd && reader.Index < depth)
                return true;
            reader.Unread();
        }
    }
}

/// <summary>The defaults of an RTF document.</summary>
internal static class DefaultValues
{
    /// <summary>The culture of text with no \lang: English (United States).</summary>
    internal static readonly CultureInfo DefaultCulture = CultureInfo.GetCultureInfo(1033);
}

/// <summary>An element that holds other elements (footnotes, bookmarks, fields).</summary>
internal abstract class RtfContainer : ElementBase
{
    protected RtfContainer(RtfNode2 owner)
        : base(owner)
    {
    }
}

/// <summary>A footnote ({\footnote ...}).</summary>
internal abstract class RtfFootnote : RtfContainer
{
    protected RtfFootnote(RtfNode2 owner)
        : base(owner)
    {
    }
}

/// <summary>A bookmark ({\*\bkmkstart ...}).</summary>
internal abstract class RtfBookmark : RtfContainer
{
    protected RtfBookmark(RtfNode2 owner)
        : base(owner)
    {
    }
}

namespace C1.WPF.Word.Objects
{
    /// <summary>The RTF document library's messages.</summary>
    internal static class Strings
    {
        internal static class Errors
        {
            internal static string ExistShape
            {
                get { return "A shape with this id is already in the collection."; }
            }
        }
    }
}
