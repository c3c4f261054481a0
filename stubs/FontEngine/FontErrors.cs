// Stand-in for the font engine's error reporting: notes font data it reads past.
using System.Diagnostics;

public static class FontErrors
{
    /// <summary>Notes a maxp table of an unknown version; reading goes on with the short form.</summary>
    public static void be(uint version)
    {
        Trace.TraceWarning("Unknown maxp table version 0x{0:X8}.", version);
    }
}
