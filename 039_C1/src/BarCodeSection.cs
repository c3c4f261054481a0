/*
 * Wraps a bar-code field as a layout element that never moves a split point: both measure
 * overrides return the offset they were given. Each split override makes a sibling section that
 * shares the same RenderBarCode but gets its own new fragment. The typed properties read and write
 * the base Render and Fragment through casts.
 */
using C1.WPF.Document;
using C1.WPF.FlexReport;

class BarCodeSection : FieldElement
{
	public BarCodeSection(FieldBase fieldBase)
		: base(fieldBase)
	{
	}

	protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double offset, SplitRequest info, RenderTracker mgr)
	{
		return new FieldElement.FieldLayoutInfo() { Value = offset };
	}

	protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo split)
	{
		// The new part and this one are both flagged as split starts. SplitOverflow does the same
		// with IsSplitEnd, and neither method copies the other flag across.
		var result = new BarCodeSection(Field) { BarCodeRender = BarCodeRender };
		result.BarCodeFragment = new RenderBarCodeFragment(result.BarCodeRender);
		result.IsSplitStart = true;
		IsSplitStart = true;
		return result;
	}

	protected internal override FieldElement.FieldLayoutInfo MeasureOverflow(double offset, SplitRequest info, RenderTracker mgr)
	{
		return new FieldElement.FieldLayoutInfo() { Value = offset };
	}

	protected internal override FieldElement SplitOverflow(FieldElement.FieldLayoutInfo split)
	{
		var result = new BarCodeSection(Field) { BarCodeRender = BarCodeRender };
		result.BarCodeFragment = new RenderBarCodeFragment(result.BarCodeRender);
		result.IsSplitEnd = true;
		IsSplitEnd = true;
		return result;
	}

	public override LayoutElement CreateEmpty()
	{
		return new BarCodeSection(Field);
	}

	public RenderBarCode BarCodeRender
	{
		get { return (RenderBarCode)base.Render; }
		set { base.Render = value; }
	}

	public RenderBarCodeFragment BarCodeFragment
	{
		get { return (RenderBarCodeFragment)base.Fragment; }
		set { base.Fragment = value; }
	}
}
