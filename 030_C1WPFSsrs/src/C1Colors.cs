using System.Reflection;
using System.Windows.Media;

namespace C1.WPF.Ssrs
{
    /// <summary>
    /// Colours of the RPL styles: the named WPF colours and colours from their components.
    /// </summary>
    public static class C1Colors
    {
        public static Color Transparent
        {
            get { return Colors.Transparent; }
        }

        public static Color Black
        {
            get { return Colors.Black; }
        }

        public static Color FromRgb(byte r, byte g, byte b)
        {
            return Color.FromRgb(r, g, b);
        }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Finds a named colour of <see cref="Colors"/>, ignoring case ("red", "DarkBlue").
        /// </summary>
        public static bool TryGetColorByName(string name, out Color color)
        {
            PropertyInfo pi = typeof(Colors).GetProperty(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (pi == null)
            {
                color = Colors.Transparent;
                return false;
            }
            color = (Color)pi.GetValue(null, null);
            return true;
        }
    }
}
