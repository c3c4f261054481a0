/*
 * A field that draws an image and can be cut anywhere: MeasureLayout and MeasureOverflow both
 * accept the full space offered. Each split creates a new element that shares the same image but
 * has its own image fragment. It then sets the split-start or split-end flag on both pieces.
 */
using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class PictureElement : FieldElement
{
    public PictureElement(FieldBase field)
        : base(field)
    {
    }
    protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker)
    {
        return new FieldLayoutInfo { ContentLength = available };
    }
    protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo info)
    {
        // Both pieces are marked as split starts, and the new piece keeps this element's split-end
        // flag.
        var result = new PictureElement(Field) { Image = Image };
        result.ImageFragment = new RenderImageFragment(result.Image);
        result.IsSplitEnd = IsSplitEnd;
        result.IsSplitStart = true;
        IsSplitStart = true;
        return result;
    }
    protected internal override FieldElement.FieldLayoutInfo MeasureOverflow(double available, SplitRequest request, RenderTracker tracker)
    {
        return new FieldLayoutInfo { ContentLength = available };
    }
    protected internal override FieldElement SplitOverflow(FieldElement.FieldLayoutInfo info)
    {
        // For overflow the flags go the other way: both pieces are split ends, and the new piece
        // keeps the split-start flag.
        var result = new PictureElement(Field) { Image = Image };
        result.ImageFragment = new RenderImageFragment(result.Image);
        result.IsSplitStart = IsSplitStart;
        result.IsSplitEnd = true;
        IsSplitEnd = true;
        return result;
    }
    public override LayoutElement CreateEmpty()
    {
        return new PictureElement(Field);
    }
    public RenderImage Image
    {
        get
        {
            return (RenderImage)base.Render;
        }
        set
        {
            base.Render = value;
        }
    }
    public RenderImageFragment ImageFragment
    {
        get
        {
            return (RenderImageFragment)base.Fragment;
        }
        set
        {
            base.Fragment = value;
        }
    }
}
