using System.Collections.Generic;
using C1.WPF.Document;
using C1.WPF.FlexReport;

/// <summary>
/// Area that fills rows top to bottom and splits at most one row across a page boundary.
/// </summary>
abstract class FlowAreaBase : ReportAreaBase
{
	public SplitBehavior SplitBehavior;

	/// <summary>
	/// Moves childIndex to the next row of non-zero height; returns false when it runs past the
	/// end. A start of -1 gives the first such row.
	/// </summary>
	public static bool SkipEmptyRows(IList<LayoutElement> children, ref int childIndex)
	{
		do
		{
			childIndex += 1;
		} while (childIndex < children.Count && DoubleExtensions.AlmostEquals(children[childIndex].Height, 0));

		return childIndex < children.Count;
	}

	/// <summary>
	/// Finds the first row whose bottom reaches targetTop. carry is true when that row crosses
	/// targetTop and must be split; when a bottom falls exactly on targetTop, childIndex is left on
	/// the last row that fits.
	/// </summary>
	public static bool FindBreakRow(IList<LayoutElement> children, double targetTop, ref int childIndex, out bool carry)
	{
		//FR-14168: Return true when the last item is near the bottom
		while (childIndex < children.Count)
		{
			var sub = children[childIndex];
			if (DoubleExtensions.AlmostEquals(sub.Bottom, targetTop))
			{
				carry = false;
				if (!SkipEmptyRows(children, ref childIndex))
					return false;

				// Steps back so that childIndex names the last row that fits, not the next
				// non-empty row.
				childIndex -= 1;

				// all children fit, continue with bookmark?
				return true;
			}
			else if (DoubleExtensions.IsGreaterThan(sub.Bottom, targetTop))
			{
				carry = true;
				return true;
			}
			else
			{
				SkipEmptyRows(children, ref childIndex);
			}
		}
		carry = false;
		return false;
	}

	//FR-26449: Page Break does not respect header height
	protected override LayoutElement CreateSplitPart(ValueBase fragInfo)
	{
		var info = (FlowSplitResult)fragInfo;

		var result = (FlowAreaBase)CreateEmpty();
		result.RenderArea = RenderArea;
		result.Fragment2 = new RenderAreaFragment(result.RenderArea);
		result.SplitBehavior = SplitBehavior;
		result.PageBreak = PageBreak;
		result.IsTopEdge = IsTopEdge;
		result.IsBottomEdge = IsBottomEdge;

		double runningTop = 0;
		var oldChildren = Children;
		var newChildren = result.Children;
		// all items above target top
		for (var i = 0; i < info.LastRowIndex || (i == info.LastRowIndex && info.OverflowArea == null); i++)
		{
			// Always takes index 0, because each RemoveAt shifts the next row to the front.
			var child = oldChildren[0];
			oldChildren.RemoveAt(0);
			// The fragment moves too, so that the fragment tree matches the element tree.
			child.Fragment.ParentFragment.ChildFragments.Remove(child.Fragment);

			newChildren.Add(child);
			child.Parent = result;
			result.Fragment2.ChildFragments.Add(child.Fragment);
			child.Top = runningTop;
			runningTop += child.Height;
		}

		// the partial item
		if (info.OverflowArea != null)
		{
			// The partial row stays in the old list; AppendSplit gives the piece that belongs on
			// this page.
			var subResult = oldChildren[0].AppendSplit(info.OverflowArea);

			newChildren.Add(subResult);
			subResult.Parent = result;
			result.Fragment2.ChildFragments.Add(subResult.Fragment);
			subResult.Top = runningTop;
			runningTop += subResult.Height;
		}

		// Example: rows 30 and 20 with a top border of 1 and a bottom border of 1 give 52 when
		// borders are drawn at split edges, otherwise 51.
		runningTop += TopBorderWidth;// add top border height
		if (((RenderObject)RenderArea).BordersSplitVertMode != BordersSplitMode.None)
			runningTop += BottomBorderWidth; // add bottom border height
		result.Bounds = new System.Windows.Rect(Left, 0, Width, runningTop);

		runningTop = 0;
		foreach (var child in oldChildren)
		{
			child.Top = runningTop;
			runningTop += child.Height;
		}

		if (((RenderObject)RenderArea).BordersSplitVertMode != BordersSplitMode.None)
			runningTop += TopBorderWidth; // add top border height
		runningTop += BottomBorderWidth; // add bottom border height
		Height = runningTop;

		// Cleanup
		result.IsBottomEdge = false;
		IsTopEdge = false;
		return result;
	}

