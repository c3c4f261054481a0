/*
 * A field that draws a shape and can be cut anywhere: MeasureLayout accepts the full space
 * offered. SplitFragment makes a new element with the same shape and its own shape fragment, and
 * marks both pieces as split starts.
 */
using C1.WPF.Document;
using C1.WPF.FlexReport;

internal class ShapeElement : FieldElement
{
    public ShapeElement(FieldBase field)
        : base(field)
    {
    }
    protected internal override FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker)
    {
        return new FieldLayoutInfo { ContentLength = available };
    }
    protected internal override FieldElement SplitFragment(FieldLayoutInfo info)
    {
        var result = new ShapeElement(Field) { Shape = Shape };
        result.ShapeFragment = new RenderShapeFragment(result.Shape);
        result.IsSplitStart = true;
        IsSplitStart = true;
        return result;
    }
    public override LayoutElement CreateEmpty()
    {
        return new ShapeElement(Field);
    }
    public RenderShape Shape
    {
        get
        {
            return (RenderShape)base.Render;
        }
        set
        {
            base.Render = value;
        }
    }
    public RenderShapeFragment ShapeFragment
    {
        get
        {
            return (RenderShapeFragment)base.Fragment;
        }
        set
        {
            base.Fragment = value;
        }
    }
}
