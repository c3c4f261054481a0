/*
 * Abstract base for each element of the report layout tree. Position and size are stored in the
 * render fragment, so Bounds, its parts and the edge flags all read and write Fragment.
 * ComputeSplit decides whether and where an element may be cut for a split request. Subclasses
 * measure their content and then build the pieces through AppendSplit or AppendVerticalSplit. Both
 * of these record each piece in a SectionGroup grid by row and column, and that grid is shared by
 * every piece split from one element.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.FlexReport;

internal abstract class LayoutElement
{
    /// <summary>
    /// When a request without a Source reaches the element's end inset, the cut is moved back this
    /// far before the end inset.
    /// </summary>
    protected const double SplitMargin = 15;
    private const int FlagSplitStart = (1 << 0);
    private const int FlagSplitEnd = (1 << 1);
    protected const int FlagBreakAfter = 4;
    /// <summary>
    /// Bit set holding split start, split end and subclass flags. CopyFrom copies it whole.
    /// </summary>
    private int flags;
    public LayoutElement Parent;
    public BookmarkInfo Context;
    /// <summary>
    /// Grid shared by all pieces split from one element. Row and Column give this piece's cell in
    /// it.
    /// </summary>
    public SectionGroup Grid;
    public int Column;
    public int Row;
    public RenderObject Render;
    public RenderFragment Fragment;
    public Thickness Margin;
    public Thickness Padding;
    protected abstract LayoutElement CreateSplitPart(ValueBase split);
    public abstract LayoutElement CreateEmpty();
    public abstract ValueBase Split(SplitRequest request, RenderTracker tracker);
    public abstract bool HasChildren { get; }
    public abstract IList<LayoutElement> Children { get; }
    protected bool GetFlag(int flag)
    {
        return Utils.GetFlag(flags, flag);
    }
    protected void SetFlag(int flag, bool value)
    {
        Utils.SetFlag(ref flags, flag, value);
    }
    /// <summary>
    /// Returns false when the element must not be cut. Otherwise splitAt is the cut position and
    /// available is the content length between the insets.
    /// </summary>
    protected bool ComputeSplit(SplitRequest request, RenderTracker tracker, SplitBehavior behavior, BordersSplitMode bordersMode, double extent, double startInset, double endInset, out double splitAt, out double available)
    {
        splitAt = request.Length;
        available = splitAt;
        if (behavior == SplitBehavior.DoNotSplit)
        {
            return false;
        }
        // KeepTogether refuses a request without a Source only while the tracker reports the
        // render object as unvisited. The object is then tracked, so a later request for it can go
        // on to split.
        if (request.Source == null && behavior == SplitBehavior.KeepTogether && !tracker.IsVisited(Render))
        {
            tracker.Track(Render);
            return false;
        }
        // No cut may fall inside the start inset.
        if (DoubleExtensions.IsLessOrEqual(splitAt, startInset))
        {
            return false;
        }
        // A request that reaches the end inset means no split when it has a Source. Without a
        // Source, the cut is pulled back by SplitMargin: extent 500, end inset 10 and request 600
        // give a cut at 475.
        if (DoubleExtensions.IsGreaterOrEqual(splitAt, extent - endInset))
        {
            if (request.Source != null)
            {
                return false;
            }
            splitAt = extent - endInset - SplitMargin;
        }
        // With a Source and repeated borders, the end inset must not exceed the request's
        // Position.
        if (request.Source != null && bordersMode != BordersSplitMode.None && DoubleExtensions.IsGreaterThan(endInset, request.Position))
        {
            return false;
        }
        // Example: a cut at 475 with insets of 10 at each end and repeated borders leaves 455 of
        // content. A result of zero or less refuses the split.
        available = splitAt - startInset;
        if (bordersMode != BordersSplitMode.None && request.Source == null)
        {
            available -= endInset;
            if (DoubleExtensions.IsLessOrEqual(available, 0))
            {
                return false;
            }
        }
        return true;
    }
    protected bool ComputeVerticalSplit(SplitRequest request, RenderTracker tracker, SplitBehavior behavior, out double splitAt, out double available)
    {
        return ComputeSplit(request, tracker, behavior, Render.BordersSplitVertMode, Height, TopBorderWidth, BottomBorderWidth, out splitAt, out available);
    }
    protected bool ComputeHorizontalSplit(SplitRequest request, RenderTracker tracker, SplitBehavior behavior, out double splitAt, out double available)
    {
        return ComputeSplit(request, tracker, behavior, Render.BordersSplitHorzMode, Width, LeftBorderWidth, RightBorderWidth, out splitAt, out available);
    }
    protected virtual LayoutElement CreateSplitCopy(ValueBase split)
    {
        throw new InvalidOperationException();
    }
    public virtual void CopyFrom(LayoutElement source)
    {
        // Render is shared with the source, but the fragment is a new one of the same kind filled
        // by AssignFrom. Since the bounds live on the fragment, the two elements can be resized
        // separately.
        flags = source.flags;
        Render = source.Render;
        Fragment = source.Fragment.CreateSame();
        Fragment.AssignFrom(source.Fragment);
        Margin = source.Margin;
        Padding = source.Padding;
    }
    /// <summary>
    /// Makes the copy through the subclass's CreateEmpty and CopyFrom. Parent is not copied.
    /// </summary>
    public LayoutElement Clone()
    {
        LayoutElement result = CreateEmpty();
        result.CopyFrom(this);
        return result;
    }
    public void SetMarginsFromBorder(Border border)
    {
        Margin = new Thickness(border.Left.ActualWidth, border.Top.ActualWidth, border.Right.ActualWidth, border.Bottom.ActualWidth);
    }
    public virtual void RenderOverflow(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
    }
    public virtual void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
    }
    public virtual ValueBase SplitInner(SplitRequest request, RenderTracker tracker)
    {
        return null;
    }
    /// <summary>
    /// Horizontal split: the new piece takes this element's cell, and this element's Column grows
    /// by one while it is appended to the end of its row. In a fresh grid, the new piece replaces
    /// the empty cell at column 0 and this element becomes column 1.
    /// </summary>
    public LayoutElement AppendVerticalSplit(ValueBase split)
    {
        LayoutElement result = CreateSplitCopy(split);
        // The first split creates the grid with one row holding one empty cell, the cell this
        // element occupies.
        if (Grid == null)
        {
            Grid = new SectionGroup();
            Grid.AddRow().Add(null);
        }
        result.Grid = Grid;
        result.Column = Column;
        result.Row = Row;
        Column += 1;
        Grid.Rows[result.Row][result.Column] = result;
        Grid.Rows[Row].Add(this);
        return result;
    }
    /// <summary>
    /// Vertical split. The new part takes this element's cell and this element moves down to the
    /// first cell of a newly added row.
    /// </summary>
    public LayoutElement AppendSplit(ValueBase split)
    {
        LayoutElement result = CreateSplitPart(split);
        // Margin and padding carry over, so both pieces compute the same border widths.
        result.Margin = Margin;
        result.Padding = Padding;
        if (Grid == null)
        {
            Grid = new SectionGroup();
            Grid.AddRow().Add(null);
        }
        result.Grid = Grid;
        result.Column = Column;
        result.Row = Row;
        Row += 1;
        Grid.Rows[result.Row][result.Column] = result;
        Column = 0;
        // The new row is appended at the end of the grid, so Row matches its index only when this
        // element was in the last row.
        Grid.AddRow().Add(this);
        return result;
    }
    /// <summary>
    /// Stored on the render object, which split pieces share, so they also share the same value.
    /// </summary>
    public ForcePageBreakEnum PageBreak
    {
        get
        {
            return Render.LayoutBreak;
        }
        set
        {
            Render.LayoutBreak = value;
        }
    }
    public Rect Bounds
    {
        get
        {
            return Fragment.Bounds;
        }
        set
        {
            Fragment.Bounds = value;
        }
    }
    /// <summary>
    /// Setting one dimension rebuilds the Rect and keeps the other three values.
    /// </summary>
    public double Width
    {
        get
        {
            return Fragment.Bounds.Width;
        }
        set
        {
            var oldBounds = Fragment.Bounds;
            Fragment.Bounds = new Rect(oldBounds.X, oldBounds.Y, value, oldBounds.Height);
        }
    }
    public double Height
    {
        get
        {
            return Fragment.Bounds.Height;
        }
        set
        {
            var oldBounds = Fragment.Bounds;
            Fragment.Bounds = new Rect(oldBounds.X, oldBounds.Y, oldBounds.Width, value);
        }
    }
    public double Left
    {
        get
        {
            return Fragment.Bounds.X;
        }
        set
        {
            var oldBounds = Fragment.Bounds;
            Fragment.Bounds = new Rect(value, oldBounds.Y, oldBounds.Width, oldBounds.Height);
        }
    }
    public double Right
    {
        get
        {
            return Fragment.Bounds.Right;
        }
    }
    public double Top
    {
        get
        {
            return Fragment.Bounds.Y;
        }
        set
        {
            var oldBounds = Fragment.Bounds;
            Fragment.Bounds = new Rect(oldBounds.X, value, oldBounds.Width, oldBounds.Height);
        }
    }
    public double Bottom
    {
        get
        {
            return Fragment.Bounds.Bottom;
        }
    }
    public int EdgeFlags
    {
        get
        {
            return Fragment.EdgeFlags;
        }
        set
        {
            Fragment.EdgeFlags = value;
        }
    }
    public bool IsLeftEdge
    {
        get
        {
            return Fragment.IsLeftEdge;
        }
        set
        {
            Fragment.IsLeftEdge = value;
        }
    }
    public bool IsTopEdge
    {
        get
        {
            return Fragment.IsTopEdge;
        }
        set
        {
            Fragment.IsTopEdge = value;
        }
    }
    public bool IsRightEdge
    {
        get
        {
            return Fragment.IsRightEdge;
        }
        set
        {
            Fragment.IsRightEdge = value;
        }
    }
    public bool IsBottomEdge
    {
        get
        {
            return Fragment.IsBottomEdge;
        }
        set
        {
            Fragment.IsBottomEdge = value;
        }
    }
    public bool IsSplitStart
    {
        get
        {
            return GetFlag(FlagSplitStart);
        }
        set
        {
            SetFlag(FlagSplitStart, value);
        }
    }
    public bool IsSplitEnd
    {
        get
        {
            return GetFlag(FlagSplitEnd);
        }
        set
        {
            SetFlag(FlagSplitEnd, value);
        }
    }
    /// <summary>
    /// Size inside the border widths. For example, height 100 with a top border of 5 and none at
    /// the bottom, on an inner edge, gives 95.
    /// </summary>
    public double InnerWidth
    {
        get
        {
            return Bounds.Width - LeftBorderWidth - RightBorderWidth;
        }
    }
    public double InnerHeight
    {
        get
        {
            return Bounds.Height - TopBorderWidth - BottomBorderWidth;
        }
    }
    /// <summary>
    /// The border widths count half the margin plus the padding. They return 0 on an inner edge of
    /// a split piece unless borders are repeated. Left and right test the horizontal split mode,
    /// top and bottom the vertical split mode.
    /// </summary>
    public double LeftBorderWidth
    {
        // Left and right look only at the horizontal split mode.
        get
        {
            if (!IsLeftEdge && Render.BordersSplitHorzMode == BordersSplitMode.None)
            {
                return 0;
            }
            return Margin.Left / 2 + Padding.Left;
        }
    }
    public double TopBorderWidth
    {
        get
        {
            if (!IsTopEdge && Render.BordersSplitVertMode == BordersSplitMode.None)
            {
                return 0;
            }
            return Margin.Top / 2 + Padding.Top;
        }
    }
    public double RightBorderWidth
    {
        get
        {
            if (!IsRightEdge && Render.BordersSplitHorzMode == BordersSplitMode.None)
            {
                return 0;
            }
            return Margin.Right / 2 + Padding.Right;
        }
    }
    public double BottomBorderWidth
    {
        get
        {
            if (!IsBottomEdge && Render.BordersSplitVertMode == BordersSplitMode.None)
            {
                return 0;
            }
            return Margin.Bottom / 2 + Padding.Bottom;
        }
    }
}
