// Stand-in for the shared controls library's drag and drop manager (C1.WPF.C1DragDropManager, DragDropEventArgs,
// DragDropEffect): registered sources start a drag when the mouse moves past the system threshold with the left
// button down; the manager captures the mouse, raises DragEnter/DragLeave as the pointer crosses registered targets
// and DragDrop when the button is released over one. Canvas stands for the drag surface: its Cursor is shown during
// the drag and its MouseMove fires as the pointer moves.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// The effects a drag may have.
    /// </summary>
    [Flags]
    public enum DragDropEffect
    {
        /// <summary>No effect.</summary>
        None = 0,
        /// <summary>The item is moved.</summary>
        Move = 1,
        /// <summary>The item is copied.</summary>
        Copy = 2
    }

    /// <summary>
    /// Data of the drag and drop events.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        readonly MouseEventArgs _mouse;

        internal DragDropEventArgs(UIElement source, UIElement target, DragDropEffect effect, MouseEventArgs mouse)
        {
            DragSource = source;
            DropTarget = target;
            Effect = effect;
            _mouse = mouse;
        }

        /// <summary>Gets the element being dragged.</summary>
        public UIElement DragSource { get; private set; }

        /// <summary>Gets the target under the pointer.</summary>
        public UIElement DropTarget { get; private set; }

        /// <summary>Gets the effect of the drag.</summary>
        public DragDropEffect Effect { get; private set; }

        /// <summary>
        /// Gets the pointer position relative to an element (null: the root).
        /// </summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return _mouse.GetPosition(relativeTo);
        }
    }

    /// <summary>
    /// Handles a drag and drop event.
    /// </summary>
    public delegate void DragDropEventHandler(object sender, DragDropEventArgs e);

    /// <summary>
    /// Moves elements between registered drop targets by dragging.
    /// </summary>
    public class C1DragDropManager
    {
        readonly Dictionary<UIElement, DragDropEffect> _sources = new Dictionary<UIElement, DragDropEffect>();
        readonly List<UIElement> _targets = new List<UIElement>();
        UIElement _pressed, _dragSource, _target;
        Point _pressPoint;
        Cursor _sourceCursor;

        /// <summary>
        /// Initializes a manager with no sources or targets.
        /// </summary>
        public C1DragDropManager()
        {
            Canvas = new Canvas();
            AutoScroll = true;
        }

        /// <summary>Gets the drag surface; its Cursor shows during a drag.</summary>
        public Canvas Canvas { get; private set; }

        /// <summary>Gets or sets whether targets scroll while dragging near their edges.</summary>
        public bool AutoScroll { get; set; }

        /// <summary>Fires when the pointer enters a target during a drag.</summary>
        public event DragDropEventHandler DragEnter;

        /// <summary>Fires when the pointer leaves a target, or the drag ends.</summary>
        public event DragDropEventHandler DragLeave;

        /// <summary>Fires when the element is dropped on a target.</summary>
        public event DragDropEventHandler DragDrop;

        /// <summary>
        /// Registers an element that accepts drops.
        /// </summary>
        public void RegisterDropTarget(UIElement target, bool register)
        {
            _targets.Remove(target);
            if (register)
                _targets.Add(target);
        }

        /// <summary>
        /// Registers an element that can be dragged.
        /// </summary>
        public void RegisterDragSource(UIElement source, DragDropEffect effect, ModifierKeys modifiers, bool showHint)
        {
            if (_sources.ContainsKey(source))
            {
                _sources[source] = effect;
                return;
            }
            _sources[source] = effect;
            source.PreviewMouseLeftButtonDown += (s, e) => { _pressed = source; _pressPoint = e.GetPosition(null); };
            source.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(Source_MouseMove), true);
            source.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(Source_MouseUp), true);
            source.LostMouseCapture += (s, e) => EndDrag(null);
        }

        void Source_MouseMove(object sender, MouseEventArgs e)
        {
            var source = (UIElement)sender;
            if (_dragSource == null)
            {
                if (_pressed != source || e.LeftButton != MouseButtonState.Pressed)
                    return;
                var p = e.GetPosition(null);
                if (Math.Abs(p.X - _pressPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(p.Y - _pressPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
                    return;
                _dragSource = source;
                _sourceCursor = source.GetValue(FrameworkElement.CursorProperty) as Cursor;
                source.CaptureMouse();
            }
            if (_dragSource != source)
                return;

            var target = FindTarget(e);
            if (target != _target)
            {
                if (_target != null && DragLeave != null)
                    DragLeave(this, new DragDropEventArgs(_dragSource, _target, _sources[_dragSource], e));
                _target = target;
                if (_target != null && DragEnter != null)
                    DragEnter(this, new DragDropEventArgs(_dragSource, _target, _sources[_dragSource], e));
            }
            Canvas.RaiseEvent(new MouseEventArgs(e.MouseDevice, e.Timestamp) { RoutedEvent = Mouse.MouseMoveEvent });
            _dragSource.SetValue(FrameworkElement.CursorProperty, Canvas.Cursor);
        }

        void Source_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _pressed = null;
            if (_dragSource == sender)
                EndDrag(e);
        }

        void EndDrag(MouseEventArgs e)
        {
            var source = _dragSource;
            if (source == null)
                return;
            var target = e != null ? FindTarget(e) : null;
            _dragSource = null;
            source.SetValue(FrameworkElement.CursorProperty, _sourceCursor);
            if (source.IsMouseCaptured)
                source.ReleaseMouseCapture();
            if (target != null && DragDrop != null)
                DragDrop(this, new DragDropEventArgs(source, target, _sources[source], e));
            if (_target != null && DragLeave != null)
                DragLeave(this, new DragDropEventArgs(source, _target, _sources[source], e ?? new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount)));
            _target = null;
        }

        UIElement FindTarget(MouseEventArgs e)
        {
            // the last registered target under the pointer wins, so nested targets take the drop
            UIElement found = null;
            foreach (var target in _targets)
            {
                if (target.IsVisible && target.InputHitTest(e.GetPosition(target)) != null)
                    found = target;
            }
            return found;
        }
    }
}
