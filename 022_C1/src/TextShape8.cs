internal class TextShape8 : TextShape2 {
    /// <summary>
    /// This calls the base constructor that sets only the section, so the four text insets
    /// stay 0. Only the start and end points are set here.
    /// </summary>
    public TextShape8()
        : this(null, 0, 0, -1, -1) {

    }

    public TextShape8(System.Drawing.Point location, System.Drawing.Point size)
        : this(null, location.X, location.Y, size.X, size.Y) {
    }

    public TextShape8(int locX, int locY, int offX, int offY)
        : this(null, locX, locY, offX, offY) {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape8" /> class.
    /// </summary>
    public TextShape8(Canvas2 contentSection, int locX, int locY, int offX, int offY)
        : base(contentSection) {
        StartPoint = new System.Drawing.Point(locX, locY);
        EndPoint = new System.Drawing.Point(offX, offY);
    }

    internal override ShapeKind Kind {
        get {
            return ShapeKind.Text8;
        }
    }

    internal override ShapeCategory Category {
        get {
            return ShapeCategory.Drawing;
        }
    }
}
