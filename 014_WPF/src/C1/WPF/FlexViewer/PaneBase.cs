using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.DirectWrite;
using C1.Util.DX.WIC;
using SolidColorBrush = C1.Util.DX.Direct2D.SolidColorBrush;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// The base of a control that shows a tree of drawn items. It lays the items out in its area,
    /// draws them through a device context into a bitmap that it presents, and routes pointer and
    /// key input to them.
    /// </summary>
    public abstract class PaneBase : Control
    {
        DeviceContext _screenContext;
        DeviceContext _offscreenContext;
        SolidColorBrush _brush;
        Factory1 _textFactory;
        ImagingFactory _imagingFactory;
        Bitmap1 _target;
        WriteableBitmap _presented;
        ItemBase _pressed;
        bool _itemsArranged;

        /// <summary>
        /// Initializes the pane as a focusable control.
        /// </summary>
        protected PaneBase()
        {
            Focusable = true;
            FocusVisualStyle = null;
            Loaded += (s, e) => SetDpi(VisualTreeHelper.GetDpi(this));
        }

        /// <summary>
        /// Keeps the shared DPI scale of the items in step with the monitor the pane is on.
        /// </summary>
        protected override void OnDpiChanged(System.Windows.DpiScale oldDpi, System.Windows.DpiScale newDpi)
        {
            base.OnDpiChanged(oldDpi, newDpi);
            SetDpi(newDpi);
        }

        private void SetDpi(System.Windows.DpiScale dpi)
        {
            global::DpiScale.SetDpi((float)dpi.PixelsPerInchX, (float)dpi.PixelsPerInchY);
            InvalidateItems();
        }

        /// <summary>The context that draws the pane.</summary>
        internal DeviceContext ScreenContext { get { return _screenContext ?? (_screenContext = new DeviceContext()); } }

        /// <summary>The context that draws off screen, such as thumbnails.</summary>
        internal DeviceContext OffscreenContext { get { return _offscreenContext ?? (_offscreenContext = new DeviceContext()); } }

        /// <summary>A brush shared by the items; each sets its colour before use.</summary>
        internal SolidColorBrush SharedBrush { get { return _brush ?? (_brush = new SolidColorBrush(default(ColorF))); } }

        internal Factory1 TextFactory { get { return _textFactory ?? (_textFactory = new Factory1()); } }

        internal ImagingFactory ImagingFactory { get { return _imagingFactory ?? (_imagingFactory = ImagingFactory.Create()); } }

        /// <summary>The item with the keyboard focus.</summary>
        internal ItemBase FocusedItem { get; set; }

        /// <summary>The root of the item tree.</summary>
        internal abstract ItemBase RootItem { get; }

        /// <summary>Lays out the items again before the next drawing.</summary>
        internal void InvalidateItems()
        {
            _itemsArranged = false;
            InvalidateVisual();
        }

        /// <summary>Lays out the items in the pane's area if needed.</summary>
        internal void ArrangeItems()
        {
            ItemBase root = RootItem;
            if (root == null || _itemsArranged)
                return;
            root.SetPane(this);
            root.Arrange(0, 0, (float)ActualWidth, (float)ActualHeight);
            _itemsArranged = true;
        }

        /// <summary>
        /// Colour that fills the pane under the items.
        /// </summary>
        internal Color BackgroundColor
        {
            get
            {
                var solid = Background as System.Windows.Media.SolidColorBrush;
                return solid != null ? solid.Color : Colors.White;
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            InvalidateItems();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            int width = (int)Math.Ceiling(ActualWidth), height = (int)Math.Ceiling(ActualHeight);
            ItemBase root = RootItem;
            if (root == null || width <= 0 || height <= 0)
                return;
            ArrangeItems();
            DeviceContext context = ScreenContext;
            if (_target == null || _presented.PixelWidth != width || _presented.PixelHeight != height)
            {
                if (_target != null)
                    _target.Dispose();
                _target = Bitmap1.Create(context, new Size2L(width, height), new BitmapProperties1(
                    new C1.Util.DX.Direct2D.PixelFormat(C1.Util.DX.DXGI.Format.B8G8R8A8_UNorm, AlphaMode.Premultiplied),
                    96f, 96f, BitmapOptions.Target | BitmapOptions.CpuRead));
                _presented = new WriteableBitmap(width, height, 96, 96, PixelFormats.Pbgra32, null);
            }
            context.SetTarget(_target);
            context.BeginDraw();
            context.Clear(new ColorF(BackgroundColor));
            root.Draw(0, 0, new RectF(0, 0, width, height));
            context.EndDraw(true);
            context.SetTarget(null);
            MappedRectangle bits = default(MappedRectangle);
            _target.Map(MapOptions.Read, ref bits);
            try
            {
                _presented.WritePixels(new Int32Rect(0, 0, width, height), bits.Bits, bits.Pitch * height, bits.Pitch);
            }
            finally
            {
                _target.Unmap();
            }
            drawingContext.DrawImage(_presented, new Rect(0, 0, width, height));
        }

        ItemBase HitTest(Point p)
        {
            ItemBase root = RootItem;
            ArrangeItems();
            return root != null ? root.HitTest((float)p.X, (float)p.Y) : null;
        }

        /// <summary>
        /// Routes an event to the item under the point; true when an item handled it.
        /// </summary>
        bool Route(ItemBase item, InputEventArgs args)
        {
            if (item == null)
                return false;
            item.HandleInput(args);
            return args.IsHandled;
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            Point p = e.GetPosition(this);
            var args = new InputEventArgs(PointerAction.Down, (int)p.X, (int)p.Y, Clock.Now(),
                e.ChangedButton == MouseButton.Left, e.ChangedButton == MouseButton.Right);
            args.Target = e.ClickCount == 2 ? InputEventKind.DoubleClick : InputEventKind.Pressed;
            args.IsFlagged = true;
            args.ClickCount = e.ClickCount;
            _pressed = HitTest(p);
            e.Handled = Route(_pressed, args);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            Point p = e.GetPosition(this);
            bool left = e.ChangedButton == MouseButton.Left, right = e.ChangedButton == MouseButton.Right;
            ItemBase item = HitTest(p);
            var args = new InputEventArgs(PointerAction.Up, (int)p.X, (int)p.Y, Clock.Now(), left, right);
            args.Target = InputEventKind.Released;
            args.IsFlagged = true;
            bool handled = Route(item, args);
            // A release over the item that was pressed completes a click.
            if (item != null && item == _pressed)
            {
                var click = new InputEventArgs(PointerAction.Up, (int)p.X, (int)p.Y, Clock.Now(), left, right);
                click.Target = InputEventKind.Click;
                click.IsFlagged = true;
                handled |= Route(item, click);
            }
            _pressed = null;
            e.Handled = handled;
        }

        /// <summary>
        /// A touch press reaches the items as a press that is not a mouse press.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            Point p = e.GetTouchPoint(this).Position;
            var args = new InputEventArgs(PointerAction.Down, (int)p.X, (int)p.Y, Clock.Now(), true, false);
            args.Target = InputEventKind.Pressed;
            e.Handled = Route(HitTest(p), args);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // The highlight goes to the nearest item that can be pressed.
            ItemBase item = HitTest(e.GetPosition(this));
            while (item != null && !item.CanPress)
                item = item.Parent;
            if (item != _hover)
            {
                if (_hover != null)
                    _hover.SetState(ItemBase.HoverFlag, false);
                _hover = item;
                if (_hover != null)
                    _hover.SetState(ItemBase.HoverFlag, true);
            }
        }

        ItemBase _hover;

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (_hover != null)
                _hover.SetState(ItemBase.HoverFlag, false);
            _hover = null;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            var scroller = RootItem as ScrollItem;
            if (scroller != null)
            {
                scroller.ScrollTo(scroller.OffsetX, scroller.OffsetY - e.Delta * DpiScale.DefaultStepSize / 40f);
                e.Handled = true;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ItemBase item = FocusedItem ?? RootItem;
            if (item == null)
                return;
            var args = new KeyEventArgs2(e, Keyboard.Modifiers);
            item.OnKeyDown(args);
            e.Handled = args.IsHandled;
        }
    }
}
