/*
 * A flow area with its own child list. Create builds the list, RenderArea and fragment together,
 * while CreateEmpty leaves all three unset.
 */
using System.Collections.Generic;
using C1.WPF.FlexReport.Legacy;

class ListArea : FlowAreaBase
{
	public ElementList<LayoutElement> ChildItems;

	protected ListArea()
	{
	}

	public override LayoutElement CreateEmpty()
	{
		return new ListArea();
	}

	public override void CopyFrom(LayoutElement b)
	{
		base.CopyFrom(b);
		var ib = b as ListArea;
		if (ib != null)
		{
			// A null source list stays null here. HasChildren reads ChildItems.Count, so it needs
			// the list set by Create or by this copy.
			ChildItems = ib.ChildItems == null ? null : ib.ChildItems.CloneList(this);
		}
	}

	public override void Render2(C1.WPF.FlexReport.C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
	{
		base.Render2(report, breaks, x, y, clipTop, clipBottom);

		if (HasChildren)
		{
			foreach (var child in Children)
			{
				// Each child is drawn below the top border at its own Top offset. The clip band
				// shrinks by the top and bottom border widths.
				child.Render2(report, breaks, x, y + TopBorderWidth + child.Top, clipTop + TopBorderWidth, clipBottom - BottomBorderWidth);
			}
		}
	}

	public override bool HasChildren
	{
		get { return ChildItems.Count > 0; }
	}

	public override IList<LayoutElement> Children
	{
		get { return ChildItems; }
	}

	public static ListArea Create()
	{
		var result = new ListArea() { ChildItems = new ElementList<LayoutElement>(), RenderArea = new C1.WPF.Document.RenderArea() };
		result.Fragment2 = new C1.WPF.Document.RenderAreaFragment(result.RenderArea);
		return result;
	}
}
