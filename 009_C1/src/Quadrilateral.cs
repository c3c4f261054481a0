/*
 * Holds the four corners of a four-sided shape, built from four points in the order bottom-left,
 * top-left, top-right, bottom-right, or from a RectangleF. It can be moved or scaled in place,
 * copied to a translated shape, reduced to its axis-aligned bounds, and compared corner by corner.
 */
using System;
using System.Drawing;

internal struct Quadrilateral : IEquatable<Quadrilateral>
{
	public PointF BottomLeft;

	public PointF TopLeft;

	public PointF TopRight;

	public PointF BottomRight;

	public Quadrilateral(PointF aPoint1, PointF aPoint2, PointF aPoint3, PointF aPoint4)
	{
		BottomLeft = aPoint1;
		TopLeft = aPoint2;
		TopRight = aPoint3;
		BottomRight = aPoint4;
	}

	/// <summary>
	/// With RectangleF, Bottom is Y plus Height, so the bottom corners get the larger Y.
	/// </summary>
	public Quadrilateral(RectangleF aRect)
	{
		BottomLeft = new PointF(aRect.Left, aRect.Bottom);
		TopLeft = new PointF(aRect.Left, aRect.Top);
		TopRight = new PointF(aRect.Right, aRect.Top);
		BottomRight = new PointF(aRect.Right, aRect.Bottom);
	}

	/// <summary>
	/// Changes this value in place; because this is a struct, calling it on a copy leaves the
	/// original unchanged.
	/// </summary>
	public void Shift(float aOffsetX, float aOffsetY)
	{
		BottomLeft.X += aOffsetX;
		BottomLeft.Y += aOffsetY;
		TopLeft.X += aOffsetX;
		TopLeft.Y += aOffsetY;
		TopRight.X += aOffsetX;
		TopRight.Y += aOffsetY;
		BottomRight.X += aOffsetX;
		BottomRight.Y += aOffsetY;
	}

	/// <summary>
	/// Scales about the point (0, 0), X by the first factor and Y by the second, so (2, 3) with
	/// factors 2 and 0.5 becomes (4, 1.5).
	/// </summary>
	public void Scale(float aFactor1, float aFactor2)
	{
		BottomLeft = new PointF(BottomLeft.X * aFactor1, BottomLeft.Y * aFactor2);
		TopLeft = new PointF(TopLeft.X * aFactor1, TopLeft.Y * aFactor2);
		TopRight = new PointF(TopRight.X * aFactor1, TopRight.Y * aFactor2);
		BottomRight = new PointF(BottomRight.X * aFactor1, BottomRight.Y * aFactor2);
	}

	/// <summary>
	/// Axis-aligned box around all four corners: for (0,0), (2,-1), (3,4) and (1,5) it is left 0,
	/// top -1, width 3, height 6.
	/// </summary>
	public RectangleF Bounds()
	{
		float left = Math.Min(Math.Min(Math.Min(BottomLeft.X, TopLeft.X), TopRight.X), BottomRight.X);
		float top = Math.Min(Math.Min(Math.Min(BottomLeft.Y, TopLeft.Y), TopRight.Y), BottomRight.Y);
		float right = Math.Max(Math.Max(Math.Max(BottomLeft.X, TopLeft.X), TopRight.X), BottomRight.X);
		float bottom = Math.Max(Math.Max(Math.Max(BottomLeft.Y, TopLeft.Y), TopRight.Y), BottomRight.Y);
		return new RectangleF(left, top, right - left, bottom - top);
	}

	public override string ToString()
	{
		return "{BL=" + BottomLeft.ToString() + ",TL=" + TopLeft.ToString() + ",TR=" + TopRight.ToString() + ",BR=" + BottomRight.ToString() + "}";
	}

	public override bool Equals(object obj)
	{
		if (!(obj is Quadrilateral))
		{
			return false;
		}
		return Equals((Quadrilateral)obj);
	}

	public override int GetHashCode()
	{
		return BottomLeft.GetHashCode() & TopLeft.GetHashCode() ^ TopRight.GetHashCode() ^ BottomRight.GetHashCode();
	}

	/// <summary>
	/// Exact float comparison of each corner against the same corner of the other shape.
	/// </summary>
	public bool Equals(Quadrilateral aOther)
	{
		if (BottomLeft == aOther.BottomLeft && TopLeft == aOther.TopLeft && TopRight == aOther.TopRight)
		{
			return BottomRight == aOther.BottomRight;
		}
		return false;
	}

	/// <summary>
	/// Returns a moved copy and leaves aQuad as it was, unlike Shift.
	/// </summary>
	public static Quadrilateral Translated(Quadrilateral aQuad, float distanceX, float distanceY)
	{
		PointF bottomLeft = new PointF(aQuad.BottomLeft.X + distanceX, aQuad.BottomLeft.Y + distanceY);
		PointF topLeft = new PointF(aQuad.TopLeft.X + distanceX, aQuad.TopLeft.Y + distanceY);
		PointF topRight = new PointF(aQuad.TopRight.X + distanceX, aQuad.TopRight.Y + distanceY);
		PointF bottomRight = new PointF(aQuad.BottomRight.X + distanceX, aQuad.BottomRight.Y + distanceY);
		return new Quadrilateral(bottomLeft, topLeft, topRight, bottomRight);
	}

	public static implicit operator Quadrilateral(RectangleF rect)
	{
		return new Quadrilateral(rect);
	}

	public static bool operator ==(Quadrilateral v1, Quadrilateral v2)
	{
		return v1.Equals(v2);
	}

	public static bool operator !=(Quadrilateral v1, Quadrilateral v2)
	{
		return !v1.Equals(v2);
	}
}
