/*
 * Wraps a value field as a layout element whose measure returns the given offset unchanged.
 * Splitting creates a sibling section that shares the same RenderValue with a new fragment, and
 * marks both parts as split starts.
 */
using C1.WPF.Document;
using C1.WPF.FlexReport;

class ValueSection : FieldElement
{
	public ValueSection(FieldBase fieldBase)
		: base(fieldBase)
	{
	}

	protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double offset, SplitRequest info, RenderTracker mgr)
	{
		return new FieldElement.FieldLayoutInfo() { Value = offset };
	}

	protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo split)
	{
		// Passing the same render object lets both parts draw one value. Each part gets its own
		// fragment so they can be placed separately.
		var result = new ValueSection(Field) { ValueRender = ValueRender };
		result.ValueFragment = new RenderValueFragment(result.ValueRender);
		result.IsSplitStart = true;
		IsSplitStart = true;
		return result;
	}

	public override LayoutElement CreateEmpty()
	{
		return new ValueSection(Field);
	}

	public RenderValue ValueRender
	{
		get { return (RenderValue)base.Render; }
		set { base.Render = value; }
	}

	public RenderValueFragment ValueFragment
	{
		get { return (RenderValueFragment)base.Fragment; }
		set { base.Fragment = value; }
	}
}
