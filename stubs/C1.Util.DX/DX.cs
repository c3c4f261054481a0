// Stand-in for the DirectX wrapper library's common types (C1.Util.DX): COM object base, memory helpers and the
// geometry/colour structs that the bitmap (041) and the viewer thumbnails (014) call. Windows imaging and Direct2D are
// platform APIs that do not exist here; these are plain managed replacements holding only the called members.
using System;
using System.Runtime.InteropServices;

namespace C1.Util.DX
{
    /// <summary>Base of every wrapped native object.</summary>
    public class ComObject : IDisposable
    {
        public bool IsDisposed { get; private set; }

        public virtual void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>Memory and disposal helpers.</summary>
    public static class DXUtil
    {
        /// <summary>Disposes the object, if any, and clears the reference.</summary>
        public static void Dispose<T>(ref T obj) where T : class, IDisposable
        {
            if (obj != null)
            {
                obj.Dispose();
                obj = null;
            }
        }

        /// <summary>Copies count bytes from src to dst.</summary>
        public static unsafe void CopyMemory(IntPtr dst, IntPtr src, int count)
        {
            Buffer.MemoryCopy((void*)src, (void*)dst, count, count);
        }
    }

    /// <summary>Result of a native call.</summary>
    public struct Result
    {
        public Result(int code) { Code = code; }
        public int Code { get; }
        public bool Success { get { return Code >= 0; } }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Size2L
    {
        public int Width;
        public int Height;
        public Size2L(int width, int height) { Width = width; Height = height; }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Point2L
    {
        public int X;
        public int Y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Point2F
    {
        public float X;
        public float Y;
        public Point2F(float x, float y) { X = x; Y = y; }

        public float DistanceSquared(Point2F p)
        {
            float dx = p.X - X, dy = p.Y - Y;
            return dx * dx + dy * dy;
        }
    }

    /// <summary>Integer rectangle by its edges.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RectL
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RectL(int width, int height) { Left = 0; Top = 0; Right = width; Bottom = height; }
        public RectL(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }

        public int Width { get { return Right - Left; } }
        public int Height { get { return Bottom - Top; } }
        public bool HasSpace { get { return Right > Left && Bottom > Top; } }
    }

    /// <summary>Float rectangle by position and size.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RectF
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public RectF(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }

        public float Left { get { return X; } }
        public float Top { get { return Y; } }
        public float Right { get { return X + Width; } }
        public float Bottom { get { return Y + Height; } }
        public bool HasSpace { get { return Width > 0 && Height > 0; } }
        public Point2F Center { get { return new Point2F(X + Width / 2, Y + Height / 2); } }

        public void Offset(float dx, float dy) { X += dx; Y += dy; }

        public void Inflate(float dx, float dy) { X -= dx; Y -= dy; Width += 2 * dx; Height += 2 * dy; }

        public void Scale(float factor) { X *= factor; Y *= factor; Width *= factor; Height *= factor; }

        /// <summary>Intersects this rectangle with r, without normalizing; an empty result has no space.</summary>
        public void IntersectFast(ref RectF r)
        {
            float left = Math.Max(X, r.X), top = Math.Max(Y, r.Y);
            float right = Math.Min(Right, r.Right), bottom = Math.Min(Bottom, r.Bottom);
            X = left;
            Y = top;
            Width = right - left;
            Height = bottom - top;
        }
    }

    /// <summary>Colour with float components.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColorF
    {
        public float R, G, B, A;

        public ColorF(System.Windows.Media.Color c)
        {
            R = c.R / 255f; G = c.G / 255f; B = c.B / 255f; A = c.A / 255f;
        }
    }

    /// <summary>2D affine matrix.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Matrix3x2
    {
        public float M11, M12, M21, M22, M31, M32;

        public static Matrix3x2 Identity { get { return new Matrix3x2 { M11 = 1, M22 = 1 }; } }

        public static Matrix3x2 Scale(float s) { return new Matrix3x2 { M11 = s, M22 = s }; }

        public static Matrix3x2 Translation(float x, float y) { return new Matrix3x2 { M11 = 1, M22 = 1, M31 = x, M32 = y }; }

        /// <summary>Rotation by an angle in degrees, clockwise on screen.</summary>
        public static Matrix3x2 Rotation(float degrees)
        {
            double a = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(a), s = (float)Math.Sin(a);
            return new Matrix3x2 { M11 = c, M12 = s, M21 = -s, M22 = c };
        }

        public static Matrix3x2 Multiply(ref Matrix3x2 a, ref Matrix3x2 b)
        {
            return new Matrix3x2
            {
                M11 = a.M11 * b.M11 + a.M12 * b.M21,
                M12 = a.M11 * b.M12 + a.M12 * b.M22,
                M21 = a.M21 * b.M11 + a.M22 * b.M21,
                M22 = a.M21 * b.M12 + a.M22 * b.M22,
                M31 = a.M31 * b.M11 + a.M32 * b.M21 + b.M31,
                M32 = a.M31 * b.M12 + a.M32 * b.M22 + b.M32,
            };
        }
    }
}

namespace C1.Util.DX.DXGI
{
    public enum Format
    {
        Unknown = 0,
        R8G8B8A8_UNorm = 28,
        B8G8R8A8_UNorm = 87,
        B8G8R8X8_UNorm = 88,
        A8_UNorm = 65,
    }
}
