// Stand-in for the document engine's font files (C1.WPF.Document.Util): finds the file of an installed font
// family and gives the data to embed in a document. The real engine subsets the glyphs a document uses; this
// plain stand-in embeds the whole font file.
using System;
using System.Collections.Generic;
using System.IO;

namespace C1.WPF.Document.Util
{
    /// <summary>Which tables a font subset keeps.</summary>
    [Flags]
    public enum FontSubsetFlags
    {
        None = 0,
        ZeroNonGlyphRuns = 1,
        NameSubsetOnly = 2,
        PostSubsetOnly = 4,
        Os2SubsetOnly = 8,
    }

    /// <summary>
    /// The installed font families.
    /// </summary>
    public class FontCollection
    {
        private FontCollection()
        {
        }

        /// <summary>Gets the fonts installed on the system.</summary>
        public static FontCollection SystemFonts { get; } = new FontCollection();

        /// <summary>
        /// Finds the font file of a family and style in the system's font folder; null when there is none.
        /// </summary>
        public Font FindFamilyName(string name, bool bold, bool italic)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Fonts);
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return null;
            }
            string family = name.Replace(" ", string.Empty);
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileNameWithoutExtension(file).StartsWith(family, StringComparison.OrdinalIgnoreCase))
                {
                    FontStyle style = (bold ? FontStyle.Bold : FontStyle.Regular) | (italic ? FontStyle.Italic : FontStyle.Regular);
                    return new Font(name, 10, style) { FilePath = file };
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Gives the data of a font to embed.
    /// </summary>
    public class FontWriter
    {
        /// <summary>
        /// Gets the data of a font for the given characters: the whole font file here.
        /// </summary>
        public byte[] GlyphsToArray(Font font, HashSet<ushort> characters, FontSubsetFlags flags)
        {
            return File.ReadAllBytes(font.FilePath);
        }
    }
}
