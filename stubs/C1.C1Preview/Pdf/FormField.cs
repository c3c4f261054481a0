// Stand-in for the PDF engine's font resource of a form field or text annotation (outside code).
using System.Drawing;

/// <summary>
/// The font a field's text is drawn in, with the metrics (in 1/1000 em) DrawText places lines by,
/// and the number of the font object written for it.
/// </summary>
internal class FormField
{
    internal FormField(Font font)
    {
        Font = font;
        FontName = font != null ? "/" + font.Name.Replace(" ", string.Empty) : "/Helv";
        if (font != null)
        {
            FontFamily family = font.FontFamily;
            float em = family.GetEmHeight(font.Style);
            Ascent = (int)(1000f * family.GetCellAscent(font.Style) / em);
            Descent = (int)(1000f * family.GetCellDescent(font.Style) / em);
            CapHeight = Ascent * 7 / 10;
        }
    }

    internal Font Font { get; set; }

    internal string FontName { get; set; }

    internal int Ascent { get; set; }

    internal int CapHeight { get; set; }

    internal int Descent { get; set; }

    internal int ObjectNumber { get; set; }
}
