/*
 * Holds one line segment, with width 1 and colour black by default, and tests whether another
 * segment lies along it. HitTest first compares the two directions as change in X per change in Y.
 * It then requires both endpoints of the other segment to lie inside this segment's bounding box,
 * widened by the tolerance.
 */
using System;
using System.Drawing;

internal class LineElement
{
	private PointF startPoint;

	private PointF endPoint;

	private float width;

	private Color color;

	internal Report owner;

	public PointF StartPoint
	{
		get
		{
			return startPoint;
		}
		set
		{
			startPoint = value;
		}
	}

	public PointF EndPoint
	{
		get
		{
			return endPoint;
		}
		set
		{
			endPoint = value;
		}
	}

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}

	public Color Color
	{
		get
		{
			return color;
		}
		set
		{
			color = value;
		}
	}

	/// <summary>
	/// This is exact float equality, so ends that differ by 0.001 in Y do not count as horizontal.
	/// </summary>
	public bool IsHorizontal => startPoint.Y == endPoint.Y;

	public bool IsVertical => startPoint.X == endPoint.X;

	internal LineElement()
	{
		width = 1f;
		color = Color.Black;
	}

	public bool HitTest(PointF start, PointF end, float tolerance)
	{
		return HitTest(start.X, start.Y, end.X, end.Y, tolerance);
	}

	public bool HitTest(float x1, float y1, float x2, float y2, float tolerance)
	{
		// Slopes are compared as dx/dy; for horizontal lines that is a division by zero and gives
		// an infinity or NaN, and NaN fails the comparison, so two horizontal lines are matched directly.
		if ((IsHorizontal && y1 == y2) || Math.Abs((startPoint.X - endPoint.X) / (startPoint.Y - endPoint.Y) - (x2 - x1) / (y2 - y1)) <= tolerance / 10f)
		{
			// This is reached when the slopes differ by at most a tenth of the tolerance, for
			// example 0.05 for a tolerance of 0.5. The box is widened by the full tolerance on
			// every side.
			float maxX = Math.Max(startPoint.X, endPoint.X) + tolerance;
			float minX = Math.Min(startPoint.X, endPoint.X) - tolerance;
			float maxY = Math.Max(startPoint.Y, endPoint.Y) + tolerance;
			float minY = Math.Min(startPoint.Y, endPoint.Y) - tolerance;
			// Both endpoints must fall inside the widened box, so a segment that overhangs either
			// end by more than the tolerance fails.
			if (maxX >= x1 && maxX >= x2 && x1 >= minX && x2 >= minX && maxY >= y1 && maxY >= y2 && y1 >= minY && y2 >= minY)
			{
				return true;
			}
		}
		return false;
	}

	public bool IntersectsRect(RectangleF rect, float tolerance)
	{
		return IntersectsRect(rect.X, rect.Y, rect.Width, rect.Height, tolerance);
	}

	public bool IntersectsRect(float x, float y, float rectWidth, float rectHeight, float tolerance)
	{
		return false;
	}

	public override string ToString()
	{
		return base.ToString() + string.Format("XL line [{0},{1}] to [{2},{3}]", startPoint.X, startPoint.Y, endPoint.X, endPoint.Y);
	}
}
