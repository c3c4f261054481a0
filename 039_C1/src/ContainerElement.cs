/*
 * A field element that holds child field elements inside a render area. It offers no split of its
 * own: MeasureLayout returns null and SplitFragment throws. Area and AreaFragment are typed views
 * of the base Render and Fragment. They cast on each read, so they throw InvalidCastException if
 * those members hold another kind of object.
 */
using System;
using System.Collections.Generic;

using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class ContainerElement : FieldElement
{
    private ElementList<FieldElement> children;
    public ContainerElement(FieldBase field)
        : base(field)
    {
    }
    protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker)
    {
        return null;
    }
    protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo info)
    {
        throw new InvalidOperationException();
    }
    public override LayoutElement CreateEmpty()
    {
        return new ContainerElement(Field);
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as ContainerElement;
        if (other != null)
        {
            // Children are deep-copied and re-parented to this container. A null list stays null.
            children = other.children == null ? null : other.children.CloneList(this);
        }
    }
    public RenderArea Area
    {
        get
        {
            return (RenderArea)base.Render;
        }
        set
        {
            base.Render = value;
        }
    }
    public RenderAreaFragment AreaFragment
    {
        get
        {
            return (RenderAreaFragment)base.Fragment;
        }
        set
        {
            base.Fragment = value;
        }
    }
    public override bool HasChildren
    {
        get
        {
            return children != null && children.Count > 0;
        }
    }
    public override IList<LayoutElement> Children
    {
        get
        {
            // The list is created on first read, so Children never returns null. HasChildren reads
            // the field directly and does not create it.
            if (children == null)
            {
                children = new ElementList<FieldElement>();
            }
            return children;
        }
    }
}
