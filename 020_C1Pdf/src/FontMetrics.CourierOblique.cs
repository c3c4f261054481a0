internal partial class FontMetrics
{
	/// <summary>
	/// Builds a fresh table for the monospaced oblique face on every call; nothing is cached here,
	/// so each call allocates 315 entries. All 315 entries share one width, Count = 600. Measuring
	/// a run therefore needs only a glyph count: "Hello" is 5 × 600 = 3000 units. Under the usual
	/// Type 1 convention of thousandths of the font size, that is 3000 / 1000 × 12 = 36 pt at 12
	/// pt. A new entry with any other Count would break that uniformity, which the rest of this
	/// table keeps.
	/// </summary>
	private static FontMetrics CreateCourierOblique()
	{
		// Builds a new glyph table for one monospaced oblique face and returns it to the caller.
		// It creates an empty FontMetrics, writes its name field, then runs a long straight-line
		// series of entries.Add calls. Each call pairs a glyph-name key with a new GlyphMetric
		// whose Label repeats that key and whose Count is 600. There is no loop, branch or shared
		// state. The code relies on the constructor having created the entries collection, because
		// it calls Add on it straight away with no null check.
		FontMetrics metrics = new FontMetrics();
		// The name is the exact PostScript face name, including case and hyphen. Any comparison or
		// lookup against it fails if the spelling drifts, so edit it only together with whatever
		// matches on it.
		metrics.name = "Courier-Oblique";
		// Keys are PostScript glyph names, not characters, and each key equals its own Label; keep
		// the two strings identical when adding or renaming an entry. Each name is added exactly
		// once in this method. A repeated name would make a keyed Add clash on the standard
		// dictionary types. The space glyph is as wide as every letter, so inter-word gaps are 600
		// units, not a narrower value.
		metrics.entries.Add("space", new FontMetrics.GlyphMetric
		{
			Label = "space",
			Count = 600
		});
		// Each entry repeats one fixed shape: a key string, plus an object initializer that sets
		// Label to the same string and Count to 600. If a typo lands in only one of the two
		// strings, the key and Label disagree. Nothing in this method compares them, so such a
		// mismatch passes here without any error.
		metrics.entries.Add("exclam", new FontMetrics.GlyphMetric
		{
			Label = "exclam",
			Count = 600
		});
		// quotedbl is the straight double quote. The curly forms are quotedblleft, quotedblright
		// and quotedblbase, further down. All four are separate keys with the same 600, so
		// straightening or curling quotes in text does not shift a measured length.
		metrics.entries.Add("quotedbl", new FontMetrics.GlyphMetric
		{
			Label = "quotedbl",
			Count = 600
		});
		metrics.entries.Add("numbersign", new FontMetrics.GlyphMetric
		{
			Label = "numbersign",
			Count = 600
		});
		// A price string such as "$12.50" maps to dollar, one, two, period, five and zero. That is
		// six glyphs, or 6 × 600 = 3600 units, the same as any other six-glyph string.
		metrics.entries.Add("dollar", new FontMetrics.GlyphMetric
		{
			Label = "dollar",
			Count = 600
		});
		// percent and perthousand are separate keys. Swapping a percent sign for the per-mille
		// sign keeps the run's glyph count, so its total width is unchanged.
		metrics.entries.Add("percent", new FontMetrics.GlyphMetric
		{
			Label = "percent",
			Count = 600
		});
		metrics.entries.Add("ampersand", new FontMetrics.GlyphMetric
		{
			Label = "ampersand",
			Count = 600
		});
		// In the standard PostScript encoding, the apostrophe position carries the glyph named
		// quoteright. That is why no entry here is named "apostrophe". Code that maps characters
		// to names must use this name for that slot or the lookup will miss.
		metrics.entries.Add("quoteright", new FontMetrics.GlyphMetric
		{
			Label = "quoteright",
			Count = 600
		});
		// Paired punctuation is entered as separate keys: parenleft and parenright, bracketleft
		// and bracketright, braceleft and braceright. The left and right forms have no link in
		// this table beyond sharing the value 600.
		metrics.entries.Add("parenleft", new FontMetrics.GlyphMetric
		{
			Label = "parenleft",
			Count = 600
		});
		metrics.entries.Add("parenright", new FontMetrics.GlyphMetric
		{
			Label = "parenright",
			Count = 600
		});
		metrics.entries.Add("asterisk", new FontMetrics.GlyphMetric
		{
			Label = "asterisk",
			Count = 600
		});
		metrics.entries.Add("plus", new FontMetrics.GlyphMetric
		{
			Label = "plus",
			Count = 600
		});
		metrics.entries.Add("comma", new FontMetrics.GlyphMetric
		{
			Label = "comma",
			Count = 600
		});
		// hyphen and minus are separate glyph names, and both are present. A character-to-name
		// mapping has to pick one. Because both are 600, the choice never changes a measured
		// width, only which key is read.
		metrics.entries.Add("hyphen", new FontMetrics.GlyphMetric
		{
			Label = "hyphen",
			Count = 600
		});
		// Three periods in a row cost 3 × 600 = 1800 units, while the single ellipsis glyph added
		// later costs 600. Which one a caller emits changes the measured length by 1200 units.
		metrics.entries.Add("period", new FontMetrics.GlyphMetric
		{
			Label = "period",
			Count = 600
		});
		metrics.entries.Add("slash", new FontMetrics.GlyphMetric
		{
			Label = "slash",
			Count = 600
		});
		// Digits are keyed by spelled-out names, zero through nine, not by the characters 0 to 9.
		// A lookup that uses the raw digit character as its key finds no entry, so a caller must
		// translate digits to these names first.
		metrics.entries.Add("zero", new FontMetrics.GlyphMetric
		{
			Label = "zero",
			Count = 600
		});
		metrics.entries.Add("one", new FontMetrics.GlyphMetric
		{
			Label = "one",
			Count = 600
		});
		metrics.entries.Add("two", new FontMetrics.GlyphMetric
		{
			Label = "two",
			Count = 600
		});
		metrics.entries.Add("three", new FontMetrics.GlyphMetric
		{
			Label = "three",
			Count = 600
		});
		metrics.entries.Add("four", new FontMetrics.GlyphMetric
		{
			Label = "four",
			Count = 600
		});
		metrics.entries.Add("five", new FontMetrics.GlyphMetric
		{
			Label = "five",
			Count = 600
		});
		metrics.entries.Add("six", new FontMetrics.GlyphMetric
		{
			Label = "six",
			Count = 600
		});
		metrics.entries.Add("seven", new FontMetrics.GlyphMetric
		{
			Label = "seven",
			Count = 600
		});
		metrics.entries.Add("eight", new FontMetrics.GlyphMetric
		{
			Label = "eight",
			Count = 600
		});
		metrics.entries.Add("nine", new FontMetrics.GlyphMetric
		{
			Label = "nine",
			Count = 600
		});
		metrics.entries.Add("colon", new FontMetrics.GlyphMetric
		{
			Label = "colon",
			Count = 600
		});
		metrics.entries.Add("semicolon", new FontMetrics.GlyphMetric
		{
			Label = "semicolon",
			Count = 600
		});
		metrics.entries.Add("less", new FontMetrics.GlyphMetric
		{
			Label = "less",
			Count = 600
		});
		metrics.entries.Add("equal", new FontMetrics.GlyphMetric
		{
			Label = "equal",
			Count = 600
		});
		metrics.entries.Add("greater", new FontMetrics.GlyphMetric
		{
			Label = "greater",
			Count = 600
		});
		metrics.entries.Add("question", new FontMetrics.GlyphMetric
		{
			Label = "question",
			Count = 600
		});
		metrics.entries.Add("at", new FontMetrics.GlyphMetric
		{
			Label = "at",
			Count = 600
		});
		// Uppercase and lowercase letters are separate keys, as with "A" here and "a" further
		// down. The same holds for pairs like "AE"/"ae" and "Eth"/"eth". Lookups must stay
		// case-sensitive; a case-insensitive comparer would make the later lowercase Add collide
		// with the uppercase one already stored.
		metrics.entries.Add("A", new FontMetrics.GlyphMetric
		{
			Label = "A",
			Count = 600
		});
		// Capital letters are keyed by the bare letter. Because their Count matches the lowercase
		// letters, an all-caps word measures the same as its lowercase form: "PDF" and "pdf" are
		// both 3 × 600 = 1800 units.
		metrics.entries.Add("B", new FontMetrics.GlyphMetric
		{
			Label = "B",
			Count = 600
		});
		metrics.entries.Add("C", new FontMetrics.GlyphMetric
		{
			Label = "C",
			Count = 600
		});
		metrics.entries.Add("D", new FontMetrics.GlyphMetric
		{
			Label = "D",
			Count = 600
		});
		metrics.entries.Add("E", new FontMetrics.GlyphMetric
		{
			Label = "E",
			Count = 600
		});
		metrics.entries.Add("F", new FontMetrics.GlyphMetric
		{
			Label = "F",
			Count = 600
		});
		metrics.entries.Add("G", new FontMetrics.GlyphMetric
		{
			Label = "G",
			Count = 600
		});
		metrics.entries.Add("H", new FontMetrics.GlyphMetric
		{
			Label = "H",
			Count = 600
		});
		metrics.entries.Add("I", new FontMetrics.GlyphMetric
		{
			Label = "I",
			Count = 600
		});
		metrics.entries.Add("J", new FontMetrics.GlyphMetric
		{
			Label = "J",
			Count = 600
		});
		metrics.entries.Add("K", new FontMetrics.GlyphMetric
		{
			Label = "K",
			Count = 600
		});
		metrics.entries.Add("L", new FontMetrics.GlyphMetric
		{
			Label = "L",
			Count = 600
		});
		metrics.entries.Add("M", new FontMetrics.GlyphMetric
		{
			Label = "M",
			Count = 600
		});
		metrics.entries.Add("N", new FontMetrics.GlyphMetric
		{
			Label = "N",
			Count = 600
		});
		metrics.entries.Add("O", new FontMetrics.GlyphMetric
		{
			Label = "O",
			Count = 600
		});
		metrics.entries.Add("P", new FontMetrics.GlyphMetric
		{
			Label = "P",
			Count = 600
		});
		metrics.entries.Add("Q", new FontMetrics.GlyphMetric
		{
			Label = "Q",
			Count = 600
		});
		metrics.entries.Add("R", new FontMetrics.GlyphMetric
		{
			Label = "R",
			Count = 600
		});
		metrics.entries.Add("S", new FontMetrics.GlyphMetric
		{
			Label = "S",
			Count = 600
		});
		metrics.entries.Add("T", new FontMetrics.GlyphMetric
		{
			Label = "T",
			Count = 600
		});
		metrics.entries.Add("U", new FontMetrics.GlyphMetric
		{
			Label = "U",
			Count = 600
		});
		metrics.entries.Add("V", new FontMetrics.GlyphMetric
		{
			Label = "V",
			Count = 600
		});
		metrics.entries.Add("W", new FontMetrics.GlyphMetric
		{
			Label = "W",
			Count = 600
		});
		metrics.entries.Add("X", new FontMetrics.GlyphMetric
		{
			Label = "X",
			Count = 600
		});
		metrics.entries.Add("Y", new FontMetrics.GlyphMetric
		{
			Label = "Y",
			Count = 600
		});
		metrics.entries.Add("Z", new FontMetrics.GlyphMetric
		{
			Label = "Z",
			Count = 600
		});
		// bracketleft, backslash and bracketright sit between Z and the lowercase block, in the
		// same order as their character codes. A literal backslash in text has to be mapped to the
		// name "backslash", because the character itself is not a key.
		metrics.entries.Add("bracketleft", new FontMetrics.GlyphMetric
		{
			Label = "bracketleft",
			Count = 600
		});
		metrics.entries.Add("backslash", new FontMetrics.GlyphMetric
		{
			Label = "backslash",
			Count = 600
		});
		metrics.entries.Add("bracketright", new FontMetrics.GlyphMetric
		{
			Label = "bracketright",
			Count = 600
		});
		// asciicircum and asciitilde are the spacing ASCII forms. circumflex and tilde, further
		// down, are accent glyphs with their own keys. Both pairs carry 600, so choosing one over
		// the other changes only the key that is read.
		metrics.entries.Add("asciicircum", new FontMetrics.GlyphMetric
		{
			Label = "asciicircum",
			Count = 600
		});
		// An underscore run used as a fill line, for example 20 underscores, measures 20 × 600 =
		// 12000 units. At 10 pt, under the thousandths convention, that is 12000 / 1000 × 10 = 120
		// pt.
		metrics.entries.Add("underscore", new FontMetrics.GlyphMetric
		{
			Label = "underscore",
			Count = 600
		});
		// Like quoteright, this is the standard-encoding name for the grave-accent slot. The plain
		// accent has its own key, "grave", and the straight quote has its own key, "quotesingle";
		// the three are distinct entries.
		metrics.entries.Add("quoteleft", new FontMetrics.GlyphMetric
		{
			Label = "quoteleft",
			Count = 600
		});
		// A column's width in glyphs follows directly from the uniform value. At 10 pt each glyph
		// takes 600 / 1000 × 10 = 6 pt, so a 468 pt column holds 468 / 6 = 78 glyphs, whichever
		// letters they are.
		metrics.entries.Add("a", new FontMetrics.GlyphMetric
		{
			Label = "a",
			Count = 600
		});
		metrics.entries.Add("b", new FontMetrics.GlyphMetric
		{
			Label = "b",
			Count = 600
		});
		metrics.entries.Add("c", new FontMetrics.GlyphMetric
		{
			Label = "c",
			Count = 600
		});
		metrics.entries.Add("d", new FontMetrics.GlyphMetric
		{
			Label = "d",
			Count = 600
		});
		metrics.entries.Add("e", new FontMetrics.GlyphMetric
		{
			Label = "e",
			Count = 600
		});
		metrics.entries.Add("f", new FontMetrics.GlyphMetric
		{
			Label = "f",
			Count = 600
		});
		metrics.entries.Add("g", new FontMetrics.GlyphMetric
		{
			Label = "g",
			Count = 600
		});
		metrics.entries.Add("h", new FontMetrics.GlyphMetric
		{
			Label = "h",
			Count = 600
		});
		// i and dotlessi are distinct keys. Text that needs a dotless i must ask for dotlessi by
		// name. Asking for i returns the entry for the dotted glyph, even though both give 600.
		metrics.entries.Add("i", new FontMetrics.GlyphMetric
		{
			Label = "i",
			Count = 600
		});
		metrics.entries.Add("j", new FontMetrics.GlyphMetric
		{
			Label = "j",
			Count = 600
		});
		metrics.entries.Add("k", new FontMetrics.GlyphMetric
		{
			Label = "k",
			Count = 600
		});
		metrics.entries.Add("l", new FontMetrics.GlyphMetric
		{
			Label = "l",
			Count = 600
		});
		metrics.entries.Add("m", new FontMetrics.GlyphMetric
		{
			Label = "m",
			Count = 600
		});
		metrics.entries.Add("n", new FontMetrics.GlyphMetric
		{
			Label = "n",
			Count = 600
		});
		metrics.entries.Add("o", new FontMetrics.GlyphMetric
		{
			Label = "o",
			Count = 600
		});
		metrics.entries.Add("p", new FontMetrics.GlyphMetric
		{
			Label = "p",
			Count = 600
		});
		metrics.entries.Add("q", new FontMetrics.GlyphMetric
		{
			Label = "q",
			Count = 600
		});
		metrics.entries.Add("r", new FontMetrics.GlyphMetric
		{
			Label = "r",
			Count = 600
		});
		metrics.entries.Add("s", new FontMetrics.GlyphMetric
		{
			Label = "s",
			Count = 600
		});
		metrics.entries.Add("t", new FontMetrics.GlyphMetric
		{
			Label = "t",
			Count = 600
		});
		metrics.entries.Add("u", new FontMetrics.GlyphMetric
		{
			Label = "u",
			Count = 600
		});
		metrics.entries.Add("v", new FontMetrics.GlyphMetric
		{
			Label = "v",
			Count = 600
		});
		metrics.entries.Add("w", new FontMetrics.GlyphMetric
		{
			Label = "w",
			Count = 600
		});
		metrics.entries.Add("x", new FontMetrics.GlyphMetric
		{
			Label = "x",
			Count = 600
		});
		metrics.entries.Add("y", new FontMetrics.GlyphMetric
		{
			Label = "y",
			Count = 600
		});
		metrics.entries.Add("z", new FontMetrics.GlyphMetric
		{
			Label = "z",
			Count = 600
		});
		metrics.entries.Add("braceleft", new FontMetrics.GlyphMetric
		{
			Label = "braceleft",
			Count = 600
		});
		// bar is the solid vertical line, and brokenbar, added later, is a separate key. Mapping
		// one to the other leaves widths unchanged.
		metrics.entries.Add("bar", new FontMetrics.GlyphMetric
		{
			Label = "bar",
			Count = 600
		});
		metrics.entries.Add("braceright", new FontMetrics.GlyphMetric
		{
			Label = "braceright",
			Count = 600
		});
		// Entries from space up to here follow the printable ASCII order. Everything after this
		// point is appended in a fixed sequence that is neither alphabetical nor by code. Nothing
		// here depends on that order for keyed access, so a new name can go at the end.
		metrics.entries.Add("asciitilde", new FontMetrics.GlyphMetric
		{
			Label = "asciitilde",
			Count = 600
		});
		// From here on the names cover accented Latin letters, currency signs, typographic
		// punctuation and a few math symbols. Every one of them still has Count = 600, so text
		// using them measures exactly like plain ASCII of the same glyph count.
		metrics.entries.Add("exclamdown", new FontMetrics.GlyphMetric
		{
			Label = "exclamdown",
			Count = 600
		});
		// The currency signs are keyed by glyph name: cent, sterling, yen, florin, currency and,
		// at the very end, Euro. A price like "€5" is Euro plus five, 2 × 600 = 1200 units, the
		// same as "$5".
		metrics.entries.Add("cent", new FontMetrics.GlyphMetric
		{
			Label = "cent",
			Count = 600
		});
		metrics.entries.Add("sterling", new FontMetrics.GlyphMetric
		{
			Label = "sterling",
			Count = 600
		});
		// fraction is the fraction slash, a separate key from slash above. A run built from three,
		// fraction and four measures 3 × 600 = 1800 units, while the ready-made threequarters
		// glyph added later measures 600.
		metrics.entries.Add("fraction", new FontMetrics.GlyphMetric
		{
			Label = "fraction",
			Count = 600
		});
		metrics.entries.Add("yen", new FontMetrics.GlyphMetric
		{
			Label = "yen",
			Count = 600
		});
		metrics.entries.Add("florin", new FontMetrics.GlyphMetric
		{
			Label = "florin",
			Count = 600
		});
		metrics.entries.Add("section", new FontMetrics.GlyphMetric
		{
			Label = "section",
			Count = 600
		});
		metrics.entries.Add("currency", new FontMetrics.GlyphMetric
		{
			Label = "currency",
			Count = 600
		});
		// quotesingle is the straight apostrophe glyph. quoteright, in the earlier block, also
		// covers the apostrophe slot, so a mapper must decide which of the two an apostrophe
		// character becomes. Either choice measures 600.
		metrics.entries.Add("quotesingle", new FontMetrics.GlyphMetric
		{
			Label = "quotesingle",
			Count = 600
		});
		metrics.entries.Add("quotedblleft", new FontMetrics.GlyphMetric
		{
			Label = "quotedblleft",
			Count = 600
		});
		metrics.entries.Add("guillemotleft", new FontMetrics.GlyphMetric
		{
			Label = "guillemotleft",
			Count = 600
		});
		// Single and double guillemets are four separate keys: guilsinglleft, guilsinglright,
		// guillemotleft and guillemotright. The double forms are spelled guillemot, and a lookup
		// with any other spelling finds no entry.
		metrics.entries.Add("guilsinglleft", new FontMetrics.GlyphMetric
		{
			Label = "guilsinglleft",
			Count = 600
		});
		metrics.entries.Add("guilsinglright", new FontMetrics.GlyphMetric
		{
			Label = "guilsinglright",
			Count = 600
		});
		// The ligature names fi and fl are single glyphs of width 600. If a caller substitutes a
		// ligature for two letters, the run shrinks from 2 × 600 = 1200 to 600 units. Measuring
		// must happen after any such substitution, or the layout will be 600 units too wide per
		// ligature.
		metrics.entries.Add("fi", new FontMetrics.GlyphMetric
		{
			Label = "fi",
			Count = 600
		});
		metrics.entries.Add("fl", new FontMetrics.GlyphMetric
		{
			Label = "fl",
			Count = 600
		});
		metrics.entries.Add("endash", new FontMetrics.GlyphMetric
		{
			Label = "endash",
			Count = 600
		});
		// dagger and daggerdbl are footnote marks with separate keys. A note marker such as dagger
		// followed by two is two glyphs, or 1200 units.
		metrics.entries.Add("dagger", new FontMetrics.GlyphMetric
		{
			Label = "dagger",
			Count = 600
		});
		metrics.entries.Add("daggerdbl", new FontMetrics.GlyphMetric
		{
			Label = "daggerdbl",
			Count = 600
		});
		metrics.entries.Add("periodcentered", new FontMetrics.GlyphMetric
		{
			Label = "periodcentered",
			Count = 600
		});
		metrics.entries.Add("paragraph", new FontMetrics.GlyphMetric
		{
			Label = "paragraph",
			Count = 600
		});
		// bullet and periodcentered are both small dots, but they are separate keys. A list item
		// that starts with bullet plus a space costs 2 × 600 = 1200 units of indent before its
		// text begins.
		metrics.entries.Add("bullet", new FontMetrics.GlyphMetric
		{
			Label = "bullet",
			Count = 600
		});
		metrics.entries.Add("quotesinglbase", new FontMetrics.GlyphMetric
		{
			Label = "quotesinglbase",
			Count = 600
		});
		metrics.entries.Add("quotedblbase", new FontMetrics.GlyphMetric
		{
			Label = "quotedblbase",
			Count = 600
		});
		metrics.entries.Add("quotedblright", new FontMetrics.GlyphMetric
		{
			Label = "quotedblright",
			Count = 600
		});
		metrics.entries.Add("guillemotright", new FontMetrics.GlyphMetric
		{
			Label = "guillemotright",
			Count = 600
		});
		metrics.entries.Add("ellipsis", new FontMetrics.GlyphMetric
		{
			Label = "ellipsis",
			Count = 600
		});
		metrics.entries.Add("perthousand", new FontMetrics.GlyphMetric
		{
			Label = "perthousand",
			Count = 600
		});
		// questiondown and exclamdown are the inverted opening marks. A word such as "¿Sí?" maps
		// to questiondown, S, iacute and question. That is four glyphs, or 2400 units.
		metrics.entries.Add("questiondown", new FontMetrics.GlyphMetric
		{
			Label = "questiondown",
			Count = 600
		});
		// The spacing accents, from grave through caron, are glyphs in their own right. Measuring
		// a base letter and an accent as two lookups counts 2 × 600 = 1200 units, while a
		// precomposed key such as egrave counts 600. Text therefore has to be mapped to
		// precomposed names, where one exists, before measuring.
		metrics.entries.Add("grave", new FontMetrics.GlyphMetric
		{
			Label = "grave",
			Count = 600
		});
		metrics.entries.Add("acute", new FontMetrics.GlyphMetric
		{
			Label = "acute",
			Count = 600
		});
		metrics.entries.Add("circumflex", new FontMetrics.GlyphMetric
		{
			Label = "circumflex",
			Count = 600
		});
		metrics.entries.Add("tilde", new FontMetrics.GlyphMetric
		{
			Label = "tilde",
			Count = 600
		});
		metrics.entries.Add("macron", new FontMetrics.GlyphMetric
		{
			Label = "macron",
			Count = 600
		});
		metrics.entries.Add("breve", new FontMetrics.GlyphMetric
		{
			Label = "breve",
			Count = 600
		});
		metrics.entries.Add("dotaccent", new FontMetrics.GlyphMetric
		{
			Label = "dotaccent",
			Count = 600
		});
		metrics.entries.Add("dieresis", new FontMetrics.GlyphMetric
		{
			Label = "dieresis",
			Count = 600
		});
		metrics.entries.Add("ring", new FontMetrics.GlyphMetric
		{
			Label = "ring",
			Count = 600
		});
		metrics.entries.Add("cedilla", new FontMetrics.GlyphMetric
		{
			Label = "cedilla",
			Count = 600
		});
		// hungarumlaut also appears as a suffix in keys such as ohungarumlaut and Uhungarumlaut.
		// The spelling must match exactly in every one of them for lookups to succeed.
		metrics.entries.Add("hungarumlaut", new FontMetrics.GlyphMetric
		{
			Label = "hungarumlaut",
			Count = 600
		});
		metrics.entries.Add("ogonek", new FontMetrics.GlyphMetric
		{
			Label = "ogonek",
			Count = 600
		});
		metrics.entries.Add("caron", new FontMetrics.GlyphMetric
		{
			Label = "caron",
			Count = 600
		});
		// emdash, endash and hyphen all take 600 units here. Dash choice affects only which key is
		// read, never the line length.
		metrics.entries.Add("emdash", new FontMetrics.GlyphMetric
		{
			Label = "emdash",
			Count = 600
		});
		// AE and OE are single glyphs. "Æ" as one glyph is 600 units, while spelling it out as A
		// plus E is 1200. The lowercase forms ae and oe follow a few entries later.
		metrics.entries.Add("AE", new FontMetrics.GlyphMetric
		{
			Label = "AE",
			Count = 600
		});
		metrics.entries.Add("ordfeminine", new FontMetrics.GlyphMetric
		{
			Label = "ordfeminine",
			Count = 600
		});
		// Lslash and lslash, like Oslash and oslash, are case pairs added at different points in
		// the list. Nothing here depends on a pair being adjacent, because every access is by key.
		metrics.entries.Add("Lslash", new FontMetrics.GlyphMetric
		{
			Label = "Lslash",
			Count = 600
		});
		metrics.entries.Add("Oslash", new FontMetrics.GlyphMetric
		{
			Label = "Oslash",
			Count = 600
		});
		metrics.entries.Add("OE", new FontMetrics.GlyphMetric
		{
			Label = "OE",
			Count = 600
		});
		metrics.entries.Add("ordmasculine", new FontMetrics.GlyphMetric
		{
			Label = "ordmasculine",
			Count = 600
		});
		metrics.entries.Add("ae", new FontMetrics.GlyphMetric
		{
			Label = "ae",
			Count = 600
		});
		metrics.entries.Add("dotlessi", new FontMetrics.GlyphMetric
		{
			Label = "dotlessi",
			Count = 600
		});
		metrics.entries.Add("lslash", new FontMetrics.GlyphMetric
		{
			Label = "lslash",
			Count = 600
		});
		metrics.entries.Add("oslash", new FontMetrics.GlyphMetric
		{
			Label = "oslash",
			Count = 600
		});
		metrics.entries.Add("oe", new FontMetrics.GlyphMetric
		{
			Label = "oe",
			Count = 600
		});
		// germandbls is the sharp s as a single glyph. Upper-casing it to "SS" doubles its cost
		// from 600 to 1200 units, so any case change must be applied before measuring, not after.
		metrics.entries.Add("germandbls", new FontMetrics.GlyphMetric
		{
			Label = "germandbls",
			Count = 600
		});
		metrics.entries.Add("Idieresis", new FontMetrics.GlyphMetric
		{
			Label = "Idieresis",
			Count = 600
		});
		metrics.entries.Add("eacute", new FontMetrics.GlyphMetric
		{
			Label = "eacute",
			Count = 600
		});
		metrics.entries.Add("abreve", new FontMetrics.GlyphMetric
		{
			Label = "abreve",
			Count = 600
		});
		metrics.entries.Add("uhungarumlaut", new FontMetrics.GlyphMetric
		{
			Label = "uhungarumlaut",
			Count = 600
		});
		metrics.entries.Add("ecaron", new FontMetrics.GlyphMetric
		{
			Label = "ecaron",
			Count = 600
		});
		metrics.entries.Add("Ydieresis", new FontMetrics.GlyphMetric
		{
			Label = "Ydieresis",
			Count = 600
		});
		metrics.entries.Add("divide", new FontMetrics.GlyphMetric
		{
			Label = "divide",
			Count = 600
		});
		metrics.entries.Add("Yacute", new FontMetrics.GlyphMetric
		{
			Label = "Yacute",
			Count = 600
		});
		metrics.entries.Add("Acircumflex", new FontMetrics.GlyphMetric
		{
			Label = "Acircumflex",
			Count = 600
		});
		metrics.entries.Add("aacute", new FontMetrics.GlyphMetric
		{
			Label = "aacute",
			Count = 600
		});
		metrics.entries.Add("Ucircumflex", new FontMetrics.GlyphMetric
		{
			Label = "Ucircumflex",
			Count = 600
		});
		metrics.entries.Add("yacute", new FontMetrics.GlyphMetric
		{
			Label = "yacute",
			Count = 600
		});
		// scommaaccent and scedilla are separate keys, and so are Scommaaccent and Scedilla. A
		// mapper must choose between them from the exact input character, since the table gives no
		// link between them. Both measure 600.
		metrics.entries.Add("scommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "scommaaccent",
			Count = 600
		});
		metrics.entries.Add("ecircumflex", new FontMetrics.GlyphMetric
		{
			Label = "ecircumflex",
			Count = 600
		});
		metrics.entries.Add("Uring", new FontMetrics.GlyphMetric
		{
			Label = "Uring",
			Count = 600
		});
		metrics.entries.Add("Udieresis", new FontMetrics.GlyphMetric
		{
			Label = "Udieresis",
			Count = 600
		});
		metrics.entries.Add("aogonek", new FontMetrics.GlyphMetric
		{
			Label = "aogonek",
			Count = 600
		});
		metrics.entries.Add("Uacute", new FontMetrics.GlyphMetric
		{
			Label = "Uacute",
			Count = 600
		});
		metrics.entries.Add("uogonek", new FontMetrics.GlyphMetric
		{
			Label = "uogonek",
			Count = 600
		});
		metrics.entries.Add("Edieresis", new FontMetrics.GlyphMetric
		{
			Label = "Edieresis",
			Count = 600
		});
		// Dcroat and Eth are distinct keys, and the lowercase dcroat and eth are distinct as well.
		// Mapping text to the wrong one changes only the key that is read, not the width.
		metrics.entries.Add("Dcroat", new FontMetrics.GlyphMetric
		{
			Label = "Dcroat",
			Count = 600
		});
		// commaaccent is the accent on its own, separate from precomposed letters such as
		// Gcommaaccent or ncommaaccent that carry it.
		metrics.entries.Add("commaaccent", new FontMetrics.GlyphMetric
		{
			Label = "commaaccent",
			Count = 600
		});
		metrics.entries.Add("copyright", new FontMetrics.GlyphMetric
		{
			Label = "copyright",
			Count = 600
		});
		metrics.entries.Add("Emacron", new FontMetrics.GlyphMetric
		{
			Label = "Emacron",
			Count = 600
		});
		metrics.entries.Add("ccaron", new FontMetrics.GlyphMetric
		{
			Label = "ccaron",
			Count = 600
		});
		metrics.entries.Add("aring", new FontMetrics.GlyphMetric
		{
			Label = "aring",
			Count = 600
		});
		metrics.entries.Add("Ncommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Ncommaaccent",
			Count = 600
		});
		metrics.entries.Add("lacute", new FontMetrics.GlyphMetric
		{
			Label = "lacute",
			Count = 600
		});
		metrics.entries.Add("agrave", new FontMetrics.GlyphMetric
		{
			Label = "agrave",
			Count = 600
		});
		metrics.entries.Add("Tcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Tcommaaccent",
			Count = 600
		});
		metrics.entries.Add("Cacute", new FontMetrics.GlyphMetric
		{
			Label = "Cacute",
			Count = 600
		});
		metrics.entries.Add("atilde", new FontMetrics.GlyphMetric
		{
			Label = "atilde",
			Count = 600
		});
		metrics.entries.Add("Edotaccent", new FontMetrics.GlyphMetric
		{
			Label = "Edotaccent",
			Count = 600
		});
		metrics.entries.Add("scaron", new FontMetrics.GlyphMetric
		{
			Label = "scaron",
			Count = 600
		});
		metrics.entries.Add("scedilla", new FontMetrics.GlyphMetric
		{
			Label = "scedilla",
			Count = 600
		});
		metrics.entries.Add("iacute", new FontMetrics.GlyphMetric
		{
			Label = "iacute",
			Count = 600
		});
		metrics.entries.Add("lozenge", new FontMetrics.GlyphMetric
		{
			Label = "lozenge",
			Count = 600
		});
		metrics.entries.Add("Rcaron", new FontMetrics.GlyphMetric
		{
			Label = "Rcaron",
			Count = 600
		});
		metrics.entries.Add("Gcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Gcommaaccent",
			Count = 600
		});
		metrics.entries.Add("ucircumflex", new FontMetrics.GlyphMetric
		{
			Label = "ucircumflex",
			Count = 600
		});
		metrics.entries.Add("acircumflex", new FontMetrics.GlyphMetric
		{
			Label = "acircumflex",
			Count = 600
		});
		metrics.entries.Add("Amacron", new FontMetrics.GlyphMetric
		{
			Label = "Amacron",
			Count = 600
		});
		metrics.entries.Add("rcaron", new FontMetrics.GlyphMetric
		{
			Label = "rcaron",
			Count = 600
		});
		metrics.entries.Add("ccedilla", new FontMetrics.GlyphMetric
		{
			Label = "ccedilla",
			Count = 600
		});
		metrics.entries.Add("Zdotaccent", new FontMetrics.GlyphMetric
		{
			Label = "Zdotaccent",
			Count = 600
		});
		metrics.entries.Add("Thorn", new FontMetrics.GlyphMetric
		{
			Label = "Thorn",
			Count = 600
		});
		metrics.entries.Add("Omacron", new FontMetrics.GlyphMetric
		{
			Label = "Omacron",
			Count = 600
		});
		metrics.entries.Add("Racute", new FontMetrics.GlyphMetric
		{
			Label = "Racute",
			Count = 600
		});
		metrics.entries.Add("Sacute", new FontMetrics.GlyphMetric
		{
			Label = "Sacute",
			Count = 600
		});
		metrics.entries.Add("dcaron", new FontMetrics.GlyphMetric
		{
			Label = "dcaron",
			Count = 600
		});
		metrics.entries.Add("Umacron", new FontMetrics.GlyphMetric
		{
			Label = "Umacron",
			Count = 600
		});
		metrics.entries.Add("uring", new FontMetrics.GlyphMetric
		{
			Label = "uring",
			Count = 600
		});
		// threesuperior, twosuperior and onesuperior are raised digits with their own keys. "m²"
		// as m plus twosuperior is 1200 units, while "m^2" uses three keys and 1800.
		metrics.entries.Add("threesuperior", new FontMetrics.GlyphMetric
		{
			Label = "threesuperior",
			Count = 600
		});
		metrics.entries.Add("Ograve", new FontMetrics.GlyphMetric
		{
			Label = "Ograve",
			Count = 600
		});
		metrics.entries.Add("Agrave", new FontMetrics.GlyphMetric
		{
			Label = "Agrave",
			Count = 600
		});
		metrics.entries.Add("Abreve", new FontMetrics.GlyphMetric
		{
			Label = "Abreve",
			Count = 600
		});
		metrics.entries.Add("multiply", new FontMetrics.GlyphMetric
		{
			Label = "multiply",
			Count = 600
		});
		metrics.entries.Add("uacute", new FontMetrics.GlyphMetric
		{
			Label = "uacute",
			Count = 600
		});
		metrics.entries.Add("Tcaron", new FontMetrics.GlyphMetric
		{
			Label = "Tcaron",
			Count = 600
		});
		// The math glyphs, such as partialdiff, summation, Delta, radical, lessequal,
		// greaterequal, notequal and lozenge, carry 600 like everything else. A formula line is
		// therefore measured purely by counting its glyphs.
		metrics.entries.Add("partialdiff", new FontMetrics.GlyphMetric
		{
			Label = "partialdiff",
			Count = 600
		});
		metrics.entries.Add("ydieresis", new FontMetrics.GlyphMetric
		{
			Label = "ydieresis",
			Count = 600
		});
		metrics.entries.Add("Nacute", new FontMetrics.GlyphMetric
		{
			Label = "Nacute",
			Count = 600
		});
		metrics.entries.Add("icircumflex", new FontMetrics.GlyphMetric
		{
			Label = "icircumflex",
			Count = 600
		});
		metrics.entries.Add("Ecircumflex", new FontMetrics.GlyphMetric
		{
			Label = "Ecircumflex",
			Count = 600
		});
		metrics.entries.Add("adieresis", new FontMetrics.GlyphMetric
		{
			Label = "adieresis",
			Count = 600
		});
		metrics.entries.Add("edieresis", new FontMetrics.GlyphMetric
		{
			Label = "edieresis",
			Count = 600
		});
		metrics.entries.Add("cacute", new FontMetrics.GlyphMetric
		{
			Label = "cacute",
			Count = 600
		});
		metrics.entries.Add("nacute", new FontMetrics.GlyphMetric
		{
			Label = "nacute",
			Count = 600
		});
		metrics.entries.Add("umacron", new FontMetrics.GlyphMetric
		{
			Label = "umacron",
			Count = 600
		});
		metrics.entries.Add("Ncaron", new FontMetrics.GlyphMetric
		{
			Label = "Ncaron",
			Count = 600
		});
		metrics.entries.Add("Iacute", new FontMetrics.GlyphMetric
		{
			Label = "Iacute",
			Count = 600
		});
		metrics.entries.Add("plusminus", new FontMetrics.GlyphMetric
		{
			Label = "plusminus",
			Count = 600
		});
		metrics.entries.Add("brokenbar", new FontMetrics.GlyphMetric
		{
			Label = "brokenbar",
			Count = 600
		});
		metrics.entries.Add("registered", new FontMetrics.GlyphMetric
		{
			Label = "registered",
			Count = 600
		});
		metrics.entries.Add("Gbreve", new FontMetrics.GlyphMetric
		{
			Label = "Gbreve",
			Count = 600
		});
		metrics.entries.Add("Idotaccent", new FontMetrics.GlyphMetric
		{
			Label = "Idotaccent",
			Count = 600
		});
		metrics.entries.Add("summation", new FontMetrics.GlyphMetric
		{
			Label = "summation",
			Count = 600
		});
		metrics.entries.Add("Egrave", new FontMetrics.GlyphMetric
		{
			Label = "Egrave",
			Count = 600
		});
		metrics.entries.Add("racute", new FontMetrics.GlyphMetric
		{
			Label = "racute",
			Count = 600
		});
		metrics.entries.Add("omacron", new FontMetrics.GlyphMetric
		{
			Label = "omacron",
			Count = 600
		});
		metrics.entries.Add("Zacute", new FontMetrics.GlyphMetric
		{
			Label = "Zacute",
			Count = 600
		});
		metrics.entries.Add("Zcaron", new FontMetrics.GlyphMetric
		{
			Label = "Zcaron",
			Count = 600
		});
		metrics.entries.Add("greaterequal", new FontMetrics.GlyphMetric
		{
			Label = "greaterequal",
			Count = 600
		});
		metrics.entries.Add("Eth", new FontMetrics.GlyphMetric
		{
			Label = "Eth",
			Count = 600
		});
		metrics.entries.Add("Ccedilla", new FontMetrics.GlyphMetric
		{
			Label = "Ccedilla",
			Count = 600
		});
		metrics.entries.Add("lcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "lcommaaccent",
			Count = 600
		});
		metrics.entries.Add("tcaron", new FontMetrics.GlyphMetric
		{
			Label = "tcaron",
			Count = 600
		});
		metrics.entries.Add("eogonek", new FontMetrics.GlyphMetric
		{
			Label = "eogonek",
			Count = 600
		});
		metrics.entries.Add("Uogonek", new FontMetrics.GlyphMetric
		{
			Label = "Uogonek",
			Count = 600
		});
		metrics.entries.Add("Aacute", new FontMetrics.GlyphMetric
		{
			Label = "Aacute",
			Count = 600
		});
		metrics.entries.Add("Adieresis", new FontMetrics.GlyphMetric
		{
			Label = "Adieresis",
			Count = 600
		});
		metrics.entries.Add("egrave", new FontMetrics.GlyphMetric
		{
			Label = "egrave",
			Count = 600
		});
		metrics.entries.Add("zacute", new FontMetrics.GlyphMetric
		{
			Label = "zacute",
			Count = 600
		});
		metrics.entries.Add("iogonek", new FontMetrics.GlyphMetric
		{
			Label = "iogonek",
			Count = 600
		});
		metrics.entries.Add("Oacute", new FontMetrics.GlyphMetric
		{
			Label = "Oacute",
			Count = 600
		});
		metrics.entries.Add("oacute", new FontMetrics.GlyphMetric
		{
			Label = "oacute",
			Count = 600
		});
		metrics.entries.Add("amacron", new FontMetrics.GlyphMetric
		{
			Label = "amacron",
			Count = 600
		});
		metrics.entries.Add("sacute", new FontMetrics.GlyphMetric
		{
			Label = "sacute",
			Count = 600
		});
		metrics.entries.Add("idieresis", new FontMetrics.GlyphMetric
		{
			Label = "idieresis",
			Count = 600
		});
		metrics.entries.Add("Ocircumflex", new FontMetrics.GlyphMetric
		{
			Label = "Ocircumflex",
			Count = 600
		});
		metrics.entries.Add("Ugrave", new FontMetrics.GlyphMetric
		{
			Label = "Ugrave",
			Count = 600
		});
		metrics.entries.Add("Delta", new FontMetrics.GlyphMetric
		{
			Label = "Delta",
			Count = 600
		});
		metrics.entries.Add("thorn", new FontMetrics.GlyphMetric
		{
			Label = "thorn",
			Count = 600
		});
		metrics.entries.Add("twosuperior", new FontMetrics.GlyphMetric
		{
			Label = "twosuperior",
			Count = 600
		});
		metrics.entries.Add("Odieresis", new FontMetrics.GlyphMetric
		{
			Label = "Odieresis",
			Count = 600
		});
		// "mu" is listed as its own glyph name. A micro sign in input text needs to map to this
		// key to get a width from the table.
		metrics.entries.Add("mu", new FontMetrics.GlyphMetric
		{
			Label = "mu",
			Count = 600
		});
		metrics.entries.Add("igrave", new FontMetrics.GlyphMetric
		{
			Label = "igrave",
			Count = 600
		});
		metrics.entries.Add("ohungarumlaut", new FontMetrics.GlyphMetric
		{
			Label = "ohungarumlaut",
			Count = 600
		});
		metrics.entries.Add("Eogonek", new FontMetrics.GlyphMetric
		{
			Label = "Eogonek",
			Count = 600
		});
		metrics.entries.Add("dcroat", new FontMetrics.GlyphMetric
		{
			Label = "dcroat",
			Count = 600
		});
		metrics.entries.Add("threequarters", new FontMetrics.GlyphMetric
		{
			Label = "threequarters",
			Count = 600
		});
		metrics.entries.Add("Scedilla", new FontMetrics.GlyphMetric
		{
			Label = "Scedilla",
			Count = 600
		});
		metrics.entries.Add("lcaron", new FontMetrics.GlyphMetric
		{
			Label = "lcaron",
			Count = 600
		});
		metrics.entries.Add("Kcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Kcommaaccent",
			Count = 600
		});
		metrics.entries.Add("Lacute", new FontMetrics.GlyphMetric
		{
			Label = "Lacute",
			Count = 600
		});
		metrics.entries.Add("trademark", new FontMetrics.GlyphMetric
		{
			Label = "trademark",
			Count = 600
		});
		metrics.entries.Add("edotaccent", new FontMetrics.GlyphMetric
		{
			Label = "edotaccent",
			Count = 600
		});
		metrics.entries.Add("Igrave", new FontMetrics.GlyphMetric
		{
			Label = "Igrave",
			Count = 600
		});
		metrics.entries.Add("Imacron", new FontMetrics.GlyphMetric
		{
			Label = "Imacron",
			Count = 600
		});
		metrics.entries.Add("Lcaron", new FontMetrics.GlyphMetric
		{
			Label = "Lcaron",
			Count = 600
		});
		// onehalf, onequarter and threequarters are precomposed fractions at 600 each. The text
		// "1/2", spelled with one, slash and two, measures 1800, three times the single glyph.
		metrics.entries.Add("onehalf", new FontMetrics.GlyphMetric
		{
			Label = "onehalf",
			Count = 600
		});
		metrics.entries.Add("lessequal", new FontMetrics.GlyphMetric
		{
			Label = "lessequal",
			Count = 600
		});
		metrics.entries.Add("ocircumflex", new FontMetrics.GlyphMetric
		{
			Label = "ocircumflex",
			Count = 600
		});
		metrics.entries.Add("ntilde", new FontMetrics.GlyphMetric
		{
			Label = "ntilde",
			Count = 600
		});
		metrics.entries.Add("Uhungarumlaut", new FontMetrics.GlyphMetric
		{
			Label = "Uhungarumlaut",
			Count = 600
		});
		metrics.entries.Add("Eacute", new FontMetrics.GlyphMetric
		{
			Label = "Eacute",
			Count = 600
		});
		metrics.entries.Add("emacron", new FontMetrics.GlyphMetric
		{
			Label = "emacron",
			Count = 600
		});
		metrics.entries.Add("gbreve", new FontMetrics.GlyphMetric
		{
			Label = "gbreve",
			Count = 600
		});
		metrics.entries.Add("onequarter", new FontMetrics.GlyphMetric
		{
			Label = "onequarter",
			Count = 600
		});
		metrics.entries.Add("Scaron", new FontMetrics.GlyphMetric
		{
			Label = "Scaron",
			Count = 600
		});
		metrics.entries.Add("Scommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Scommaaccent",
			Count = 600
		});
		metrics.entries.Add("Ohungarumlaut", new FontMetrics.GlyphMetric
		{
			Label = "Ohungarumlaut",
			Count = 600
		});
		metrics.entries.Add("degree", new FontMetrics.GlyphMetric
		{
			Label = "degree",
			Count = 600
		});
		metrics.entries.Add("ograve", new FontMetrics.GlyphMetric
		{
			Label = "ograve",
			Count = 600
		});
		metrics.entries.Add("Ccaron", new FontMetrics.GlyphMetric
		{
			Label = "Ccaron",
			Count = 600
		});
		metrics.entries.Add("ugrave", new FontMetrics.GlyphMetric
		{
			Label = "ugrave",
			Count = 600
		});
		metrics.entries.Add("radical", new FontMetrics.GlyphMetric
		{
			Label = "radical",
			Count = 600
		});
		metrics.entries.Add("Dcaron", new FontMetrics.GlyphMetric
		{
			Label = "Dcaron",
			Count = 600
		});
		metrics.entries.Add("rcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "rcommaaccent",
			Count = 600
		});
		metrics.entries.Add("Ntilde", new FontMetrics.GlyphMetric
		{
			Label = "Ntilde",
			Count = 600
		});
		metrics.entries.Add("otilde", new FontMetrics.GlyphMetric
		{
			Label = "otilde",
			Count = 600
		});
		metrics.entries.Add("Rcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Rcommaaccent",
			Count = 600
		});
		metrics.entries.Add("Lcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "Lcommaaccent",
			Count = 600
		});
		metrics.entries.Add("Atilde", new FontMetrics.GlyphMetric
		{
			Label = "Atilde",
			Count = 600
		});
		metrics.entries.Add("Aogonek", new FontMetrics.GlyphMetric
		{
			Label = "Aogonek",
			Count = 600
		});
		metrics.entries.Add("Aring", new FontMetrics.GlyphMetric
		{
			Label = "Aring",
			Count = 600
		});
		metrics.entries.Add("Otilde", new FontMetrics.GlyphMetric
		{
			Label = "Otilde",
			Count = 600
		});
		metrics.entries.Add("zdotaccent", new FontMetrics.GlyphMetric
		{
			Label = "zdotaccent",
			Count = 600
		});
		metrics.entries.Add("Ecaron", new FontMetrics.GlyphMetric
		{
			Label = "Ecaron",
			Count = 600
		});
		metrics.entries.Add("Iogonek", new FontMetrics.GlyphMetric
		{
			Label = "Iogonek",
			Count = 600
		});
		metrics.entries.Add("kcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "kcommaaccent",
			Count = 600
		});
		// minus sits far from hyphen in the list. To change an existing name such as this one,
		// edit its entry in place rather than adding a second Add with the same key elsewhere.
		metrics.entries.Add("minus", new FontMetrics.GlyphMetric
		{
			Label = "minus",
			Count = 600
		});
		metrics.entries.Add("Icircumflex", new FontMetrics.GlyphMetric
		{
			Label = "Icircumflex",
			Count = 600
		});
		metrics.entries.Add("ncaron", new FontMetrics.GlyphMetric
		{
			Label = "ncaron",
			Count = 600
		});
		metrics.entries.Add("tcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "tcommaaccent",
			Count = 600
		});
		metrics.entries.Add("logicalnot", new FontMetrics.GlyphMetric
		{
			Label = "logicalnot",
			Count = 600
		});
		metrics.entries.Add("odieresis", new FontMetrics.GlyphMetric
		{
			Label = "odieresis",
			Count = 600
		});
		metrics.entries.Add("udieresis", new FontMetrics.GlyphMetric
		{
			Label = "udieresis",
			Count = 600
		});
		metrics.entries.Add("notequal", new FontMetrics.GlyphMetric
		{
			Label = "notequal",
			Count = 600
		});
		metrics.entries.Add("gcommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "gcommaaccent",
			Count = 600
		});
		metrics.entries.Add("eth", new FontMetrics.GlyphMetric
		{
			Label = "eth",
			Count = 600
		});
		metrics.entries.Add("zcaron", new FontMetrics.GlyphMetric
		{
			Label = "zcaron",
			Count = 600
		});
		metrics.entries.Add("ncommaaccent", new FontMetrics.GlyphMetric
		{
			Label = "ncommaaccent",
			Count = 600
		});
		metrics.entries.Add("onesuperior", new FontMetrics.GlyphMetric
		{
			Label = "onesuperior",
			Count = 600
		});
		// New glyph names belong among these Add calls and before the return. The name assignment
		// near the top and the Adds do not depend on each other, so their relative order is free.
		metrics.entries.Add("imacron", new FontMetrics.GlyphMetric
		{
			Label = "imacron",
			Count = 600
		});
		// Euro is the last name added. With it the table holds 315 entries, from space through
		// Euro. A name absent from this list has no entry at all, so any glyph not listed needs
		// handling by the caller.
		metrics.entries.Add("Euro", new FontMetrics.GlyphMetric
		{
			Label = "Euro",
			Count = 600
		});
		// The instance is returned fully populated, with the face name and every entry set.
		// Callers get their own table per call, and changes one makes to it are not seen by
		// another.
		return metrics;
	}
}
