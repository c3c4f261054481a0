/*
 * Path segments turn lines and Bézier curves into polylines appended to a caller's List<PointF>,
 * through the two AddPoints overloads: one maps every point through a Matrix first, the other adds
 * the points as stored. The curve classes share the static Flatten helpers of BezierSegment and
 * QuadraticBezierSegment, which take the curve's start from the list, so a point must be in the
 * list before the first curve is added. Location gives the point where the next segment carries
 * on. PathGeometry only holds the finished figures with their ToggleKind.
 */
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// The segments of a <see cref="PathFigure"/>. Each adds its points, flattened, after the points
/// already in the list; curves start at the list's last point and add 16 points each.
/// </summary>
internal class LineSegment : IPointCollector
{
    private readonly PointF point;

    public LineSegment(PointF point)
    {
        this.point = point;
    }

    public PointF Location => point;

    /// <summary>
    /// Adds only the end point; the line's start is whatever point the list already ends with.
    /// </summary>
    public void AddPoints(List<PointF> points, Matrix transform)
    {
        points.Add(GeometryMath.TransformPoint(point, transform));
    }

    public void AddPoints(List<PointF> points)
    {
        points.Add(point);
    }
}

internal class PolyLineSegment : IPointCollector
{
    private readonly PointF[] points;
    private readonly bool closed;

    /// <param name="closed">True to return to the first point after the last.</param>
    public PolyLineSegment(PointF[] points, bool closed)
    {
        this.points = points;
        this.closed = closed;
    }

    /// <summary>
    /// A closed polyline ends back at its first point, so that is where the next segment continues.
    /// </summary>
    public PointF Location => closed ? points[0] : points[points.Length - 1];

    public void AddPoints(List<PointF> list, Matrix transform)
    {
        foreach (PointF point in points)
            list.Add(GeometryMath.TransformPoint(point, transform));
        // The closing point is a second copy of points[0]. For example, corners A, B, C, D give A,
        // B, C, D, A. The length check keeps an empty polyline from adding anything.
        if (closed && points.Length > 0)
            list.Add(GeometryMath.TransformPoint(points[0], transform));
    }

    public void AddPoints(List<PointF> list)
    {
        // Passing Matrix.Identity reuses the transforming loop rather than keeping a second copy
        // of it.
        AddPoints(list, Matrix.Identity);
    }
}

internal class BezierSegment : IPointCollector
{
    /// <summary>
    /// Number of straight pieces per curve, used by the quadratic flattening too; a larger value
    /// gives smoother curves and proportionally more points.
    /// </summary>
    internal const int Steps = 16;
    private readonly PointF control1;
    private readonly PointF control2;
    private readonly PointF end;

    public BezierSegment(PointF control1, PointF control2, PointF end)
    {
        this.control1 = control1;
        this.control2 = control2;
        this.end = end;
    }

    public PointF Location => end;

    /// <summary>Adds the cubic from the list's last point; an affine transform maps control points to the transformed curve.</summary>
    internal static void Flatten(List<PointF> list, PointF c1, PointF c2, PointF end)
    {
        // The list must already hold at least one point. In the transforming overloads that point
        // is already in output space, which is why callers transform the control points before
        // this call.
        PointF start = list[list.Count - 1];
        // i starts at 1 because t = 0 would repeat the start point; i = Steps gives u = 0 and
        // lands exactly on end. Example: i = 8 gives t = 0.5 and weights a = 0.125, b = 0.375, c =
        // 0.375, d = 0.125.
        for (int i = 1; i <= Steps; i++)
        {
            float t = (float)i / Steps;
            float u = 1f - t;
            float a = u * u * u, b = 3f * u * u * t, c = 3f * u * t * t, d = t * t * t;
            list.Add(new PointF(a * start.X + b * c1.X + c * c2.X + d * end.X, a * start.Y + b * c1.Y + c * c2.Y + d * end.Y));
        }
    }

