using System;

namespace C1.WPF.Maps
{
    /// <summary>
    /// Provides a virtual source for road tiles served by the Bing service. These tiles can only be accessed
    /// if an API key has been supplied via the <see cref="BingKey" /> property for the containing <see cref="C1Map" />.
    /// </summary>
    public class VirtualEarthRoadSource : VirtualEarthSource
    {
        /// <summary>
        /// This URI string represents the format in which the virtual source issues requests.
        /// </summary>
        public static string UriFormat = "http://ecn.t{0}.tiles.virtualearth.net/tiles/r{1}.png?g=1769";

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthRoadSource"/> class using the default URI format.
        /// </summary>
        public VirtualEarthRoadSource() : base(UriFormat) { }

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthRoadSource"/> class a given Bing service API key.
        /// </summary>
        /// <param name="key">A Bing API key.</param>
        public VirtualEarthRoadSource(string key)
            : base(UriFormat, key)
        {
            // Only this keyed constructor sets MapStyle; the parameterless constructor leaves it
            // at whatever the base class supplies, so a road source built without a key does not
            // carry MapStyle.Road from here.
            MapStyle = MapStyle.Road;
        }
        
    }

    /// <summary>
    /// Provides a virtual source for aerial tiles served by the Bing service. These tiles can only be accessed
    /// if an API key has been supplied via the <see cref="BingKey" /> property for the containing <see cref="C1Map" />.
    /// </summary>
    public class VirtualEarthAerialSource : VirtualEarthSource
    {
        /// <summary>
        /// This URI string represents the format in which the virtual source issues requests.
        /// </summary>
        public static string UriFormat = "http://ecn.t{0}.tiles.virtualearth.net/tiles/a{1}.png?g=1769";

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthAerialSource"/> class using the default URI format.
        /// </summary>
        public VirtualEarthAerialSource() : base(UriFormat) { }

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthAerialSource"/> class with a given Bing service API key.
        /// </summary>
        /// <param name="key">A Bing API key.</param>
        public VirtualEarthAerialSource(string key)
            : base(UriFormat, key)
        {
            // As with the road source, only the keyed constructor assigns MapStyle.Aerial; the
            // parameterless constructor relies on the base class default.
            MapStyle = MapStyle.Aerial;
        }
        
    }

    /// <summary>
    /// Provides a virtual source for hybrid aerial/label tiles served by the Bing service. These tiles can only be accessed
    /// if an API key has been supplied via the <see cref="BingKey" /> property for the containing <see cref="C1Map" />.
    /// </summary>
    public class VirtualEarthHybridSource : VirtualEarthSource
    {
        /// <summary>
        /// This URI string represents the format in which the virtual source issues requests.
        /// </summary>
        public static string UriFormat = "http://ecn.t{0}.tiles.virtualearth.net/tiles/h{1}.png?g=1769";

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthHybridSource"/> class using the default URI format.
        /// </summary>
        public VirtualEarthHybridSource() : base(UriFormat) { }

        /// <summary>
        /// Constructs an instance of the <see cref="VirtualEarthHybridSource"/> class with a given Bing service API key.
        /// </summary>
        /// <param name="key">A Bing API key.</param>
        public VirtualEarthHybridSource(string key)
            : base(UriFormat, key)
        {
            // The hybrid style is recorded as AerialWithLabels, matching the "h" tile prefix in
            // UriFormat; the parameterless constructor does not set it.
            MapStyle = MapStyle.AerialWithLabels;
        }

    }
}
