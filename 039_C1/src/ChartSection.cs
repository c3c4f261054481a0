/*
 * Wraps a chart field as a layout element that never moves a split point: both measure overrides
 * return the offset they were given. Each split creates a sibling section that shares the same
 * RenderFlexChart with its own new fragment. The split marks both parts, then copies the other
 * edge flag to the new part, so a section that already began or ended a split keeps that state.
 */
using C1.WPF.Document;
using C1.WPF.FlexReport;

class ChartSection : FieldElement
{
	public ChartSection(FieldBase fieldBase)
		: base(fieldBase)
	{
	}

	protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double offset, SplitRequest info, RenderTracker mgr)
	{
		return new FieldElement.FieldLayoutInfo() { Value = offset };
	}

	protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo split)
	{
		var result = new ChartSection(Field) { ChartRender = ChartRender };
		result.ChartFragment = new RenderFlexChartFragment(result.ChartRender);
		// If this section was already a split end, the new front part inherits that flag before
		// both parts are marked as split starts.
		result.IsSplitEnd = IsSplitEnd; // keep propagating initial state, if any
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
		var result = new ChartSection(Field) { ChartRender = ChartRender };
		result.ChartFragment = new RenderFlexChartFragment(result.ChartRender);
		result.IsSplitStart = IsSplitStart; // keep propagating logical-finish state, if any
		result.IsSplitEnd = true;
		IsSplitEnd = true;
		return result;
	}

	public override LayoutElement CreateEmpty()
	{
		return new ChartSection(Field);
	}

	public RenderFlexChart ChartRender
	{
		get { return (RenderFlexChart)base.Render; }
		set { base.Render = value; }
	}

	public RenderFlexChartFragment ChartFragment
	{
		get { return (RenderFlexChartFragment)base.Fragment; }
		set { base.Fragment = value; }
	}
}
