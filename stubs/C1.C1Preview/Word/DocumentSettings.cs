// Stand-in for the RTF document library's document settings (outside code): the colour table,
// default font and culture of a document, and the helpers its elements share.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

/// <summary>
/// The settings of an RTF document: its colour table (RegisterColor gives a colour's index, GetColor
/// the colour at an index), default font and culture. Default serves elements outside a document.
/// </summary>
internal class DocumentSettings
{
    private static readonly string[] BorderNames = {
        "brdrnone", "brdrs", "brdrs", "brdrth", "brdrdb", "brdrsh", "brdrdot", "brdrdash", "brdrhair",
        "brdrinset", "brdroutset", "brdrtriple", "brdrwavy" };

    private static DocumentSettings _default;
    private readonly List<Color> _colors = new List<Color>();
    private Font _font;

    internal DocumentSettings(DocumentRoot document)
    {
        Document = document;
        DefaultFont = new Font("Times New Roman", 12f);
        Culture = CultureInfo.CurrentCulture;
    }

    /// <summary>The settings of elements that are not in a document.</summary>
    internal static DocumentSettings Default
    {
        get
        {
            if (_default == null)
                _default = new DocumentSettings(new DocumentRoot());
            return _default;
        }
    }

    internal DocumentRoot Document { get; private set; }

    internal Font DefaultFont { get; set; }

    internal CultureInfo Culture { get; set; }

    /// <summary>The colours registered so far, in index order.</summary>
    internal IList<Color> Colors
    {
        get { return _colors; }
    }

    /// <summary>The index of the colour in the table, adding it when it is new.</summary>
    internal int RegisterColor(Color color)
    {
        int argb = color.ToArgb();
        int index = _colors.FindIndex(c => c.ToArgb() == argb);
        if (index >= 0)
            return index;
        _colors.Add(color);
        return _colors.Count - 1;
    }

    /// <summary>The colour at the index; black when the index is outside the table.</summary>
    internal Color GetColor(int index)
    {
        return index >= 0 && index < _colors.Count ? _colors[index] : Color.Black;
    }

    /// <summary>Makes the font the current one; with asDefault it also becomes the default font.</summary>
    internal void SetFont(Font font, bool asDefault)
    {
        _font = font;
        if (asDefault)
            DefaultFont = font;
    }

    internal Font CurrentFont
    {
        get { return _font ?? DefaultFont; }
    }

    /// <summary>Throws when an RTF structure is not as expected.</summary>
    internal static void Assert(bool condition)
    {
        if (!condition)
            throw new FormatException("Invalid RTF data.");
    }

    /// <summary>The culture of a language id (\lang), or the invariant culture when it is unknown.</summary>
    internal static CultureInfo GetCulture(int lcid)
    {
        try
        {
            return CultureInfo.GetCultureInfo(lcid);
        }
        catch (ArgumentException)
        {
            return CultureInfo.InvariantCulture;
        }
    }

    /// <summary>The RTF control word of a border style.</summary>
    internal static string GetBorderName(BorderStyle2 style)
    {
        return BorderNames[(int)style];
    }

    /// <summary>The border style of an RTF control word; None when it is not a border style.</summary>
    internal static BorderStyle2 GetBorderStyle(string keyword)
    {
        int index = Array.IndexOf(BorderNames, keyword, 2);
        return index < 0 ? BorderStyle2.None : (BorderStyle2)index;
    }

    /// <summary>The size of the text in the font, in points.</summary>
    internal static SizeF MeasureText(string text, Font font)
    {
        using (Bitmap bmp = new Bitmap(1, 1))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.PageUnit = GraphicsUnit.Point;
            return g.MeasureString(text, font, PointF.Empty, StringFormat.GenericTypographic);
        }
    }
}
