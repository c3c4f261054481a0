internal partial class FontMetrics
{
	/// <summary>
	/// Builds and returns a new FontMetrics for the name "Times-Bold", filling its entries
	/// collection with one GlyphMetric per glyph name, keyed by that name and carrying an integer
	/// Count. Each entry repeats its key as the Label, so a caller can look up by name and still
	/// read the name back from the value. The Count values run from 167 (fraction) up to 1000
	/// (percent, W, emdash and others). For example, looking up "H" then "i" gives 778 and 278.
	/// Every call allocates a fresh instance and fresh GlyphMetric objects, so callers that change
	/// the result do not affect later calls.
	/// </summary>
	private static FontMetrics CreateTimesBold()
	{
		// The nested `entries = { ... }` form is a collection initializer, not an assignment: it
		// calls Add on the entries collection the new object already holds, once for each key and
		// GlyphMetric pair. The FontMetrics constructor or field initializer must therefore create
		// entries before this runs, or the first Add fails with a NullReferenceException. The name
		// is set in the same initializer, so both are in place before the object is returned.
		// Lookups go by key, so reordering the pairs does not change any result.
		return new FontMetrics
		{
			name = "Times-Bold",
			entries =
			{
				{
					"space",
					new GlyphMetric
					{
						Label = "space",
						Count = 250
					}
				},
				{
					"exclam",
					new GlyphMetric
					{
						Label = "exclam",
						Count = 333
					}
				},
				{
					"quotedbl",
					new GlyphMetric
					{
						Label = "quotedbl",
						Count = 555
					}
				},
				{
					"numbersign",
					new GlyphMetric
					{
						Label = "numbersign",
						Count = 500
					}
				},
				{
					"dollar",
					new GlyphMetric
					{
						Label = "dollar",
						Count = 500
					}
				},
				{
					"percent",
					new GlyphMetric
					{
						Label = "percent",
						Count = 1000
					}
				},
				{
					"ampersand",
					new GlyphMetric
					{
						Label = "ampersand",
						Count = 833
					}
				},
				{
					"quoteright",
					new GlyphMetric
					{
						Label = "quoteright",
						Count = 333
					}
				},
				{
					"parenleft",
					new GlyphMetric
					{
						Label = "parenleft",
						Count = 333
					}
				},
				{
					"parenright",
					new GlyphMetric
					{
						Label = "parenright",
						Count = 333
					}
				},
				{
					"asterisk",
					new GlyphMetric
					{
						Label = "asterisk",
						Count = 500
					}
				},
				{
					"plus",
					new GlyphMetric
					{
						Label = "plus",
						Count = 570
					}
				},
				{
					"comma",
					new GlyphMetric
					{
						Label = "comma",
						Count = 250
					}
				},
				{
					"hyphen",
					new GlyphMetric
					{
						Label = "hyphen",
						Count = 333
					}
				},
				{
					"period",
					new GlyphMetric
					{
						Label = "period",
						Count = 250
					}
				},
				{
					"slash",
					new GlyphMetric
					{
						Label = "slash",
						Count = 278
					}
				},
				{
					"zero",
					new GlyphMetric
					{
						Label = "zero",
						Count = 500
					}
				},
				{
					"one",
					new GlyphMetric
					{
						Label = "one",
						Count = 500
					}
				},
				{
					"two",
					new GlyphMetric
					{
						Label = "two",
						Count = 500
					}
				},
				{
					"three",
					new GlyphMetric
					{
						Label = "three",
						Count = 500
					}
				},
				{
					"four",
					new GlyphMetric
					{
						Label = "four",
						Count = 500
					}
				},
				{
					"five",
					new GlyphMetric
					{
						Label = "five",
						Count = 500
					}
				},
				{
					"six",
					new GlyphMetric
					{
						Label = "six",
						Count = 500
					}
				},
				{
					"seven",
					new GlyphMetric
					{
						Label = "seven",
						Count = 500
					}
				},
				{
					"eight",
					new GlyphMetric
					{
						Label = "eight",
						Count = 500
					}
				},
				{
					"nine",
					new GlyphMetric
					{
						Label = "nine",
						Count = 500
					}
				},
				{
					"colon",
					new GlyphMetric
					{
						Label = "colon",
						Count = 333
					}
				},
				{
					"semicolon",
					new GlyphMetric
					{
						Label = "semicolon",
						Count = 333
					}
				},
				{
					"less",
					new GlyphMetric
					{
						Label = "less",
						Count = 570
					}
				},
				{
					"equal",
					new GlyphMetric
					{
						Label = "equal",
						Count = 570
					}
				},
				{
					"greater",
					new GlyphMetric
					{
						Label = "greater",
						Count = 570
					}
				},
				{
					"question",
					new GlyphMetric
					{
						Label = "question",
						Count = 500
					}
				},
				{
					"at",
					new GlyphMetric
					{
						Label = "at",
						Count = 930
					}
				},
				{
					"A",
					new GlyphMetric
					{
						Label = "A",
						Count = 722
					}
				},
				{
					"B",
					new GlyphMetric
					{
						Label = "B",
						Count = 667
					}
				},
				{
					"C",
					new GlyphMetric
					{
						Label = "C",
						Count = 722
					}
				},
				{
					"D",
					new GlyphMetric
					{
						Label = "D",
						Count = 722
					}
				},
				{
					"E",
					new GlyphMetric
					{
						Label = "E",
						Count = 667
					}
				},
				{
					"F",
					new GlyphMetric
					{
						Label = "F",
						Count = 611
					}
				},
				{
					"G",
					new GlyphMetric
					{
						Label = "G",
						Count = 778
					}
				},
				{
					"H",
					new GlyphMetric
					{
						Label = "H",
						Count = 778
					}
				},
				{
					"I",
					new GlyphMetric
					{
						Label = "I",
						Count = 389
					}
				},
				{
					"J",
					new GlyphMetric
					{
						Label = "J",
						Count = 500
					}
				},
				{
					"K",
					new GlyphMetric
					{
						Label = "K",
						Count = 778
					}
				},
				{
					"L",
					new GlyphMetric
					{
						Label = "L",
						Count = 667
					}
				},
				{
					"M",
					new GlyphMetric
					{
						Label = "M",
						Count = 944
					}
				},
				{
					"N",
					new GlyphMetric
					{
						Label = "N",
						Count = 722
					}
				},
				{
					"O",
					new GlyphMetric
					{
						Label = "O",
						Count = 778
					}
				},
				{
					"P",
					new GlyphMetric
					{
						Label = "P",
						Count = 611
					}
				},
				{
					"Q",
					new GlyphMetric
					{
						Label = "Q",
						Count = 778
					}
				},
				{
					"R",
					new GlyphMetric
					{
						Label = "R",
						Count = 722
					}
				},
				{
					"S",
					new GlyphMetric
					{
						Label = "S",
						Count = 556
					}
				},
				{
					"T",
					new GlyphMetric
					{
						Label = "T",
						Count = 667
					}
				},
				{
					"U",
					new GlyphMetric
					{
						Label = "U",
						Count = 722
					}
				},
				{
					"V",
					new GlyphMetric
					{
						Label = "V",
						Count = 722
					}
				},
				{
					"W",
					new GlyphMetric
					{
						Label = "W",
						Count = 1000
					}
				},
				{
					"X",
					new GlyphMetric
					{
						Label = "X",
						Count = 722
					}
				},
				{
					"Y",
					new GlyphMetric
					{
						Label = "Y",
						Count = 722
					}
				},
				{
					"Z",
					new GlyphMetric
					{
						Label = "Z",
						Count = 667
					}
				},
				{
					"bracketleft",
					new GlyphMetric
					{
						Label = "bracketleft",
						Count = 333
					}
				},
				{
					"backslash",
					new GlyphMetric
					{
						Label = "backslash",
						Count = 278
					}
				},
				{
					"bracketright",
					new GlyphMetric
					{
						Label = "bracketright",
						Count = 333
					}
				},
				{
					"asciicircum",
					new GlyphMetric
					{
						Label = "asciicircum",
						Count = 581
					}
				},
				{
					"underscore",
					new GlyphMetric
					{
						Label = "underscore",
						Count = 500
					}
				},
				{
					"quoteleft",
					new GlyphMetric
					{
						Label = "quoteleft",
						Count = 333
					}
				},
				{
					"a",
					new GlyphMetric
					{
						Label = "a",
						Count = 500
					}
				},
				{
					"b",
					new GlyphMetric
					{
						Label = "b",
						Count = 556
					}
				},
				{
					"c",
					new GlyphMetric
					{
						Label = "c",
						Count = 444
					}
				},
				{
					"d",
					new GlyphMetric
					{
						Label = "d",
						Count = 556
					}
				},
				{
					"e",
					new GlyphMetric
					{
						Label = "e",
						Count = 444
					}
				},
				{
					"f",
					new GlyphMetric
					{
						Label = "f",
						Count = 333
					}
				},
				{
					"g",
					new GlyphMetric
					{
						Label = "g",
						Count = 500
					}
				},
				{
					"h",
					new GlyphMetric
					{
						Label = "h",
						Count = 556
					}
				},
				{
					"i",
					new GlyphMetric
					{
						Label = "i",
						Count = 278
					}
				},
				{
					"j",
					new GlyphMetric
					{
						Label = "j",
						Count = 333
					}
				},
				{
					"k",
					new GlyphMetric
					{
						Label = "k",
						Count = 556
					}
				},
				{
					"l",
					new GlyphMetric
					{
						Label = "l",
						Count = 278
					}
				},
				{
					"m",
					new GlyphMetric
					{
						Label = "m",
						Count = 833
					}
				},
				{
					"n",
					new GlyphMetric
					{
						Label = "n",
						Count = 556
					}
				},
				{
					"o",
					new GlyphMetric
					{
						Label = "o",
						Count = 500
					}
				},
				{
					"p",
					new GlyphMetric
					{
						Label = "p",
						Count = 556
					}
				},
				{
					"q",
					new GlyphMetric
					{
						Label = "q",
						Count = 556
					}
				},
				{
					"r",
					new GlyphMetric
					{
						Label = "r",
						Count = 444
					}
				},
				{
					"s",
					new GlyphMetric
					{
						Label = "s",
						Count = 389
					}
				},
				{
					"t",
					new GlyphMetric
					{
						Label = "t",
						Count = 333
					}
				},
				{
					"u",
					new GlyphMetric
					{
						Label = "u",
						Count = 556
					}
				},
				{
					"v",
					new GlyphMetric
					{
						Label = "v",
						Count = 500
					}
				},
				{
					"w",
					new GlyphMetric
					{
						Label = "w",
						Count = 722
					}
				},
				{
					"x",
					new GlyphMetric
					{
						Label = "x",
						Count = 500
					}
				},
				{
					"y",
					new GlyphMetric
					{
						Label = "y",
						Count = 500
					}
				},
				{
					"z",
					new GlyphMetric
					{
						Label = "z",
						Count = 444
					}
				},
				{
					"braceleft",
					new GlyphMetric
					{
						Label = "braceleft",
						Count = 394
					}
				},
				{
					"bar",
					new GlyphMetric
					{
						Label = "bar",
						Count = 220
					}
				},
				{
					"braceright",
					new GlyphMetric
					{
						Label = "braceright",
						Count = 394
					}
				},
				{
					"asciitilde",
					new GlyphMetric
					{
						Label = "asciitilde",
						Count = 520
					}
				},
				{
					"exclamdown",
					new GlyphMetric
					{
						Label = "exclamdown",
						Count = 333
					}
				},
				{
					"cent",
					new GlyphMetric
					{
						Label = "cent",
						Count = 500
					}
				},
				{
					"sterling",
					new GlyphMetric
					{
						Label = "sterling",
						Count = 500
					}
				},
				{
					"fraction",
					new GlyphMetric
					{
						Label = "fraction",
						Count = 167
					}
				},
				{
					"yen",
					new GlyphMetric
					{
						Label = "yen",
						Count = 500
					}
				},
				{
					"florin",
					new GlyphMetric
					{
						Label = "florin",
						Count = 500
					}
				},
				{
					"section",
					new GlyphMetric
					{
						Label = "section",
						Count = 500
					}
				},
				{
					"currency",
					new GlyphMetric
					{
						Label = "currency",
						Count = 500
					}
				},
				{
					"quotesingle",
					new GlyphMetric
					{
						Label = "quotesingle",
						Count = 278
					}
				},
				{
					"quotedblleft",
					new GlyphMetric
					{
						Label = "quotedblleft",
						Count = 500
					}
				},
				{
					"guillemotleft",
					new GlyphMetric
					{
						Label = "guillemotleft",
						Count = 500
					}
				},
				{
					"guilsinglleft",
					new GlyphMetric
					{
						Label = "guilsinglleft",
						Count = 333
					}
				},
				{
					"guilsinglright",
					new GlyphMetric
					{
						Label = "guilsinglright",
						Count = 333
					}
				},
				{
					"fi",
					new GlyphMetric
					{
						Label = "fi",
						Count = 556
					}
				},
				{
					"fl",
					new GlyphMetric
					{
						Label = "fl",
						Count = 556
					}
				},
				{
					"endash",
					new GlyphMetric
					{
						Label = "endash",
						Count = 500
					}
				},
				{
					"dagger",
					new GlyphMetric
					{
						Label = "dagger",
						Count = 500
					}
				},
				{
					"daggerdbl",
					new GlyphMetric
					{
						Label = "daggerdbl",
						Count = 500
					}
				},
				{
					"periodcentered",
					new GlyphMetric
					{
						Label = "periodcentered",
						Count = 250
					}
				},
				{
					"paragraph",
					new GlyphMetric
					{
						Label = "paragraph",
						Count = 540
					}
				},
				{
					"bullet",
					new GlyphMetric
					{
						Label = "bullet",
						Count = 350
					}
				},
				{
					"quotesinglbase",
					new GlyphMetric
					{
						Label = "quotesinglbase",
						Count = 333
					}
				},
				{
					"quotedblbase",
					new GlyphMetric
					{
						Label = "quotedblbase",
						Count = 500
					}
				},
				{
					"quotedblright",
					new GlyphMetric
					{
						Label = "quotedblright",
						Count = 500
					}
				},
				{
					"guillemotright",
					new GlyphMetric
					{
						Label = "guillemotright",
						Count = 500
					}
				},
				{
					"ellipsis",
					new GlyphMetric
					{
						Label = "ellipsis",
						Count = 1000
					}
				},
				{
					"perthousand",
					new GlyphMetric
					{
						Label = "perthousand",
						Count = 1000
					}
				},
				{
					"questiondown",
					new GlyphMetric
					{
						Label = "questiondown",
						Count = 500
					}
				},
				{
					"grave",
					new GlyphMetric
					{
						Label = "grave",
						Count = 333
					}
				},
				{
					"acute",
					new GlyphMetric
					{
						Label = "acute",
						Count = 333
					}
				},
				{
					"circumflex",
					new GlyphMetric
					{
						Label = "circumflex",
						Count = 333
					}
				},
				{
					"tilde",
					new GlyphMetric
					{
						Label = "tilde",
						Count = 333
					}
				},
				{
					"macron",
					new GlyphMetric
					{
						Label = "macron",
						Count = 333
					}
				},
				{
					"breve",
					new GlyphMetric
					{
						Label = "breve",
						Count = 333
					}
				},
				{
					"dotaccent",
					new GlyphMetric
					{
						Label = "dotaccent",
						Count = 333
					}
				},
				{
					"dieresis",
					new GlyphMetric
					{
						Label = "dieresis",
						Count = 333
					}
				},
				{
					"ring",
					new GlyphMetric
					{
						Label = "ring",
						Count = 333
					}
				},
				{
					"cedilla",
					new GlyphMetric
					{
						Label = "cedilla",
						Count = 333
					}
				},
				{
					"hungarumlaut",
					new GlyphMetric
					{
						Label = "hungarumlaut",
						Count = 333
					}
				},
				{
					"ogonek",
					new GlyphMetric
					{
						Label = "ogonek",
						Count = 333
					}
				},
				{
					"caron",
					new GlyphMetric
					{
						Label = "caron",
						Count = 333
					}
				},
				{
					"emdash",
					new GlyphMetric
					{
						Label = "emdash",
						Count = 1000
					}
				},
				{
					"AE",
					new GlyphMetric
					{
						Label = "AE",
						Count = 1000
					}
				},
				{
					"ordfeminine",
					new GlyphMetric
					{
						Label = "ordfeminine",
						Count = 300
					}
				},
				{
					"Lslash",
					new GlyphMetric
					{
						Label = "Lslash",
						Count = 667
					}
				},
				{
					"Oslash",
					new GlyphMetric
					{
						Label = "Oslash",
						Count = 778
					}
				},
				{
					"OE",
					new GlyphMetric
					{
						Label = "OE",
						Count = 1000
					}
				},
				{
					"ordmasculine",
					new GlyphMetric
					{
						Label = "ordmasculine",
						Count = 330
					}
				},
				{
					"ae",
					new GlyphMetric
					{
						Label = "ae",
						Count = 722
					}
				},
				{
					"dotlessi",
					new GlyphMetric
					{
						Label = "dotlessi",
						Count = 278
					}
				},
				{
					"lslash",
					new GlyphMetric
					{
						Label = "lslash",
						Count = 278
					}
				},
				{
					"oslash",
					new GlyphMetric
					{
						Label = "oslash",
						Count = 500
					}
				},
				{
					"oe",
					new GlyphMetric
					{
						Label = "oe",
						Count = 722
					}
				},
				{
					"germandbls",
					new GlyphMetric
					{
						Label = "germandbls",
						Count = 556
					}
				},
				{
					"Idieresis",
					new GlyphMetric
					{
						Label = "Idieresis",
						Count = 389
					}
				},
				{
					"eacute",
					new GlyphMetric
					{
						Label = "eacute",
						Count = 444
					}
				},
				{
					"abreve",
					new GlyphMetric
					{
						Label = "abreve",
						Count = 500
					}
				},
				{
					"uhungarumlaut",
					new GlyphMetric
					{
						Label = "uhungarumlaut",
						Count = 556
					}
				},
				{
					"ecaron",
					new GlyphMetric
					{
						Label = "ecaron",
						Count = 444
					}
				},
				{
					"Ydieresis",
					new GlyphMetric
					{
						Label = "Ydieresis",
						Count = 722
					}
				},
				{
					"divide",
					new GlyphMetric
					{
						Label = "divide",
						Count = 570
					}
				},
				{
					"Yacute",
					new GlyphMetric
					{
						Label = "Yacute",
						Count = 722
					}
				},
				{
					"Acircumflex",
					new GlyphMetric
					{
						Label = "Acircumflex",
						Count = 722
					}
				},
				{
					"aacute",
					new GlyphMetric
					{
						Label = "aacute",
						Count = 500
					}
				},
				{
					"Ucircumflex",
					new GlyphMetric
					{
						Label = "Ucircumflex",
						Count = 722
					}
				},
				{
					"yacute",
					new GlyphMetric
					{
						Label = "yacute",
						Count = 500
					}
				},
				{
					"scommaaccent",
					new GlyphMetric
					{
						Label = "scommaaccent",
						Count = 389
					}
				},
				{
					"ecircumflex",
					new GlyphMetric
					{
						Label = "ecircumflex",
						Count = 444
					}
				},
				{
					"Uring",
					new GlyphMetric
					{
						Label = "Uring",
						Count = 722
					}
				},
				{
					"Udieresis",
					new GlyphMetric
					{
						Label = "Udieresis",
						Count = 722
					}
				},
				{
					"aogonek",
					new GlyphMetric
					{
						Label = "aogonek",
						Count = 500
					}
				},
				{
					"Uacute",
					new GlyphMetric
					{
						Label = "Uacute",
						Count = 722
					}
				},
				{
					"uogonek",
					new GlyphMetric
					{
						Label = "uogonek",
						Count = 556
					}
				},
				{
					"Edieresis",
					new GlyphMetric
					{
						Label = "Edieresis",
						Count = 667
					}
				},
				{
					"Dcroat",
					new GlyphMetric
					{
						Label = "Dcroat",
						Count = 722
					}
				},
				{
					"commaaccent",
					new GlyphMetric
					{
						Label = "commaaccent",
						Count = 250
					}
				},
				{
					"copyright",
					new GlyphMetric
					{
						Label = "copyright",
						Count = 747
					}
				},
				{
					"Emacron",
					new GlyphMetric
					{
						Label = "Emacron",
						Count = 667
					}
				},
				{
					"ccaron",
					new GlyphMetric
					{
						Label = "ccaron",
						Count = 444
					}
				},
				{
					"aring",
					new GlyphMetric
					{
						Label = "aring",
						Count = 500
					}
				},
				{
					"Ncommaaccent",
					new GlyphMetric
					{
						Label = "Ncommaaccent",
						Count = 722
					}
				},
				{
					"lacute",
					new GlyphMetric
					{
						Label = "lacute",
						Count = 278
					}
				},
				{
					"agrave",
					new GlyphMetric
					{
						Label = "agrave",
						Count = 500
					}
				},
				{
					"Tcommaaccent",
					new GlyphMetric
					{
						Label = "Tcommaaccent",
						Count = 667
					}
				},
				{
					"Cacute",
					new GlyphMetric
					{
						Label = "Cacute",
						Count = 722
					}
				},
				{
					"atilde",
					new GlyphMetric
					{
						Label = "atilde",
						Count = 500
					}
				},
				{
					"Edotaccent",
					new GlyphMetric
					{
						Label = "Edotaccent",
						Count = 667
					}
				},
				{
					"scaron",
					new GlyphMetric
					{
						Label = "scaron",
						Count = 389
					}
				},
				{
					"scedilla",
					new GlyphMetric
					{
						Label = "scedilla",
						Count = 389
					}
				},
				{
					"iacute",
					new GlyphMetric
					{
						Label = "iacute",
						Count = 278
					}
				},
				{
					"lozenge",
					new GlyphMetric
					{
						Label = "lozenge",
						Count = 494
					}
				},
				{
					"Rcaron",
					new GlyphMetric
					{
						Label = "Rcaron",
						Count = 722
					}
				},
				{
					"Gcommaaccent",
					new GlyphMetric
					{
						Label = "Gcommaaccent",
						Count = 778
					}
				},
				{
					"ucircumflex",
					new GlyphMetric
					{
						Label = "ucircumflex",
						Count = 556
					}
				},
				{
					"acircumflex",
					new GlyphMetric
					{
						Label = "acircumflex",
						Count = 500
					}
				},
				{
					"Amacron",
					new GlyphMetric
					{
						Label = "Amacron",
						Count = 722
					}
				},
				{
					"rcaron",
					new GlyphMetric
					{
						Label = "rcaron",
						Count = 444
					}
				},
				{
					"ccedilla",
					new GlyphMetric
					{
						Label = "ccedilla",
						Count = 444
					}
				},
				{
					"Zdotaccent",
					new GlyphMetric
					{
						Label = "Zdotaccent",
						Count = 667
					}
				},
				{
					"Thorn",
					new GlyphMetric
					{
						Label = "Thorn",
						Count = 611
					}
				},
				{
					"Omacron",
					new GlyphMetric
					{
						Label = "Omacron",
						Count = 778
					}
				},
				{
					"Racute",
					new GlyphMetric
					{
						Label = "Racute",
						Count = 722
					}
				},
				{
					"Sacute",
					new GlyphMetric
					{
						Label = "Sacute",
						Count = 556
					}
				},
				{
					"dcaron",
					new GlyphMetric
					{
						Label = "dcaron",
						Count = 672
					}
				},
				{
					"Umacron",
					new GlyphMetric
					{
						Label = "Umacron",
						Count = 722
					}
				},
				{
					"uring",
					new GlyphMetric
					{
						Label = "uring",
						Count = 556
					}
				},
				{
					"threesuperior",
					new GlyphMetric
					{
						Label = "threesuperior",
						Count = 300
					}
				},
				{
					"Ograve",
					new GlyphMetric
					{
						Label = "Ograve",
						Count = 778
					}
				},
				{
					"Agrave",
					new GlyphMetric
					{
						Label = "Agrave",
						Count = 722
					}
				},
				{
					"Abreve",
					new GlyphMetric
					{
						Label = "Abreve",
						Count = 722
					}
				},
				{
					"multiply",
					new GlyphMetric
					{
						Label = "multiply",
						Count = 570
					}
				},
				{
					"uacute",
					new GlyphMetric
					{
						Label = "uacute",
						Count = 556
					}
				},
				{
					"Tcaron",
					new GlyphMetric
					{
						Label = "Tcaron",
						Count = 667
					}
				},
				{
					"partialdiff",
					new GlyphMetric
					{
						Label = "partialdiff",
						Count = 494
					}
				},
				{
					"ydieresis",
					new GlyphMetric
					{
						Label = "ydieresis",
						Count = 500
					}
				},
				{
					"Nacute",
					new GlyphMetric
					{
						Label = "Nacute",
						Count = 722
					}
				},
				{
					"icircumflex",
					new GlyphMetric
					{
						Label = "icircumflex",
						Count = 278
					}
				},
				{
					"Ecircumflex",
					new GlyphMetric
					{
						Label = "Ecircumflex",
						Count = 667
					}
				},
				{
					"adieresis",
					new GlyphMetric
					{
						Label = "adieresis",
						Count = 500
					}
				},
				{
					"edieresis",
					new GlyphMetric
					{
						Label = "edieresis",
						Count = 444
					}
				},
				{
					"cacute",
					new GlyphMetric
					{
						Label = "cacute",
						Count = 444
					}
				},
				{
					"nacute",
					new GlyphMetric
					{
						Label = "nacute",
						Count = 556
					}
				},
				{
					"umacron",
					new GlyphMetric
					{
						Label = "umacron",
						Count = 556
					}
				},
				{
					"Ncaron",
					new GlyphMetric
					{
						Label = "Ncaron",
						Count = 722
					}
				},
				{
					"Iacute",
					new GlyphMetric
					{
						Label = "Iacute",
						Count = 389
					}
				},
				{
					"plusminus",
					new GlyphMetric
					{
						Label = "plusminus",
						Count = 570
					}
				},
				{
					"brokenbar",
					new GlyphMetric
					{
						Label = "brokenbar",
						Count = 220
					}
				},
				{
					"registered",
					new GlyphMetric
					{
						Label = "registered",
						Count = 747
					}
				},
				{
					"Gbreve",
					new GlyphMetric
					{
						Label = "Gbreve",
						Count = 778
					}
				},
				{
					"Idotaccent",
					new GlyphMetric
					{
						Label = "Idotaccent",
						Count = 389
					}
				},
				{
					"summation",
					new GlyphMetric
					{
						Label = "summation",
						Count = 600
					}
				},
				{
					"Egrave",
					new GlyphMetric
					{
						Label = "Egrave",
						Count = 667
					}
				},
				{
					"racute",
					new GlyphMetric
					{
						Label = "racute",
						Count = 444
					}
				},
				{
					"omacron",
					new GlyphMetric
					{
						Label = "omacron",
						Count = 500
					}
				},
				{
					"Zacute",
					new GlyphMetric
					{
						Label = "Zacute",
						Count = 667
					}
				},
				{
					"Zcaron",
					new GlyphMetric
					{
						Label = "Zcaron",
						Count = 667
					}
				},
				{
					"greaterequal",
					new GlyphMetric
					{
						Label = "greaterequal",
						Count = 549
					}
				},
				{
					"Eth",
					new GlyphMetric
					{
						Label = "Eth",
						Count = 722
					}
				},
				{
					"Ccedilla",
					new GlyphMetric
					{
						Label = "Ccedilla",
						Count = 722
					}
				},
				{
					"lcommaaccent",
					new GlyphMetric
					{
						Label = "lcommaaccent",
						Count = 278
					}
				},
				{
					"tcaron",
					new GlyphMetric
					{
						Label = "tcaron",
						Count = 416
					}
				},
				{
					"eogonek",
					new GlyphMetric
					{
						Label = "eogonek",
						Count = 444
					}
				},
				{
					"Uogonek",
					new GlyphMetric
					{
						Label = "Uogonek",
						Count = 722
					}
				},
				{
					"Aacute",
					new GlyphMetric
					{
						Label = "Aacute",
						Count = 722
					}
				},
				{
					"Adieresis",
					new GlyphMetric
					{
						Label = "Adieresis",
						Count = 722
					}
				},
				{
					"egrave",
					new GlyphMetric
					{
						Label = "egrave",
						Count = 444
					}
				},
				{
					"zacute",
					new GlyphMetric
					{
						Label = "zacute",
						Count = 444
					}
				},
				{
					"iogonek",
					new GlyphMetric
					{
						Label = "iogonek",
						Count = 278
					}
				},
				{
					"Oacute",
					new GlyphMetric
					{
						Label = "Oacute",
						Count = 778
					}
				},
				{
					"oacute",
					new GlyphMetric
					{
						Label = "oacute",
						Count = 500
					}
				},
				{
					"amacron",
					new GlyphMetric
					{
						Label = "amacron",
						Count = 500
					}
				},
				{
					"sacute",
					new GlyphMetric
					{
						Label = "sacute",
						Count = 389
					}
				},
				{
					"idieresis",
					new GlyphMetric
					{
						Label = "idieresis",
						Count = 278
					}
				},
				{
					"Ocircumflex",
					new GlyphMetric
					{
						Label = "Ocircumflex",
						Count = 778
					}
				},
				{
					"Ugrave",
					new GlyphMetric
					{
						Label = "Ugrave",
						Count = 722
					}
				},
				{
					"Delta",
					new GlyphMetric
					{
						Label = "Delta",
						Count = 612
					}
				},
				{
					"thorn",
					new GlyphMetric
					{
						Label = "thorn",
						Count = 556
					}
				},
				{
					"twosuperior",
					new GlyphMetric
					{
						Label = "twosuperior",
						Count = 300
					}
				},
				{
					"Odieresis",
					new GlyphMetric
					{
						Label = "Odieresis",
						Count = 778
					}
				},
				{
					"mu",
					new GlyphMetric
					{
						Label = "mu",
						Count = 556
					}
				},
				{
					"igrave",
					new GlyphMetric
					{
						Label = "igrave",
						Count = 278
					}
				},
				{
					"ohungarumlaut",
					new GlyphMetric
					{
						Label = "ohungarumlaut",
						Count = 500
					}
				},
				{
					"Eogonek",
					new GlyphMetric
					{
						Label = "Eogonek",
						Count = 667
					}
				},
				{
					"dcroat",
					new GlyphMetric
					{
						Label = "dcroat",
						Count = 556
					}
				},
				{
					"threequarters",
					new GlyphMetric
					{
						Label = "threequarters",
						Count = 750
					}
				},
				{
					"Scedilla",
					new GlyphMetric
					{
						Label = "Scedilla",
						Count = 556
					}
				},
				{
					"lcaron",
					new GlyphMetric
					{
						Label = "lcaron",
						Count = 394
					}
				},
				{
					"Kcommaaccent",
					new GlyphMetric
					{
						Label = "Kcommaaccent",
						Count = 778
					}
				},
				{
					"Lacute",
					new GlyphMetric
					{
						Label = "Lacute",
						Count = 667
					}
				},
				{
					"trademark",
					new GlyphMetric
					{
						Label = "trademark",
						Count = 1000
					}
				},
				{
					"edotaccent",
					new GlyphMetric
					{
						Label = "edotaccent",
						Count = 444
					}
				},
				{
					"Igrave",
					new GlyphMetric
					{
						Label = "Igrave",
						Count = 389
					}
				},
				{
					"Imacron",
					new GlyphMetric
					{
						Label = "Imacron",
						Count = 389
					}
				},
				{
					"Lcaron",
					new GlyphMetric
					{
						Label = "Lcaron",
						Count = 667
					}
				},
				{
					"onehalf",
					new GlyphMetric
					{
						Label = "onehalf",
						Count = 750
					}
				},
				{
					"lessequal",
					new GlyphMetric
					{
						Label = "lessequal",
						Count = 549
					}
				},
				{
					"ocircumflex",
					new GlyphMetric
					{
						Label = "ocircumflex",
						Count = 500
					}
				},
				{
					"ntilde",
					new GlyphMetric
					{
						Label = "ntilde",
						Count = 556
					}
				},
				{
					"Uhungarumlaut",
					new GlyphMetric
					{
						Label = "Uhungarumlaut",
						Count = 722
					}
				},
				{
					"Eacute",
					new GlyphMetric
					{
						Label = "Eacute",
						Count = 667
					}
				},
				{
					"emacron",
					new GlyphMetric
					{
						Label = "emacron",
						Count = 444
					}
				},
				{
					"gbreve",
					new GlyphMetric
					{
						Label = "gbreve",
						Count = 500
					}
				},
				{
					"onequarter",
					new GlyphMetric
					{
						Label = "onequarter",
						Count = 750
					}
				},
				{
					"Scaron",
					new GlyphMetric
					{
						Label = "Scaron",
						Count = 556
					}
				},
				{
					"Scommaaccent",
					new GlyphMetric
					{
						Label = "Scommaaccent",
						Count = 556
					}
				},
				{
					"Ohungarumlaut",
					new GlyphMetric
					{
						Label = "Ohungarumlaut",
						Count = 778
					}
				},
				{
					"degree",
					new GlyphMetric
					{
						Label = "degree",
						Count = 400
					}
				},
				{
					"ograve",
					new GlyphMetric
					{
						Label = "ograve",
						Count = 500
					}
				},
				{
					"Ccaron",
					new GlyphMetric
					{
						Label = "Ccaron",
						Count = 722
					}
				},
				{
					"ugrave",
					new GlyphMetric
					{
						Label = "ugrave",
						Count = 556
					}
				},
				{
					"radical",
					new GlyphMetric
					{
						Label = "radical",
						Count = 549
					}
				},
				{
					"Dcaron",
					new GlyphMetric
					{
						Label = "Dcaron",
						Count = 722
					}
				},
				{
					"rcommaaccent",
					new GlyphMetric
					{
						Label = "rcommaaccent",
						Count = 444
					}
				},
				{
					"Ntilde",
					new GlyphMetric
					{
						Label = "Ntilde",
						Count = 722
					}
				},
				{
					"otilde",
					new GlyphMetric
					{
						Label = "otilde",
						Count = 500
					}
				},
				{
					"Rcommaaccent",
					new GlyphMetric
					{
						Label = "Rcommaaccent",
						Count = 722
					}
				},
				{
					"Lcommaaccent",
					new GlyphMetric
					{
						Label = "Lcommaaccent",
						Count = 667
					}
				},
				{
					"Atilde",
					new GlyphMetric
					{
						Label = "Atilde",
						Count = 722
					}
				},
				{
					"Aogonek",
					new GlyphMetric
					{
						Label = "Aogonek",
						Count = 722
					}
				},
				{
					"Aring",
					new GlyphMetric
					{
						Label = "Aring",
						Count = 722
					}
				},
				{
					"Otilde",
					new GlyphMetric
					{
						Label = "Otilde",
						Count = 778
					}
				},
				{
					"zdotaccent",
					new GlyphMetric
					{
						Label = "zdotaccent",
						Count = 444
					}
				},
				{
					"Ecaron",
					new GlyphMetric
					{
						Label = "Ecaron",
						Count = 667
					}
				},
				{
					"Iogonek",
					new GlyphMetric
					{
						Label = "Iogonek",
						Count = 389
					}
				},
				{
					"kcommaaccent",
					new GlyphMetric
					{
						Label = "kcommaaccent",
						Count = 556
					}
				},
				{
					"minus",
					new GlyphMetric
					{
						Label = "minus",
						Count = 570
					}
				},
				{
					"Icircumflex",
					new GlyphMetric
					{
						Label = "Icircumflex",
						Count = 389
					}
				},
				{
					"ncaron",
					new GlyphMetric
					{
						Label = "ncaron",
						Count = 556
					}
				},
				{
					"tcommaaccent",
					new GlyphMetric
					{
						Label = "tcommaaccent",
						Count = 333
					}
				},
				{
					"logicalnot",
					new GlyphMetric
					{
						Label = "logicalnot",
						Count = 570
					}
				},
				{
					"odieresis",
					new GlyphMetric
					{
						Label = "odieresis",
						Count = 500
					}
				},
				{
					"udieresis",
					new GlyphMetric
					{
						Label = "udieresis",
						Count = 556
					}
				},
				{
					"notequal",
					new GlyphMetric
					{
						Label = "notequal",
						Count = 549
					}
				},
				{
					"gcommaaccent",
					new GlyphMetric
					{
						Label = "gcommaaccent",
						Count = 500
					}
				},
				{
					"eth",
					new GlyphMetric
					{
						Label = "eth",
						Count = 500
					}
				},
				{
					"zcaron",
					new GlyphMetric
					{
						Label = "zcaron",
						Count = 444
					}
				},
				{
					"ncommaaccent",
					new GlyphMetric
					{
						Label = "ncommaaccent",
						Count = 556
					}
				},
				{
					"onesuperior",
					new GlyphMetric
					{
						Label = "onesuperior",
						Count = 300
					}
				},
				{
					"imacron",
					new GlyphMetric
					{
						Label = "imacron",
						Count = 278
					}
				},
				{
					"Euro",
					new GlyphMetric
					{
						Label = "Euro",
						Count = 500
					}
				}
			}
		};
	}
}
