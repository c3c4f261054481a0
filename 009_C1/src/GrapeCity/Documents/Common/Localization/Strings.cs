namespace GrapeCity.Documents.Common.Localization
{
    /// <summary>
    /// Messages read by IntRangeSet; no resource file holds them, so each reads as its key.
    /// </summary>
    internal static class Strings
    {
        internal static string f => "f";
        internal static string i => "i";
    }
}
