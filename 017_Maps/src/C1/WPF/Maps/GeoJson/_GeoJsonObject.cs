/*
 * Mirrors a GeoJSON object as it comes out of JSON deserialization and converts it into the typed
 * object tree. One class holds every member any GeoJSON object type might carry; the serializer
 * fills only those present, and type decides which are read. ConvertToTypedGeoJson switches on
 * type, builds the matching typed object, recurses into nested geometry, features or geometries,
 * and copies properties onto the result. Coordinates arrive as nested object arrays and are turned
 * into points by the private helpers, which skip entries that are not arrays or hold fewer than
 * two values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace C1.WPF.Maps.GeoJson
{
    /// <summary>
    /// Member names are lowercase because the data contract binds them to the GeoJSON keys by name.
    /// </summary>
    [DataContract]
    class _GeoJsonObject
    {
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public _GeoJsonObject geometry { get; set; }
        [DataMember]
        public _GeoJsonObject[] features { get; set; }

        /// <summary>
        /// This member is kept untyped because its nesting depth depends on type: one level of
        /// numbers for Point, two for LineString, three for Polygon and four for MultiPolygon.
        /// </summary>
        [DataMember]
        public object[] coordinates { get; set; }
        [DataMember]
        public _GeoJsonObject[] geometries { get; set; }

        [DataMember]
        public Dictionary<string, object> properties { get; set; }
        /// <summary>
        /// Returns null for an unrecognized type. It also returns null for MultiLineString or
        /// MultiPolygon without coordinates, because those cases break before assigning geo.
        /// </summary>
        public TypedGeoJsonObject ConvertToTypedGeoJson()
        {
            TypedGeoJsonObject geo = null;

            switch (type)
            {
                case "Point":
                    var geoPoint = new PointGeometry();
                    var p = ArrayToPoint(coordinates);
                    // Location is assigned only when coordinates yields a point, so an empty array
                    // or a single number leaves it at its default.
                    if (p != null)
                    {
                        geoPoint.Location = p.Value;
                    }
                    geo = geoPoint;
                    break;
                case "MultiPoint":
                    geo = new MultiPointGeometry() { Points = ArrayToCoordinates(coordinates) };
                    break;
                case "LineString":
                    geo = new LineStringGeometry() { Vertices = ArrayToCoordinates(coordinates) };
                    break;
                case "MultiLineString":
                    if (coordinates == null) break;
                    MultiLineStringGeometry line = new MultiLineStringGeometry();
                    for (int i = 0; i < coordinates.Length; i++)
                    {
                        // Each element should be an array of positions. An element that is not an
                        // array yields null and is skipped.
                        System.Windows.Point[] coords = ArrayToCoordinates(coordinates.GetValue(i) as Array);
                        if (coords != null)
                        {
                            line.LineStrings.Add(new LineStringGeometry() { Vertices = coords });
                        }
                    }
                    geo = line;
                    break;
                case "Polygon":
                    geo = ArrayToPolygon(coordinates);
                    break;
                case "MultiPolygon":
                    if (coordinates == null) break;
                    MultiPolygonGeometry polygon = new MultiPolygonGeometry();
                    for (int i = 0; i < coordinates.Length; i++)
                    {
                        PolygonGeometry poly = ArrayToPolygon(coordinates.GetValue(i) as Array);
                        if (poly != null)
                        {
                            polygon.Polygons.Add(poly);
                        }
                    }
                    geo = polygon;
                    break;
                case "Feature":
                    // A feature with no geometry member gets a null Geometry.
                    geo = new FeatureObject() { Geometry = (TypedGeometry)geometry?.ConvertToTypedGeoJson() };
                    break;
                case "FeatureCollection":
                    FeatureCollectionObject featureCollection = new FeatureCollectionObject();
                    for (int i = 0; i < features.Length; i++)
                    {
                        _GeoJsonObject obj = features[i];
                        featureCollection.Features.Add((FeatureObject)obj.ConvertToTypedGeoJson());
                    }
                    geo = featureCollection;
                    break;
                case "GeometryCollection":
                    GeometryCollectionGeometry geometryCollection = new GeometryCollectionGeometry();
                    if (geometries != null)
                    {
                        for (int i = 0; i < geometries.Length; i++)
                        {
                            _GeoJsonObject obj = geometries[i];
                            geometryCollection.Geometries.Add((TypedGeometry)obj.ConvertToTypedGeoJson());
                        }
                    }
                    geo = geometryCollection;
                    break;
                default:
                    break;
            }

            // Every typed object, including nested geometries, receives this object's properties;
            // they stay null when the JSON has none.
            if (geo != null)
                geo.Properties = properties;

            return geo;
        }

        private static System.Windows.Point[] ArrayToCoordinates(Array a)
        {
            if (a == null)
            {
                return null;
            }

            // For [[1,2],[3],[4,5]] the middle entry has too few values, so two points result:
            // (1,2) and (4,5).
            var list = new List<System.Windows.Point>(a.Length);
            for (var i = 0; i < a.Length; i++)
            {
                var p = ArrayToPoint(a.GetValue(i) as Array);
                if (p != null)
                {
                    list.Add(p.Value);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Takes the first two values of a position and ignores the rest, so [10, 20, 300] gives
        /// (10, 20). Null input, non-array input or fewer than two values gives null.
        /// </summary>
        private static System.Windows.Point? ArrayToPoint(Array a)
        {
            if (a != null && a.Length >= 2)
            {
                return new System.Windows.Point(ToDouble(a.GetValue(0)), ToDouble(a.GetValue(1)));
            }

            return null;
        }

        /// <summary>
        /// The serializer returns numbers as boxed values whose exact numeric type it chooses.
        /// Converting with the invariant culture turns each into a double.
        /// </summary>
        private static double ToDouble(object o)
        {
            return Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Treats each element as one ring. The result has one ring per element that is an array,
        /// in order; in GeoJSON the first ring is the outer boundary.
        /// </summary>
        private static PolygonGeometry ArrayToPolygon(Array a)
        {
            if (a == null)
            {
                return null;
            }

            var poly = new PolygonGeometry();

            for (var i = 0; i < a.Length; i++)
            {
                System.Windows.Point[] coords = ArrayToCoordinates(a.GetValue(i) as Array);
                if (coords != null)
                {
                    poly.Rings.Add(coords.ToArray());
                }
            }

            return poly;
        }
    }
}
