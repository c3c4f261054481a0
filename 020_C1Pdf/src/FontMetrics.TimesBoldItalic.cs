internal partial class FontMetrics
{
    /// <summary>
    /// Builds a new FontMetrics for the bold italic Times face and returns it. Each call allocates
    /// a fresh object and runs every Add again; nothing is cached. Only name and entries are filled
    /// here, so any other state comes from the constructor. Entries are added right after
    /// construction, so the code relies on entries already existing once the object is built. In
    /// every call below, the key passed to Add is the same text as the GlyphMetric's Label, so a
    /// name lookup and the returned Label agree.
    /// </summary>
    private static FontMetrics CreateTimesBoldItalic()
    {
        // optimized representation only including character names and widths
        FontMetrics AFM = new FontMetrics();
        // The name is assigned before any glyph is added, but the table does not depend on that
        // order. Editing this string changes the font name every later reader of name sees,
        // including the hyphen between the family and the style.
        AFM.name = "Times-BoldItalic";
        // This first block runs through asciitilde in printable ASCII order, codes 32 to 126, one
        // glyph name per code. Under the AFM convention the widths are thousandths of the font
        // size, so at 12 pt this space would span 250 × 12 / 1000 = 3 pt.
        AFM.entries.Add("space", new GlyphMetric { Label = "space", Count = 250 });
        AFM.entries.Add("exclam", new GlyphMetric { Label = "exclam", Count = 389 });
        AFM.entries.Add("quotedbl", new GlyphMetric { Label = "quotedbl", Count = 555 });
        // The quote characters use different names and widths. quotedbl is 555, while the curly
        // quotedblleft and quotedblright further down are 500. Swapping one for the other changes
        // a measured line by 55 units per mark.
        AFM.entries.Add("numbersign", new GlyphMetric { Label = "numbersign", Count = 500 });
        AFM.entries.Add("dollar", new GlyphMetric { Label = "dollar", Count = 500 });
        AFM.entries.Add("percent", new GlyphMetric { Label = "percent", Count = 833 });
        AFM.entries.Add("ampersand", new GlyphMetric { Label = "ampersand", Count = 778 });
        // quoteright sits where ASCII has the apostrophe, and quoteleft (below, after underscore)
        // sits where ASCII has the grave accent. This follows the AFM standard encoding rather
        // than the straight-quote reading. The straight apostrophe appears later as quotesingle,
        // at 278 rather than 333.
        AFM.entries.Add("quoteright", new GlyphMetric { Label = "quoteright", Count = 333 });
        AFM.entries.Add("parenleft", new GlyphMetric { Label = "parenleft", Count = 333 });
        AFM.entries.Add("parenright", new GlyphMetric { Label = "parenright", Count = 333 });
        AFM.entries.Add("asterisk", new GlyphMetric { Label = "asterisk", Count = 500 });
        // plus shares 570 with less, equal, greater, asciicircum, asciitilde, multiply, divide and
        // plusminus, so these operators take equal room. minus is not in that group.
        AFM.entries.Add("plus", new GlyphMetric { Label = "plus", Count = 570 });
        // comma and period match the space at 250, as do periodcentered and commaaccent further
        // down. A string such as "1, 2" therefore measures 500 + 250 + 250 + 500 = 1500 units.
        AFM.entries.Add("comma", new GlyphMetric { Label = "comma", Count = 250 });
        AFM.entries.Add("hyphen", new GlyphMetric { Label = "hyphen", Count = 333 });
        AFM.entries.Add("period", new GlyphMetric { Label = "period", Count = 250 });
        AFM.entries.Add("slash", new GlyphMetric { Label = "slash", Count = 278 });
        // All ten digits carry 500, so a run of figures measures by its length alone. For example,
        // "1234" is 4 × 500 = 2000 units, or 20 pt at a 10 pt size. Changing one digit's width
        // would make columns of numbers measure unevenly.
        AFM.entries.Add("zero", new GlyphMetric { Label = "zero", Count = 500 });
        AFM.entries.Add("one", new GlyphMetric { Label = "one", Count = 500 });
        AFM.entries.Add("two", new GlyphMetric { Label = "two", Count = 500 });
        AFM.entries.Add("three", new GlyphMetric { Label = "three", Count = 500 });
        AFM.entries.Add("four", new GlyphMetric { Label = "four", Count = 500 });
        AFM.entries.Add("five", new GlyphMetric { Label = "five", Count = 500 });
        AFM.entries.Add("six", new GlyphMetric { Label = "six", Count = 500 });
        AFM.entries.Add("seven", new GlyphMetric { Label = "seven", Count = 500 });
        AFM.entries.Add("eight", new GlyphMetric { Label = "eight", Count = 500 });
        AFM.entries.Add("nine", new GlyphMetric { Label = "nine", Count = 500 });
        // colon and semicolon are 333, wider than the period and comma at 250, even though those
        // marks look like their lower halves.
        AFM.entries.Add("colon", new GlyphMetric { Label = "colon", Count = 333 });
        AFM.entries.Add("semicolon", new GlyphMetric { Label = "semicolon", Count = 333 });
        AFM.entries.Add("less", new GlyphMetric { Label = "less", Count = 570 });
        AFM.entries.Add("equal", new GlyphMetric { Label = "equal", Count = 570 });
        AFM.entries.Add("greater", new GlyphMetric { Label = "greater", Count = 570 });
        AFM.entries.Add("question", new GlyphMetric { Label = "question", Count = 500 });
        AFM.entries.Add("at", new GlyphMetric { Label = "at", Count = 832 });
        AFM.entries.Add("A", new GlyphMetric { Label = "A", Count = 667 });
        AFM.entries.Add("B", new GlyphMetric { Label = "B", Count = 667 });
        AFM.entries.Add("C", new GlyphMetric { Label = "C", Count = 667 });
        AFM.entries.Add("D", new GlyphMetric { Label = "D", Count = 722 });
        AFM.entries.Add("E", new GlyphMetric { Label = "E", Count = 667 });
        AFM.entries.Add("F", new GlyphMetric { Label = "F", Count = 667 });
        AFM.entries.Add("G", new GlyphMetric { Label = "G", Count = 722 });
        AFM.entries.Add("H", new GlyphMetric { Label = "H", Count = 778 });
        AFM.entries.Add("I", new GlyphMetric { Label = "I", Count = 389 });
        AFM.entries.Add("J", new GlyphMetric { Label = "J", Count = 500 });
        AFM.entries.Add("K", new GlyphMetric { Label = "K", Count = 667 });
        AFM.entries.Add("L", new GlyphMetric { Label = "L", Count = 611 });
        AFM.entries.Add("M", new GlyphMetric { Label = "M", Count = 889 });
        AFM.entries.Add("N", new GlyphMetric { Label = "N", Count = 722 });
        AFM.entries.Add("O", new GlyphMetric { Label = "O", Count = 722 });
        AFM.entries.Add("P", new GlyphMetric { Label = "P", Count = 611 });
        AFM.entries.Add("Q", new GlyphMetric { Label = "Q", Count = 722 });
        AFM.entries.Add("R", new GlyphMetric { Label = "R", Count = 667 });
        AFM.entries.Add("S", new GlyphMetric { Label = "S", Count = 556 });
        AFM.entries.Add("T", new GlyphMetric { Label = "T", Count = 611 });
        AFM.entries.Add("U", new GlyphMetric { Label = "U", Count = 722 });
        AFM.entries.Add("V", new GlyphMetric { Label = "V", Count = 667 });
        AFM.entries.Add("W", new GlyphMetric { Label = "W", Count = 889 });
        AFM.entries.Add("X", new GlyphMetric { Label = "X", Count = 667 });
        AFM.entries.Add("Y", new GlyphMetric { Label = "Y", Count = 611 });
        AFM.entries.Add("Z", new GlyphMetric { Label = "Z", Count = 611 });
        // bracketleft and bracketright match the parentheses at 333, and backslash matches slash
        // at 278.
        AFM.entries.Add("bracketleft", new GlyphMetric { Label = "bracketleft", Count = 333 });
        AFM.entries.Add("backslash", new GlyphMetric { Label = "backslash", Count = 278 });
        AFM.entries.Add("bracketright", new GlyphMetric { Label = "bracketright", Count = 333 });
        AFM.entries.Add("asciicircum", new GlyphMetric { Label = "asciicircum", Count = 570 });
        AFM.entries.Add("underscore", new GlyphMetric { Label = "underscore", Count = 500 });
        AFM.entries.Add("quoteleft", new GlyphMetric { Label = "quoteleft", Count = 333 });
        // Lowercase letters run a to z. i, j, l and t are the narrowest at 278, and m is the
        // widest at 778. For example, "mint" = 778 + 278 + 556 + 278 = 1890 units.
        AFM.entries.Add("a", new GlyphMetric { Label = "a", Count = 500 });
        AFM.entries.Add("b", new GlyphMetric { Label = "b", Count = 500 });
        AFM.entries.Add("c", new GlyphMetric { Label = "c", Count = 444 });
        AFM.entries.Add("d", new GlyphMetric { Label = "d", Count = 500 });
        AFM.entries.Add("e", new GlyphMetric { Label = "e", Count = 444 });
        AFM.entries.Add("f", new GlyphMetric { Label = "f", Count = 333 });
        AFM.entries.Add("g", new GlyphMetric { Label = "g", Count = 500 });
        AFM.entries.Add("h", new GlyphMetric { Label = "h", Count = 556 });
        AFM.entries.Add("i", new GlyphMetric { Label = "i", Count = 278 });
        AFM.entries.Add("j", new GlyphMetric { Label = "j", Count = 278 });
        AFM.entries.Add("k", new GlyphMetric { Label = "k", Count = 500 });
        AFM.entries.Add("l", new GlyphMetric { Label = "l", Count = 278 });
        AFM.entries.Add("m", new GlyphMetric { Label = "m", Count = 778 });
        AFM.entries.Add("n", new GlyphMetric { Label = "n", Count = 556 });
        AFM.entries.Add("o", new GlyphMetric { Label = "o", Count = 500 });
        AFM.entries.Add("p", new GlyphMetric { Label = "p", Count = 500 });
        AFM.entries.Add("q", new GlyphMetric { Label = "q", Count = 500 });
        // r and s share 389, as does z. v and y are 444 while w is 667, so these neighbouring
        // letters differ.
        AFM.entries.Add("r", new GlyphMetric { Label = "r", Count = 389 });
        AFM.entries.Add("s", new GlyphMetric { Label = "s", Count = 389 });
        AFM.entries.Add("t", new GlyphMetric { Label = "t", Count = 278 });
        AFM.entries.Add("u", new GlyphMetric { Label = "u", Count = 556 });
        AFM.entries.Add("v", new GlyphMetric { Label = "v", Count = 444 });
        AFM.entries.Add("w", new GlyphMetric { Label = "w", Count = 667 });
        AFM.entries.Add("x", new GlyphMetric { Label = "x", Count = 500 });
        AFM.entries.Add("y", new GlyphMetric { Label = "y", Count = 444 });
        AFM.entries.Add("z", new GlyphMetric { Label = "z", Count = 389 });
        // The braces are 348, not the 333 used for the parentheses and square brackets.
        AFM.entries.Add("braceleft", new GlyphMetric { Label = "braceleft", Count = 348 });
        // bar is 220 and brokenbar further down repeats it. Only fraction, at 167, is narrower
        // anywhere in the table.
        AFM.entries.Add("bar", new GlyphMetric { Label = "bar", Count = 220 });
        AFM.entries.Add("braceright", new GlyphMetric { Label = "braceright", Count = 348 });
        AFM.entries.Add("asciitilde", new GlyphMetric { Label = "asciitilde", Count = 570 });
        // From exclamdown on, the names leave ASCII and follow the upper half of the AFM standard
        // encoding, in that order, through germandbls. exclamdown matches exclam at 389, and
        // questiondown later matches question at 500.
        AFM.entries.Add("exclamdown", new GlyphMetric { Label = "exclamdown", Count = 389 });
        AFM.entries.Add("cent", new GlyphMetric { Label = "cent", Count = 500 });
        AFM.entries.Add("sterling", new GlyphMetric { Label = "sterling", Count = 500 });
        // fraction, at 167, is the narrowest width in the table, far below slash at 278, although
        // both are slanted strokes.
        AFM.entries.Add("fraction", new GlyphMetric { Label = "fraction", Count = 167 });
        AFM.entries.Add("yen", new GlyphMetric { Label = "yen", Count = 500 });
        AFM.entries.Add("florin", new GlyphMetric { Label = "florin", Count = 500 });
        AFM.entries.Add("section", new GlyphMetric { Label = "section", Count = 500 });
        AFM.entries.Add("currency", new GlyphMetric { Label = "currency", Count = 500 });
        // quotesingle, the straight apostrophe, is 278, narrower than the 333 used for quoteright
        // and quoteleft.
        AFM.entries.Add("quotesingle", new GlyphMetric { Label = "quotesingle", Count = 278 });
        AFM.entries.Add("quotedblleft", new GlyphMetric { Label = "quotedblleft", Count = 500 });
        AFM.entries.Add("guillemotleft", new GlyphMetric { Label = "guillemotleft", Count = 500 });
        AFM.entries.Add("guilsinglleft", new GlyphMetric { Label = "guilsinglleft", Count = 333 });
        AFM.entries.Add("guilsinglright", new GlyphMetric { Label = "guilsinglright", Count = 333 });
        // The fi and fl ligatures are 556 each. Measuring "fi" as the ligature instead of f + i
        // gives 556 against 333 + 278 = 611, so the two ways of measuring the same word differ by
        // 55 units.
        AFM.entries.Add("fi", new GlyphMetric { Label = "fi", Count = 556 });
        AFM.entries.Add("fl", new GlyphMetric { Label = "fl", Count = 556 });
        // endash at 500 equals one digit, and emdash further down at 1000 is exactly two endashes.
        AFM.entries.Add("endash", new GlyphMetric { Label = "endash", Count = 500 });
        AFM.entries.Add("dagger", new GlyphMetric { Label = "dagger", Count = 500 });
        AFM.entries.Add("daggerdbl", new GlyphMetric { Label = "daggerdbl", Count = 500 });
        AFM.entries.Add("periodcentered", new GlyphMetric { Label = "periodcentered", Count = 250 });
        AFM.entries.Add("paragraph", new GlyphMetric { Label = "paragraph", Count = 500 });
        // bullet is 350, a value no other glyph in the table uses, so it cannot stand in for
        // periodcentered (250) when measuring.
        AFM.entries.Add("bullet", new GlyphMetric { Label = "bullet", Count = 350 });
        AFM.entries.Add("quotesinglbase", new GlyphMetric { Label = "quotesinglbase", Count = 333 });
        AFM.entries.Add("quotedblbase", new GlyphMetric { Label = "quotedblbase", Count = 500 });
        AFM.entries.Add("quotedblright", new GlyphMetric { Label = "quotedblright", Count = 500 });
        AFM.entries.Add("guillemotright", new GlyphMetric { Label = "guillemotright", Count = 500 });
        // ellipsis is 1000, while three separate periods total 3 × 250 = 750. Typed dots and the
        // single ellipsis glyph therefore differ by 250 units. perthousand is also 1000.
        AFM.entries.Add("ellipsis", new GlyphMetric { Label = "ellipsis", Count = 1000 });
        AFM.entries.Add("perthousand", new GlyphMetric { Label = "perthousand", Count = 1000 });
        AFM.entries.Add("questiondown", new GlyphMetric { Label = "questiondown", Count = 500 });
        // Each of the thirteen spacing accents, grave through caron, is 333. These entries measure
        // the accent standing alone; the accented letters added later carry their own widths.
        AFM.entries.Add("grave", new GlyphMetric { Label = "grave", Count = 333 });
        AFM.entries.Add("acute", new GlyphMetric { Label = "acute", Count = 333 });
        AFM.entries.Add("circumflex", new GlyphMetric { Label = "circumflex", Count = 333 });
        AFM.entries.Add("tilde", new GlyphMetric { Label = "tilde", Count = 333 });
        AFM.entries.Add("macron", new GlyphMetric { Label = "macron", Count = 333 });
        AFM.entries.Add("breve", new GlyphMetric { Label = "breve", Count = 333 });
        AFM.entries.Add("dotaccent", new GlyphMetric { Label = "dotaccent", Count = 333 });
        AFM.entries.Add("dieresis", new GlyphMetric { Label = "dieresis", Count = 333 });
        AFM.entries.Add("ring", new GlyphMetric { Label = "ring", Count = 333 });
        AFM.entries.Add("cedilla", new GlyphMetric { Label = "cedilla", Count = 333 });
        AFM.entries.Add("hungarumlaut", new GlyphMetric { Label = "hungarumlaut", Count = 333 });
        AFM.entries.Add("ogonek", new GlyphMetric { Label = "ogonek", Count = 333 });
        AFM.entries.Add("caron", new GlyphMetric { Label = "caron", Count = 333 });
        AFM.entries.Add("emdash", new GlyphMetric { Label = "emdash", Count = 1000 });
        // AE and OE are 944, well below A + E = 667 + 667 = 1334. Their lowercase forms ae and oe
        // are both 722.
        AFM.entries.Add("AE", new GlyphMetric { Label = "AE", Count = 944 });
        AFM.entries.Add("ordfeminine", new GlyphMetric { Label = "ordfeminine", Count = 266 });
        AFM.entries.Add("Lslash", new GlyphMetric { Label = "Lslash", Count = 611 });
        AFM.entries.Add("Oslash", new GlyphMetric { Label = "Oslash", Count = 722 });
        AFM.entries.Add("OE", new GlyphMetric { Label = "OE", Count = 944 });
        AFM.entries.Add("ordmasculine", new GlyphMetric { Label = "ordmasculine", Count = 300 });
        AFM.entries.Add("ae", new GlyphMetric { Label = "ae", Count = 722 });
        // dotlessi matches i at 278, lslash matches l at 278, and oslash matches o at 500. Each of
        // these stroked or dotless forms keeps the width of its base letter.
        AFM.entries.Add("dotlessi", new GlyphMetric { Label = "dotlessi", Count = 278 });
        AFM.entries.Add("lslash", new GlyphMetric { Label = "lslash", Count = 278 });
        AFM.entries.Add("oslash", new GlyphMetric { Label = "oslash", Count = 500 });
        AFM.entries.Add("oe", new GlyphMetric { Label = "oe", Count = 722 });
        AFM.entries.Add("germandbls", new GlyphMetric { Label = "germandbls", Count = 500 });
        AFM.entries.Add("Idieresis", new GlyphMetric { Label = "Idieresis", Count = 389 });
        AFM.entries.Add("eacute", new GlyphMetric { Label = "eacute", Count = 444 });
        AFM.entries.Add("abreve", new GlyphMetric { Label = "abreve", Count = 500 });
        AFM.entries.Add("uhungarumlaut", new GlyphMetric { Label = "uhungarumlaut", Count = 556 });
        AFM.entries.Add("ecaron", new GlyphMetric { Label = "ecaron", Count = 444 });
        AFM.entries.Add("Ydieresis", new GlyphMetric { Label = "Ydieresis", Count = 611 });
        // divide joins the 570 operator group with plus and multiply, so "6÷3" and "6×3" measure
        // 500 + 570 + 500 = 1570 units each.
        AFM.entries.Add("divide", new GlyphMetric { Label = "divide", Count = 570 });
        AFM.entries.Add("Yacute", new GlyphMetric { Label = "Yacute", Count = 611 });
        AFM.entries.Add("Acircumflex", new GlyphMetric { Label = "Acircumflex", Count = 667 });
        AFM.entries.Add("aacute", new GlyphMetric { Label = "aacute", Count = 500 });
        AFM.entries.Add("Ucircumflex", new GlyphMetric { Label = "Ucircumflex", Count = 722 });
        AFM.entries.Add("yacute", new GlyphMetric { Label = "yacute", Count = 444 });
        AFM.entries.Add("scommaaccent", new GlyphMetric { Label = "scommaaccent", Count = 389 });
        AFM.entries.Add("ecircumflex", new GlyphMetric { Label = "ecircumflex", Count = 444 });
        AFM.entries.Add("Uring", new GlyphMetric { Label = "Uring", Count = 722 });
        AFM.entries.Add("Udieresis", new GlyphMetric { Label = "Udieresis", Count = 722 });
        AFM.entries.Add("aogonek", new GlyphMetric { Label = "aogonek", Count = 500 });
        AFM.entries.Add("Uacute", new GlyphMetric { Label = "Uacute", Count = 722 });
        AFM.entries.Add("uogonek", new GlyphMetric { Label = "uogonek", Count = 556 });
        AFM.entries.Add("Edieresis", new GlyphMetric { Label = "Edieresis", Count = 667 });
        AFM.entries.Add("Dcroat", new GlyphMetric { Label = "Dcroat", Count = 722 });
        // commaaccent is 250, the same as comma, though it names the accent form rather than the
        // punctuation mark.
        AFM.entries.Add("commaaccent", new GlyphMetric { Label = "commaaccent", Count = 250 });
        AFM.entries.Add("copyright", new GlyphMetric { Label = "copyright", Count = 747 });
        AFM.entries.Add("Emacron", new GlyphMetric { Label = "Emacron", Count = 667 });
        AFM.entries.Add("ccaron", new GlyphMetric { Label = "ccaron", Count = 444 });
        AFM.entries.Add("aring", new GlyphMetric { Label = "aring", Count = 500 });
        AFM.entries.Add("Ncommaaccent", new GlyphMetric { Label = "Ncommaaccent", Count = 722 });
        AFM.entries.Add("lacute", new GlyphMetric { Label = "lacute", Count = 278 });
        AFM.entries.Add("agrave", new GlyphMetric { Label = "agrave", Count = 500 });
        AFM.entries.Add("Tcommaaccent", new GlyphMetric { Label = "Tcommaaccent", Count = 611 });
        AFM.entries.Add("Cacute", new GlyphMetric { Label = "Cacute", Count = 667 });
        AFM.entries.Add("atilde", new GlyphMetric { Label = "atilde", Count = 500 });
        AFM.entries.Add("Edotaccent", new GlyphMetric { Label = "Edotaccent", Count = 667 });
        AFM.entries.Add("scaron", new GlyphMetric { Label = "scaron", Count = 389 });
        AFM.entries.Add("scedilla", new GlyphMetric { Label = "scedilla", Count = 389 });
        AFM.entries.Add("iacute", new GlyphMetric { Label = "iacute", Count = 278 });
        // The math symbols in this stretch use their own widths rather than the 570 operator
        // value. lozenge and partialdiff are 494. lessequal, greaterequal, notequal and radical
        // are 549. summation is 600 and Delta is 612.
        AFM.entries.Add("lozenge", new GlyphMetric { Label = "lozenge", Count = 494 });
        AFM.entries.Add("Rcaron", new GlyphMetric { Label = "Rcaron", Count = 667 });
        AFM.entries.Add("Gcommaaccent", new GlyphMetric { Label = "Gcommaaccent", Count = 722 });
        AFM.entries.Add("ucircumflex", new GlyphMetric { Label = "ucircumflex", Count = 556 });
        AFM.entries.Add("acircumflex", new GlyphMetric { Label = "acircumflex", Count = 500 });
        AFM.entries.Add("Amacron", new GlyphMetric { Label = "Amacron", Count = 667 });
        AFM.entries.Add("rcaron", new GlyphMetric { Label = "rcaron", Count = 389 });
        AFM.entries.Add("ccedilla", new GlyphMetric { Label = "ccedilla", Count = 444 });
        AFM.entries.Add("Zdotaccent", new GlyphMetric { Label = "Zdotaccent", Count = 611 });
        AFM.entries.Add("Thorn", new GlyphMetric { Label = "Thorn", Count = 611 });
        AFM.entries.Add("Omacron", new GlyphMetric { Label = "Omacron", Count = 722 });
        AFM.entries.Add("Racute", new GlyphMetric { Label = "Racute", Count = 667 });
        AFM.entries.Add("Sacute", new GlyphMetric { Label = "Sacute", Count = 556 });
        // dcaron breaks the base-width rule: it is 608 against 500 for d and for dcroat. The caron
        // on a tall letter widens it, and lcaron (382 vs 278) and tcaron (366 vs 278) do the same.
        // ecaron, ncaron and rcaron keep their base widths of 444, 556 and 389.
        AFM.entries.Add("dcaron", new GlyphMetric { Label = "dcaron", Count = 608 });
        AFM.entries.Add("Umacron", new GlyphMetric { Label = "Umacron", Count = 722 });
        AFM.entries.Add("uring", new GlyphMetric { Label = "uring", Count = 556 });
        // threesuperior, twosuperior and onesuperior are each 300. The built fractions onehalf,
        // onequarter and threequarters are each 750, which is 450 more than a superior figure.
        AFM.entries.Add("threesuperior", new GlyphMetric { Label = "threesuperior", Count = 300 });
        AFM.entries.Add("Ograve", new GlyphMetric { Label = "Ograve", Count = 722 });
        AFM.entries.Add("Agrave", new GlyphMetric { Label = "Agrave", Count = 667 });
        AFM.entries.Add("Abreve", new GlyphMetric { Label = "Abreve", Count = 667 });
        AFM.entries.Add("multiply", new GlyphMetric { Label = "multiply", Count = 570 });
        AFM.entries.Add("uacute", new GlyphMetric { Label = "uacute", Count = 556 });
        AFM.entries.Add("Tcaron", new GlyphMetric { Label = "Tcaron", Count = 611 });
        AFM.entries.Add("partialdiff", new GlyphMetric { Label = "partialdiff", Count = 494 });
        AFM.entries.Add("ydieresis", new GlyphMetric { Label = "ydieresis", Count = 444 });
        AFM.entries.Add("Nacute", new GlyphMetric { Label = "Nacute", Count = 722 });
        AFM.entries.Add("icircumflex", new GlyphMetric { Label = "icircumflex", Count = 278 });
        AFM.entries.Add("Ecircumflex", new GlyphMetric { Label = "Ecircumflex", Count = 667 });
        AFM.entries.Add("adieresis", new GlyphMetric { Label = "adieresis", Count = 500 });
        AFM.entries.Add("edieresis", new GlyphMetric { Label = "edieresis", Count = 444 });
        AFM.entries.Add("cacute", new GlyphMetric { Label = "cacute", Count = 444 });
        AFM.entries.Add("nacute", new GlyphMetric { Label = "nacute", Count = 556 });
        AFM.entries.Add("umacron", new GlyphMetric { Label = "umacron", Count = 556 });
        AFM.entries.Add("Ncaron", new GlyphMetric { Label = "Ncaron", Count = 722 });
        AFM.entries.Add("Iacute", new GlyphMetric { Label = "Iacute", Count = 389 });
        AFM.entries.Add("plusminus", new GlyphMetric { Label = "plusminus", Count = 570 });
        AFM.entries.Add("brokenbar", new GlyphMetric { Label = "brokenbar", Count = 220 });
        AFM.entries.Add("registered", new GlyphMetric { Label = "registered", Count = 747 });
        AFM.entries.Add("Gbreve", new GlyphMetric { Label = "Gbreve", Count = 722 });
        AFM.entries.Add("Idotaccent", new GlyphMetric { Label = "Idotaccent", Count = 389 });
        // summation at 600 is 12 units narrower than Delta at 612 and sits near the 611 of
        // capitals such as P and T.
        AFM.entries.Add("summation", new GlyphMetric { Label = "summation", Count = 600 });
        AFM.entries.Add("Egrave", new GlyphMetric { Label = "Egrave", Count = 667 });
        AFM.entries.Add("racute", new GlyphMetric { Label = "racute", Count = 389 });
        AFM.entries.Add("omacron", new GlyphMetric { Label = "omacron", Count = 500 });
        AFM.entries.Add("Zacute", new GlyphMetric { Label = "Zacute", Count = 611 });
        AFM.entries.Add("Zcaron", new GlyphMetric { Label = "Zcaron", Count = 611 });
        AFM.entries.Add("greaterequal", new GlyphMetric { Label = "greaterequal", Count = 549 });
        AFM.entries.Add("Eth", new GlyphMetric { Label = "Eth", Count = 722 });
        AFM.entries.Add("Ccedilla", new GlyphMetric { Label = "Ccedilla", Count = 667 });
        AFM.entries.Add("lcommaaccent", new GlyphMetric { Label = "lcommaaccent", Count = 278 });
        // tcaron is 366 while tcommaaccent is 278. Of the accented t forms here, only the caron
        // form is wider than t.
        AFM.entries.Add("tcaron", new GlyphMetric { Label = "tcaron", Count = 366 });
        AFM.entries.Add("eogonek", new GlyphMetric { Label = "eogonek", Count = 444 });
        AFM.entries.Add("Uogonek", new GlyphMetric { Label = "Uogonek", Count = 722 });
        AFM.entries.Add("Aacute", new GlyphMetric { Label = "Aacute", Count = 667 });
        AFM.entries.Add("Adieresis", new GlyphMetric { Label = "Adieresis", Count = 667 });
        AFM.entries.Add("egrave", new GlyphMetric { Label = "egrave", Count = 444 });
        AFM.entries.Add("zacute", new GlyphMetric { Label = "zacute", Count = 389 });
        AFM.entries.Add("iogonek", new GlyphMetric { Label = "iogonek", Count = 278 });
        AFM.entries.Add("Oacute", new GlyphMetric { Label = "Oacute", Count = 722 });
        AFM.entries.Add("oacute", new GlyphMetric { Label = "oacute", Count = 500 });
        AFM.entries.Add("amacron", new GlyphMetric { Label = "amacron", Count = 500 });
        AFM.entries.Add("sacute", new GlyphMetric { Label = "sacute", Count = 389 });
        AFM.entries.Add("idieresis", new GlyphMetric { Label = "idieresis", Count = 278 });
        AFM.entries.Add("Ocircumflex", new GlyphMetric { Label = "Ocircumflex", Count = 722 });
        AFM.entries.Add("Ugrave", new GlyphMetric { Label = "Ugrave", Count = 722 });
        AFM.entries.Add("Delta", new GlyphMetric { Label = "Delta", Count = 612 });
        AFM.entries.Add("thorn", new GlyphMetric { Label = "thorn", Count = 500 });
        AFM.entries.Add("twosuperior", new GlyphMetric { Label = "twosuperior", Count = 300 });
        AFM.entries.Add("Odieresis", new GlyphMetric { Label = "Odieresis", Count = 722 });
        // mu is 576, 20 units wider than u at 556, so it is not a copy of the u width.
        AFM.entries.Add("mu", new GlyphMetric { Label = "mu", Count = 576 });
        AFM.entries.Add("igrave", new GlyphMetric { Label = "igrave", Count = 278 });
        AFM.entries.Add("ohungarumlaut", new GlyphMetric { Label = "ohungarumlaut", Count = 500 });
        AFM.entries.Add("Eogonek", new GlyphMetric { Label = "Eogonek", Count = 667 });
        AFM.entries.Add("dcroat", new GlyphMetric { Label = "dcroat", Count = 500 });
        AFM.entries.Add("threequarters", new GlyphMetric { Label = "threequarters", Count = 750 });
        AFM.entries.Add("Scedilla", new GlyphMetric { Label = "Scedilla", Count = 556 });
        // lcaron is 382 while lacute, lcommaaccent and lslash stay at 278, so the caron is again
        // the accent that widens an ascender letter.
        AFM.entries.Add("lcaron", new GlyphMetric { Label = "lcaron", Count = 382 });
        AFM.entries.Add("Kcommaaccent", new GlyphMetric { Label = "Kcommaaccent", Count = 667 });
        AFM.entries.Add("Lacute", new GlyphMetric { Label = "Lacute", Count = 611 });
        AFM.entries.Add("trademark", new GlyphMetric { Label = "trademark", Count = 1000 });
        AFM.entries.Add("edotaccent", new GlyphMetric { Label = "edotaccent", Count = 444 });
        AFM.entries.Add("Igrave", new GlyphMetric { Label = "Igrave", Count = 389 });
        AFM.entries.Add("Imacron", new GlyphMetric { Label = "Imacron", Count = 389 });
        AFM.entries.Add("Lcaron", new GlyphMetric { Label = "Lcaron", Count = 611 });
        AFM.entries.Add("onehalf", new GlyphMetric { Label = "onehalf", Count = 750 });
        AFM.entries.Add("lessequal", new GlyphMetric { Label = "lessequal", Count = 549 });
        AFM.entries.Add("ocircumflex", new GlyphMetric { Label = "ocircumflex", Count = 500 });
        AFM.entries.Add("ntilde", new GlyphMetric { Label = "ntilde", Count = 556 });
        AFM.entries.Add("Uhungarumlaut", new GlyphMetric { Label = "Uhungarumlaut", Count = 722 });
        AFM.entries.Add("Eacute", new GlyphMetric { Label = "Eacute", Count = 667 });
        AFM.entries.Add("emacron", new GlyphMetric { Label = "emacron", Count = 444 });
        AFM.entries.Add("gbreve", new GlyphMetric { Label = "gbreve", Count = 500 });
        AFM.entries.Add("onequarter", new GlyphMetric { Label = "onequarter", Count = 750 });
        AFM.entries.Add("Scaron", new GlyphMetric { Label = "Scaron", Count = 556 });
        AFM.entries.Add("Scommaaccent", new GlyphMetric { Label = "Scommaaccent", Count = 556 });
        AFM.entries.Add("Ohungarumlaut", new GlyphMetric { Label = "Ohungarumlaut", Count = 722 });
        // degree is 400, a value no other glyph in the table uses.
        AFM.entries.Add("degree", new GlyphMetric { Label = "degree", Count = 400 });
        AFM.entries.Add("ograve", new GlyphMetric { Label = "ograve", Count = 500 });
        AFM.entries.Add("Ccaron", new GlyphMetric { Label = "Ccaron", Count = 667 });
        AFM.entries.Add("ugrave", new GlyphMetric { Label = "ugrave", Count = 556 });
        AFM.entries.Add("radical", new GlyphMetric { Label = "radical", Count = 549 });
        AFM.entries.Add("Dcaron", new GlyphMetric { Label = "Dcaron", Count = 722 });
        AFM.entries.Add("rcommaaccent", new GlyphMetric { Label = "rcommaaccent", Count = 389 });
        AFM.entries.Add("Ntilde", new GlyphMetric { Label = "Ntilde", Count = 722 });
        AFM.entries.Add("otilde", new GlyphMetric { Label = "otilde", Count = 500 });
        AFM.entries.Add("Rcommaaccent", new GlyphMetric { Label = "Rcommaaccent", Count = 667 });
        AFM.entries.Add("Lcommaaccent", new GlyphMetric { Label = "Lcommaaccent", Count = 611 });
        AFM.entries.Add("Atilde", new GlyphMetric { Label = "Atilde", Count = 667 });
        AFM.entries.Add("Aogonek", new GlyphMetric { Label = "Aogonek", Count = 667 });
        AFM.entries.Add("Aring", new GlyphMetric { Label = "Aring", Count = 667 });
        AFM.entries.Add("Otilde", new GlyphMetric { Label = "Otilde", Count = 722 });
        AFM.entries.Add("zdotaccent", new GlyphMetric { Label = "zdotaccent", Count = 389 });
        AFM.entries.Add("Ecaron", new GlyphMetric { Label = "Ecaron", Count = 667 });
        AFM.entries.Add("Iogonek", new GlyphMetric { Label = "Iogonek", Count = 389 });
        AFM.entries.Add("kcommaaccent", new GlyphMetric { Label = "kcommaaccent", Count = 500 });
        // minus is 606, the same as logicalnot. It is wider than both hyphen (333) and plus (570),
        // so a hyphen typed in place of a minus sign measures 273 units less.
        AFM.entries.Add("minus", new GlyphMetric { Label = "minus", Count = 606 });
        AFM.entries.Add("Icircumflex", new GlyphMetric { Label = "Icircumflex", Count = 389 });
        AFM.entries.Add("ncaron", new GlyphMetric { Label = "ncaron", Count = 556 });
        AFM.entries.Add("tcommaaccent", new GlyphMetric { Label = "tcommaaccent", Count = 278 });
        AFM.entries.Add("logicalnot", new GlyphMetric { Label = "logicalnot", Count = 606 });
        AFM.entries.Add("odieresis", new GlyphMetric { Label = "odieresis", Count = 500 });
        AFM.entries.Add("udieresis", new GlyphMetric { Label = "udieresis", Count = 556 });
        AFM.entries.Add("notequal", new GlyphMetric { Label = "notequal", Count = 549 });
        AFM.entries.Add("gcommaaccent", new GlyphMetric { Label = "gcommaaccent", Count = 500 });
        AFM.entries.Add("eth", new GlyphMetric { Label = "eth", Count = 500 });
        AFM.entries.Add("zcaron", new GlyphMetric { Label = "zcaron", Count = 389 });
        AFM.entries.Add("ncommaaccent", new GlyphMetric { Label = "ncommaaccent", Count = 556 });
        AFM.entries.Add("onesuperior", new GlyphMetric { Label = "onesuperior", Count = 300 });
        AFM.entries.Add("imacron", new GlyphMetric { Label = "imacron", Count = 278 });
        // Euro, at 500, is the last entry and shares its width with the digits and with cent,
        // sterling and yen.
        AFM.entries.Add("Euro", new GlyphMetric { Label = "Euro", Count = 500 });
        // Nothing here stores the built object, so any reuse of one instance across calls is up to
        // the caller.
        return AFM;
    }
}