    public void AddPoints(List<PointF> list, Matrix transform)
    {
        Flatten(list, GeometryMath.TransformPoint(control1, transform), GeometryMath.TransformPoint(control2, transform), GeometryMath.TransformPoint(end, transform));
    }

    public void AddPoints(List<PointF> list)
    {
        Flatten(list, control1, control2, end);
    }
}

internal class PolyBezierSegment : IPointCollector
{
    private readonly PointF[] points;

    /// <param name="points">Control, control and end point of each cubic, in threes.</param>
    public PolyBezierSegment(PointF[] points)
    {
        this.points = points;
    }

    public PointF Location => points[points.Length - 1];

    public void AddPoints(List<PointF> list, Matrix transform)
    {
        // Only whole triples are drawn: 7 points give two cubics and one unused point. Each cubic
        // starts where the previous one ended, because Flatten appends its end last.
        for (int i = 0; i + 2 < points.Length; i += 3)
            BezierSegment.Flatten(list, GeometryMath.TransformPoint(points[i], transform), GeometryMath.TransformPoint(points[i + 1], transform), GeometryMath.TransformPoint(points[i + 2], transform));
    }

    public void AddPoints(List<PointF> list)
    {
        for (int i = 0; i + 2 < points.Length; i += 3)
            BezierSegment.Flatten(list, points[i], points[i + 1], points[i + 2]);
    }
}

internal class QuadraticBezierSegment : IPointCollector
{
    private readonly PointF control;
    private readonly PointF end;

    public QuadraticBezierSegment(PointF control, PointF end)
    {
        this.control = control;
        this.end = end;
    }

    public PointF Location => end;

    /// <summary>Adds the quadratic from the list's last point.</summary>
    internal static void Flatten(List<PointF> list, PointF control, PointF end)
    {
        PointF start = list[list.Count - 1];
        // Same sampling as the cubic; at t = 0.5 the point is 0.25 start + 0.5 control + 0.25 end.
        for (int i = 1; i <= BezierSegment.Steps; i++)
        {
            float t = (float)i / BezierSegment.Steps;
            float u = 1f - t;
            list.Add(new PointF(u * u * start.X + 2f * u * t * control.X + t * t * end.X, u * u * start.Y + 2f * u * t * control.Y + t * t * end.Y));
        }
    }

    public void AddPoints(List<PointF> list, Matrix transform)
    {
        Flatten(list, GeometryMath.TransformPoint(control, transform), GeometryMath.TransformPoint(end, transform));
    }

    public void AddPoints(List<PointF> list)
    {
        Flatten(list, control, end);
    }
}

internal class PolyQuadraticBezierSegment : IPointCollector
{
    private readonly PointF[] points;

    /// <param name="points">Control and end point of each quadratic, in pairs.</param>
    public PolyQuadraticBezierSegment(PointF[] points)
    {
        this.points = points;
    }

    public PointF Location => points[points.Length - 1];

    public void AddPoints(List<PointF> list, Matrix transform)
    {
        // Only whole pairs are drawn, so 5 points give two quadratics and the last point is left
        // out.
        for (int i = 0; i + 1 < points.Length; i += 2)
            QuadraticBezierSegment.Flatten(list, GeometryMath.TransformPoint(points[i], transform), GeometryMath.TransformPoint(points[i + 1], transform));
    }

    public void AddPoints(List<PointF> list)
    {
        for (int i = 0; i + 1 < points.Length; i += 2)
            QuadraticBezierSegment.Flatten(list, points[i], points[i + 1]);
    }
}

/// <summary>
/// The figures a <see cref="PathBuilder"/> built, with the rule that decides what is inside them.
/// </summary>
internal class PathGeometry
{
    public PathGeometry(ToggleKind kind, IBoundedPath[] figures)
    {
        Kind = kind;
        Figures = figures;
    }

    public ToggleKind Kind { get; }

    public IBoundedPath[] Figures { get; }
}
