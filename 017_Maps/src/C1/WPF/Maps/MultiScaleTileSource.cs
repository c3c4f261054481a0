using System;

namespace C1.WPF.Maps
{
    /// <summary>
    /// A source of square map tiles: at level n the world is cut into 2^n by 2^n tiles, numbered from the top left.
    /// </summary>
    public abstract class MultiScaleTileSource
    {
        /// <summary>
        /// Initializes a source whose tiles are <paramref name="tileSize"/> pixels wide and high.
        /// </summary>
        protected MultiScaleTileSource(int tileSize)
        {
            TileSize = tileSize;
        }

        /// <summary>
        /// Gets the width and height of a tile in pixels.
        /// </summary>
        public int TileSize { get; private set; }

        /// <summary>
        /// Gets the address of the image of tile (<paramref name="x"/>, <paramref name="y"/>) at <paramref name="level"/>.
        /// </summary>
        protected internal abstract Uri GetTileUri(int level, int x, int y);
    }

    /// <summary>
    /// A tile source that the map's own tile image draws; it tells when it is ready to be asked for tiles.
    /// </summary>
    public abstract class C1MultiScaleTileSource : MultiScaleTileSource
    {
        /// <summary>
        /// Initializes a source whose tiles are <paramref name="tileSize"/> pixels wide and high.
        /// </summary>
        protected C1MultiScaleTileSource(int tileSize)
            : base(tileSize)
        {
        }

        /// <summary>
        /// Fires when the source is ready to be asked for tiles.
        /// </summary>
        public event EventHandler InitializeCompleted;

        /// <summary>
        /// Makes the source ready and fires <see cref="InitializeCompleted"/>; a source that has nothing to prepare is
        /// ready at once.
        /// </summary>
        public virtual void Initialize()
        {
            OnInitializeCompleted();
        }

        /// <summary>
        /// Fires <see cref="InitializeCompleted"/>.
        /// </summary>
        protected void OnInitializeCompleted()
        {
            InitializeCompleted?.Invoke(this, EventArgs.Empty);
        }
    }
}
