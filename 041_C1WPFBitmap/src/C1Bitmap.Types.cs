using System.Runtime.InteropServices;

namespace C1.WPF.Bitmap
{
    /// <summary>
    /// Represents a rectangle of image pixels.
    /// </summary>
    /// <remarks>
    /// The native imaging calls receive a pointer to this structure, so its layout stays four
    /// 32-bit integers: X, Y, Width, Height.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    public struct ImageRect
    {
        private int _x;
        private int _y;
        private int _width;
        private int _height;

        /// <summary>
        /// Creates a rectangle of the given size at (0, 0).
        /// </summary>
        public ImageRect(int width, int height)
            : this(0, 0, width, height)
        {
        }

        /// <summary>
        /// Creates a rectangle of the given position and size.
        /// </summary>
        public ImageRect(int x, int y, int width, int height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        /// <summary>Gets or sets the left edge.</summary>
        public int X { get { return _x; } set { _x = value; } }
        /// <summary>Gets or sets the top edge.</summary>
        public int Y { get { return _y; } set { _y = value; } }
        /// <summary>Gets or sets the width.</summary>
        public int Width { get { return _width; } set { _width = value; } }
        /// <summary>Gets or sets the height.</summary>
        public int Height { get { return _height; } set { _height = value; } }
        /// <summary>Gets the right edge (X + Width).</summary>
        public int Right { get { return _x + _width; } }
        /// <summary>Gets the bottom edge (Y + Height).</summary>
        public int Bottom { get { return _y + _height; } }
        /// <summary>Gets a value indicating whether the rectangle covers any pixel.</summary>
        public bool HasSpace { get { return _width > 0 && _height > 0; } }
    }

    /// <summary>
    /// Represents a palette color.
    /// </summary>
    /// <remarks>
    /// A color is one 32-bit ARGB value, so an array of colors can be passed as native memory.
    /// </remarks>
    [StructLayout(LayoutKind.Sequential)]
    public struct PaletteColor
    {
        private uint _argb;

        /// <summary>
        /// Creates a color from a 32-bit ARGB value.
        /// </summary>
        public PaletteColor(uint argb)
        {
            _argb = argb;
        }

        /// <summary>
        /// Creates a color from a WPF color.
        /// </summary>
        public PaletteColor(System.Windows.Media.Color color)
        {
            _argb = ((uint)color.A << 24) | ((uint)color.R << 16) | ((uint)color.G << 8) | color.B;
        }

        /// <summary>Gets the 32-bit ARGB value.</summary>
        public uint Value { get { return _argb; } }

        /// <summary>
        /// Converts to a WPF color.
        /// </summary>
        public System.Windows.Media.Color ToColor()
        {
            return System.Windows.Media.Color.FromArgb((byte)(_argb >> 24), (byte)(_argb >> 16), (byte)(_argb >> 8), (byte)_argb);
        }
    }
}
