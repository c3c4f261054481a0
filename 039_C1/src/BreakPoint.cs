using System.Collections.Generic;
using C1.WPF.FlexReport;
using C1.WPF.Document;

/// <summary>
/// A break position in layout units, with its kind and whether it is forced.
/// </summary>
class BreakPoint
{
	public double Position; // data
	public BreakKind Kind; // page start
	public bool IsForced; // carried

}

class BreakPointList : List<BreakPoint>
{
	/// <summary>
	/// Binary search over a list kept sorted by Position; returns true on a match within
	/// AlmostEquals, otherwise index is the insertion point.
	/// </summary>
	bool FindIndex(double pos, out int index)
	{
		if (Count <= 0)
		{
			index = 0;
			return false;
		}
		var topIndex = 0;
		var bottomIndex = Count - 1;
		do
		{
			index = ((bottomIndex - topIndex) / 2) + topIndex;
			if (DoubleExtensions.AlmostEquals(this[index].Position, pos))
			{
				// already have this one...
				return true;
			}
			if (this[index].Position < pos)
			{
				// continue search in top part
				topIndex = index + 1;
			}
			else
			{
				// continue search in bottom part
				bottomIndex = index - 1;
			}
		} while (topIndex <= bottomIndex);
		index = topIndex;
		return false;
	}

	/// <summary>
	/// Drops breaks at 0 and at the logical page bottom, since a page starts and ends there anyway.
	/// </summary>
	public void RemoveEdges(double logicalPageBottom)
	{
		if (Count <= 0)
			return;
		if (DoubleExtensions.AlmostEquals(this[0].Position, 0))
			RemoveAt(0);
		if (Count <= 0)
			return;
		if (DoubleExtensions.AlmostEquals(this[Count - 1].Position, logicalPageBottom))
			RemoveAt(Count - 1);
	}

	public void ApplyForcePageBreak(ForcePageBreakEnum forceState, double prevFrag, double top, double physicalPageBottom, double bottom, double logicalHeight)
	{
		// break before
		if ((forceState & ForcePageBreakEnum.Before) != 0)
		{
			var outcome = forceState == ForcePageBreakEnum.PageBefore || forceState == ForcePageBreakEnum.PageBeforeAndAfter ? BreakKind.PageStart : BreakKind.LogicalPageStart;
			// A top that is still on the first physical page puts the forced break at 0.
			if (DoubleExtensions.IsLessOrEqual(top, physicalPageBottom))
			{
				AddBreak(0, outcome, true);
			}
			else
			{
				// add page/logical-page break at top
				AddBreak(top, outcome, true);
			}
		}

		if ((forceState & ForcePageBreakEnum.After) != 0)
		{
			// always spread the page-start marker: this is the way
			// RenderFragmentCursor knows when to restart page-index counting
			var pageMarker = forceState == ForcePageBreakEnum.PageAfter || forceState == ForcePageBreakEnum.PageBeforeAndAfter ? BreakKind.PageStart : BreakKind.LogicalPageStart;
			// When the element already ends at or beyond the page bottom, the break goes at
			// prevFrag instead of cutting the element.
			if (DoubleExtensions.IsGreaterOrEqual(top + logicalHeight, bottom))
			{
				// already have a fragment ending at this position on a new logical page:
				// no need to split, just add page break
				AddBreak(prevFrag, pageMarker, false);
			}
			else
			{
				// need fragment split and page break at bottom
				AddBreak(top + logicalHeight, pageMarker, false);
			}
		}
	}

	/// <summary>
	/// Keeps the list sorted with at most one break per position; a second break at a nearly equal
	/// position replaces the kind and forced flag of the first.
	/// </summary>
	public BreakPoint AddBreak(double pos, BreakKind ps, bool carried)
	{
		// adds marker to repository in a sorted, duplicate-free way
		int index;
		if (FindIndex(pos, out index))
		{
			// replace item data and return it
			this[index].Kind = ps;
			this[index].IsForced = carried;
			return this[index];
		}
		else
		{
			// insert new item at the proper place and return it
			var result = new BreakPoint() { Position = pos, Kind = ps, IsForced = carried };
			Insert(index, result);
			return result;
		}
	}
}
