/*
 * Builds sets of Unicode code points from an ordered list of inclusive intervals, where each
 * interval either adds or removes a range. A static table maps the UnicodeBlock values to their
 * code ranges, so callers can name blocks instead of numbers. The constructors, Append and Exclude
 * all push entries onto one per-instance list, and Append and Exclude return the same object so
 * calls can be chained. Nothing is expanded until ToHashSet replays the list from first entry to
 * last, so the order of Append and Exclude calls is part of the result. Each Utf32Interval packs
 * its block value and its exclude flag into a single integer field.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Documents.Text
{
    /// <summary>
    /// Each instance holds only its own interval list. The block table is shared by all instances
    /// and is filled once by the static constructor, which the runtime runs before the first
    /// instance is created or any static member is used.
    /// </summary>
    public class Utf32CodeSet
    {
        /// <summary>
        /// Unicode blocks data.
        /// </summary>
        private static readonly Utf32Interval[] _unicodeBlocks =
            new Utf32Interval[Enum.GetNames(typeof(UnicodeBlock)).Length];

        /// <summary>
        /// Holds entries in call order, with inclusions and exclusions mixed. It is never null
        /// after construction, because every other constructor chains to the parameterless one.
        /// Duplicate and overlapping entries are kept as they are; the HashSet drops repeated codes
        /// only when ToHashSet runs.
        /// </summary>
        private readonly List<Utf32Interval> _intervals;

        /// <summary>
        /// Initializes the Unicode blocks data. Auto generated code.
        /// </summary>
        static Utf32CodeSet()
        {
// Each entry stores an inclusive range at the index of the block's integer value. For example,
// BasicLatin covers 0 through 127, which is 127 - 0 + 1 = 128 codes. The blocks follow each other
// in ascending order, and some consecutive entries leave gaps that belong to no block here.
_unicodeBlocks[(int)UnicodeBlock.BasicLatin] = new Utf32Interval(0, 127);
_unicodeBlocks[(int)UnicodeBlock.Latin1_Supplement] = new Utf32Interval(128, 255);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_A] = new Utf32Interval(256, 383);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_B] = new Utf32Interval(384, 591);
_unicodeBlocks[(int)UnicodeBlock.IPA_Extensions] = new Utf32Interval(592, 687);
_unicodeBlocks[(int)UnicodeBlock.Spacing_Modifier_Letters] = new Utf32Interval(688, 767);
_unicodeBlocks[(int)UnicodeBlock.Combining_Diacriticals_Marks] = new Utf32Interval(768, 879);
_unicodeBlocks[(int)UnicodeBlock.Greek_and_Coptic] = new Utf32Interval(880, 1023);
_unicodeBlocks[(int)UnicodeBlock.Cyrillic] = new Utf32Interval(1024, 1279);
_unicodeBlocks[(int)UnicodeBlock.Cyrillic_Supplement] = new Utf32Interval(1280, 1327);
_unicodeBlocks[(int)UnicodeBlock.Armenian] = new Utf32Interval(1328, 1423);
_unicodeBlocks[(int)UnicodeBlock.Hebrew] = new Utf32Interval(1424, 1535);
_unicodeBlocks[(int)UnicodeBlock.Arabic] = new Utf32Interval(1536, 1791);
_unicodeBlocks[(int)UnicodeBlock.Syriac] = new Utf32Interval(1792, 1871);
_unicodeBlocks[(int)UnicodeBlock.Arabic_Supplement] = new Utf32Interval(1872, 1919);
_unicodeBlocks[(int)UnicodeBlock.Thaana] = new Utf32Interval(1920, 1983);
_unicodeBlocks[(int)UnicodeBlock.NKo] = new Utf32Interval(1984, 2047);
_unicodeBlocks[(int)UnicodeBlock.Samaritan] = new Utf32Interval(2048, 2111);
_unicodeBlocks[(int)UnicodeBlock.Mandaic] = new Utf32Interval(2112, 2143);
_unicodeBlocks[(int)UnicodeBlock.Syriac_Supplement] = new Utf32Interval(2144, 2159);
// Syriac_Supplement ends at 2159 and this block starts at 2208, so codes 2160 to 2207 can be added
// only through a numeric interval, not by naming a block.
_unicodeBlocks[(int)UnicodeBlock.Arabic_Extended_A] = new Utf32Interval(2208, 2303);
_unicodeBlocks[(int)UnicodeBlock.Devanagari] = new Utf32Interval(2304, 2431);
_unicodeBlocks[(int)UnicodeBlock.Bengali] = new Utf32Interval(2432, 2559);
_unicodeBlocks[(int)UnicodeBlock.Gurmukhi] = new Utf32Interval(2560, 2687);
_unicodeBlocks[(int)UnicodeBlock.Gujarati] = new Utf32Interval(2688, 2815);
_unicodeBlocks[(int)UnicodeBlock.Oriya] = new Utf32Interval(2816, 2943);
_unicodeBlocks[(int)UnicodeBlock.Tamil] = new Utf32Interval(2944, 3071);
_unicodeBlocks[(int)UnicodeBlock.Telugu] = new Utf32Interval(3072, 3199);
_unicodeBlocks[(int)UnicodeBlock.Kannada] = new Utf32Interval(3200, 3327);
_unicodeBlocks[(int)UnicodeBlock.Malayalam] = new Utf32Interval(3328, 3455);
_unicodeBlocks[(int)UnicodeBlock.Sinhala] = new Utf32Interval(3456, 3583);
_unicodeBlocks[(int)UnicodeBlock.Thai] = new Utf32Interval(3584, 3711);
_unicodeBlocks[(int)UnicodeBlock.Lao] = new Utf32Interval(3712, 3839);
_unicodeBlocks[(int)UnicodeBlock.Tibetan] = new Utf32Interval(3840, 4095);
_unicodeBlocks[(int)UnicodeBlock.Myanmar] = new Utf32Interval(4096, 4255);
_unicodeBlocks[(int)UnicodeBlock.Georgian] = new Utf32Interval(4256, 4351);
_unicodeBlocks[(int)UnicodeBlock.Hangul_Jamo] = new Utf32Interval(4352, 4607);
_unicodeBlocks[(int)UnicodeBlock.Ethiopic] = new Utf32Interval(4608, 4991);
_unicodeBlocks[(int)UnicodeBlock.Ethiopic_Supplement] = new Utf32Interval(4992, 5023);
_unicodeBlocks[(int)UnicodeBlock.Cherokee] = new Utf32Interval(5024, 5119);
_unicodeBlocks[(int)UnicodeBlock.Unified_Canadian_Aboriginal_Syllabics] = new Utf32Interval(5120, 5759);
_unicodeBlocks[(int)UnicodeBlock.Ogham] = new Utf32Interval(5760, 5791);
_unicodeBlocks[(int)UnicodeBlock.Runic] = new Utf32Interval(5792, 5887);
_unicodeBlocks[(int)UnicodeBlock.Tagalog] = new Utf32Interval(5888, 5919);
_unicodeBlocks[(int)UnicodeBlock.Hanunoo] = new Utf32Interval(5920, 5951);
_unicodeBlocks[(int)UnicodeBlock.Buhid] = new Utf32Interval(5952, 5983);
_unicodeBlocks[(int)UnicodeBlock.Tagbanwa] = new Utf32Interval(5984, 6015);
_unicodeBlocks[(int)UnicodeBlock.Khmer] = new Utf32Interval(6016, 6143);
_unicodeBlocks[(int)UnicodeBlock.Mongolian] = new Utf32Interval(6144, 6319);
_unicodeBlocks[(int)UnicodeBlock.Unified_Canadian_Aboriginal_Syllabics_Extended] = new Utf32Interval(6320, 6399);
_unicodeBlocks[(int)UnicodeBlock.Limbu] = new Utf32Interval(6400, 6479);
_unicodeBlocks[(int)UnicodeBlock.Tai_Le] = new Utf32Interval(6480, 6527);
_unicodeBlocks[(int)UnicodeBlock.New_Tai_Lue] = new Utf32Interval(6528, 6623);
_unicodeBlocks[(int)UnicodeBlock.Khmer_Symbols] = new Utf32Interval(6624, 6655);
_unicodeBlocks[(int)UnicodeBlock.Buginese] = new Utf32Interval(6656, 6687);
_unicodeBlocks[(int)UnicodeBlock.Tai_Tham] = new Utf32Interval(6688, 6831);
_unicodeBlocks[(int)UnicodeBlock.Combining_Diacritical_Marks_Extended] = new Utf32Interval(6832, 6911);
_unicodeBlocks[(int)UnicodeBlock.Balinese] = new Utf32Interval(6912, 7039);
_unicodeBlocks[(int)UnicodeBlock.Sundanese] = new Utf32Interval(7040, 7103);
_unicodeBlocks[(int)UnicodeBlock.Batak] = new Utf32Interval(7104, 7167);
_unicodeBlocks[(int)UnicodeBlock.Lepcha] = new Utf32Interval(7168, 7247);
_unicodeBlocks[(int)UnicodeBlock.Ol_Chiki] = new Utf32Interval(7248, 7295);
_unicodeBlocks[(int)UnicodeBlock.Cyrillic_Extended_C] = new Utf32Interval(7296, 7311);
_unicodeBlocks[(int)UnicodeBlock.Georgian_Extended] = new Utf32Interval(7312, 7359);
_unicodeBlocks[(int)UnicodeBlock.Sundanese_Supplement] = new Utf32Interval(7360, 7375);
_unicodeBlocks[(int)UnicodeBlock.Vedic_Extensions] = new Utf32Interval(7376, 7423);
_unicodeBlocks[(int)UnicodeBlock.Phonetic_Extensions] = new Utf32Interval(7424, 7551);
_unicodeBlocks[(int)UnicodeBlock.Phonetic_Extensions_Supplement] = new Utf32Interval(7552, 7615);
_unicodeBlocks[(int)UnicodeBlock.Combining_Diacritical_Marks_Supplement] = new Utf32Interval(7616, 7679);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_Additional] = new Utf32Interval(7680, 7935);
_unicodeBlocks[(int)UnicodeBlock.Greek_Extended] = new Utf32Interval(7936, 8191);
_unicodeBlocks[(int)UnicodeBlock.General_Punctuation] = new Utf32Interval(8192, 8303);
_unicodeBlocks[(int)UnicodeBlock.Superscripts_and_Subscripts] = new Utf32Interval(8304, 8351);
_unicodeBlocks[(int)UnicodeBlock.Currency_Symbols] = new Utf32Interval(8352, 8399);
_unicodeBlocks[(int)UnicodeBlock.Combining_Diacritical_Marks_for_Symbols] = new Utf32Interval(8400, 8447);
_unicodeBlocks[(int)UnicodeBlock.Letterlike_Symbols] = new Utf32Interval(8448, 8527);
_unicodeBlocks[(int)UnicodeBlock.Number_Forms] = new Utf32Interval(8528, 8591);
_unicodeBlocks[(int)UnicodeBlock.Arrows] = new Utf32Interval(8592, 8703);
_unicodeBlocks[(int)UnicodeBlock.Mathematical_Operators] = new Utf32Interval(8704, 8959);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Technical] = new Utf32Interval(8960, 9215);
_unicodeBlocks[(int)UnicodeBlock.Control_Pictures] = new Utf32Interval(9216, 9279);
_unicodeBlocks[(int)UnicodeBlock.Optical_Character_Recognition] = new Utf32Interval(9280, 9311);
_unicodeBlocks[(int)UnicodeBlock.Enclosed_Alphanumerics] = new Utf32Interval(9312, 9471);
_unicodeBlocks[(int)UnicodeBlock.Box_Drawing] = new Utf32Interval(9472, 9599);
_unicodeBlocks[(int)UnicodeBlock.Block_Elements] = new Utf32Interval(9600, 9631);
_unicodeBlocks[(int)UnicodeBlock.Geometric_Shapes] = new Utf32Interval(9632, 9727);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Symbols] = new Utf32Interval(9728, 9983);
_unicodeBlocks[(int)UnicodeBlock.Dingbats] = new Utf32Interval(9984, 10175);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Mathematical_Symbols_A] = new Utf32Interval(10176, 10223);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Arrows_A] = new Utf32Interval(10224, 10239);
_unicodeBlocks[(int)UnicodeBlock.Braille_Patterns] = new Utf32Interval(10240, 10495);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Arrows_B] = new Utf32Interval(10496, 10623);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Mathematical_Symbols_B] = new Utf32Interval(10624, 10751);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Mathematical_Operators] = new Utf32Interval(10752, 11007);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Symbols_and_Arrows] = new Utf32Interval(11008, 11263);
_unicodeBlocks[(int)UnicodeBlock.Glagolitic] = new Utf32Interval(11264, 11359);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_C] = new Utf32Interval(11360, 11391);
_unicodeBlocks[(int)UnicodeBlock.Coptic] = new Utf32Interval(11392, 11519);
_unicodeBlocks[(int)UnicodeBlock.Georgian_Supplement] = new Utf32Interval(11520, 11567);
_unicodeBlocks[(int)UnicodeBlock.Tifinagh] = new Utf32Interval(11568, 11647);
_unicodeBlocks[(int)UnicodeBlock.Ethiopic_Extended] = new Utf32Interval(11648, 11743);
_unicodeBlocks[(int)UnicodeBlock.Cyrillic_Extended_A] = new Utf32Interval(11744, 11775);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Punctuation] = new Utf32Interval(11776, 11903);
_unicodeBlocks[(int)UnicodeBlock.CJK_Radicals_Supplement] = new Utf32Interval(11904, 12031);
_unicodeBlocks[(int)UnicodeBlock.Kangxi_Radicals] = new Utf32Interval(12032, 12255);
_unicodeBlocks[(int)UnicodeBlock.Ideographic_Description_Characters] = new Utf32Interval(12272, 12287);
_unicodeBlocks[(int)UnicodeBlock.CJK_Symbols_and_Punctuation] = new Utf32Interval(12288, 12351);
_unicodeBlocks[(int)UnicodeBlock.Hiragana] = new Utf32Interval(12352, 12447);
_unicodeBlocks[(int)UnicodeBlock.Katakana] = new Utf32Interval(12448, 12543);
_unicodeBlocks[(int)UnicodeBlock.Bopomofo] = new Utf32Interval(12544, 12591);
_unicodeBlocks[(int)UnicodeBlock.Hangul_Compatibility_Jamo] = new Utf32Interval(12592, 12687);
_unicodeBlocks[(int)UnicodeBlock.Kanbun] = new Utf32Interval(12688, 12703);
_unicodeBlocks[(int)UnicodeBlock.Bopomofo_Extended] = new Utf32Interval(12704, 12735);
_unicodeBlocks[(int)UnicodeBlock.CJK_Strokes] = new Utf32Interval(12736, 12783);
_unicodeBlocks[(int)UnicodeBlock.Katakana_Phonetic_Extensions] = new Utf32Interval(12784, 12799);
_unicodeBlocks[(int)UnicodeBlock.Enclosed_CJK_Letters_and_Months] = new Utf32Interval(12800, 13055);
_unicodeBlocks[(int)UnicodeBlock.CJK_Compatibility] = new Utf32Interval(13056, 13311);
// This range is large: 19903 - 13312 + 1 = 6592 codes, all of which ToHashSet adds one by one when
// the block is appended.
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_A] = new Utf32Interval(13312, 19903);
_unicodeBlocks[(int)UnicodeBlock.Yijing_Hexagram_Symbols] = new Utf32Interval(19904, 19967);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs] = new Utf32Interval(19968, 40959);
_unicodeBlocks[(int)UnicodeBlock.Yi_Syllables] = new Utf32Interval(40960, 42127);
_unicodeBlocks[(int)UnicodeBlock.Yi_Radicals] = new Utf32Interval(42128, 42191);
_unicodeBlocks[(int)UnicodeBlock.Lisu] = new Utf32Interval(42192, 42239);
_unicodeBlocks[(int)UnicodeBlock.Vai] = new Utf32Interval(42240, 42559);
_unicodeBlocks[(int)UnicodeBlock.Cyrillic_Extended_B] = new Utf32Interval(42560, 42655);
_unicodeBlocks[(int)UnicodeBlock.Bamum] = new Utf32Interval(42656, 42751);
_unicodeBlocks[(int)UnicodeBlock.Modifier_Tone_Letters] = new Utf32Interval(42752, 42783);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_D] = new Utf32Interval(42784, 43007);
_unicodeBlocks[(int)UnicodeBlock.Syloti_Nagri] = new Utf32Interval(43008, 43055);
_unicodeBlocks[(int)UnicodeBlock.Common_Indic_Number_Forms] = new Utf32Interval(43056, 43071);
_unicodeBlocks[(int)UnicodeBlock.Phags_pa] = new Utf32Interval(43072, 43135);
_unicodeBlocks[(int)UnicodeBlock.Saurashtra] = new Utf32Interval(43136, 43231);
_unicodeBlocks[(int)UnicodeBlock.Devanagari_Extended] = new Utf32Interval(43232, 43263);
_unicodeBlocks[(int)UnicodeBlock.Kayah_Li] = new Utf32Interval(43264, 43311);
_unicodeBlocks[(int)UnicodeBlock.Rejang] = new Utf32Interval(43312, 43359);
_unicodeBlocks[(int)UnicodeBlock.Hangul_Jamo_Extended_A] = new Utf32Interval(43360, 43391);
_unicodeBlocks[(int)UnicodeBlock.Javanese] = new Utf32Interval(43392, 43487);
_unicodeBlocks[(int)UnicodeBlock.Myanmar_Extended_B] = new Utf32Interval(43488, 43519);
_unicodeBlocks[(int)UnicodeBlock.Cham] = new Utf32Interval(43520, 43615);
_unicodeBlocks[(int)UnicodeBlock.Myanmar_Extended_A] = new Utf32Interval(43616, 43647);
_unicodeBlocks[(int)UnicodeBlock.Tai_Viet] = new Utf32Interval(43648, 43743);
_unicodeBlocks[(int)UnicodeBlock.Meetei_Mayek_Extensions] = new Utf32Interval(43744, 43775);
_unicodeBlocks[(int)UnicodeBlock.Ethiopic_Extended_A] = new Utf32Interval(43776, 43823);
_unicodeBlocks[(int)UnicodeBlock.Latin_Extended_E] = new Utf32Interval(43824, 43887);
_unicodeBlocks[(int)UnicodeBlock.Cherokee_Supplement] = new Utf32Interval(43888, 43967);
_unicodeBlocks[(int)UnicodeBlock.Meetei_Mayek] = new Utf32Interval(43968, 44031);
// Hangul_Syllables spans 55215 - 44032 + 1 = 11184 codes. Its neighbours on both sides start and
// end exactly where it stops, so this part of the table has no gap.
_unicodeBlocks[(int)UnicodeBlock.Hangul_Syllables] = new Utf32Interval(44032, 55215);
_unicodeBlocks[(int)UnicodeBlock.Hangul_Jamo_Extended_B] = new Utf32Interval(55216, 55295);
// The surrogate ranges are listed as blocks like any other, so appending them adds the plain
// integers 55296 to 57343 to a set. Nothing in this class checks whether a code is a valid scalar
// value.
_unicodeBlocks[(int)UnicodeBlock.High_Surrogates] = new Utf32Interval(55296, 56191);
_unicodeBlocks[(int)UnicodeBlock.High_Private_Use_Surrogates] = new Utf32Interval(56192, 56319);
_unicodeBlocks[(int)UnicodeBlock.Low_Surrogates] = new Utf32Interval(56320, 57343);
_unicodeBlocks[(int)UnicodeBlock.Private_Use_Area] = new Utf32Interval(57344, 63743);
_unicodeBlocks[(int)UnicodeBlock.CJK_Compatibility_Ideographs] = new Utf32Interval(63744, 64255);
_unicodeBlocks[(int)UnicodeBlock.Alphabetic_Presentation_Forms] = new Utf32Interval(64256, 64335);
_unicodeBlocks[(int)UnicodeBlock.Arabic_Presentation_Forms_A] = new Utf32Interval(64336, 65023);
_unicodeBlocks[(int)UnicodeBlock.Variation_Selectors] = new Utf32Interval(65024, 65039);
_unicodeBlocks[(int)UnicodeBlock.Vertical_Forms] = new Utf32Interval(65040, 65055);
_unicodeBlocks[(int)UnicodeBlock.Combining_Half_Marks] = new Utf32Interval(65056, 65071);
_unicodeBlocks[(int)UnicodeBlock.CJK_Compatibility_Forms] = new Utf32Interval(65072, 65103);
_unicodeBlocks[(int)UnicodeBlock.Small_Form_Variants] = new Utf32Interval(65104, 65135);
_unicodeBlocks[(int)UnicodeBlock.Arabic_Presentation_Forms_B] = new Utf32Interval(65136, 65279);
_unicodeBlocks[(int)UnicodeBlock.Halfwidth_and_Fullwidth_Forms] = new Utf32Interval(65280, 65519);
_unicodeBlocks[(int)UnicodeBlock.Specials] = new Utf32Interval(65520, 65535);
// From here on the ranges lie above 65535, so each of their codes needs two UTF-16 chars in a
// string, while the set stores it as a single int.
_unicodeBlocks[(int)UnicodeBlock.Linear_B_Syllabary] = new Utf32Interval(65536, 65663);
_unicodeBlocks[(int)UnicodeBlock.Linear_B_Ideograms] = new Utf32Interval(65664, 65791);
_unicodeBlocks[(int)UnicodeBlock.Aegean_Numbers] = new Utf32Interval(65792, 65855);
_unicodeBlocks[(int)UnicodeBlock.Ancient_Greek_Numbers] = new Utf32Interval(65856, 65935);
_unicodeBlocks[(int)UnicodeBlock.Ancient_Symbols] = new Utf32Interval(65936, 65999);
_unicodeBlocks[(int)UnicodeBlock.Phaistos_Disc] = new Utf32Interval(66000, 66047);
_unicodeBlocks[(int)UnicodeBlock.Lycian] = new Utf32Interval(66176, 66207);
_unicodeBlocks[(int)UnicodeBlock.Carian] = new Utf32Interval(66208, 66271);
_unicodeBlocks[(int)UnicodeBlock.Coptic_Epact_Numbers] = new Utf32Interval(66272, 66303);
_unicodeBlocks[(int)UnicodeBlock.Old_Italic] = new Utf32Interval(66304, 66351);
_unicodeBlocks[(int)UnicodeBlock.Gothic] = new Utf32Interval(66352, 66383);
_unicodeBlocks[(int)UnicodeBlock.Old_Permic] = new Utf32Interval(66384, 66431);
_unicodeBlocks[(int)UnicodeBlock.Ugaritic] = new Utf32Interval(66432, 66463);
_unicodeBlocks[(int)UnicodeBlock.Old_Persian] = new Utf32Interval(66464, 66527);
_unicodeBlocks[(int)UnicodeBlock.Deseret] = new Utf32Interval(66560, 66639);
_unicodeBlocks[(int)UnicodeBlock.Shavian] = new Utf32Interval(66640, 66687);
_unicodeBlocks[(int)UnicodeBlock.Osmanya] = new Utf32Interval(66688, 66735);
_unicodeBlocks[(int)UnicodeBlock.Osage] = new Utf32Interval(66736, 66815);
_unicodeBlocks[(int)UnicodeBlock.Elbasan] = new Utf32Interval(66816, 66863);
_unicodeBlocks[(int)UnicodeBlock.Caucasian_Albanian] = new Utf32Interval(66864, 66927);
_unicodeBlocks[(int)UnicodeBlock.Linear_A] = new Utf32Interval(67072, 67455);
_unicodeBlocks[(int)UnicodeBlock.Cypriot_Syllabary] = new Utf32Interval(67584, 67647);
_unicodeBlocks[(int)UnicodeBlock.Imperial_Aramaic] = new Utf32Interval(67648, 67679);
_unicodeBlocks[(int)UnicodeBlock.Palmyrene] = new Utf32Interval(67680, 67711);
_unicodeBlocks[(int)UnicodeBlock.Nabataean] = new Utf32Interval(67712, 67759);
_unicodeBlocks[(int)UnicodeBlock.Hatran] = new Utf32Interval(67808, 67839);
_unicodeBlocks[(int)UnicodeBlock.Phoenician] = new Utf32Interval(67840, 67871);
_unicodeBlocks[(int)UnicodeBlock.Lydian] = new Utf32Interval(67872, 67903);
_unicodeBlocks[(int)UnicodeBlock.Meroitic_Hieroglyphs] = new Utf32Interval(67968, 67999);
_unicodeBlocks[(int)UnicodeBlock.Meroitic_Cursive] = new Utf32Interval(68000, 68095);
_unicodeBlocks[(int)UnicodeBlock.Kharoshthi] = new Utf32Interval(68096, 68191);
_unicodeBlocks[(int)UnicodeBlock.Old_South_Arabian] = new Utf32Interval(68192, 68223);
_unicodeBlocks[(int)UnicodeBlock.Old_North_Arabian] = new Utf32Interval(68224, 68255);
_unicodeBlocks[(int)UnicodeBlock.Manichaean] = new Utf32Interval(68288, 68351);
_unicodeBlocks[(int)UnicodeBlock.Avestan] = new Utf32Interval(68352, 68415);
_unicodeBlocks[(int)UnicodeBlock.Inscriptional_Parthian] = new Utf32Interval(68416, 68447);
_unicodeBlocks[(int)UnicodeBlock.Inscriptional_Pahlavi] = new Utf32Interval(68448, 68479);
_unicodeBlocks[(int)UnicodeBlock.Psalter_Pahlavi] = new Utf32Interval(68480, 68527);
_unicodeBlocks[(int)UnicodeBlock.Old_Turkic] = new Utf32Interval(68608, 68687);
_unicodeBlocks[(int)UnicodeBlock.Old_Hungarian] = new Utf32Interval(68736, 68863);
_unicodeBlocks[(int)UnicodeBlock.Hanifi_Rohingya] = new Utf32Interval(68864, 68927);
_unicodeBlocks[(int)UnicodeBlock.Rumi_Numeral_Symbols] = new Utf32Interval(69216, 69247);
_unicodeBlocks[(int)UnicodeBlock.Yezidi] = new Utf32Interval(69248, 69311);
_unicodeBlocks[(int)UnicodeBlock.Old_Sogdian] = new Utf32Interval(69376, 69423);
_unicodeBlocks[(int)UnicodeBlock.Sogdian] = new Utf32Interval(69424, 69487);
_unicodeBlocks[(int)UnicodeBlock.Chorasmian] = new Utf32Interval(69552, 69599);
_unicodeBlocks[(int)UnicodeBlock.Elymaic] = new Utf32Interval(69600, 69631);
_unicodeBlocks[(int)UnicodeBlock.Brahmi] = new Utf32Interval(69632, 69759);
_unicodeBlocks[(int)UnicodeBlock.Kaithi] = new Utf32Interval(69760, 69839);
_unicodeBlocks[(int)UnicodeBlock.Sora_Sompeng] = new Utf32Interval(69840, 69887);
_unicodeBlocks[(int)UnicodeBlock.Chakma] = new Utf32Interval(69888, 69967);
_unicodeBlocks[(int)UnicodeBlock.Mahajani] = new Utf32Interval(69968, 70015);
_unicodeBlocks[(int)UnicodeBlock.Sharada] = new Utf32Interval(70016, 70111);
_unicodeBlocks[(int)UnicodeBlock.Sinhala_Archaic_Numbers] = new Utf32Interval(70112, 70143);
_unicodeBlocks[(int)UnicodeBlock.Khojki] = new Utf32Interval(70144, 70223);
_unicodeBlocks[(int)UnicodeBlock.Multani] = new Utf32Interval(70272, 70319);
_unicodeBlocks[(int)UnicodeBlock.Khudawadi] = new Utf32Interval(70320, 70399);
_unicodeBlocks[(int)UnicodeBlock.Grantha] = new Utf32Interval(70400, 70527);
_unicodeBlocks[(int)UnicodeBlock.Newa] = new Utf32Interval(70656, 70783);
_unicodeBlocks[(int)UnicodeBlock.Tirhuta] = new Utf32Interval(70784, 70879);
_unicodeBlocks[(int)UnicodeBlock.Siddham] = new Utf32Interval(71040, 71167);
_unicodeBlocks[(int)UnicodeBlock.Modi] = new Utf32Interval(71168, 71263);
_unicodeBlocks[(int)UnicodeBlock.Mongolian_Supplement] = new Utf32Interval(71264, 71295);
_unicodeBlocks[(int)UnicodeBlock.Takri] = new Utf32Interval(71296, 71375);
_unicodeBlocks[(int)UnicodeBlock.Ahom] = new Utf32Interval(71424, 71487);
_unicodeBlocks[(int)UnicodeBlock.Dogra] = new Utf32Interval(71680, 71759);
_unicodeBlocks[(int)UnicodeBlock.Warang_Citi] = new Utf32Interval(71840, 71935);
_unicodeBlocks[(int)UnicodeBlock.Dives_Akuru] = new Utf32Interval(71936, 72031);
_unicodeBlocks[(int)UnicodeBlock.Nandinagari] = new Utf32Interval(72096, 72191);
_unicodeBlocks[(int)UnicodeBlock.Zanabazar_Square] = new Utf32Interval(72192, 72271);
_unicodeBlocks[(int)UnicodeBlock.Soyombo] = new Utf32Interval(72272, 72367);
_unicodeBlocks[(int)UnicodeBlock.Pau_Cin_Hau] = new Utf32Interval(72384, 72447);
_unicodeBlocks[(int)UnicodeBlock.Bhaiksuki] = new Utf32Interval(72704, 72815);
_unicodeBlocks[(int)UnicodeBlock.Marchen] = new Utf32Interval(72816, 72895);
_unicodeBlocks[(int)UnicodeBlock.Masaram_Gondi] = new Utf32Interval(72960, 73055);
_unicodeBlocks[(int)UnicodeBlock.Gunjala_Gondi] = new Utf32Interval(73056, 73135);
_unicodeBlocks[(int)UnicodeBlock.Makasar] = new Utf32Interval(73440, 73471);
_unicodeBlocks[(int)UnicodeBlock.Lisu_Supplement] = new Utf32Interval(73648, 73663);
_unicodeBlocks[(int)UnicodeBlock.Tamil_Supplement] = new Utf32Interval(73664, 73727);
// Cuneiform covers 74751 - 73728 + 1 = 1024 codes; the next two blocks continue without a gap, and
// a gap follows after 75087.
_unicodeBlocks[(int)UnicodeBlock.Cuneiform] = new Utf32Interval(73728, 74751);
_unicodeBlocks[(int)UnicodeBlock.Cuneiform_Numbers_and_Punctuation] = new Utf32Interval(74752, 74879);
_unicodeBlocks[(int)UnicodeBlock.Early_Dynastic_Cuneiform] = new Utf32Interval(74880, 75087);
_unicodeBlocks[(int)UnicodeBlock.Egyptian_Hieroglyphs] = new Utf32Interval(77824, 78895);
_unicodeBlocks[(int)UnicodeBlock.Egyptian_Hieroglyph_Format_Controls] = new Utf32Interval(78896, 78911);
_unicodeBlocks[(int)UnicodeBlock.Anatolian_Hieroglyphs] = new Utf32Interval(82944, 83583);
_unicodeBlocks[(int)UnicodeBlock.Bamum_Supplement] = new Utf32Interval(92160, 92735);
_unicodeBlocks[(int)UnicodeBlock.Mro] = new Utf32Interval(92736, 92783);
_unicodeBlocks[(int)UnicodeBlock.Bassa_Vah] = new Utf32Interval(92880, 92927);
_unicodeBlocks[(int)UnicodeBlock.Pahawh_Hmong] = new Utf32Interval(92928, 93071);
_unicodeBlocks[(int)UnicodeBlock.Medefaidrin] = new Utf32Interval(93760, 93855);
_unicodeBlocks[(int)UnicodeBlock.Miao] = new Utf32Interval(93952, 94111);
_unicodeBlocks[(int)UnicodeBlock.Ideographic_Symbols_and_Punctuation] = new Utf32Interval(94176, 94207);
_unicodeBlocks[(int)UnicodeBlock.Tangut] = new Utf32Interval(94208, 100351);
_unicodeBlocks[(int)UnicodeBlock.Tangut_Components] = new Utf32Interval(100352, 101119);
_unicodeBlocks[(int)UnicodeBlock.Khitan_Small_Script] = new Utf32Interval(101120, 101631);
_unicodeBlocks[(int)UnicodeBlock.Tangut_Supplement] = new Utf32Interval(101632, 101775);
_unicodeBlocks[(int)UnicodeBlock.Kana_Supplement] = new Utf32Interval(110592, 110847);
_unicodeBlocks[(int)UnicodeBlock.Kana_Extended_A] = new Utf32Interval(110848, 110895);
_unicodeBlocks[(int)UnicodeBlock.Small_Kana_Extension] = new Utf32Interval(110896, 110959);
_unicodeBlocks[(int)UnicodeBlock.Nushu] = new Utf32Interval(110960, 111359);
_unicodeBlocks[(int)UnicodeBlock.Duployan] = new Utf32Interval(113664, 113823);
_unicodeBlocks[(int)UnicodeBlock.Shorthand_Format_Controls] = new Utf32Interval(113824, 113839);
_unicodeBlocks[(int)UnicodeBlock.Byzantine_Musical_Symbols] = new Utf32Interval(118784, 119039);
_unicodeBlocks[(int)UnicodeBlock.Musical_Symbols] = new Utf32Interval(119040, 119295);
_unicodeBlocks[(int)UnicodeBlock.Ancient_Greek_Musical_Notation] = new Utf32Interval(119296, 119375);
_unicodeBlocks[(int)UnicodeBlock.Mayan_Numerals] = new Utf32Interval(119520, 119551);
_unicodeBlocks[(int)UnicodeBlock.Tai_Xuan_Jing_Symbols] = new Utf32Interval(119552, 119647);
_unicodeBlocks[(int)UnicodeBlock.Counting_Rod_Numerals] = new Utf32Interval(119648, 119679);
_unicodeBlocks[(int)UnicodeBlock.Mathematical_Alphanumeric_Symbols] = new Utf32Interval(119808, 120831);
_unicodeBlocks[(int)UnicodeBlock.Sutton_SignWriting] = new Utf32Interval(120832, 121519);
_unicodeBlocks[(int)UnicodeBlock.Glagolitic_Supplement] = new Utf32Interval(122880, 122927);
_unicodeBlocks[(int)UnicodeBlock.Nyiakeng_Puachue_Hmong] = new Utf32Interval(123136, 123215);
_unicodeBlocks[(int)UnicodeBlock.Wancho] = new Utf32Interval(123584, 123647);
_unicodeBlocks[(int)UnicodeBlock.Mende_Kikakui] = new Utf32Interval(124928, 125151);
_unicodeBlocks[(int)UnicodeBlock.Adlam] = new Utf32Interval(125184, 125279);
_unicodeBlocks[(int)UnicodeBlock.Indic_Siyaq_Numbers] = new Utf32Interval(126064, 126143);
_unicodeBlocks[(int)UnicodeBlock.Ottoman_Siyaq_Numbers] = new Utf32Interval(126208, 126287);
_unicodeBlocks[(int)UnicodeBlock.Arabic_Mathematical_Alphabetic_Symbols] = new Utf32Interval(126464, 126719);
_unicodeBlocks[(int)UnicodeBlock.Mahjong_Tiles] = new Utf32Interval(126976, 127023);
_unicodeBlocks[(int)UnicodeBlock.Domino_Tiles] = new Utf32Interval(127024, 127135);
_unicodeBlocks[(int)UnicodeBlock.Playing_Cards] = new Utf32Interval(127136, 127231);
_unicodeBlocks[(int)UnicodeBlock.Enclosed_Alphanumeric_Supplement] = new Utf32Interval(127232, 127487);
_unicodeBlocks[(int)UnicodeBlock.Enclosed_Ideographic_Supplement] = new Utf32Interval(127488, 127743);
_unicodeBlocks[(int)UnicodeBlock.Miscellaneous_Symbols_And_Pictographs] = new Utf32Interval(127744, 128511);
_unicodeBlocks[(int)UnicodeBlock.Emoticons] = new Utf32Interval(128512, 128591);
_unicodeBlocks[(int)UnicodeBlock.Ornamental_Dingbats] = new Utf32Interval(128592, 128639);
_unicodeBlocks[(int)UnicodeBlock.Transport_And_Map_Symbols] = new Utf32Interval(128640, 128767);
_unicodeBlocks[(int)UnicodeBlock.Alchemical_Symbols] = new Utf32Interval(128768, 128895);
_unicodeBlocks[(int)UnicodeBlock.Geometric_Shapes_Extended] = new Utf32Interval(128896, 129023);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Arrows_C] = new Utf32Interval(129024, 129279);
_unicodeBlocks[(int)UnicodeBlock.Supplemental_Symbols_and_Pictographs] = new Utf32Interval(129280, 129535);
_unicodeBlocks[(int)UnicodeBlock.Chess_Symbols] = new Utf32Interval(129536, 129647);
_unicodeBlocks[(int)UnicodeBlock.Symbols_and_Pictographs_Extended_A] = new Utf32Interval(129648, 129791);
_unicodeBlocks[(int)UnicodeBlock.Symbols_for_Legacy_Computing] = new Utf32Interval(129792, 130047);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_B] = new Utf32Interval(131072, 173791);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_C] = new Utf32Interval(173824, 177983);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_D] = new Utf32Interval(177984, 178207);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_E] = new Utf32Interval(178208, 183983);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_F] = new Utf32Interval(183984, 191471);
_unicodeBlocks[(int)UnicodeBlock.CJK_Compatibility_Ideographs_Supplement] = new Utf32Interval(194560, 195103);
_unicodeBlocks[(int)UnicodeBlock.CJK_Unified_Ideographs_Extension_G] = new Utf32Interval(196608, 201551);
// Tags starts far above the previous entry, which ends at 201551, so everything in between can be
// reached only with numeric intervals.
_unicodeBlocks[(int)UnicodeBlock.Tags] = new Utf32Interval(917504, 917631);
_unicodeBlocks[(int)UnicodeBlock.Variation_Selectors_Supplement] = new Utf32Interval(917760, 917999);
_unicodeBlocks[(int)UnicodeBlock.Supplementary_Private_Use_Area_A] = new Utf32Interval(983040, 1048575);
// The last range ends at 1114111, the largest Unicode code point, so no value in the block table
// exceeds it.
_unicodeBlocks[(int)UnicodeBlock.Supplementary_Private_Use_Area_B] = new Utf32Interval(1048576, 1114111);
        }

        /// <summary/>
        public Utf32CodeSet()
        {
            // Creates the empty list that every other constructor relies on through this(). An
            // instance made here converts to an empty HashSet.
            this._intervals = new List<Utf32Interval>();
        }

        /// <summary/>
        public Utf32CodeSet(params int[] firstLastCodes)
            : this()
        {
            // A null array gives an empty set instead of an exception. The values are read as
            // (first, last) pairs, so the array is expected to have even length. For example, (65,
            // 90, 97, 122) yields two intervals of 26 codes each.
            if (firstLastCodes != null)
            {
                int count = firstLastCodes.Length;
                // i advances by two so that i and i + 1 address one pair. With an odd length, the
                // last i + 1 read goes past the end of the array and throws
                // IndexOutOfRangeException.
                for (int i = 0; i < count; i += 2)
                {
                    int first = firstLastCodes[i];
                    int last = firstLastCodes[i + 1];
                    // A reversed pair such as (90, 65) is dropped, not swapped, in the same way as
                    // in Append and Exclude. A pair with equal ends becomes a one-code interval.
                    if (last >= first)
                        this._intervals.Add(new Utf32Interval(first, last));
                }
            }
        }

        /// <summary/>
        public Utf32CodeSet(params UnicodeBlock[] unicodeBlocks)
            : this()
        {
            if (unicodeBlocks != null)
            {
                for (int i = 0; i < unicodeBlocks.Length; i++)
                {
                    UnicodeBlock block = unicodeBlocks[i];
                    // NONE is never given a range in the static table, so it is skipped. Any other
                    // value reads its range from the table and keeps its block in the interval, so
                    // the UnicodeBlock property can report it later.
                    if (block != UnicodeBlock.NONE)
                    {
                        // Utf32Interval is a struct, so this reads a copy of the table entry. A
                        // new interval is built from its codes instead of adding the copy, because
                        // the table entries were made with the two-argument constructor and carry
                        // no block tag.
                        Utf32Interval interval = _unicodeBlocks[(int)block];
                        this._intervals.Add(Utf32Interval.Create(interval.FirstCode, interval.LastCode, block));
                    }
                }
            }
        }
        /// <summary>
        /// Gets the intervals list.
        /// </summary>
        public List<Utf32Interval> Intervals => this._intervals;

        /// <summary>
        /// Converts the current <see cref="Utf32CodeSet"/> to a <see cref="HashSet{T}"/> of codes.
        /// </summary>
        /// <returns>A <see cref="HashSet{T}"/> of codes.</returns>
        public HashSet<int> ToHashSet()
        {
            // Expands the list into single codes by replaying it in order. An include entry adds
            // every code of its range, and an exclude entry removes every code of its range from
            // what is present so far. So Append(0, 127).Exclude(48, 57) gives 128 - 10 = 118
            // codes, while Exclude(48, 57).Append(0, 127) gives all 128, because the exclusion ran
            // against an empty set.
            HashSet<int> hashSet = new HashSet<int>();
            var intervals = this._intervals;
            for (int i = 0; i < intervals.Count; i++)
            {
                Utf32Interval interval = intervals[i];
                int first = interval.FirstCode;
                // The count is inclusive: for 48 to 57 it is 57 - 48 + 1 = 10. Every interval
                // added through this class passed a last >= first check or came from the block
                // table, so for those entries the count is at least 1.
                int count = interval.LastCode - first + 1;
                // The cost grows with the total size of all ranges, not with the number of
                // intervals. A single block such as Supplementary_Private_Use_Area_B adds 1114111
                // - 1048576 + 1 = 65536 entries.
                if (!interval.Exclude)
                {
                    for (int j = 0; j < count; j++)
                    {
                        hashSet.Add(first + j);
                    }
                }
                else
                {
                    // HashSet.Remove returns false for a code that is absent and changes nothing,
                    // so excluding codes that were never added has no effect on the result.
                    for (int j = 0; j < count; j++)
                    {
                        hashSet.Remove(first + j);
                    }
                }
            }
            // A new set is built on each call and does not refer back to the list, so later Append
            // or Exclude calls leave an already returned set unchanged.
            return hashSet;
        }

        /// <summary>
        /// Appends a codes interval to the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="firstCode">The first code of the interval.</param>
        /// <param name="lastCode">The last code of the interval.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Append(int firstCode, int lastCode)
        {
            // Adds an include entry with no block tag. A reversed range is ignored rather than
            // rejected, and the method still returns this so a chain keeps going.
            if (lastCode >= firstCode)
                this._intervals.Add(new Utf32Interval(firstCode, lastCode));
            // Returning the same instance allows chains such as new
            // Utf32CodeSet(UnicodeBlock.BasicLatin).Exclude(48, 57), where each call appends to
            // the same list.
            return this;
        }

        /// <summary>
        /// Appends a <see cref="UnicodeBlock"/> to the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="unicodeBlock">The <see cref="UnicodeBlock"/> to append.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Append(UnicodeBlock unicodeBlock)
        {
            // With a single argument, the compiler picks this overload over the params one. Both
            // skip NONE and tag the new entry with its block.
            if (unicodeBlock != UnicodeBlock.NONE)
            {
                // The table is indexed by the enum's integer value. That value must fall within
                // the array, whose length is the number of names UnicodeBlock declares.
                Utf32Interval interval = _unicodeBlocks[(int)unicodeBlock];
                this._intervals.Add(Utf32Interval.Create(interval.FirstCode, interval.LastCode, unicodeBlock));
            }
            return this;
        }

        /// <summary>
        /// Appends unicode blocks to the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="unicodeBlocks">One or several <see cref="UnicodeBlock"/> to append.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Append(params UnicodeBlock[] unicodeBlocks)
        {
            // A null array is ignored. NONE entries inside the array are skipped, and the other
            // blocks are appended in array order.
            if (unicodeBlocks != null)
            {
                for (int i = 0; i < unicodeBlocks.Length; i++)
                {
                    UnicodeBlock block = unicodeBlocks[i];
                    if (block != UnicodeBlock.NONE)
                    {
                        Utf32Interval interval = _unicodeBlocks[(int)block];
                        this._intervals.Add(Utf32Interval.Create(interval.FirstCode, interval.LastCode, block));
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Excludes a codes interval from the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="firstCode">The first code of the interval.</param>
        /// <param name="lastCode">The last code of the interval.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Exclude(int firstCode, int lastCode)
        {
            // Records an exclusion instead of removing anything now. It affects only codes added
            // by entries before it in the list, because ToHashSet applies the entries in order. A
            // reversed range is dropped, as in Append.
            if (lastCode >= firstCode)
                this._intervals.Add(new Utf32Interval(firstCode, lastCode, true));
            return this;
        }

        /// <summary>
        /// Excludes a <see cref="UnicodeBlock"/> from the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="unicodeBlock">The <see cref="UnicodeBlock"/> to exclude.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Exclude(UnicodeBlock unicodeBlock)
        {
            // Uses the four-argument Create so the entry keeps both the block value and the
            // exclude flag in one field. A later Append of the same block would add its codes
            // back.
            if (unicodeBlock != UnicodeBlock.NONE)
            {
                Utf32Interval interval = _unicodeBlocks[(int)unicodeBlock];
                this._intervals.Add(Utf32Interval.Create(interval.FirstCode, interval.LastCode, unicodeBlock, true));
            }
            return this;
        }

        /// <summary>
        /// Excludes <see cref="UnicodeBlock"/> from the current <see cref="Utf32CodeSet"/>.
        /// </summary>
        /// <param name="unicodeBlocks">One or several <see cref="UnicodeBlock"/> to exclude.</param>
        /// <returns>Current <see cref="Utf32CodeSet"/>.</returns>
        public Utf32CodeSet Exclude(params UnicodeBlock[] unicodeBlocks)
        {
            // Runs the same loop as the params Append, except that every entry it adds carries the
            // exclude flag.
            if (unicodeBlocks != null)
            {
                for (int i = 0; i < unicodeBlocks.Length; i++)
                {
                    UnicodeBlock block = unicodeBlocks[i];
                    if (block != UnicodeBlock.NONE)
                    {
                        Utf32Interval interval = _unicodeBlocks[(int)block];
                        this._intervals.Add(Utf32Interval.Create(interval.FirstCode, interval.LastCode, block, true));
                    }
                }
            }
            return this;
        }
    }

    /// <summary>
    /// Unicode interval information.
    /// </summary>
    public struct Utf32Interval
    {
        /// <summary>
        /// The low 16 bits of _blockEx hold the UnicodeBlock value. (1 &lt;&lt; 16) - 1 is 65535,
        /// which has all sixteen low bits set.
        /// </summary>
        private const int BlockMask = (1 << 16) - 1;
        /// <summary>
        /// Bit 16, value 65536, marks an exclusion. It sits just above the block bits, so both fit
        /// in one int. For example, an excluded block with value 5 is stored as 5 | 65536 = 65541,
        /// and masking with BlockMask gives back 5.
        /// </summary>
        private const int ExcludeFlag = (1 << 16);

        /// <summary/>
        private readonly int _firstCode;

        /// <summary/>
        private readonly int _lastCode;

        /// <summary/>
        private int _blockEx;

        /// <summary>
        /// Initializes an instance of <see cref="Utf32Interval"/> with the default info.
        /// </summary>
        /// <param name="firstCode">First interval code.</param>
        /// <param name="lastCode">Last interval code.</param>
        public Utf32Interval(int firstCode, int lastCode)
        {
            // A plain numeric interval: _blockEx 0 means no exclude flag and block bits of zero,
            // so UnicodeBlock returns (UnicodeBlock)0 for it.
            this._firstCode = firstCode;
            this._lastCode = lastCode;
            this._blockEx = 0;
        }

        /// <summary>
        /// Initializes an instance of <see cref="Utf32Interval"/>.
        /// </summary>
        /// <param name="firstCode">First interval code.</param>
        /// <param name="lastCode">Last interval code.</param>
        /// <param name="exclude">Indicates if the interval should be included or excluded from a code set.</param>
        public Utf32Interval(int firstCode, int lastCode, bool exclude)
        {
            this._firstCode = firstCode;
            this._lastCode = lastCode;
            // Only the flag bit is set here, so the block bits stay zero, as they do with the
            // two-argument constructor.
            this._blockEx = exclude ? ExcludeFlag : 0;

        }

        /// <summary>
        /// Factory method to create an instance of <see cref="Utf32Interval"/>.
        /// </summary>
        /// <param name="firstCode">First interval code.</param>
        /// <param name="lastCode">Last interval code.</param>
        /// <param name="unicodeBlock">A <see cref="UnicodeBlock"/> of the interval.</param>
        /// <returns></returns>
        internal static Utf32Interval Create(int firstCode, int lastCode, UnicodeBlock unicodeBlock)
        {
            // _blockEx is private but can be set in an object initializer because this factory is
            // inside the struct. The exclude bit stays clear, so the result is an include entry.
            // The block value is stored unmasked and reads back unchanged only while it stays
            // below 65536.
            return new Utf32Interval(firstCode, lastCode) { _blockEx = (int)unicodeBlock };
        }

        /// <summary>
        /// Factory method to create an instance of <see cref="Utf32Interval"/>.
        /// </summary>
        /// <param name="firstCode">First interval code.</param>
        /// <param name="lastCode">Last interval code.</param>
        /// <param name="unicodeBlock">A <see cref="UnicodeBlock"/> of the interval.</param>
        /// <param name="exclude">Indicates if the interval should be included or excluded from a code set.</param>
        /// <returns></returns>
        internal static Utf32Interval Create(int firstCode, int lastCode, UnicodeBlock unicodeBlock, bool exclude)
        {
            // Starts from the block value and ORs in the flag, so include and exclude entries for
            // the same block differ only in bit 16.
            int blockEx = (int)unicodeBlock;
            if (exclude)
                blockEx |= ExcludeFlag;
            return new Utf32Interval(firstCode, lastCode) { _blockEx = blockEx };
        }

        /// <summary>
        /// Gets the index of the first interval code.
        /// </summary>
        public int FirstCode => this._firstCode;

        /// <summary>
        /// Gets the index of the last interval code.
        /// </summary>
        public int LastCode => this._lastCode;

        /// <summary>
        /// Gets the Unicode block of the interval.
        /// </summary>
        public UnicodeBlock UnicodeBlock => (UnicodeBlock)(this._blockEx & BlockMask);

        /// <summary>
        /// Gets the flag value that indicates if the interval should be included or excluded from a code set.
        /// </summary>
        public bool Exclude => (this._blockEx & ExcludeFlag) != 0;
    }
}
