/*
 * Records which Unicode blocks a report font's text uses. During serialization it writes either
 * font bytes it already holds or a new subset of the matching system font that covers those
 * blocks. Text goes through MarkUnicodeBlocks, which maps each character to a block using a static
 * interval table that is built on first use and shared by all instances.
 * SerializeExtendedProperties then turns the recorded blocks into a character set for the
 * subsetter. The system font is looked up by Name, Bold and Italic and cached for both FullName
 * and embedding, and ResetForExport clears the embed mode, blocks, bytes and cached font.
 */
using System;
using System.Collections.Generic;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;
using System.Linq;
using GrapeCity.Documents.Text;
using System.Text;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Provides support for font embedding when exporting reports to PDF.
    /// </summary>
    public class FontData : FontHolder, IEmbeddedFont
    {
        /// <summary>
        /// Cache filled by ResolveFont on a successful lookup and cleared by ResetForExport, so the
        /// next lookup uses the current name and style.
        /// </summary>
        internal Font ResolvedFont;

        /// <summary>
        /// Blocks whose code points go into the embedded subset. The set starts with the two Latin
        /// blocks, is emptied by ResetForExport and grows through MarkUnicodeBlocks.
        /// </summary>
        private HashSet<UnicodeBlock> _blocks;
        private EmbeddedFontFormat _format;
        private FontEmbedType _embedType;



        /// <summary>
        /// Creates an instance with no parent and embedding turned off.
        /// </summary>
        internal FontData() : this(null, FontEmbedType.None)
        {
        }

        /// <summary>
        /// Passes the parent's effective font to the base and registers this instance as the
        /// parent's embedded font, so no separate assignment is needed. The parameter shadows the
        /// field, which is why the body writes this._embedType.
        /// </summary>
        internal FontData(FontHolder parent, FontEmbedType _embedType = FontEmbedType.None) : base(null, parent?.EffectiveFont)
        {
            if (parent != null) parent.EmbeddedFont = this;

            _blocks = new HashSet<UnicodeBlock>() { UnicodeBlock.BasicLatin, UnicodeBlock.Latin1Supplement };
            _format = EmbeddedFontFormat.OpenType;
            this._embedType = _embedType;
        }

        /// <summary>
        /// Gets or sets a value indicating whether fonts are embedded in the output file when exporting reports to PDF.
        /// </summary>
        /// <remarks>
        /// Embedding fonts prevents rendering inconsistencies when viewing the exported file on a workstation where the
        /// embedded fonts are not installed. Embedded fonts can increase the output file size.
        /// </remarks>
        public FontEmbedType Embed
        {
            get { return _embedType; }
            set { _embedType = value; }
        }


        /// <summary>
        /// Returns the live set rather than a copy, so anything added through it changes what gets
        /// embedded.
        /// </summary>
        internal HashSet<UnicodeBlock> UnicodeBlocks { get { return _blocks; } }


        /// <summary>
        /// Gets the full name of the font.
        /// </summary>
        public string FullName
        {
            get
            {
                // A resolved system font supplies its own full name. Otherwise the name is built
                // from Name and the style flags: Name "Serif" with Bold and Italic both set gives
                // "Serif, Bold, Italic".
                Font font = ResolveFont();
                if (font != null)
                    return font.FullFontName;

                StringBuilder sb = new StringBuilder(Name);
                if (Bold)
                    sb.Append(", Bold");
                if (Italic)
                    sb.Append(", Italic");

                return sb.ToString();
            }
        }

        /// <summary>
        /// Gets the data of the embedded font.
        /// </summary>
        public byte[] Data { get; internal set; }

        /// <summary>
        /// Gets the format of the embedded font.
        /// </summary>
        public C1.WPF.Document.Util.EmbeddedFontFormat Format { get { return _format; } internal set { _format = value; } }



        internal override void SerializeExtendedProperties(C1WriterBase writer)
        {
            // Writers whose serializer is not a FontSerializer still reach the embedding step
            // below, but there ser is null, so only Embed decides.
            FontSerializer ser = writer.Serializer as FontSerializer;
            if (ser != null)
            {
                // save Font from Document only
                var doc = ser.WrittenReport;
                // Base properties are written only for the report's own font. Every other font
                // skips them but may still embed its data.
                if (doc?.Font == this)
                {
                    base.SerializeExtendedProperties(writer);
                }
            }

            // Because && binds tighter than ||, embedding happens when this font's Embed is set,
            // or when a FontSerializer asks for it through its own FontEmbedType.
            if (Embed != FontEmbedType.None || ser != null && ser.FontEmbedType != FontEmbedType.None)
            {
                // save embedded font
                if (Data != null && Data.Length != 0)
                {
                    // Bytes captured by an earlier serialization are written unchanged, so the
                    // font is subset at most once until ResetForExport clears Data.
                    writer.WriteBytes(DataProperty, Data);
                }
                else
                {
                    Font f = ResolveFont();
                    // Nothing is written when no font is found or the font disallows embedding;
                    // Data then stays null and Embed keeps its value.
                    if (f != null && f.CanEmbed)
                    {
                        HashSet<ushort> characters = null;
                        // The constructor seeds the two Latin blocks, so the set is empty only
                        // after ResetForExport and before any marking; in that case characters stays null
                        // and is passed to the subsetter as null.
                        if (UnicodeBlocks.Count > 0)
                        {
                            // collect used characters
                            Utf32CodeSet codeSet = new Utf32CodeSet(UnicodeBlocks.ToArray());
                            // The block list expands to every code point in those blocks, not only
                            // to the characters that appeared in the text.
                            characters = new HashSet<ushort>();
                            foreach (int code in codeSet.ToHashSet())
                                characters.Add((ushort)code);
                        }

                        // embed font
                        var data = new FontWriter().GlyphsToArray(f, characters, FontSubsetFlags.ZeroNonGlyphRuns | FontSubsetFlags.NameSubsetOnly | FontSubsetFlags.PostSubsetOnly | FontSubsetFlags.Os2SubsetOnly);
                        // The subset is written under the same DataProperty key as captured bytes,
                        // so the output has one shape either way.
                        writer.WriteBytes(DataProperty, data);
                        // Keeping the subset lets later serializations take the branch above and
                        // skip subsetting.
                        Data = data;
                        // Setting Embed to Auto keeps later calls on the embedding path even when
                        // the serializer no longer asks for embedding.
                        Embed = FontEmbedType.Auto;
                    }

                }
            }
        }


        // clear to reset the font between export calls
        internal void ResetForExport()
        {
            // Unlike the constructor, this leaves the block set empty. The two Latin blocks return
            // on the next MarkUnicodeBlocks call with non-empty text.
            _embedType = FontEmbedType.None;
            if (CurrentFont != null)
            {
                CurrentFont = null;
            }
            _blocks.Clear();
            Data = null;
            // Forces the next ResolveFont call to search the system fonts again.
            ResolvedFont = null;
        }


        /// <summary>
        /// Static and shared by all instances. Entry BasicLatin + i holds row i of _blockRanges,
        /// and the array is built on the first MarkUnicodeBlocks call.
        /// </summary>
        static Utf32Interval[] _intervals;

        // code point ranges of the Unicode blocks, in block order starting from BasicLatin
        static readonly int[,] _blockRanges =
        {
            { 0, 127 }, { 128, 255 }, { 256, 383 }, { 384, 591 },
            { 592, 687 }, { 688, 767 }, { 768, 879 }, { 880, 1023 },
            { 1024, 1279 }, { 1280, 1327 }, { 1328, 1423 }, { 1424, 1535 },
            { 1536, 1791 }, { 1792, 1871 }, { 1872, 1919 }, { 1920, 1983 },
            { 1984, 2047 }, { 2048, 2111 }, { 2112, 2143 }, { 2144, 2159 },
            { 2208, 2303 }, { 2304, 2431 }, { 2432, 2559 }, { 2560, 2687 },
            { 2688, 2815 }, { 2816, 2943 }, { 2944, 3071 }, { 3072, 3199 },
            { 3200, 3327 }, { 3328, 3455 }, { 3456, 3583 }, { 3584, 3711 },
            { 3712, 3839 }, { 3840, 4095 }, { 4096, 4255 }, { 4256, 4351 },
            { 4352, 4607 }, { 4608, 4991 }, { 4992, 5023 }, { 5024, 5119 },
            { 5120, 5759 }, { 5760, 5791 }, { 5792, 5887 }, { 5888, 5919 },
            { 5920, 5951 }, { 5952, 5983 }, { 5984, 6015 }, { 6016, 6143 },
            { 6144, 6319 }, { 6320, 6399 }, { 6400, 6479 }, { 6480, 6527 },
            { 6528, 6623 }, { 6624, 6655 }, { 6656, 6687 }, { 6688, 6831 },
            { 6832, 6911 }, { 6912, 7039 }, { 7040, 7103 }, { 7104, 7167 },
            { 7168, 7247 }, { 7248, 7295 }, { 7296, 7311 }, { 7312, 7359 },
            { 7360, 7375 }, { 7376, 7423 }, { 7424, 7551 }, { 7552, 7615 },
            { 7616, 7679 }, { 7680, 7935 }, { 7936, 8191 }, { 8192, 8303 },
            { 8304, 8351 }, { 8352, 8399 }, { 8400, 8447 }, { 8448, 8527 },
            { 8528, 8591 }, { 8592, 8703 }, { 8704, 8959 }, { 8960, 9215 },
            { 9216, 9279 }, { 9280, 9311 }, { 9312, 9471 }, { 9472, 9599 },
            { 9600, 9631 }, { 9632, 9727 }, { 9728, 9983 }, { 9984, 10175 },
            { 10176, 10223 }, { 10224, 10239 }, { 10240, 10495 }, { 10496, 10623 },
            { 10624, 10751 }, { 10752, 11007 }, { 11008, 11263 }, { 11264, 11359 },
            { 11360, 11391 }, { 11392, 11519 }, { 11520, 11567 }, { 11568, 11647 },
            { 11648, 11743 }, { 11744, 11775 }, { 11776, 11903 }, { 11904, 12031 },
            { 12032, 12255 }, { 12272, 12287 }, { 12288, 12351 }, { 12352, 12447 },
            { 12448, 12543 }, { 12544, 12591 }, { 12592, 12687 }, { 12688, 12703 },
            { 12704, 12735 }, { 12736, 12783 }, { 12784, 12799 }, { 12800, 13055 },
            { 13056, 13311 }, { 13312, 19903 }, { 19904, 19967 }, { 19968, 40959 },
            { 40960, 42127 }, { 42128, 42191 }, { 42192, 42239 }, { 42240, 42559 },
            { 42560, 42655 }, { 42656, 42751 }, { 42752, 42783 }, { 42784, 43007 },
            { 43008, 43055 }, { 43056, 43071 }, { 43072, 43135 }, { 43136, 43231 },
            { 43232, 43263 }, { 43264, 43311 }, { 43312, 43359 }, { 43360, 43391 },
            { 43392, 43487 }, { 43488, 43519 }, { 43520, 43615 }, { 43616, 43647 },
            { 43648, 43743 }, { 43744, 43775 }, { 43776, 43823 }, { 43824, 43887 },
            { 43888, 43967 }, { 43968, 44031 }, { 44032, 55215 }, { 55216, 55295 },
            { 55296, 56191 }, { 56192, 56319 }, { 56320, 57343 }, { 57344, 63743 },
            { 63744, 64255 }, { 64256, 64335 }, { 64336, 65023 }, { 65024, 65039 },
            { 65040, 65055 }, { 65056, 65071 }, { 65072, 65103 }, { 65104, 65135 },
            { 65136, 65279 }, { 65280, 65519 }, { 65520, 65535 }, { 65536, 65663 },
            { 65664, 65791 }, { 65792, 65855 }, { 65856, 65935 }, { 65936, 65999 },
            { 66000, 66047 }, { 66176, 66207 }, { 66208, 66271 }, { 66272, 66303 },
            { 66304, 66351 }, { 66352, 66383 }, { 66384, 66431 }, { 66432, 66463 },
            { 66464, 66527 }, { 66560, 66639 }, { 66640, 66687 }, { 66688, 66735 },
            { 66736, 66815 }, { 66816, 66863 }, { 66864, 66927 }, { 67072, 67455 },
            { 67584, 67647 }, { 67648, 67679 }, { 67680, 67711 }, { 67712, 67759 },
            { 67808, 67839 }, { 67840, 67871 }, { 67872, 67903 }, { 67968, 67999 },
            { 68000, 68095 }, { 68096, 68191 }, { 68192, 68223 }, { 68224, 68255 },
            { 68288, 68351 }, { 68352, 68415 }, { 68416, 68447 }, { 68448, 68479 },
            { 68480, 68527 }, { 68608, 68687 }, { 68736, 68863 }, { 68864, 68927 },
            { 69216, 69247 }, { 69248, 69311 }, { 69376, 69423 }, { 69424, 69487 },
            { 69552, 69599 }, { 69600, 69631 }, { 69632, 69759 }, { 69760, 69839 },
            { 69840, 69887 }, { 69888, 69967 }, { 69968, 70015 }, { 70016, 70111 },
            { 70112, 70143 }, { 70144, 70223 }, { 70272, 70319 }, { 70320, 70399 },
            { 70400, 70527 }, { 70656, 70783 }, { 70784, 70879 }, { 71040, 71167 },
            { 71168, 71263 }, { 71264, 71295 }, { 71296, 71375 }, { 71424, 71487 },
            { 71680, 71759 }, { 71840, 71935 }, { 71936, 72031 }, { 72096, 72191 },
            { 72192, 72271 }, { 72272, 72367 }, { 72384, 72447 }, { 72704, 72815 },
            { 72816, 72895 }, { 72960, 73055 }, { 73056, 73135 }, { 73440, 73471 },
            { 73648, 73663 }, { 73664, 73727 }, { 73728, 74751 }, { 74752, 74879 },
            { 74880, 75087 }, { 77824, 78895 }, { 78896, 78911 }, { 82944, 83583 },
            { 92160, 92735 }, { 92736, 92783 }, { 92880, 92927 }, { 92928, 93071 },
            { 93760, 93855 }, { 93952, 94111 }, { 94176, 94207 }, { 94208, 100351 },
            { 100352, 101119 }, { 101120, 101631 }, { 101632, 101775 }, { 110592, 110847 },
            { 110848, 110895 }, { 110896, 110959 }, { 110960, 111359 }, { 113664, 113823 },
            { 113824, 113839 }, { 118784, 119039 }, { 119040, 119295 }, { 119296, 119375 },
            { 119520, 119551 }, { 119552, 119647 }, { 119648, 119679 }, { 119808, 120831 },
            { 120832, 121519 }, { 122880, 122927 }, { 123136, 123215 }, { 123584, 123647 },
            { 124928, 125151 }, { 125184, 125279 }, { 126064, 126143 }, { 126208, 126287 },
            { 126464, 126719 }, { 126976, 127023 }, { 127024, 127135 }, { 127136, 127231 },
            { 127232, 127487 }, { 127488, 127743 }, { 127744, 128511 }, { 128512, 128591 },
            { 128592, 128639 }, { 128640, 128767 }, { 128768, 128895 }, { 128896, 129023 },
            { 129024, 129279 }, { 129280, 129535 }, { 129536, 129647 }, { 129648, 129791 },
            { 129792, 130047 }, { 131072, 173791 }, { 173824, 177983 }, { 177984, 178207 },
            { 178208, 183983 }, { 183984, 191471 }, { 194560, 195103 }, { 196608, 201551 },
            { 917504, 917631 }, { 917760, 917999 }, { 983040, 1048575 }, { 1048576, 1114111 },
        };

        internal void MarkUnicodeBlocks(string s)
        {
            // Null or empty text records nothing, not even the Latin blocks.
            if (string.IsNullOrEmpty(s))
            {
                return;
            }
            _blocks.Add(UnicodeBlock.BasicLatin);
            _blocks.Add(UnicodeBlock.Latin1Supplement);
            if (_intervals == null)
            {
                // The array is sized by the number of UnicodeBlock names. Only the entries from
                // BasicLatin onward that have a row in _blockRanges are filled, and each row is an
                // inclusive first/last pair.
                _intervals = new Utf32Interval[Enum.GetNames(typeof(UnicodeBlock)).Length];

                for (int i = 0; i < _blockRanges.GetLength(0); i++)
                    _intervals[(int)UnicodeBlock.BasicLatin + i] = new Utf32Interval(_blockRanges[i, 0], _blockRanges[i, 1]);
            }


            // Holds the last matched interval so a run of characters from one block skips the
            // search. The starting BasicLatin interval never matches here, because codes below 256
            // are skipped first.
            Utf32Interval prevInterval = _intervals[(int)UnicodeBlock.BasicLatin];
            // Iterates UTF-16 code units, so each value compared against the ranges is at most
            // 65535.
            foreach (char c in s)
            {
                // Code points below 256 belong to BasicLatin or Latin1Supplement, which the
                // constructor and this method always add, so no lookup is needed.
                if (c < 256)
                    continue;
                if (c >= prevInterval.FirstCode && c <= prevInterval.LastCode)
                    continue;

                // Linear search starting at LatinExtendedA, since codes below 256 never get here.
                // For example, a char of value 1055 fails the intervals up to 1023, matches the
                // one filled from row 1024–1279, and that interval's index is cast to the block
                // that is added.
                for (int blockIndex = (int)UnicodeBlock.LatinExtendedA; blockIndex < _intervals.Length; blockIndex++)
                {
                    if (c >= _intervals[blockIndex].FirstCode && c <= _intervals[blockIndex].LastCode)
                    {
                        _blocks.Add((UnicodeBlock)blockIndex);
                        // A code that lies in no interval adds nothing and leaves the held
                        // interval unchanged.
                        prevInterval = _intervals[blockIndex];
                        break;
                    }
                }
            }
        }




        internal Font ResolveFont()
        {
            // A null result is not cached, so a font that is not found is searched for again on
            // every call.
            if (ResolvedFont == null)
                ResolvedFont = FontCollection.SystemFonts.FindFamilyName(Name, Bold, Italic);

            return ResolvedFont;
        }

    }
}
