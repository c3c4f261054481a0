// Stand-in for the document engine's colour helpers (C1.WPF.Document): named colours and conversions between
// WPF colours, ARGB integers and OLE (0x00BBGGRR) values.
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Media;

namespace C1.WPF.Document
{
    /// <summary>
    /// Colour constants and conversions.
    /// </summary>
    public static class C1Colors
    {
        public static readonly Color Transparent = Color.FromArgb(0, 255, 255, 255);
        public static readonly Color Black = Color.FromArgb(255, 0, 0, 0);
        public static readonly Color Red = Color.FromArgb(255, 255, 0, 0);

        public static Color FromArgb(byte a, byte r, byte g, byte b) { return Color.FromArgb(a, r, g, b); }
        public static Color FromRgb(byte r, byte g, byte b) { return Color.FromArgb(255, r, g, b); }

        /// <summary>Converts a 0xRRGGBB value to an opaque colour.</summary>
        public static Color FromRgb(int rgb)
        {
            return Color.FromArgb(255, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        /// <summary>Converts an OLE colour (0x00BBGGRR) to an opaque colour.</summary>
        public static Color FromOle(int ole)
        {
            return Color.FromArgb(255, (byte)ole, (byte)(ole >> 8), (byte)(ole >> 16));
        }

        /// <summary>Converts an OLE colour carrying alpha in its top byte (0xAABBGGRR).</summary>
        public static Color FromOleAlpha(int ole)
        {
            return Color.FromArgb((byte)(ole >> 24), (byte)ole, (byte)(ole >> 8), (byte)(ole >> 16));
        }

        /// <summary>Gets the OLE value (0x00BBGGRR) of a colour.</summary>
        public static int ToOle(byte r, byte g, byte b) { return r | (g << 8) | (b << 16); }

        /// <summary>Gets the 0xAARRGGBB value of a colour.</summary>
        public static int ToArgb(Color c) { return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B; }

        public static bool AreColorsEqual(Color a, Color b) { return a == b; }
        public static bool IsTransparent(Color c) { return c.A == 0; }

        /// <summary>Finds a colour by its name (as in <see cref="Colors"/>), ignoring case.</summary>
        public static bool TryGetColorByName(string name, out Color color)
        {
            PropertyInfo p = typeof(Colors).GetProperty(name.Trim(), BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            color = p == null ? Transparent : (Color)p.GetValue(null, null);
            return p != null;
        }

        /// <summary>Writes a colour as #AARRGGBB.</summary>
        internal static string ToString(Color c)
        {
            return "#" + ToArgb(c).ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>Reads a colour written as #AARRGGBB, #RRGGBB or a colour name.</summary>
        internal static Color Parse(string s)
        {
            s = s.Trim();
            if (s.StartsWith("#"))
            {
                uint v = uint.Parse(s.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return s.Length == 7 ? FromRgb((int)v) : Color.FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }
            Color c;
            if (TryGetColorByName(s, out c))
            {
                return c;
            }
            throw new FormatException(s);
        }
    }
}
