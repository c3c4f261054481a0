/*
 * Places a set of section elements side by side as the columns of a single layout element. Create
 * takes the given list as its own and sets each section's parent to the new group. It adds each
 * section's render object and fragment to a new shared render area and fragment. It lays the
 * sections out left to right at one fixed column width. The group does not split: Split returns
 * null and CreateSplitPart throws. Its FlowItem members keep no index or count, and its
 * FlowItem.Render2 draws nothing.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class ColumnGroupElement : ReportAreaBase, FlowItem
{
    private ElementList<SectionElement> sections;
    private ColumnGroupElement()
    {
    }
    protected override LayoutElement CreateSplitPart(ValueBase split)
    {
        throw new InvalidOperationException();
    }
    public override LayoutElement CreateEmpty()
    {
        return new ColumnGroupElement();
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as ColumnGroupElement;
        if (other != null)
        {
            // A null list stays null. Otherwise each section is cloned and re-parented to this
            // group, so the copy holds its own section objects rather than the source's.
            sections = other.sections == null ? null : other.sections.CloneList(this);
        }
    }
    public override ValueBase Split(SplitRequest request, RenderTracker tracker)
    {
        return null;
    }
    public override bool HasChildren
    {
        get
        {
            return sections != null && sections.Count > 0;
        }
    }
    public override IList<LayoutElement> Children
    {
        get
        {
            return sections;
        }
    }
    public static ColumnGroupElement Create(ElementList<SectionElement> sections, double columnWidth)
    {
        var result = new ColumnGroupElement();
        result.sections = sections;
        result.RenderArea = new RenderArea();
        result.Fragment2 = new RenderAreaFragment(result.RenderArea);
        double maxHeight = 0;
        double x = 0;
        // Each section gets its own column slot. With a column width of 100, three sections sit at
        // x 0, 100 and 200, and maxHeight ends as the tallest section's height.
        foreach (SectionElement section in sections)
        {
            section.Parent = result;
            result.RenderArea.ChildObjects.Add(section.Render);
            result.Fragment2.ChildFragments.Add(section.Fragment);
            maxHeight = Math.Max(maxHeight, section.Height);
            section.Bounds = new Rect(x, 0, columnWidth, section.Height);
            x += columnWidth;
        }
        // Only the height is set here. The width stays zero until something assigns Width, such as
        // FlowItem.SetWidth.
        result.Bounds = new Rect(0, 0, 0, maxHeight);
        return result;
    }
    #region FlowItem Members
    int FlowItem.Index
    {
        get
        {
            return 0;
        }
        set
        {
        }
    }
    int FlowItem.Count
    {
        get
        {
            return 0;
        }
        set
        {
        }
    }
    void FlowItem.SetWidth(double width)
    {
        Width = width;
    }
    void FlowItem.Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
    }
    #endregion
}
