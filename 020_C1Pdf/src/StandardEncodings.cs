/// <summary>
/// The simple-font base encodings a PDF names (/StandardEncoding, /MacRomanEncoding,
/// /WinAnsiEncoding, /PdfDocEncoding), as code to glyph-name tables.
/// @cond hidden
/// </summary>
internal abstract partial class GlyphEncoding
{
    /// <summary>
    /// Printable ASCII from code 32; the standard encoding differs at 39 and 96.
    /// </summary>
    protected const string AsciiNames =
        "space exclam quotedbl numbersign dollar percent ampersand quotesingle parenleft parenright asterisk plus comma hyphen period slash " +
        "zero one two three four five six seven eight nine colon semicolon less equal greater question " +
        "at A B C D E F G H I J K L M N O P Q R S T U V W X Y Z bracketleft backslash bracketright asciicircum underscore " +
        "grave a b c d e f g h i j k l m n o p q r s t u v w x y z braceleft bar braceright asciitilde";

    /// <summary>
    /// Latin-1 letters from code 192, shared by the Windows and PDF document encodings.
    /// </summary>
    protected const string Latin1Letters =
        "Agrave Aacute Acircumflex Atilde Adieresis Aring AE Ccedilla Egrave Eacute Ecircumflex Edieresis Igrave Iacute Icircumflex Idieresis " +
        "Eth Ntilde Ograve Oacute Ocircumflex Otilde Odieresis multiply Oslash Ugrave Uacute Ucircumflex Udieresis Yacute Thorn germandbls " +
        "agrave aacute acircumflex atilde adieresis aring ae ccedilla egrave eacute ecircumflex edieresis igrave iacute icircumflex idieresis " +
        "eth ntilde ograve oacute ocircumflex otilde odieresis divide oslash ugrave uacute ucircumflex udieresis yacute thorn ydieresis";

    /// <summary>
    /// Sets consecutive codes from <paramref name="firstCode"/> to the space-separated names; "-"
    /// leaves a code undefined.
    /// </summary>
    protected void SetGlyphNames(int firstCode, string names)
    {
        // Each space-separated token takes the next code: token i goes to firstCode + i. So a "-"
        // keeps its code's place in the sequence without naming it.
        string[] list = names.Split(' ');
        for (int i = 0; i < list.Length; i++)
        {
            // A skipped code keeps whatever name an earlier call gave it, or none.
            if (list[i] != "-")
            {
                // The byte cast takes the code modulo 256, so a list must end by code 255;
                // Latin1Letters has 64 names, and from 192 it ends exactly at 255.
                this.SetGlyphName((byte)(firstCode + i), list[i]);
            }
        }
    }
}

/// <summary>
/// The standard Latin text encoding of Type 1 fonts.
/// </summary>
internal class StandardEncoding : GlyphEncoding
{
    /// <summary>
    /// The private constructor fills the table once, when this shared instance is created.
    /// </summary>
    public static readonly StandardEncoding Instance = new StandardEncoding();

    private StandardEncoding()
    {
        // ASCII goes first here so the two calls below replace quotesingle at 39 and grave at 96;
        // run them earlier and the ASCII names would win.
        this.SetGlyphNames(32, AsciiNames);
        this.SetGlyphName(39, "quoteright");
        this.SetGlyphName(96, "quoteleft");
        // Four lines fill 161 to 208: the first 15 names end at fl (175), 176 is undefined, endash
        // is 177, questiondown 191, grave 193, caron 207 and emdash 208.
        this.SetGlyphNames(161,
            "exclamdown cent sterling fraction yen florin section currency quotesingle quotedblleft guillemotleft guilsinglleft guilsinglright fi fl " +
            "- endash dagger daggerdbl periodcentered - paragraph bullet quotesinglbase quotedblbase quotedblright guillemotright ellipsis perthousand - questiondown " +
            "- grave acute circumflex tilde macron breve dotaccent dieresis - ring cedilla - hungarumlaut ogonek caron " +
            "emdash");
        // AE at 225, 226 undefined, ordfeminine 227, 228 to 231 undefined, then Lslash 232, Oslash
        // 233, OE 234, ordmasculine 235.
        this.SetGlyphNames(225, "AE - ordfeminine - - - - Lslash Oslash OE ordmasculine");
        // ae at 241, dotlessi 245, lslash 248, oslash 249, oe 250, germandbls 251; the other codes
        // up to 251 stay undefined.
        this.SetGlyphNames(241, "ae - - - dotlessi - - lslash oslash oe germandbls");
    }
}

/// <summary>
/// The Mac OS standard roman encoding.
/// </summary>
internal class MacRomanEncoding : GlyphEncoding
{
    public static readonly MacRomanEncoding Instance = new MacRomanEncoding();

