using System.Collections.Generic;

/// <summary>
/// Abstract encoding which can be inherited by encoding used in PDF file.
/// @cond hidden
/// </summary>
internal abstract partial class GlyphEncoding
{
    private static readonly Dictionary<string, char> glyphChars;

    /// <summary>
    /// The code is equal to the position where name string, such as
    /// <see cref="GlyphEncoding.GlyphNames"/> located.
    /// </summary>
    public string[] GlyphNames;

    /// <summary>
    /// Specify code by the glyph name.
    /// </summary>
    public Dictionary<string, byte> CodeByName;

    /// <summary>
    /// The character string for each code.
    /// </summary>
    public string[] TextByCode;

    protected GlyphEncoding()
    {
        this.CodeByName = new Dictionary<string, byte>();
        // Every code starts as .notdef with no character, so TryGetName fails for a code until a
        // known name is set for it.
        this.GlyphNames = new string[256];
        this.TextByCode = new string[256];
        for (int i = 0; i < 256; ++i)
        {
            this.GlyphNames[i] = ".notdef";
            this.TextByCode[i] = null;
        }
    }

    /// <summary>
    /// Specify glyph name.
    /// </summary>
    /// <param name="code">Code.</param>
    /// <param name="name">Glyph name.</param>
    protected void SetGlyphName(byte code, string name)
    {
        // To set difference
        this.GlyphNames[code] = name;
        // The indexer overwrites, so a name given to several codes maps back to the code set last.
        this.CodeByName[name] = code;

        char ch;
        if (glyphChars.TryGetValue(name, out ch))
        {
            this.TextByCode[code] = char.ToString(ch);
        }
    }

    /// <summary>
    /// Specify character string by the code.
    /// </summary>
    /// <param name="code"></param>
    /// <param name="text"></param>
    /// <returns></returns>
    public bool TryGetName(byte code, out string text)
    {
        text = this.TextByCode[code];
        // Arrays hold 256 entries, so any byte indexes them; false means no character was recorded
        // for the code.
        return text == null ? false : true;
    }

    /// <summary>
    /// Generate specific encoding based on the name.
    /// </summary>
    /// <param name="encoding">Encoding name.</param>
    /// <returns>
    /// <see cref="GlyphEncoding"/> object.
    /// </returns>
    public static GlyphEncoding FromName(string encoding)
    {
        // Names keep the leading slash as written in the PDF; any other name gives null, which
        // callers must handle.
        switch (encoding)
        {
            case "/StandardEncoding":
                return StandardEncoding.Instance;

            case "/MacRomanEncoding":
                return MacRomanEncoding.Instance;

            case "/WinAnsiEncoding":
                return WinAnsiEncoding.Instance;

            case "/PdfDocEncoding":
                return PdfDocEncoding.Instance;

            default:
                return null;
        }
    }
}
/// @endcond
