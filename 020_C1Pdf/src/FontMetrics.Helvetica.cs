internal partial class FontMetrics
{
    /// <summary>
    /// Builds and returns a FontMetrics for "Helvetica" holding 315 keyed GlyphMetric entries, each
    /// added one by one in the order listed. Every call allocates a new object and repeats all the
    /// insertions, so two calls give two separate instances. The method is private and static, so
    /// only members of the FontMetrics partial class can reach it.
    /// </summary>
    private static FontMetrics CreateHelvetica()
    {
        // The object comes from the parameterless constructor and is then filled in place. Nothing
        // in this method creates the entries collection, so the Add calls below depend on the
        // constructor leaving it ready to use.
        FontMetrics metrics = new FontMetrics();

        // The name is a plain string set before any entry is added. It has no link to the keys
        // below, and changing it does not rename anything in entries.
        metrics.name = "Helvetica";
        // Each entry repeats the same string twice, once as the key and once as Label. When adding
        // or renaming an entry, change both together so that a lookup by key finds an item whose
        // Label matches it. Count is the only number stored per entry.
        metrics.entries.Add("space", new GlyphMetric() { Label = "space", Count = 278 });
        metrics.entries.Add("exclam", new GlyphMetric() { Label = "exclam", Count = 278 });
        // Keys are spelled-out names rather than the characters themselves, so a caller has to
        // turn a character into its name (for example '"' into "quotedbl") before it can look it
        // up here.
        metrics.entries.Add("quotedbl", new GlyphMetric() { Label = "quotedbl", Count = 355 });
        metrics.entries.Add("numbersign", new GlyphMetric() { Label = "numbersign", Count = 556 });
        metrics.entries.Add("dollar", new GlyphMetric() { Label = "dollar", Count = 556 });
        metrics.entries.Add("percent", new GlyphMetric() { Label = "percent", Count = 889 });
        metrics.entries.Add("ampersand", new GlyphMetric() { Label = "ampersand", Count = 667 });
        // This run of entries, through "asciitilde", follows the order of the printable ASCII
        // codes 32 to 126, one name per code. The apostrophe position uses "quoteright" rather
        // than "quotesingle", and the backtick position later uses "quoteleft".
        metrics.entries.Add("quoteright", new GlyphMetric() { Label = "quoteright", Count = 222 });
        metrics.entries.Add("parenleft", new GlyphMetric() { Label = "parenleft", Count = 333 });
        metrics.entries.Add("parenright", new GlyphMetric() { Label = "parenright", Count = 333 });
        metrics.entries.Add("asterisk", new GlyphMetric() { Label = "asterisk", Count = 389 });
        // "plus", "less", "equal", "greater", "asciitilde", "multiply", "divide", "plusminus",
        // "minus" and "logicalnot" all carry Count 584. Keep such shared values consistent if one
        // of them is edited.
        metrics.entries.Add("plus", new GlyphMetric() { Label = "plus", Count = 584 });
        metrics.entries.Add("comma", new GlyphMetric() { Label = "comma", Count = 278 });
        // "hyphen" (333) and "minus" (584), added near the end, are different keys with different
        // Counts. Mapping a character to the wrong one changes any total built from these entries.
        metrics.entries.Add("hyphen", new GlyphMetric() { Label = "hyphen", Count = 333 });
        metrics.entries.Add("period", new GlyphMetric() { Label = "period", Count = 278 });
        metrics.entries.Add("slash", new GlyphMetric() { Label = "slash", Count = 278 });
        // All ten digit names, "zero" through "nine", carry Count 556, so any run of digits adds
        // the same amount per digit. For example, "1234" sums to 4 × 556 = 2224.
        metrics.entries.Add("zero", new GlyphMetric() { Label = "zero", Count = 556 });
        metrics.entries.Add("one", new GlyphMetric() { Label = "one", Count = 556 });
        metrics.entries.Add("two", new GlyphMetric() { Label = "two", Count = 556 });
        metrics.entries.Add("three", new GlyphMetric() { Label = "three", Count = 556 });
        metrics.entries.Add("four", new GlyphMetric() { Label = "four", Count = 556 });
        metrics.entries.Add("five", new GlyphMetric() { Label = "five", Count = 556 });
        metrics.entries.Add("six", new GlyphMetric() { Label = "six", Count = 556 });
        metrics.entries.Add("seven", new GlyphMetric() { Label = "seven", Count = 556 });
        metrics.entries.Add("eight", new GlyphMetric() { Label = "eight", Count = 556 });
        metrics.entries.Add("nine", new GlyphMetric() { Label = "nine", Count = 556 });
        metrics.entries.Add("colon", new GlyphMetric() { Label = "colon", Count = 278 });
        metrics.entries.Add("semicolon", new GlyphMetric() { Label = "semicolon", Count = 278 });
        metrics.entries.Add("less", new GlyphMetric() { Label = "less", Count = 584 });
        metrics.entries.Add("equal", new GlyphMetric() { Label = "equal", Count = 584 });
        metrics.entries.Add("greater", new GlyphMetric() { Label = "greater", Count = 584 });
        metrics.entries.Add("question", new GlyphMetric() { Label = "question", Count = 556 });
        // "at", at 1015, holds the largest Count in the table. Every other entry is at most 1000,
        // and the smallest is "fraction" at 167.
        metrics.entries.Add("at", new GlyphMetric() { Label = "at", Count = 1015 });
        // The uppercase letters A to Z follow in alphabetical order. "A" and "a" are both added as
        // separate keys with different Counts (667 and 556), so the collection has to tell keys
        // apart by case.
        metrics.entries.Add("A", new GlyphMetric() { Label = "A", Count = 667 });
        metrics.entries.Add("B", new GlyphMetric() { Label = "B", Count = 667 });
        metrics.entries.Add("C", new GlyphMetric() { Label = "C", Count = 722 });
        metrics.entries.Add("D", new GlyphMetric() { Label = "D", Count = 722 });
        metrics.entries.Add("E", new GlyphMetric() { Label = "E", Count = 667 });
        metrics.entries.Add("F", new GlyphMetric() { Label = "F", Count = 611 });
        metrics.entries.Add("G", new GlyphMetric() { Label = "G", Count = 778 });
        metrics.entries.Add("H", new GlyphMetric() { Label = "H", Count = 722 });
        metrics.entries.Add("I", new GlyphMetric() { Label = "I", Count = 278 });
        metrics.entries.Add("J", new GlyphMetric() { Label = "J", Count = 500 });
        metrics.entries.Add("K", new GlyphMetric() { Label = "K", Count = 667 });
        metrics.entries.Add("L", new GlyphMetric() { Label = "L", Count = 556 });
        // "M" (833) and "m" (833) share a value, but most upper and lowercase pairs do not. Do not
        // derive one case from the other.
        metrics.entries.Add("M", new GlyphMetric() { Label = "M", Count = 833 });
        metrics.entries.Add("N", new GlyphMetric() { Label = "N", Count = 722 });
        metrics.entries.Add("O", new GlyphMetric() { Label = "O", Count = 778 });
        metrics.entries.Add("P", new GlyphMetric() { Label = "P", Count = 667 });
        metrics.entries.Add("Q", new GlyphMetric() { Label = "Q", Count = 778 });
        metrics.entries.Add("R", new GlyphMetric() { Label = "R", Count = 722 });
        metrics.entries.Add("S", new GlyphMetric() { Label = "S", Count = 667 });
        metrics.entries.Add("T", new GlyphMetric() { Label = "T", Count = 611 });
        metrics.entries.Add("U", new GlyphMetric() { Label = "U", Count = 722 });
        metrics.entries.Add("V", new GlyphMetric() { Label = "V", Count = 667 });
        // "W", at 944, has the largest Count among the uppercase letters. "I", at 278, has the
        // smallest.
        metrics.entries.Add("W", new GlyphMetric() { Label = "W", Count = 944 });
        metrics.entries.Add("X", new GlyphMetric() { Label = "X", Count = 667 });
        metrics.entries.Add("Y", new GlyphMetric() { Label = "Y", Count = 667 });
        metrics.entries.Add("Z", new GlyphMetric() { Label = "Z", Count = 611 });
        // Brackets, backslash, circumflex, underscore and the left quote fill the ASCII gap
        // between the uppercase and lowercase runs, keeping the code order described above.
        metrics.entries.Add("bracketleft", new GlyphMetric() { Label = "bracketleft", Count = 278 });
        metrics.entries.Add("backslash", new GlyphMetric() { Label = "backslash", Count = 278 });
        metrics.entries.Add("bracketright", new GlyphMetric() { Label = "bracketright", Count = 278 });
        metrics.entries.Add("asciicircum", new GlyphMetric() { Label = "asciicircum", Count = 469 });
        metrics.entries.Add("underscore", new GlyphMetric() { Label = "underscore", Count = 556 });
        metrics.entries.Add("quoteleft", new GlyphMetric() { Label = "quoteleft", Count = 222 });
        // Lowercase a to z follow in alphabetical order. For example, "Hello" built from these
        // entries sums to H 722 + e 556 + l 222 + l 222 + o 556 = 2278.
        metrics.entries.Add("a", new GlyphMetric() { Label = "a", Count = 556 });
        metrics.entries.Add("b", new GlyphMetric() { Label = "b", Count = 556 });
        metrics.entries.Add("c", new GlyphMetric() { Label = "c", Count = 500 });
        metrics.entries.Add("d", new GlyphMetric() { Label = "d", Count = 556 });
        metrics.entries.Add("e", new GlyphMetric() { Label = "e", Count = 556 });
        metrics.entries.Add("f", new GlyphMetric() { Label = "f", Count = 278 });
        metrics.entries.Add("g", new GlyphMetric() { Label = "g", Count = 556 });
        metrics.entries.Add("h", new GlyphMetric() { Label = "h", Count = 556 });
        // "i", "j" and "l" share the lowest lowercase Count, 222, while "dotlessi" further down
        // has 278. A similar-looking name does not imply the same value.
        metrics.entries.Add("i", new GlyphMetric() { Label = "i", Count = 222 });
        metrics.entries.Add("j", new GlyphMetric() { Label = "j", Count = 222 });
        metrics.entries.Add("k", new GlyphMetric() { Label = "k", Count = 500 });
        metrics.entries.Add("l", new GlyphMetric() { Label = "l", Count = 222 });
        metrics.entries.Add("m", new GlyphMetric() { Label = "m", Count = 833 });
        metrics.entries.Add("n", new GlyphMetric() { Label = "n", Count = 556 });
        metrics.entries.Add("o", new GlyphMetric() { Label = "o", Count = 556 });
        metrics.entries.Add("p", new GlyphMetric() { Label = "p", Count = 556 });
        metrics.entries.Add("q", new GlyphMetric() { Label = "q", Count = 556 });
        metrics.entries.Add("r", new GlyphMetric() { Label = "r", Count = 333 });
        metrics.entries.Add("s", new GlyphMetric() { Label = "s", Count = 500 });
        metrics.entries.Add("t", new GlyphMetric() { Label = "t", Count = 278 });
        metrics.entries.Add("u", new GlyphMetric() { Label = "u", Count = 556 });
        metrics.entries.Add("v", new GlyphMetric() { Label = "v", Count = 500 });
        metrics.entries.Add("w", new GlyphMetric() { Label = "w", Count = 722 });
        metrics.entries.Add("x", new GlyphMetric() { Label = "x", Count = 500 });
        metrics.entries.Add("y", new GlyphMetric() { Label = "y", Count = 500 });
        metrics.entries.Add("z", new GlyphMetric() { Label = "z", Count = 500 });
        // The braces carry 334 while the parentheses carry 333. The values are exact per name, so
        // they must not be rounded or copied between neighbours when editing.
        metrics.entries.Add("braceleft", new GlyphMetric() { Label = "braceleft", Count = 334 });
        metrics.entries.Add("bar", new GlyphMetric() { Label = "bar", Count = 260 });
        metrics.entries.Add("braceright", new GlyphMetric() { Label = "braceright", Count = 334 });
        metrics.entries.Add("asciitilde", new GlyphMetric() { Label = "asciitilde", Count = 584 });
        // From here on the names leave ASCII order and cover further symbols, quotes, ligatures,
        // accents and accented letters. Their position in the list has no effect in this method,
        // since each entry is reached by its key.
        metrics.entries.Add("exclamdown", new GlyphMetric() { Label = "exclamdown", Count = 333 });
        metrics.entries.Add("cent", new GlyphMetric() { Label = "cent", Count = 556 });
        metrics.entries.Add("sterling", new GlyphMetric() { Label = "sterling", Count = 556 });
        metrics.entries.Add("fraction", new GlyphMetric() { Label = "fraction", Count = 167 });
        metrics.entries.Add("yen", new GlyphMetric() { Label = "yen", Count = 556 });
        metrics.entries.Add("florin", new GlyphMetric() { Label = "florin", Count = 556 });
        metrics.entries.Add("section", new GlyphMetric() { Label = "section", Count = 556 });
        metrics.entries.Add("currency", new GlyphMetric() { Label = "currency", Count = 556 });
        // "quotesingle" (191) differs from "quoteright" (222), and "quoteleft" (222) differs from
        // "grave" (333). Choosing which name a character maps to decides which Count is used.
        metrics.entries.Add("quotesingle", new GlyphMetric() { Label = "quotesingle", Count = 191 });
        metrics.entries.Add("quotedblleft", new GlyphMetric() { Label = "quotedblleft", Count = 333 });
        metrics.entries.Add("guillemotleft", new GlyphMetric() { Label = "guillemotleft", Count = 556 });
        metrics.entries.Add("guilsinglleft", new GlyphMetric() { Label = "guilsinglleft", Count = 333 });
        metrics.entries.Add("guilsinglright", new GlyphMetric() { Label = "guilsinglright", Count = 333 });
        // "fi" and "fl" are two-letter keys. Their Count of 500 equals the sum of the single
        // entries "f" 278 plus "i" 222, and likewise "f" 278 plus "l" 222.
        metrics.entries.Add("fi", new GlyphMetric() { Label = "fi", Count = 500 });
        metrics.entries.Add("fl", new GlyphMetric() { Label = "fl", Count = 500 });
        metrics.entries.Add("endash", new GlyphMetric() { Label = "endash", Count = 556 });
        metrics.entries.Add("dagger", new GlyphMetric() { Label = "dagger", Count = 556 });
        metrics.entries.Add("daggerdbl", new GlyphMetric() { Label = "daggerdbl", Count = 556 });
        metrics.entries.Add("periodcentered", new GlyphMetric() { Label = "periodcentered", Count = 278 });
        metrics.entries.Add("paragraph", new GlyphMetric() { Label = "paragraph", Count = 537 });
        // "bullet" (350) and "periodcentered" (278) are separate keys, even though both are small
        // centred marks by name.
        metrics.entries.Add("bullet", new GlyphMetric() { Label = "bullet", Count = 350 });
        metrics.entries.Add("quotesinglbase", new GlyphMetric() { Label = "quotesinglbase", Count = 222 });
        metrics.entries.Add("quotedblbase", new GlyphMetric() { Label = "quotedblbase", Count = 333 });
        metrics.entries.Add("quotedblright", new GlyphMetric() { Label = "quotedblright", Count = 333 });
        metrics.entries.Add("guillemotright", new GlyphMetric() { Label = "guillemotright", Count = 556 });
        // "ellipsis" carries 1000, which is not the same as three "period" entries (3 × 278 =
        // 834). A caller summing per character gets different totals depending on which key it
        // uses.
        metrics.entries.Add("ellipsis", new GlyphMetric() { Label = "ellipsis", Count = 1000 });
        metrics.entries.Add("perthousand", new GlyphMetric() { Label = "perthousand", Count = 1000 });
        metrics.entries.Add("questiondown", new GlyphMetric() { Label = "questiondown", Count = 611 });
        // The thirteen standalone accent names from "grave" to "caron" all carry 333. They are
        // independent of the accented letters below, whose Counts are stored whole and not built
        // by adding an accent to a base letter.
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
        // "emdash" carries 1000 and "endash" 556; both differ from "hyphen" (333) and "minus"
        // (584).
        metrics.entries.Add("emdash", new GlyphMetric() { Label = "emdash", Count = 1000 });
        // "AE" and "OE" carry 1000, while their lowercase forms "ae" (889) and "oe" (944) differ
        // from each other.
        metrics.entries.Add("AE", new GlyphMetric() { Label = "AE", Count = 1000 });
        metrics.entries.Add("ordfeminine", new GlyphMetric() { Label = "ordfeminine", Count = 370 });
        metrics.entries.Add("Lslash", new GlyphMetric() { Label = "Lslash", Count = 556 });
        metrics.entries.Add("Oslash", new GlyphMetric() { Label = "Oslash", Count = 778 });
        metrics.entries.Add("OE", new GlyphMetric() { Label = "OE", Count = 1000 });
        metrics.entries.Add("ordmasculine", new GlyphMetric() { Label = "ordmasculine", Count = 365 });
        metrics.entries.Add("ae", new GlyphMetric() { Label = "ae", Count = 889 });
        // "dotlessi" (278) is larger than plain "i" (222), while "lslash" matches "l" at 222. Each
        // value stands on its own.
        metrics.entries.Add("dotlessi", new GlyphMetric() { Label = "dotlessi", Count = 278 });
        metrics.entries.Add("lslash", new GlyphMetric() { Label = "lslash", Count = 222 });
        metrics.entries.Add("oslash", new GlyphMetric() { Label = "oslash", Count = 611 });
        metrics.entries.Add("oe", new GlyphMetric() { Label = "oe", Count = 944 });
        metrics.entries.Add("germandbls", new GlyphMetric() { Label = "germandbls", Count = 611 });
        // The accented letters from here to the end are in no alphabetical order. Before adding a
        // name, search the whole list so that no key is entered twice.
        metrics.entries.Add("Idieresis", new GlyphMetric() { Label = "Idieresis", Count = 278 });
        metrics.entries.Add("eacute", new GlyphMetric() { Label = "eacute", Count = 556 });
        metrics.entries.Add("abreve", new GlyphMetric() { Label = "abreve", Count = 556 });
        // Most accented letters repeat the Count of their base letter, for example "eacute" 556
        // like "e", or "Yacute" 667 like "Y". The exceptions further down show that this cannot be
        // assumed.
        metrics.entries.Add("uhungarumlaut", new GlyphMetric() { Label = "uhungarumlaut", Count = 556 });
        metrics.entries.Add("ecaron", new GlyphMetric() { Label = "ecaron", Count = 556 });
        metrics.entries.Add("Ydieresis", new GlyphMetric() { Label = "Ydieresis", Count = 667 });
        metrics.entries.Add("divide", new GlyphMetric() { Label = "divide", Count = 584 });
        metrics.entries.Add("Yacute", new GlyphMetric() { Label = "Yacute", Count = 667 });
        metrics.entries.Add("Acircumflex", new GlyphMetric() { Label = "Acircumflex", Count = 667 });
        metrics.entries.Add("aacute", new GlyphMetric() { Label = "aacute", Count = 556 });
        metrics.entries.Add("Ucircumflex", new GlyphMetric() { Label = "Ucircumflex", Count = 722 });
        metrics.entries.Add("yacute", new GlyphMetric() { Label = "yacute", Count = 500 });
        metrics.entries.Add("scommaaccent", new GlyphMetric() { Label = "scommaaccent", Count = 500 });
        metrics.entries.Add("ecircumflex", new GlyphMetric() { Label = "ecircumflex", Count = 556 });
        metrics.entries.Add("Uring", new GlyphMetric() { Label = "Uring", Count = 722 });
        metrics.entries.Add("Udieresis", new GlyphMetric() { Label = "Udieresis", Count = 722 });
        metrics.entries.Add("aogonek", new GlyphMetric() { Label = "aogonek", Count = 556 });
        metrics.entries.Add("Uacute", new GlyphMetric() { Label = "Uacute", Count = 722 });
        metrics.entries.Add("uogonek", new GlyphMetric() { Label = "uogonek", Count = 556 });
        metrics.entries.Add("Edieresis", new GlyphMetric() { Label = "Edieresis", Count = 667 });
        metrics.entries.Add("Dcroat", new GlyphMetric() { Label = "Dcroat", Count = 722 });
        // "commaaccent", at 250, is a standalone name. Letters such as "Ncommaaccent" (722) keep
        // their base letter's value instead of adding 250 to it.
        metrics.entries.Add("commaaccent", new GlyphMetric() { Label = "commaaccent", Count = 250 });
        metrics.entries.Add("copyright", new GlyphMetric() { Label = "copyright", Count = 737 });
        metrics.entries.Add("Emacron", new GlyphMetric() { Label = "Emacron", Count = 667 });
        metrics.entries.Add("ccaron", new GlyphMetric() { Label = "ccaron", Count = 500 });
        metrics.entries.Add("aring", new GlyphMetric() { Label = "aring", Count = 556 });
        metrics.entries.Add("Ncommaaccent", new GlyphMetric() { Label = "Ncommaaccent", Count = 722 });
        metrics.entries.Add("lacute", new GlyphMetric() { Label = "lacute", Count = 222 });
        metrics.entries.Add("agrave", new GlyphMetric() { Label = "agrave", Count = 556 });
        metrics.entries.Add("Tcommaaccent", new GlyphMetric() { Label = "Tcommaaccent", Count = 611 });
        metrics.entries.Add("Cacute", new GlyphMetric() { Label = "Cacute", Count = 722 });
        metrics.entries.Add("atilde", new GlyphMetric() { Label = "atilde", Count = 556 });
        metrics.entries.Add("Edotaccent", new GlyphMetric() { Label = "Edotaccent", Count = 667 });
        metrics.entries.Add("scaron", new GlyphMetric() { Label = "scaron", Count = 500 });
        metrics.entries.Add("scedilla", new GlyphMetric() { Label = "scedilla", Count = 500 });
        metrics.entries.Add("iacute", new GlyphMetric() { Label = "iacute", Count = 278 });
        // "lozenge" (471), "partialdiff" (476), "summation" (600), "radical" (453) and "Delta"
        // (612) carry values not shared with any letter nearby.
        metrics.entries.Add("lozenge", new GlyphMetric() { Label = "lozenge", Count = 471 });
        metrics.entries.Add("Rcaron", new GlyphMetric() { Label = "Rcaron", Count = 722 });
        metrics.entries.Add("Gcommaaccent", new GlyphMetric() { Label = "Gcommaaccent", Count = 778 });
        metrics.entries.Add("ucircumflex", new GlyphMetric() { Label = "ucircumflex", Count = 556 });
        metrics.entries.Add("acircumflex", new GlyphMetric() { Label = "acircumflex", Count = 556 });
        metrics.entries.Add("Amacron", new GlyphMetric() { Label = "Amacron", Count = 667 });
        metrics.entries.Add("rcaron", new GlyphMetric() { Label = "rcaron", Count = 333 });
        metrics.entries.Add("ccedilla", new GlyphMetric() { Label = "ccedilla", Count = 500 });
        metrics.entries.Add("Zdotaccent", new GlyphMetric() { Label = "Zdotaccent", Count = 611 });
        metrics.entries.Add("Thorn", new GlyphMetric() { Label = "Thorn", Count = 667 });
        metrics.entries.Add("Omacron", new GlyphMetric() { Label = "Omacron", Count = 778 });
        metrics.entries.Add("Racute", new GlyphMetric() { Label = "Racute", Count = 722 });
        metrics.entries.Add("Sacute", new GlyphMetric() { Label = "Sacute", Count = 667 });
        // "dcaron" carries 643 against 556 for plain "d". It is one of the exceptions where an
        // accented letter differs from its base, so copying the base value would be wrong here.
        metrics.entries.Add("dcaron", new GlyphMetric() { Label = "dcaron", Count = 643 });
        metrics.entries.Add("Umacron", new GlyphMetric() { Label = "Umacron", Count = 722 });
        metrics.entries.Add("uring", new GlyphMetric() { Label = "uring", Count = 556 });
        // The three superior digits, "onesuperior", "twosuperior" and "threesuperior", each carry
        // 333, unlike the 556 of the ordinary digit names.
        metrics.entries.Add("threesuperior", new GlyphMetric() { Label = "threesuperior", Count = 333 });
        metrics.entries.Add("Ograve", new GlyphMetric() { Label = "Ograve", Count = 778 });
        metrics.entries.Add("Agrave", new GlyphMetric() { Label = "Agrave", Count = 667 });
        metrics.entries.Add("Abreve", new GlyphMetric() { Label = "Abreve", Count = 667 });
        metrics.entries.Add("multiply", new GlyphMetric() { Label = "multiply", Count = 584 });
        metrics.entries.Add("uacute", new GlyphMetric() { Label = "uacute", Count = 556 });
        metrics.entries.Add("Tcaron", new GlyphMetric() { Label = "Tcaron", Count = 611 });
        metrics.entries.Add("partialdiff", new GlyphMetric() { Label = "partialdiff", Count = 476 });
        metrics.entries.Add("ydieresis", new GlyphMetric() { Label = "ydieresis", Count = 500 });
        metrics.entries.Add("Nacute", new GlyphMetric() { Label = "Nacute", Count = 722 });
        metrics.entries.Add("icircumflex", new GlyphMetric() { Label = "icircumflex", Count = 278 });
        metrics.entries.Add("Ecircumflex", new GlyphMetric() { Label = "Ecircumflex", Count = 667 });
        metrics.entries.Add("adieresis", new GlyphMetric() { Label = "adieresis", Count = 556 });
        metrics.entries.Add("edieresis", new GlyphMetric() { Label = "edieresis", Count = 556 });
        metrics.entries.Add("cacute", new GlyphMetric() { Label = "cacute", Count = 500 });
        metrics.entries.Add("nacute", new GlyphMetric() { Label = "nacute", Count = 556 });
        metrics.entries.Add("umacron", new GlyphMetric() { Label = "umacron", Count = 556 });
        metrics.entries.Add("Ncaron", new GlyphMetric() { Label = "Ncaron", Count = 722 });
        metrics.entries.Add("Iacute", new GlyphMetric() { Label = "Iacute", Count = 278 });
        metrics.entries.Add("plusminus", new GlyphMetric() { Label = "plusminus", Count = 584 });
        metrics.entries.Add("brokenbar", new GlyphMetric() { Label = "brokenbar", Count = 260 });
        metrics.entries.Add("registered", new GlyphMetric() { Label = "registered", Count = 737 });
        metrics.entries.Add("Gbreve", new GlyphMetric() { Label = "Gbreve", Count = 778 });
        metrics.entries.Add("Idotaccent", new GlyphMetric() { Label = "Idotaccent", Count = 278 });
        metrics.entries.Add("summation", new GlyphMetric() { Label = "summation", Count = 600 });
        metrics.entries.Add("Egrave", new GlyphMetric() { Label = "Egrave", Count = 667 });
        metrics.entries.Add("racute", new GlyphMetric() { Label = "racute", Count = 333 });
        metrics.entries.Add("omacron", new GlyphMetric() { Label = "omacron", Count = 556 });
        metrics.entries.Add("Zacute", new GlyphMetric() { Label = "Zacute", Count = 611 });
        metrics.entries.Add("Zcaron", new GlyphMetric() { Label = "Zcaron", Count = 611 });
        metrics.entries.Add("greaterequal", new GlyphMetric() { Label = "greaterequal", Count = 549 });
        metrics.entries.Add("Eth", new GlyphMetric() { Label = "Eth", Count = 722 });
        metrics.entries.Add("Ccedilla", new GlyphMetric() { Label = "Ccedilla", Count = 722 });
        metrics.entries.Add("lcommaaccent", new GlyphMetric() { Label = "lcommaaccent", Count = 222 });
        // "tcaron" (317) differs from "t" (278) and "tcommaaccent" (278), another case where the
        // accented form has its own value.
        metrics.entries.Add("tcaron", new GlyphMetric() { Label = "tcaron", Count = 317 });
        metrics.entries.Add("eogonek", new GlyphMetric() { Label = "eogonek", Count = 556 });
        metrics.entries.Add("Uogonek", new GlyphMetric() { Label = "Uogonek", Count = 722 });
        metrics.entries.Add("Aacute", new GlyphMetric() { Label = "Aacute", Count = 667 });
        metrics.entries.Add("Adieresis", new GlyphMetric() { Label = "Adieresis", Count = 667 });
        metrics.entries.Add("egrave", new GlyphMetric() { Label = "egrave", Count = 556 });
        metrics.entries.Add("zacute", new GlyphMetric() { Label = "zacute", Count = 500 });
        metrics.entries.Add("iogonek", new GlyphMetric() { Label = "iogonek", Count = 222 });
        metrics.entries.Add("Oacute", new GlyphMetric() { Label = "Oacute", Count = 778 });
        metrics.entries.Add("oacute", new GlyphMetric() { Label = "oacute", Count = 556 });
        metrics.entries.Add("amacron", new GlyphMetric() { Label = "amacron", Count = 556 });
        metrics.entries.Add("sacute", new GlyphMetric() { Label = "sacute", Count = 500 });
        metrics.entries.Add("idieresis", new GlyphMetric() { Label = "idieresis", Count = 278 });
        metrics.entries.Add("Ocircumflex", new GlyphMetric() { Label = "Ocircumflex", Count = 778 });
        metrics.entries.Add("Ugrave", new GlyphMetric() { Label = "Ugrave", Count = 722 });
        // "Delta" carries 612, not the 722 of "D". The name is a separate symbol entry, not an
        // accented letter.
        metrics.entries.Add("Delta", new GlyphMetric() { Label = "Delta", Count = 612 });
        metrics.entries.Add("thorn", new GlyphMetric() { Label = "thorn", Count = 556 });
        metrics.entries.Add("twosuperior", new GlyphMetric() { Label = "twosuperior", Count = 333 });
        metrics.entries.Add("Odieresis", new GlyphMetric() { Label = "Odieresis", Count = 778 });
        metrics.entries.Add("mu", new GlyphMetric() { Label = "mu", Count = 556 });
        metrics.entries.Add("igrave", new GlyphMetric() { Label = "igrave", Count = 278 });
        metrics.entries.Add("ohungarumlaut", new GlyphMetric() { Label = "ohungarumlaut", Count = 556 });
        metrics.entries.Add("Eogonek", new GlyphMetric() { Label = "Eogonek", Count = 667 });
        metrics.entries.Add("dcroat", new GlyphMetric() { Label = "dcroat", Count = 556 });
        // The three fraction names, "onequarter", "onehalf" and "threequarters", each carry 834,
        // one more than "M" at 833. Values that differ by one are distinct on purpose and should
        // be kept as listed.
        metrics.entries.Add("threequarters", new GlyphMetric() { Label = "threequarters", Count = 834 });
        metrics.entries.Add("Scedilla", new GlyphMetric() { Label = "Scedilla", Count = 667 });
        // "lcaron" carries 299 while "Lcaron" matches "L" at 556, so even the two cases of the
        // same accented letter can relate differently to their base.
        metrics.entries.Add("lcaron", new GlyphMetric() { Label = "lcaron", Count = 299 });
        metrics.entries.Add("Kcommaaccent", new GlyphMetric() { Label = "Kcommaaccent", Count = 667 });
        metrics.entries.Add("Lacute", new GlyphMetric() { Label = "Lacute", Count = 556 });
        // "trademark" shares the top ordinary value, 1000, with "ellipsis", "perthousand",
        // "emdash", "AE" and "OE".
        metrics.entries.Add("trademark", new GlyphMetric() { Label = "trademark", Count = 1000 });
        metrics.entries.Add("edotaccent", new GlyphMetric() { Label = "edotaccent", Count = 556 });
        metrics.entries.Add("Igrave", new GlyphMetric() { Label = "Igrave", Count = 278 });
        metrics.entries.Add("Imacron", new GlyphMetric() { Label = "Imacron", Count = 278 });
        metrics.entries.Add("Lcaron", new GlyphMetric() { Label = "Lcaron", Count = 556 });
        metrics.entries.Add("onehalf", new GlyphMetric() { Label = "onehalf", Count = 834 });
        // "lessequal", "greaterequal" and "notequal" all carry 549, which differs from the 584 of
        // "less", "greater" and "equal".
        metrics.entries.Add("lessequal", new GlyphMetric() { Label = "lessequal", Count = 549 });
        metrics.entries.Add("ocircumflex", new GlyphMetric() { Label = "ocircumflex", Count = 556 });
        metrics.entries.Add("ntilde", new GlyphMetric() { Label = "ntilde", Count = 556 });
        metrics.entries.Add("Uhungarumlaut", new GlyphMetric() { Label = "Uhungarumlaut", Count = 722 });
        metrics.entries.Add("Eacute", new GlyphMetric() { Label = "Eacute", Count = 667 });
        metrics.entries.Add("emacron", new GlyphMetric() { Label = "emacron", Count = 556 });
        metrics.entries.Add("gbreve", new GlyphMetric() { Label = "gbreve", Count = 556 });
        metrics.entries.Add("onequarter", new GlyphMetric() { Label = "onequarter", Count = 834 });
        metrics.entries.Add("Scaron", new GlyphMetric() { Label = "Scaron", Count = 667 });
        metrics.entries.Add("Scommaaccent", new GlyphMetric() { Label = "Scommaaccent", Count = 667 });
        metrics.entries.Add("Ohungarumlaut", new GlyphMetric() { Label = "Ohungarumlaut", Count = 778 });
        // "degree" carries 400, a value no other entry in this table uses.
        metrics.entries.Add("degree", new GlyphMetric() { Label = "degree", Count = 400 });
        metrics.entries.Add("ograve", new GlyphMetric() { Label = "ograve", Count = 556 });
        metrics.entries.Add("Ccaron", new GlyphMetric() { Label = "Ccaron", Count = 722 });
        metrics.entries.Add("ugrave", new GlyphMetric() { Label = "ugrave", Count = 556 });
        metrics.entries.Add("radical", new GlyphMetric() { Label = "radical", Count = 453 });
        metrics.entries.Add("Dcaron", new GlyphMetric() { Label = "Dcaron", Count = 722 });
        metrics.entries.Add("rcommaaccent", new GlyphMetric() { Label = "rcommaaccent", Count = 333 });
        metrics.entries.Add("Ntilde", new GlyphMetric() { Label = "Ntilde", Count = 722 });
        metrics.entries.Add("otilde", new GlyphMetric() { Label = "otilde", Count = 556 });
        metrics.entries.Add("Rcommaaccent", new GlyphMetric() { Label = "Rcommaaccent", Count = 722 });
        metrics.entries.Add("Lcommaaccent", new GlyphMetric() { Label = "Lcommaaccent", Count = 556 });
        metrics.entries.Add("Atilde", new GlyphMetric() { Label = "Atilde", Count = 667 });
        metrics.entries.Add("Aogonek", new GlyphMetric() { Label = "Aogonek", Count = 667 });
        metrics.entries.Add("Aring", new GlyphMetric() { Label = "Aring", Count = 667 });
        metrics.entries.Add("Otilde", new GlyphMetric() { Label = "Otilde", Count = 778 });
        metrics.entries.Add("zdotaccent", new GlyphMetric() { Label = "zdotaccent", Count = 500 });
        metrics.entries.Add("Ecaron", new GlyphMetric() { Label = "Ecaron", Count = 667 });
        metrics.entries.Add("Iogonek", new GlyphMetric() { Label = "Iogonek", Count = 278 });
        metrics.entries.Add("kcommaaccent", new GlyphMetric() { Label = "kcommaaccent", Count = 500 });
        // "minus" is added this late in the list although "hyphen" sits near the top; list order
        // does not group related names.
        metrics.entries.Add("minus", new GlyphMetric() { Label = "minus", Count = 584 });
        metrics.entries.Add("Icircumflex", new GlyphMetric() { Label = "Icircumflex", Count = 278 });
        metrics.entries.Add("ncaron", new GlyphMetric() { Label = "ncaron", Count = 556 });
        metrics.entries.Add("tcommaaccent", new GlyphMetric() { Label = "tcommaaccent", Count = 278 });
        metrics.entries.Add("logicalnot", new GlyphMetric() { Label = "logicalnot", Count = 584 });
        metrics.entries.Add("odieresis", new GlyphMetric() { Label = "odieresis", Count = 556 });
        metrics.entries.Add("udieresis", new GlyphMetric() { Label = "udieresis", Count = 556 });
        // "notequal" is the last of the three 549 entries. When editing one of them, check the
        // other two for consistency.
        metrics.entries.Add("notequal", new GlyphMetric() { Label = "notequal", Count = 549 });
        metrics.entries.Add("gcommaaccent", new GlyphMetric() { Label = "gcommaaccent", Count = 556 });
        metrics.entries.Add("eth", new GlyphMetric() { Label = "eth", Count = 556 });
        metrics.entries.Add("zcaron", new GlyphMetric() { Label = "zcaron", Count = 500 });
        metrics.entries.Add("ncommaaccent", new GlyphMetric() { Label = "ncommaaccent", Count = 556 });
        metrics.entries.Add("onesuperior", new GlyphMetric() { Label = "onesuperior", Count = 333 });
        metrics.entries.Add("imacron", new GlyphMetric() { Label = "imacron", Count = 278 });
        // "Euro" is the final entry and carries 556. Any new entry can be added anywhere before
        // the return, as long as its key is not already present.
        metrics.entries.Add("Euro", new GlyphMetric() { Label = "Euro", Count = 556 });
        // The filled instance is returned as is. Since each call builds a new object, changes a
        // caller makes to it do not affect what later calls return.
        return metrics;
    }
}
