/*
 * Reads GeoJSON text with DataContractJsonSerializer into the raw _GeoJsonObject, then calls
 * ConvertToTypedGeoJson to turn it into typed geometry and feature objects. The tests check a
 * feature collection with properties, every geometry kind inside a collection, and partial or
 * malformed input. Depending on the input, bad entries are dropped, values stay at their defaults,
 * the result is null, or an exception is thrown.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using C1.WPF.Maps.GeoJson;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// GeoJSON text read into the typed objects, by the serializer that GeoJsonReader.Read sets up and the
    /// conversion it calls; turning those objects into map items needs WPF's geometry and is followed.
    /// </summary>
    public class GeoJsonTests
    {
        /// <summary>
        /// UseSimpleDictionaryFormat lets a JSON object such as "properties" deserialize as a
        /// dictionary keyed by member name instead of as an array of key/value pairs.
        /// </summary>
        static TypedGeoJsonObject Parse(string json)
        {
            var d = new DataContractJsonSerializer(typeof(_GeoJsonObject), new DataContractJsonSerializerSettings() { UseSimpleDictionaryFormat = true });
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return ((_GeoJsonObject)d.ReadObject(stream)).ConvertToTypedGeoJson();
            }
        }

        [Fact]
        public void FeatureCollectionReadsFeaturesWithGeometryAndProperties()
        {
            // Three features: a point with a third, altitude coordinate; a polygon with an outer
            // ring and a hole and no properties; and one with a null geometry.
            var root = Parse(@"{""type"":""FeatureCollection"",""features"":[
                {""type"":""Feature"",""properties"":{""name"":""Tokyo"",""pop"":37},""geometry"":{""type"":""Point"",""coordinates"":[139.69,35.68,40]}},
                {""type"":""Feature"",""geometry"":{""type"":""Polygon"",""coordinates"":[[[0,0],[4,0],[4,4],[0,0]],[[1,1],[2,1],[2,2],[1,1]]]}},
                {""type"":""Feature"",""geometry"":null}]}");

            var fc = Assert.IsType<FeatureCollectionObject>(root);
            Assert.Equal(3, fc.Features.Count);

            var point = Assert.IsType<PointGeometry>(fc.Features[0].Geometry);
            // Only the first two numbers become the location; the third value, 40, does not appear
            // in it.
            Assert.Equal(139.69, point.Location.X);
            Assert.Equal(35.68, point.Location.Y);
            Assert.Equal("Tokyo", fc.Features[0].Properties["name"]);
            // The value is converted instead of compared directly, so the check does not depend on
            // which numeric type the serializer picks.
            Assert.Equal(37, System.Convert.ToInt32(fc.Features[0].Properties["pop"]));

            var polygon = Assert.IsType<PolygonGeometry>(fc.Features[1].Geometry);
            Assert.Equal(2, polygon.Rings.Count);
            // Rings[0][2] is the third position of the outer ring, [4,4], held as a
            // System.Windows.Point.
            Assert.Equal(new System.Windows.Point(4, 4), polygon.Rings[0][2]);
            // A feature with no "properties" member gives null, not an empty dictionary.
            Assert.Null(fc.Features[1].Properties);

            Assert.Null(fc.Features[2].Geometry);
        }

        [Fact]
        public void GeometryKindsMapToTheirTypedObjects()
        {
            var root = Parse(@"{""type"":""GeometryCollection"",""geometries"":[
                {""type"":""MultiPoint"",""coordinates"":[[1,2],[3],[5,6]]},
                {""type"":""LineString"",""coordinates"":[[0,0],[1,1]]},
                {""type"":""MultiLineString"",""coordinates"":[[[0,0],[1,1]],7,[[2,2],[3,3],[4,4]]]},
                {""type"":""MultiPolygon"",""coordinates"":[[[[0,0],[1,0],[0,1],[0,0]]],[[[5,5],[6,5],[5,6],[5,5]]]]},
                {""type"":""Point"",""coordinates"":[9]},
                {""type"":""LineString""}]}");

            var gc = Assert.IsType<GeometryCollectionGeometry>(root);
            Assert.Equal(6, gc.Geometries.Count);

            // entries that are not pairs of numbers are dropped
            var multiPoint = Assert.IsType<MultiPointGeometry>(gc.Geometries[0]);
            // Of the three entries, [3] has only one number and is dropped, which leaves two
            // points.
            Assert.Equal(new[] { new System.Windows.Point(1, 2), new System.Windows.Point(5, 6) }, multiPoint.Points);

            Assert.Equal(2, Assert.IsType<LineStringGeometry>(gc.Geometries[1]).Vertices.Length);

            // a line that is not an array is skipped
            var lines = Assert.IsType<MultiLineStringGeometry>(gc.Geometries[2]);
            // The bare 7 is skipped, which leaves lines of 2 and 3 vertices.
            Assert.Equal(new[] { 2, 3 }, lines.LineStrings.Select(l => l.Vertices.Length));

            var polygons = Assert.IsType<MultiPolygonGeometry>(gc.Geometries[3]);
            Assert.Equal(2, polygons.Polygons.Count);
            // The second polygon's first ring starts at [5,5].
            Assert.Equal(new System.Windows.Point(5, 5), polygons.Polygons[1].Rings[0][0]);

            // too few coordinates: the point stays at the default, a line without coordinates has none
            Assert.Equal(new System.Windows.Point(), Assert.IsType<PointGeometry>(gc.Geometries[4]).Location);
            // The test expects null here, not an empty array.
            Assert.Null(Assert.IsType<LineStringGeometry>(gc.Geometries[5]).Vertices);
        }

        [Fact]
        public void BadInputGivesNoObjectOrThrows()
        {
            // type names are case-sensitive; an unknown type yields nothing
            Assert.Null(Parse(@"{""type"":""point"",""coordinates"":[1,2]}"));
            // A MultiPolygon without coordinates yields no object at all, unlike the LineString
            // above, which becomes an object with null Vertices.
            Assert.Null(Parse(@"{""type"":""MultiPolygon""}"));

            // Truncated JSON fails inside the serializer, before any conversion runs.
            Assert.ThrowsAny<SerializationException>(() => Parse(@"{""type"":""Point"",""coordinates"":[1,"));
            Assert.Throws<System.NullReferenceException>(() => Parse(@"{""type"":""FeatureCollection""}"));
            Assert.Throws<System.InvalidCastException>(() => Parse(@"{""type"":""FeatureCollection"",""features"":[{""type"":""Point"",""coordinates"":[1,2]}]}"));
        }
    }
}
