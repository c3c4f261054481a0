/*
 * Shows map tiles by hosting a C1MultiScaleImage inside the template's "Root" panel and keeping
 * that image's viewport in step with the parent C1Maps. Applying the template, setting Source or
 * changing FadeInTiles all go through OnApplyPluginTemplate, which replaces the image and starts
 * initializing the tile source. Zoom, center and size changes then drive OnZoomChanged, which
 * copies the map's viewport width, and UpdateViewPosition, which derives the origin from the
 * projected map center. Unloading calls Dispose, which detaches every handler and drops the image;
 * the next Loaded re-subscribes and rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Maps
{
    /// <summary>
    /// The <see cref="C1MapTilesLayer"/> represents a framework for rendering map tiles.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Panel))]
    public class C1MapTilesLayer : Control, IRotatableMapLayer, IMapLayer, IDisposable
    {
        /// <summary>
        /// This event is fired when tile loading progress is changed.
        /// </summary>
        public event EventHandler<TilesLoadProgressEventArgs> TilesLoadProgress;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MapTilesLayer"/> class.
        /// </summary>
        public C1MapTilesLayer()
        {
            // Handlers are attached here so size and load events are seen before any template is
            // applied; OnLoaded removes the size handler before re-adding it, so loading keeps
            // just one copy of it.
            AttachHandlers();
        }

        private void AttachHandlers()
        {
            SizeChanged += MapTilesLayer_SizeChanged;
            Unloaded += OnUnloaded;
            Loaded += OnLoaded;
        }

        #region Base

        #region Template
        /// <summary>
        /// Gets or sets the root panel.
        /// </summary>
        internal Panel _elementRoot;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is loaded.
        /// </summary>
        internal bool _isLoaded;
        /// <summary>
        /// The template must contain a Panel with this name, as the TemplatePart attribute on the
        /// class also declares; without it no tiles can be shown.
        /// </summary>
        internal const string RootElementName = "Root";

        /// <summary>
        /// Called before the <see cref="E:System.Windows.FrameworkElement.Loaded"/> event occurs.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // This stays empty unless a required part is missing, so a non-empty value after the
            // lookup means the template failed.
            string errorString = string.Empty;
            base.OnApplyTemplate();
            // This is set optimistically and reset to false further down if the root part could
            // not be found.
            _isLoaded = true;
            _elementRoot = GetTemplateChild<Panel>(RootElementName, true, ref errorString);
            if (_elementRoot != null)
            {
                // The image can only be built once the root panel exists, so building is retried
                // here in case Source was set before the template was applied.
                OnApplyPluginTemplate();
            }
            if (!string.IsNullOrEmpty(errorString))
            {
                _isLoaded = false;
                // With no template at all, the failure is ignored silently; in design mode it is
                // also ignored, so designers can still render the control.
                if (Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1MapTilesLayer.\nDetails: {0}", errorString));
                }
            }
        }

        /// <summary>
        /// Gets template child with specified name and type and optionally throws an exception if element is missing.
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        /// <param name="name">Template child name.</param>
        /// <param name="required">If <c>true</c> and template child is missing then an exception is thrown.</param>
        /// <param name="errorString">A string where reference to missing elements are appended if <c>required</c> is <c>true</c>.</param>
        /// <returns>Template child with specified name and type; or <c>null</c> if there is no template child with this name.</returns>
        private T GetTemplateChild<T>(string name, bool required, ref string errorString) where T : class
        {
            DependencyObject templateChild = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, templateChild, required, ref errorString);
            // The 'as' cast yields null when the child is missing or of another type, which
            // callers treat as an absent part.
            return templateChild as T;
        }

        #endregion

        #endregion

        #region Map

        /// <summary>
        /// The explicit interface member only forwards to the internal property, so both paths
        /// share the same subscription logic.
        /// </summary>
        C1Maps IMapLayer.ParentMaps
        {
            get
            {
                return ParentMaps;
            }
            set
            {
                ParentMaps = value;
            }
        }

        internal C1Maps ParentMaps
        {
            get
            {
                return _parentMaps;
            }
            set
            {
                // Handlers are removed from the old map first, so a replaced map no longer moves
                // this layer.
                if (_parentMaps != null)
                {
                    _parentMaps.ZoomChanged -= OnZoomChanged;
                    _parentMaps.CenterChanged -= OnCenterChanged;
                }

                _parentMaps = value;

                if (_parentMaps != null)
                {
                    _parentMaps.ZoomChanged += OnZoomChanged;
                    _parentMaps.CenterChanged += OnCenterChanged;

                    // This handler is on the layer's own SizeChanged and runs a full zoom refresh,
                    // so both viewport width and origin are recomputed after a resize.
                    SizeChanged += ParentMaps_SizeChanged;
                    // This syncs at once with the new map's current zoom instead of waiting for
                    // its next change.
                    OnZoomChanged();
                }
            }
        }

        /// <summary>
        /// BeginUpdate and EndUpdate bracket batched changes to the image; both do nothing while no
        /// image exists.
        /// </summary>
        internal void BeginUpdate()
        {
            if (multiScaleImage != null)
            {
                multiScaleImage.BeginUpdate();
            }
        }

        internal void EndUpdate()
        {
            if (multiScaleImage != null)
            {
                multiScaleImage.EndUpdate();
            }
        }

        private void OnCenterChanged(object sender, PropertyChangedEventArgs<Point> e)
        {
            UpdateViewPosition();
        }

        private void OnZoomChanged(object sender, PropertyChangedEventArgs<double> e)
        {
            OnZoomChanged();
        }

        /// <summary>
        /// The image's progress is re-raised with this layer as the sender.
        /// </summary>
        private void OnTilesLoadProgress(object sender, TilesLoadProgressEventArgs e)
        {
            if (TilesLoadProgress != null)
            {
                TilesLoadProgress(this, e);
            }
        }

        private C1Maps _parentMaps;

        private C1MultiScaleImage multiScaleImage;

        #endregion

        #region Source

        /// <summary>
        /// Identifies the <see cref="Source"/> property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(MultiScaleTileSource), typeof(C1MapTilesLayer),
            new PropertyMetadata(OnSourcePropertyChanged));

        /// <summary>
        /// Setting the default style key lets the theme style, which supplies the template with the
        /// Root panel, apply to this type.
        /// </summary>
        static C1MapTilesLayer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(C1MapTilesLayer), new FrameworkPropertyMetadata(
                    typeof(C1MapTilesLayer)));
        }

        private static void OnSourcePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            C1MapTilesLayer tilesLayer = source as C1MapTilesLayer;
            var oldSource = (MultiScaleTileSource)e.OldValue;

            // The static callback only forwards to the instance handler, which rebuilds the image.
            tilesLayer.OnSourcePropertyChanged(oldSource);
        }

        /// <summary>
        /// Gets or sets the <see cref="MultiScaleTileSource"/> whose content is shown.
        /// </summary>
        public MultiScaleTileSource Source
        {
            get
            {
                return (MultiScaleTileSource)GetValue(SourceProperty);
            }

            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to fade in the tiles.
        /// </summary>
        public bool FadeInTiles
        {
            get
            {
                return _fadeInTiles;
            }

            set
            {
                _fadeInTiles = value;
                // The fade flag is copied into the image only when it is created, so the whole
                // image is rebuilt to apply a new value.
                OnApplyPluginTemplate();
            }
        }

        private void OnSourcePropertyChanged(MultiScaleTileSource oldValue)
        {
            OnApplyPluginTemplate();
        }

        private void OnApplyPluginTemplate()
        {
            if (_elementRoot == null)
            {
                return;
            }

            // A null Source only empties the panel; nothing is shown until a source is set again.
            if (Source == null)
            {
                _elementRoot.Children.Clear();
                return;
            }

            // The old image's containers are torn down before a replacement is created.
            DestroyPreviouseElements();

            var nativeSource = Source as C1MultiScaleTileSource;

            if (nativeSource == null)
            {
                // Only C1MultiScaleTileSource is accepted; any other MultiScaleTileSource fails
                // here.
                throw new InvalidOperationException("Native tiles mode requires C1MultiScateTileSource as source.");
            }

            multiScaleImage = new C1MultiScaleImage();
            // These settings come from ParentMaps, so the parent map must be set before a non-null
            // Source builds the image.
            multiScaleImage.ImageCacheMode = ParentMaps.ImageCacheMode;
            multiScaleImage.FadeInTiles = FadeInTiles;
            multiScaleImage.ProjectTileToBounds = ParentMaps.ProjectTileToBounds;
            multiScaleImage.TilesLoadProgress += OnTilesLoadProgress;

            _elementRoot.Children.Clear();
            _elementRoot.Children.Add(multiScaleImage);

            if (nativeSource != null)
            {
                // The image gets its source only once initialization completes, so it stays empty
                // until then.
                nativeSource.InitializeCompleted += nativeSource_InitializeCompleted;
                nativeSource.Initialize();
            }

            // This applies the current zoom and position to the new image; since multiScaleImage
            // is now non-null, OnZoomChanged does not call back into this method.
            OnZoomChanged();
        }

        private void nativeSource_InitializeCompleted(object sender, EventArgs e)
        {
            if (multiScaleImage != null)
            {
                // Source is read again at completion time, so the image gets whatever source is
                // current then.
                multiScaleImage.Source = Source as C1MultiScaleTileSource;
            }
        }

        private void DestroyPreviouseElements()
        {
            // Clearing the reference makes the next zoom change or load build a new image.
            if (multiScaleImage != null)
            {
                multiScaleImage.DestroyImageContainers();
                multiScaleImage.Source = null;
                multiScaleImage = null;
            }
        }

        #endregion

        #region Update View

        private void OnZoomChanged()
        {
            // Without the root panel, a parent map or a source there is nothing to position.
            if (_elementRoot == null || ParentMaps == null || Source == null)
            {
                return;
            }

            BeginUpdate();
            if (multiScaleImage == null)
            {
                OnApplyPluginTemplate();
            }

            // The width is set before the position, because UpdateViewPosition subtracts half of
            // this width when computing the origin.
            ViewportWidth = ParentMaps.ViewportWidth;
            UpdateViewPosition();
            EndUpdate();
        }

        private void UpdateViewPosition()
        {
            if (_elementRoot == null || ParentMaps == null || Source == null)
            {
                return;
            }

            // calculate a new location
            Point newPoint = ParentMaps.Projection.Project(ParentMaps.ActualCenter);
            // The origin is the top-left corner, so half the viewport is subtracted from the
            // projected center. For example, with width 1.0 and an 800 by 600 layer, X drops by
            // 0.5 and Y by 1.0 * 0.75 / 2 = 0.375, which puts the map center in the middle of the
            // view.
            newPoint.X -= ViewportWidth / 2;
            // A zero width would make the aspect ratio a division by zero, so the vertical shift
            // is skipped until the layer has been measured.
            if (ActualWidth != 0)
            {
                newPoint.Y -= ViewportWidth * (ActualHeight / ActualWidth) / 2;
            }

            ViewportOrigin = newPoint;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (PlatformIndependent.IsInDesignMode(this))
            {
                return;
            }

            // Remove-then-add keeps one copy of the handler added in the constructor, even after
            // an unload and reload.
            SizeChanged -= MapTilesLayer_SizeChanged;
            SizeChanged += MapTilesLayer_SizeChanged;
            if (ParentMaps != null)
            {
                ParentMaps.ZoomChanged -= OnZoomChanged;
                ParentMaps.ZoomChanged += OnZoomChanged;
                ParentMaps.CenterChanged -= OnCenterChanged;
                ParentMaps.CenterChanged += OnCenterChanged;
                SizeChanged -= ParentMaps_SizeChanged;
                SizeChanged += ParentMaps_SizeChanged;
            }

            // Dispose from an earlier unload drops the image, so it is rebuilt here when the layer
            // is loaded again.
            if (multiScaleImage == null)
            {
                OnApplyPluginTemplate();
            }

            // ParentMaps is used here without a null check, so a loaded layer outside design mode
            // needs a parent map.
            ParentMaps.UpdateMap(0, ParentMaps.Angle);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Unloading fully tears down the layer; ParentMaps is kept, so a later Loaded can
            // re-subscribe and rebuild.
            Dispose();
        }

        private void ParentMaps_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnZoomChanged();
        }

        private void MapTilesLayer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateViewPosition();
        }

        /// <summary>
        /// Both viewport properties forward straight to the image, so they require that an image
        /// has been built.
        /// </summary>
        private Point ViewportOrigin
        {
            set
            {
                multiScaleImage.ViewportOrigin = value;
            }
        }

        private double ViewportWidth
        {
            get
            {
                return multiScaleImage.ViewportWidth;
            }

            set
            {
                multiScaleImage.ViewportWidth = value;
            }
        }

        /// <summary>
        /// Release resources.
        /// </summary>
        public void Dispose()
        {
            // Each subscription made by the layer is undone here: source initialization, map zoom
            // and center, image progress and both size handlers.
            var nativeSource = Source as C1MultiScaleTileSource;
            if (nativeSource != null)
            {
                nativeSource.InitializeCompleted -= nativeSource_InitializeCompleted;
            }

            if (ParentMaps != null)
            {
                ParentMaps.CenterChanged -= OnCenterChanged;
                ParentMaps.ZoomChanged -= OnZoomChanged;
            }

            if (multiScaleImage != null)
            {
                multiScaleImage.TilesLoadProgress -= OnTilesLoadProgress;
            }

            SizeChanged -= MapTilesLayer_SizeChanged;
            SizeChanged -= ParentMaps_SizeChanged;
            DestroyPreviouseElements();
            // The template root must exist here, since the panel is cleared without a null check.
            _elementRoot.Children.Clear();
        }

        #endregion

        #region IRotatableMapLayer

        /// <summary>
        /// Returns all visible UI elements that need to be rotated.
        /// </summary>
        /// <returns>All visible UI elements.</returns>
        public IEnumerable<UIElement> GetRotatableElements()
        {
            // The cast holds because OnApplyPluginTemplate only ever adds C1MultiScaleImage
            // children; each image's inner root is what gets rotated.
            foreach (var element in _elementRoot.Children)
            {
                yield return ((C1MultiScaleImage)element)._elementRoot;
            }
        }

        #endregion

        /// <summary>
        /// This defaults to true and is copied into each new image.
        /// </summary>
        private bool _fadeInTiles = true;
    }
}
