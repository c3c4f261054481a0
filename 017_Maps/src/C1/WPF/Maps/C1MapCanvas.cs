using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Maps
{
    /// <summary>
    /// Extends 
    /// the <see cref="Panel" /> to display child elements in specific locations on a geographic map when placed 
    /// inside a C1Map instance.
    /// </summary>
    public class C1MapCanvas : Panel
    {
        private C1Maps _map;

        /// <summary>
        /// For internal use only.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Please use the GetLongLat method instead.")]
        public static Point GetLatLong(DependencyObject element)
        {
            return GetLongLat(element);
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Please use the SetLongLat method instead.")]
        public static void SetLatLong(DependencyObject element, Point value)
        {
            SetLongLat(element, value);
        }

        /// <summary>
        /// For internal use only.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [Obsolete("Please use the LongLat property instead.")]
        public static readonly DependencyProperty LatLongProperty = DependencyProperty.RegisterAttached("LatLong", typeof(Point),
            typeof(C1MapCanvas), new PropertyMetadata(new PropertyChangedCallback(OnLatLongPropertyChanged)));

        /// <summary>
        /// The obsolete property forwards every change to LongLat, so older markup still positions
        /// elements through the current property.
        /// </summary>
        private static void OnLatLongPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SetLongLat(o, (Point)e.NewValue);
        }

        /// <summary>
        /// Gets the <see cref="Point"/> object containing the longitude and latitude of the specified element. 
        /// </summary>
        /// <param name="element">The element to retrieve the longitude and latitude from.</param>
        /// <returns>The <see cref="Point"/> object containing the longitude and latitude.</returns>
        public static Point GetLongLat(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Point)element.GetValue(LongLatProperty);
        }

        /// <summary>
        /// Sets the longitude and latitude of the specified element.
        /// </summary>
        /// <param name="element">The element to store the longitude and latitude.</param>
        /// <param name="value">The <see cref="Point"/> object containing the longitude and latitude value to store.</param>
        public static void SetLongLat(DependencyObject element, Point value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(LongLatProperty, value);
        }

        /// <summary>
        /// Identifies the C1MapCanvas.LongLat dependency property.
        /// </summary>
        public static readonly DependencyProperty LongLatProperty = DependencyProperty.RegisterAttached("LongLat", typeof(Point),
            typeof(C1MapCanvas), new PropertyMetadata(new PropertyChangedCallback(OnLongLatPropertyChanged)));

        private static void OnLongLatPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = o as FrameworkElement;
            if (element != null)
            {
                C1MapCanvas panel = VisualTreeHelper.GetParent(element) as C1MapCanvas;
                // A real change on a direct child of the panel triggers a new measure pass, which
                // brings an arrange pass with it.
                if (panel != null && !object.Equals(e.OldValue, e.NewValue))
                {
                    panel.InvalidateMeasure();
                }
            }

            // This also covers elements hosted in a ContentPresenter inside the panel, which the
            // direct-parent check above does not reach.
            ClearLongLatCache(o, (Point)e.OldValue);
        }

        internal C1Maps Map
        {
            get
            {
                return _map;
            }

            set
            {
                // Handlers are detached from the previous map first, so a replaced map no longer
                // drives this panel's layout and does not keep it alive through its events.
                if (_map != null)
                {
                    _map.ZoomChanged -= new EventHandler<PropertyChangedEventArgs<double>>(OnMapZoomChanged);
                    _map.CenterChanged -= new EventHandler<PropertyChangedEventArgs<Point>>(OnMapCenterChanged);
                    _map.Loaded -= new RoutedEventHandler(OnMapLoaded);
                    _map.SizeChanged -= new SizeChangedEventHandler(OnMapSizeChanged);
                }
                _map = value;
                if (_map != null)
                {
                    _map.ZoomChanged += new EventHandler<PropertyChangedEventArgs<double>>(OnMapZoomChanged);
                    _map.CenterChanged += new EventHandler<PropertyChangedEventArgs<Point>>(OnMapCenterChanged);
                    _map.Loaded += new RoutedEventHandler(OnMapLoaded);
                    _map.SizeChanged += new SizeChangedEventHandler(OnMapSizeChanged);
                    // Positions depend on the map's zoom, center and size, so a new map needs a
                    // fresh arrange pass right away.
                    this.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Map size, load, center and zoom all change the pixel mapping in ArrangeOverride, and
        /// none of them changes children's sizes, so an arrange pass is enough.
        /// </summary>
        private void OnMapSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InvalidateArrange();
        }

        private void OnMapLoaded(object sender, RoutedEventArgs e)
        {
            this.InvalidateArrange();
        }

        private void OnMapCenterChanged(object sender, PropertyChangedEventArgs<Point> e)
        {
            this.InvalidateArrange();
        }

        private void OnMapZoomChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            this.InvalidateArrange();
        }

        private static void ClearLongLatCache(DependencyObject o, Point oldValue)
        {
            ClearContentCache(o);
        }

        private static void ClearPinpointCache(DependencyObject o, Point oldValue)
        {
            ClearContentCache(o);
        }

        /// <summary>
        /// Only the layout of a panel two levels up, through a ContentPresenter, is invalidated.
        /// Nothing is actually cached here.
        /// </summary>
        private static void ClearContentCache(DependencyObject o)
        {
            ContentPresenter presenter = VisualTreeHelper.GetParent(o) as ContentPresenter;
            if (presenter != null)
            {
                C1MapCanvas panel = VisualTreeHelper.GetParent(presenter) as C1MapCanvas;
                if (panel != null)
                {
                    panel.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of layout. Classes can override this method
        /// to define their own Measure pass behavior.
        /// </summary>
        /// <param name="availableSize">
        /// The available size that was given by the parent.
        /// </param>
        /// <returns>
        /// The C1MapCanvas returns a <see cref="Size"/> with zero width and height.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement childUIElement in this.Children)
            {
                if (childUIElement != null)
                {
                    // Children are measured with infinite space so each reports its natural size,
                    // which is then used as-is in the arrange pass.
                    childUIElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                }
            }

            // The panel asks for no space of its own; children are positioned against the map's
            // size, not the panel's.
            return new Size(0.0, 0.0);

        }

        /// <summary>
        /// Provides the behavior for the Arrange pass of layout. Classes can override this
        /// method to define their own Arrange pass behavior.
        /// </summary>
        /// <param name="finalSize">
        /// The final area within the parent that this object should use to arrange itself and its children.
        /// </param>
        /// <returns>
        /// Returns a Size that represents the arranged size of the C1MapCanvas.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // A zero viewport width would make the factor below divide by zero, so layout is
            // skipped until the map has a viewport.
            if (_map == null || _map.ViewportWidth == 0.0)
            {
                return finalSize;
            }

            // Scale from projected map units to screen pixels: a map 800 pixels wide showing a
            // viewport 0.5 units wide gives a factor of 1600.
            double factor = _map.ActualWidth / _map.ViewportWidth;
            Point projectedCenter = _map.Projection.Project(_map.MapCenter);
            // The offset puts the projected map center at the middle of the map control. With
            // width 800, center X 0.25 and factor 1600, the offset X is 400 - 400 = 0.
            double mapOffsetX = _map.ActualWidth / 2 - projectedCenter.X * factor;
            double mapOffsetY = _map.ActualHeight / 2 - projectedCenter.Y * factor;

            foreach (UIElement childUIElement in this.Children)
            {
                if (childUIElement != null)
                {
                    Point longLat = GetValueFromElementOrContent(childUIElement, C1MapCanvas.LongLatProperty);
                    Point pinpoint = GetValueFromElementOrContent(childUIElement, C1MapCanvas.PinpointProperty);
                    Point p = _map.Projection.Project(longLat);

                    // A projection can return NaN for points it cannot map. Pinning them to a
                    // large negative value keeps Arrange away from NaN and places them far off
                    // screen.
                    if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                    {
                        // these are infinite coordinates, use them explicitely:
                        p.X = p.Y = -32000;
                    }

                    // The bounds test uses the raw longitude/latitude, not the projected point.
                    // Children outside the map's min/max range are placed far off screen and stay
                    // in Children, so they show again once their position is back in range.
                    if (longLat.X >= _map.MinLong && longLat.X <= _map.MaxLong && longLat.Y >= _map.MinLat && longLat.Y <= _map.MaxLat)
                    {
                        // Subtracting the pinpoint moves the element so that its pinpoint, not its
                        // top-left corner, sits on the geographic position. Each child gets its
                        // desired size from the measure pass.
                        childUIElement.Arrange(new Rect(
                            p.X * factor + mapOffsetX - pinpoint.X,
                            p.Y * factor + mapOffsetY - pinpoint.Y,
                            childUIElement.DesiredSize.Width,
                            childUIElement.DesiredSize.Height));

                    }
                    else
                    {
                        childUIElement.Arrange(new Rect(-32000, -32000,
                            childUIElement.DesiredSize.Width,
                            childUIElement.DesiredSize.Height));
                    }
                }
            }

            return finalSize;
        }

        private static Point GetValueFromElementOrContent(UIElement element, DependencyProperty prop)
        {
            // A value set directly on the child wins. Otherwise, for generated item containers,
            // the value is read from the presenter's first visual child, where item templates set
            // it.
            if (element.ReadLocalValue(prop) != DependencyProperty.UnsetValue)
            {
                return (Point)element.GetValue(prop);
            }

            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null && VisualTreeHelper.GetChildrenCount(presenter) > 0)
            {
                return (Point)VisualTreeHelper.GetChild(presenter, 0).GetValue(prop);
            }

            // With neither source, the default point (0,0) is used, so the element is placed at
            // longitude 0, latitude 0 with no pin offset.
            return new Point();
        }

        /// <summary>
        /// Gets the <see cref="Point"/> object specifying the optional pin-point on the 
        /// element used for positioning.
        /// </summary>
        /// <param name="element">
        /// The element to retrieve the longitude and latitude from.
        /// </param>
        /// <returns>
        /// The <see cref="Point"/> object containing the pinpoint.
        /// </returns>
        public static Point GetPinpoint(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (Point)element.GetValue(PinpointProperty);
        }

        /// <summary>
        /// Sets the pinpoint for the element.
        /// </summary>
        /// <param name="element">
        /// The element to store the longitude and latitude.
        /// </param>
        /// <param name="value">
        /// The <see cref="Point"/> object containing the alignment value to store.
        /// </param>
        public static void SetPinpoint(DependencyObject element, Point value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(PinpointProperty, value);
        }

        /// <summary>
        /// Identifies the C1MapCanvas.Pinpoint dependency property.
        /// </summary>
        /// <returns>
        /// The identifier for the C1MapCanvas.Pinpoint dependency property.
        /// </returns>
        public static readonly DependencyProperty PinpointProperty = DependencyProperty.RegisterAttached("Pinpoint", typeof(Point),
            typeof(C1MapCanvas), new PropertyMetadata(new PropertyChangedCallback(OnPinpointPropertyChanged)));

        /// <summary>
        /// This mirrors the LongLat callback: direct children trigger a new measure pass, and
        /// elements inside a ContentPresenter are reached through the cache-clearing path.
        /// </summary>
        private static void OnPinpointPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = o as FrameworkElement;
            if (element != null)
            {
                C1MapCanvas panel = VisualTreeHelper.GetParent(element) as C1MapCanvas;
                if (panel != null && !object.Equals(e.OldValue, e.NewValue))
                {
                    panel.InvalidateMeasure();
                }
            }

            ClearPinpointCache(o, (Point)e.OldValue);
        }

        /// <summary>
        /// Initializes a new instance of the C1MapCanvas class.
        /// </summary>
        public C1MapCanvas()
        {
        }
    }
}
