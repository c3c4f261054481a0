// Stand-in for the document engine's font description (C1.WPF.Document.Util): a font's name, size, style and GDI
// character set, as report objects store and compare them.
using System;

namespace C1.WPF.Document.Util
{
    /// <summary>Style bits of a font.</summary>
    [Flags]
    public enum FontStyle
    {
        Regular = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        Strikeout = 8,
        Strikethrough = Strikeout,
    }

    /// <summary>
    /// A font: name, size in points, style and GDI character set.
    /// </summary>
    public class Font
    {
        public Font(string name, float size) : this(name, size, FontStyle.Regular, 1)
        {
        }

        public Font(string name, float size, FontStyle style) : this(name, size, style, 1)
        {
        }

        public Font(string name, float size, FontStyle style, byte gdiCharSet)
        {
            Name = name;
            Size = size;
            Style = style;
            GdiCharSet = gdiCharSet;
        }

        public Font(Font prototype, FontStyle style) : this(prototype.Name, prototype.Size, style, prototype.GdiCharSet)
        {
        }

        public string Name { get; }
        /// <summary>Gets the file the font was found in, or null.</summary>
        public string FilePath { get; internal set; }
        public float Size { get; }
        public FontStyle Style { get; }
        public byte GdiCharSet { get; }
        public bool Bold { get { return (Style & FontStyle.Bold) != 0; } }
        public bool Italic { get { return (Style & FontStyle.Italic) != 0; } }
        public bool Underline { get { return (Style & FontStyle.Underline) != 0; } }
        public bool Strikeout { get { return (Style & FontStyle.Strikeout) != 0; } }

        /// <summary>Gets the name with the style, e.g. "Arial Bold Italic".</summary>
        public string FullFontName
        {
            get { return Name + (Bold ? " Bold" : string.Empty) + (Italic ? " Italic" : string.Empty); }
        }

        /// <summary>Gets whether the font may be embedded in documents; the stand-in has no font files to refuse.</summary>
        public bool CanEmbed
        {
            get { return true; }
        }

        public override bool Equals(object obj)
        {
            Font f = obj as Font;
            return f != null && f.Name == Name && f.Size == Size && f.Style == Style && f.GdiCharSet == GdiCharSet;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ Size.GetHashCode() ^ (int)Style ^ GdiCharSet;
        }
    }
}
