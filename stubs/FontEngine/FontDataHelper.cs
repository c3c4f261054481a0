// Stand-in for the font engine's FontDataHelper: raw byte helpers and the fallback-font score (members the callers use).
using GrapeCity.Documents.Text;

public static class FontDataHelper
{
    /// <summary>Fills a 8192-entry int table (4096 longs) with -1, the "no entry" mark.</summary>
    public static unsafe void i(long* table)
    {
        for (int n = 0; n < 4096; n++)
        {
            table[n] = -1L;
        }
    }

    /// <summary>Copies <paramref name="length"/> bytes into a new array.</summary>
    public static unsafe byte[] WriteToBytearray(byte* data, int length)
    {
        byte[] bytes = new byte[length];
        for (int n = 0; n < length; n++)
        {
            bytes[n] = data[n];
        }
        return bytes;
    }

    /// <summary>
    /// Scores how far <paramref name="candidate"/> is from <paramref name="target"/>: lower is closer.
    /// Style and family differences count; a candidate that cannot be embedded counts when
    /// <paramref name="avoidNotdef"/> asks for usable fonts.
    /// </summary>
    public static int o(Font target, Font candidate, bool matchPitchAndFamily, bool matchQuality, bool avoidNotdef, bool eudc)
    {
        int score = 0;
        if (target == null || candidate == null)
        {
            return int.MaxValue;
        }
        if ((target.Flags & FontFlags.Bold) != (candidate.Flags & FontFlags.Bold))
        {
            score += 4;
        }
        if ((target.Flags & FontFlags.Italic) != (candidate.Flags & FontFlags.Italic))
        {
            score += 2;
        }
        if (matchPitchAndFamily && !candidate.MatchFontFamilyName(target.TypographicFamilyName))
        {
            score += 8;
        }
        if (avoidNotdef && !candidate.CanEmbed)
        {
            score += 16;
        }
        return score;
    }
}
