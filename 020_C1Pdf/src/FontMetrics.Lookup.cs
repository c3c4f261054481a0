using System.Collections.Generic;

internal partial class FontMetrics
{
    private Dictionary<string, GlyphMetric> entries = new Dictionary<string, GlyphMetric>();

    /// <summary>
    /// Private, so only this partial class creates instances.
    /// </summary>
    private FontMetrics()
    {
    }

    /// <summary>
    /// Returns null for an unknown glyph name, never an empty metric.
    /// </summary>
    public GlyphMetric FindEntry(string a)
    {
        GlyphMetric aj;
        if (entries.TryGetValue(a, out aj))
        {
            return aj;
        }
        return null;
    }

    public string Name
    {
        get { return name; }
    }

    /// <summary>
    /// Returns null for an unknown font name; a null name makes TryGetValue throw.
    /// </summary>
    public static FontMetrics Find(string a)
    {
        FontMetrics aj;
        if (fontsByName.TryGetValue(a, out aj))
        {
            return aj;
        }
        return null;
    }
}
