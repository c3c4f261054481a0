using System.Windows;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Geometry helpers of the layout.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Moves each edge of a rectangle outwards by the given amounts (inwards for negative amounts); the size
        /// does not go below zero.
        /// </summary>
        public static void Inflate(ref Rect rect, double left, double top, double right, double bottom)
        {
            double x = rect.X - left;
            double y = rect.Y - top;
            double w = System.Math.Max(0, rect.Width + left + right);
            double h = System.Math.Max(0, rect.Height + top + bottom);
            rect = new Rect(x, y, w, h);
        }
    }
}
