using System;
using System.Windows;

namespace C1.WPF.Maps
{
    /// <summary>
    /// The spherical Mercator projection onto the unit square: longitude -180..180 runs along X from 0 to 1, and
    /// latitude <see cref="MaxLatitude"/>..-<see cref="MaxLatitude"/> along Y from 0 (top) to 1 (bottom).
    /// </summary>
    public class MercatorProjection : IMapProjection
    {
        /// <summary>
        /// The latitude at which the projected map is as tall as it is wide.
        /// </summary>
        public const double MaxLatitude = 85.05112878;

        /// <summary>
        /// Converts a longitude/latitude point to a point of the unit square.
        /// </summary>
        public Point Project(Point longLat)
        {
            double lat = longLat.Y * Math.PI / 180;
            return new Point((longLat.X + 180) / 360, 0.5 - Math.Log(Math.Tan(Math.PI / 4 + lat / 2)) / (2 * Math.PI));
        }

        /// <summary>
        /// Converts a point of the unit square back to longitude/latitude.
        /// </summary>
        public Point Unproject(Point point)
        {
            double lat = 2 * Math.Atan(Math.Exp((0.5 - point.Y) * 2 * Math.PI)) - Math.PI / 2;
            return new Point(point.X * 360 - 180, lat * 180 / Math.PI);
        }
    }
}
