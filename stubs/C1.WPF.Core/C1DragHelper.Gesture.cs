// Stand-in for the shared controls library's drag helper's gesture tracking (C1.WPF.C1DragHelper's constructor and
// drag events, C1DragHelperMode), holding only what the media player's slider (018) calls: it follows the
// element's mouse events and reports the drag's start, each move and its end, with the pointer's position.
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// The directions in which the pointer's movement starts a drag.
    /// </summary>
    [Flags]
    public enum C1DragHelperMode
    {
        Horizontal = 1,
        Vertical = 2,
    }

    public partial class C1DragHelper
    {
        private readonly UIElement _element;
        private readonly C1DragHelperMode _mode;
        private readonly double _initialThreshold;
        private readonly bool _captureElementOnPress;
        private readonly bool _markHandled;
        private Point _origin;
        private bool _pressed;
        private bool _dragging;

        /// <summary>
        /// Starts tracking drags on <paramref name="element"/>.
        /// </summary>
        /// <param name="element">The element whose mouse events make the drag.</param>
        /// <param name="mode">The directions in which a move counts towards <paramref name="initialThreshold"/>.</param>
        /// <param name="initialThreshold">How far the pointer moves, pressed, before the drag starts.</param>
        /// <param name="captureElementOnPress">Whether the element captures the mouse while pressed, so moves
        /// outside it still drag.</param>
        /// <param name="handledEventsToo">Whether mouse events already handled by others are followed too.</param>
        /// <param name="useRightButton">Whether the right button drags instead of the left.</param>
        /// <param name="markHandled">Whether the button events that the helper follows are marked handled.</param>
        public C1DragHelper(UIElement element, C1DragHelperMode mode, double initialThreshold, bool captureElementOnPress,
            bool handledEventsToo, bool useRightButton, bool markHandled)
        {
            _element = element;
            _mode = mode;
            _initialThreshold = initialThreshold;
            _captureElementOnPress = captureElementOnPress;
            _markHandled = markHandled;
            element.AddHandler(useRightButton ? UIElement.MouseRightButtonDownEvent : UIElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnButtonDown), handledEventsToo);
            element.AddHandler(useRightButton ? UIElement.MouseRightButtonUpEvent : UIElement.MouseLeftButtonUpEvent,
                new MouseButtonEventHandler(OnButtonUp), handledEventsToo);
            element.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove), handledEventsToo);
            element.AddHandler(UIElement.LostMouseCaptureEvent, new MouseEventHandler(OnLostMouseCapture), true);
        }

        /// <summary>
        /// Occurs when the pressed pointer has moved past the threshold.
        /// </summary>
        public event EventHandler<C1DragStartedEventArgs> DragStarted;

        /// <summary>
        /// Occurs on each move of the pointer during a drag.
        /// </summary>
        public event EventHandler<C1DragDeltaEventArgs> DragDelta;

        /// <summary>
        /// Occurs when the button is released, or the capture lost, after a drag started.
        /// </summary>
        public event EventHandler<C1DragCompletedEventArgs> DragCompleted;

        private void OnButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressed = true;
            _dragging = false;
            _origin = e.GetPosition(_element);
            if (_captureElementOnPress)
                _element.CaptureMouse();
            if (_markHandled)
                e.Handled = true;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (!_pressed)
                return;
            if (!_dragging)
            {
                var p = e.GetPosition(_element);
                var horizontal = (_mode & C1DragHelperMode.Horizontal) != 0 && Math.Abs(p.X - _origin.X) >= _initialThreshold;
                var vertical = (_mode & C1DragHelperMode.Vertical) != 0 && Math.Abs(p.Y - _origin.Y) >= _initialThreshold;
                if (!horizontal && !vertical)
                    return;
                _dragging = true;
                DragStarted?.Invoke(_element, new C1DragStartedEventArgs(e));
            }
            DragDelta?.Invoke(_element, new C1DragDeltaEventArgs(e));
        }

        private void OnButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_pressed)
                return;
            if (_markHandled)
                e.Handled = true;
            End(e);
        }

        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            // Only a capture the helper took ends the drag; one released by End is already over.
            if (_pressed && _captureElementOnPress)
                End(e);
        }

        private void End(MouseEventArgs e)
        {
            var dragged = _dragging;
            _pressed = false;
            _dragging = false;
            if (_captureElementOnPress && _element.IsMouseCaptured)
                _element.ReleaseMouseCapture();
            if (dragged)
                DragCompleted?.Invoke(_element, new C1DragCompletedEventArgs(e));
        }
    }
}
