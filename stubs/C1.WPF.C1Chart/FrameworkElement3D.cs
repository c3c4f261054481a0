// Stand-in for the chart core's 3D plot elements: the element base, the bar symbol and the bar shape, and the 3D renderer contract.
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// What the chart asks of a 3D renderer.
    /// </summary>
    internal interface IRenderer3D
    {
        Rect3D ComputeBounds(Size range);
        FrameworkElement3D[] CreateElements(double dataOffset);
        Size3D ComputeSize();
        PlotLayout GetPlotLayout();
    }

    /// <summary>
    /// Space a renderer asks for around the plot.
    /// </summary>
    public class PlotLayout
    {
        public Thickness Margin { get; set; }
    }

    /// <summary>
    /// A plot element that takes its place from the render context.
    /// </summary>
    internal interface IPlotElement
    {
        void Render(RenderContext rc);
    }

    public enum PlotStyle
    {
        Point
    }

    /// <summary>
    /// Size factors of a bar's cross-section at its bottom and at its top.
    /// </summary>
    internal struct BarPosition
    {
        internal double Bottom;
        internal double Top;

        internal BarPosition(double bottom, double top)
        {
            Bottom = bottom;
            Top = top;
        }
    }

    /// <summary>
    /// A box given by its corner and size.
    /// </summary>
    public class BarShape3D
    {
        internal Point3D _loc;
        internal Size3D _sz;

        public double EdgeSmoothing { get; set; }
        public PlotStyle Style { get; set; }

        internal MeshGeometry3D CreateMesh()
        {
            return Bar3D.CreateBoxMesh(new Rect3D(_loc, _sz), 1, 1, false);
        }
    }

    /// <summary>
    /// A 3D plot element: it keeps the bounds that rendering gave it and builds its model from them.
    /// </summary>
    public class FrameworkElement3D : FrameworkElement, IPlotElement
    {
        private readonly BarShape3D _shape;

        internal BarPosition _blend = new BarPosition(1, 1);
        internal bool _inverted;

        public FrameworkElement3D()
        {
        }

        public FrameworkElement3D(BarShape3D shape)
        {
            _shape = shape;
        }

        public Material Material { get; set; }
        public Brush Fill { get; set; }
        public DataPoint DataPoint { get; set; }
        public object RenderReferenceObject { get; set; }
        internal Rect3D Bounds { get; private set; } = Rect3D.Empty;

        void IPlotElement.Render(RenderContext rc)
        {
            Bounds = rc.Bounds;
            var renderer = rc.Renderer as BaseRenderer;
            _inverted = renderer != null && renderer.Inverted;
        }

        internal void SetBlendColor(ShapeStyle style)
        {
            if (style == null)
                return;
            Fill = style.Fill;
            Material = new DiffuseMaterial(style.Fill);
        }

        /// <summary>
        /// The material to draw with: the element's own, else a plain one of its fill.
        /// </summary>
        internal Material ActualMaterial
        {
            get { return Material ?? new DiffuseMaterial(Fill ?? Brushes.Gray); }
        }

        protected virtual GeometryModel3D CreateModel()
        {
            if (_shape == null)
                return null;
            return new GeometryModel3D(_shape.CreateMesh(), ActualMaterial) { BackMaterial = ActualMaterial };
        }

        protected virtual Transform3D TransformCenter(double x, double y, double z)
        {
            return new TranslateTransform3D(x, y, z);
        }

        protected virtual Transform3D TransformCenterBack(double x, double y, double z)
        {
            return new TranslateTransform3D(x, y, z);
        }

        /// <summary>
        /// The element's model, built from the bounds it was rendered into.
        /// </summary>
        internal Model3D GetModel()
        {
            return CreateModel();
        }
    }

    /// <summary>
    /// The bar symbol: a box filling the bounds it was rendered into, narrowed at the bottom and top by its size factors.
    /// </summary>
    public class Bar3D : FrameworkElement3D
    {
        protected override GeometryModel3D CreateModel()
        {
            if (Bounds.IsEmpty)
                return null;
            var mesh = CreateBoxMesh(Bounds, _blend.Bottom, _blend.Top, _inverted);
            return new GeometryModel3D(mesh, ActualMaterial) { BackMaterial = ActualMaterial };
        }

        /// <summary>
        /// A box (a frustum when the factors differ) along Y, or along X when <paramref name="alongX"/>; the
        /// cross-section at the start is scaled by <paramref name="bottom"/>, at the end by <paramref name="top"/>.
        /// </summary>
        internal static MeshGeometry3D CreateBoxMesh(Rect3D b, double bottom, double top, bool alongX)
        {
            var mesh = new MeshGeometry3D();
            double cx = b.X + 0.5 * b.SizeX, cy = b.Y + 0.5 * b.SizeY, cz = b.Z + 0.5 * b.SizeZ;
            var corners = new Point3D[8];
            for (int i = 0; i < 8; i++)
            {
                bool end = (i & 4) != 0;
                double f = end ? top : bottom;
                double u = (i & 1) != 0 ? 0.5 : -0.5, w = (i & 2) != 0 ? 0.5 : -0.5;
                if (alongX)
                    corners[i] = new Point3D(end ? b.X + b.SizeX : b.X, cy + u * b.SizeY * f, cz + w * b.SizeZ * f);
                else
                    corners[i] = new Point3D(cx + u * b.SizeX * f, end ? b.Y + b.SizeY : b.Y, cz + w * b.SizeZ * f);
            }
            // the six faces as corner quads
            int[,] faces = { { 0, 1, 3, 2 }, { 4, 6, 7, 5 }, { 0, 4, 5, 1 }, { 2, 3, 7, 6 }, { 0, 2, 6, 4 }, { 1, 5, 7, 3 } };
            for (int f = 0; f < 6; f++)
            {
                int start = mesh.Positions.Count;
                for (int k = 0; k < 4; k++)
                    mesh.Positions.Add(corners[faces[f, k]]);
                mesh.TriangleIndices.Add(start);
                mesh.TriangleIndices.Add(start + 1);
                mesh.TriangleIndices.Add(start + 2);
                mesh.TriangleIndices.Add(start);
                mesh.TriangleIndices.Add(start + 2);
                mesh.TriangleIndices.Add(start + 3);
            }
            return mesh;
        }
    }

    /// <summary>
    /// Sizes of symbols and elements as the renderers need them.
    /// </summary>
    internal static class VisualHelper
    {
        /// <summary>
        /// The size of a symbol template's element; a 3D element fills the unit its bounds give it.
        /// </summary>
        internal static Size GetSymbolSize(bool isPie, object symbol)
        {
            var template = symbol as DataTemplate;
            var element = template != null ? template.LoadContent() as FrameworkElement : symbol as FrameworkElement;
            if (element == null)
                return new Size(0, 0);
            if (element is FrameworkElement3D)
                return new Size(1, 1);
            return GetElementSize(element);
        }

        internal static Size GetElementSize(UIElement element)
        {
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            return element.DesiredSize;
        }
    }
}
