using C1.WPF.Maps;
using Xunit;

namespace Maps.Tests
{
    /// <summary>
    /// The rules the tiles layer and the map canvas rest on: where a longitude/latitude lies in the world's unit
    /// square, and which address a tile has. No tile is fetched.
    /// </summary>
    public class MapAddressingTests
    {
        [Fact]
        public void MercatorProjectsOntoTheUnitSquareAndBack()
        {
            var projection = new MercatorProjection();
            Assert.Equal(new System.Windows.Point(0.5, 0.5), projection.Project(new System.Windows.Point(0, 0)));

            var corner = projection.Project(new System.Windows.Point(-180, MercatorProjection.MaxLatitude));
            Assert.Equal(0, corner.X, 6);
            Assert.Equal(0, corner.Y, 6);

            var back = projection.Unproject(projection.Project(new System.Windows.Point(139.69, 35.68)));
            Assert.Equal(139.69, back.X, 9);
            Assert.Equal(35.68, back.Y, 9);
        }

        [Fact]
        public void TileAddressCarriesQuadKeyServerAndKey()
        {
            Assert.Equal("http://ecn.t3.tiles.virtualearth.net/tiles/r213.png?g=1769",
                new VirtualEarthRoadSource().GetTileUri(3, 3, 5).AbsoluteUri);
            Assert.Equal("http://ecn.t0.tiles.virtualearth.net/tiles/a0.png?g=1769&key=k%201",
                new VirtualEarthAerialSource("k 1").GetTileUri(1, 0, 0).AbsoluteUri);
        }
    }
}
