namespace GrapeCity.Documents.Pdf.Localization
{
    /// <summary>
    /// Messages read by the security handlers; no resource file holds them, so each reads as its key.
    /// </summary>
    internal static class Strings
    {
        internal static string PdfException_FilterIsNotSupported => "PdfException_FilterIsNotSupported";
    }
}
