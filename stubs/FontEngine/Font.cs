// Stand-in for the font engine's Font (GrapeCity.Documents.Text): one installed font as the fallback collection sees it; holds the members its callers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GrapeCity.Documents.Text
{
    /// <summary>Style bits of a font.</summary>
    [Flags]
    public enum FontFlags
    {
        None = 0,
        Bold = 1,
        Italic = 2,
        StyleMask = Bold | Italic,
    }

    public class Font
    {
        private readonly HashSet<int> codePoints;
        private readonly List<EudcLink> eudcLinks = new List<EudcLink>();

        public Font(string fullFontName, string familyName, FontFlags flags, string fontPath, bool canEmbed, IEnumerable<int> codePoints)
        {
            FullFontName = fullFontName;
            TypographicFamilyName = familyName;
            Flags = flags;
            FontPath = fontPath;
            CanEmbed = canEmbed;
            this.codePoints = new HashSet<int>(codePoints ?? new int[0]);
        }

        public string FullFontName { get; }

        public string TypographicFamilyName { get; }

        public FontFlags Flags { get; }

        public string FontPath { get; }

        public bool CanEmbed { get; }

        /// <summary>Fonts that this font links to for end-user-defined characters.</summary>
        public List<EudcLink> EudcLinks
        {
            get { return eudcLinks; }
        }

        public bool ContainsCodePoint(int codePoint)
        {
            return codePoints.Contains(codePoint);
        }

        public bool MatchFontFamilyName(string familyName)
        {
            return string.Compare(TypographicFamilyName, familyName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>Compares the file name of <see cref="FontPath"/> with <paramref name="fileName"/>, ignoring case.</summary>
        public bool EqualFileName(string fileName, CompareInfo compareInfo)
        {
            return FontPath != null && compareInfo.Compare(Path.GetFileName(FontPath), fileName, CompareOptions.IgnoreCase) == 0;
        }

        /// <summary>The first linked font that holds the code point (and can be embedded when asked), or null.</summary>
        public EudcLink ChooseEudcFontLink(int codePoint, bool onlyEmbeddable)
        {
            foreach (EudcLink link in eudcLinks)
            {
                if (link.c != null && (link.c.CanEmbed || !onlyEmbeddable) && link.c.ContainsCodePoint(codePoint))
                {
                    return link;
                }
            }
            return null;
        }
    }

    /// <summary>A link from a font to the font holding its end-user-defined characters.</summary>
    public class EudcLink
    {
        /// <summary>The linked font.</summary>
        public Font c;
    }

    public static class FontCollection
    {
        public static readonly Font[] EmptyFontArr = new Font[0];
    }
}
