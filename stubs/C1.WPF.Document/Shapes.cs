// Stand-in for the document engine's shapes (C1.WPF.Document): the shape a shape field draws, with the settings
// each kind has. They hold the settings; they draw nothing.
using System;
using System.ComponentModel;

namespace C1.WPF.Document
{
    /// <summary>Kinds of shapes.</summary>
    public enum ShapeType { Rectangle, Ellipse, Line, Arc, Pie, Polygon, IsoscelesTriangle, RightTriangle }

    /// <summary>Direction of a line across its box.</summary>
    public enum LineSlantEnum { NoSlant, Up, Down }

    /// <summary>Base of the shapes.</summary>
    public abstract class ShapeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets the kind of the shape.</summary>
        public abstract ShapeType ShapeType { get; }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Creates a shape of a kind.</summary>
        public static ShapeBase CreateShape(ShapeType type)
        {
            switch (type)
            {
                case ShapeType.Ellipse: return new EllipseShape();
                case ShapeType.Line: return new LineShape();
                case ShapeType.Arc: return new ArcShape();
                case ShapeType.Pie: return new PieShape();
                case ShapeType.Polygon: return new PolygonShape();
                case ShapeType.IsoscelesTriangle: return new IsoscelesTriangleShape();
                case ShapeType.RightTriangle: return new RightTriangleShape();
                default: return new RectangleShape();
            }
        }

        public ShapeBase Clone()
        {
            ShapeBase copy = (ShapeBase)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }

        /// <summary>Copies the settings of a shape of the same kind.</summary>
        public virtual void AssignFrom(ShapeBase source)
        {
        }
    }

    public class RectangleShape : ShapeBase { public override ShapeType ShapeType { get { return ShapeType.Rectangle; } } }
    public class EllipseShape : ShapeBase { public override ShapeType ShapeType { get { return ShapeType.Ellipse; } } }
    public class PolygonShape : ShapeBase { public override ShapeType ShapeType { get { return ShapeType.Polygon; } } }
    public class IsoscelesTriangleShape : ShapeBase { public override ShapeType ShapeType { get { return ShapeType.IsoscelesTriangle; } } }
    public class RightTriangleShape : ShapeBase { public override ShapeType ShapeType { get { return ShapeType.RightTriangle; } } }

    public class LineShape : ShapeBase
    {
        private LineSlantEnum _slant;

        public override ShapeType ShapeType { get { return ShapeType.Line; } }

        public LineSlantEnum LineSlant
        {
            get { return _slant; }
            set { _slant = value; OnPropertyChanged("LineSlant"); }
        }

        public override void AssignFrom(ShapeBase source)
        {
            _slant = ((LineShape)source)._slant;
        }
    }

    public class ArcShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.Arc; } }
        public float StartAngle { get; set; }
        public float SweepAngle { get; set; } = 90;
        public bool Closed { get; set; }

        public override void AssignFrom(ShapeBase source)
        {
            ArcShape a = (ArcShape)source;
            StartAngle = a.StartAngle;
            SweepAngle = a.SweepAngle;
            Closed = a.Closed;
        }
    }

    public class PieShape : ShapeBase
    {
        public override ShapeType ShapeType { get { return ShapeType.Pie; } }
        public float StartAngle { get; set; }
        public float SweepAngle { get; set; } = 90;

        public override void AssignFrom(ShapeBase source)
        {
            PieShape p = (PieShape)source;
            StartAngle = p.StartAngle;
            SweepAngle = p.SweepAngle;
        }
    }
}
