/*
 * A split area whose children live in its own list. Its split rule is taken from the parent frame,
 * and Create is the way to get an instance with a RenderArea and a matching fragment.
 */
using System.Collections.Generic;
using C1.WPF.FlexReport;

class ChildListArea : SplitAreaBase
{
	public readonly ElementList<LayoutElement> ChildItems = new ElementList<LayoutElement>();

	protected ChildListArea()
	{
	}

	public override SplitBehavior SplitBehavior
	{
		// The cast requires Parent to be a FrameElement; with any other Parent, including null,
		// the getter throws.
		get { return ((FrameElement)this.Parent).PageSplitRule; }
	}

	public override bool HasChildren
	{
		get { return ChildItems.Count > 0; }
	}

	public override IList<LayoutElement> Children
	{
		get { return ChildItems; }
	}

	public override LayoutElement CreateEmpty()
	{
		return new ChildListArea();
	}

	public override void CopyFrom(LayoutElement b)
	{
		base.CopyFrom(b);
		var ib = b as ChildListArea;
		if (ib != null)
		{
			ChildItems.CopyListFrom(ib.ChildItems, this);
		}
	}

	public static ChildListArea Create()
	{
		var result = new ChildListArea() { RenderArea = new C1.WPF.Document.RenderArea() };
		result.Fragment2 = new C1.WPF.Document.RenderAreaFragment(result.RenderArea);
		return result;
	}
}
