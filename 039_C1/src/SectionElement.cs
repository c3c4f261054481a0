/*
 * A report section in the flow, made of sub-section rows drawn in a render area. A horizontal
 * split runs in two steps. First, SplitInner asks each row to split for the same request and keeps
 * the narrowest result. Then CreateSplitCopy cuts each row at its own result, gathers the new row
 * pieces into a new section and narrows this one. Rendering records forced breaks and adds soft
 * breaks below rows that cannot split. Through FlowItem it exposes index, count and width, and
 * setting the width resizes each row to the inner width.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class SectionElement : FlowAreaBase, FlowItem
{
    private const int FlagPageBreakAfter = 1 << 2;
    private const int FlagKeepTogether = 1 << 3;
    internal const int FlagSectionBreak = (1 << 4);
    public Section Section;
    public SectionTypeEnum SectionType;
    /// <summary>
    /// Rows belong to this section: CopyFrom deep-copies them, and split pieces re-parent them.
    /// </summary>
    public readonly ElementList<SubSectionFragment> Rows = new ElementList<SubSectionFragment>();
    public ColumnMode Footer;
    public int Index;
    public int Count;
    public SectionElement(Section section)
    {
        Section = section;
    }
    public override LayoutElement CreateEmpty()
    {
        return new SectionElement(Section);
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as SectionElement;
        if (other != null)
        {
            SectionType = other.SectionType;
            Rows.CopyListFrom(other.Rows, this);
            Footer = other.Footer;
            Index = other.Index;
            Count = other.Count;
        }
    }
    protected override LayoutElement CreateSplitCopy(ValueBase split)
    {
        // The new piece shares this section's render area but gets its own fragment and a copy of
        // the section settings.
        var info = (SectionLayoutInfo)split;
        var result = new SectionElement(Section);
        result.RenderArea = RenderArea;
        result.Fragment2 = new RenderAreaFragment(result.RenderArea);
        result.SplitBehavior = SplitBehavior;
        result.SectionType = SectionType;
        result.IsKeepTogether = IsKeepTogether;
        result.IsPageBreakAfter = IsPageBreakAfter;
        result.PageBreak = PageBreak;
        result.Footer = Footer;
        result.Index = Index;
        result.Count = Count;
        result.IsLeftEdge = IsLeftEdge;
        result.IsRightEdge = IsRightEdge;
        // Row i uses part i, so Parts needs one entry per row in the same order, as SplitInner
        // builds it.
        for (int i = 0; i < info.Parts.Length; i++)
        {
            SubSectionFragment.SplitResult part = info.Parts[i];
            SubSectionFragment row = (SubSectionFragment)(Rows[i].AppendVerticalSplit(part));
            result.Rows.Add(row);
            row.Parent = result;
            result.Fragment2.ChildFragments.Add(row.Fragment);
        }
        // Example: width 400 cut at 150 leaves 250 for this section. With repeated borders of 5 on
        // each side, the rest becomes 255 and the new piece 155.
        double remaining = this.Width - info.Value;
        var newBounds = Bounds;
        newBounds.Width = info.Value;
        if (RenderArea.BordersSplitHorzMode != BordersSplitMode.None)
        {
            remaining += LeftBorderWidth;
            newBounds.Width += RightBorderWidth;
        }
        result.Bounds = newBounds;
        this.Width = remaining;
        // The cut becomes an inner edge: no right edge on the new piece and no left edge on this
        // one.
        result.IsRightEdge = false;
        IsLeftEdge = false;
        return result;
    }
    protected override LayoutElement CreateSplitPart(ValueBase split)
    {
        // The piece built by the base class gets this section's settings copied as well.
        var result = (SectionElement)base.CreateSplitPart(split);
        result.SectionType = SectionType;
        result.IsKeepTogether = IsKeepTogether;
        result.IsPageBreakAfter = IsPageBreakAfter;
        result.PageBreak = PageBreak;
        result.Footer = Footer;
        return result;
    }
    public bool FitsWidth(double width)
    {
        return DoubleExtensions.IsGreaterOrEqual(width, Bounds.Width);
    }
    public bool FitsHeight(double height)
    {
        return DoubleExtensions.IsGreaterOrEqual(height, Bounds.Height);
    }
    public override void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
        if (PageBreak != ForcePageBreakEnum.None)
        {
            breaks.ApplyForcePageBreak(PageBreak, x, y, clipTop, clipBottom, Height);
        }
        foreach (SubSectionFragment row in Rows)
        {
            row.Render2(report, breaks, x, y + TopBorderWidth + row.Top, clipTop + TopBorderWidth, clipBottom - BottomBorderWidth);
            // A row that cannot split gets a soft break at its bottom, added only when that lies
            // above clipBottom.
            if (row.IsUnsplittable && DoubleExtensions.IsLessThan(y + TopBorderWidth + row.Bottom, clipBottom))
            {
                breaks.AddBreak(y + TopBorderWidth + row.Bottom, BreakKind.Soft, true);
            }
        }
    }
    public override ValueBase SplitInner(SplitRequest request, RenderTracker tracker)
    {
        double splitAt, available;
        // Sections split horizontally with SplitIfNeeded, whatever their own split behavior is set
        // to.
        if (!ComputeHorizontalSplit(request, tracker, SplitBehavior.SplitIfNeeded, out splitAt, out available))
        {
            return null;
        }
        SplitRequest rowRequest;
        rowRequest = new SplitRequest();
        rowRequest.Length = available;
        rowRequest.Source = request.Source;
        rowRequest.Position = request.Position;
        // Keeps room for the right border that is repeated at the cut.
        if (RenderArea.BordersSplitHorzMode != BordersSplitMode.None)
        {
            rowRequest.Position -= RightBorderWidth;
        }
        // All rows get the same request, and the narrowest result wins. Rows cut at 180, 150 and
        // 170 give 150 plus the left border. A single row that cannot split cancels the whole
        // split.
        SubSectionFragment.SplitResult[] parts = new SubSectionFragment.SplitResult[Rows.Count];
        double minLength = double.MaxValue;
        for (int i = 0; i < Rows.Count; i++)
        {
            parts[i] = (SubSectionFragment.SplitResult)Rows[i].SplitInner(rowRequest, tracker);
            if (parts[i] == null)
            {
                return null;
            }
            minLength = Math.Min(minLength, parts[i].Value);
        }
        return new SectionLayoutInfo() { Value = minLength + LeftBorderWidth, Parts = parts };
    }
    public override bool HasChildren
    {
        get
        {
            return Rows.Count > 0;
        }
    }
    public override IList<LayoutElement> Children
    {
        get
        {
            return Rows;
        }
    }
    public class SectionLayoutInfo : ValueBase
    {
        public SubSectionFragment.SplitResult[] Parts;
    }
    public bool IsPageBreakAfter
    {
        get
        {
            return GetFlag(FlagPageBreakAfter);
        }
        set
        {
            SetFlag(FlagPageBreakAfter, value);
        }
    }
    public bool IsKeepTogether
    {
        get
        {
            return GetFlag(FlagKeepTogether);
        }
        set
        {
            SetFlag(FlagKeepTogether, value);
        }
    }
    #region FlowItem Members
    int FlowItem.Index
    {
        get
        {
            return Index;
        }
        set
        {
            Index = value;
        }
    }
    int FlowItem.Count
    {
        get
        {
            return Count;
        }
        set
        {
            Count = value;
        }
    }
    void FlowItem.SetWidth(double width)
    {
        // The section's width is set first, so the inner width passed to the rows already excludes
        // this section's border widths.
        Width = width;
        double innerWidth = InnerWidth;
        foreach (SubSectionFragment row in Rows)
        {
            row.Width = innerWidth;
        }
    }
    void FlowItem.Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
        Render2(report, breaks, x, y, clipTop, clipBottom);
    }
    #endregion
}
