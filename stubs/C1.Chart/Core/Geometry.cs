// Stand-in for the chart core's geometry types (C1.Chart): a rectangle and a point in pixels.
// Only the members the chart parts call.
namespace C1.Chart
{
    /// <summary>A rectangle in pixels.</summary>
    public struct _Rect
    {
        /// <summary>Creates a rectangle from its left, top, width and height.</summary>
        public _Rect(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }

        /// <summary>Gets or sets the left edge.</summary>
        public double Left { get; set; }
        /// <summary>Gets or sets the top edge.</summary>
        public double Top { get; set; }
        /// <summary>Gets or sets the width.</summary>
        public double Width { get; set; }
        /// <summary>Gets or sets the height.</summary>
        public double Height { get; set; }
        /// <summary>Gets the right edge.</summary>
        public double Right { get { return Left + Width; } }
        /// <summary>Gets the bottom edge.</summary>
        public double Bottom { get { return Top + Height; } }
    }

    /// <summary>A point in pixels (or in normalized units for a gradient).</summary>
    public struct _Point
    {
        /// <summary>Creates a point.</summary>
        public _Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>Gets or sets the x coordinate.</summary>
        public double X { get; set; }
        /// <summary>Gets or sets the y coordinate.</summary>
        public double Y { get; set; }
    }
}
