using System.Windows;
using System.Windows.Media;

namespace C1.WPF.Maps
{
    /// <summary>
    /// The base of the vector items that a map draws at geographic positions (placemarks, lines, polygons); the
    /// inherited Tag carries the item's own data, such as the properties of the GeoJSON feature it was read from.
    /// </summary>
    public abstract class C1VectorItemBase : FrameworkElement
    {
    }

    /// <summary>
    /// A mark at one geographic point.
    /// </summary>
    public class C1VectorPlacemark : C1VectorItemBase
    {
        /// <summary>
        /// Gets or sets the longitude (X) and latitude (Y) of the mark.
        /// </summary>
        public Point GeoPoint { get; set; }
    }

    /// <summary>
    /// An open line through geographic points.
    /// </summary>
    public class C1VectorPolyline : C1VectorItemBase
    {
        /// <summary>
        /// Gets or sets the longitude/latitude points of the line.
        /// </summary>
        public PointCollection Points { get; set; }
    }

    /// <summary>
    /// A closed area bounded by geographic points.
    /// </summary>
    public class C1VectorPolygon : C1VectorItemBase
    {
        /// <summary>
        /// Gets or sets the longitude/latitude points of the boundary.
        /// </summary>
        public PointCollection Points { get; set; }
    }

    /// <summary>
    /// A shape given by a geometry in longitude/latitude coordinates, such as a polygon with holes.
    /// </summary>
    public class C1VectorItem : C1VectorItemBase
    {
        /// <summary>
        /// Gets or sets the geometry of the item.
        /// </summary>
        public Geometry Geometry { get; set; }
    }
}
