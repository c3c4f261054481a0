using System;
using System.Collections.Generic;
using System.Windows;
using C1.Util.DX;
using C1.WPF.FlexViewer;

#region PaddingF
/// <summary>
/// Padding of an item in device-independent pixels.
/// </summary>
class PaddingF
{
    internal float Left, Top, Right, Bottom;

    /// <summary>
    /// Sets all four sides.
    /// </summary>
    internal void Set(float left, float top, float right, float bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}
#endregion

#region ItemList
/// <summary>
/// The children of an item. Adding a child makes this list's owner its parent.
/// </summary>
class ItemList
{
    readonly ItemBase _owner;
    readonly List<ItemBase> _items = new List<ItemBase>();

    internal ItemList(ItemBase owner)
    {
        _owner = owner;
    }

    internal int Count { get { return _items.Count; } }

    internal ItemBase this[int index] { get { return _items[index]; } }

    internal void Add(ItemBase item)
    {
        item.SetParent(_owner);
        _items.Add(item);
    }

    internal void Clear()
    {
        foreach (ItemBase item in _items)
            item.Dispose();
        _items.Clear();
    }

    /// <summary>
    /// Removes the items without disposing them, so they can be shown again.
    /// </summary>
    internal void Detach()
    {
        foreach (ItemBase item in _items)
            item.SetParent(null);
        _items.Clear();
    }
}
#endregion

#region ItemBase
/// <summary>
/// An element of the viewer's own drawn user interface. Items form a tree under a pane; each has
/// bounds in the pane's content coordinates, a padding, a requested size and state flags.
/// Without children an item takes its requested size (RequestedWidth by RequestedHeight) plus padding; with children it
/// stacks them top to bottom, Spacing apart.
/// </summary>
abstract class ItemBase : IDisposable
{
    /// <summary>State bits: the pointer is over the item, and the item is pressed.</summary>
    internal const uint HoverFlag = 0x080000, PressedFlag = 0x200000;

    ItemBase _parent;
    PaneBase _pane;
    ItemList _children;
    RectF _bounds;
    uint _state;
    readonly PaddingF _padding = new PaddingF();

    internal void SetParent(ItemBase parent)
    {
        _parent = parent;
    }

    internal void SetPane(PaneBase pane)
    {
        _pane = pane;
    }

    internal void SetBounds(RectF bounds)
    {
        _bounds = bounds;
    }

    /// <summary>The parent item.</summary>
    internal ItemBase Parent { get { return _parent; } }

    /// <summary>The pane the item belongs to, through its parents.</summary>
    internal PaneBase Pane { get { return _pane ?? (_parent != null ? _parent.Pane : null); } }

    /// <summary>The children.</summary>
    internal ItemList Children { get { return _children ?? (_children = new ItemList(this)); } }

    internal PaddingF Padding { get { return _padding; } }

    /// <summary>Space between stacked children.</summary>
    internal float Spacing { get; set; }

    /// <summary>Requested content width and height.</summary>
    internal float RequestedWidth { get; set; }
    internal float RequestedHeight { get; set; }

    /// <summary>Bounds in content coordinates.</summary>
    internal RectF Bounds { get { return _bounds; } }
    internal float Left { get { return _bounds.Left; } }
    internal float Top { get { return _bounds.Top; } }
    internal float Right { get { return _bounds.Right; } }
    internal float Bottom { get { return _bounds.Bottom; } }
    internal float Width { get { return _bounds.Width; } }
    internal float Height { get { return _bounds.Height; } }

    /// <summary>Width and height inside the padding.</summary>
    internal float InnerWidth { get { return _bounds.Width - _padding.Left - _padding.Right; } }
    internal float InnerHeight { get { return _bounds.Height - _padding.Top - _padding.Bottom; } }

    /// <summary>Device pixels per device-independent pixel.</summary>
    internal float PixelScale { get { return DpiScale.ScaleAverage; } }

    /// <summary>Right-to-left flow, from the pane.</summary>
    internal bool IsRightToLeft { get { PaneBase pane = Pane; return pane != null && pane.FlowDirection == FlowDirection.RightToLeft; } }

    /// <summary>Whether the keyboard focus cue is drawn.</summary>
    internal bool ShowFocusCue { get; set; }

    internal bool Pressed
    {
        get { return HasState(PressedFlag); }
        set { SetState(PressedFlag, value); }
    }

    internal bool HasState(uint mask)
    {
        return (_state & mask) != 0;
    }

    internal void SetState(uint mask, bool on)
    {
        uint state = on ? _state | mask : _state & ~mask;
        if (state != _state)
        {
            _state = state;
            Invalidate();
        }
    }

    /// <summary>Asks the pane to draw again.</summary>
    internal void Invalidate()
    {
        PaneBase pane = Pane;
        if (pane != null)
            pane.InvalidateVisual();
    }

