using System;
using System.Collections.Generic;
using C1.WPF.Document;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.Legacy;

// base for all area-based objects
abstract class SplitAreaBase : ReportAreaBase
{
	/// <summary>
	/// Controls how a ReportStrip can be split on page boundaries.
	/// </summary>
	abstract public SplitBehavior SplitBehavior { get; }

	/// <summary>
	/// Returns the rows after index whose Index offset points back to index or to an earlier row;
	/// they are moved to the next page together with that row.
	/// </summary>
	private List<LayoutElement> GetCarriedRows(IList<LayoutElement> children, int index)
	{
		var splitted = new List<LayoutElement>();
		for (var i = index + 1; i < children.Count; i++)
		{
			if (((FlowItem)children[i]).Index + i <= index)
			{
				splitted.Add(children[i]);
			}
		}
		return splitted;
	}

	/// <summary>
	/// Builds the page part from the first LastRowIndex rows, plus the split row when OverflowArea
	/// is set, plus copies of the carried rows. This element keeps the rest, laid out again from
	/// top 0.
	/// </summary>
	protected override LayoutElement CreateSplitPart(ValueBase fragInfo)
	{
		var info = (SplitResult)fragInfo;

		var result = (SplitAreaBase)CreateEmpty();
		result.RenderArea = RenderArea;
		result.Fragment2 = new RenderAreaFragment(result.RenderArea);
		result.PageBreak = PageBreak;
		result.IsTopEdge = IsTopEdge;
		result.IsBottomEdge = IsBottomEdge;

		double runningTop = 0;
		var oldChildren = Children;
		var newChildren = result.Children;

		var indexOldChildren = 0;
		var aboveItems = new List<FlowItem>();
		var cntRemovedTopics = 0;
		// top items
		for (int i = 0; i < info.LastRowIndex || (i == info.LastRowIndex && info.OverflowArea == null); i++)
		{
			var child = oldChildren[indexOldChildren];
			var childItem = (FlowItem)child;

			// Drop topic to next page
			LayoutElement newChild;
			// indexOldChildren only advances on a clone, because RemoveAt shifts the next row into
			// the same slot.
			if ((indexOldChildren + childItem.Index + 1) > (info.LastRowIndex - cntRemovedTopics + 1))
			{
				aboveItems.Add(childItem);
				newChild = child.Clone();
				indexOldChildren++;

			}
			// Otherwise the topic is being displayed on this page therefore remove from orginal list
			else
			{
				foreach (var item in aboveItems)
				{
					// Each removed row brings the rows kept above it one slot closer to their
					// anchor.
					item.Index -= 1;
				}
				cntRemovedTopics++;
				newChild = child;
				oldChildren.RemoveAt(indexOldChildren);
				newChild.Fragment.ParentFragment.ChildFragments.Remove(newChild.Fragment);
			}

			newChildren.Add(newChild);
			newChild.Parent = result;
			result.Fragment2.ChildFragments.Add(newChild.Fragment);
			newChild.Top = runningTop;
			runningTop += newChild.Height;
		}

		// marker item
		if (info.OverflowArea != null)
		{
			// Undoes one shift for the kept rows, because the split row remains in the old list as
			// well.
			foreach (var item in aboveItems)
			{
				item.Index += 1;
			}

			var newChild = oldChildren[indexOldChildren].AppendSplit(info.OverflowArea);
			newChildren.Add(newChild);
			newChild.Parent = result;
			result.Fragment2.ChildFragments.Add(newChild.Fragment);
			newChild.Top = runningTop;
			runningTop += newChild.Height;
		}

		// bottom items
		if (info.CarriedRows != null)
		{
			foreach (var child in info.CarriedRows)
			{
				var childItem = (FlowItem)child;
				var newChild = child.Clone();
				newChildren.Add(newChild);
				newChild.Parent = result;
				result.Fragment2.ChildFragments.Add(newChild.Fragment);
				newChild.Top = runningTop;
				runningTop += newChild.Height;
			}
		}

		// Result height is the sum of the rows plus the top border, plus the bottom border only
		// when borders are drawn at split edges.
		runningTop += TopBorderWidth;// add top border height
		if (((RenderObject)RenderArea).BordersSplitVertMode != BordersSplitMode.None)
			runningTop += BottomBorderWidth; // add bottom border height
		result.Bounds = new System.Windows.Rect(Left, 0, Width, runningTop);

		// Re-stacks the remaining rows from 0 so that the next split measures from the new top.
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

	/// <summary>
	/// Searches upward from the break row for a cut that fits, carrying unvisited spanning rows and
	/// their anchored rows to the next page. Returns null when no usable cut exists on this page.
	/// </summary>
	public override ValueBase Split(SplitRequest info, RenderTracker mgr)
	{
		double runningTop, fragHeight;
		if (!ComputeVerticalSplit(info, mgr, SplitBehavior, out runningTop, out fragHeight))
			return null;

		if (!HasChildren)
			return null;

		var children = Children;
		var childIndex = -1;
		if (!FlowAreaBase.SkipEmptyRows(children, ref childIndex))
			return null; // no children to break at all

		// truncate children to targetHeight

		// figure out how many children fit
		var carry = false;
		if (!FlowAreaBase.FindBreakRow(children, fragHeight, ref childIndex, out carry))
			return null;

		double heightAccumulator = 0;
		var topItemsToMove = new List<LayoutElement>();

		while (childIndex >= 0)
		{
			if (info.Source == null)
			{
				while (childIndex >= 0)
				{
					var i = childIndex;
					// Finds the nearest row at or above childIndex that is not yet tracked and
					// whose span reaches childIndex.
					for (; i >= 0; i--)// get first item which is not above the marker item 
					{
						var item = (FlowItem)children[i];
						if (!mgr.IsVisited(children[i].Render) && ((i + item.Count - 1) >= childIndex))
						{
							topItemsToMove.Add(children[i]);
							break;
						}
					}

					if (i < 0) // no more item to carry over
					{
						break;
					}

					carry = false;

					// Moves the cut up to that row's top, adding the space given up to
					// heightAccumulator.
					heightAccumulator += fragHeight - children[i].Top;
					fragHeight = children[i].Top;
					childIndex = i-1;
				}
				if (!carry)
				{
					// Rows with a positive Index offset belong with a later row, so the cut also
					// moves above them.
					while (childIndex >= 0 && ((FlowItem)children[childIndex]).Index > 0)
					{
						heightAccumulator += fragHeight - children[childIndex].Top;
						fragHeight = children[childIndex].Top;
						--childIndex;
					}
				}
			}

			if (childIndex >= 0)
			{
				// retrieve below items
				var bottomItemsToMove = GetCarriedRows(children, childIndex);
				double bottomItemTotalHeight = 0;
				if (bottomItemsToMove != null)
				{
					foreach (var bottomItem in bottomItemsToMove)
					{
						bottomItemTotalHeight += bottomItem.Height;
					}
				}
				if (carry) // last item is over bottom
				{
					var childItem = children[childIndex];

					while (carry)
					{
						SplitRequest subInfo;
						subInfo.Length = fragHeight - childItem.Top;
						subInfo.Source = info.Source;
						// Room for the carried rows is taken from the page position offered to the
						// child.
						subInfo.Position = info.Position - bottomItemTotalHeight;
						if (((RenderObject)RenderArea).BordersSplitVertMode != BordersSplitMode.None)
							subInfo.Position -= BottomBorderWidth; // expand available height by bottom border

						var subFragInfo = childItem.Split(subInfo, mgr);
						if (subFragInfo == null)
						{
							if (info.Source != null)
								return null; // split in child does not work

							heightAccumulator += fragHeight - children[childIndex].Top;
							fragHeight = children[childIndex].Top;
							--childIndex;

							carry = false;
						}
						else
						{
							var targetGap = subFragInfo.Value + childItem.Top;
							heightAccumulator += fragHeight - targetGap;
							
							// The cut is accepted once the space freed below it can hold every
							// carried row.
							if (DoubleExtensions.IsGreaterOrEqual(heightAccumulator, bottomItemTotalHeight))
							{
								return new SplitResult()
								{
									Value = targetGap + TopBorderWidth,
									LastRowIndex = childIndex,
									OverflowArea = subFragInfo,
									CarriedRows = bottomItemsToMove
								};
							}
							else if (DoubleExtensions.IsGreaterThan(subFragInfo.Value, (bottomItemTotalHeight - heightAccumulator)))
							{
								// problem: the marker and all the below items are split, need to move up the marker and all below items
								fragHeight -= bottomItemTotalHeight - heightAccumulator;
								continue;
							}
							else
							{
								heightAccumulator += targetGap - childItem.Top;
								fragHeight = childItem.Top;
								childIndex = childIndex - 1;
								carry = false;
								break;
							}
						}
					}
				}
				else
				{
					// check if the carry over item can both below items 
					if (DoubleExtensions.IsGreaterOrEqual(heightAccumulator, bottomItemTotalHeight))
					{
						// This if check if the page only contains report items
						if (DoubleExtensions.IsLessOrEqual(fragHeight, 0))
						{
							foreach (var item in topItemsToMove)
							{
								mgr.Track(item.Render);
							}
							return null;
						}
						return new SplitResult() { Value = fragHeight, LastRowIndex = childIndex, CarriedRows = bottomItemsToMove };
					}
					else if (info.Source != null)
					{
						return null;
					}
					else
					{
						carry = true;
						// Retries with a cut 15 units above the row's bottom, which forces that
						// row to split.
						fragHeight = children[childIndex].Bottom - 15;
					}
				}
			}
		}
		// Tracks the moved rows when the search ran out at the first row.
		if (childIndex <= 0)
		{
			foreach (var item in topItemsToMove)
			{
				mgr.Track(item.Render);
			}
		}

		return null;
	}

	public override void Render2(C1.WPF.FlexReport.C1FlexReport prn, BreakPointList prevBookmarkLocations, double x, double y, double rightMargin, double bottomMargin)
	{
		base.Render2(prn, prevBookmarkLocations, x, y, rightMargin, bottomMargin);

		if (HasChildren)
		{
			foreach (var child in Children)
			{
				((FlowItem)child).Render2(prn, prevBookmarkLocations, x, y + TopBorderWidth + child.Top, rightMargin + TopBorderWidth, bottomMargin - BottomBorderWidth);
			}
		}
	}

	/// <summary>
	/// Width is set first because InnerWidth, which the children receive, is derived from it.
	/// </summary>
	public void SetAvailableWidth(double newWidth)
	{
		Width = newWidth; // reset width

		if (HasChildren)
		{
			var innerSize = InnerWidth;
			foreach (var child in Children)
			{
				((FlowItem)child).SetWidth(innerSize);
			}
		}
	}

	protected SplitAreaBase()
	{
	}

	/// <summary>
	/// Split data: the last row index, the partial split of that row (or null), and the rows
	/// carried along to the next page.
	/// </summary>
	protected class SplitResult : ValueBase
	{
		public int LastRowIndex;
		public ValueBase OverflowArea;
		public List<LayoutElement> CarriedRows;
	}
}
