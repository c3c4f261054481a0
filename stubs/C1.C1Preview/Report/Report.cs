// Stand-in for the legacy report engine (outside code): the report that owns the elements and lines
// of a page, with its margins, vertical offset and default font, and the element format enums.
using System.Drawing;

/// <summary>
/// A report page being laid out: elements and lines are added to it at YOffset below the top, and
/// MarginLeft and MarginTop shrink to the leftmost and topmost content.
/// </summary>
internal class Report
{
    internal Report()
    {
        Elements = new ElementCollection(this);
        Lines = new LineCollection(this);
        Font = new Font("Arial", 10f);
        MarginLeft = int.MaxValue;
        MarginTop = int.MaxValue;
    }

    internal ElementCollection Elements { get; private set; }

    internal LineCollection Lines { get; private set; }

    /// <summary>Added to the y of everything placed, for the section being laid out.</summary>
    internal float YOffset { get; set; }

    internal int MarginLeft { get; set; }

    internal int MarginTop { get; set; }

    /// <summary>The font new elements start with.</summary>
    internal Font Font { get; set; }
}

/// <summary>The fill of a report element.</summary>
internal enum FillFormat
{
    None,
    Solid
}

/// <summary>The border of a report element.</summary>
internal enum BorderFormat
{
    None,
    Single
}

/// <summary>The kind of a report element (text, picture, field).</summary>
internal enum ElementStyle
{
    Default,
    Text,
    Picture,
    Field
}

/// <summary>What a report element does when clicked.</summary>
internal enum ElementBehavior
{
    Default,
    Hyperlink,
    Toggle
}

/// <summary>The alignment of a report element's content.</summary>
internal enum ElementAlignment
{
    Default,
    Left,
    Center,
    Right
}

/// <summary>The target of a report element's hyperlink.</summary>
internal class HyperlinkInfo2
{
    internal HyperlinkInfo2(string target)
    {
        Target = target;
    }

    internal string Target { get; private set; }
}