    /// <summary>Takes the keyboard focus within the pane.</summary>
    internal void Focus()
    {
        PaneBase pane = Pane;
        if (pane != null && CanFocus)
        {
            pane.FocusedItem = this;
            pane.Focus();
        }
    }

    /// <summary>Asks the pane to lay out its items again.</summary>
    internal void InvalidateLayout()
    {
        PaneBase pane = Pane;
        if (pane != null)
            pane.InvalidateItems();
    }

    internal virtual bool CanPress { get { return false; } }
    internal virtual bool CanFocus { get { return false; } }
    internal virtual bool CanSelect { get { return false; } }
    internal virtual bool CanDrag { get { return false; } }
    internal virtual bool CanNavigate { get { return false; } }
    internal virtual bool IsSelectable { get { return false; } }
    internal virtual bool Focusable { get { return false; } }

    /// <summary>Unhandled input goes on to the parent.</summary>
    internal virtual void HandleInput(InputEventArgs e)
    {
        if (!e.IsHandled && _parent != null)
            _parent.HandleInput(e);
    }

    internal virtual void OnKeyDown(KeyEventArgs2 e)
    {
        if (!e.IsHandled && _parent != null)
            _parent.OnKeyDown(e);
    }

    #region layout

    /// <summary>The size the item needs, padding included.</summary>
    internal virtual void Measure(float availableWidth, float availableHeight, out float width, out float height)
    {
        width = Math.Max(0, RequestedWidth);
        height = Math.Max(0, RequestedHeight);
        if (_children != null && _children.Count > 0)
        {
            width = 0;
            height = 0;
            for (int i = 0; i < _children.Count; i++)
            {
                float w, h;
                _children[i].Measure(availableWidth, availableHeight, out w, out h);
                width = Math.Max(width, w);
                height += h + (i > 0 ? Spacing : 0);
            }
        }
        width += _padding.Left + _padding.Right;
        height += _padding.Top + _padding.Bottom;
    }

    /// <summary>Places the item at (x, y) with its measured size, and its children inside.</summary>
    internal virtual void Arrange(float x, float y, float availableWidth, float availableHeight)
    {
        float w, h;
        Measure(availableWidth, availableHeight, out w, out h);
        _bounds = new RectF(x, y, w, h);
        if (_children == null)
            return;
        float top = y + _padding.Top;
        for (int i = 0; i < _children.Count; i++)
        {
            ItemBase child = _children[i];
            float cw, ch;
            child.Measure(availableWidth, availableHeight, out cw, out ch);
            float inner = w - _padding.Left - _padding.Right;
            child.Arrange(x + _padding.Left + (inner - cw) / 2, top, cw, ch);
            top += ch + Spacing;
        }
    }

    /// <summary>The deepest item at (x, y) in content coordinates, or null.</summary>
    internal virtual ItemBase HitTest(float x, float y)
    {
        if (x < _bounds.Left || x >= _bounds.Right || y < _bounds.Top || y >= _bounds.Bottom)
            return null;
        if (_children != null)
        {
            for (int i = _children.Count - 1; i >= 0; i--)
            {
                ItemBase hit = _children[i].HitTest(x, y);
                if (hit != null)
                    return hit;
            }
        }
        return this;
    }
    #endregion

    #region drawing

    /// <summary>Draws the item moved by (x, y), within clip.</summary>
    internal virtual void Draw(float x, float y, RectF clip)
    {
        DrawSelection(x, y, clip);
        if (_children != null)
        {
            for (int i = 0; i < _children.Count; i++)
                _children[i].Draw(x, y, clip);
        }
    }

    internal virtual void DrawSelection(float x, float y, RectF clip)
    {
    }
    #endregion

    public virtual void Dispose()
    {
        if (_children != null)
            _children.Clear();
    }

    internal virtual void DiscardDeviceIndependentResources()
    {
        if (_children != null)
        {
            for (int i = 0; i < _children.Count; i++)
                _children[i].DiscardDeviceIndependentResources();
        }
    }
}
#endregion

#region ContentItem
/// <summary>
/// An item that draws content of its own, above its selection.
/// </summary>
abstract class ContentItem : ItemBase
{
    internal override void Draw(float x, float y, RectF clip)
    {
        DrawSelection(x, y, clip);
        DrawContent(x, y, clip);
    }

    internal virtual void DrawContent(float x, float y, RectF clip)
    {
    }
}
#endregion

#region ItemsControlBase
/// <summary>
/// An item that flows its children in rows, wrapping at the available width, or in columns,
/// wrapping at the available height when FlowInColumns is set. Children are Spacing apart.
/// </summary>
abstract class ItemsControlBase : ItemBase
{
    internal bool FlowInColumns { get; set; }

    internal override void Measure(float availableWidth, float availableHeight, out float width, out float height)
    {
        Flow(0, 0, availableWidth, availableHeight, false, out width, out height);
    }

