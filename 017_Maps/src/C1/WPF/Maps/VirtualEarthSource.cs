using System;
using System.Globalization;
using System.Text;

namespace C1.WPF.Maps
{
    /// <summary>
    /// The base of the Bing (Virtual Earth) tile sources: a tile's address is the source's URI format filled with a
    /// server number ({0}) and the tile's quadkey ({1}), one digit a level.
    /// </summary>
    public class VirtualEarthSource : C1MultiScaleTileSource
    {
        readonly string _uriFormat;
        readonly string _key;

        /// <summary>
        /// Initializes a source that fills <paramref name="uriFormat"/> with no API key.
        /// </summary>
        public VirtualEarthSource(string uriFormat)
            : this(uriFormat, null)
        {
        }

        /// <summary>
        /// Initializes a source that fills <paramref name="uriFormat"/> and sends <paramref name="key"/> with each request.
        /// </summary>
        public VirtualEarthSource(string uriFormat, string key)
            : base(256)
        {
            _uriFormat = uriFormat;
            _key = key;
        }

        /// <summary>
        /// Gets or sets the style of the tiles that the source serves.
        /// </summary>
        public MapStyle MapStyle { get; set; }

        /// <summary>
        /// Gets the address of a tile: its quadkey has one digit a level, from the top level down, whose bit 0 is
        /// the tile's X bit and bit 1 its Y bit at that level; the tiles are spread over servers 0 to 3 by the last digit.
        /// </summary>
        protected internal override Uri GetTileUri(int level, int x, int y)
        {
            var quadKey = new StringBuilder();
            for (int i = level; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                int digit = ((x & mask) != 0 ? 1 : 0) + ((y & mask) != 0 ? 2 : 0);
                quadKey.Append((char)('0' + digit));
            }
            int server = quadKey.Length > 0 ? quadKey[quadKey.Length - 1] - '0' : 0;
            string uri = string.Format(CultureInfo.InvariantCulture, _uriFormat, server, quadKey);
            if (!string.IsNullOrEmpty(_key))
            {
                uri += "&key=" + Uri.EscapeDataString(_key);
            }
            return new Uri(uri);
        }
    }
}
