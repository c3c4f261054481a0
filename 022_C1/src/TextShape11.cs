internal class TextShape11 : TextShape2 {
    /// <summary>
    /// This calls the base constructor that sets only the section, so the four text insets
    /// stay 0. Only the start and end points are set here.
    /// </summary>
    public TextShape11()
        : this(null, 0, 0, -1, -1) {

    }

    public TextShape11(System.Drawing.Point location, System.Drawing.Point size)
        : this(null, location.X, location.Y, size.X, size.Y) {
    }

    public TextShape11(int locX, int locY, int offX, int offY)
        : this(null, locX, locY, offX, offY) {
    }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape11" /> class.
    /// </summary>
    public TextShape11(Canvas2 contentSection, int locX, int locY, int offX, int offY)
        : base(contentSection) {
        StartPoint = new System.Drawing.Point(locX, locY);
        EndPoint = new System.Drawing.Point(offX, offY);
    }

    internal override ShapeKind Kind {
        get {
            return ShapeKind.Text11;
        }
    }

    internal override ShapeCategory Category {
        get {
            return ShapeCategory.Drawing;
        }
    }
}
