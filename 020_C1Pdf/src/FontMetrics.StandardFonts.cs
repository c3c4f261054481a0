/*
 * Builds a static table of metrics for the fourteen standard PDF base fonts, keyed by their
 * PostScript names, which the static constructor fills once before any member of the class is
 * used.
 */
using System.Collections.Generic;

internal partial class FontMetrics
{
    /// <summary>
    /// Keys use the default comparer, so lookups must match these names exactly, case included.
    /// </summary>
    private static Dictionary<string, FontMetrics> fontsByName = new Dictionary<string, FontMetrics>();

    /// <summary>
    /// Add throws on a duplicate key, which would make the whole type fail to initialize.
    /// </summary>
    static FontMetrics()
    {
        fontsByName.Add("Courier-Bold", CreateCourierBold());
        fontsByName.Add("Courier-BoldOblique", BuildCourierBoldOblique());
        fontsByName.Add("Courier-Oblique", CreateCourierOblique());
        fontsByName.Add("Courier", CreateCourier());
        fontsByName.Add("Helvetica-Bold", BuildHelveticaBold());
        fontsByName.Add("Helvetica-BoldOblique", CreateHelveticaBoldOblique());
        fontsByName.Add("Helvetica-Oblique", CreateHelveticaOblique());
        fontsByName.Add("Helvetica", CreateHelvetica());
        fontsByName.Add("Symbol", CreateSymbolFontMetrics());
        fontsByName.Add("Times-Bold", CreateTimesBold());
        fontsByName.Add("Times-BoldItalic", CreateTimesBoldItalic());
        fontsByName.Add("Times-Italic", CreateTimesItalic());
        fontsByName.Add("Times-Roman", CreateTimesRoman());
        fontsByName.Add("ZapfDingbats", CreateZapfDingbats());
    }
}
