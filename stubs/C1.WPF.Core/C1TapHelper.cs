// Stand-in for the shared controls library's tap helper (C1.WPF.C1TapHelper), holding only what the media player's
// slider (018) calls: a left-button press and release on the element, with no move past the system's drag
// distance between them, is reported as a tap with the pointer's position.
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// Reports taps on an element.
    /// </summary>
    public class C1TapHelper
    {
        private readonly UIElement _element;
        private Point _origin;
        private bool _pressed;

        /// <summary>
        /// Starts following taps on <paramref name="element"/>.
        /// </summary>
        /// <param name="element">The element whose mouse events make the tap.</param>
        /// <param name="handledEventsToo">Whether mouse events already handled by others are followed too.</param>
        public C1TapHelper(UIElement element, bool handledEventsToo)
        {
            _element = element;
            element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnButtonDown), handledEventsToo);
            element.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnButtonUp), handledEventsToo);
            element.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(OnMouseMove), handledEventsToo);
        }

        /// <summary>
        /// Occurs when the element is tapped.
        /// </summary>
        public event EventHandler<C1TappedEventArgs> Tapped;

        private void OnButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressed = true;
            _origin = e.GetPosition(_element);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // A move past the drag distance makes the gesture a drag, not a tap.
            if (_pressed && IsPastDragDistance(e.GetPosition(_element)))
                _pressed = false;
        }

        private void OnButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_pressed)
                return;
            _pressed = false;
            if (!IsPastDragDistance(e.GetPosition(_element)))
                Tapped?.Invoke(_element, new C1TappedEventArgs(e));
        }

        private bool IsPastDragDistance(Point p)
        {
            return Math.Abs(p.X - _origin.X) >= SystemParameters.MinimumHorizontalDragDistance
                || Math.Abs(p.Y - _origin.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }
    }
}
