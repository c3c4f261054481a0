/*
 * Turns a GeoJSON stream into map vector items. Read deserializes the text into the loosely typed
 * _GeoJsonObject, converts that into the typed object tree, and then walks the tree. Feature
 * collections recurse into their features, each feature's geometry is converted by shape, and
 * geometry collections are converted member by member. Points become placemarks, line strings
 * become polylines, and polygons become polygons or path-based items, all appended in document
 * order to one shared output list. Items made from a feature carry that feature's properties
 * dictionary in Tag.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace C1.WPF.Maps.GeoJson
{
    public class GeoJsonReader
    {
        /// <summary>
        /// Returns null when the deserialized root is not a _GeoJsonObject. Otherwise it returns a
        /// list, which is empty when nothing in the tree converts to an item.
        /// </summary>
        public static List<C1VectorItemBase> Read(System.IO.Stream stream)
        {
            List<C1VectorItemBase> items = null;
            // UseSimpleDictionaryFormat lets a JSON object such as "properties": {"name": "A"}
            // bind to the dictionary member as plain key/value pairs.
            var serializer = new DataContractJsonSerializer(typeof(_GeoJsonObject), new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
            _GeoJsonObject geoJson = serializer.ReadObject(stream) as _GeoJsonObject;
            if (geoJson != null)
            {
                items = new List<C1VectorItemBase>();
                TypedGeoJsonObject root = geoJson.ConvertToTypedGeoJson();
                ReadConvertedGeoJson(items, root);
            }
            return items;
        }

        /// <summary>
        /// Dispatches on the runtime type of a converted object and appends what it yields to l. It
        /// is called for the root and again for each feature of a collection.
        /// </summary>
        private static void ReadConvertedGeoJson(List<C1VectorItemBase> l, TypedGeoJsonObject root)
        {
            if (root is FeatureCollectionObject)
            {
                ReadFeatureCollectionObj(l, (FeatureCollectionObject)root);
            }
            else if (root is FeatureObject)
            {
                ReadFeatureObj(l, (FeatureObject)root);
            }
            else if (root is GeometryCollectionGeometry)
            {
                ReadGeometryCollectionObj(l, (GeometryCollectionGeometry)root);
            }
        }
        /// <summary>
        /// Each feature goes back through ReadConvertedGeoJson, so output follows the collection's
        /// order.
        /// </summary>
        static void ReadFeatureCollectionObj(List<C1VectorItemBase> l, FeatureCollectionObject fc)
        {
            foreach (var feature in fc.Features)
            {
                ReadConvertedGeoJson(l, feature);
            }
        }

        /// <summary>
        /// Converts the feature's geometry by its concrete type and stamps the feature's Properties
        /// onto every resulting item. Multi-geometries yield several items that all hold the same
        /// dictionary instance, so a change made through one item's Tag is seen by the others. A
        /// null geometry matches no branch and adds nothing.
        /// </summary>
        static void ReadFeatureObj(List<C1VectorItemBase> l, FeatureObject feature)
        {
            var oneGeo = feature.Geometry;
            if (oneGeo is PointGeometry)
            {
                var p = ConvertToPlacemark((PointGeometry)oneGeo);
                if (p != null)
                {
                    p.Tag = feature.Properties;
                    l.Add(p);
                }
            }
            else if (oneGeo is MultiPointGeometry)
            {
                var list = ConvertToPlacemark((MultiPointGeometry)oneGeo);
                if (list != null)
                {
                    foreach (var i in list)
                    {
                        i.Tag = feature.Properties;
                    }
                    l.AddRange(list);
                }
            }
            else if (oneGeo is LineStringGeometry)
            {
                var p = ConvertToPline((LineStringGeometry)oneGeo);
                if (p != null)
                {
                    p.Tag = feature.Properties;
                    l.Add(p);
                }
            }
            else if (oneGeo is MultiLineStringGeometry)
            {
                var list = ConvertToPlines((MultiLineStringGeometry)oneGeo);
                if (list != null)
                {
                    foreach (var i in list)
                    {
                        i.Tag = feature.Properties;
                    }
                    l.AddRange(list);
                }
            }
            else if (oneGeo is PolygonGeometry)
            {
                var p = ConvertToPolygons((PolygonGeometry)oneGeo);
                if (p != null)
                {
                    p.Tag = feature.Properties;
                    l.Add(p);
                }
            }
            else if (oneGeo is MultiPolygonGeometry)
            {
                var list = ConvertToPolygons((MultiPolygonGeometry)oneGeo);
                if (list != null)
                {
                    foreach (var i in list)
                    {
                        i.Tag = feature.Properties;
                    }
                    l.AddRange(list);
                }
            }
        }

        /// <summary>
        /// Does the same conversion as ReadFeatureObj for one member of a geometry collection. The
        /// items get no Tag because there is no enclosing feature whose properties would apply.
        /// </summary>
        private static void ReadOneGeoJson(List<C1VectorItemBase> l, TypedGeometry root)
        {
            if (root is PointGeometry)
            {
                var p = ConvertToPlacemark((PointGeometry)root);
                if (p != null)
                {
                    l.Add(p);
                }
            }
            else if (root is MultiPointGeometry)
            {
                var list = ConvertToPlacemark((MultiPointGeometry)root);
                if (list != null)
                {
                    l.AddRange(list);
                }
            }
            else if (root is LineStringGeometry)
            {
                var p = ConvertToPline((LineStringGeometry)root);
                if (p != null)
                {
                    l.Add(p);
                }
            }
            else if (root is MultiLineStringGeometry)
            {
                var list = ConvertToPlines((MultiLineStringGeometry)root);
                if (list != null)
                {
                    l.AddRange(list);
                }
            }
            else if (root is PolygonGeometry)
            {
                var p = ConvertToPolygons((PolygonGeometry)root);
                if (p != null)
                {
                    l.Add(p);
                }
            }
            else if (root is MultiPolygonGeometry)
            {
                var list = ConvertToPolygons((MultiPolygonGeometry)root);
                if (list != null)
                {
                    l.AddRange(list);
                }
            }
        }
        static void ReadGeometryCollectionObj(List<C1VectorItemBase> l, GeometryCollectionGeometry b)
        {
            // Members are converted in their stored order and appended to the same list as
            // everything else.
            foreach (var one in b.Geometries)
            {
                ReadOneGeoJson(l, one);
            }
        }

        static C1VectorPlacemark ConvertToPlacemark(PointGeometry geoPoint)
        {
            var p = new C1VectorPlacemark();
            // X holds the first GeoJSON coordinate (longitude) and Y the second (latitude), so
            // GeoPoint keeps the file's order.
            p.GeoPoint = new System.Windows.Point(geoPoint.Location.X, geoPoint.Location.Y);
            return p;
        }

        /// <summary>
        /// Produces one placemark per point, in array order, without any Tag.
        /// </summary>
        static List<C1VectorPlacemark> ConvertToPlacemark(MultiPointGeometry geoPoints)
        {
            var ps = new List<C1VectorPlacemark>();
            foreach (var p in geoPoints.Points)
            {
                ps.Add(new C1VectorPlacemark() { GeoPoint = p });
            }
            return ps;
        }

        /// <summary>
        /// Produces one polyline per line string, with its vertices in file order.
        /// </summary>
        static C1VectorPolyline ConvertToPline(LineStringGeometry l)
        {
            var ps = new System.Windows.Media.PointCollection(l.Vertices);
            return new C1VectorPolyline() { Points = ps };
        }

        static List<C1VectorPolyline> ConvertToPlines(MultiLineStringGeometry l)
        {
            var list = new List<C1VectorPolyline>();
            foreach (var line in l.LineStrings)
            {
                list.Add(ConvertToPline(line));
            }
            return list;
        }

        /// <summary>
        /// Copies every ring into its own point list before choosing how to represent the polygon.
        /// </summary>
        static C1VectorItemBase ConvertToPolygons(PolygonGeometry b)
        {
            var coords = new List<List<System.Windows.Point>>();
            foreach (var one in b.Rings)
            {
                var coord = new List<System.Windows.Point>();
                foreach (var p in one)
                {
                    coord.Add(new System.Windows.Point(p.X, p.Y));
                }
                coords.Add(coord);
            }

            // A single ring becomes a plain C1VectorPolygon. With more rings, such as an outer
            // boundary plus one hole, each ring becomes its own closed PathFigure inside one
            // PathGeometry. PathGeometry's default even-odd fill rule then leaves the area inside
            // the inner ring unfilled.
            if (coords.Count > 1)
            {
                var geo = new C1VectorItem();
                var figures = new System.Windows.Media.PathGeometry();
                for (int i = 0; i < coords.Count; i++)
                {
                    var f = new System.Windows.Media.PathFigure();
                    // The ring's first point starts the figure and each later point adds a stroked
                    // LineSegment, so a ring of 5 points gives 4 segments.
                    f.StartPoint = coords[i][0];
                    f.Segments = new System.Windows.Media.PathSegmentCollection();
                    for (int j = 1; j < coords[i].Count; j++)
                    {
                        f.Segments.Add(new System.Windows.Media.LineSegment(coords[i][j], true));
                    }
                    // IsClosed draws the final edge back to StartPoint, so the ring closes whether
                    // or not its last point repeats the first.
                    f.IsClosed = true;
                    figures.Figures.Add(f);
                }
                geo.Geometry = figures;
                return geo;
            }
            else
            {
                return new C1VectorPolygon() { Points = new System.Windows.Media.PointCollection(coords[0]) };
            }
        }

        /// <summary>
        /// Converts each polygon independently, so the result can mix C1VectorPolygon and
        /// path-based C1VectorItem entries.
        /// </summary>
        static List<C1VectorItemBase> ConvertToPolygons(MultiPolygonGeometry b)
        {
            var list = new List<C1VectorItemBase>();
            foreach (var one in b.Polygons)
            {
                var v = ConvertToPolygons(one);
                if (v != null)
                {
                    list.Add(v);
                }
            }
            return list;
        }
    }
}
