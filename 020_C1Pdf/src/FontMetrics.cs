#pragma warning disable 108


internal partial class FontMetrics
{
    /// <summary>
    /// Builds the width table for the bold-oblique monospaced base font, one entry per glyph name.
    /// Each call creates and fills a new instance, so changes made by a caller to one result do not
    /// reach the next call. Because the font is monospaced, every entry carries the same width of
    /// 600. A glyph name that is not listed here simply has no entry in this table.
    /// </summary>
    private static FontMetrics BuildCourierBoldOblique() {
        FontMetrics aj = new FontMetrics();
        // This exact spelling is one of the fourteen standard base-font names that a PDF viewer
        // supplies itself. Any change in spelling, case or hyphenation means the name no longer
        // matches the built-in font, and the widths here would then describe a font the viewer
        // does not know.
        aj.name = "Courier-BoldOblique";
        // Each entry repeats its key in Label, so the two must stay identical when a name is
        // edited or added. Each name is added once. The space is as wide as every other glyph, so
        // word gaps measure the same as letters and a run of n spaces spans n × 600 units.
        aj.entries.Add("space", new GlyphMetric {Label="space", Count=600});
        aj.entries.Add("exclam", new GlyphMetric {Label="exclam", Count=600});
        aj.entries.Add("quotedbl", new GlyphMetric {Label="quotedbl", Count=600});
        aj.entries.Add("numbersign", new GlyphMetric {Label="numbersign", Count=600});
        aj.entries.Add("dollar", new GlyphMetric {Label="dollar", Count=600});
        aj.entries.Add("percent", new GlyphMetric {Label="percent", Count=600});
        aj.entries.Add("ampersand", new GlyphMetric {Label="ampersand", Count=600});
        // In the standard Adobe encoding, the ASCII apostrophe maps to quoteright and the backtick
        // maps to quoteleft. Other encodings use quotesingle and grave for the same two codes. All
        // four names are listed, so either mapping finds a width.
        aj.entries.Add("quoteright", new GlyphMetric {Label="quoteright", Count=600});
        aj.entries.Add("parenleft", new GlyphMetric {Label="parenleft", Count=600});
        aj.entries.Add("parenright", new GlyphMetric {Label="parenright", Count=600});
        aj.entries.Add("asterisk", new GlyphMetric {Label="asterisk", Count=600});
        aj.entries.Add("plus", new GlyphMetric {Label="plus", Count=600});
        aj.entries.Add("comma", new GlyphMetric {Label="comma", Count=600});
        aj.entries.Add("hyphen", new GlyphMetric {Label="hyphen", Count=600});
        aj.entries.Add("period", new GlyphMetric {Label="period", Count=600});
        aj.entries.Add("slash", new GlyphMetric {Label="slash", Count=600});
        // The digits are full 600-unit cells, like the letters. Numbers of equal digit count
        // always measure the same width, whatever the digits, so columns of figures line up
        // without padding by glyph.
        aj.entries.Add("zero", new GlyphMetric {Label="zero", Count=600});
        aj.entries.Add("one", new GlyphMetric {Label="one", Count=600});
        aj.entries.Add("two", new GlyphMetric {Label="two", Count=600});
        aj.entries.Add("three", new GlyphMetric {Label="three", Count=600});
        aj.entries.Add("four", new GlyphMetric {Label="four", Count=600});
        aj.entries.Add("five", new GlyphMetric {Label="five", Count=600});
        aj.entries.Add("six", new GlyphMetric {Label="six", Count=600});
        aj.entries.Add("seven", new GlyphMetric {Label="seven", Count=600});
        aj.entries.Add("eight", new GlyphMetric {Label="eight", Count=600});
        aj.entries.Add("nine", new GlyphMetric {Label="nine", Count=600});
        aj.entries.Add("colon", new GlyphMetric {Label="colon", Count=600});
        aj.entries.Add("semicolon", new GlyphMetric {Label="semicolon", Count=600});
        aj.entries.Add("less", new GlyphMetric {Label="less", Count=600});
        aj.entries.Add("equal", new GlyphMetric {Label="equal", Count=600});
        aj.entries.Add("greater", new GlyphMetric {Label="greater", Count=600});
        aj.entries.Add("question", new GlyphMetric {Label="question", Count=600});
        aj.entries.Add("at", new GlyphMetric {Label="at", Count=600});
        // Capital letters are as wide as lower case ones. Case changes never alter the measured
        // width of a string with the same number of glyphs.
        aj.entries.Add("A", new GlyphMetric {Label="A", Count=600});
        aj.entries.Add("B", new GlyphMetric {Label="B", Count=600});
        aj.entries.Add("C", new GlyphMetric {Label="C", Count=600});
        aj.entries.Add("D", new GlyphMetric {Label="D", Count=600});
        aj.entries.Add("E", new GlyphMetric {Label="E", Count=600});
        aj.entries.Add("F", new GlyphMetric {Label="F", Count=600});
        aj.entries.Add("G", new GlyphMetric {Label="G", Count=600});
        aj.entries.Add("H", new GlyphMetric {Label="H", Count=600});
        aj.entries.Add("I", new GlyphMetric {Label="I", Count=600});
        aj.entries.Add("J", new GlyphMetric {Label="J", Count=600});
        aj.entries.Add("K", new GlyphMetric {Label="K", Count=600});
        aj.entries.Add("L", new GlyphMetric {Label="L", Count=600});
        aj.entries.Add("M", new GlyphMetric {Label="M", Count=600});
        aj.entries.Add("N", new GlyphMetric {Label="N", Count=600});
        aj.entries.Add("O", new GlyphMetric {Label="O", Count=600});
        aj.entries.Add("P", new GlyphMetric {Label="P", Count=600});
        aj.entries.Add("Q", new GlyphMetric {Label="Q", Count=600});
        aj.entries.Add("R", new GlyphMetric {Label="R", Count=600});
        aj.entries.Add("S", new GlyphMetric {Label="S", Count=600});
        aj.entries.Add("T", new GlyphMetric {Label="T", Count=600});
        aj.entries.Add("U", new GlyphMetric {Label="U", Count=600});
        aj.entries.Add("V", new GlyphMetric {Label="V", Count=600});
        aj.entries.Add("W", new GlyphMetric {Label="W", Count=600});
        aj.entries.Add("X", new GlyphMetric {Label="X", Count=600});
        aj.entries.Add("Y", new GlyphMetric {Label="Y", Count=600});
        aj.entries.Add("Z", new GlyphMetric {Label="Z", Count=600});
        // Brackets, backslash and the other ASCII punctuation all keep the fixed 600-unit cell, so
        // escaped or bracketed text measures by its visible glyph count.
        aj.entries.Add("bracketleft", new GlyphMetric {Label="bracketleft", Count=600});
        aj.entries.Add("backslash", new GlyphMetric {Label="backslash", Count=600});
        aj.entries.Add("bracketright", new GlyphMetric {Label="bracketright", Count=600});
        aj.entries.Add("asciicircum", new GlyphMetric {Label="asciicircum", Count=600});
        aj.entries.Add("underscore", new GlyphMetric {Label="underscore", Count=600});
        aj.entries.Add("quoteleft", new GlyphMetric {Label="quoteleft", Count=600});
        // Narrow letters such as i and l still take a full 600-unit cell, so line length depends
        // only on the glyph count.
        aj.entries.Add("a", new GlyphMetric {Label="a", Count=600});
        aj.entries.Add("b", new GlyphMetric {Label="b", Count=600});
        aj.entries.Add("c", new GlyphMetric {Label="c", Count=600});
        aj.entries.Add("d", new GlyphMetric {Label="d", Count=600});
        aj.entries.Add("e", new GlyphMetric {Label="e", Count=600});
        aj.entries.Add("f", new GlyphMetric {Label="f", Count=600});
        aj.entries.Add("g", new GlyphMetric {Label="g", Count=600});
        aj.entries.Add("h", new GlyphMetric {Label="h", Count=600});
        aj.entries.Add("i", new GlyphMetric {Label="i", Count=600});
        aj.entries.Add("j", new GlyphMetric {Label="j", Count=600});
        aj.entries.Add("k", new GlyphMetric {Label="k", Count=600});
        aj.entries.Add("l", new GlyphMetric {Label="l", Count=600});
        aj.entries.Add("m", new GlyphMetric {Label="m", Count=600});
        aj.entries.Add("n", new GlyphMetric {Label="n", Count=600});
        aj.entries.Add("o", new GlyphMetric {Label="o", Count=600});
        aj.entries.Add("p", new GlyphMetric {Label="p", Count=600});
        aj.entries.Add("q", new GlyphMetric {Label="q", Count=600});
        aj.entries.Add("r", new GlyphMetric {Label="r", Count=600});
        aj.entries.Add("s", new GlyphMetric {Label="s", Count=600});
        aj.entries.Add("t", new GlyphMetric {Label="t", Count=600});
        aj.entries.Add("u", new GlyphMetric {Label="u", Count=600});
        aj.entries.Add("v", new GlyphMetric {Label="v", Count=600});
        aj.entries.Add("w", new GlyphMetric {Label="w", Count=600});
        aj.entries.Add("x", new GlyphMetric {Label="x", Count=600});
        aj.entries.Add("y", new GlyphMetric {Label="y", Count=600});
        aj.entries.Add("z", new GlyphMetric {Label="z", Count=600});
        // Braces, bar and tilde finish the printable ASCII range, and each still takes one full
        // cell.
        aj.entries.Add("braceleft", new GlyphMetric {Label="braceleft", Count=600});
        aj.entries.Add("bar", new GlyphMetric {Label="bar", Count=600});
        aj.entries.Add("braceright", new GlyphMetric {Label="braceright", Count=600});
        aj.entries.Add("asciitilde", new GlyphMetric {Label="asciitilde", Count=600});
        // From here on, the entries are glyphs outside the printable ASCII range: first the upper
        // half of the standard encoding, then the accented Latin letters, symbols and math signs.
        // They are not sorted, so search by name before adding an entry, to keep each name listed
        // once.
        aj.entries.Add("exclamdown", new GlyphMetric {Label="exclamdown", Count=600});
        aj.entries.Add("cent", new GlyphMetric {Label="cent", Count=600});
        aj.entries.Add("sterling", new GlyphMetric {Label="sterling", Count=600});
        aj.entries.Add("fraction", new GlyphMetric {Label="fraction", Count=600});
        aj.entries.Add("yen", new GlyphMetric {Label="yen", Count=600});
        aj.entries.Add("florin", new GlyphMetric {Label="florin", Count=600});
        aj.entries.Add("section", new GlyphMetric {Label="section", Count=600});
        aj.entries.Add("currency", new GlyphMetric {Label="currency", Count=600});
        // This entry and grave (further down) cover the apostrophe and backtick codes for
        // encodings that do not use quoteright and quoteleft. Keep all four names, even though
        // their widths are the same.
        aj.entries.Add("quotesingle", new GlyphMetric {Label="quotesingle", Count=600});
        aj.entries.Add("quotedblleft", new GlyphMetric {Label="quotedblleft", Count=600});
        aj.entries.Add("guillemotleft", new GlyphMetric {Label="guillemotleft", Count=600});
        aj.entries.Add("guilsinglleft", new GlyphMetric {Label="guilsinglleft", Count=600});
        aj.entries.Add("guilsinglright", new GlyphMetric {Label="guilsinglright", Count=600});
        // The ligatures fi and fl take a single 600-unit cell, like any other glyph. Text measured
        // as the ligature is therefore half as wide as the two letters measured apart: 600 units
        // against 1200.
        aj.entries.Add("fi", new GlyphMetric {Label="fi", Count=600});
        aj.entries.Add("fl", new GlyphMetric {Label="fl", Count=600});
        aj.entries.Add("endash", new GlyphMetric {Label="endash", Count=600});
        aj.entries.Add("dagger", new GlyphMetric {Label="dagger", Count=600});
        aj.entries.Add("daggerdbl", new GlyphMetric {Label="daggerdbl", Count=600});
        aj.entries.Add("periodcentered", new GlyphMetric {Label="periodcentered", Count=600});
        aj.entries.Add("paragraph", new GlyphMetric {Label="paragraph", Count=600});
        aj.entries.Add("bullet", new GlyphMetric {Label="bullet", Count=600});
        aj.entries.Add("quotesinglbase", new GlyphMetric {Label="quotesinglbase", Count=600});
        aj.entries.Add("quotedblbase", new GlyphMetric {Label="quotedblbase", Count=600});
        aj.entries.Add("quotedblright", new GlyphMetric {Label="quotedblright", Count=600});
        aj.entries.Add("guillemotright", new GlyphMetric {Label="guillemotright", Count=600});
        aj.entries.Add("ellipsis", new GlyphMetric {Label="ellipsis", Count=600});
        aj.entries.Add("perthousand", new GlyphMetric {Label="perthousand", Count=600});
        aj.entries.Add("questiondown", new GlyphMetric {Label="questiondown", Count=600});
        aj.entries.Add("grave", new GlyphMetric {Label="grave", Count=600});
        aj.entries.Add("acute", new GlyphMetric {Label="acute", Count=600});
        aj.entries.Add("circumflex", new GlyphMetric {Label="circumflex", Count=600});
        aj.entries.Add("tilde", new GlyphMetric {Label="tilde", Count=600});
        aj.entries.Add("macron", new GlyphMetric {Label="macron", Count=600});
        aj.entries.Add("breve", new GlyphMetric {Label="breve", Count=600});
        aj.entries.Add("dotaccent", new GlyphMetric {Label="dotaccent", Count=600});
        aj.entries.Add("dieresis", new GlyphMetric {Label="dieresis", Count=600});
        aj.entries.Add("ring", new GlyphMetric {Label="ring", Count=600});
        aj.entries.Add("cedilla", new GlyphMetric {Label="cedilla", Count=600});
        aj.entries.Add("hungarumlaut", new GlyphMetric {Label="hungarumlaut", Count=600});
        aj.entries.Add("ogonek", new GlyphMetric {Label="ogonek", Count=600});
        aj.entries.Add("caron", new GlyphMetric {Label="caron", Count=600});
        // The emdash has the same width as the hyphen and endash. In this font, dash length never
        // changes measured width, so swapping one dash for another leaves a line's measured width
        // unchanged.
        aj.entries.Add("emdash", new GlyphMetric {Label="emdash", Count=600});
        aj.entries.Add("AE", new GlyphMetric {Label="AE", Count=600});
        aj.entries.Add("ordfeminine", new GlyphMetric {Label="ordfeminine", Count=600});
        aj.entries.Add("Lslash", new GlyphMetric {Label="Lslash", Count=600});
        aj.entries.Add("Oslash", new GlyphMetric {Label="Oslash", Count=600});
        aj.entries.Add("OE", new GlyphMetric {Label="OE", Count=600});
        aj.entries.Add("ordmasculine", new GlyphMetric {Label="ordmasculine", Count=600});
        aj.entries.Add("ae", new GlyphMetric {Label="ae", Count=600});
        aj.entries.Add("dotlessi", new GlyphMetric {Label="dotlessi", Count=600});
        aj.entries.Add("lslash", new GlyphMetric {Label="lslash", Count=600});
        aj.entries.Add("oslash", new GlyphMetric {Label="oslash", Count=600});
        aj.entries.Add("oe", new GlyphMetric {Label="oe", Count=600});
        aj.entries.Add("germandbls", new GlyphMetric {Label="germandbls", Count=600});
        // The accented and extended letters below follow no alphabetic order. Upper and lower case
        // of the same letter appear at separate places, and each case needs its own entry.
        aj.entries.Add("Idieresis", new GlyphMetric {Label="Idieresis", Count=600});
        aj.entries.Add("eacute", new GlyphMetric {Label="eacute", Count=600});
        aj.entries.Add("abreve", new GlyphMetric {Label="abreve", Count=600});
        aj.entries.Add("uhungarumlaut", new GlyphMetric {Label="uhungarumlaut", Count=600});
        aj.entries.Add("ecaron", new GlyphMetric {Label="ecaron", Count=600});
        aj.entries.Add("Ydieresis", new GlyphMetric {Label="Ydieresis", Count=600});
        aj.entries.Add("divide", new GlyphMetric {Label="divide", Count=600});
        aj.entries.Add("Yacute", new GlyphMetric {Label="Yacute", Count=600});
        aj.entries.Add("Acircumflex", new GlyphMetric {Label="Acircumflex", Count=600});
        aj.entries.Add("aacute", new GlyphMetric {Label="aacute", Count=600});
        aj.entries.Add("Ucircumflex", new GlyphMetric {Label="Ucircumflex", Count=600});
        aj.entries.Add("yacute", new GlyphMetric {Label="yacute", Count=600});
        aj.entries.Add("scommaaccent", new GlyphMetric {Label="scommaaccent", Count=600});
        aj.entries.Add("ecircumflex", new GlyphMetric {Label="ecircumflex", Count=600});
        aj.entries.Add("Uring", new GlyphMetric {Label="Uring", Count=600});
        aj.entries.Add("Udieresis", new GlyphMetric {Label="Udieresis", Count=600});
        aj.entries.Add("aogonek", new GlyphMetric {Label="aogonek", Count=600});
        aj.entries.Add("Uacute", new GlyphMetric {Label="Uacute", Count=600});
        aj.entries.Add("uogonek", new GlyphMetric {Label="uogonek", Count=600});
        aj.entries.Add("Edieresis", new GlyphMetric {Label="Edieresis", Count=600});
        aj.entries.Add("Dcroat", new GlyphMetric {Label="Dcroat", Count=600});
        aj.entries.Add("commaaccent", new GlyphMetric {Label="commaaccent", Count=600});
        aj.entries.Add("copyright", new GlyphMetric {Label="copyright", Count=600});
        aj.entries.Add("Emacron", new GlyphMetric {Label="Emacron", Count=600});
        aj.entries.Add("ccaron", new GlyphMetric {Label="ccaron", Count=600});
        aj.entries.Add("aring", new GlyphMetric {Label="aring", Count=600});
        aj.entries.Add("Ncommaaccent", new GlyphMetric {Label="Ncommaaccent", Count=600});
        aj.entries.Add("lacute", new GlyphMetric {Label="lacute", Count=600});
        aj.entries.Add("agrave", new GlyphMetric {Label="agrave", Count=600});
        aj.entries.Add("Tcommaaccent", new GlyphMetric {Label="Tcommaaccent", Count=600});
        aj.entries.Add("Cacute", new GlyphMetric {Label="Cacute", Count=600});
        aj.entries.Add("atilde", new GlyphMetric {Label="atilde", Count=600});
        aj.entries.Add("Edotaccent", new GlyphMetric {Label="Edotaccent", Count=600});
        aj.entries.Add("scaron", new GlyphMetric {Label="scaron", Count=600});
        aj.entries.Add("scedilla", new GlyphMetric {Label="scedilla", Count=600});
        aj.entries.Add("iacute", new GlyphMetric {Label="iacute", Count=600});
        aj.entries.Add("lozenge", new GlyphMetric {Label="lozenge", Count=600});
        aj.entries.Add("Rcaron", new GlyphMetric {Label="Rcaron", Count=600});
        aj.entries.Add("Gcommaaccent", new GlyphMetric {Label="Gcommaaccent", Count=600});
        aj.entries.Add("ucircumflex", new GlyphMetric {Label="ucircumflex", Count=600});
        aj.entries.Add("acircumflex", new GlyphMetric {Label="acircumflex", Count=600});
        aj.entries.Add("Amacron", new GlyphMetric {Label="Amacron", Count=600});
        aj.entries.Add("rcaron", new GlyphMetric {Label="rcaron", Count=600});
        aj.entries.Add("ccedilla", new GlyphMetric {Label="ccedilla", Count=600});
        aj.entries.Add("Zdotaccent", new GlyphMetric {Label="Zdotaccent", Count=600});
        aj.entries.Add("Thorn", new GlyphMetric {Label="Thorn", Count=600});
        aj.entries.Add("Omacron", new GlyphMetric {Label="Omacron", Count=600});
        aj.entries.Add("Racute", new GlyphMetric {Label="Racute", Count=600});
        aj.entries.Add("Sacute", new GlyphMetric {Label="Sacute", Count=600});
        aj.entries.Add("dcaron", new GlyphMetric {Label="dcaron", Count=600});
        aj.entries.Add("Umacron", new GlyphMetric {Label="Umacron", Count=600});
        aj.entries.Add("uring", new GlyphMetric {Label="uring", Count=600});
        // The superior figures and the fractions onehalf, onequarter and threequarters each take
        // one 600-unit cell, the same as a full-size digit.
        aj.entries.Add("threesuperior", new GlyphMetric {Label="threesuperior", Count=600});
        aj.entries.Add("Ograve", new GlyphMetric {Label="Ograve", Count=600});
        aj.entries.Add("Agrave", new GlyphMetric {Label="Agrave", Count=600});
        aj.entries.Add("Abreve", new GlyphMetric {Label="Abreve", Count=600});
        aj.entries.Add("multiply", new GlyphMetric {Label="multiply", Count=600});
        aj.entries.Add("uacute", new GlyphMetric {Label="uacute", Count=600});
        aj.entries.Add("Tcaron", new GlyphMetric {Label="Tcaron", Count=600});
        aj.entries.Add("partialdiff", new GlyphMetric {Label="partialdiff", Count=600});
        aj.entries.Add("ydieresis", new GlyphMetric {Label="ydieresis", Count=600});
        aj.entries.Add("Nacute", new GlyphMetric {Label="Nacute", Count=600});
        aj.entries.Add("icircumflex", new GlyphMetric {Label="icircumflex", Count=600});
        aj.entries.Add("Ecircumflex", new GlyphMetric {Label="Ecircumflex", Count=600});
        aj.entries.Add("adieresis", new GlyphMetric {Label="adieresis", Count=600});
        aj.entries.Add("edieresis", new GlyphMetric {Label="edieresis", Count=600});
        aj.entries.Add("cacute", new GlyphMetric {Label="cacute", Count=600});
        aj.entries.Add("nacute", new GlyphMetric {Label="nacute", Count=600});
        aj.entries.Add("umacron", new GlyphMetric {Label="umacron", Count=600});
        aj.entries.Add("Ncaron", new GlyphMetric {Label="Ncaron", Count=600});
        aj.entries.Add("Iacute", new GlyphMetric {Label="Iacute", Count=600});
        aj.entries.Add("plusminus", new GlyphMetric {Label="plusminus", Count=600});
        aj.entries.Add("brokenbar", new GlyphMetric {Label="brokenbar", Count=600});
        aj.entries.Add("registered", new GlyphMetric {Label="registered", Count=600});
        aj.entries.Add("Gbreve", new GlyphMetric {Label="Gbreve", Count=600});
        aj.entries.Add("Idotaccent", new GlyphMetric {Label="Idotaccent", Count=600});
        // Math symbols such as summation, Delta and radical are listed with the same cell width.
        // Formulas set in this font measure strictly by glyph count.
        aj.entries.Add("summation", new GlyphMetric {Label="summation", Count=600});
        aj.entries.Add("Egrave", new GlyphMetric {Label="Egrave", Count=600});
        aj.entries.Add("racute", new GlyphMetric {Label="racute", Count=600});
        aj.entries.Add("omacron", new GlyphMetric {Label="omacron", Count=600});
        aj.entries.Add("Zacute", new GlyphMetric {Label="Zacute", Count=600});
        aj.entries.Add("Zcaron", new GlyphMetric {Label="Zcaron", Count=600});
        aj.entries.Add("greaterequal", new GlyphMetric {Label="greaterequal", Count=600});
        aj.entries.Add("Eth", new GlyphMetric {Label="Eth", Count=600});
        aj.entries.Add("Ccedilla", new GlyphMetric {Label="Ccedilla", Count=600});
        aj.entries.Add("lcommaaccent", new GlyphMetric {Label="lcommaaccent", Count=600});
        aj.entries.Add("tcaron", new GlyphMetric {Label="tcaron", Count=600});
        aj.entries.Add("eogonek", new GlyphMetric {Label="eogonek", Count=600});
        aj.entries.Add("Uogonek", new GlyphMetric {Label="Uogonek", Count=600});
        aj.entries.Add("Aacute", new GlyphMetric {Label="Aacute", Count=600});
        aj.entries.Add("Adieresis", new GlyphMetric {Label="Adieresis", Count=600});
        aj.entries.Add("egrave", new GlyphMetric {Label="egrave", Count=600});
        aj.entries.Add("zacute", new GlyphMetric {Label="zacute", Count=600});
        aj.entries.Add("iogonek", new GlyphMetric {Label="iogonek", Count=600});
        aj.entries.Add("Oacute", new GlyphMetric {Label="Oacute", Count=600});
        aj.entries.Add("oacute", new GlyphMetric {Label="oacute", Count=600});
        aj.entries.Add("amacron", new GlyphMetric {Label="amacron", Count=600});
        aj.entries.Add("sacute", new GlyphMetric {Label="sacute", Count=600});
        aj.entries.Add("idieresis", new GlyphMetric {Label="idieresis", Count=600});
        aj.entries.Add("Ocircumflex", new GlyphMetric {Label="Ocircumflex", Count=600});
        aj.entries.Add("Ugrave", new GlyphMetric {Label="Ugrave", Count=600});
        // Delta is listed by this name as a math glyph. Like every other entry, it is 600 units
        // wide.
        aj.entries.Add("Delta", new GlyphMetric {Label="Delta", Count=600});
        aj.entries.Add("thorn", new GlyphMetric {Label="thorn", Count=600});
        aj.entries.Add("twosuperior", new GlyphMetric {Label="twosuperior", Count=600});
        aj.entries.Add("Odieresis", new GlyphMetric {Label="Odieresis", Count=600});
        aj.entries.Add("mu", new GlyphMetric {Label="mu", Count=600});
        aj.entries.Add("igrave", new GlyphMetric {Label="igrave", Count=600});
        aj.entries.Add("ohungarumlaut", new GlyphMetric {Label="ohungarumlaut", Count=600});
        aj.entries.Add("Eogonek", new GlyphMetric {Label="Eogonek", Count=600});
        aj.entries.Add("dcroat", new GlyphMetric {Label="dcroat", Count=600});
        aj.entries.Add("threequarters", new GlyphMetric {Label="threequarters", Count=600});
        aj.entries.Add("Scedilla", new GlyphMetric {Label="Scedilla", Count=600});
        aj.entries.Add("lcaron", new GlyphMetric {Label="lcaron", Count=600});
        aj.entries.Add("Kcommaaccent", new GlyphMetric {Label="Kcommaaccent", Count=600});
        aj.entries.Add("Lacute", new GlyphMetric {Label="Lacute", Count=600});
        aj.entries.Add("trademark", new GlyphMetric {Label="trademark", Count=600});
        aj.entries.Add("edotaccent", new GlyphMetric {Label="edotaccent", Count=600});
        aj.entries.Add("Igrave", new GlyphMetric {Label="Igrave", Count=600});
        aj.entries.Add("Imacron", new GlyphMetric {Label="Imacron", Count=600});
        aj.entries.Add("Lcaron", new GlyphMetric {Label="Lcaron", Count=600});
        aj.entries.Add("onehalf", new GlyphMetric {Label="onehalf", Count=600});
        aj.entries.Add("lessequal", new GlyphMetric {Label="lessequal", Count=600});
        aj.entries.Add("ocircumflex", new GlyphMetric {Label="ocircumflex", Count=600});
        aj.entries.Add("ntilde", new GlyphMetric {Label="ntilde", Count=600});
        aj.entries.Add("Uhungarumlaut", new GlyphMetric {Label="Uhungarumlaut", Count=600});
        aj.entries.Add("Eacute", new GlyphMetric {Label="Eacute", Count=600});
        aj.entries.Add("emacron", new GlyphMetric {Label="emacron", Count=600});
        aj.entries.Add("gbreve", new GlyphMetric {Label="gbreve", Count=600});
        aj.entries.Add("onequarter", new GlyphMetric {Label="onequarter", Count=600});
        aj.entries.Add("Scaron", new GlyphMetric {Label="Scaron", Count=600});
        aj.entries.Add("Scommaaccent", new GlyphMetric {Label="Scommaaccent", Count=600});
        aj.entries.Add("Ohungarumlaut", new GlyphMetric {Label="Ohungarumlaut", Count=600});
        aj.entries.Add("degree", new GlyphMetric {Label="degree", Count=600});
        aj.entries.Add("ograve", new GlyphMetric {Label="ograve", Count=600});
        aj.entries.Add("Ccaron", new GlyphMetric {Label="Ccaron", Count=600});
        aj.entries.Add("ugrave", new GlyphMetric {Label="ugrave", Count=600});
        aj.entries.Add("radical", new GlyphMetric {Label="radical", Count=600});
        aj.entries.Add("Dcaron", new GlyphMetric {Label="Dcaron", Count=600});
        aj.entries.Add("rcommaaccent", new GlyphMetric {Label="rcommaaccent", Count=600});
        aj.entries.Add("Ntilde", new GlyphMetric {Label="Ntilde", Count=600});
        aj.entries.Add("otilde", new GlyphMetric {Label="otilde", Count=600});
        aj.entries.Add("Rcommaaccent", new GlyphMetric {Label="Rcommaaccent", Count=600});
        aj.entries.Add("Lcommaaccent", new GlyphMetric {Label="Lcommaaccent", Count=600});
        aj.entries.Add("Atilde", new GlyphMetric {Label="Atilde", Count=600});
        aj.entries.Add("Aogonek", new GlyphMetric {Label="Aogonek", Count=600});
        aj.entries.Add("Aring", new GlyphMetric {Label="Aring", Count=600});
        aj.entries.Add("Otilde", new GlyphMetric {Label="Otilde", Count=600});
        aj.entries.Add("zdotaccent", new GlyphMetric {Label="zdotaccent", Count=600});
        aj.entries.Add("Ecaron", new GlyphMetric {Label="Ecaron", Count=600});
        aj.entries.Add("Iogonek", new GlyphMetric {Label="Iogonek", Count=600});
        aj.entries.Add("kcommaaccent", new GlyphMetric {Label="kcommaaccent", Count=600});
        aj.entries.Add("minus", new GlyphMetric {Label="minus", Count=600});
        aj.entries.Add("Icircumflex", new GlyphMetric {Label="Icircumflex", Count=600});
        aj.entries.Add("ncaron", new GlyphMetric {Label="ncaron", Count=600});
        aj.entries.Add("tcommaaccent", new GlyphMetric {Label="tcommaaccent", Count=600});
        aj.entries.Add("logicalnot", new GlyphMetric {Label="logicalnot", Count=600});
        aj.entries.Add("odieresis", new GlyphMetric {Label="odieresis", Count=600});
        aj.entries.Add("udieresis", new GlyphMetric {Label="udieresis", Count=600});
        aj.entries.Add("notequal", new GlyphMetric {Label="notequal", Count=600});
        aj.entries.Add("gcommaaccent", new GlyphMetric {Label="gcommaaccent", Count=600});
        aj.entries.Add("eth", new GlyphMetric {Label="eth", Count=600});
        aj.entries.Add("zcaron", new GlyphMetric {Label="zcaron", Count=600});
        aj.entries.Add("ncommaaccent", new GlyphMetric {Label="ncommaaccent", Count=600});
        aj.entries.Add("onesuperior", new GlyphMetric {Label="onesuperior", Count=600});
        aj.entries.Add("imacron", new GlyphMetric {Label="imacron", Count=600});
        // Euro is the last entry. A new glyph added after it must follow the same pattern: the
        // same name as key and Label, a width of 600, and no name repeated from above.
        aj.entries.Add("Euro", new GlyphMetric {Label="Euro", Count=600});
        // With widths in the usual base-font units of 1/1000 of the font size, 600 means 0.6 of
        // the size. For example, 10 glyphs at 12 pt span 10 × 0.6 × 12 = 72 pt, and an 80-glyph
        // line at 10 pt spans 480 pt.
        return aj;
    }
}
