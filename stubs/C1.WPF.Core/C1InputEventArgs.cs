// Stand-in for the shared controls library's gesture event data (C1.WPF.C1InputEventArgs and the tap and drag
// event args), holding only what the media player's slider (018) calls: the pointer's position, read from the
// mouse event that raised the gesture.
using System;
using System.Windows;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// Event data of a pointer gesture.
    /// </summary>
    public class C1InputEventArgs : EventArgs
    {
        private readonly MouseEventArgs _mouseArgs;

        /// <summary>
        /// Creates the event data over the mouse event that raised the gesture.
        /// </summary>
        public C1InputEventArgs(MouseEventArgs mouseArgs)
        {
            _mouseArgs = mouseArgs;
        }

        /// <summary>
        /// Gets the pointer's position relative to <paramref name="relativeTo"/>.
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return _mouseArgs.GetPosition(relativeTo);
        }
    }

    /// <summary>
    /// Event data of a tap.
    /// </summary>
    public class C1TappedEventArgs : C1InputEventArgs
    {
        public C1TappedEventArgs(MouseEventArgs mouseArgs) : base(mouseArgs) { }
    }

    /// <summary>
    /// Event data of the start of a drag.
    /// </summary>
    public class C1DragStartedEventArgs : C1InputEventArgs
    {
        public C1DragStartedEventArgs(MouseEventArgs mouseArgs) : base(mouseArgs) { }
    }

    /// <summary>
    /// Event data of a move during a drag.
    /// </summary>
    public class C1DragDeltaEventArgs : C1InputEventArgs
    {
        public C1DragDeltaEventArgs(MouseEventArgs mouseArgs) : base(mouseArgs) { }
    }

    /// <summary>
    /// Event data of the end of a drag.
    /// </summary>
    public class C1DragCompletedEventArgs : C1InputEventArgs
    {
        public C1DragCompletedEventArgs(MouseEventArgs mouseArgs) : base(mouseArgs) { }
    }
}