    internal override void Arrange(float x, float y, float availableWidth, float availableHeight)
    {
        float w, h;
        Flow(x, y, availableWidth, availableHeight, true, out w, out h);
        SetBounds(new RectF(x, y, w, h));
    }

    void Flow(float x, float y, float availableWidth, float availableHeight, bool arrange, out float width, out float height)
    {
        PaddingF p = Padding;
        float limit = FlowInColumns ? availableHeight - p.Top - p.Bottom : availableWidth - p.Left - p.Right;
        float along = 0, across = 0, line = 0;
        ItemList items = Children;
        for (int i = 0; i < items.Count; i++)
        {
            float w, h;
            items[i].Measure(availableWidth, availableHeight, out w, out h);
            float size = FlowInColumns ? h : w, thickness = FlowInColumns ? w : h;
            if (along > 0 && along + size > limit)
            {
                across += line + Spacing;
                along = 0;
                line = 0;
            }
            if (arrange)
            {
                float ix, iy;
                if (FlowInColumns)
                {
                    ix = across;
                    iy = along;
                }
                else
                {
                    ix = IsRightToLeft ? Math.Max(limit, 0) - along - w : along;
                    iy = across;
                }
                items[i].Arrange(x + p.Left + ix, y + p.Top + iy, w, h);
            }
            along += size + Spacing;
            line = Math.Max(line, thickness);
        }
        float extent = across + line;
        float length = Math.Max(0, Math.Min(limit, along - Spacing));
        width = (FlowInColumns ? extent : Math.Max(length, limit)) + p.Left + p.Right;
        height = (FlowInColumns ? Math.Max(length, limit) : extent) + p.Top + p.Bottom;
    }
}
#endregion

#region ScrollItem
/// <summary>
/// A viewport over one content item, moved by a scroll offset.
/// </summary>
class ScrollItem : ItemBase
{
    float _offsetX, _offsetY;

    internal ItemBase Content
    {
        get { return Children.Count > 0 ? Children[0] : null; }
        set
        {
            Children.Detach();
            _offsetX = _offsetY = 0;
            if (value != null)
                Children.Add(value);
        }
    }

    internal float OffsetX { get { return _offsetX; } }
    internal float OffsetY { get { return _offsetY; } }

    internal override void Measure(float availableWidth, float availableHeight, out float width, out float height)
    {
        width = availableWidth;
        height = availableHeight;
    }

    internal override void Arrange(float x, float y, float availableWidth, float availableHeight)
    {
        SetBounds(new RectF(x, y, availableWidth, availableHeight));
        ItemBase content = Content;
        if (content != null)
            content.Arrange(x, y, availableWidth, availableHeight);
        ScrollTo(_offsetX, _offsetY);
    }

    /// <summary>Moves the offset, kept within the content's extent.</summary>
    internal void ScrollTo(float offsetX, float offsetY)
    {
        ItemBase content = Content;
        float maxX = content != null ? Math.Max(0, content.Width - Width) : 0;
        float maxY = content != null ? Math.Max(0, content.Height - Height) : 0;
        _offsetX = Math.Max(0, Math.Min(maxX, offsetX));
        _offsetY = Math.Max(0, Math.Min(maxY, offsetY));
        Invalidate();
    }

    /// <summary>
    /// Scrolls the item into view with the given margins around it. A negative alignment scrolls as
    /// little as needed; 0 to 1 puts the item at that fraction of the viewport.
    /// </summary>
    internal void ScrollIntoView(ItemBase item, float marginX, float marginY, float alignX, float alignY)
    {
        RectF r = item.Bounds;
        r.Offset(-Left, -Top);
        float x = _offsetX, y = _offsetY;
        if (alignX >= 0)
            x = r.Left - (Width - r.Width) * alignX;
        else if (r.Left - marginX < x)
            x = r.Left - marginX;
        else if (r.Right + marginX > x + Width)
            x = r.Right + marginX - Width;
        if (alignY >= 0)
            y = r.Top - (Height - r.Height) * alignY;
        else if (r.Top - marginY < y)
            y = r.Top - marginY;
        else if (r.Bottom + marginY > y + Height)
            y = r.Bottom + marginY - Height;
        ScrollTo(x, y);
    }

    internal override void Draw(float x, float y, RectF clip)
    {
        RectF view = Bounds;
        view.Offset(x, y);
        clip.IntersectFast(ref view);
        ItemBase content = Content;
        if (content != null && clip.HasSpace)
            content.Draw(x - _offsetX, y - _offsetY, clip);
    }

    internal override ItemBase HitTest(float x, float y)
    {
        if (base.HitTest(x, y) == null)
            return null;
        ItemBase content = Content;
        ItemBase hit = content != null ? content.HitTest(x + _offsetX, y + _offsetY) : null;
        return hit ?? this;
    }
}
#endregion
