// Stand-in for the preview engine's double-precision geometry (outside code).
using System;
using System.Drawing;

namespace C1.C1Preview
{
    /// <summary>A point with double coordinates.</summary>
    public struct PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public PointF ToPointF()
        {
            return new PointF((float)X, (float)Y);
        }
    }

    /// <summary>A rectangle with double coordinates.</summary>
    public struct RectangleD
    {
        public static readonly RectangleD Empty = new RectangleD();

        public RectangleD(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Left { get { return X; } }

        public double Top { get { return Y; } }

        public double Right { get { return X + Width; } }

        public double Bottom { get { return Y + Height; } }

        public PointD TopLeft { get { return new PointD(X, Y); } }

        public bool IsEmpty { get { return Width == 0 && Height == 0 && X == 0 && Y == 0; } }

        public static RectangleD FromLTRB(double left, double top, double right, double bottom)
        {
            return new RectangleD(left, top, right - left, bottom - top);
        }

        public void Offset(double dx, double dy)
        {
            X += dx;
            Y += dy;
        }

        public void Offset(PointD offset)
        {
            Offset(offset.X, offset.Y);
        }

        public bool IntersectsWith(RectangleD other)
        {
            return other.X < Right && X < other.Right && other.Y < Bottom && Y < other.Bottom;
        }
    }
}
