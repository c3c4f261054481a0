using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Linq;

namespace C1.WPF.Maps
{
    /// <summary>
    /// Represents a layer that can be hosted by a <see cref="C1Maps"/> control.
    /// </summary>
    public interface IMapLayer : IDisposable
    {
        /// <summary>
        /// Gets or sets the <see cref="C1Maps"/> control that hosts the layer.
        /// </summary>
        C1Maps ParentMaps { get; set; }
    }

    /// <summary>
    /// Converts between geographic coordinates and map coordinates.
    /// </summary>
    public interface IMapProjection
    {
        /// <summary>
        /// Converts a longitude/latitude point to a map point.
        /// </summary>
        /// <param name="longLat">The longitude/latitude point.</param>
        Point Project(Point longLat);

        /// <summary>
        /// Converts a map point back to a longitude/latitude point.
        /// </summary>
        /// <param name="point">The map point.</param>
        Point Unproject(Point point);
    }

    /// <summary>
    /// Represents a source that supplies items on request for a region and zoom range.
    /// </summary>
    public interface IMapVirtualSource
    {
        /// <summary>
        /// Requests the items for the given zoom range and region.
        /// </summary>
        /// <param name="minZoom">The minimum zoom.</param>
        /// <param name="maxZoom">The maximum zoom.</param>
        /// <param name="lowerLeft">The lower left corner of the region.</param>
        /// <param name="upperRight">The upper right corner of the region.</param>
        /// <param name="callback">The callback that receives the items.</param>
        void Request(double minZoom, double maxZoom, Point lowerLeft, Point upperRight, Action<ICollection> callback);
    }

    /// <summary>
    /// Represents a map layer whose elements can be rotated.
    /// </summary>
    public interface IRotatableMapLayer : IMapLayer, IDisposable
    {
        /// <summary>
        /// Gets the elements of the layer that can be rotated.
        /// </summary>
        IEnumerable<UIElement> GetRotatableElements();
    }

    /// <summary>
    /// Represents the method that saves a vector item into an XML element.
    /// </summary>
    /// <param name="vector">The vector item.</param>
    /// <param name="element">The XML element.</param>
    public delegate XElement SaveElementCallback(C1VectorItemBase vector, XElement element);
}
