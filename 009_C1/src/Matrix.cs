/*
 * Matrix is a 2D affine transform held in six public floats, with exact value equality and a
 * product operator that composes two transforms into one.
 */
using System;

/// <summary>
/// A 2D affine transform for row vectors: x' = x * M11 + y * M21 + Dx, y' = x * M12 + y * M22 + Dy.
/// <c>a * b</c> applies <c>a</c> first, then <c>b</c>.
/// </summary>
internal struct Matrix : IEquatable<Matrix>
{
    public static readonly Matrix Identity = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);

    public float M11;
    public float M12;
    public float M21;
    public float M22;
    public float Dx;
    public float Dy;

    public Matrix(float m11, float m12, float m21, float m22, float dx, float dy)
    {
        M11 = m11;
        M12 = m12;
        M21 = m21;
        M22 = m22;
        Dx = dx;
        Dy = dy;
    }

    public static Matrix operator *(Matrix a, Matrix b)
    {
        // Row-vector composition: the result's linear part is a's times b's, and its offsets are
        // a's offsets mapped by b's linear part plus b's offsets. Example: a moves by Dx = 5 and b
        // scales by 2, so the product has M11 = 2 and Dx = 10, and x = 1 maps to 1 * 2 + 10 = 12.
        return new Matrix(
            a.M11 * b.M11 + a.M12 * b.M21,
            a.M11 * b.M12 + a.M12 * b.M22,
            a.M21 * b.M11 + a.M22 * b.M21,
            a.M21 * b.M12 + a.M22 * b.M22,
            a.Dx * b.M11 + a.Dy * b.M21 + b.Dx,
            a.Dx * b.M12 + a.Dy * b.M22 + b.Dy);
    }

    public static bool operator ==(Matrix a, Matrix b)
    {
        return a.Equals(b);
    }

    public static bool operator !=(Matrix a, Matrix b)
    {
        return !a.Equals(b);
    }

    public bool Equals(Matrix other)
    {
        // Exact float comparison, so matrices that differ only by rounding are unequal.
        return M11 == other.M11 && M12 == other.M12 && M21 == other.M21 && M22 == other.M22 && Dx == other.Dx && Dy == other.Dy;
    }

    public override bool Equals(object obj)
    {
        return obj is Matrix && Equals((Matrix)obj);
    }

    public override int GetHashCode()
    {
        return M11.GetHashCode() ^ (M12.GetHashCode() << 3) ^ (M21.GetHashCode() << 7) ^ (M22.GetHashCode() << 11) ^ (Dx.GetHashCode() << 15) ^ (Dy.GetHashCode() << 19);
    }
}
