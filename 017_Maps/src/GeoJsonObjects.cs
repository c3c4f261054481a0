/*
 * Defines typed geometry classes built from parsed GeoJSON, one per geometry type. Coordinates are
 * already points, with X holding the first coordinate and Y the second. The list-based types
 * create their lists up front so converters can add to them directly.
 */
using System.Collections.Generic;

abstract class TypedGeometry : TypedGeoJsonObject
{
}

class PointGeometry : TypedGeometry
{
    public System.Windows.Point Location { get; set; }
}


class MultiPointGeometry : TypedGeometry
{
    public System.Windows.Point[] Points { get; set; }
}

class LineStringGeometry : TypedGeometry
{
    public System.Windows.Point[] Vertices { get; set; }
}

class MultiLineStringGeometry : TypedGeometry
{
    public List<LineStringGeometry> LineStrings { get; } = new List<LineStringGeometry>();
}

class PolygonGeometry : TypedGeometry
{
    public List<System.Windows.Point[]> Rings { get; } = new List<System.Windows.Point[]>();
}

class MultiPolygonGeometry : TypedGeometry
{
    public List<PolygonGeometry> Polygons { get; } = new List<PolygonGeometry>();
}

class GeometryCollectionGeometry : TypedGeometry
{
    public List<TypedGeometry> Geometries { get; } = new List<TypedGeometry>();
}
