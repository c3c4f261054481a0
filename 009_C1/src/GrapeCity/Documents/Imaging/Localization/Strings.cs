namespace GrapeCity.Documents.Imaging.Localization
{
    /// <summary>
    /// Messages read by PathBuilder; no resource file holds them, so each reads as its key.
    /// </summary>
    internal static class Strings
    {
        internal static string i => "i";
        internal static string m => "m";
        internal static string r => "r";
        internal static string x => "x";
    }
}
