/*
 * Defines the typed feature objects: a feature wraps one geometry, a collection lists features,
 * and both inherit the GeoJSON properties dictionary.
 */
using System.Collections.Generic;

abstract class TypedGeoJsonObject
{
    public Dictionary<string, object> Properties;
}

class FeatureObject : TypedGeoJsonObject
{
    TypedGeometry _geometry;
    public TypedGeometry Geometry
    {
        get { return _geometry; }
        set
        {
            _geometry = value;
        }
    }
}

class FeatureCollectionObject : TypedGeoJsonObject
{
    public List<FeatureObject> Features { get; } = new List<FeatureObject>();
}