    private MacRomanEncoding()
    {
        // Eight rows of 16 names cover 128 to 255 in one list; space lands at 202 (questiondown
        // 192, exclamdown 193, logicalnot 194, ... ellipsis 201), and 240 is undefined.
        this.SetGlyphNames(128,
            "Adieresis Aring Ccedilla Eacute Ntilde Odieresis Udieresis aacute agrave acircumflex adieresis atilde aring ccedilla eacute egrave " +
            "ecircumflex edieresis iacute igrave icircumflex idieresis ntilde oacute ograve ocircumflex odieresis otilde uacute ugrave ucircumflex udieresis " +
            "dagger degree cent sterling section bullet paragraph germandbls registered copyright trademark acute dieresis - AE Oslash " +
            "- plusminus - - yen mu - - - - - ordfeminine ordmasculine - ae oslash " +
            "questiondown exclamdown logicalnot - florin - - guillemotleft guillemotright ellipsis space Agrave Atilde Otilde OE oe " +
            "endash emdash quotedblleft quotedblright quoteleft quoteright divide - ydieresis Ydieresis fraction currency guilsinglleft guilsinglright fi fl " +
            "daggerdbl periodcentered quotesinglbase quotedblbase perthousand Acircumflex Ecircumflex Aacute Edieresis Egrave Iacute Icircumflex Idieresis Igrave Oacute Ocircumflex " +
            "- Ograve Uacute Ucircumflex Ugrave dotlessi circumflex tilde macron breve dotaccent ring cedilla hungarumlaut ogonek caron");
        // ASCII last, so names also found higher up (space) map back to their ASCII code.
        this.SetGlyphNames(32, AsciiNames);
    }
}

/// <summary>
/// The Windows code page 1252 encoding.
/// </summary>
internal class WinAnsiEncoding : GlyphEncoding
{
    public static readonly WinAnsiEncoding Instance = new WinAnsiEncoding();

    private WinAnsiEncoding()
    {
        // Four rows of 16 names give 128 to 191: Euro at 128, Ydieresis 159, space 160, hyphen
        // 173, questiondown 191; 129, 141, 143, 144 and 157 stay undefined.
        this.SetGlyphNames(128,
            "Euro - quotesinglbase florin quotedblbase ellipsis dagger daggerdbl circumflex perthousand Scaron guilsinglleft OE - Zcaron - " +
            "- quoteleft quoteright quotedblleft quotedblright bullet endash emdash tilde trademark scaron guilsinglright oe - zcaron Ydieresis " +
            "space exclamdown cent sterling currency yen brokenbar section dieresis copyright ordfeminine guillemotleft logicalnot hyphen registered macron " +
            "degree plusminus twosuperior threesuperior acute mu paragraph periodcentered cedilla onesuperior ordmasculine guillemotright onequarter onehalf threequarters questiondown");
        // The Latin-1 letters complete the code page from 192 to 255.
        this.SetGlyphNames(192, Latin1Letters);
        // ASCII last, so space and hyphen map back to their ASCII codes.
        this.SetGlyphNames(32, AsciiNames);
    }
}

/// <summary>
/// The PDF text-string encoding.
/// </summary>
internal class PdfDocEncoding : GlyphEncoding
{
    public static readonly PdfDocEncoding Instance = new PdfDocEncoding();

    private PdfDocEncoding()
    {
        // The eight accent glyphs take codes 24 to 31, just below the ASCII block.
        this.SetGlyphNames(24, "breve caron circumflex dotaccent hungarumlaut ogonek ring tilde");
        // Unlike WinAnsi and MacRoman, ASCII can come before the upper codes here, because no name
        // in the blocks below repeats an ASCII name.
        this.SetGlyphNames(32, AsciiNames);
        // 128 to 191: bullet at 128, quoteleft 143, quoteright 144, Euro 160; 159 and 173 stay
        // undefined.
        this.SetGlyphNames(128,
            "bullet dagger daggerdbl ellipsis emdash endash florin fraction guilsinglleft guilsinglright minus perthousand quotedblbase quotedblleft quotedblright quoteleft " +
            "quoteright quotesinglbase trademark fi fl Lslash OE Scaron Ydieresis Zcaron dotlessi lslash oe scaron zcaron - " +
            "Euro exclamdown cent sterling currency yen brokenbar section dieresis copyright ordfeminine guillemotleft logicalnot - registered macron " +
            "degree plusminus twosuperior threesuperior acute mu paragraph periodcentered cedilla onesuperior ordmasculine guillemotright onequarter onehalf threequarters questiondown");
        // The same letters as WinAnsi, codes 192 to 255.
        this.SetGlyphNames(192, Latin1Letters);
    }
}
/// @endcond
