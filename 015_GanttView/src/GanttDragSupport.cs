using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using C1.WPF.GanttView;

/// <summary>
/// What a drag on the chart does.
/// </summary>
internal enum DragMode
{
    Default,
    Move,
    Size,
    GoLeft,
    GoRight,
    DeadLine,
    Create,
    Arrow
}

/// <summary>
/// The state of a marquee drag, handed to its events.
/// </summary>
internal class DragEventArgs : EventArgs
{
    private readonly MouseEventArgs _mouse;

    internal DragEventArgs(MouseEventArgs mouse, UIElement dragStartObject, UIElement container, DragMode dragPoint)
    {
        _mouse = mouse;
        DragStartObject = dragStartObject;
        Container = container;
        DragPoint = dragPoint;
    }

    /// <summary>Gets the element the drag started on.</summary>
    public UIElement DragStartObject { get; private set; }
    /// <summary>Gets the element that listens to the mouse during the drag.</summary>
    public UIElement Container { get; private set; }
    /// <summary>Gets or sets what the drag does; a handler may switch it (for example to a link).</summary>
    public DragMode DragPoint { get; set; }

    public Point GetPosition(IInputElement relativeTo)
    {
        return _mouse.GetPosition(relativeTo);
    }
}

/// <summary>
/// Drives a mouse drag over an element: it captures the mouse once the pointer has moved past a
/// small distance, raises the drag events and offers a layer above the element to draw on.
/// </summary>
internal class Marquee
{
    private UIElement _container;
    private UIElement _captured;
    private DragMode _mode;
    private Point _start;
    private bool _started;
    private LayerAdorner _adorner;
    private DragMode _current;

    public Marquee()
    {
        Layer = new Canvas { IsHitTestVisible = false };
    }

    public event EventHandler<DragEventArgs> DragStart;
    public event EventHandler<DragEventArgs> Dragging;
    public event EventHandler<DragEventArgs> DragFinished;
    public event EventHandler<DragEventArgs> AutoScrollRequested;
    public event EventHandler<DragEventArgs> AutoScrollCanceled;

    /// <summary>Gets the canvas drawn above the dragged element.</summary>
    public Canvas Layer { get; private set; }
    /// <summary>Gets or sets the distance the pointer must move before the drag starts.</summary>
    public double MarqueeShowingRestriction { get; set; }
    public Color MarqueeColor { get; set; }

    /// <summary>
    /// Starts or stops listening to the mouse on <paramref name="container"/>.
    /// </summary>
    public void EnableDragging(UIElement container, bool enable)
    {
        if (enable)
        {
            _container = container;
            container.MouseMove += OnMouseMove;
            container.MouseLeftButtonUp += OnMouseUp;
            var layer = AdornerLayer.GetAdornerLayer(container);
            if (layer != null && _adorner == null)
            {
                _adorner = new LayerAdorner(container, Layer);
                layer.Add(_adorner);
            }
        }
        else
        {
            container.MouseMove -= OnMouseMove;
            container.MouseLeftButtonUp -= OnMouseUp;
            if (_adorner != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(container);
                if (layer != null)
                    layer.Remove(_adorner);
                _adorner.Detach();
                _adorner = null;
            }
            Layer.Children.Clear();
        }
    }

    /// <summary>
    /// Sets the element the drag moves and what the drag does.
    /// </summary>
    public void SetCaptureControl(UIElement element, DragMode mode, ModifierKeys modifiers, bool capture)
    {
        _captured = element;
        _mode = mode;
        _current = mode;
    }

    /// <summary>
    /// Ends the capture of the dragged element.
    /// </summary>
    public void SetCaptureControl()
    {
        if (_container != null && _container.IsMouseCaptured)
            _container.ReleaseMouseCapture();
        _captured = null;
    }

    /// <summary>
    /// Records where the button went down.
    /// </summary>
    public void SetTriggerData(UIElement element, MouseButtonEventArgs e)
    {
        _start = e.GetPosition(_container ?? element);
        _started = false;
    }

    /// <summary>
    /// Releases the mouse taken for <paramref name="element"/>.
    /// </summary>
    public void TurnOffDragging(UIElement element)
    {
        if (_container != null && _container.IsMouseCaptured)
            _container.ReleaseMouseCapture();
        _captured = null;
        _started = false;
    }

