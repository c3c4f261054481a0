/*
 * Collects figures for a PathGeometry. Callers open a PathFigure with StartFigure and append line,
 * Bézier and arc segments to it; EndFigure then stores it in the figure list, or AbandonFigure
 * drops it. Only one figure can be open at a time, and every segment method throws while none is
 * open. Finished or external figures accumulate in Figures until Clear. Build and BuildTransformed
 * turn the current list into a geometry, cloning each figure first unless cloneOnDraw was false;
 * in that case the geometry shares the builder's figure objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

#nullable enable

internal class PathBuilder
{
    private readonly List<IBoundedPath> figures;
    /// <summary>
    /// Figure being built; null between EndFigure or AbandonFigure and the next StartFigure.
    /// </summary>
    private PathFigure? currentFigure;
    /// <summary>
    /// When false, built geometries hold the same figure instances as the builder, so later edits
    /// to a figure show in both.
    /// </summary>
    private readonly bool cloneFigures;

    public PathBuilder()
    {
        figures = new List<IBoundedPath>();
        cloneFigures = true;
    }

    internal PathBuilder(int capacity, bool cloneOnDraw)
    {
        figures = new List<IBoundedPath>(capacity);
        cloneFigures = cloneOnDraw;
    }

    public List<IBoundedPath> Figures
    {
      get  {
        return figures;
      }
    }

    public void Clear()
    {
        figures.Clear();
        currentFigure = null;
    }

    public void Add(IBoundedPath figure)
    {
        if (figure == null)
            throw new ArgumentNullException("figure");
        figures.Add(figure);
    }

    /// <summary>
    /// Checks every entry before adding any, so a null anywhere leaves the list unchanged.
    /// </summary>
    public void AddFigures(params IBoundedPath[] items)
    {
        if (items == null)
            throw new ArgumentNullException("figures");
        for (int index = 0; index < items.Length; ++index)
        {
            if (items[index] == null)
                throw new ArgumentNullException(string.Format("{0}[{1}]", "figures", index));
        }
        figures.AddRange(items);
    }

    /// <summary>
    /// The builder keeps its figures after building, so repeated calls produce geometries from the
    /// same list. A cloned PathFigure still shares its segment list with the original.
    /// </summary>
    public PathGeometry Build(ToggleKind kind = ToggleKind.Alternate)
    {
        List<IBoundedPath> source = this.figures;
        IBoundedPath[] result = new IBoundedPath[source.Count];
        if (!this.cloneFigures)
        {
            this.figures.CopyTo(result, 0);
        }
        else
        {
            for (int index = 0; index < result.Length; ++index)
                result[index] = source[index].Clone();
        }
        return new PathGeometry(kind, result);
    }

    /// <summary>
    /// Without cloning, each stored figure's Transform is multiplied in place, so calling this
    /// twice on the same builder applies matrix twice to those figures.
    /// </summary>
    public PathGeometry BuildTransformed(ToggleKind kind, Matrix matrix)
    {
        List<IBoundedPath> source = this.figures;
        IBoundedPath[] result = new IBoundedPath[source.Count];
        if (!this.cloneFigures)
        {
            for (int index = 0; index < result.Length; ++index)
            {
                IBoundedPath figure = source[index];
                figure.Transform *= matrix;
                result[index] = figure;
            }
        }
        else
        {
            for (int index = 0; index < result.Length; ++index)
            {
                IBoundedPath figure = source[index].Clone();
                figure.Transform *= matrix;
                result[index] = figure;
            }
        }
        return new PathGeometry(kind, result);
    }

    public bool HasCurrentFigure
    {
      get  {
        return currentFigure != null;
      }
    }

    /// <summary>
    /// True once any segment has been added, because every path that creates the segment list also
    /// adds to it.
    /// </summary>
    public bool HasSegments
    {
      get  {
        return currentFigure?.Segments != null;
      }
    }

    /// <summary>
    /// Throws if a figure is already open; end or abandon it first.
    /// </summary>
    public void StartFigure(PointF point)
    {
        if (currentFigure != null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.m);
        currentFigure = new PathFigure(point);
    }

    public void StartFigure(float x, float y)
    {
        if (currentFigure != null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.m);
        currentFigure = new PathFigure(new PointF(x, y));
    }

    /// <summary>
    /// A figure with only a start point is stored but never marked closed. The figure is both added
    /// to Figures and returned.
    /// </summary>
    public IBoundedPath EndFigure(bool close)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        if (close && figure.Segments != null)
            figure.IsClosed = true;
        this.currentFigure = null;
        figures.Add(figure);
        return figure;
    }

    /// <summary>
    /// Discards the open figure without adding it to Figures.
    /// </summary>
    public void AbandonFigure()
    {
        currentFigure = null;
    }

    public void AddLine(PointF point)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        // The segment list is created lazily on the first segment, so HasSegments stays false
        // until then.
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new LineSegment(point));
    }

    public void AddLine(float x, float y)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new LineSegment(new PointF(x, y)));
    }

    public void AddLines(params PointF[] points)
    {
        if (points == null)
            throw new ArgumentNullException("points");
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        // An empty array adds nothing and leaves the segment list uncreated.
        if (points.Length == 0)
            return;
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new PolyLineSegment(points, false));
    }

    public void AddBezier(PointF control1, PointF control2, PointF end)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new BezierSegment(control1, control2, end));
    }

    public void AddBeziers(params PointF[] points)
    {
        if (points == null)
            throw new ArgumentNullException("points");
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        int length = points.Length;
        if (length <= 0)
            return;
        // Each cubic needs two control points plus an end point, so the count must be a multiple
        // of three; 6 points make two curves, while 7 throws.
        if (length % 3 != 0)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.i);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new PolyBezierSegment(points));
    }

    public void AddQuadraticBezier(PointF control, PointF end)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new QuadraticBezierSegment(control, end));
    }

    public void AddQuadraticBeziers(params PointF[] points)
    {
        if (points == null)
            throw new ArgumentNullException("points");
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        int length = points.Length;
        if (length <= 0)
            return;
        // Each quadratic needs a control point and an end point, so the count must be even.
        if ((length & 1) != 0)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.x);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        segments.Add(new PolyQuadraticBezierSegment(points));
    }

    /// <summary>
    /// Adds an elliptical arc from the current end point to arc.Location. arc.Size gives the radii
    /// and arc.Baseline the axis rotation in degrees, while Orientation.Large and
    /// Visibility.Clockwise select the large arc and a positive sweep. The arc is converted to
    /// center form and emitted as cubic Béziers of about 60 degrees at most.
    /// </summary>
    public void AddArc(LayoutBox arc)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        List<IPointCollector>? segments = figure.Segments;
        // The arc starts where the last segment ends, or at the figure's start point when there
        // are no segments.
        PointF start = segments == null || segments.Count == 0 ? figure.StartPoint : segments[segments.Count - 1].Location;
        float x1 = start.X;
        float y1 = start.Y;
        float x2 = arc.Location.X;
        float y2 = arc.Location.Y;
        // Coincident endpoints, within 0.0001 on both axes, draw nothing, not even a line.
        if (Math.Abs(x1 - x2) < 0.0001f && Math.Abs(y1 - y2) < 0.0001f)
            return;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        float radiusX = Math.Abs(arc.Size.Width);
        float radiusY = Math.Abs(arc.Size.Height);
        // A zero radius degenerates to a straight line.
        if (radiusX < 0.0001f || radiusY < 0.0001f)
        {
            segments.Add(new LineSegment(arc.Location));
        }
        else
        {
            // Half the start-minus-end vector, rotated by minus the rotation into the ellipse's
            // own axes, gives (px, py).
            float halfDx = (x1 - x2) / 2f;
            float halfDy = (y1 - y2) / 2f;
            float rotation = arc.Baseline * 0.017453292f;
            float sin = (float)Math.Sin(rotation);
            float cos = (float)Math.Cos(rotation);
            float px = halfDx * cos + halfDy * sin;
            float py = halfDy * cos - halfDx * sin;
            float px2 = px * px;
            float py2 = py * py;
            float rx2 = radiusX * radiusX;
            float ry2 = radiusY * radiusY;
            // lambda above 1 means the radii are too small to span the endpoints; they are scaled
            // by sqrt(lambda) and the center lands at the midpoint. Example: from (0,0) to (10,0)
            // with radii 2 gives px = -5 and lambda = 6.25. The radii are scaled by 2.5 to 5, the
            // center is (5,0) and the sweep is a half circle.
            float lambda = px2 / rx2 + py2 / ry2;
            bool isLarge = arc.Orientation == Orientation.Large;
            bool isClockwise = arc.Visibility == Visibility.Clockwise;
            float centerOffsetX;
            float centerOffsetY;
            if (lambda > 1f)
            {
                float scale = (float)Math.Sqrt(lambda);
                radiusX *= scale;
                radiusY *= scale;
                centerOffsetX = 0f;
                centerOffsetY = 0f;
            }
            else
            {
                float denominator = px2 * ry2 + py2 * rx2;
                // Max(0, …) keeps rounding from producing the square root of a small negative
                // number when the endpoints sit almost at the radius limit.
                float coefficient = (float)Math.Sqrt(Math.Max(0f, (rx2 * ry2 - denominator) / denominator));
                // Of the two possible centers, this sign picks the one for which the large-arc and
                // clockwise flags hold.
                if (isLarge == isClockwise)
                    coefficient = -coefficient;
                centerOffsetX = coefficient * radiusX * py / radiusY;
                centerOffsetY = -coefficient * radiusY * px / radiusX;
            }
            float centerX = (x1 + x2) / 2f + centerOffsetX * cos - centerOffsetY * sin;
            float centerY = (y1 + y2) / 2f + centerOffsetX * sin + centerOffsetY * cos;
            float angle = (float)Math.Atan2((py - centerOffsetY) / radiusY, (px - centerOffsetX) / radiusX);
            float endAngle = (float)Math.Atan2((-py - centerOffsetY) / radiusY, (-px - centerOffsetX) / radiusX);
            float sweep = endAngle - angle;
            // The sweep is forced positive for clockwise and negative otherwise by adding or
            // subtracting a full turn.
            if (isClockwise)
            {
                if (sweep < 0f)
                    sweep += 6.2831855f;
            }
            else if (sweep > 0f)
                sweep -= 6.2831855f;
            // The number of curves is roughly the ceiling of |sweep| / 60 degrees. A sweep of pi
            // gives 3.0 + 0.9999, truncated to 3; a sweep of 1.2 radians gives 2.
            int count = (int)(Math.Abs(sweep / 1.0471976f) + 0.9999f);
            if (count == 0)
            {
                segments.Add(new LineSegment(arc.Location));
            }
            else
            {
                int last = count - 1;
                float step = sweep / count;
                // Handle factor 4/3·tan(step/4), applied to the ellipse's tangent vector at each
                // end of a curve.
                float handle = (float)Math.Tan(step * 0.25f) * 4f / 3f;
                float sinFrom = (float)Math.Sin(angle);
                float cosFrom = (float)Math.Cos(angle);
                for (int index = 0; index < count; ++index)
                {
                    if (index < last)
                    {
                        angle += step;
                        sweep -= step;
                    }
                    else
                    {
                        // The last curve snaps to endAngle and the exact end point, so accumulated
                        // float error cannot leave a gap; its handle is recomputed if the
                        // remaining sweep drifted from step.
                        angle = endAngle;
                        if (sweep != step)
                            handle = (float)Math.Tan(sweep * 0.25f) * 4f / 3f;
                    }
                    float sinTo = (float)Math.Sin(angle);
                    float cosTo = (float)Math.Cos(angle);
                    float endX;
                    float endY;
                    if (index < last)
                    {
                        endX = cos * radiusX * cosTo - sin * radiusY * sinTo + centerX;
                        endY = sin * radiusX * cosTo + cos * radiusY * sinTo + centerY;
                    }
                    else
                    {
                        endX = x2;
                        endY = y2;
                    }
                    // Tangents are the derivative of the rotated ellipse at the from and to
                    // angles; the end tangent is negated so its control point lies back along the
                    // curve.
                    float startTangentX = (-cos * radiusX * sinFrom - sin * radiusY * cosFrom) * handle;
                    float startTangentY = (-sin * radiusX * sinFrom + cos * radiusY * cosFrom) * handle;
                    float endTangentX = (cos * radiusX * sinTo + sin * radiusY * cosTo) * handle;
                    float endTangentY = (sin * radiusX * sinTo - cos * radiusY * cosTo) * handle;
                    segments.Add(new BezierSegment(new PointF(x1 + startTangentX, y1 + startTangentY), new PointF(endX + endTangentX, endY + endTangentY), new PointF(endX, endY)));
                    sinFrom = sinTo;
                    cosFrom = cosTo;
                    x1 = endX;
                    y1 = endY;
                }
            }
        }
    }

    /// <summary>
    /// Adds a circular arc around center from start to end. DotProduct divided by radius squared is
    /// fed to Acos, so it serves as the cosine of the corner angle. At 90 degrees or more (dot
    /// &lt;= 0), the arc is split at a middle point so each Bézier spans about half.
    /// </summary>
    internal void AddRoundedCorner(PointF center, PointF start, PointF end, float radius)
    {
        PathFigure? figure = this.currentFigure;
        if (figure == null)
            throw new Exception(GrapeCity.Documents.Imaging.Localization.Strings.r);
        List<IPointCollector>? segments = figure.Segments;
        if (segments == null)
        {
            segments = new List<IPointCollector>();
            figure.Segments = segments;
        }
        float dot = GeometryMath.DotProduct(center, start, end);
        float handle;
        if (dot > 0f)
        {
            handle = (float)Math.Tan((float)Math.Acos(dot / (radius * radius)) / 4f) * 4f / 3f;
            AddCornerBezier(segments, center, start, end, handle);
        }
        else
        {
            float dx = end.X - start.X;
            float dy = end.Y - start.Y;
            float scale = radius / GeometryMath.Length(dx, dy);
            // middle lies at distance radius from center on a line perpendicular to the chord from
            // start to end; the CrossProduct check picks which of the two perpendicular directions
            // is used.
            PointF middle = new PointF(center.X + scale * dy, center.Y - scale * dx);
            if (GeometryMath.CrossProduct(start, center, middle) > 0f)
                middle = new PointF(center.X - scale * dy, center.Y + scale * dx);
            // The handle computed for the first half is reused for the second.
            handle = (float)Math.Tan((float)Math.Acos(GeometryMath.DotProduct(center, start, middle) / (radius * radius)) / 4f) * 4f / 3f;
            AddCornerBezier(segments, center, start, middle, handle);
            AddCornerBezier(segments, center, middle, end, handle);
        }
    }

    /// <summary>
    /// Control points are from and to pushed along the perpendicular of their vectors from center,
    /// on opposite sides, by handle times their distance from center; this gives tangent handles
    /// for a circular Bézier.
    /// </summary>
    private static void AddCornerBezier(List<IPointCollector> segments, PointF center, PointF from, PointF to, float handle)
    {
        segments.Add(new BezierSegment(new PointF(from.X - (from.Y - center.Y) * handle, from.Y + (from.X - center.X) * handle), new PointF(to.X + (to.Y - center.Y) * handle, to.Y - (to.X - center.X) * handle), to));
    }
}