	public override void CopyFrom(LayoutElement b)
	{
		base.CopyFrom(b);
		var db = b as FlowAreaBase;
		if (db != null)
		{
			SplitBehavior = db.SplitBehavior;
		}
	}

	public override ValueBase Split(SplitRequest info, RenderTracker mgr)
	{
		double runningTop, fragHeight;
		if (!ComputeVerticalSplit(info, mgr, SplitBehavior, out runningTop, out fragHeight))
			return null;

		if (!HasChildren)
			return null;

		var children = Children;
		var childIndex = -1;
		if (!SkipEmptyRows(children, ref childIndex))
			return null; // no children to break at all

		// truncate children to targetHeight

		// figure out how many children fit
		LayoutElement lastChild = null;
		while (childIndex < children.Count)
		{
			lastChild = children[childIndex];
			// A row that ends exactly at the cut needs no split; every row before the next
			// non-empty row goes on this page.
			if (DoubleExtensions.AlmostEquals(lastChild.Bottom, fragHeight))
			{
				if (!SkipEmptyRows(children, ref childIndex))
					return null;

				return new FlowSplitResult()
				{
					Value = runningTop,
					LastRowIndex = childIndex - 1,
				};
			}
			else if (DoubleExtensions.IsGreaterThan(lastChild.Bottom, fragHeight))
			{
				break;
			}
			else
			{
				SkipEmptyRows(children, ref childIndex);
			}
		}

		// even the first child did not fit
		if (childIndex >= children.Count)
			return null; // no children to break at all

		// do not pass "parent" to last child: it should honor the chunk-size restriction given to parent below
		// FR-13770: Wrong page break behavior in sub report
		SplitRequest subInfo;
		// The child gets only the space from its own top down to the cut.
		subInfo.Length = fragHeight - lastChild.Top;
		subInfo.Source = info.Source;
		subInfo.Position = info.Position;
		if (((RenderObject)RenderArea).BordersSplitVertMode != BordersSplitMode.None)
			subInfo.Position -= BottomBorderWidth; // expand available height by bottom border

		var subFragInfo = lastChild.Split(subInfo, mgr);

		if (subFragInfo == null)
		{
			if (info.Source != null)
				return null; // split in child does not work

			// When the row that does not fit is already at the top, breaking before it would give
			// an empty part and the same split again.
			if (DoubleExtensions.IsLessOrEqual(lastChild.Top, TopBorderWidth))
				return null; // prevent endless loops

			return new FlowSplitResult()
			{
				Value = lastChild.Top + TopBorderWidth,
				LastRowIndex = childIndex - 1,
			};
		}
		else
		{
			// Example: a child top of 40, a child split at 25 and a top border of 2 give a cut at
			// 67.
			return new FlowSplitResult()
			{
				Value = subFragInfo.Value + lastChild.Top + TopBorderWidth,
				LastRowIndex = childIndex,
				OverflowArea = subFragInfo,
			};
		}
	}

	public override void Render2(C1.WPF.FlexReport.C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
	{
		base.Render2(report, breaks, x, y, clipTop, clipBottom);

		if (HasChildren)
		{
			foreach (var child in Children)
			{
				child.Render2(report, breaks, x, y + TopBorderWidth + child.Top, clipTop + TopBorderWidth, clipBottom - BottomBorderWidth);
			}
		}
	}

	protected class FlowSplitResult : ValueBase
	{
		public int LastRowIndex;
		public ValueBase OverflowArea;
	}
}
