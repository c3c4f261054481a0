internal class PointPairVariant23 : GroupShape2 {
    /// <summary>
    /// The default end point is (-1, -1). It is stored as given, and this class never measures
    /// anything to replace it.
    /// </summary>
    public PointPairVariant23()
        : this(null, 0, 0, -1, -1) {

    }

    /// <summary>
    /// The size argument's X and Y become the end point unchanged. They are not added to the
    /// location, so the result is an absolute point, not an offset.
    /// </summary>
    public PointPairVariant23(System.Drawing.Point location, System.Drawing.Point size)
        : this(null, location.X, location.Y, size.X, size.Y) {
    }

    public PointPairVariant23(int locX, int locY, int offX, int offY)
        : this(null, locX, locY, offX, offY) {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="PointPairVariant23" /> class.
    /// </summary>
    public PointPairVariant23(Canvas2 contentSection, int locX, int locY, int offX, int offY)
        : base(contentSection) {
        StartPoint = new System.Drawing.Point(locX, locY);
        EndPoint = new System.Drawing.Point(offX, offY);
    }

    internal override ShapeKind Kind {
        get {
            return ShapeKind.PointPairVariant23;
        }
    }

    internal override ShapeCategory Category {
        get {
            return ShapeCategory.Drawing;
        }
    }
}
