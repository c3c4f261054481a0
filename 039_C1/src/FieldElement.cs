/*
 * Base for a single report field placed in the layout, carrying its split rules, anchoring and
 * split limits. Vertical splits (Split, then CreateSplitPart) and horizontal ones (SplitInner,
 * then CreateSplitCopy) share one path, parameterised by a SplitAxis. SplitAlong checks where a
 * cut may fall and measures the content. MakeSplitPart then builds the new piece and copies the
 * settings onto it. Subclasses supply MeasureLayout and SplitFragment. By default, MeasureOverflow
 * returns null and SplitOverflow throws.
 */
using System;
using System.Collections.Generic;
using C1.WPF.Document;
using C1.WPF.FlexReport;

internal abstract class FieldElement : LayoutElement
{
    public FieldBase Field;
    public SplitBehavior SplitRule;
    public SplitBehavior PageSplitRule;
    public AnchorEnum AnchorMode;
    public double SplitOffset;
    public double SplitLimit;
    public FieldElement(FieldBase field)
    {
        Field = field;
    }
    protected internal abstract FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker);
    protected internal abstract FieldElement SplitFragment(FieldLayoutInfo info);
    /// <summary>
    /// The axis creates the new piece and sets the bounds of both pieces. Afterwards the new
    /// piece's keep-end mark and this element's keep-start mark are cleared.
    /// </summary>
    private FieldElement MakeSplitPart(FieldLayoutInfo info, SplitAxis axis)
    {
        FieldElement result = axis.CreatePart(this, info);
        result.PageSplitRule = PageSplitRule;
        result.SplitRule = SplitRule;
        result.AnchorMode = AnchorMode;
        result.SplitOffset = SplitOffset;
        result.SplitLimit = SplitLimit;
        result.EdgeFlags = EdgeFlags;
        axis.SplitBounds(this, result, info);
        axis.SetKeepEnd(result, false);
        axis.SetKeepStart(this, false);
        return result;
    }
    /// <summary>
    /// Returns null when no split is possible. That happens when ComputeSplit refuses, when
    /// measuring yields nothing, or when a request with a Source is not exactly filled by the
    /// measured content.
    /// </summary>
    private ValueBase SplitAlong(SplitRequest request, RenderTracker tracker, SplitAxis axis)
    {
        double splitAt, available;
        double startInset = axis.GetStartInset(this);
        double endInset = axis.GetEndInset(this);
        BordersSplitMode bordersMode = axis.GetBordersSplitMode(this);
        if (!ComputeSplit(request, tracker, axis.GetSplitBehavior(this), bordersMode, axis.GetExtent(this), startInset, axis.GetEndInset(this), out splitAt, out available))
        {
            return null;
        }
        FieldLayoutInfo info = axis.MeasureSplit(this, available, request, tracker);
        if (info == null)
        {
            return null;
        }
        if (!DoubleExtensions.AlmostEquals(info.ContentLength, available) && request.Source != null)
        {
            return null;
        }
        // Value is the cut position counted from the element's start, so content 200 with a start
        // inset of 10 gives 210. OuterLength also adds the end inset when the borders split mode
        // is not None and the request has no Source.
        info.Value = info.ContentLength + startInset;
        info.OuterLength = info.Value;
        if (bordersMode != BordersSplitMode.None && request.Source == null)
        {
            info.OuterLength += endInset;
        }
        return info;
    }
    protected internal virtual FieldLayoutInfo MeasureOverflow(double available, SplitRequest request, RenderTracker tracker)
    {
        return null;
    }
    protected internal virtual FieldElement SplitOverflow(FieldLayoutInfo info)
    {
        throw new InvalidOperationException();
    }
    protected override LayoutElement CreateSplitPart(ValueBase split)
    {
        return MakeSplitPart((FieldLayoutInfo)split, SplitAxis.VerticalAxis);
    }
    protected override LayoutElement CreateSplitCopy(ValueBase split)
    {
        return MakeSplitPart((FieldLayoutInfo)split, SplitAxis.HorizontalAxis);
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as FieldElement;
        if (other != null)
        {
            SplitRule = other.SplitRule;
            PageSplitRule = other.PageSplitRule;
            AnchorMode = other.AnchorMode;
            SplitOffset = other.SplitOffset;
            SplitLimit = other.SplitLimit;
        }
    }
    /// <summary>
    /// Only records a forced page break over this element's height. Subclasses add their own
    /// drawing or breaks after calling this.
    /// </summary>
    public override void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
        if (PageBreak != ForcePageBreakEnum.None)
        {
            breaks.ApplyForcePageBreak(PageBreak, x, y, clipTop, clipBottom, Height);
        }
    }
    public override ValueBase Split(SplitRequest request, RenderTracker tracker)
    {
        return SplitAlong(request, tracker, SplitAxis.VerticalAxis);
    }
    public override ValueBase SplitInner(SplitRequest request, RenderTracker tracker)
    {
        return SplitAlong(request, tracker, SplitAxis.HorizontalAxis);
    }
    public override bool HasChildren
    {
        get
        {
            return false;
        }
    }
    public override IList<LayoutElement> Children
    {
        get
        {
            return null;
        }
    }
    /// <summary>
    /// A split result: Value, inherited from ValueBase, is the cut position, ContentLength is the
    /// measured content, and OuterLength also counts the end inset where it applies.
    /// </summary>
    public class FieldLayoutInfo : ValueBase
    {
        public double ContentLength;
        public double OuterLength;
    }
}
