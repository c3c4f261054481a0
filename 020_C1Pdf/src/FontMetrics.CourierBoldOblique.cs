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
        FontMetrics metrics = new FontMetrics();
        // This exact spelling is one of the fourteen standard base-font names that a PDF viewer
        // supplies itself. Any change in spelling, case or hyphenation means the name no longer
        // matches the built-in font, and the widths here would then describe a font the viewer
        // does not know.
        metrics.name = "Courier-BoldOblique";
        // Each entry repeats its key in Label, so the two must stay identical when a name is
        // edited or added. Each name is added once. The space is as wide as every other glyph, so
        // word gaps measure the same as letters and a run of n spaces spans n × 600 units.
        metrics.entries.Add("space", new GlyphMetric {Label="space", Count=600});
        metrics.entries.Add("exclam", new GlyphMetric {Label="exclam", Count=600});
        metrics.entries.Add("quotedbl", new GlyphMetric {Label="quotedbl", Count=600});
        metrics.entries.Add("numbersign", new GlyphMetric {Label="numbersign", Count=600});
        metrics.entries.Add("dollar", new GlyphMetric {Label="dollar", Count=600});
        metrics.entries.Add("percent", new GlyphMetric {Label="percent", Count=600});
        metrics.entries.Add("ampersand", new GlyphMetric {Label="ampersand", Count=600});
        // In the standard Adobe encoding, the ASCII apostrophe maps to quoteright and the backtick
        // maps to quoteleft. Other encodings use quotesingle and grave for the same two codes. All
        // four names are listed, so either mapping finds a width.
        metrics.entries.Add("quoteright", new GlyphMetric {Label="quoteright", Count=600});
        metrics.entries.Add("parenleft", new GlyphMetric {Label="parenleft", Count=600});
        metrics.entries.Add("parenright", new GlyphMetric {Label="parenright", Count=600});
        metrics.entries.Add("asterisk", new GlyphMetric {Label="asterisk", Count=600});
        metrics.entries.Add("plus", new GlyphMetric {Label="plus", Count=600});
        metrics.entries.Add("comma", new GlyphMetric {Label="comma", Count=600});
        metrics.entries.Add("hyphen", new GlyphMetric {Label="hyphen", Count=600});
        metrics.entries.Add("period", new GlyphMetric {Label="period", Count=600});
        metrics.entries.Add("slash", new GlyphMetric {Label="slash", Count=600});
        // The digits are full 600-unit cells, like the letters. Numbers of equal digit count
        // always measure the same width, whatever the digits, so columns of figures line up
        // without padding by glyph.
        metrics.entries.Add("zero", new GlyphMetric {Label="zero", Count=600});
        metrics.entries.Add("one", new GlyphMetric {Label="one", Count=600});
        metrics.entries.Add("two", new GlyphMetric {Label="two", Count=600});
        metrics.entries.Add("three", new GlyphMetric {Label="three", Count=600});
        metrics.entries.Add("four", new GlyphMetric {Label="four", Count=600});
        metrics.entries.Add("five", new GlyphMetric {Label="five", Count=600});
        metrics.entries.Add("six", new GlyphMetric {Label="six", Count=600});
        metrics.entries.Add("seven", new GlyphMetric {Label="seven", Count=600});
        metrics.entries.Add("eight", new GlyphMetric {Label="eight", Count=600});
        metrics.entries.Add("nine", new GlyphMetric {Label="nine", Count=600});
        metrics.entries.Add("colon", new GlyphMetric {Label="colon", Count=600});
        metrics.entries.Add("semicolon", new GlyphMetric {Label="semicolon", Count=600});
        metrics.entries.Add("less", new GlyphMetric {Label="less", Count=600});
        metrics.entries.Add("equal", new GlyphMetric {Label="equal", Count=600});
        metrics.entries.Add("greater", new GlyphMetric {Label="greater", Count=600});
        metrics.entries.Add("question", new GlyphMetric {Label="question", Count=600});
        metrics.entries.Add("at", new GlyphMetric {Label="at", Count=600});
        // Capital letters are as wide as lower case ones. Case changes never alter the measured
        // width of a string with the same number of glyphs.
        metrics.entries.Add("A", new GlyphMetric {Label="A", Count=600});
        metrics.entries.Add("B", new GlyphMetric {Label="B", Count=600});
        metrics.entries.Add("C", new GlyphMetric {Label="C", Count=600});
        metrics.entries.Add("D", new GlyphMetric {Label="D", Count=600});
        metrics.entries.Add("E", new GlyphMetric {Label="E", Count=600});
        metrics.entries.Add("F", new GlyphMetric {Label="F", Count=600});
        metrics.entries.Add("G", new GlyphMetric {Label="G", Count=600});
        metrics.entries.Add("H", new GlyphMetric {Label="H", Count=600});
        metrics.entries.Add("I", new GlyphMetric {Label="I", Count=600});
        metrics.entries.Add("J", new GlyphMetric {Label="J", Count=600});
        metrics.entries.Add("K", new GlyphMetric {Label="K", Count=600});
        metrics.entries.Add("L", new GlyphMetric {Label="L", Count=600});
        metrics.entries.Add("M", new GlyphMetric {Label="M", Count=600});
        metrics.entries.Add("N", new GlyphMetric {Label="N", Count=600});
        metrics.entries.Add("O", new GlyphMetric {Label="O", Count=600});
        metrics.entries.Add("P", new GlyphMetric {Label="P", Count=600});
        metrics.entries.Add("Q", new GlyphMetric {Label="Q", Count=600});
        metrics.entries.Add("R", new GlyphMetric {Label="R", Count=600});
        metrics.entries.Add("S", new GlyphMetric {Label="S", Count=600});
        metrics.entries.Add("T", new GlyphMetric {Label="T", Count=600});
        metrics.entries.Add("U", new GlyphMetric {Label="U", Count=600});
        metrics.entries.Add("V", new GlyphMetric {Label="V", Count=600});
        metrics.entries.Add("W", new GlyphMetric {Label="W", Count=600});
        metrics.entries.Add("X", new GlyphMetric {Label="X", Count=600});
        metrics.entries.Add("Y", new GlyphMetric {Label="Y", Count=600});
        metrics.entries.Add("Z", new GlyphMetric {Label="Z", Count=600});
        // Brackets, backslash and the other ASCII punctuation all keep the fixed 600-unit cell, so
        // escaped or bracketed text measures by its visible glyph count.
        metrics.entries.Add("bracketleft", new GlyphMetric {Label="bracketleft", Count=600});
        metrics.entries.Add("backslash", new GlyphMetric {Label="backslash", Count=600});
        metrics.entries.Add("bracketright", new GlyphMetric {Label="bracketright", Count=600});
        metrics.entries.Add("asciicircum", new GlyphMetric {Label="asciicircum", Count=600});
        metrics.entries.Add("underscore", new GlyphMetric {Label="underscore", Count=600});
        metrics.entries.Add("quoteleft", new GlyphMetric {Label="quoteleft", Count=600});
        // Narrow letters such as i and l still take a full 600-unit cell, so line length depends
        // only on the glyph count.
        metrics.entries.Add("a", new GlyphMetric {Label="a", Count=600});
        metrics.entries.Add("b", new GlyphMetric {Label="b", Count=600});
        metrics.entries.Add("c", new GlyphMetric {Label="c", Count=600});
        metrics.entries.Add("d", new GlyphMetric {Label="d", Count=600});
        metrics.entries.Add("e", new GlyphMetric {Label="e", Count=600});
        metrics.entries.Add("f", new GlyphMetric {Label="f", Count=600});
        metrics.entries.Add("g", new GlyphMetric {Label="g", Count=600});
        metrics.entries.Add("h", new GlyphMetric {Label="h", Count=600});
        metrics.entries.Add("i", new GlyphMetric {Label="i", Count=600});
        metrics.entries.Add("j", new GlyphMetric {Label="j", Count=600});
        metrics.entries.Add("k", new GlyphMetric {Label="k", Count=600});
        metrics.entries.Add("l", new GlyphMetric {Label="l", Count=600});
        metrics.entries.Add("m", new GlyphMetric {Label="m", Count=600});
        metrics.entries.Add("n", new GlyphMetric {Label="n", Count=600});
        metrics.entries.Add("o", new GlyphMetric {Label="o", Count=600});
        metrics.entries.Add("p", new GlyphMetric {Label="p", Count=600});
        metrics.entries.Add("q", new GlyphMetric {Label="q", Count=600});
        metrics.entries.Add("r", new GlyphMetric {Label="r", Count=600});
        metrics.entries.Add("s", new GlyphMetric {Label="s", Count=600});
        metrics.entries.Add("t", new GlyphMetric {Label="t", Count=600});
        metrics.entries.Add("u", new GlyphMetric {Label="u", Count=600});
        metrics.entries.Add("v", new GlyphMetric {Label="v", Count=600});
        metrics.entries.Add("w", new GlyphMetric {Label="w", Count=600});
        metrics.entries.Add("x", new GlyphMetric {Label="x", Count=600});
        metrics.entries.Add("y", new GlyphMetric {Label="y", Count=600});
        metrics.entries.Add("z", new GlyphMetric {Label="z", Count=600});
        // Braces, bar and tilde finish the printable ASCII range, and each still takes one full
        // cell.
        metrics.entries.Add("braceleft", new GlyphMetric {Label="braceleft", Count=600});
        metrics.entries.Add("bar", new GlyphMetric {Label="bar", Count=600});
        metrics.entries.Add("braceright", new GlyphMetric {Label="braceright", Count=600});
        metrics.entries.Add("asciitilde", new GlyphMetric {Label="asciitilde", Count=600});
        // From here on, the entries are glyphs outside the printable ASCII range: first the upper
        // half of the standard encoding, then the accented Latin letters, symbols and math signs.
        // They are not sorted, so search by name before adding an entry, to keep each name listed
        // once.
        metrics.entries.Add("exclamdown", new GlyphMetric {Label="exclamdown", Count=600});
        metrics.entries.Add("cent", new GlyphMetric {Label="cent", Count=600});
        metrics.entries.Add("sterling", new GlyphMetric {Label="sterling", Count=600});
        metrics.entries.Add("fraction", new GlyphMetric {Label="fraction", Count=600});
        metrics.entries.Add("yen", new GlyphMetric {Label="yen", Count=600});
        metrics.entries.Add("florin", new GlyphMetric {Label="florin", Count=600});
        metrics.entries.Add("section", new GlyphMetric {Label="section", Count=600});
        metrics.entries.Add("currency", new GlyphMetric {Label="currency", Count=600});
        // This entry and grave (further down) cover the apostrophe and backtick codes for
        // encodings that do not use quoteright and quoteleft. Keep all four names, even though
        // their widths are the same.
        metrics.entries.Add("quotesingle", new GlyphMetric {Label="quotesingle", Count=600});
        metrics.entries.Add("quotedblleft", new GlyphMetric {Label="quotedblleft", Count=600});
        metrics.entries.Add("guillemotleft", new GlyphMetric {Label="guillemotleft", Count=600});
        metrics.entries.Add("guilsinglleft", new GlyphMetric {Label="guilsinglleft", Count=600});
        metrics.entries.Add("guilsinglright", new GlyphMetric {Label="guilsinglright", Count=600});
        // The ligatures fi and fl take a single 600-unit cell, like any other glyph. Text measured
        // as the ligature is therefore half as wide as the two letters measured apart: 600 units
        // against 1200.
        metrics.entries.Add("fi", new GlyphMetric {Label="fi", Count=600});
        metrics.entries.Add("fl", new GlyphMetric {Label="fl", Count=600});
        metrics.entries.Add("endash", new GlyphMetric {Label="endash", Count=600});
        metrics.entries.Add("dagger", new GlyphMetric {Label="dagger", Count=600});
        metrics.entries.Add("daggerdbl", new GlyphMetric {Label="daggerdbl", Count=600});
        metrics.entries.Add("periodcentered", new GlyphMetric {Label="periodcentered", Count=600});
        metrics.entries.Add("paragraph", new GlyphMetric {Label="paragraph", Count=600});
        metrics.entries.Add("bullet", new GlyphMetric {Label="bullet", Count=600});
        metrics.entries.Add("quotesinglbase", new GlyphMetric {Label="quotesinglbase", Count=600});
        metrics.entries.Add("quotedblbase", new GlyphMetric {Label="quotedblbase", Count=600});
        metrics.entries.Add("quotedblright", new GlyphMetric {Label="quotedblright", Count=600});
        metrics.entries.Add("guillemotright", new GlyphMetric {Label="guillemotright", Count=600});
        metrics.entries.Add("ellipsis", new GlyphMetric {Label="ellipsis", Count=600});
        metrics.entries.Add("perthousand", new GlyphMetric {Label="perthousand", Count=600});
        metrics.entries.Add("questiondown", new GlyphMetric {Label="questiondown", Count=600});
        metrics.entries.Add("grave", new GlyphMetric {Label="grave", Count=600});
        metrics.entries.Add("acute", new GlyphMetric {Label="acute", Count=600});
        metrics.entries.Add("circumflex", new GlyphMetric {Label="circumflex", Count=600});
        metrics.entries.Add("tilde", new GlyphMetric {Label="tilde", Count=600});
        metrics.entries.Add("macron", new GlyphMetric {Label="macron", Count=600});
        metrics.entries.Add("breve", new GlyphMetric {Label="breve", Count=600});
        metrics.entries.Add("dotaccent", new GlyphMetric {Label="dotaccent", Count=600});
        metrics.entries.Add("dieresis", new GlyphMetric {Label="dieresis", Count=600});
        metrics.entries.Add("ring", new GlyphMetric {Label="ring", Count=600});
        metrics.entries.Add("cedilla", new GlyphMetric {Label="cedilla", Count=600});
        metrics.entries.Add("hungarumlaut", new GlyphMetric {Label="hungarumlaut", Count=600});
        metrics.entries.Add("ogonek", new GlyphMetric {Label="ogonek", Count=600});
        metrics.entries.Add("caron", new GlyphMetric {Label="caron", Count=600});
        // The emdash has the same width as the hyphen and endash. In this font, dash length never
        // changes measured width, so swapping one dash for another leaves a line's measured width
        // unchanged.
        metrics.entries.Add("emdash", new GlyphMetric {Label="emdash", Count=600});
        metrics.entries.Add("AE", new GlyphMetric {Label="AE", Count=600});
        metrics.entries.Add("ordfeminine", new GlyphMetric {Label="ordfeminine", Count=600});
        metrics.entries.Add("Lslash", new GlyphMetric {Label="Lslash", Count=600});
        metrics.entries.Add("Oslash", new GlyphMetric {Label="Oslash", Count=600});
        metrics.entries.Add("OE", new GlyphMetric {Label="OE", Count=600});
        metrics.entries.Add("ordmasculine", new GlyphMetric {Label="ordmasculine", Count=600});
        metrics.entries.Add("ae", new GlyphMetric {Label="ae", Count=600});
        metrics.entries.Add("dotlessi", new GlyphMetric {Label="dotlessi", Count=600});
        metrics.entries.Add("lslash", new GlyphMetric {Label="lslash", Count=600});
        metrics.entries.Add("oslash", new GlyphMetric {Label="oslash", Count=600});
        metrics.entries.Add("oe", new GlyphMetric {Label="oe", Count=600});
        metrics.entries.Add("germandbls", new GlyphMetric {Label="germandbls", Count=600});
        // The accented and extended letters below follow no alphabetic order. Upper and lower case
        // of the same letter appear at separate places, and each case needs its own entry.
        metrics.entries.Add("Idieresis", new GlyphMetric {Label="Idieresis", Count=600});
        metrics.entries.Add("eacute", new GlyphMetric {Label="eacute", Count=600});
        metrics.entries.Add("abreve", new GlyphMetric {Label="abreve", Count=600});
        metrics.entries.Add("uhungarumlaut", new GlyphMetric {Label="uhungarumlaut", Count=600});
        metrics.entries.Add("ecaron", new GlyphMetric {Label="ecaron", Count=600});
        metrics.entries.Add("Ydieresis", new GlyphMetric {Label="Ydieresis", Count=600});
        metrics.entries.Add("divide", new GlyphMetric {Label="divide", Count=600});
        metrics.entries.Add("Yacute", new GlyphMetric {Label="Yacute", Count=600});
        metrics.entries.Add("Acircumflex", new GlyphMetric {Label="Acircumflex", Count=600});
        metrics.entries.Add("aacute", new GlyphMetric {Label="aacute", Count=600});
        metrics.entries.Add("Ucircumflex", new GlyphMetric {Label="Ucircumflex", Count=600});
        metrics.entries.Add("yacute", new GlyphMetric {Label="yacute", Count=600});
        metrics.entries.Add("scommaaccent", new GlyphMetric {Label="scommaaccent", Count=600});
        metrics.entries.Add("ecircumflex", new GlyphMetric {Label="ecircumflex", Count=600});
        metrics.entries.Add("Uring", new GlyphMetric {Label="Uring", Count=600});
        metrics.entries.Add("Udieresis", new GlyphMetric {Label="Udieresis", Count=600});
        metrics.entries.Add("aogonek", new GlyphMetric {Label="aogonek", Count=600});
        metrics.entries.Add("Uacute", new GlyphMetric {Label="Uacute", Count=600});
        metrics.entries.Add("uogonek", new GlyphMetric {Label="uogonek", Count=600});
        metrics.entries.Add("Edieresis", new GlyphMetric {Label="Edieresis", Count=600});
        metrics.entries.Add("Dcroat", new GlyphMetric {Label="Dcroat", Count=600});
        metrics.entries.Add("commaaccent", new GlyphMetric {Label="commaaccent", Count=600});
        metrics.entries.Add("copyright", new GlyphMetric {Label="copyright", Count=600});
        metrics.entries.Add("Emacron", new GlyphMetric {Label="Emacron", Count=600});
        metrics.entries.Add("ccaron", new GlyphMetric {Label="ccaron", Count=600});
        metrics.entries.Add("aring", new GlyphMetric {Label="aring", Count=600});
        metrics.entries.Add("Ncommaaccent", new GlyphMetric {Label="Ncommaaccent", Count=600});
        metrics.entries.Add("lacute", new GlyphMetric {Label="lacute", Count=600});
        metrics.entries.Add("agrave", new GlyphMetric {Label="agrave", Count=600});
        metrics.entries.Add("Tcommaaccent", new GlyphMetric {Label="Tcommaaccent", Count=600});
        metrics.entries.Add("Cacute", new GlyphMetric {Label="Cacute", Count=600});
        metrics.entries.Add("atilde", new GlyphMetric {Label="atilde", Count=600});
        metrics.entries.Add("Edotaccent", new GlyphMetric {Label="Edotaccent", Count=600});
        metrics.entries.Add("scaron", new GlyphMetric {Label="scaron", Count=600});
        metrics.entries.Add("scedilla", new GlyphMetric {Label="scedilla", Count=600});
        metrics.entries.Add("iacute", new GlyphMetric {Label="iacute", Count=600});
        metrics.entries.Add("lozenge", new GlyphMetric {Label="lozenge", Count=600});
        metrics.entries.Add("Rcaron", new GlyphMetric {Label="Rcaron", Count=600});
        metrics.entries.Add("Gcommaaccent", new GlyphMetric {Label="Gcommaaccent", Count=600});
        metrics.entries.Add("ucircumflex", new GlyphMetric {Label="ucircumflex", Count=600});
        metrics.entries.Add("acircumflex", new GlyphMetric {Label="acircumflex", Count=600});
        metrics.entries.Add("Amacron", new GlyphMetric {Label="Amacron", Count=600});
        metrics.entries.Add("rcaron", new GlyphMetric {Label="rcaron", Count=600});
        metrics.entries.Add("ccedilla", new GlyphMetric {Label="ccedilla", Count=600});
        metrics.entries.Add("Zdotaccent", new GlyphMetric {Label="Zdotaccent", Count=600});
        metrics.entries.Add("Thorn", new GlyphMetric {Label="Thorn", Count=600});
        metrics.entries.Add("Omacron", new GlyphMetric {Label="Omacron", Count=600});
        metrics.entries.Add("Racute", new GlyphMetric {Label="Racute", Count=600});
        metrics.entries.Add("Sacute", new GlyphMetric {Label="Sacute", Count=600});
        metrics.entries.Add("dcaron", new GlyphMetric {Label="dcaron", Count=600});
        metrics.entries.Add("Umacron", new GlyphMetric {Label="Umacron", Count=600});
        metrics.entries.Add("uring", new GlyphMetric {Label="uring", Count=600});
        // The superior figures and the fractions onehalf, onequarter and threequarters each take
        // one 600-unit cell, the same as a full-size digit.
        metrics.entries.Add("threesuperior", new GlyphMetric {Label="threesuperior", Count=600});
        metrics.entries.Add("Ograve", new GlyphMetric {Label="Ograve", Count=600});
        metrics.entries.Add("Agrave", new GlyphMetric {Label="Agrave", Count=600});
        metrics.entries.Add("Abreve", new GlyphMetric {Label="Abreve", Count=600});
        metrics.entries.Add("multiply", new GlyphMetric {Label="multiply", Count=600});
        metrics.entries.Add("uacute", new GlyphMetric {Label="uacute", Count=600});
        metrics.entries.Add("Tcaron", new GlyphMetric {Label="Tcaron", Count=600});
        metrics.entries.Add("partialdiff", new GlyphMetric {Label="partialdiff", Count=600});
        metrics.entries.Add("ydieresis", new GlyphMetric {Label="ydieresis", Count=600});
        metrics.entries.Add("Nacute", new GlyphMetric {Label="Nacute", Count=600});
        metrics.entries.Add("icircumflex", new GlyphMetric {Label="icircumflex", Count=600});
        metrics.entries.Add("Ecircumflex", new GlyphMetric {Label="Ecircumflex", Count=600});
        metrics.entries.Add("adieresis", new GlyphMetric {Label="adieresis", Count=600});
        metrics.entries.Add("edieresis", new GlyphMetric {Label="edieresis", Count=600});
        metrics.entries.Add("cacute", new GlyphMetric {Label="cacute", Count=600});
        metrics.entries.Add("nacute", new GlyphMetric {Label="nacute", Count=600});
        metrics.entries.Add("umacron", new GlyphMetric {Label="umacron", Count=600});
        metrics.entries.Add("Ncaron", new GlyphMetric {Label="Ncaron", Count=600});
        metrics.entries.Add("Iacute", new GlyphMetric {Label="Iacute", Count=600});
        metrics.entries.Add("plusminus", new GlyphMetric {Label="plusminus", Count=600});
        metrics.entries.Add("brokenbar", new GlyphMetric {Label="brokenbar", Count=600});
        metrics.entries.Add("registered", new GlyphMetric {Label="registered", Count=600});
        metrics.entries.Add("Gbreve", new GlyphMetric {Label="Gbreve", Count=600});
        metrics.entries.Add("Idotaccent", new GlyphMetric {Label="Idotaccent", Count=600});
        // Math symbols such as summation, Delta and radical are listed with the same cell width.
        // Formulas set in this font measure strictly by glyph count.
        metrics.entries.Add("summation", new GlyphMetric {Label="summation", Count=600});
        metrics.entries.Add("Egrave", new GlyphMetric {Label="Egrave", Count=600});
        metrics.entries.Add("racute", new GlyphMetric {Label="racute", Count=600});
        metrics.entries.Add("omacron", new GlyphMetric {Label="omacron", Count=600});
        metrics.entries.Add("Zacute", new GlyphMetric {Label="Zacute", Count=600});
        metrics.entries.Add("Zcaron", new GlyphMetric {Label="Zcaron", Count=600});
        metrics.entries.Add("greaterequal", new GlyphMetric {Label="greaterequal", Count=600});
        metrics.entries.Add("Eth", new GlyphMetric {Label="Eth", Count=600});
        metrics.entries.Add("Ccedilla", new GlyphMetric {Label="Ccedilla", Count=600});
        metrics.entries.Add("lcommaaccent", new GlyphMetric {Label="lcommaaccent", Count=600});
        metrics.entries.Add("tcaron", new GlyphMetric {Label="tcaron", Count=600});
        metrics.entries.Add("eogonek", new GlyphMetric {Label="eogonek", Count=600});
        metrics.entries.Add("Uogonek", new GlyphMetric {Label="Uogonek", Count=600});
        metrics.entries.Add("Aacute", new GlyphMetric {Label="Aacute", Count=600});
        metrics.entries.Add("Adieresis", new GlyphMetric {Label="Adieresis", Count=600});
        metrics.entries.Add("egrave", new GlyphMetric {Label="egrave", Count=600});
        metrics.entries.Add("zacute", new GlyphMetric {Label="zacute", Count=600});
        metrics.entries.Add("iogonek", new GlyphMetric {Label="iogonek", Count=600});
        metrics.entries.Add("Oacute", new GlyphMetric {Label="Oacute", Count=600});
        metrics.entries.Add("oacute", new GlyphMetric {Label="oacute", Count=600});
        metrics.entries.Add("amacron", new GlyphMetric {Label="amacron", Count=600});
        metrics.entries.Add("sacute", new GlyphMetric {Label="sacute", Count=600});
        metrics.entries.Add("idieresis", new GlyphMetric {Label="idieresis", Count=600});
        metrics.entries.Add("Ocircumflex", new GlyphMetric {Label="Ocircumflex", Count=600});
        metrics.entries.Add("Ugrave", new GlyphMetric {Label="Ugrave", Count=600});
        // Delta is listed by this name as a math glyph. Like every other entry, it is 600 units
        // wide.
        metrics.entries.Add("Delta", new GlyphMetric {Label="Delta", Count=600});
        metrics.entries.Add("thorn", new GlyphMetric {Label="thorn", Count=600});
        metrics.entries.Add("twosuperior", new GlyphMetric {Label="twosuperior", Count=600});
        metrics.entries.Add("Odieresis", new GlyphMetric {Label="Odieresis", Count=600});
        metrics.entries.Add("mu", new GlyphMetric {Label="mu", Count=600});
        metrics.entries.Add("igrave", new GlyphMetric {Label="igrave", Count=600});
        metrics.entries.Add("ohungarumlaut", new GlyphMetric {Label="ohungarumlaut", Count=600});
        metrics.entries.Add("Eogonek", new GlyphMetric {Label="Eogonek", Count=600});
        metrics.entries.Add("dcroat", new GlyphMetric {Label="dcroat", Count=600});
        metrics.entries.Add("threequarters", new GlyphMetric {Label="threequarters", Count=600});
        metrics.entries.Add("Scedilla", new GlyphMetric {Label="Scedilla", Count=600});
        metrics.entries.Add("lcaron", new GlyphMetric {Label="lcaron", Count=600});
        metrics.entries.Add("Kcommaaccent", new GlyphMetric {Label="Kcommaaccent", Count=600});
        metrics.entries.Add("Lacute", new GlyphMetric {Label="Lacute", Count=600});
        metrics.entries.Add("trademark", new GlyphMetric {Label="trademark", Count=600});
        metrics.entries.Add("edotaccent", new GlyphMetric {Label="edotaccent", Count=600});
        metrics.entries.Add("Igrave", new GlyphMetric {Label="Igrave", Count=600});
        metrics.entries.Add("Imacron", new GlyphMetric {Label="Imacron", Count=600});
        metrics.entries.Add("Lcaron", new GlyphMetric {Label="Lcaron", Count=600});
        metrics.entries.Add("onehalf", new GlyphMetric {Label="onehalf", Count=600});
        metrics.entries.Add("lessequal", new GlyphMetric {Label="lessequal", Count=600});
        metrics.entries.Add("ocircumflex", new GlyphMetric {Label="ocircumflex", Count=600});
        metrics.entries.Add("ntilde", new GlyphMetric {Label="ntilde", Count=600});
        metrics.entries.Add("Uhungarumlaut", new GlyphMetric {Label="Uhungarumlaut", Count=600});
        metrics.entries.Add("Eacute", new GlyphMetric {Label="Eacute", Count=600});
        metrics.entries.Add("emacron", new GlyphMetric {Label="emacron", Count=600});
        metrics.entries.Add("gbreve", new GlyphMetric {Label="gbreve", Count=600});
        metrics.entries.Add("onequarter", new GlyphMetric {Label="onequarter", Count=600});
        metrics.entries.Add("Scaron", new GlyphMetric {Label="Scaron", Count=600});
        metrics.entries.Add("Scommaaccent", new GlyphMetric {Label="Scommaaccent", Count=600});
        metrics.entries.Add("Ohungarumlaut", new GlyphMetric {Label="Ohungarumlaut", Count=600});
        metrics.entries.Add("degree", new GlyphMetric {Label="degree", Count=600});
        metrics.entries.Add("ograve", new GlyphMetric {Label="ograve", Count=600});
        metrics.entries.Add("Ccaron", new GlyphMetric {Label="Ccaron", Count=600});
        metrics.entries.Add("ugrave", new GlyphMetric {Label="ugrave", Count=600});
        metrics.entries.Add("radical", new GlyphMetric {Label="radical", Count=600});
        metrics.entries.Add("Dcaron", new GlyphMetric {Label="Dcaron", Count=600});
        metrics.entries.Add("rcommaaccent", new GlyphMetric {Label="rcommaaccent", Count=600});
        metrics.entries.Add("Ntilde", new GlyphMetric {Label="Ntilde", Count=600});
        metrics.entries.Add("otilde", new GlyphMetric {Label="otilde", Count=600});
        metrics.entries.Add("Rcommaaccent", new GlyphMetric {Label="Rcommaaccent", Count=600});
        metrics.entries.Add("Lcommaaccent", new GlyphMetric {Label="Lcommaaccent", Count=600});
        metrics.entries.Add("Atilde", new GlyphMetric {Label="Atilde", Count=600});
        metrics.entries.Add("Aogonek", new GlyphMetric {Label="Aogonek", Count=600});
        metrics.entries.Add("Aring", new GlyphMetric {Label="Aring", Count=600});
        metrics.entries.Add("Otilde", new GlyphMetric {Label="Otilde", Count=600});
        metrics.entries.Add("zdotaccent", new GlyphMetric {Label="zdotaccent", Count=600});
        metrics.entries.Add("Ecaron", new GlyphMetric {Label="Ecaron", Count=600});
        metrics.entries.Add("Iogonek", new GlyphMetric {Label="Iogonek", Count=600});
        metrics.entries.Add("kcommaaccent", new GlyphMetric {Label="kcommaaccent", Count=600});
        metrics.entries.Add("minus", new GlyphMetric {Label="minus", Count=600});
        metrics.entries.Add("Icircumflex", new GlyphMetric {Label="Icircumflex", Count=600});
        metrics.entries.Add("ncaron", new GlyphMetric {Label="ncaron", Count=600});
        metrics.entries.Add("tcommaaccent", new GlyphMetric {Label="tcommaaccent", Count=600});
        metrics.entries.Add("logicalnot", new GlyphMetric {Label="logicalnot", Count=600});
        metrics.entries.Add("odieresis", new GlyphMetric {Label="odieresis", Count=600});
        metrics.entries.Add("udieresis", new GlyphMetric {Label="udieresis", Count=600});
        metrics.entries.Add("notequal", new GlyphMetric {Label="notequal", Count=600});
        metrics.entries.Add("gcommaaccent", new GlyphMetric {Label="gcommaaccent", Count=600});
        metrics.entries.Add("eth", new GlyphMetric {Label="eth", Count=600});
        metrics.entries.Add("zcaron", new GlyphMetric {Label="zcaron", Count=600});
        metrics.entries.Add("ncommaaccent", new GlyphMetric {Label="ncommaaccent", Count=600});
        metrics.entries.Add("onesuperior", new GlyphMetric {Label="onesuperior", Count=600});
        metrics.entries.Add("imacron", new GlyphMetric {Label="imacron", Count=600});
        // Euro is the last entry. A new glyph added after it must follow the same pattern: the
        // same name as key and Label, a width of 600, and no name repeated from above.
        metrics.entries.Add("Euro", new GlyphMetric {Label="Euro", Count=600});
        // With widths in the usual base-font units of 1/1000 of the font size, 600 means 0.6 of
        // the size. For example, 10 glyphs at 12 pt span 10 × 0.6 × 12 = 72 pt, and an 80-glyph
        // line at 10 pt spans 480 pt.
        return metrics;
    }
}
