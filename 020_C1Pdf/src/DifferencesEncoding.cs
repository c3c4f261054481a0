using System;
using System.Collections.Generic;
using C1.WPF.Pdf;

/// <summary>
/// DifferencesEncoding based on the base encoding can be generated according to the information
/// stated in the Differences list.
/// @cond hidden
/// </summary>
internal class DifferencesEncoding : GlyphEncoding
{
    GlyphEncoding _baseEncoding;

    /// <summary>
    /// Create a DifferencesEncoding object.
    /// It is possible based on an object as base encoding.
    /// </summary>
    /// <param name="baseEncoding">Base encoding.</param>
    /// <param name="Differences">
    /// Naming rule declared as Differences attribute value in PDF file.
    /// For example, [ 38 /ampersand /quotesingle /parenleft /parenright /asterisk /plus ]
    /// </param>
    public DifferencesEncoding(GlyphEncoding baseEncoding, List<object> Differences)
    {
        this._baseEncoding = baseEncoding;

        // To clone attributes of parent class
        this.TextByCode = (string[])baseEncoding.TextByCode.Clone();
        // Copied entry by entry, as the arrays are cloned, so differences never change the base
        // encoding; Add cannot throw because the source keys are unique.
        this.CodeByName = new Dictionary<string, byte>();
        foreach (KeyValuePair<string, byte> pair in baseEncoding.CodeByName)
        {
            this.CodeByName.Add(pair.Key, pair.Value);
        }
        this.GlyphNames = (string[])baseEncoding.GlyphNames.Clone();

        int idx = 0;
        // The list holds runs of a starting code then names for consecutive codes, e.g. [38
        // /ampersand /quotesingle] sets 38 and 39.
        while (idx < Differences.Count)
        {
            // First object must be int type
            int code;
            if (!NumericConverter.ParseInt(Differences[idx], out code))
            {
                // A value not parsed directly must be a PdfObject, otherwise the cast throws.
                code = NumericConverter.ParseInt(((PdfObject)Differences[idx]).Content);
            }
            ++idx;
            while (idx < Differences.Count)
            {
                string name = Differences[idx].ToString();
                // A non-name item ends the run and is read as the next starting code.
                if (!name.StartsWith("/"))
                {
                    break;
                }
                name = name.Substring(1);
                this.SetGlyphName((byte)code, name);
                ++idx;
                ++code;
            }
        }
    }
}
/// @endcond
