	internal partial class FontMetrics
	{
		/// <summary>
		/// Builds the advance-width table for the oblique Helvetica face, one of the standard 14
		/// PDF fonts that a reader supplies itself, so text in it can be measured here without a
		/// font file. Each entry maps a PostScript glyph name to its width in thousandths of the
		/// font size, the glyph-space convention for these fonts. A string's width is the sum of
		/// its glyph widths times the font size over 1000. For example, "Hi" at 12 points is (722 +
		/// 222) * 12 / 1000 = 11.328 points. Every call allocates a new FontMetrics and repeats all
		/// 315 Add calls.
		/// </summary>
		private static FontMetrics CreateHelveticaOblique()
		{
			// Every statement below writes into this one instance, and the method hands it out
			// only at the final return. The widths stored are whole glyph units with no font size
			// attached. A size is applied by scaling: 556 at 9 points is 556 * 9 / 1000 = 5.004
			// points.
			FontMetrics metrics = new FontMetrics();
			// This is the exact standard font name for the face. The standard fonts are recognised
			// by exact spelling, including case and the hyphen.
			metrics.name = "Helvetica-Oblique";
			// The key passed to Add and the Label are the same glyph name in every entry. Keep
			// them in step when editing, or a lookup by key and a read of Label will disagree.
			// Names differ by case: "A" and "a", "AE" and "ae", "Eth" and "eth" are separate
			// glyphs with separate widths. Space is 278, so one word gap at 10 points is 2.78
			// points.
			metrics.entries.Add("space", new FontMetrics.GlyphMetric
			{
				Label = "space",
				Count = 278
			});
			// exclam shares 278 with space, period, comma, colon and semicolon. Its inverted form
			// exclamdown is 333, so measuring one in place of the other shifts a line by 55 units,
			// or 0.55 points at 10 points.
			metrics.entries.Add("exclam", new FontMetrics.GlyphMetric
			{
				Label = "exclam",
				Count = 278
			});
			// quotedbl at 355 is the straight double quote. A phrase wrapped in a pair of them
			// adds 710 units, against 666 for quotedblleft plus quotedblright. That is a gap of 44
			// units, or 0.528 points at 12 points.
			metrics.entries.Add("quotedbl", new FontMetrics.GlyphMetric
			{
				Label = "quotedbl",
				Count = 355
			});
			// numbersign matches the digits at 556, so a tag such as #12 measures 3 * 556 = 1668
			// units, 16.68 points at 10 points.
			metrics.entries.Add("numbersign", new FontMetrics.GlyphMetric
			{
				Label = "numbersign",
				Count = 556
			});
			// dollar is a digit's width, so an amount like $5 is 2 * 556 = 1112 units whatever the
			// digit. At 12 points that is 13.344 points.
			metrics.entries.Add("dollar", new FontMetrics.GlyphMetric
			{
				Label = "dollar",
				Count = 556
			});
			// percent is 889, wider than a digit. The string 50% is 556 + 556 + 889 = 2001 units,
			// 20.01 points at 10 points. perthousand further down is wider again at 1000.
			metrics.entries.Add("percent", new FontMetrics.GlyphMetric
			{
				Label = "percent",
				Count = 889
			});
			// ampersand shares 667 with capitals such as A, B, E and S, so A&B is three equal
			// widths, 2001 units.
			metrics.entries.Add("ampersand", new FontMetrics.GlyphMetric
			{
				Label = "ampersand",
				Count = 667
			});
			// quoteright (222) and quotesingle (191) are separate glyphs with separate widths. An
			// apostrophe is measured by whichever name its character is mapped to. Choosing the
			// other name moves each apostrophe by 31 units.
			metrics.entries.Add("quoteright", new FontMetrics.GlyphMetric
			{
				Label = "quoteright",
				Count = 222
			});
			// Both parentheses are 333, the same as hyphen and r. The string (1) measures 333 +
			// 556 + 333 = 1222 units, 12.22 points at 10 points. Square brackets around the same
			// digit give 278 + 556 + 278 = 1112.
			metrics.entries.Add("parenleft", new FontMetrics.GlyphMetric
			{
				Label = "parenleft",
				Count = 333
			});
			// parenright equals parenleft, so a parenthesised run always measures its content plus
			// 666 units, whatever the content.
			metrics.entries.Add("parenright", new FontMetrics.GlyphMetric
			{
				Label = "parenright",
				Count = 333
			});
			// asterisk is 389, below a digit and above the parentheses. A footnote marker such as
			// 1* is 556 + 389 = 945 units.
			metrics.entries.Add("asterisk", new FontMetrics.GlyphMetric
			{
				Label = "asterisk",
				Count = 389
			});
			// plus, less, equal, greater, asciitilde, multiply, divide, plusminus, minus and
			// logicalnot all share 584. lessequal, greaterequal and notequal are narrower at 549.
			metrics.entries.Add("plus", new FontMetrics.GlyphMetric
			{
				Label = "plus",
				Count = 584
			});
			// A comma and the space after it add 278 + 278 = 556, the width of one digit. So 1, 2
			// is 556 + 278 + 278 + 556 = 1668 units.
			metrics.entries.Add("comma", new FontMetrics.GlyphMetric
			{
				Label = "comma",
				Count = 278
			});
			// hyphen (333), minus (584), endash (556) and emdash (1000) have four distinct widths.
			// Measuring one in place of another changes the computed line length.
			metrics.entries.Add("hyphen", new FontMetrics.GlyphMetric
			{
				Label = "hyphen",
				Count = 333
			});
			// period is 278 like comma. So 3.14 is 3 * 556 + 278 = 1946 units, and switching to a
			// decimal comma does not change the measured width.
			metrics.entries.Add("period", new FontMetrics.GlyphMetric
			{
				Label = "period",
				Count = 278
			});
			// slash is 278 and fraction is 167. Written with slash, 1/2 is 556 + 278 + 556 = 1390
			// units. With fraction it is 1279, and the single onehalf glyph is 834.
			metrics.entries.Add("slash", new FontMetrics.GlyphMetric
			{
				Label = "slash",
				Count = 278
			});
			// All ten digits share 556, so numbers with the same count of digits have the same
			// width. At 10 points, 1234 and 9999 are both 4 * 556 * 10 / 1000 = 22.24 points.
			metrics.entries.Add("zero", new FontMetrics.GlyphMetric
			{
				Label = "zero",
				Count = 556
			});
			// one keeps the shared digit width of 556. Its raised form onesuperior is 333, so a
			// superscript 1 takes 223 units less than a full-size 1.
			metrics.entries.Add("one", new FontMetrics.GlyphMetric
			{
				Label = "one",
				Count = 556
			});
			metrics.entries.Add("two", new FontMetrics.GlyphMetric
			{
				Label = "two",
				Count = 556
			});
			metrics.entries.Add("three", new FontMetrics.GlyphMetric
			{
				Label = "three",
				Count = 556
			});
			metrics.entries.Add("four", new FontMetrics.GlyphMetric
			{
				Label = "four",
				Count = 556
			});
			metrics.entries.Add("five", new FontMetrics.GlyphMetric
			{
				Label = "five",
				Count = 556
			});
			metrics.entries.Add("six", new FontMetrics.GlyphMetric
			{
				Label = "six",
				Count = 556
			});
			metrics.entries.Add("seven", new FontMetrics.GlyphMetric
			{
				Label = "seven",
				Count = 556
			});
			metrics.entries.Add("eight", new FontMetrics.GlyphMetric
			{
				Label = "eight",
				Count = 556
			});
			metrics.entries.Add("nine", new FontMetrics.GlyphMetric
			{
				Label = "nine",
				Count = 556
			});
			// colon is 278. A time such as 12:30 is four digits and a colon, 4 * 556 + 278 = 2502
			// units, 25.02 points at 10 points.
			metrics.entries.Add("colon", new FontMetrics.GlyphMetric
			{
				Label = "colon",
				Count = 278
			});
			// semicolon matches colon and comma at 278, so the three marks give the same measured
			// width wherever one replaces another.
			metrics.entries.Add("semicolon", new FontMetrics.GlyphMetric
			{
				Label = "semicolon",
				Count = 278
			});
			// less is 584 like the other comparison signs, while lessequal is 549. A <= written
			// with two glyphs is therefore 584 + 584 = 1168 units, against 549 for the single
			// glyph.
			metrics.entries.Add("less", new FontMetrics.GlyphMetric
			{
				Label = "less",
				Count = 584
			});
			metrics.entries.Add("equal", new FontMetrics.GlyphMetric
			{
				Label = "equal",
				Count = 584
			});
			metrics.entries.Add("greater", new FontMetrics.GlyphMetric
			{
				Label = "greater",
				Count = 584
			});
			// question is 556 and questiondown is 611, so an inverted question mark measures 55
			// units wider than the upright one.
			metrics.entries.Add("question", new FontMetrics.GlyphMetric
			{
				Label = "question",
				Count = 556
			});
			// "at" is 1015, wider than the 1000-unit em. Widths here are not capped at 1000, so
			// one glyph can be wider than the font size.
			metrics.entries.Add("at", new FontMetrics.GlyphMetric
			{
				Label = "at",
				Count = 1015
			});
			metrics.entries.Add("A", new FontMetrics.GlyphMetric
			{
				Label = "A",
				Count = 667
			});
			metrics.entries.Add("B", new FontMetrics.GlyphMetric
			{
				Label = "B",
				Count = 667
			});
			metrics.entries.Add("C", new FontMetrics.GlyphMetric
			{
				Label = "C",
				Count = 722
			});
			metrics.entries.Add("D", new FontMetrics.GlyphMetric
			{
				Label = "D",
				Count = 722
			});
			metrics.entries.Add("E", new FontMetrics.GlyphMetric
			{
				Label = "E",
				Count = 667
			});
			metrics.entries.Add("F", new FontMetrics.GlyphMetric
			{
				Label = "F",
				Count = 611
			});
			metrics.entries.Add("G", new FontMetrics.GlyphMetric
			{
				Label = "G",
				Count = 778
			});
			metrics.entries.Add("H", new FontMetrics.GlyphMetric
			{
				Label = "H",
				Count = 722
			});
			metrics.entries.Add("I", new FontMetrics.GlyphMetric
			{
				Label = "I",
				Count = 278
			});
			// J is 500, narrower than every other capital from A to Z except I.
			metrics.entries.Add("J", new FontMetrics.GlyphMetric
			{
				Label = "J",
				Count = 500
			});
			metrics.entries.Add("K", new FontMetrics.GlyphMetric
			{
				Label = "K",
				Count = 667
			});
			metrics.entries.Add("L", new FontMetrics.GlyphMetric
			{
				Label = "L",
				Count = 556
			});
			// M is 833, the same as lowercase m, and second only to W among A to Z.
			metrics.entries.Add("M", new FontMetrics.GlyphMetric
			{
				Label = "M",
				Count = 833
			});
			metrics.entries.Add("N", new FontMetrics.GlyphMetric
			{
				Label = "N",
				Count = 722
			});
			// O, G and Q share 778. The word OK is 778 + 667 = 1445 units.
			metrics.entries.Add("O", new FontMetrics.GlyphMetric
			{
				Label = "O",
				Count = 778
			});
			metrics.entries.Add("P", new FontMetrics.GlyphMetric
			{
				Label = "P",
				Count = 667
			});
			metrics.entries.Add("Q", new FontMetrics.GlyphMetric
			{
				Label = "Q",
				Count = 778
			});
			metrics.entries.Add("R", new FontMetrics.GlyphMetric
			{
				Label = "R",
				Count = 722
			});
			metrics.entries.Add("S", new FontMetrics.GlyphMetric
			{
				Label = "S",
				Count = 667
			});
			metrics.entries.Add("T", new FontMetrics.GlyphMetric
			{
				Label = "T",
				Count = 611
			});
			metrics.entries.Add("U", new FontMetrics.GlyphMetric
			{
				Label = "U",
				Count = 722
			});
			metrics.entries.Add("V", new FontMetrics.GlyphMetric
			{
				Label = "V",
				Count = 667
			});
			// W is 944, the widest of A to Z, though AE and OE at 1000 are wider still. Four W's
			// at 10 points are 4 * 944 * 10 / 1000 = 37.76 points.
			metrics.entries.Add("W", new FontMetrics.GlyphMetric
			{
				Label = "W",
				Count = 944
			});
			metrics.entries.Add("X", new FontMetrics.GlyphMetric
			{
				Label = "X",
				Count = 667
			});
			metrics.entries.Add("Y", new FontMetrics.GlyphMetric
			{
				Label = "Y",
				Count = 667
			});
			metrics.entries.Add("Z", new FontMetrics.GlyphMetric
			{
				Label = "Z",
				Count = 611
			});
			// Square brackets are 278, narrower than the parentheses at 333. backslash matches
			// slash at 278.
			metrics.entries.Add("bracketleft", new FontMetrics.GlyphMetric
			{
				Label = "bracketleft",
				Count = 278
			});
			metrics.entries.Add("backslash", new FontMetrics.GlyphMetric
			{
				Label = "backslash",
				Count = 278
			});
			metrics.entries.Add("bracketright", new FontMetrics.GlyphMetric
			{
				Label = "bracketright",
				Count = 278
			});
			// asciicircum is 469 and is a different entry from the spacing accent circumflex,
			// which is 333. Measuring ^ under the wrong name shifts it by 136 units.
			metrics.entries.Add("asciicircum", new FontMetrics.GlyphMetric
			{
				Label = "asciicircum",
				Count = 469
			});
			// underscore is 556, so a fill-in line of ten underscores is 5560 units, 55.6 points
			// at 10 points.
			metrics.entries.Add("underscore", new FontMetrics.GlyphMetric
			{
				Label = "underscore",
				Count = 556
			});
			// quoteleft matches quoteright at 222. The curly doubles quotedblleft, quotedblright
			// and quotedblbase are all 333, while the straight quotedbl is 355.
			metrics.entries.Add("quoteleft", new FontMetrics.GlyphMetric
			{
				Label = "quoteleft",
				Count = 222
			});
			// A whole word, traced: Helvetica is H 722 + e 556 + l 222 + v 500 + e 556 + t 278 + i
			// 222 + c 500 + a 556 = 4112 units. At 10 points that is 41.12 points.
			metrics.entries.Add("a", new FontMetrics.GlyphMetric
			{
				Label = "a",
				Count = 556
			});
			metrics.entries.Add("b", new FontMetrics.GlyphMetric
			{
				Label = "b",
				Count = 556
			});
			// c is 500, narrower than the 556 of a, b, d and e. Its accented forms cacute, ccaron
			// and ccedilla keep 500.
			metrics.entries.Add("c", new FontMetrics.GlyphMetric
			{
				Label = "c",
				Count = 500
			});
			metrics.entries.Add("d", new FontMetrics.GlyphMetric
			{
				Label = "d",
				Count = 556
			});
			metrics.entries.Add("e", new FontMetrics.GlyphMetric
			{
				Label = "e",
				Count = 556
			});
			// f is 278 like t, while capital F is 611.
			metrics.entries.Add("f", new FontMetrics.GlyphMetric
			{
				Label = "f",
				Count = 278
			});
			metrics.entries.Add("g", new FontMetrics.GlyphMetric
			{
				Label = "g",
				Count = 556
			});
			metrics.entries.Add("h", new FontMetrics.GlyphMetric
			{
				Label = "h",
				Count = 556
			});
			// i is 222. The word in is 222 + 556 = 778 units, exactly the width of a single
			// capital O.
			metrics.entries.Add("i", new FontMetrics.GlyphMetric
			{
				Label = "i",
				Count = 222
			});
			metrics.entries.Add("j", new FontMetrics.GlyphMetric
			{
				Label = "j",
				Count = 222
			});
			// k is 500 and kcommaaccent keeps 500, while capital K and Kcommaaccent are 667.
			metrics.entries.Add("k", new FontMetrics.GlyphMetric
			{
				Label = "k",
				Count = 500
			});
			// l is 222 like i and j. The ll in a word like all adds 444 units, still less than one
			// m.
			metrics.entries.Add("l", new FontMetrics.GlyphMetric
			{
				Label = "l",
				Count = 222
			});
			// m at 833 is the widest lowercase letter, while i, j and l share the narrowest width,
			// 222.
			metrics.entries.Add("m", new FontMetrics.GlyphMetric
			{
				Label = "m",
				Count = 833
			});
			// n is 556. ntilde, nacute, ncaron and ncommaaccent all keep that width.
			metrics.entries.Add("n", new FontMetrics.GlyphMetric
			{
				Label = "n",
				Count = 556
			});
			metrics.entries.Add("o", new FontMetrics.GlyphMetric
			{
				Label = "o",
				Count = 556
			});
			metrics.entries.Add("p", new FontMetrics.GlyphMetric
			{
				Label = "p",
				Count = 556
			});
			metrics.entries.Add("q", new FontMetrics.GlyphMetric
			{
				Label = "q",
				Count = 556
			});
			// r is 333. Its accented forms racute, rcaron and rcommaaccent keep 333, unlike the
			// caron forms of d, l and t, which widen.
			metrics.entries.Add("r", new FontMetrics.GlyphMetric
			{
				Label = "r",
				Count = 333
			});
			// s is 500, and every accented s here (sacute, scaron, scedilla and scommaaccent)
			// keeps 500.
			metrics.entries.Add("s", new FontMetrics.GlyphMetric
			{
				Label = "s",
				Count = 500
			});
			// t is 278. tcommaaccent keeps 278 while tcaron rises to 317, so two accented t forms
			// differ by 39 units.
			metrics.entries.Add("t", new FontMetrics.GlyphMetric
			{
				Label = "t",
				Count = 278
			});
			metrics.entries.Add("u", new FontMetrics.GlyphMetric
			{
				Label = "u",
				Count = 556
			});
			metrics.entries.Add("v", new FontMetrics.GlyphMetric
			{
				Label = "v",
				Count = 500
			});
			// w is 722, the same as capital C, D and H, and 222 units narrower than W.
			metrics.entries.Add("w", new FontMetrics.GlyphMetric
			{
				Label = "w",
				Count = 722
			});
			metrics.entries.Add("x", new FontMetrics.GlyphMetric
			{
				Label = "x",
				Count = 500
			});
			// y is 500, and yacute and ydieresis keep it, whereas capital Y and its accented forms
			// are 667.
			metrics.entries.Add("y", new FontMetrics.GlyphMetric
			{
				Label = "y",
				Count = 500
			});
			// z is 500, and zacute, zcaron and zdotaccent match it. Capital Z and its forms are
			// 611.
			metrics.entries.Add("z", new FontMetrics.GlyphMetric
			{
				Label = "z",
				Count = 500
			});
			// braceleft and braceright are 334, one unit more than the 333 of the parentheses and
			// brackets' neighbours.
			metrics.entries.Add("braceleft", new FontMetrics.GlyphMetric
			{
				Label = "braceleft",
				Count = 334
			});
			// bar and brokenbar share 260, narrower than the 278 of the slash and backslash.
			metrics.entries.Add("bar", new FontMetrics.GlyphMetric
			{
				Label = "bar",
				Count = 260
			});
			// braceright matches braceleft at 334, so a braced run adds 668 units to its content.
			metrics.entries.Add("braceright", new FontMetrics.GlyphMetric
			{
				Label = "braceright",
				Count = 334
			});
			// asciitilde is 584 while the spacing accent tilde is 333. The two names give widths
			// 251 units apart for what may look like the same mark.
			metrics.entries.Add("asciitilde", new FontMetrics.GlyphMetric
			{
				Label = "asciitilde",
				Count = 584
			});
			metrics.entries.Add("exclamdown", new FontMetrics.GlyphMetric
			{
				Label = "exclamdown",
				Count = 333
			});
			// cent and sterling share 556 with the digits. A price measures the same whichever of
			// these currency signs it carries.
			metrics.entries.Add("cent", new FontMetrics.GlyphMetric
			{
				Label = "cent",
				Count = 556
			});
			metrics.entries.Add("sterling", new FontMetrics.GlyphMetric
			{
				Label = "sterling",
				Count = 556
			});
			// fraction is 167, the narrowest entry in the table. onehalf, onequarter and
			// threequarters are single glyphs of 834 each, not the sum of their parts.
			metrics.entries.Add("fraction", new FontMetrics.GlyphMetric
			{
				Label = "fraction",
				Count = 167
			});
			metrics.entries.Add("yen", new FontMetrics.GlyphMetric
			{
				Label = "yen",
				Count = 556
			});
			metrics.entries.Add("florin", new FontMetrics.GlyphMetric
			{
				Label = "florin",
				Count = 556
			});
			// section is 556 while paragraph is 537, so the two reference marks differ by 19
			// units.
			metrics.entries.Add("section", new FontMetrics.GlyphMetric
			{
				Label = "section",
				Count = 556
			});
			metrics.entries.Add("currency", new FontMetrics.GlyphMetric
			{
				Label = "currency",
				Count = 556
			});
			// quotesingle at 191 is the narrowest quote mark in the table. Two of them, 382, are
			// still wider than one quotedbl at 355.
			metrics.entries.Add("quotesingle", new FontMetrics.GlyphMetric
			{
				Label = "quotesingle",
				Count = 191
			});
			metrics.entries.Add("quotedblleft", new FontMetrics.GlyphMetric
			{
				Label = "quotedblleft",
				Count = 333
			});
			// guillemotleft is 556 while guilsinglleft is 333, so a double guillemet is narrower
			// than two singles at 666.
			metrics.entries.Add("guillemotleft", new FontMetrics.GlyphMetric
			{
				Label = "guillemotleft",
				Count = 556
			});
			metrics.entries.Add("guilsinglleft", new FontMetrics.GlyphMetric
			{
				Label = "guilsinglleft",
				Count = 333
			});
			// guilsinglright matches guilsinglleft at 333, as guillemotright matches guillemotleft
			// at 556, so paired marks balance.
			metrics.entries.Add("guilsinglright", new FontMetrics.GlyphMetric
			{
				Label = "guilsinglright",
				Count = 333
			});
			// fi and fl are 500, the same as their separate letters (f 278 + i 222, f 278 + l
			// 222). A word therefore measures the same whether or not these ligatures are used.
			metrics.entries.Add("fi", new FontMetrics.GlyphMetric
			{
				Label = "fi",
				Count = 500
			});
			metrics.entries.Add("fl", new FontMetrics.GlyphMetric
			{
				Label = "fl",
				Count = 500
			});
			// endash is 556, one digit wide. A range like 1–2 therefore measures 3 * 556 = 1668
			// units.
			metrics.entries.Add("endash", new FontMetrics.GlyphMetric
			{
				Label = "endash",
				Count = 556
			});
			metrics.entries.Add("dagger", new FontMetrics.GlyphMetric
			{
				Label = "dagger",
				Count = 556
			});
			metrics.entries.Add("daggerdbl", new FontMetrics.GlyphMetric
			{
				Label = "daggerdbl",
				Count = 556
			});
			// periodcentered is 278 like period, while bullet is 350. A middle dot used as a list
			// marker is 72 units narrower than a bullet.
			metrics.entries.Add("periodcentered", new FontMetrics.GlyphMetric
			{
				Label = "periodcentered",
				Count = 278
			});
			metrics.entries.Add("paragraph", new FontMetrics.GlyphMetric
			{
				Label = "paragraph",
				Count = 537
			});
			// A list marker of bullet plus space is 350 + 278 = 628 units, 6.28 points at 10
			// points, before the item text starts.
			metrics.entries.Add("bullet", new FontMetrics.GlyphMetric
			{
				Label = "bullet",
				Count = 350
			});
			// quotesinglbase is 222, 56 units narrower than comma at 278. A low quote measured as
			// a comma would be off by that much.
			metrics.entries.Add("quotesinglbase", new FontMetrics.GlyphMetric
			{
				Label = "quotesinglbase",
				Count = 222
			});
			metrics.entries.Add("quotedblbase", new FontMetrics.GlyphMetric
			{
				Label = "quotedblbase",
				Count = 333
			});
			metrics.entries.Add("quotedblright", new FontMetrics.GlyphMetric
			{
				Label = "quotedblright",
				Count = 333
			});
			metrics.entries.Add("guillemotright", new FontMetrics.GlyphMetric
			{
				Label = "guillemotright",
				Count = 556
			});
			// ellipsis is 1000, while three periods are 3 * 278 = 834, so the two spellings
			// measure differently.
			metrics.entries.Add("ellipsis", new FontMetrics.GlyphMetric
			{
				Label = "ellipsis",
				Count = 1000
			});
			// perthousand is 1000, 111 units wider than percent at 889.
			metrics.entries.Add("perthousand", new FontMetrics.GlyphMetric
			{
				Label = "perthousand",
				Count = 1000
			});
			metrics.entries.Add("questiondown", new FontMetrics.GlyphMetric
			{
				Label = "questiondown",
				Count = 611
			});
			// The spacing accents grave, acute, circumflex, tilde, macron, breve, dotaccent,
			// dieresis, ring, cedilla, hungarumlaut, ogonek and caron share 333.
			metrics.entries.Add("grave", new FontMetrics.GlyphMetric
			{
				Label = "grave",
				Count = 333
			});
			metrics.entries.Add("acute", new FontMetrics.GlyphMetric
			{
				Label = "acute",
				Count = 333
			});
			metrics.entries.Add("circumflex", new FontMetrics.GlyphMetric
			{
				Label = "circumflex",
				Count = 333
			});
			metrics.entries.Add("tilde", new FontMetrics.GlyphMetric
			{
				Label = "tilde",
				Count = 333
			});
			metrics.entries.Add("macron", new FontMetrics.GlyphMetric
			{
				Label = "macron",
				Count = 333
			});
			metrics.entries.Add("breve", new FontMetrics.GlyphMetric
			{
				Label = "breve",
				Count = 333
			});
			metrics.entries.Add("dotaccent", new FontMetrics.GlyphMetric
			{
				Label = "dotaccent",
				Count = 333
			});
			metrics.entries.Add("dieresis", new FontMetrics.GlyphMetric
			{
				Label = "dieresis",
				Count = 333
			});
			metrics.entries.Add("ring", new FontMetrics.GlyphMetric
			{
				Label = "ring",
				Count = 333
			});
			metrics.entries.Add("cedilla", new FontMetrics.GlyphMetric
			{
				Label = "cedilla",
				Count = 333
			});
			metrics.entries.Add("hungarumlaut", new FontMetrics.GlyphMetric
			{
				Label = "hungarumlaut",
				Count = 333
			});
			metrics.entries.Add("ogonek", new FontMetrics.GlyphMetric
			{
				Label = "ogonek",
				Count = 333
			});
			metrics.entries.Add("caron", new FontMetrics.GlyphMetric
			{
				Label = "caron",
				Count = 333
			});
			// emdash is 1000, so at any size it is exactly as wide as the font size, for example
			// 12 points at 12 points.
			metrics.entries.Add("emdash", new FontMetrics.GlyphMetric
			{
				Label = "emdash",
				Count = 1000
			});
			// AE and OE are 1000, the full font size, against 889 for ae and 944 for oe.
			metrics.entries.Add("AE", new FontMetrics.GlyphMetric
			{
				Label = "AE",
				Count = 1000
			});
			// ordfeminine is 370 and ordmasculine 365, five units apart.
			metrics.entries.Add("ordfeminine", new FontMetrics.GlyphMetric
			{
				Label = "ordfeminine",
				Count = 370
			});
			// Lslash keeps L's 556, just as lslash keeps l's 222.
			metrics.entries.Add("Lslash", new FontMetrics.GlyphMetric
			{
				Label = "Lslash",
				Count = 556
			});
			metrics.entries.Add("Oslash", new FontMetrics.GlyphMetric
			{
				Label = "Oslash",
				Count = 778
			});
			metrics.entries.Add("OE", new FontMetrics.GlyphMetric
			{
				Label = "OE",
				Count = 1000
			});
			metrics.entries.Add("ordmasculine", new FontMetrics.GlyphMetric
			{
				Label = "ordmasculine",
				Count = 365
			});
			metrics.entries.Add("ae", new FontMetrics.GlyphMetric
			{
				Label = "ae",
				Count = 889
			});
			// dotlessi is 278, wider than i at 222. The accented forms iacute, icircumflex,
			// idieresis, igrave and imacron use 278, not the width of plain i. Only iogonek keeps
			// 222. Copying the plain i width into another accented i would be off by 56 units.
			metrics.entries.Add("dotlessi", new FontMetrics.GlyphMetric
			{
				Label = "dotlessi",
				Count = 278
			});
			metrics.entries.Add("lslash", new FontMetrics.GlyphMetric
			{
				Label = "lslash",
				Count = 222
			});
			// oslash is 611, wider than o at 556, whereas Oslash matches O at 778.
			metrics.entries.Add("oslash", new FontMetrics.GlyphMetric
			{
				Label = "oslash",
				Count = 611
			});
			metrics.entries.Add("oe", new FontMetrics.GlyphMetric
			{
				Label = "oe",
				Count = 944
			});
			// germandbls is 611, while ss written out is 500 + 500 = 1000, so the spelled-out form
			// adds 389 units.
			metrics.entries.Add("germandbls", new FontMetrics.GlyphMetric
			{
				Label = "germandbls",
				Count = 611
			});
			metrics.entries.Add("Idieresis", new FontMetrics.GlyphMetric
			{
				Label = "Idieresis",
				Count = 278
			});
			// Apart from the i forms, the three caron letters and oslash, an accented letter takes
			// the width of its base letter. eacute is 556 like e, and Aacute is 667 like A. A new
			// accented entry can be checked against its base the same way.
			metrics.entries.Add("eacute", new FontMetrics.GlyphMetric
			{
				Label = "eacute",
				Count = 556
			});
			metrics.entries.Add("abreve", new FontMetrics.GlyphMetric
			{
				Label = "abreve",
				Count = 556
			});
			metrics.entries.Add("uhungarumlaut", new FontMetrics.GlyphMetric
			{
				Label = "uhungarumlaut",
				Count = 556
			});
			metrics.entries.Add("ecaron", new FontMetrics.GlyphMetric
			{
				Label = "ecaron",
				Count = 556
			});
			metrics.entries.Add("Ydieresis", new FontMetrics.GlyphMetric
			{
				Label = "Ydieresis",
				Count = 667
			});
			metrics.entries.Add("divide", new FontMetrics.GlyphMetric
			{
				Label = "divide",
				Count = 584
			});
			metrics.entries.Add("Yacute", new FontMetrics.GlyphMetric
			{
				Label = "Yacute",
				Count = 667
			});
			metrics.entries.Add("Acircumflex", new FontMetrics.GlyphMetric
			{
				Label = "Acircumflex",
				Count = 667
			});
			metrics.entries.Add("aacute", new FontMetrics.GlyphMetric
			{
				Label = "aacute",
				Count = 556
			});
			metrics.entries.Add("Ucircumflex", new FontMetrics.GlyphMetric
			{
				Label = "Ucircumflex",
				Count = 722
			});
			metrics.entries.Add("yacute", new FontMetrics.GlyphMetric
			{
				Label = "yacute",
				Count = 500
			});
			metrics.entries.Add("scommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "scommaaccent",
				Count = 500
			});
			metrics.entries.Add("ecircumflex", new FontMetrics.GlyphMetric
			{
				Label = "ecircumflex",
				Count = 556
			});
			metrics.entries.Add("Uring", new FontMetrics.GlyphMetric
			{
				Label = "Uring",
				Count = 722
			});
			metrics.entries.Add("Udieresis", new FontMetrics.GlyphMetric
			{
				Label = "Udieresis",
				Count = 722
			});
			metrics.entries.Add("aogonek", new FontMetrics.GlyphMetric
			{
				Label = "aogonek",
				Count = 556
			});
			metrics.entries.Add("Uacute", new FontMetrics.GlyphMetric
			{
				Label = "Uacute",
				Count = 722
			});
			metrics.entries.Add("uogonek", new FontMetrics.GlyphMetric
			{
				Label = "uogonek",
				Count = 556
			});
			metrics.entries.Add("Edieresis", new FontMetrics.GlyphMetric
			{
				Label = "Edieresis",
				Count = 667
			});
			// Dcroat keeps D's 722 and dcroat keeps d's 556, unlike dcaron, which widens to 643.
			metrics.entries.Add("Dcroat", new FontMetrics.GlyphMetric
			{
				Label = "Dcroat",
				Count = 722
			});
			// commaaccent is 250, while the other spacing accents from grave to caron are all 333.
			metrics.entries.Add("commaaccent", new FontMetrics.GlyphMetric
			{
				Label = "commaaccent",
				Count = 250
			});
			metrics.entries.Add("copyright", new FontMetrics.GlyphMetric
			{
				Label = "copyright",
				Count = 737
			});
			metrics.entries.Add("Emacron", new FontMetrics.GlyphMetric
			{
				Label = "Emacron",
				Count = 667
			});
			metrics.entries.Add("ccaron", new FontMetrics.GlyphMetric
			{
				Label = "ccaron",
				Count = 500
			});
			metrics.entries.Add("aring", new FontMetrics.GlyphMetric
			{
				Label = "aring",
				Count = 556
			});
			metrics.entries.Add("Ncommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Ncommaaccent",
				Count = 722
			});
			metrics.entries.Add("lacute", new FontMetrics.GlyphMetric
			{
				Label = "lacute",
				Count = 222
			});
			metrics.entries.Add("agrave", new FontMetrics.GlyphMetric
			{
				Label = "agrave",
				Count = 556
			});
			metrics.entries.Add("Tcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Tcommaaccent",
				Count = 611
			});
			metrics.entries.Add("Cacute", new FontMetrics.GlyphMetric
			{
				Label = "Cacute",
				Count = 722
			});
			metrics.entries.Add("atilde", new FontMetrics.GlyphMetric
			{
				Label = "atilde",
				Count = 556
			});
			metrics.entries.Add("Edotaccent", new FontMetrics.GlyphMetric
			{
				Label = "Edotaccent",
				Count = 667
			});
			metrics.entries.Add("scaron", new FontMetrics.GlyphMetric
			{
				Label = "scaron",
				Count = 500
			});
			metrics.entries.Add("scedilla", new FontMetrics.GlyphMetric
			{
				Label = "scedilla",
				Count = 500
			});
			metrics.entries.Add("iacute", new FontMetrics.GlyphMetric
			{
				Label = "iacute",
				Count = 278
			});
			// lozenge at 471 sits between radical at 453 and partialdiff at 476.
			metrics.entries.Add("lozenge", new FontMetrics.GlyphMetric
			{
				Label = "lozenge",
				Count = 471
			});
			metrics.entries.Add("Rcaron", new FontMetrics.GlyphMetric
			{
				Label = "Rcaron",
				Count = 722
			});
			metrics.entries.Add("Gcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Gcommaaccent",
				Count = 778
			});
			metrics.entries.Add("ucircumflex", new FontMetrics.GlyphMetric
			{
				Label = "ucircumflex",
				Count = 556
			});
			metrics.entries.Add("acircumflex", new FontMetrics.GlyphMetric
			{
				Label = "acircumflex",
				Count = 556
			});
			metrics.entries.Add("Amacron", new FontMetrics.GlyphMetric
			{
				Label = "Amacron",
				Count = 667
			});
			// rcaron keeps r's 333. Of the lowercase caron forms, only dcaron, lcaron and tcaron
			// grow past their base letters.
			metrics.entries.Add("rcaron", new FontMetrics.GlyphMetric
			{
				Label = "rcaron",
				Count = 333
			});
			metrics.entries.Add("ccedilla", new FontMetrics.GlyphMetric
			{
				Label = "ccedilla",
				Count = 500
			});
			metrics.entries.Add("Zdotaccent", new FontMetrics.GlyphMetric
			{
				Label = "Zdotaccent",
				Count = 611
			});
			// Thorn is 667 and thorn 556, the same widths as P and p.
			metrics.entries.Add("Thorn", new FontMetrics.GlyphMetric
			{
				Label = "Thorn",
				Count = 667
			});
			metrics.entries.Add("Omacron", new FontMetrics.GlyphMetric
			{
				Label = "Omacron",
				Count = 778
			});
			metrics.entries.Add("Racute", new FontMetrics.GlyphMetric
			{
				Label = "Racute",
				Count = 722
			});
			metrics.entries.Add("Sacute", new FontMetrics.GlyphMetric
			{
				Label = "Sacute",
				Count = 667
			});
			// dcaron (643), lcaron (299) and tcaron (317) are each wider than their base letters
			// (556, 222, 278). Their capitals Dcaron, Lcaron and Tcaron match D, L and T.
			metrics.entries.Add("dcaron", new FontMetrics.GlyphMetric
			{
				Label = "dcaron",
				Count = 643
			});
			metrics.entries.Add("Umacron", new FontMetrics.GlyphMetric
			{
				Label = "Umacron",
				Count = 722
			});
			metrics.entries.Add("uring", new FontMetrics.GlyphMetric
			{
				Label = "uring",
				Count = 556
			});
			// The superior digits onesuperior, twosuperior and threesuperior are all 333.
			metrics.entries.Add("threesuperior", new FontMetrics.GlyphMetric
			{
				Label = "threesuperior",
				Count = 333
			});
			metrics.entries.Add("Ograve", new FontMetrics.GlyphMetric
			{
				Label = "Ograve",
				Count = 778
			});
			metrics.entries.Add("Agrave", new FontMetrics.GlyphMetric
			{
				Label = "Agrave",
				Count = 667
			});
			metrics.entries.Add("Abreve", new FontMetrics.GlyphMetric
			{
				Label = "Abreve",
				Count = 667
			});
			metrics.entries.Add("multiply", new FontMetrics.GlyphMetric
			{
				Label = "multiply",
				Count = 584
			});
			metrics.entries.Add("uacute", new FontMetrics.GlyphMetric
			{
				Label = "uacute",
				Count = 556
			});
			metrics.entries.Add("Tcaron", new FontMetrics.GlyphMetric
			{
				Label = "Tcaron",
				Count = 611
			});
			metrics.entries.Add("partialdiff", new FontMetrics.GlyphMetric
			{
				Label = "partialdiff",
				Count = 476
			});
			metrics.entries.Add("ydieresis", new FontMetrics.GlyphMetric
			{
				Label = "ydieresis",
				Count = 500
			});
			metrics.entries.Add("Nacute", new FontMetrics.GlyphMetric
			{
				Label = "Nacute",
				Count = 722
			});
			metrics.entries.Add("icircumflex", new FontMetrics.GlyphMetric
			{
				Label = "icircumflex",
				Count = 278
			});
			metrics.entries.Add("Ecircumflex", new FontMetrics.GlyphMetric
			{
				Label = "Ecircumflex",
				Count = 667
			});
			metrics.entries.Add("adieresis", new FontMetrics.GlyphMetric
			{
				Label = "adieresis",
				Count = 556
			});
			metrics.entries.Add("edieresis", new FontMetrics.GlyphMetric
			{
				Label = "edieresis",
				Count = 556
			});
			metrics.entries.Add("cacute", new FontMetrics.GlyphMetric
			{
				Label = "cacute",
				Count = 500
			});
			metrics.entries.Add("nacute", new FontMetrics.GlyphMetric
			{
				Label = "nacute",
				Count = 556
			});
			metrics.entries.Add("umacron", new FontMetrics.GlyphMetric
			{
				Label = "umacron",
				Count = 556
			});
			metrics.entries.Add("Ncaron", new FontMetrics.GlyphMetric
			{
				Label = "Ncaron",
				Count = 722
			});
			metrics.entries.Add("Iacute", new FontMetrics.GlyphMetric
			{
				Label = "Iacute",
				Count = 278
			});
			metrics.entries.Add("plusminus", new FontMetrics.GlyphMetric
			{
				Label = "plusminus",
				Count = 584
			});
			metrics.entries.Add("brokenbar", new FontMetrics.GlyphMetric
			{
				Label = "brokenbar",
				Count = 260
			});
			metrics.entries.Add("registered", new FontMetrics.GlyphMetric
			{
				Label = "registered",
				Count = 737
			});
			metrics.entries.Add("Gbreve", new FontMetrics.GlyphMetric
			{
				Label = "Gbreve",
				Count = 778
			});
			metrics.entries.Add("Idotaccent", new FontMetrics.GlyphMetric
			{
				Label = "Idotaccent",
				Count = 278
			});
			// summation is 600 and Delta 612, both wider than a digit's 556.
			metrics.entries.Add("summation", new FontMetrics.GlyphMetric
			{
				Label = "summation",
				Count = 600
			});
			metrics.entries.Add("Egrave", new FontMetrics.GlyphMetric
			{
				Label = "Egrave",
				Count = 667
			});
			metrics.entries.Add("racute", new FontMetrics.GlyphMetric
			{
				Label = "racute",
				Count = 333
			});
			metrics.entries.Add("omacron", new FontMetrics.GlyphMetric
			{
				Label = "omacron",
				Count = 556
			});
			metrics.entries.Add("Zacute", new FontMetrics.GlyphMetric
			{
				Label = "Zacute",
				Count = 611
			});
			metrics.entries.Add("Zcaron", new FontMetrics.GlyphMetric
			{
				Label = "Zcaron",
				Count = 611
			});
			metrics.entries.Add("greaterequal", new FontMetrics.GlyphMetric
			{
				Label = "greaterequal",
				Count = 549
			});
			metrics.entries.Add("Eth", new FontMetrics.GlyphMetric
			{
				Label = "Eth",
				Count = 722
			});
			metrics.entries.Add("Ccedilla", new FontMetrics.GlyphMetric
			{
				Label = "Ccedilla",
				Count = 722
			});
			metrics.entries.Add("lcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "lcommaaccent",
				Count = 222
			});
			metrics.entries.Add("tcaron", new FontMetrics.GlyphMetric
			{
				Label = "tcaron",
				Count = 317
			});
			metrics.entries.Add("eogonek", new FontMetrics.GlyphMetric
			{
				Label = "eogonek",
				Count = 556
			});
			metrics.entries.Add("Uogonek", new FontMetrics.GlyphMetric
			{
				Label = "Uogonek",
				Count = 722
			});
			metrics.entries.Add("Aacute", new FontMetrics.GlyphMetric
			{
				Label = "Aacute",
				Count = 667
			});
			metrics.entries.Add("Adieresis", new FontMetrics.GlyphMetric
			{
				Label = "Adieresis",
				Count = 667
			});
			metrics.entries.Add("egrave", new FontMetrics.GlyphMetric
			{
				Label = "egrave",
				Count = 556
			});
			metrics.entries.Add("zacute", new FontMetrics.GlyphMetric
			{
				Label = "zacute",
				Count = 500
			});
			// iogonek stays at plain i's 222 while Iogonek is 278 like I. A word with several
			// accented i forms cannot be measured with one shared i width.
			metrics.entries.Add("iogonek", new FontMetrics.GlyphMetric
			{
				Label = "iogonek",
				Count = 222
			});
			metrics.entries.Add("Oacute", new FontMetrics.GlyphMetric
			{
				Label = "Oacute",
				Count = 778
			});
			metrics.entries.Add("oacute", new FontMetrics.GlyphMetric
			{
				Label = "oacute",
				Count = 556
			});
			metrics.entries.Add("amacron", new FontMetrics.GlyphMetric
			{
				Label = "amacron",
				Count = 556
			});
			metrics.entries.Add("sacute", new FontMetrics.GlyphMetric
			{
				Label = "sacute",
				Count = 500
			});
			metrics.entries.Add("idieresis", new FontMetrics.GlyphMetric
			{
				Label = "idieresis",
				Count = 278
			});
			metrics.entries.Add("Ocircumflex", new FontMetrics.GlyphMetric
			{
				Label = "Ocircumflex",
				Count = 778
			});
			metrics.entries.Add("Ugrave", new FontMetrics.GlyphMetric
			{
				Label = "Ugrave",
				Count = 722
			});
			// Delta (612), summation (600), partialdiff (476), radical (453) and lozenge (471)
			// follow no width shared with other entries. Each must be taken as listed.
			metrics.entries.Add("Delta", new FontMetrics.GlyphMetric
			{
				Label = "Delta",
				Count = 612
			});
			metrics.entries.Add("thorn", new FontMetrics.GlyphMetric
			{
				Label = "thorn",
				Count = 556
			});
			metrics.entries.Add("twosuperior", new FontMetrics.GlyphMetric
			{
				Label = "twosuperior",
				Count = 333
			});
			metrics.entries.Add("Odieresis", new FontMetrics.GlyphMetric
			{
				Label = "Odieresis",
				Count = 778
			});
			// mu is 556, a full digit width. A measure written as 5 µm is 556 + 278 + 556 + 833 =
			// 2223 units.
			metrics.entries.Add("mu", new FontMetrics.GlyphMetric
			{
				Label = "mu",
				Count = 556
			});
			metrics.entries.Add("igrave", new FontMetrics.GlyphMetric
			{
				Label = "igrave",
				Count = 278
			});
			metrics.entries.Add("ohungarumlaut", new FontMetrics.GlyphMetric
			{
				Label = "ohungarumlaut",
				Count = 556
			});
			metrics.entries.Add("Eogonek", new FontMetrics.GlyphMetric
			{
				Label = "Eogonek",
				Count = 667
			});
			metrics.entries.Add("dcroat", new FontMetrics.GlyphMetric
			{
				Label = "dcroat",
				Count = 556
			});
			// threequarters is 834 like the other fraction glyphs. Written out as 3/4 with slash,
			// it would be 556 + 278 + 556 = 1390 units.
			metrics.entries.Add("threequarters", new FontMetrics.GlyphMetric
			{
				Label = "threequarters",
				Count = 834
			});
			metrics.entries.Add("Scedilla", new FontMetrics.GlyphMetric
			{
				Label = "Scedilla",
				Count = 667
			});
			// lcaron is 299, 77 units wider than l at 222, while capital Lcaron stays at L's 556.
			metrics.entries.Add("lcaron", new FontMetrics.GlyphMetric
			{
				Label = "lcaron",
				Count = 299
			});
			metrics.entries.Add("Kcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Kcommaaccent",
				Count = 667
			});
			metrics.entries.Add("Lacute", new FontMetrics.GlyphMetric
			{
				Label = "Lacute",
				Count = 556
			});
			// trademark is 1000, a full em and 263 units wider than registered at 737.
			metrics.entries.Add("trademark", new FontMetrics.GlyphMetric
			{
				Label = "trademark",
				Count = 1000
			});
			metrics.entries.Add("edotaccent", new FontMetrics.GlyphMetric
			{
				Label = "edotaccent",
				Count = 556
			});
			metrics.entries.Add("Igrave", new FontMetrics.GlyphMetric
			{
				Label = "Igrave",
				Count = 278
			});
			metrics.entries.Add("Imacron", new FontMetrics.GlyphMetric
			{
				Label = "Imacron",
				Count = 278
			});
			metrics.entries.Add("Lcaron", new FontMetrics.GlyphMetric
			{
				Label = "Lcaron",
				Count = 556
			});
			// onehalf is 834, well under the 1279 units of 1, fraction and 2 written separately.
			metrics.entries.Add("onehalf", new FontMetrics.GlyphMetric
			{
				Label = "onehalf",
				Count = 834
			});
			metrics.entries.Add("lessequal", new FontMetrics.GlyphMetric
			{
				Label = "lessequal",
				Count = 549
			});
			metrics.entries.Add("ocircumflex", new FontMetrics.GlyphMetric
			{
				Label = "ocircumflex",
				Count = 556
			});
			metrics.entries.Add("ntilde", new FontMetrics.GlyphMetric
			{
				Label = "ntilde",
				Count = 556
			});
			metrics.entries.Add("Uhungarumlaut", new FontMetrics.GlyphMetric
			{
				Label = "Uhungarumlaut",
				Count = 722
			});
			metrics.entries.Add("Eacute", new FontMetrics.GlyphMetric
			{
				Label = "Eacute",
				Count = 667
			});
			metrics.entries.Add("emacron", new FontMetrics.GlyphMetric
			{
				Label = "emacron",
				Count = 556
			});
			metrics.entries.Add("gbreve", new FontMetrics.GlyphMetric
			{
				Label = "gbreve",
				Count = 556
			});
			metrics.entries.Add("onequarter", new FontMetrics.GlyphMetric
			{
				Label = "onequarter",
				Count = 834
			});
			metrics.entries.Add("Scaron", new FontMetrics.GlyphMetric
			{
				Label = "Scaron",
				Count = 667
			});
			metrics.entries.Add("Scommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Scommaaccent",
				Count = 667
			});
			metrics.entries.Add("Ohungarumlaut", new FontMetrics.GlyphMetric
			{
				Label = "Ohungarumlaut",
				Count = 778
			});
			// degree is 400. A temperature such as 20° is 556 + 556 + 400 = 1512 units, 15.12
			// points at 10 points.
			metrics.entries.Add("degree", new FontMetrics.GlyphMetric
			{
				Label = "degree",
				Count = 400
			});
			metrics.entries.Add("ograve", new FontMetrics.GlyphMetric
			{
				Label = "ograve",
				Count = 556
			});
			metrics.entries.Add("Ccaron", new FontMetrics.GlyphMetric
			{
				Label = "Ccaron",
				Count = 722
			});
			metrics.entries.Add("ugrave", new FontMetrics.GlyphMetric
			{
				Label = "ugrave",
				Count = 556
			});
			metrics.entries.Add("radical", new FontMetrics.GlyphMetric
			{
				Label = "radical",
				Count = 453
			});
			metrics.entries.Add("Dcaron", new FontMetrics.GlyphMetric
			{
				Label = "Dcaron",
				Count = 722
			});
			metrics.entries.Add("rcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "rcommaaccent",
				Count = 333
			});
			metrics.entries.Add("Ntilde", new FontMetrics.GlyphMetric
			{
				Label = "Ntilde",
				Count = 722
			});
			metrics.entries.Add("otilde", new FontMetrics.GlyphMetric
			{
				Label = "otilde",
				Count = 556
			});
			metrics.entries.Add("Rcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Rcommaaccent",
				Count = 722
			});
			metrics.entries.Add("Lcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "Lcommaaccent",
				Count = 556
			});
			metrics.entries.Add("Atilde", new FontMetrics.GlyphMetric
			{
				Label = "Atilde",
				Count = 667
			});
			metrics.entries.Add("Aogonek", new FontMetrics.GlyphMetric
			{
				Label = "Aogonek",
				Count = 667
			});
			metrics.entries.Add("Aring", new FontMetrics.GlyphMetric
			{
				Label = "Aring",
				Count = 667
			});
			metrics.entries.Add("Otilde", new FontMetrics.GlyphMetric
			{
				Label = "Otilde",
				Count = 778
			});
			metrics.entries.Add("zdotaccent", new FontMetrics.GlyphMetric
			{
				Label = "zdotaccent",
				Count = 500
			});
			metrics.entries.Add("Ecaron", new FontMetrics.GlyphMetric
			{
				Label = "Ecaron",
				Count = 667
			});
			metrics.entries.Add("Iogonek", new FontMetrics.GlyphMetric
			{
				Label = "Iogonek",
				Count = 278
			});
			metrics.entries.Add("kcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "kcommaaccent",
				Count = 500
			});
			// minus is 584 and hyphen 333. So -5 is 1140 units with a true minus and 889 with a
			// hyphen.
			metrics.entries.Add("minus", new FontMetrics.GlyphMetric
			{
				Label = "minus",
				Count = 584
			});
			metrics.entries.Add("Icircumflex", new FontMetrics.GlyphMetric
			{
				Label = "Icircumflex",
				Count = 278
			});
			metrics.entries.Add("ncaron", new FontMetrics.GlyphMetric
			{
				Label = "ncaron",
				Count = 556
			});
			metrics.entries.Add("tcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "tcommaaccent",
				Count = 278
			});
			metrics.entries.Add("logicalnot", new FontMetrics.GlyphMetric
			{
				Label = "logicalnot",
				Count = 584
			});
			metrics.entries.Add("odieresis", new FontMetrics.GlyphMetric
			{
				Label = "odieresis",
				Count = 556
			});
			metrics.entries.Add("udieresis", new FontMetrics.GlyphMetric
			{
				Label = "udieresis",
				Count = 556
			});
			// notequal is 549 like lessequal and greaterequal, 35 units less than equal at 584.
			metrics.entries.Add("notequal", new FontMetrics.GlyphMetric
			{
				Label = "notequal",
				Count = 549
			});
			metrics.entries.Add("gcommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "gcommaaccent",
				Count = 556
			});
			// eth is 556 and Eth 722, the widths of d and D, matching dcroat and Dcroat.
			metrics.entries.Add("eth", new FontMetrics.GlyphMetric
			{
				Label = "eth",
				Count = 556
			});
			metrics.entries.Add("zcaron", new FontMetrics.GlyphMetric
			{
				Label = "zcaron",
				Count = 500
			});
			metrics.entries.Add("ncommaaccent", new FontMetrics.GlyphMetric
			{
				Label = "ncommaaccent",
				Count = 556
			});
			metrics.entries.Add("onesuperior", new FontMetrics.GlyphMetric
			{
				Label = "onesuperior",
				Count = 333
			});
			// imacron is 278, in line with the other accented lowercase i forms except iogonek.
			metrics.entries.Add("imacron", new FontMetrics.GlyphMetric
			{
				Label = "imacron",
				Count = 278
			});
			// Euro is 556, the same as dollar, cent, sterling, yen, florin and currency.
			metrics.entries.Add("Euro", new FontMetrics.GlyphMetric
			{
				Label = "Euro",
				Count = 556
			});
			// A new object is returned on every call. Nothing here keeps it, so any reuse across
			// calls is left to the caller.
			return metrics;
		}
	}
