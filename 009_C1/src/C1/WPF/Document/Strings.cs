namespace C1.WPF.Document
{
    /// <summary>
    /// Messages of the bar-code size options; no resource file holds them, so each reads as its key.
    /// </summary>
    internal static class Strings
    {
        internal static string BarCodeNarrowBarWidthOutOfRange => "BarCodeNarrowBarWidthOutOfRange";
        internal static string BarCodeNarrowWideRatioOutOfRange => "BarCodeNarrowWideRatioOutOfRange";
        internal static string BarCodeBarHeightOutOfRange => "BarCodeBarHeightOutOfRange";
        internal static string BarCodeSupplementSpacingOutOfRange => "BarCodeSupplementSpacingOutOfRange";
    }
}
