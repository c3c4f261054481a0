/*
 * Flattens a start point and its segment list into a cached point array and removes near-duplicate
 * neighbours, optionally reversing the order. It then records the bounding box and an even turn
 * count that Count reports. Prepare recomputes when valid is clear or the combined matrix has
 * changed. It returns true exactly when at least three distinct points remain. Flatten toggles the
 * reversed order and forces that recompute; the parameterless Prepare reads the stored points
 * without applying any matrix.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
#nullable enable

internal class PathFigure : IBoundedPath
{
    private PointF startPoint;
    /// <summary>
    /// Clone shares this same list object, so segments added through one figure appear in the
    /// other.
    /// </summary>
    private List<IPointCollector>? segments;
    private Matrix transform;
    private Matrix cachedTransform;
    private PointF[]? points;
    private float minX;
    private float maxX;
    private float minY;
    private float maxY;
    /// <summary>
    /// Even number from the turn analysis in Compute; 0 when fewer than three points remain.
    /// </summary>
    private int turnCount;
    private bool closed;
    private bool reversed;
    /// <summary>
    /// Cleared by Flatten; Prepare recomputes while it is false.
    /// </summary>
    private bool valid;

    internal PathFigure(PointF start)
    {
        transform = Matrix.Identity;
        cachedTransform = Matrix.Identity;
        startPoint = start;
    }

    internal PointF StartPoint
    {
      get  {
        return startPoint;
      }
    }

    internal List<IPointCollector>? Segments
    {
      get  {
        return segments;
      }
      set  {
        segments = value;
      }
    }

    public bool IsClosed
    {
      get  {
        return closed;
      }
      set  {
        closed = value;
      }
    }

    public Matrix Transform
    {
      get  {
        return transform;
      }
      set  {
        transform = value;
      }
    }

    int IBoundedPath.Count
    {
      get  {
        return turnCount;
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
    /// Copies the start point, Transform, and the closed and reversed flags, but not the cached
    /// points; the segment list is the same object as the original's.
    /// </summary>
    public IBoundedPath Clone()
    {
        return new PathFigure(startPoint)
        {
            segments = segments,
            transform = transform,
            closed = closed,
            reversed = reversed
        };
    }

    public void Flatten()
    {
        reversed = !reversed;
        valid = false;
    }

    /// <summary>
    /// Combines Transform with matrix and recomputes only if that product differs from the last one
    /// or the cache is invalid; this comparison is why Transform can change without clearing valid.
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
        return turnCount > 0;
    }

    bool IBoundedPath.Prepare()
    {
        // Compute() does not apply Transform; caching identity means a later Prepare(Matrix) with
        // a non-identity product still recomputes.
        if (!valid || cachedTransform != Matrix.Identity)
        {
            cachedTransform = Matrix.Identity;
            this.Compute();
            valid = true;
        }
        return turnCount > 0;
    }

    private void Compute(Matrix matrix)
    {
        // The start point is transformed like every segment point, so the whole array is in the
        // target space.
        List<PointF> list = new List<PointF>()
    {
      GeometryMath.TransformPoint(startPoint, matrix)
    };
        if (segments != null)
        {
            for (int index = 0; index < segments.Count; ++index)
                segments[index].AddPoints(list, matrix);
        }
        int lastIndex = list.Count - 1;
        PointF previous;
        // For a closed figure, previous starts at list[0], so the last point is compared with the
        // start across the closing edge. For an open figure, the last point is always kept and the
        // loop begins one before it.
        if (closed)
        {
            previous = list[0];
        }
        else
        {
            previous = list[lastIndex];
            --lastIndex;
        }
        for (int index = lastIndex; index > 0; --index)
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
        int count = list.Count;
        bool hasArea = count > 2;
        // A closed figure with area keeps its start point first and reverses the rest, so A,B,C,D
        // becomes A,D,C,B; anything else is reversed whole.
        if (reversed)
        {
            if (closed && hasArea)
                list.Reverse(1, count - 1);
            else
                list.Reverse(0, count);
        }
        PointF[]? result = points;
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
        // One or two points give turnCount 0; with two points the bounds still span both.
        if (!hasArea)
        {
            turnCount = 0;
            if (count == 2)
            {
                current = result[1];
                float secondX = current.X;
                lowX = Math.Min(lowX, secondX);
                highX = Math.Max(highX, secondX);
                float secondY = current.Y;
                lowY = Math.Min(lowY, secondY);
                highY = Math.Max(highY, secondY);
            }
        }
        else
        {
            // angle is the direction of the first edge; each later edge's direction is compared
            // with the previous one, wrapping the difference into [-pi, pi].
            PointF prior = result[1];
            float priorY = prior.Y;
            float angle = (float)Math.Atan2(priorY - current.Y, prior.X - current.X);
            if (lowY > priorY)
                lowY = priorY;
            else if (highY < priorY)
                highY = priorY;
            float priorX = prior.X;
            if (lowX > priorX)
                lowX = priorX;
            else if (highX < priorX)
                highX = priorX;
            int turns = 1;
            float accumulated = 0.0f;
            int direction = 0;
            // For a closed figure, the corner at the start point, between the closing edge and the
            // first edge, is counted first.
            if (closed)
            {
                PointF lastPoint = result[count - 1];
                float closingDelta = angle - (float)Math.Atan2(current.Y - lastPoint.Y, current.X - lastPoint.X);
                if (closingDelta > 3.1415927f)
                    closingDelta -= 6.2831855f;
                else if (closingDelta < -3.1415927f)
                    closingDelta += 6.2831855f;
                if (Math.Abs(closingDelta) >= 0.0001f)
                {
                    direction = closingDelta > 0f ? 1 : -1;
                    accumulated = closingDelta;
                    ++turns;
                }
            }
            for (int index = 2; index < result.Length; ++index)
            {
                current = result[index];
                float currentY = current.Y;
                float nextAngle = (float)Math.Atan2(currentY - prior.Y, current.X - prior.X);
                prior = current;
                if (lowY > currentY)
                    lowY = currentY;
                else if (highY < currentY)
                    highY = currentY;
                float currentX = current.X;
                if (lowX > currentX)
                    lowX = currentX;
                else if (highX < currentX)
                    highX = currentX;
                // A turn below 0.0001 rad is skipped without updating angle, so slight wobbles add
                // into the next comparison.
                float delta = nextAngle - angle;
                if (delta > 3.1415927f)
                    delta -= 6.2831855f;
                else if (delta < -3.1415927f)
                    delta += 6.2831855f;
                else if (Math.Abs(delta) < 0.0001f)
                    continue;
                int sign = delta > 0f ? 1 : -1;
                // A change in turning direction starts a new run and counts a turn; turning the
                // same way by just under pi in total also counts one and resets the run.
                if (sign != direction)
                {
                    direction = sign;
                    accumulated = delta;
                    ++turns;
                }
                else
                {
                    accumulated += delta;
                    if (Math.Abs(accumulated) > 3.1415427f)
                    {
                        direction = 0;
                        accumulated = 0.0f;
                        ++turns;
                    }
                }
                angle = nextAngle;
            }
            // Rounds up to an even number by clearing the low bit of turns + 1. Example: closed
            // points (0,0),(1,0),(1,1),(0,1) give a start corner of pi/2 (turns 2). The next pi/2
            // pushes the run past the limit (turns 3), and the last corner starts a new run (turns
            // 4). 5 with its low bit cleared gives 4.
            turnCount = turns + 1 & 2147483646;
        }
        minX = lowX;
        maxX = highX;
        minY = lowY;
        maxY = highY;
    }

    /// <summary>
    /// Same steps as Compute(Matrix), but startPoint and the segments' points are used
    /// untransformed.
    /// </summary>
    private void Compute()
    {
        List<PointF> list = new List<PointF>()
    {
      startPoint
    };
        if (segments != null)
        {
            for (int index = 0; index < segments.Count; ++index)
                segments[index].AddPoints(list);
        }
        int lastIndex = list.Count - 1;
        PointF previous;
        if (closed)
        {
            previous = list[0];
        }
        else
        {
            previous = list[lastIndex];
            --lastIndex;
        }
        for (int index = lastIndex; index > 0; --index)
        {
            PointF point = list[index];
            if (!GeometryMath.AreClose(point, previous))
                previous = point;
            else
                list.RemoveAt(index);
        }
        if (list.Count > 1 && GeometryMath.AreClose(list[0], previous))
            list.RemoveAt(1);
        int count = list.Count;
        bool hasArea = count > 2;
        if (reversed)
        {
            if (closed && hasArea)
                list.Reverse(1, count - 1);
            else
                list.Reverse(0, count);
        }
        PointF[]? result = points;
        if (result != null && result.Length == count)
            list.CopyTo(result, 0);
        else
            points = result = list.ToArray();
        PointF current = result[0];
        float lowX = current.X;
        float highX = lowX;
        float lowY = current.Y;
        float highY = lowY;
        if (!hasArea)
        {
            turnCount = 0;
            if (count == 2)
            {
                current = result[1];
                float secondX = current.X;
                lowX = Math.Min(lowX, secondX);
                highX = Math.Max(highX, secondX);
                float secondY = current.Y;
                lowY = Math.Min(lowY, secondY);
                highY = Math.Max(highY, secondY);
            }
        }
        else
        {
            PointF prior = result[1];
            float priorY = prior.Y;
            float angle = (float)Math.Atan2(priorY - current.Y, prior.X - current.X);
            if (lowY > priorY)
                lowY = priorY;
            else if (highY < priorY)
                highY = priorY;
            float priorX = prior.X;
            if (lowX > priorX)
                lowX = priorX;
            else if (highX < priorX)
                highX = priorX;
            int turns = 1;
            float accumulated = 0.0f;
            int direction = 0;
            if (closed)
            {
                PointF lastPoint = result[count - 1];
                float closingDelta = angle - (float)Math.Atan2(current.Y - lastPoint.Y, current.X - lastPoint.X);
                if (closingDelta > 3.1415927f)
                    closingDelta -= 6.2831855f;
                else if (closingDelta < -3.1415927f)
                    closingDelta += 6.2831855f;
                if (Math.Abs(closingDelta) >= 0.0001f)
                {
                    direction = closingDelta > 0f ? 1 : -1;
                    accumulated = closingDelta;
                    ++turns;
                }
            }
            for (int index = 2; index < result.Length; ++index)
            {
                current = result[index];
                float currentY = current.Y;
                float nextAngle = (float)Math.Atan2(currentY - prior.Y, current.X - prior.X);
                prior = current;
                if (lowY > currentY)
                    lowY = currentY;
                else if (highY < currentY)
                    highY = currentY;
                float currentX = current.X;
                if (lowX > currentX)
                    lowX = currentX;
                else if (highX < currentX)
                    highX = currentX;
                float delta = nextAngle - angle;
                if (delta > 3.1415927f)
                    delta -= 6.2831855f;
                else if (delta < -3.1415927f)
                    delta += 6.2831855f;
                else if (Math.Abs(delta) < 0.0001f)
                    continue;
                int sign = delta > 0f ? 1 : -1;
                if (sign != direction)
                {
                    direction = sign;
                    accumulated = delta;
                    ++turns;
                }
                else
                {
                    accumulated += delta;
                    if (Math.Abs(accumulated) > 3.1415427f)
                    {
                        direction = 0;
                        accumulated = 0.0f;
                        ++turns;
                    }
                }
                angle = nextAngle;
            }
            turnCount = turns + 1 & 2147483646;
        }
        minX = lowX;
        maxX = highX;
        minY = lowY;
        maxY = highY;
    }
}
