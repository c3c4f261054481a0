/*
 * Curve shape that stores its start and end points through GroupShape2 and reports Curve as its
 * kind and Basic as its category.
 */
using System.Drawing;

/// <summary>
/// A curve.
/// </summary>
internal class CurveShape : GroupShape2
{
    /// <summary>
    /// Construct a <see cref="CurveShape"/>.
    /// </summary>
    public CurveShape()
        : this(null, 0, 0, -1, -1)
    {
    }

    public CurveShape(Point start, Point end)
        : this(null, start.X, start.Y, end.X, end.Y)
    {
    }

    public CurveShape(int x1, int y1, int x2, int y2)
        : this(null, x1, y1, x2, y2)
    {
    }

    /// <summary>
    /// The point overloads and the parameterless one all end here with a null canvas; no arguments
    /// means (0,0) to (-1,-1).
    /// </summary>
    public CurveShape(Canvas2 canvas, int x1, int y1, int x2, int y2)
        : base(canvas)
    {
        StartPoint = new Point(x1, y1);
        EndPoint = new Point(x2, y2);
    }

    internal override ShapeKind Kind
    {
        get { return ShapeKind.Curve; }
    }

    internal override ShapeCategory Category
    {
        get { return ShapeCategory.Basic; }
    }
}
