// Stand-in for the chart control of the chart core: it holds the series and the renderer, draws the series as lines,
// or, with a 3D renderer, shows the renderer's elements in a 3D view.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Output formats of the chart's image export.
    /// </summary>
    public enum ImageFormat
    {
        Bmp,
        Gif,
        Jpeg,
        Png,
        Tiff,
        Wmp
    }

    /// <summary>
    /// The connection template's element: the series' points joined by lines.
    /// </summary>
    public class Lines : FrameworkElement
    {
    }

    /// <summary>
    /// The chart's series, item names and renderer.
    /// </summary>
    public class ChartData
    {
        private BaseRenderer _renderer;

        internal event EventHandler Changed;

        public ChartData()
        {
            Children = new ObservableCollection<DataSeries>();
            Children.CollectionChanged += OnChildrenChanged;
        }

        public ObservableCollection<DataSeries> Children { get; private set; }

        public string[] ItemNames { get; set; }

        public BaseRenderer Renderer
        {
            get { return _renderer; }
            set { _renderer = value; OnChanged(); }
        }

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
                foreach (DataSeries ds in e.NewItems)
                    ds.Owner = this;
            if (e.OldItems != null)
                foreach (DataSeries ds in e.OldItems)
                    ds.Owner = null;
            OnChanged();
        }

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class C1Chart : FrameworkElement
    {
        private readonly ChartData _data = new ChartData();
        private FrameworkElement _view3D;

        public C1Chart()
        {
            _data.Changed += (s, e) => { Remove3DView(); InvalidateMeasure(); InvalidateVisual(); };
        }

        public ChartData Data
        {
            get { return _data; }
        }

        protected override int VisualChildrenCount
        {
            get { return _view3D == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _view3D;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size size = new Size(double.IsInfinity(availableSize.Width) ? 300 : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? 200 : availableSize.Height);
            if (_view3D == null && _data.Renderer is IRenderer3D)
            {
                _view3D = Build3DView(size);
                if (_view3D != null)
                    AddVisualChild(_view3D);
            }
            if (_view3D != null)
                _view3D.Measure(size);
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (_view3D != null)
                _view3D.Arrange(new Rect(finalSize));
            return finalSize;
        }

        void Remove3DView()
        {
            if (_view3D != null)
                RemoveVisualChild(_view3D);
            _view3D = null;
        }

        /// <summary>
        /// Runs the 3D renderer: the plot box, the data bounds, the axes and the elements, shown turned a little
        /// towards the viewer, with the point labels placed over them.
        /// </summary>
        FrameworkElement Build3DView(Size size)
        {
            var renderer = _data.Renderer;
            var r3d = (IRenderer3D)renderer;
            renderer.Attach(_data);

            Size3D box = r3d.ComputeSize();
            Rect3D bounds = r3d.ComputeBounds(size);
            var cc = new CoordConverter(bounds, box);
            renderer.CoordConverter = cc;
            var axes = new[] {
                new Axis(AxisType.X, bounds.X, bounds.X + bounds.SizeX),
                new Axis(AxisType.Y, bounds.Y, bounds.Y + bounds.SizeY),
                new Axis(AxisType.Z, bounds.Z, bounds.Z + bounds.SizeZ) };
            foreach (Axis axis in axes)
                renderer.ConfigureAxis(axis, 0);

            FrameworkElement3D[] elements = r3d.CreateElements(0);
            if (elements == null)
                return null;

            var models = new Model3DGroup();
            models.Children.Add(new AmbientLight(Color.FromRgb(0x60, 0x60, 0x60)));
            models.Children.Add(new DirectionalLight(Colors.White, new Vector3D(-1, -1, -2)));
            foreach (FrameworkElement3D element in elements)
            {
                Model3D model = element.GetModel();
                if (model != null)
                    models.Children.Add(model);
            }

            Point3D center = new Point3D(0.5 * box.X, 0.5 * box.Y, 0.5 * box.Z);
            var turn = new Transform3DGroup();
            turn.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 1, 0), -25), center));
            turn.Children.Add(new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(1, 0, 0), 15), center));
            models.Transform = turn;

            double width = 1.4 * Math.Max(Math.Max(box.X, box.Y), box.Z);
            var viewport = new Viewport3D
            {
                Camera = new OrthographicCamera(new Point3D(center.X, center.Y, center.Z + 10 * width),
                    new Vector3D(0, 0, -1), new Vector3D(0, 1, 0), width)
            };
            viewport.Children.Add(new ModelVisual3D { Content = models });
            PlotLayout layout = r3d.GetPlotLayout();
            if (layout != null)
                viewport.Margin = layout.Margin;

            var root = new Grid();
            root.Children.Add(viewport);
            var labels = new Canvas();
            // the orthographic front camera: world X and Y scale to the view, Y turned downwards
            double scale = size.Width / width;
            var toView = new Matrix(scale, 0, 0, -scale,
                0.5 * size.Width - center.X * scale, 0.5 * size.Height + center.Y * scale);
            // each point label rides on its element; the renderer places them
            foreach (FrameworkElement3D element in elements)
                if (element.RenderReferenceObject is UIElement)
                    labels.Children.Add((UIElement)element.RenderReferenceObject);
            renderer.ApplyTransform(turn.Value, toView);
            // axis labels along the front bottom edge (X), the front left edge (Y) and the right bottom edge (Z)
            foreach (Axis axis in axes)
                foreach (var label in axis.Labels)
                {
                    Point3D at = axis.AxisType == AxisType.X ? new Point3D(cc.ConvertX(label.Key), 0, box.Z)
                        : axis.AxisType == AxisType.Y ? new Point3D(0, cc.ConvertY(label.Key), box.Z)
                        : new Point3D(box.X, 0, cc.ConvertZ(label.Key));
                    Point3D p3d = turn.Value.Transform(at);
                    Point pt = toView.Transform(new Point(p3d.X, p3d.Y));
                    var text = new TextBlock { Text = label.Value };
                    Canvas.SetLeft(text, pt.X);
                    Canvas.SetTop(text, pt.Y);
                    labels.Children.Add(text);
                }
            root.Children.Add(labels);
            return root;
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Every series with a 2D renderer is drawn here as plain lines, scaled to one shared
            // range that fills the control, with no axes or legend, whatever its renderer; the
            // library's chart draws each series in the form of its chart type and renderer.
            if (_data.Renderer is IRenderer3D || ActualWidth <= 0 || ActualHeight <= 0)
                return;

            // one range for all series, the lines fill the control
            double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
            foreach (IDataSeriesInfo si in _data.Children)
            {
                double[,] v = si.GetValues();
                int n = v == null ? 0 : v.GetLength(1);
                for (int i = 0; i < n; i++)
                {
                    double x = v.GetLength(0) > 1 ? v[1, i] : i, y = v[0, i];
                    if (double.IsNaN(x) || double.IsNaN(y))
                        continue;
                    minX = Math.Min(minX, x); maxX = Math.Max(maxX, x);
                    minY = Math.Min(minY, y); maxY = Math.Max(maxY, y);
                }
            }
            if (minX > maxX)
                return;
            double sx = maxX > minX ? ActualWidth / (maxX - minX) : 0;
            double sy = maxY > minY ? ActualHeight / (maxY - minY) : 0;

            var plotter = new Plotter();
            foreach (DataSeries ds in _data.Children)
            {
                double[,] v = ((IDataSeriesInfo)ds).GetValues();
                if (v == null || ds.Visibility != Visibility.Visible)
                    continue;
                if (ds.ActualConnectionStyle == null)
                    ds.ActualConnectionStyle = plotter.GetCurrentStyle();
                var pen = new Pen(ds.ActualConnectionStyle.Stroke, ds.ConnectionStrokeThickness);
                Point? last = null;
                for (int i = 0; i < v.GetLength(1); i++)
                {
                    double x = v.GetLength(0) > 1 ? v[1, i] : i, y = v[0, i];
                    if (double.IsNaN(x) || double.IsNaN(y))
                    {
                        if (ds.Display == SeriesDisplay.ShowNaNGap)
                            last = null;
                        continue;
                    }
                    var p = new Point((x - minX) * sx, ActualHeight - (y - minY) * sy);
                    if (last != null)
                        dc.DrawLine(pen, last.Value, p);
                    last = p;
                }
            }
        }
    }
}
