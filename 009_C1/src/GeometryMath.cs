using System;
using System.Drawing;

/// <summary>
/// Point arithmetic of the path figures.
/// </summary>
internal static class GeometryMath
{
    /// <summary>Points closer than this on both axes count as one.</summary>
    private const float Tolerance = 0.0001f;

    public static bool AreClose(PointF a, PointF b)
    {
        return Math.Abs(a.X - b.X) < Tolerance && Math.Abs(a.Y - b.Y) < Tolerance;
    }

    public static PointF TransformPoint(PointF point, Matrix matrix)
    {
        return new PointF(point.X * matrix.M11 + point.Y * matrix.M21 + matrix.Dx, point.X * matrix.M12 + point.Y * matrix.M22 + matrix.Dy);
    }

    /// <summary>The dot product of the vectors from <paramref name="origin"/> to <paramref name="a"/> and to <paramref name="b"/>.</summary>
    public static float DotProduct(PointF origin, PointF a, PointF b)
    {
        return (a.X - origin.X) * (b.X - origin.X) + (a.Y - origin.Y) * (b.Y - origin.Y);
    }

    /// <summary>The cross product of the vectors from <paramref name="origin"/> to <paramref name="a"/> and to <paramref name="b"/>.</summary>
    public static float CrossProduct(PointF origin, PointF a, PointF b)
    {
        return (a.X - origin.X) * (b.Y - origin.Y) - (a.Y - origin.Y) * (b.X - origin.X);
    }

    public static float Length(float dx, float dy)
    {
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }
}
