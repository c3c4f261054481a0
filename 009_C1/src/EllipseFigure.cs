/*
 * Approximates an axis-aligned ellipse in Bounds with four cubic Bézier curves, flattens them into
 * a cached point array and records that array's bounding box. Changing Bounds or IsReversed, or
 * calling Flatten, clears valid. A Prepare overload then recomputes only when valid is clear or
 * the combined matrix differs from cachedTransform. Before the first Prepare, Points is null and
 * the edges read zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

#nullable enable

internal class EllipseFigure : IBoundedPath
{
    /// <summary>
    /// Handle length as a fraction of the half-axis for a quarter-ellipse Bézier; a half-width of
    /// 100 places the horizontal handles 55.2 units from the center line.
    /// </summary>
    private const float Kappa = 0.552f;
    private PointF[]? points;
    private RectangleF bounds;
    private Matrix transform;
    /// <summary>
    /// Matrix used by the last Compute; Prepare compares the new combined matrix against it to
    /// detect stale points.
    /// </summary>
    private Matrix cachedTransform;
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;
    private bool isEmpty;
    private bool reversed;
    private bool valid;

    public EllipseFigure(RectangleF rect)
    {
        transform = Matrix.Identity;
        cachedTransform = Matrix.Identity;
        bounds = rect;
    }

    public EllipseFigure(float x, float y, float width, float height)
    {
        transform = Matrix.Identity;
        cachedTransform = Matrix.Identity;
        bounds = new RectangleF(x, y, width, height);
    }

    public RectangleF Bounds
    {
      get  {
        return bounds;
      }
      set {
        if (bounds == value)
          return;
        bounds = value;
        valid = false;
      }
    }

    public bool IsReversed
    {
      get  {
        return reversed;
      }
      set {
        if (reversed == value)
          return;
        reversed = value;
        valid = false;
      }
    }

    /// <summary>
    /// Setting this does not clear valid, but the changed product in Prepare(Matrix) no longer
    /// equals cachedTransform, which forces a recompute.
    /// </summary>
    public Matrix Transform
    {
      get  {
        return transform;
      }
      set  {
        transform = value;
      }
    }

    bool IBoundedPath.IsClosed
    {
      get  {
        return true;
      }
    }

    /// <summary>
    /// Reverses the traversal direction only; the shape stays the same and the next Prepare
    /// rebuilds the points in mirrored order.
    /// </summary>
    void IBoundedPath.Flatten()
    {
        reversed = !reversed;
        valid = false;
    }

    /// <summary>
    /// 2 for a non-empty ellipse, 0 otherwise; this is not the point count.
    /// </summary>
    int IBoundedPath.Count
    {
      get  {
        return isEmpty ? 0 : 2;
      }
    }

    PointF[]? IBoundedPath.Points
    {
      get  {
        return points;
      }
    }

    float IBoundedPath.Left
    {
      get  {
        return minX;
      }
    }

    float IBoundedPath.Top
    {
      get  {
        return minY;
      }
    }

    float IBoundedPath.Right
    {
      get  {
        return maxX;
      }
    }

    float IBoundedPath.Bottom
    {
      get  {
        return maxY;
      }
    }

    /// <summary>
    /// Cached points are not copied; the clone's valid flag starts false, so its first Prepare
    /// computes them.
    /// </summary>
    public IBoundedPath Clone()
    {
        return new EllipseFigure(bounds)
        {
            transform = transform,
            reversed = reversed
        };
    }

    /// <summary>
    /// Returns false when the flattened outline has fewer than three distinct points, for example
    /// when all control points coincide.
    /// </summary>
    bool IBoundedPath.Prepare(Matrix matrix)
    {
        matrix = transform * matrix;
        if (!valid || cachedTransform != matrix)
        {
            cachedTransform = matrix;
            this.Compute(matrix);
            valid = true;
        }
        return !isEmpty;
    }

    /// <summary>
    /// Uses the identity matrix; Transform is not applied here.
    /// </summary>
    bool IBoundedPath.Prepare()
    {
        if (!valid || cachedTransform != Matrix.Identity)
        {
            cachedTransform = Matrix.Identity;
            this.Compute(Matrix.Identity);
            valid = true;
        }
        return !isEmpty;
    }

    private void Compute(Matrix matrix)
    {
        float x = bounds.X;
        float y = bounds.Y;
        float width = bounds.Width;
        float height = bounds.Height;
        float right = x + width;
        float bottom = y + height;
        float halfWidth = width / 2f;
        float halfHeight = height / 2f;
        float centerX = x + halfWidth;
        float centerY = y + halfHeight;
        float offsetX = halfWidth * Kappa;
        float offsetY = halfHeight * Kappa;
        PointF[] controlPoints;
        // Both orders start at the top center; the normal one passes the right, bottom and left
        // midpoints, and the reversed one mirrors every point left-to-right.
        if (!reversed)
        {
            controlPoints = new PointF[12]
            {
        new PointF(centerX + offsetX, y), new PointF(right, centerY - offsetY), new PointF(right, centerY), new PointF(right, centerY + offsetY), new PointF(centerX + offsetX, bottom), new PointF(centerX, bottom), new PointF(centerX - offsetX, bottom), new PointF(x, centerY + offsetY), new PointF(x, centerY), new PointF(x, centerY - offsetY), new PointF(centerX - offsetX, y), new PointF(centerX, y)
            };
        }
        else
        {
            controlPoints = new PointF[12]
            {
        new PointF(centerX - offsetX, y), new PointF(x, centerY - offsetY), new PointF(x, centerY), new PointF(x, centerY + offsetY), new PointF(centerX - offsetX, bottom), new PointF(centerX, bottom), new PointF(centerX + offsetX, bottom), new PointF(right, centerY + offsetY), new PointF(right, centerY), new PointF(right, centerY - offsetY), new PointF(centerX + offsetX, y), new PointF(centerX, y)
            };
        }
        List<PointF> list = new List<PointF>(65)
    {
      GeometryMath.TransformPoint(controlPoints[11], matrix)
    };
        new PolyBezierSegment(controlPoints).AddPoints(list, matrix);
        // The fourth curve ends at controlPoints[11], the point that seeded the list, so the last
        // added point is dropped.
        list.RemoveAt(list.Count - 1);
        // Starting with previous = list[0] compares the last point with the first across the
        // closing edge; walking backwards removes each point that lies close to its kept
        // successor.
        PointF previous = list[0];
        for (int index = list.Count - 1; index > 0; --index)
        {
            PointF point = list[index];
            if (!GeometryMath.AreClose(point, previous))
                previous = point;
            else
                list.RemoveAt(index);
        }
        // When more than one point remains, previous now equals list[1], which is dropped if it
        // lies close to list[0].
        if (list.Count > 1 && GeometryMath.AreClose(list[0], previous))
            list.RemoveAt(1);
        PointF[]? result = points;
        int count = list.Count;
        // Reuses the old array when the length matches, so a Points reference obtained earlier is
        // overwritten in place.
        if (result != null && result.Length == count)
            list.CopyTo(result, 0);
        else
            points = result = list.ToArray();
        PointF current = result[0];
        float lowX = current.X;
        float highX = lowX;
        float lowY = current.Y;
        float highY = lowY;
        isEmpty = count < 3;
        for (int index = 1; index < result.Length; ++index)
        {
            current = result[index];
            float currentX = current.X;
            // The else-if is enough because lowX never exceeds highX.
            if (lowX > currentX)
                lowX = currentX;
            else if (highX < currentX)
                highX = currentX;
            float currentY = current.Y;
            if (lowY > currentY)
                lowY = currentY;
            else if (highY < currentY)
                highY = currentY;
        }
        minX = lowX;
        maxX = highX;
        minY = lowY;
        maxY = highY;
    }
}
