using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace C1.WPF.Maps
{
    /// <summary>
    /// The map control: hosts its layers (tiles layers, <see cref="C1MapCanvas"/> panels) on top of each other and
    /// keeps the zoom and center that they all draw at.
    /// </summary>
    public class C1Maps : ItemsControl
    {
        /// <summary>
        /// The width and height, in pixels, of the whole world at zoom 0.
        /// </summary>
        const double WorldPixelsAtZoom0 = 256.0;

        double _angle;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Maps"/> class.
        /// </summary>
        public C1Maps()
        {
            // Layers lie on top of each other, each over the whole map.
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Grid)));
            ClipToBounds = true;
            // The layers' default templates (Themes/generic.xaml) reach them as styles of the map's resources. The
            // assembly carries no ThemeInfo: the GeoJSON reader's serializer reads this assembly's attributes, and a
            // WPF one there would keep it from running off WPF.
            Resources.MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/017_Maps;component/Themes/generic.xaml", UriKind.Relative) });
            Projection = new MercatorProjection();
        }

        /// <summary>
        /// Fires when <see cref="Zoom"/> changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ZoomChanged;

        /// <summary>
        /// Fires when <see cref="MapCenter"/> changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<Point>> CenterChanged;

        /// <summary>
        /// Identifies the <see cref="Zoom"/> property.
        /// </summary>
        public static readonly DependencyProperty ZoomProperty = DependencyProperty.Register("Zoom", typeof(double), typeof(C1Maps),
            new PropertyMetadata(1.0, (o, e) => ((C1Maps)o).ZoomChanged?.Invoke(o, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue })));

        /// <summary>
        /// Gets or sets the zoom: at zoom z the whole world is 256 * 2^z pixels wide.
        /// </summary>
        public double Zoom
        {
            get { return (double)GetValue(ZoomProperty); }
            set { SetValue(ZoomProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="MapCenter"/> property.
        /// </summary>
        public static readonly DependencyProperty MapCenterProperty = DependencyProperty.Register("MapCenter", typeof(Point), typeof(C1Maps),
            new PropertyMetadata(new Point(), (o, e) => ((C1Maps)o).CenterChanged?.Invoke(o, new PropertyChangedEventArgs<Point> { OldValue = (Point)e.OldValue, NewValue = (Point)e.NewValue })));

        /// <summary>
        /// Gets or sets the longitude (X) and latitude (Y) shown at the middle of the map.
        /// </summary>
        public Point MapCenter
        {
            get { return (Point)GetValue(MapCenterProperty); }
            set { SetValue(MapCenterProperty, value); }
        }

        /// <summary>
        /// Gets the longitude and latitude that the map shows at its middle now.
        /// </summary>
        public Point ActualCenter
        {
            get { return MapCenter; }
        }

        /// <summary>
        /// Gets the width of the map in projected units (the whole world is 1 wide); 0 until the map has a size.
        /// </summary>
        public double ViewportWidth
        {
            get { return ActualWidth / (WorldPixelsAtZoom0 * Math.Pow(2, Zoom)); }
        }

        /// <summary>
        /// Gets or sets the projection from longitude/latitude to the map's unit square.
        /// </summary>
        public IMapProjection Projection { get; set; }

        /// <summary>
        /// Gets or sets the smallest longitude at which elements are shown.
        /// </summary>
        public double MinLong { get; set; } = -180;

        /// <summary>
        /// Gets or sets the largest longitude at which elements are shown.
        /// </summary>
        public double MaxLong { get; set; } = 180;

        /// <summary>
        /// Gets or sets the smallest latitude at which elements are shown.
        /// </summary>
        public double MinLat { get; set; } = -MercatorProjection.MaxLatitude;

        /// <summary>
        /// Gets or sets the largest latitude at which elements are shown.
        /// </summary>
        public double MaxLat { get; set; } = MercatorProjection.MaxLatitude;

        /// <summary>
        /// Gets or sets how the tiles layers cache their tile images.
        /// </summary>
        public ImageCacheMode ImageCacheMode { get; set; }

        /// <summary>
        /// Gets or sets whether the tiles layers draw only the tiles inside the world's bounds, rather than
        /// repeating the world to the left and right.
        /// </summary>
        public bool ProjectTileToBounds { get; set; }

        /// <summary>
        /// Gets or sets the angle, in degrees, by which the rotatable layers are turned.
        /// </summary>
        public double Angle
        {
            get { return _angle; }
            set { UpdateMap(0, value); }
        }

        /// <summary>
        /// Turns every rotatable layer's elements to <paramref name="angle"/> about their middle, over
        /// <paramref name="duration"/> seconds (at once for 0).
        /// </summary>
        public void UpdateMap(double duration, double angle)
        {
            double from = _angle;
            _angle = angle;
            foreach (var item in Items)
            {
                var layer = item as IRotatableMapLayer;
                if (layer == null)
                {
                    continue;
                }
                foreach (var element in layer.GetRotatableElements())
                {
                    var rotate = new RotateTransform(angle);
                    element.RenderTransformOrigin = new Point(0.5, 0.5);
                    element.RenderTransform = rotate;
                    if (duration > 0)
                    {
                        rotate.BeginAnimation(RotateTransform.AngleProperty, new DoubleAnimation(from, angle, TimeSpan.FromSeconds(duration)));
                    }
                }
            }
        }

        /// <summary>
        /// Hands this map to the layers and canvases added to it, and takes it back from those removed.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    SetMap(item, null);
                }
            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    SetMap(item, this);
                }
            }
        }

        static void SetMap(object item, C1Maps map)
        {
            var layer = item as IMapLayer;
            if (layer != null)
            {
                layer.ParentMaps = map;
            }
            var canvas = item as C1MapCanvas;
            if (canvas != null)
            {
                canvas.Map = map;
            }
        }
    }
}