    private void OnMouseMove(object sender, MouseEventArgs e)
    {
        if (_captured == null || e.LeftButton != MouseButtonState.Pressed)
            return;
        var args = new DragEventArgs(e, _captured, _container, _current);
        if (!_started)
        {
            var pos = e.GetPosition(_container);
            if (Math.Abs(pos.X - _start.X) < MarqueeShowingRestriction && Math.Abs(pos.Y - _start.Y) < MarqueeShowingRestriction)
                return;
            _started = true;
            _container.CaptureMouse();
            DragStart?.Invoke(this, args);
        }
        Dragging?.Invoke(this, args);
        AutoScrollRequested?.Invoke(this, args);
        _current = args.DragPoint;
    }

    private void OnMouseUp(object sender, MouseButtonEventArgs e)
    {
        if (!_started)
            return;
        var args = new DragEventArgs(e, _captured, _container, _current);
        AutoScrollCanceled?.Invoke(this, args);
        _started = false;
        DragFinished?.Invoke(this, args);
    }

    /// <summary>
    /// Shows the drag layer above the element.
    /// </summary>
    private class LayerAdorner : Adorner
    {
        private readonly Canvas _canvas;

        public LayerAdorner(UIElement element, Canvas canvas) : base(element)
        {
            _canvas = canvas;
            AddVisualChild(canvas);
            IsHitTestVisible = false;
        }

        public void Detach()
        {
            RemoveVisualChild(_canvas);
        }

        protected override int VisualChildrenCount { get { return 1; } }
        protected override Visual GetVisualChild(int index) { return _canvas; }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _canvas.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}

/// <summary>
/// The tooltip that follows a bar drag: the task name and its new dates, duration or progress.
/// </summary>
internal class DragNotification : IDisposable
{
    private readonly Popup _popup;
    private readonly TextBlock _header = new TextBlock { FontWeight = FontWeights.Bold };
    private readonly TextBlock _body = new TextBlock();
    private BarType _type;

    public DragNotification()
    {
        var panel = new StackPanel { Margin = new Thickness(4) };
        panel.Children.Add(_header);
        panel.Children.Add(_body);
        _popup = new Popup
        {
            AllowsTransparency = true,
            Placement = PlacementMode.MousePoint,
            Child = new Border { Background = SystemColors.InfoBrush, BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = panel }
        };
    }

    public void SetHeaderText(string text)
    {
        _header.Text = text;
    }

    /// <summary>
    /// Places the notification at <paramref name="target"/> and selects the rows shown for a bar type.
    /// </summary>
    public void ForceShowMoveRow(UIElement target, BarType type)
    {
        _popup.PlacementTarget = target;
        _type = type;
    }

    public void Show(double horizontalOffset, double verticalOffset)
    {
        _popup.HorizontalOffset = horizontalOffset;
        _popup.VerticalOffset = verticalOffset;
        _popup.IsOpen = true;
    }

    public void Hide()
    {
        _popup.IsOpen = false;
    }

    /// <summary>Shows the progress and finish of a progress drag.</summary>
    public void UpdateSize(double percentComplete, DateTime finish)
    {
        _body.Text = string.Format(CultureInfo.CurrentCulture, "{0:P0}\n{1:d}", percentComplete, finish);
    }

    public void UpdateDeadline(DateTime deadline)
    {
        _body.Text = deadline.ToString("d", CultureInfo.CurrentCulture);
    }

    /// <summary>Shows the dates of a moved or resized bar (a milestone shows one date).</summary>
    public void UpdateMove(DateTime start, DateTime finish, double duration, DurationUnits units)
    {
        _body.Text = _type == BarType.Milestone || _type == BarType.DurationOnlyMilestone
            ? start.ToString("d", CultureInfo.CurrentCulture)
            : string.Format(CultureInfo.CurrentCulture, "{0:d} - {1:d}\n{2} {3}", start, finish, duration, units);
    }

    public void Dispose()
    {
        _popup.IsOpen = false;
        _popup.Child = null;
    }
}
