/*
 * Looks up glyph metrics by glyph name within one font, and font metrics by font name in the
 * static fontsByName table; both lookups return null for an unknown name.
 */
using System.Collections.Generic;

internal partial class FontMetrics
{
    private Dictionary<string, GlyphMetric> entries = new Dictionary<string, GlyphMetric>();

    /// <summary>
    /// Private, so instances are created only inside FontMetrics.
    /// </summary>
    private FontMetrics()
    {
    }

    public GlyphMetric FindEntry(string glyphName)
    {
        GlyphMetric metric;
        // A null glyphName makes TryGetValue throw ArgumentNullException instead of returning
        // null.
        if (entries.TryGetValue(glyphName, out metric))
        {
            return metric;
        }
        return null;
    }

    public string Name
    {
        get { return name; }
    }

    public static FontMetrics Find(string fontName)
    {
        FontMetrics metrics;
        if (fontsByName.TryGetValue(fontName, out metrics))
        {
            return metrics;
        }
        return null;
    }
}
