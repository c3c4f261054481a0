internal partial class FontMetrics
{
    /// <summary>
    /// Builds a new FontMetrics for the Times-Italic face and fills its entries table with one
    /// GlyphMetric per glyph name before returning it. Each call creates a fresh object and fresh
    /// GlyphMetric instances, so two calls give two separate tables, and a caller that wants to
    /// share one table has to keep the returned object. It takes no arguments, so no null, empty or
    /// out-of-range input can reach it, and being private it is reached only from inside
    /// FontMetrics.
    /// </summary>
    private static FontMetrics CreateTimesItalic()
    {
        // The Add calls below run on metrics.entries straight after construction, so the
        // FontMetrics constructor or field initializer has to leave entries as a ready, empty
        // collection; nothing in this method creates it.
        FontMetrics metrics = new FontMetrics();
        // The face name is spelled with a hyphen, not a space, and with this exact case. Under
        // ordinary string equality, a comparison against "Times Italic" or "times-italic" would
        // not match this object.
        metrics.name = "Times-Italic";
        // Each entry is keyed by the glyph name, and the GlyphMetric repeats that name in Label,
        // so a metric found by key carries the same name it was stored under; editing one string
        // without the other would break that pairing. Count holds the number for the glyph. The
        // values line up with the advance widths of the standard Times-Italic font on a 1000-unit
        // scale, so space at 250 is one quarter of the type size.
        metrics.entries.Add("space", new GlyphMetric() { Label = "space", Count = 250 });
        metrics.entries.Add("exclam", new GlyphMetric() { Label = "exclam", Count = 333 });
        metrics.entries.Add("quotedbl", new GlyphMetric() { Label = "quotedbl", Count = 420 });
        // numbersign and dollar share 500 with the digits further down, so a price such as "$10"
        // measures 500 + 500 + 500 = 1500 units.
        metrics.entries.Add("numbersign", new GlyphMetric() { Label = "numbersign", Count = 500 });
        metrics.entries.Add("dollar", new GlyphMetric() { Label = "dollar", Count = 500 });
        // percent at 833 has the same value as the capitals M and W, which sets it among the wider
        // glyphs in the table.
        metrics.entries.Add("percent", new GlyphMetric() { Label = "percent", Count = 833 });
        metrics.entries.Add("ampersand", new GlyphMetric() { Label = "ampersand", Count = 778 });
        // quoteright takes the apostrophe's place in this run. Its 333 differs from quotesingle at
        // 214 further down, so which of the two names a typed apostrophe is mapped to changes the
        // measured width by 119 units for each occurrence.
        metrics.entries.Add("quoteright", new GlyphMetric() { Label = "quoteright", Count = 333 });
        metrics.entries.Add("parenleft", new GlyphMetric() { Label = "parenleft", Count = 333 });
        metrics.entries.Add("parenright", new GlyphMetric() { Label = "parenright", Count = 333 });
        metrics.entries.Add("asterisk", new GlyphMetric() { Label = "asterisk", Count = 500 });
        // plus is one of a group that all carry 675: plus, less, equal and greater here, and
        // minus, multiply, divide, plusminus and logicalnot later on. Because of this, swapping
        // one operator for another in a formula never changes its measured length.
        metrics.entries.Add("plus", new GlyphMetric() { Label = "plus", Count = 675 });
        // comma and period both equal space at 250, so "a, b." adds 250 for each punctuation mark
        // plus 250 for each space.
        metrics.entries.Add("comma", new GlyphMetric() { Label = "comma", Count = 250 });
        metrics.entries.Add("hyphen", new GlyphMetric() { Label = "hyphen", Count = 333 });
        metrics.entries.Add("period", new GlyphMetric() { Label = "period", Count = 250 });
        // slash at 278 matches backslash further down, so a path measures the same whichever
        // separator it uses.
        metrics.entries.Add("slash", new GlyphMetric() { Label = "slash", Count = 278 });
        // All ten digits, zero through nine, carry 500, so figures line up in columns. A
        // four-digit number measures 4 × 500 = 2000 units; at 12-point text, scaled by size/1000,
        // that comes to 24 points.
        metrics.entries.Add("zero", new GlyphMetric() { Label = "zero", Count = 500 });
        metrics.entries.Add("one", new GlyphMetric() { Label = "one", Count = 500 });
        metrics.entries.Add("two", new GlyphMetric() { Label = "two", Count = 500 });
        metrics.entries.Add("three", new GlyphMetric() { Label = "three", Count = 500 });
        metrics.entries.Add("four", new GlyphMetric() { Label = "four", Count = 500 });
        metrics.entries.Add("five", new GlyphMetric() { Label = "five", Count = 500 });
        metrics.entries.Add("six", new GlyphMetric() { Label = "six", Count = 500 });
        metrics.entries.Add("seven", new GlyphMetric() { Label = "seven", Count = 500 });
        metrics.entries.Add("eight", new GlyphMetric() { Label = "eight", Count = 500 });
        metrics.entries.Add("nine", new GlyphMetric() { Label = "nine", Count = 500 });
        // colon and semicolon both use 333, wider than period and comma at 250, so "a:b" is 83
        // units longer than "a.b".
        metrics.entries.Add("colon", new GlyphMetric() { Label = "colon", Count = 333 });
        metrics.entries.Add("semicolon", new GlyphMetric() { Label = "semicolon", Count = 333 });
        metrics.entries.Add("less", new GlyphMetric() { Label = "less", Count = 675 });
        metrics.entries.Add("equal", new GlyphMetric() { Label = "equal", Count = 675 });
        metrics.entries.Add("greater", new GlyphMetric() { Label = "greater", Count = 675 });
        metrics.entries.Add("question", new GlyphMetric() { Label = "question", Count = 500 });
        // at, at 920, is among the widest single-character entries, wider than any capital letter
        // listed here.
        metrics.entries.Add("at", new GlyphMetric() { Label = "at", Count = 920 });
        // Capital letters start here. Keys that differ only in case, such as "A" at 611 and "a" at
        // 500, or "AE" and "ae", are separate entries. The entries table therefore has to compare
        // keys with case mattering; otherwise these pairs would collide when the second one is
        // added.
        metrics.entries.Add("A", new GlyphMetric() { Label = "A", Count = 611 });
        metrics.entries.Add("B", new GlyphMetric() { Label = "B", Count = 611 });
        metrics.entries.Add("C", new GlyphMetric() { Label = "C", Count = 667 });
        metrics.entries.Add("D", new GlyphMetric() { Label = "D", Count = 722 });
        metrics.entries.Add("E", new GlyphMetric() { Label = "E", Count = 611 });
        metrics.entries.Add("F", new GlyphMetric() { Label = "F", Count = 611 });
        metrics.entries.Add("G", new GlyphMetric() { Label = "G", Count = 722 });
        metrics.entries.Add("H", new GlyphMetric() { Label = "H", Count = 722 });
        metrics.entries.Add("I", new GlyphMetric() { Label = "I", Count = 333 });
        metrics.entries.Add("J", new GlyphMetric() { Label = "J", Count = 444 });
        metrics.entries.Add("K", new GlyphMetric() { Label = "K", Count = 667 });
        metrics.entries.Add("L", new GlyphMetric() { Label = "L", Count = 556 });
        // M and W both carry 833, the largest capital widths in this run. "MW" measures 1666
        // units, more than one and a half ems.
        metrics.entries.Add("M", new GlyphMetric() { Label = "M", Count = 833 });
        metrics.entries.Add("N", new GlyphMetric() { Label = "N", Count = 667 });
        metrics.entries.Add("O", new GlyphMetric() { Label = "O", Count = 722 });
        metrics.entries.Add("P", new GlyphMetric() { Label = "P", Count = 611 });
        metrics.entries.Add("Q", new GlyphMetric() { Label = "Q", Count = 722 });
        metrics.entries.Add("R", new GlyphMetric() { Label = "R", Count = 611 });
        metrics.entries.Add("S", new GlyphMetric() { Label = "S", Count = 500 });
        metrics.entries.Add("T", new GlyphMetric() { Label = "T", Count = 556 });
        metrics.entries.Add("U", new GlyphMetric() { Label = "U", Count = 722 });
        metrics.entries.Add("V", new GlyphMetric() { Label = "V", Count = 611 });
        metrics.entries.Add("W", new GlyphMetric() { Label = "W", Count = 833 });
        metrics.entries.Add("X", new GlyphMetric() { Label = "X", Count = 611 });
        metrics.entries.Add("Y", new GlyphMetric() { Label = "Y", Count = 556 });
        metrics.entries.Add("Z", new GlyphMetric() { Label = "Z", Count = 556 });
        // The brackets are 389 each and backslash is 278, so "[\]" measures 389 + 278 + 389 = 1056
        // units.
        metrics.entries.Add("bracketleft", new GlyphMetric() { Label = "bracketleft", Count = 389 });
        metrics.entries.Add("backslash", new GlyphMetric() { Label = "backslash", Count = 278 });
        metrics.entries.Add("bracketright", new GlyphMetric() { Label = "bracketright", Count = 389 });
        metrics.entries.Add("asciicircum", new GlyphMetric() { Label = "asciicircum", Count = 422 });
        metrics.entries.Add("underscore", new GlyphMetric() { Label = "underscore", Count = 500 });
        // quoteleft at 333 matches quoteright, so a pair of single curly quotes around a word adds
        // 666 units.
        metrics.entries.Add("quoteleft", new GlyphMetric() { Label = "quoteleft", Count = 333 });
        // Lowercase letters start here. As a traced example, "mint" is m 722 + i 278 + n 500 + t
        // 278 = 1778 units, or 17.78 points at 10-point text.
        metrics.entries.Add("a", new GlyphMetric() { Label = "a", Count = 500 });
        metrics.entries.Add("b", new GlyphMetric() { Label = "b", Count = 500 });
        metrics.entries.Add("c", new GlyphMetric() { Label = "c", Count = 444 });
        metrics.entries.Add("d", new GlyphMetric() { Label = "d", Count = 500 });
        metrics.entries.Add("e", new GlyphMetric() { Label = "e", Count = 444 });
        // f is 278. The fi and fl entries further down are 500 each, which is 56 units narrower
        // than f + i = 556 or f + l = 556, so measuring a word with or without ligature
        // substitution gives different results.
        metrics.entries.Add("f", new GlyphMetric() { Label = "f", Count = 278 });
        metrics.entries.Add("g", new GlyphMetric() { Label = "g", Count = 500 });
        metrics.entries.Add("h", new GlyphMetric() { Label = "h", Count = 500 });
        metrics.entries.Add("i", new GlyphMetric() { Label = "i", Count = 278 });
        metrics.entries.Add("j", new GlyphMetric() { Label = "j", Count = 278 });
        metrics.entries.Add("k", new GlyphMetric() { Label = "k", Count = 444 });
        metrics.entries.Add("l", new GlyphMetric() { Label = "l", Count = 278 });
        // m at 722 is the widest lowercase letter before the accented forms, and w follows at 667.
        metrics.entries.Add("m", new GlyphMetric() { Label = "m", Count = 722 });
        metrics.entries.Add("n", new GlyphMetric() { Label = "n", Count = 500 });
        metrics.entries.Add("o", new GlyphMetric() { Label = "o", Count = 500 });
        metrics.entries.Add("p", new GlyphMetric() { Label = "p", Count = 500 });
        metrics.entries.Add("q", new GlyphMetric() { Label = "q", Count = 500 });
        // r, s and z share 389, while c, e, k, v, x and y share 444. Swapping one letter for
        // another within a group leaves a word's width unchanged.
        metrics.entries.Add("r", new GlyphMetric() { Label = "r", Count = 389 });
        metrics.entries.Add("s", new GlyphMetric() { Label = "s", Count = 389 });
        metrics.entries.Add("t", new GlyphMetric() { Label = "t", Count = 278 });
        metrics.entries.Add("u", new GlyphMetric() { Label = "u", Count = 500 });
        metrics.entries.Add("v", new GlyphMetric() { Label = "v", Count = 444 });
        metrics.entries.Add("w", new GlyphMetric() { Label = "w", Count = 667 });
        metrics.entries.Add("x", new GlyphMetric() { Label = "x", Count = 444 });
        metrics.entries.Add("y", new GlyphMetric() { Label = "y", Count = 444 });
        metrics.entries.Add("z", new GlyphMetric() { Label = "z", Count = 389 });
        // The braces use 400 each. bar is 275, the same as brokenbar further down, so "{|}"
        // measures 400 + 275 + 400 = 1075 units.
        metrics.entries.Add("braceleft", new GlyphMetric() { Label = "braceleft", Count = 400 });
        metrics.entries.Add("bar", new GlyphMetric() { Label = "bar", Count = 275 });
        metrics.entries.Add("braceright", new GlyphMetric() { Label = "braceright", Count = 400 });
        // asciitilde closes the run of names that follows printable character codes 32 to 126, in
        // code order. The entries after it continue with glyphs outside that range.
        metrics.entries.Add("asciitilde", new GlyphMetric() { Label = "asciitilde", Count = 541 });
        metrics.entries.Add("exclamdown", new GlyphMetric() { Label = "exclamdown", Count = 389 });
        metrics.entries.Add("cent", new GlyphMetric() { Label = "cent", Count = 500 });
        metrics.entries.Add("sterling", new GlyphMetric() { Label = "sterling", Count = 500 });
        // fraction at 167 is the narrowest entry in this run. A hand-built "1/2" from one,
        // fraction and two measures 500 + 167 + 500 = 1167 units, against 750 for the single
        // onehalf entry.
        metrics.entries.Add("fraction", new GlyphMetric() { Label = "fraction", Count = 167 });
        metrics.entries.Add("yen", new GlyphMetric() { Label = "yen", Count = 500 });
        metrics.entries.Add("florin", new GlyphMetric() { Label = "florin", Count = 500 });
        metrics.entries.Add("section", new GlyphMetric() { Label = "section", Count = 500 });
        metrics.entries.Add("currency", new GlyphMetric() { Label = "currency", Count = 500 });
        // quotesingle is the straight apostrophe at 214, narrower than the curly quoteright and
        // quoteleft at 333.
        metrics.entries.Add("quotesingle", new GlyphMetric() { Label = "quotesingle", Count = 214 });
        metrics.entries.Add("quotedblleft", new GlyphMetric() { Label = "quotedblleft", Count = 556 });
        metrics.entries.Add("guillemotleft", new GlyphMetric() { Label = "guillemotleft", Count = 500 });
        metrics.entries.Add("guilsinglleft", new GlyphMetric() { Label = "guilsinglleft", Count = 333 });
        metrics.entries.Add("guilsinglright", new GlyphMetric() { Label = "guilsinglright", Count = 333 });
        // The ligature entries fi and fl count as single glyphs of 500. A measurement only uses
        // them if the caller looks up "fi" or "fl" rather than the separate letters.
        metrics.entries.Add("fi", new GlyphMetric() { Label = "fi", Count = 500 });
        metrics.entries.Add("fl", new GlyphMetric() { Label = "fl", Count = 500 });
        // endash is 500 here, and emdash further down is 889, so the two dashes differ by 389
        // units.
        metrics.entries.Add("endash", new GlyphMetric() { Label = "endash", Count = 500 });
        metrics.entries.Add("dagger", new GlyphMetric() { Label = "dagger", Count = 500 });
        metrics.entries.Add("daggerdbl", new GlyphMetric() { Label = "daggerdbl", Count = 500 });
        // periodcentered matches period at 250, and bullet, a few entries later, is 350.
        metrics.entries.Add("periodcentered", new GlyphMetric() { Label = "periodcentered", Count = 250 });
        metrics.entries.Add("paragraph", new GlyphMetric() { Label = "paragraph", Count = 523 });
        metrics.entries.Add("bullet", new GlyphMetric() { Label = "bullet", Count = 350 });
        metrics.entries.Add("quotesinglbase", new GlyphMetric() { Label = "quotesinglbase", Count = 333 });
        metrics.entries.Add("quotedblbase", new GlyphMetric() { Label = "quotedblbase", Count = 556 });
        metrics.entries.Add("quotedblright", new GlyphMetric() { Label = "quotedblright", Count = 556 });
        metrics.entries.Add("guillemotright", new GlyphMetric() { Label = "guillemotright", Count = 500 });
        // ellipsis at 889 is wider than three periods at 3 × 250 = 750, so the single glyph and
        // the three-dot spelling measure differently.
        metrics.entries.Add("ellipsis", new GlyphMetric() { Label = "ellipsis", Count = 889 });
        // perthousand is 1000, exactly one full em; at 12-point text it measures 12 points.
        metrics.entries.Add("perthousand", new GlyphMetric() { Label = "perthousand", Count = 1000 });
        metrics.entries.Add("questiondown", new GlyphMetric() { Label = "questiondown", Count = 500 });
        // The thirteen accent names from grave through caron all carry 333.
        metrics.entries.Add("grave", new GlyphMetric() { Label = "grave", Count = 333 });
        metrics.entries.Add("acute", new GlyphMetric() { Label = "acute", Count = 333 });
        metrics.entries.Add("circumflex", new GlyphMetric() { Label = "circumflex", Count = 333 });
        metrics.entries.Add("tilde", new GlyphMetric() { Label = "tilde", Count = 333 });
        metrics.entries.Add("macron", new GlyphMetric() { Label = "macron", Count = 333 });
        metrics.entries.Add("breve", new GlyphMetric() { Label = "breve", Count = 333 });
        metrics.entries.Add("dotaccent", new GlyphMetric() { Label = "dotaccent", Count = 333 });
        metrics.entries.Add("dieresis", new GlyphMetric() { Label = "dieresis", Count = 333 });
        metrics.entries.Add("ring", new GlyphMetric() { Label = "ring", Count = 333 });
        metrics.entries.Add("cedilla", new GlyphMetric() { Label = "cedilla", Count = 333 });
        metrics.entries.Add("hungarumlaut", new GlyphMetric() { Label = "hungarumlaut", Count = 333 });
        metrics.entries.Add("ogonek", new GlyphMetric() { Label = "ogonek", Count = 333 });
        metrics.entries.Add("caron", new GlyphMetric() { Label = "caron", Count = 333 });
        // emdash shares 889 with ellipsis and with AE on the next line.
        metrics.entries.Add("emdash", new GlyphMetric() { Label = "emdash", Count = 889 });
        // The ligature capitals are AE at 889 and OE at 944. The lowercase ae and oe are both 667.
        metrics.entries.Add("AE", new GlyphMetric() { Label = "AE", Count = 889 });
        // ordfeminine at 276 and ordmasculine at 310 are narrow raised letters, set well below a
        // normal a at 500 or o at 500.
        metrics.entries.Add("ordfeminine", new GlyphMetric() { Label = "ordfeminine", Count = 276 });
        metrics.entries.Add("Lslash", new GlyphMetric() { Label = "Lslash", Count = 556 });
        metrics.entries.Add("Oslash", new GlyphMetric() { Label = "Oslash", Count = 722 });
        metrics.entries.Add("OE", new GlyphMetric() { Label = "OE", Count = 944 });
        metrics.entries.Add("ordmasculine", new GlyphMetric() { Label = "ordmasculine", Count = 310 });
        metrics.entries.Add("ae", new GlyphMetric() { Label = "ae", Count = 667 });
        // dotlessi equals i at 278, so replacing i with dotlessi does not change a word's width.
        metrics.entries.Add("dotlessi", new GlyphMetric() { Label = "dotlessi", Count = 278 });
        metrics.entries.Add("lslash", new GlyphMetric() { Label = "lslash", Count = 278 });
        metrics.entries.Add("oslash", new GlyphMetric() { Label = "oslash", Count = 500 });
        metrics.entries.Add("oe", new GlyphMetric() { Label = "oe", Count = 667 });
        metrics.entries.Add("germandbls", new GlyphMetric() { Label = "germandbls", Count = 500 });
        // From here the accented letters are listed in no alphabetical order. Most of them carry
        // their base letter's width: Idieresis 333 equals I, eacute 444 equals e, and
        // uhungarumlaut 500 equals u. A word with accents therefore usually measures the same as
        // its plain spelling.
        metrics.entries.Add("Idieresis", new GlyphMetric() { Label = "Idieresis", Count = 333 });
        metrics.entries.Add("eacute", new GlyphMetric() { Label = "eacute", Count = 444 });
        metrics.entries.Add("abreve", new GlyphMetric() { Label = "abreve", Count = 500 });
        metrics.entries.Add("uhungarumlaut", new GlyphMetric() { Label = "uhungarumlaut", Count = 500 });
        metrics.entries.Add("ecaron", new GlyphMetric() { Label = "ecaron", Count = 444 });
        metrics.entries.Add("Ydieresis", new GlyphMetric() { Label = "Ydieresis", Count = 556 });
        // divide at 675 belongs to the group of operators that share this width with plus.
        metrics.entries.Add("divide", new GlyphMetric() { Label = "divide", Count = 675 });
        metrics.entries.Add("Yacute", new GlyphMetric() { Label = "Yacute", Count = 556 });
        metrics.entries.Add("Acircumflex", new GlyphMetric() { Label = "Acircumflex", Count = 611 });
        metrics.entries.Add("aacute", new GlyphMetric() { Label = "aacute", Count = 500 });
        metrics.entries.Add("Ucircumflex", new GlyphMetric() { Label = "Ucircumflex", Count = 722 });
        metrics.entries.Add("yacute", new GlyphMetric() { Label = "yacute", Count = 444 });
        metrics.entries.Add("scommaaccent", new GlyphMetric() { Label = "scommaaccent", Count = 389 });
        metrics.entries.Add("ecircumflex", new GlyphMetric() { Label = "ecircumflex", Count = 444 });
        metrics.entries.Add("Uring", new GlyphMetric() { Label = "Uring", Count = 722 });
        metrics.entries.Add("Udieresis", new GlyphMetric() { Label = "Udieresis", Count = 722 });
        metrics.entries.Add("aogonek", new GlyphMetric() { Label = "aogonek", Count = 500 });
        metrics.entries.Add("Uacute", new GlyphMetric() { Label = "Uacute", Count = 722 });
        metrics.entries.Add("uogonek", new GlyphMetric() { Label = "uogonek", Count = 500 });
        metrics.entries.Add("Edieresis", new GlyphMetric() { Label = "Edieresis", Count = 611 });
        metrics.entries.Add("Dcroat", new GlyphMetric() { Label = "Dcroat", Count = 722 });
        // commaaccent is listed on its own at 250, the same as comma.
        metrics.entries.Add("commaaccent", new GlyphMetric() { Label = "commaaccent", Count = 250 });
        metrics.entries.Add("copyright", new GlyphMetric() { Label = "copyright", Count = 760 });
        metrics.entries.Add("Emacron", new GlyphMetric() { Label = "Emacron", Count = 611 });
        metrics.entries.Add("ccaron", new GlyphMetric() { Label = "ccaron", Count = 444 });
        metrics.entries.Add("aring", new GlyphMetric() { Label = "aring", Count = 500 });
        metrics.entries.Add("Ncommaaccent", new GlyphMetric() { Label = "Ncommaaccent", Count = 667 });
        metrics.entries.Add("lacute", new GlyphMetric() { Label = "lacute", Count = 278 });
        metrics.entries.Add("agrave", new GlyphMetric() { Label = "agrave", Count = 500 });
        metrics.entries.Add("Tcommaaccent", new GlyphMetric() { Label = "Tcommaaccent", Count = 556 });
        metrics.entries.Add("Cacute", new GlyphMetric() { Label = "Cacute", Count = 667 });
        metrics.entries.Add("atilde", new GlyphMetric() { Label = "atilde", Count = 500 });
        metrics.entries.Add("Edotaccent", new GlyphMetric() { Label = "Edotaccent", Count = 611 });
        metrics.entries.Add("scaron", new GlyphMetric() { Label = "scaron", Count = 389 });
        metrics.entries.Add("scedilla", new GlyphMetric() { Label = "scedilla", Count = 389 });
        metrics.entries.Add("iacute", new GlyphMetric() { Label = "iacute", Count = 278 });
        // lozenge at 471 is one of several math symbols that fall outside the 675 group:
        // partialdiff 476, summation 600, Delta 612, radical 453, and greaterequal, lessequal and
        // notequal at 549.
        metrics.entries.Add("lozenge", new GlyphMetric() { Label = "lozenge", Count = 471 });
        metrics.entries.Add("Rcaron", new GlyphMetric() { Label = "Rcaron", Count = 611 });
        metrics.entries.Add("Gcommaaccent", new GlyphMetric() { Label = "Gcommaaccent", Count = 722 });
        metrics.entries.Add("ucircumflex", new GlyphMetric() { Label = "ucircumflex", Count = 500 });
        metrics.entries.Add("acircumflex", new GlyphMetric() { Label = "acircumflex", Count = 500 });
        metrics.entries.Add("Amacron", new GlyphMetric() { Label = "Amacron", Count = 611 });
        metrics.entries.Add("rcaron", new GlyphMetric() { Label = "rcaron", Count = 389 });
        metrics.entries.Add("ccedilla", new GlyphMetric() { Label = "ccedilla", Count = 444 });
        metrics.entries.Add("Zdotaccent", new GlyphMetric() { Label = "Zdotaccent", Count = 556 });
        metrics.entries.Add("Thorn", new GlyphMetric() { Label = "Thorn", Count = 611 });
        metrics.entries.Add("Omacron", new GlyphMetric() { Label = "Omacron", Count = 722 });
        metrics.entries.Add("Racute", new GlyphMetric() { Label = "Racute", Count = 611 });
        metrics.entries.Add("Sacute", new GlyphMetric() { Label = "Sacute", Count = 500 });
        // dcaron at 544 is 44 units wider than d at 500. lcaron and tcaron at 300 exceed l and t
        // at 278, and Lcaron at 611 exceeds L at 556, so a caron form cannot be assumed to take
        // its base letter's width.
        metrics.entries.Add("dcaron", new GlyphMetric() { Label = "dcaron", Count = 544 });
        metrics.entries.Add("Umacron", new GlyphMetric() { Label = "Umacron", Count = 722 });
        metrics.entries.Add("uring", new GlyphMetric() { Label = "uring", Count = 500 });
        // threesuperior is 300, like twosuperior and onesuperior, so superscript digits measure
        // 200 units less than normal digits at 500.
        metrics.entries.Add("threesuperior", new GlyphMetric() { Label = "threesuperior", Count = 300 });
        metrics.entries.Add("Ograve", new GlyphMetric() { Label = "Ograve", Count = 722 });
        metrics.entries.Add("Agrave", new GlyphMetric() { Label = "Agrave", Count = 611 });
        metrics.entries.Add("Abreve", new GlyphMetric() { Label = "Abreve", Count = 611 });
        metrics.entries.Add("multiply", new GlyphMetric() { Label = "multiply", Count = 675 });
        metrics.entries.Add("uacute", new GlyphMetric() { Label = "uacute", Count = 500 });
        metrics.entries.Add("Tcaron", new GlyphMetric() { Label = "Tcaron", Count = 556 });
        metrics.entries.Add("partialdiff", new GlyphMetric() { Label = "partialdiff", Count = 476 });
        metrics.entries.Add("ydieresis", new GlyphMetric() { Label = "ydieresis", Count = 444 });
        metrics.entries.Add("Nacute", new GlyphMetric() { Label = "Nacute", Count = 667 });
        metrics.entries.Add("icircumflex", new GlyphMetric() { Label = "icircumflex", Count = 278 });
        metrics.entries.Add("Ecircumflex", new GlyphMetric() { Label = "Ecircumflex", Count = 611 });
        metrics.entries.Add("adieresis", new GlyphMetric() { Label = "adieresis", Count = 500 });
        metrics.entries.Add("edieresis", new GlyphMetric() { Label = "edieresis", Count = 444 });
        metrics.entries.Add("cacute", new GlyphMetric() { Label = "cacute", Count = 444 });
        metrics.entries.Add("nacute", new GlyphMetric() { Label = "nacute", Count = 500 });
        metrics.entries.Add("umacron", new GlyphMetric() { Label = "umacron", Count = 500 });
        metrics.entries.Add("Ncaron", new GlyphMetric() { Label = "Ncaron", Count = 667 });
        metrics.entries.Add("Iacute", new GlyphMetric() { Label = "Iacute", Count = 333 });
        metrics.entries.Add("plusminus", new GlyphMetric() { Label = "plusminus", Count = 675 });
        // brokenbar matches bar at 275.
        metrics.entries.Add("brokenbar", new GlyphMetric() { Label = "brokenbar", Count = 275 });
        metrics.entries.Add("registered", new GlyphMetric() { Label = "registered", Count = 760 });
        metrics.entries.Add("Gbreve", new GlyphMetric() { Label = "Gbreve", Count = 722 });
        metrics.entries.Add("Idotaccent", new GlyphMetric() { Label = "Idotaccent", Count = 333 });
        metrics.entries.Add("summation", new GlyphMetric() { Label = "summation", Count = 600 });
        metrics.entries.Add("Egrave", new GlyphMetric() { Label = "Egrave", Count = 611 });
        metrics.entries.Add("racute", new GlyphMetric() { Label = "racute", Count = 389 });
        metrics.entries.Add("omacron", new GlyphMetric() { Label = "omacron", Count = 500 });
        metrics.entries.Add("Zacute", new GlyphMetric() { Label = "Zacute", Count = 556 });
        metrics.entries.Add("Zcaron", new GlyphMetric() { Label = "Zcaron", Count = 556 });
        metrics.entries.Add("greaterequal", new GlyphMetric() { Label = "greaterequal", Count = 549 });
        // Eth is 722, the same as D and Dcroat, while eth and dcroat are both 500.
        metrics.entries.Add("Eth", new GlyphMetric() { Label = "Eth", Count = 722 });
        metrics.entries.Add("Ccedilla", new GlyphMetric() { Label = "Ccedilla", Count = 667 });
        metrics.entries.Add("lcommaaccent", new GlyphMetric() { Label = "lcommaaccent", Count = 278 });
        metrics.entries.Add("tcaron", new GlyphMetric() { Label = "tcaron", Count = 300 });
        metrics.entries.Add("eogonek", new GlyphMetric() { Label = "eogonek", Count = 444 });
        metrics.entries.Add("Uogonek", new GlyphMetric() { Label = "Uogonek", Count = 722 });
        metrics.entries.Add("Aacute", new GlyphMetric() { Label = "Aacute", Count = 611 });
        metrics.entries.Add("Adieresis", new GlyphMetric() { Label = "Adieresis", Count = 611 });
        metrics.entries.Add("egrave", new GlyphMetric() { Label = "egrave", Count = 444 });
        metrics.entries.Add("zacute", new GlyphMetric() { Label = "zacute", Count = 389 });
        metrics.entries.Add("iogonek", new GlyphMetric() { Label = "iogonek", Count = 278 });
        metrics.entries.Add("Oacute", new GlyphMetric() { Label = "Oacute", Count = 722 });
        metrics.entries.Add("oacute", new GlyphMetric() { Label = "oacute", Count = 500 });
        metrics.entries.Add("amacron", new GlyphMetric() { Label = "amacron", Count = 500 });
        metrics.entries.Add("sacute", new GlyphMetric() { Label = "sacute", Count = 389 });
        metrics.entries.Add("idieresis", new GlyphMetric() { Label = "idieresis", Count = 278 });
        metrics.entries.Add("Ocircumflex", new GlyphMetric() { Label = "Ocircumflex", Count = 722 });
        metrics.entries.Add("Ugrave", new GlyphMetric() { Label = "Ugrave", Count = 722 });
        // Delta at 612 is one unit wider than the capital letters that sit at 611, such as A and
        // E.
        metrics.entries.Add("Delta", new GlyphMetric() { Label = "Delta", Count = 612 });
        // thorn is 500 and Thorn is 611, another pair that stays separate only because keys are
        // compared with case mattering.
        metrics.entries.Add("thorn", new GlyphMetric() { Label = "thorn", Count = 500 });
        metrics.entries.Add("twosuperior", new GlyphMetric() { Label = "twosuperior", Count = 300 });
        metrics.entries.Add("Odieresis", new GlyphMetric() { Label = "Odieresis", Count = 722 });
        // mu is 500, the same as u.
        metrics.entries.Add("mu", new GlyphMetric() { Label = "mu", Count = 500 });
        metrics.entries.Add("igrave", new GlyphMetric() { Label = "igrave", Count = 278 });
        metrics.entries.Add("ohungarumlaut", new GlyphMetric() { Label = "ohungarumlaut", Count = 500 });
        metrics.entries.Add("Eogonek", new GlyphMetric() { Label = "Eogonek", Count = 611 });
        metrics.entries.Add("dcroat", new GlyphMetric() { Label = "dcroat", Count = 500 });
        // threequarters, onehalf and onequarter all carry 750, so the single-glyph fractions
        // measure the same whichever one is used.
        metrics.entries.Add("threequarters", new GlyphMetric() { Label = "threequarters", Count = 750 });
        metrics.entries.Add("Scedilla", new GlyphMetric() { Label = "Scedilla", Count = 500 });
        metrics.entries.Add("lcaron", new GlyphMetric() { Label = "lcaron", Count = 300 });
        metrics.entries.Add("Kcommaaccent", new GlyphMetric() { Label = "Kcommaaccent", Count = 667 });
        metrics.entries.Add("Lacute", new GlyphMetric() { Label = "Lacute", Count = 556 });
        // trademark at 980 is just short of a full em; only perthousand at 1000 is wider in this
        // run.
        metrics.entries.Add("trademark", new GlyphMetric() { Label = "trademark", Count = 980 });
        metrics.entries.Add("edotaccent", new GlyphMetric() { Label = "edotaccent", Count = 444 });
        metrics.entries.Add("Igrave", new GlyphMetric() { Label = "Igrave", Count = 333 });
        metrics.entries.Add("Imacron", new GlyphMetric() { Label = "Imacron", Count = 333 });
        metrics.entries.Add("Lcaron", new GlyphMetric() { Label = "Lcaron", Count = 611 });
        metrics.entries.Add("onehalf", new GlyphMetric() { Label = "onehalf", Count = 750 });
        metrics.entries.Add("lessequal", new GlyphMetric() { Label = "lessequal", Count = 549 });
        metrics.entries.Add("ocircumflex", new GlyphMetric() { Label = "ocircumflex", Count = 500 });
        metrics.entries.Add("ntilde", new GlyphMetric() { Label = "ntilde", Count = 500 });
        metrics.entries.Add("Uhungarumlaut", new GlyphMetric() { Label = "Uhungarumlaut", Count = 722 });
        metrics.entries.Add("Eacute", new GlyphMetric() { Label = "Eacute", Count = 611 });
        metrics.entries.Add("emacron", new GlyphMetric() { Label = "emacron", Count = 444 });
        metrics.entries.Add("gbreve", new GlyphMetric() { Label = "gbreve", Count = 500 });
        metrics.entries.Add("onequarter", new GlyphMetric() { Label = "onequarter", Count = 750 });
        metrics.entries.Add("Scaron", new GlyphMetric() { Label = "Scaron", Count = 500 });
        metrics.entries.Add("Scommaaccent", new GlyphMetric() { Label = "Scommaaccent", Count = 500 });
        metrics.entries.Add("Ohungarumlaut", new GlyphMetric() { Label = "Ohungarumlaut", Count = 722 });
        // degree is 400, so "90°" measures 500 + 500 + 400 = 1400 units.
        metrics.entries.Add("degree", new GlyphMetric() { Label = "degree", Count = 400 });
        metrics.entries.Add("ograve", new GlyphMetric() { Label = "ograve", Count = 500 });
        metrics.entries.Add("Ccaron", new GlyphMetric() { Label = "Ccaron", Count = 667 });
        metrics.entries.Add("ugrave", new GlyphMetric() { Label = "ugrave", Count = 500 });
        metrics.entries.Add("radical", new GlyphMetric() { Label = "radical", Count = 453 });
        metrics.entries.Add("Dcaron", new GlyphMetric() { Label = "Dcaron", Count = 722 });
        metrics.entries.Add("rcommaaccent", new GlyphMetric() { Label = "rcommaaccent", Count = 389 });
        metrics.entries.Add("Ntilde", new GlyphMetric() { Label = "Ntilde", Count = 667 });
        metrics.entries.Add("otilde", new GlyphMetric() { Label = "otilde", Count = 500 });
        metrics.entries.Add("Rcommaaccent", new GlyphMetric() { Label = "Rcommaaccent", Count = 611 });
        metrics.entries.Add("Lcommaaccent", new GlyphMetric() { Label = "Lcommaaccent", Count = 556 });
        metrics.entries.Add("Atilde", new GlyphMetric() { Label = "Atilde", Count = 611 });
        metrics.entries.Add("Aogonek", new GlyphMetric() { Label = "Aogonek", Count = 611 });
        metrics.entries.Add("Aring", new GlyphMetric() { Label = "Aring", Count = 611 });
        metrics.entries.Add("Otilde", new GlyphMetric() { Label = "Otilde", Count = 722 });
        metrics.entries.Add("zdotaccent", new GlyphMetric() { Label = "zdotaccent", Count = 389 });
        metrics.entries.Add("Ecaron", new GlyphMetric() { Label = "Ecaron", Count = 611 });
        metrics.entries.Add("Iogonek", new GlyphMetric() { Label = "Iogonek", Count = 333 });
        metrics.entries.Add("kcommaaccent", new GlyphMetric() { Label = "kcommaaccent", Count = 444 });
        // minus at 675 is wider than hyphen at 333, so which of the two names a minus sign maps to
        // changes a number's measured width by 342 units.
        metrics.entries.Add("minus", new GlyphMetric() { Label = "minus", Count = 675 });
        metrics.entries.Add("Icircumflex", new GlyphMetric() { Label = "Icircumflex", Count = 333 });
        metrics.entries.Add("ncaron", new GlyphMetric() { Label = "ncaron", Count = 500 });
        metrics.entries.Add("tcommaaccent", new GlyphMetric() { Label = "tcommaaccent", Count = 278 });
        metrics.entries.Add("logicalnot", new GlyphMetric() { Label = "logicalnot", Count = 675 });
        metrics.entries.Add("odieresis", new GlyphMetric() { Label = "odieresis", Count = 500 });
        metrics.entries.Add("udieresis", new GlyphMetric() { Label = "udieresis", Count = 500 });
        metrics.entries.Add("notequal", new GlyphMetric() { Label = "notequal", Count = 549 });
        metrics.entries.Add("gcommaaccent", new GlyphMetric() { Label = "gcommaaccent", Count = 500 });
        metrics.entries.Add("eth", new GlyphMetric() { Label = "eth", Count = 500 });
        metrics.entries.Add("zcaron", new GlyphMetric() { Label = "zcaron", Count = 389 });
        metrics.entries.Add("ncommaaccent", new GlyphMetric() { Label = "ncommaaccent", Count = 500 });
        metrics.entries.Add("onesuperior", new GlyphMetric() { Label = "onesuperior", Count = 300 });
        metrics.entries.Add("imacron", new GlyphMetric() { Label = "imacron", Count = 278 });
        // Euro is added last at 500, the same as the other currency signs cent, sterling, yen and
        // dollar.
        metrics.entries.Add("Euro", new GlyphMetric() { Label = "Euro", Count = 500 });
        // The table is complete only once every Add above has run. A glyph name not added in this
        // method has no entry in the returned object, and how such a name is measured depends on
        // the code that reads entries.
        return metrics;
    }
}
