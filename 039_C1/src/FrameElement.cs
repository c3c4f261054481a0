/*
 * A field that frames one child list area inside a render area with borders around it. Create
 * builds the frame, its area and fragment, and an empty child list wired into both. For a vertical
 * split, MeasureLayout either takes the whole space when the child ends within it, or passes a
 * reduced request on to the child. CreateSplitPart then either moves the whole child into the new
 * piece or splits the child through AppendSplit, and recomputes the bounds of both pieces.
 * Rendering records this frame's forced break and then renders the child, offset by the top
 * border.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class FrameElement : FieldElement
{
    /// <summary>
    /// Measure holds the child's own split result. A null Measure means the child fits whole.
    /// </summary>
    private class FrameLayoutInfo : FieldElement.FieldLayoutInfo
    {
        public ValueBase Measure;
    }

    public ChildListArea ChildFrameElement;
    public LinkBookmarkBuilder Cache;
    protected FrameElement(FieldBase field)
        : base(field)
    {
    }
    protected override LayoutElement CreateSplitPart(ValueBase split)
    {
        var info = (FrameLayoutInfo)split;
        var result = new FrameElement(Field);
        result.Render = Render;
        result.Fragment = Fragment.CreateSame();
        result.IsTopEdge = IsTopEdge;
        result.IsBottomEdge = IsBottomEdge;
        double remaining;
        // remaining is the inner height left below the child's bottom, or below the cut when there
        // is no child.
        if (ChildFrameElement != null)
        {
            remaining = InnerHeight - ChildFrameElement.Bottom;
        }
        else
        {
            remaining = InnerHeight - split.Value;
        }
        double childBottom;
        // With no child split, the whole child fragment is detached from this frame's fragment and
        // moved to the new piece, and this frame is left with no child.
        if (info.Measure == null)
        {
            if (ChildFrameElement != null)
            {
                ChildFrameElement.Fragment.ParentFragment.ChildFragments.Remove(ChildFrameElement.Fragment);
                result.Fragment.ChildFragments.Add(ChildFrameElement.Fragment);
                result.ChildFrameElement = ChildFrameElement;
                result.ChildFrameElement.Parent = result;
                ChildFrameElement = null;
            }
            childBottom = 0;
        }
        else
        {
            // Otherwise the child itself splits. AppendSplit returns the new child piece, this
            // frame's child restarts at top 0, and its bottom then feeds the height of the
            // remaining part.
            result.ChildFrameElement = (ChildListArea)(this.ChildFrameElement.AppendSplit(info.Measure));
            result.ChildFrameElement.Parent = result;
            result.Fragment.ChildFragments.Add(result.ChildFrameElement.Fragment);
            this.ChildFrameElement.Top = 0;
            childBottom = this.ChildFrameElement.Bottom;
        }
        // With borders repeated at the cut, the new piece also gets a bottom border and the rest
        // also gets a top border. Example: split value 300, borders of 5, remaining 40 and child
        // bottom 120 give heights of 305 and 170.
        if (Render.BordersSplitVertMode != BordersSplitMode.None)
        {
            result.Bounds = new Rect(this.Left, this.Top, Width, split.Value + BottomBorderWidth);
            Bounds = new Rect(this.Left, this.Top, Width, childBottom + remaining + TopBorderWidth + BottomBorderWidth);
        }
        else
        {
            result.Bounds = new Rect(this.Left, this.Top, Width, split.Value);
            Bounds = new Rect(this.Left, this.Top, Width, childBottom + remaining + BottomBorderWidth);
        }
        // The cut is an inner edge for both pieces: the new piece has no bottom edge and this
        // element no top edge.
        result.IsBottomEdge = false;
        IsTopEdge = false;
        return result;
    }
    protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo info)
    {
        throw new InvalidOperationException();
    }
    protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker)
    {
        // Everything fits when there is no child, or when the space reaches the child's bottom.
        // The content length is then the full space offered.
        if (ChildFrameElement == null || DoubleExtensions.IsGreaterOrEqual(available, ChildFrameElement.Bottom))
        {
            return new FrameLayoutInfo { ContentLength = available, Measure = null };
        }
        SplitRequest childRequest;
        childRequest = new SplitRequest();
        // The child is asked for the space below its own top, so 500 available with the child at
        // top 20 gives a request of 480.
        childRequest.Length = available - ChildFrameElement.Top;
        childRequest.Source = request.Source;
        childRequest.Position = request.Position;
        if (Render.BordersSplitVertMode != BordersSplitMode.None)
        {
            // Keeps room for the bottom border that is repeated at the cut.
            childRequest.Position -= BottomBorderWidth;
        }
        ValueBase childSplit = ChildFrameElement.Split(childRequest, tracker);
        if (childSplit == null)
        {
            return null;
        }
        // Adds the child's top to turn the child's cut into this frame's coordinates.
        return new FrameLayoutInfo { ContentLength = childSplit.Value + ChildFrameElement.Top, Measure = childSplit };
    }
    public override bool HasChildren
    {
        get
        {
            return ChildFrameElement != null;
        }
    }
    public override IList<LayoutElement> Children
    {
        get
        {
            if (ChildFrameElement != null)
            {
                // A new one-element array is built on each read, so changes to it do not reach
                // ChildFrameElement.
                return new LayoutElement[] { ChildFrameElement };
            }
            return null;
        }
    }
    public override LayoutElement CreateEmpty()
    {
        return new FrameElement(Field);
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as FrameElement;
        if (other != null)
        {
            // The child is copied through Clone rather than referenced, so each frame holds its
            // own child element.
            ChildFrameElement = other.ChildFrameElement == null ? null : (ChildListArea)other.ChildFrameElement.Clone();
        }
    }
    public void SetContentWidth(double width)
    {
        if (ChildFrameElement == null)
        {
            return;
        }
        // The child gets the width inside the left and right border thickness, so a width of 200
        // with borders of 2 and 3 leaves 195.
        var thickness = Field.GetBorderThickness();
        double innerWidth = width - thickness.Left - thickness.Right;
        ChildFrameElement.SetAvailableWidth(innerWidth);
    }
    public override void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
        base.Render2(report, breaks, x, y, clipTop, clipBottom);
        if (ChildFrameElement != null)
        {
            // The child is drawn below the top border at its own offset, and clipped to the space
            // between the top and bottom borders.
            ChildFrameElement.Render2(report, breaks, x, y + TopBorderWidth + ChildFrameElement.Top, clipTop + TopBorderWidth, clipBottom - BottomBorderWidth);
        }
    }
    public static FrameElement Create(FieldBase field)
    {
        var tb = new FrameElement(field);
        tb.Cache = new LinkBookmarkBuilder(field.ParentReport.RootReport);
        tb.Render = new RenderArea();
        tb.Fragment = new RenderAreaFragment((RenderArea)tb.Render);
        tb.ChildFrameElement = ChildListArea.Create();
        tb.ChildFrameElement.Parent = tb;
        tb.Render.ChildObjects.Add(tb.ChildFrameElement.Render);
        tb.Fragment.ChildFragments.Add(tb.ChildFrameElement.Fragment);
        return tb;
    }
}
