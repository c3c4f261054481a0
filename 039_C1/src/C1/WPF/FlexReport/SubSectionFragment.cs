/*
 * A report subsection fragment that holds field elements and can be split along either axis. Split
 * (vertical) and SplitInner (horizontal) both run SplitCore. It chooses a split position, asks
 * fields that cross it to split themselves, and returns a SplitResult recording those child
 * splits. CreateSplitPart and CreateSplitCopy cast their value back to SplitResult and pass it to
 * CreatePartCore, which builds the leading part with the same axis. Fields wholly before the split
 * move into the part, split fields are cloned, and later fields are shifted back toward offset 0.
 * When a field crossed the split, the gaps between fields and the trailing gap are rebuilt and
 * anchors are applied again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Util;

namespace C1.WPF.FlexReport
{
  internal class SubSectionFragment : ReportAreaBase
  {
    /// <summary>
    /// Created on first access through Fields; HasFields reads it directly.
    /// </summary>
    private ElementList<FieldElement> children = null;
    public SubSection SubSection = null;

    /// <summary>
    /// Gets whether the row is printed at the bottom of the page, so the rows after it go to the next page.
    /// </summary>
    public bool IsPageBreakAfter
    {
      get { return IsUnsplittable; }
    }
    /// <summary>
    /// Read only by the vertical axis; the horizontal axis always answers SplitIfNeeded.
    /// </summary>
    public SplitBehavior splitBehavior;
    public GrowShrinkModeEnum growShrinkMode;

    /// <summary>
    /// Bit in the base element's flag set that backs IsUnsplittable.
    /// </summary>
    private const int FlagUnsplittable = 4;

    /// <summary>
    /// Value is the split position in outer coordinates, including the start inset. ChildSplits
    /// maps each field that split to its own layout info. ContainsUnsplit is true when at least one
    /// field crossed the split position.
    /// </summary>
    public class SplitResult : ValueBase
    {
      public Dictionary<FieldElement, FieldElement.FieldLayoutInfo> ChildSplits = null;
      public bool ContainsUnsplit = false;
    }

    /// <summary>
    /// A field paired with a gap that CreatePartCore restores after pieces are moved or shrunk.
    /// </summary>
    private struct ChildSplit
    {
      public FieldElement Fragment;
      public double Adjustment;
    }

    public SubSectionFragment(SubSection subSection)
    {
      SubSection = subSection;
    }

    /// <summary>
    /// ComputeSplit in the base class decides whether a split is allowed and gives the first
    /// splitPos; when it refuses, null means no split.
    /// </summary>
    private ValueBase SplitCore(SplitRequest request, RenderTracker tracker, SplitAxis axis)
    {
      double minPos, splitPos;
      if (!ComputeSplit(request, tracker, axis.GetSplitBehavior(this), axis.GetBordersSplitMode(this), axis.GetExtent(this), axis.GetStartInset(this), axis.GetEndInset(this), out minPos, out splitPos))
      {
        return null;
      }

      double startInset = axis.GetStartInset(this);
      double endInset = axis.GetEndInset(this);
      BordersSplitMode bordersMode = axis.GetBordersSplitMode(this);
      bool containsUnsplit = false;
      Dictionary<FieldElement, FieldElement.FieldLayoutInfo> childSplits = null;

      // nearest starts at splitPos, so only field edges strictly inside (0, splitPos) and closer
      // to it than any earlier edge become the fallback candidate.
      double shift = 0;
      double nearest = splitPos;
      if (HasFields)
      {
        childSplits = new Dictionary<FieldElement, FieldElement.FieldLayoutInfo>();

        {
          bool anySplit = false;
          childSplits.Clear();

          double? candidate = splitPos;
          double? maxEnd = null;
          containsUnsplit = false;

          {
            var list = Fields;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
              FieldElement child = list[i];
              double childStart = axis.GetStart(child);
              double childEnd = axis.GetEnd(child);

              double distance;

              {
                // Tracks the field edge nearest below splitPos, where a split would cut no field.
                // Example: splitPos 100, one field ending at 90 and another starting at 95 gives
                // candidate 95 (distance 5).
                distance = splitPos - childEnd;
                if (distance > 0 && distance < nearest)
                {
                  nearest = distance;
                  candidate = childEnd;
                }

                distance = splitPos - childStart;
                if (distance > 0 && distance < nearest)
                {
                  nearest = distance;
                  candidate = childStart;
                }
              }

              {
                // A field ending at or before splitPos fits whole into the first part. A field
                // starting at or after splitPos is left alone, and only fields that cross splitPos
                // are asked to split.
                if (DoubleExtensions.IsGreaterOrEqual(splitPos, childEnd))
                {
                  anySplit = true;
                }
                else
                {
                  if (!DoubleExtensions.IsLessOrEqual(splitPos, childStart))
                  {
                    containsUnsplit = true;

                    SplitRequest childRequest;
                    childRequest = new SplitRequest();
                    // The child gets the part of its length that lies before the split; for
                    // example splitPos 100 and child start 60 gives 40.
                    childRequest.Length = splitPos - childStart;
                    childRequest.Source = request.Source;
                    childRequest.Position = request.Position;
                    // When vertical border splitting is on, the position passed to the child is
                    // reduced by the end border inset.
                    if (RenderArea.BordersSplitVertMode != BordersSplitMode.None)
                    {
                      childRequest.Position -= endInset;
                    }

                    FieldElement.FieldLayoutInfo childSplit = (FieldElement.FieldLayoutInfo)axis.LayoutSplit(child, childRequest, tracker);
                    if (childSplit != null)
                    {
                      anySplit = true;

                      childSplits.Add(child, childSplit);

                      if (maxEnd != null)
                      {
                        // maxEnd is the farthest end reached by the leading pieces of children
                        // that split.
                        maxEnd = Math.Max(maxEnd.Value, childStart + childSplit.OuterLength);
                      }
                      else
                      {
                        maxEnd = childStart + childSplit.OuterLength;
                      }
                    }
                    else
                    {
                      // A crossing child that cannot split pulls the candidate back to its start,
                      // so it can move whole to the next part.
                      if (candidate != null)
                      {
                        candidate = Math.Min(candidate.Value, childStart);
                      }
                      else
                      {
                        candidate = childStart;
                      }
                    }
                  }
                }
              }
            }
          }

          {
            // No child split, so the fallback is used. A request from a break point keeps the
            // requested length. Otherwise the split moves to the candidate edge, and the split is
            // abandoned when that edge is at or before 0 or inside the end border.
            if (childSplits.Count == 0 && candidate != null)
            {
              if (request.Source != null)
              {
                return new SplitResult()
                {
                  Value = request.Length,
                  ChildSplits = childSplits,
                  ContainsUnsplit = containsUnsplit
                };
              }
              else
              {
                if (DoubleExtensions.IsLessOrEqual(candidate.Value, 0))
                {
                  return null;
                }

                if (bordersMode != BordersSplitMode.None &&
                  DoubleExtensions.IsLessOrEqual(candidate.Value, endInset))
                {
                  return null;
                }

                splitPos = candidate.Value;
              }
            }
          }

          // A horizontal split needs at least one field that either fits before the split or
          // splits itself.
          if (ReferenceEquals(axis, SplitAxis.HorizontalAxis) && !anySplit)
          {
            return null;
          }

          // When every split piece ends before splitPos, splitPos is pulled back to maxEnd, unless
          // a whole field ends between maxEnd and splitPos. For a break-point request that case
          // cancels the split; otherwise maxEnd moves out to that field's end. Example: splitPos
          // 100, pieces ending at 80 and a whole field ending at 90 gives splitPos 90.
          if (maxEnd != null && DoubleExtensions.IsLessThan(maxEnd.Value, splitPos))
          {
            {
              var list = Fields;
              int count = list.Count;
              for (int i = 0; i < count; i++)
              {
                FieldElement child = list[i];
                double childEnd = axis.GetEnd(child);

                if (DoubleExtensions.IsGreaterOrEqual(splitPos, childEnd) && DoubleExtensions.IsLessThan(maxEnd.Value, childEnd))
                {
                  if (request.Source != null)
                  {
                    return null;
                  }
                  else
                  {
                    maxEnd = childEnd;
                  }
                }
              }
            }

            splitPos = maxEnd.Value;
          }
        }
      }

      if (containsUnsplit)
      {
        bool grow = false;

        {
          var list = Fields;
          int count = list.Count;
          for (int i = 0; i < count; i++)
          {
            FieldElement child = list[i];
            double childStart = axis.GetStart(child);
            double childEnd = axis.GetEnd(child);

            if (DoubleExtensions.IsLessOrEqual(splitPos, childEnd))
            {
              if (child.PageSplitRule != SplitBehavior.KeepTogether || tracker.IsVisited(child.Render))
              {
                child.Top += shift;
              }
            }
          }
        }

        if (grow)
        {
          Height += shift;
        }
      }

      // The start inset is added to give outer coordinates, and CreatePartCore subtracts it again.
      // Example: splitPos 90 with a top border of 2 gives Value 92.
      return new SplitResult()
      {
        Value = splitPos + startInset,
        ChildSplits = childSplits,
        ContainsUnsplit = containsUnsplit
      };
    }

    /// <summary>
    /// A Bottom-anchored field is moved so its end sits SpacingAfter before the parent's inner end,
    /// and a TopAndBottom field is stretched to that same point. Example (vertical): inner height
    /// 200, SplitLimit 10, field height 30 gives Top 160.
    /// </summary>
    private void ApplyAnchors(List<FieldElement> anchored, SplitAxis axis)
    {
      {
        var list = anchored;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
          FieldElement field = list[i];

          {
            var anchor = axis.GetAnchor(field);
            if (anchor == AnchorEnum.Bottom)
            {
              axis.SetOffset(field, axis.GetInnerExtent(field.Parent) - axis.GetSpacingAfter(field) - axis.GetExtent(field));
            }
            else if (anchor == AnchorEnum.TopAndBottom)
            {
              axis.SetLength(field, axis.GetInnerExtent(field.Parent) - axis.GetSpacingAfter(field) - axis.GetStart(field));
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the leading part from a SplitResult made by SplitCore with the same axis, and trims
    /// this fragment to what remains after the split.
    /// </summary>
    private LayoutElement CreatePartCore(ValueBase value, SplitAxis axis)
    {
      SplitResult result = (SplitResult)value;

      SubSectionFragment part;
      part = new SubSectionFragment(SubSection);

      part.RenderArea = RenderArea;
      part.Fragment2 = new RenderAreaFragment(part.RenderArea);
      part.growShrinkMode = growShrinkMode;
      part.splitBehavior = splitBehavior;
      part.IsUnsplittable = IsUnsplittable;
      part.PageBreak = PageBreak;
      axis.SetKeepStart(part, axis.GetKeepStart(this));
      axis.SetKeepEnd(part, axis.GetKeepEnd(this));
      // The part takes its bounds from the split value, while this fragment's length is reduced
      // right away only when no field crossed the split.
      part.Bounds = axis.GetRemainderBounds(this, value);

      if (!result.ContainsUnsplit)
      {
        axis.SetLength(this, axis.GetRemainderOffset(this, value));
      }

      if (HasFields)
      {
        List<FieldElement> anchored = new List<FieldElement>();

        Dictionary<FieldElement, List<ChildSplit>> predecessors = null;
        List<ChildSplit> trailing = null;

        // Before anything moves, two sets of gaps are recorded. For each field, the gap to every
        // other field ending at or before its start is kept; in Rows mode only fields that also
        // overlap it on the crossing axis count. Each field's gap to the inner end is kept as
        // well, so positions and length can be rebuilt once pieces shrink.
        if (result.ContainsUnsplit)
        {
          double innerExtent = axis.GetInnerExtent(this);

          predecessors = new Dictionary<FieldElement, List<ChildSplit>>();
          trailing = new List<ChildSplit>();

          for (int i = 0; i < Fields.Count; i++)
          {
            FieldElement field = Fields[i];
            List<ChildSplit> before = new List<ChildSplit>();
            predecessors.Add(field, before);

            {
              for (int j = 0; j < Fields.Count; j++)
              {
                FieldElement other = Fields[j];

                if (!ReferenceEquals(field, other))
                {
                  double otherEnd = axis.GetEnd(other);
                  double fieldStart = axis.GetStart(field);

                  if (!DoubleExtensions.IsGreaterThan(otherEnd, fieldStart))
                  {
                    if (growShrinkMode != GrowShrinkModeEnum.Rows || axis.OppositeAxis.Overlaps(field, other))
                    {
                      before.Add(new ChildSplit()
                      {
                        Fragment = other,
                        Adjustment = (fieldStart - otherEnd)
                      });
                    }
                  }
                }
              }
            }

            {
              double fieldEnd = axis.GetEnd(field);

              trailing.Add(new ChildSplit()
              {
                Fragment = field,
                Adjustment = (innerExtent - fieldEnd)
              });
            }
          }
        }

        // Converts the outer split value back to inner coordinates, matching the field positions.
        double splitOffset = result.Value - axis.GetStartInset(this);
        // i is not advanced after RemoveAt, because the next child then sits at the same index.
        for (int i = 0; i < children.Count;)
        {
          FieldElement child = children[i];

          double childEnd = axis.GetEnd(child);
          double childStart = axis.GetStart(child);

          // A field wholly before the split moves into the part, together with its render
          // fragment, which is taken out of the old parent fragment.
          if (DoubleExtensions.IsLessOrEqual(childEnd, splitOffset))
          {
            children.RemoveAt(i);
            child.Fragment.ParentFragment.ChildFragments.Remove(child.Fragment);

            part.Fields.Add(child);
            child.Parent = part;
            part.Fragment2.ChildFragments.Add(child.Fragment);
          }
          else
          {
            // A field wholly after the split shifts back by splitOffset; for example start 150
            // with splitOffset 92 gives 58.
            if (DoubleExtensions.IsGreaterOrEqual(childStart, splitOffset))
            {
              axis.SetOffset(child, childStart - splitOffset);
              i++;
              continue;
            }

            FieldElement.FieldLayoutInfo childSplit = null;

            // A field that split puts its leading piece into the part at the old start, and the
            // original continues at 0. Both pieces are re-anchored later unless the field is
            // Top-anchored.
            if (result.ChildSplits != null && result.ChildSplits.TryGetValue(child, out childSplit))
            {
              FieldElement childPart = (FieldElement)axis.CloneForPart(child, childSplit);

              part.Fields.Add(childPart);
              childPart.Parent = part;
              part.Fragment2.ChildFragments.Add(childPart.Fragment);

              axis.SetOffset(childPart, childStart);
              axis.SetOffset(child, 0);
              if (axis.GetAnchor(child) != AnchorEnum.Top)
              {
                anchored.Add(child);
                anchored.Add(childPart);
              }

              i++;
            }
            else
            {
              // A crossing field that did not split stays in this fragment and starts at 0.
              axis.SetOffset(child, 0);
              i++;
            }
          }
        }

        // Each field still in this fragment is placed at the farthest end among its remaining
        // predecessors plus the recorded gap; predecessors moved to the part are skipped by the
        // Parent check. The fragment's length then becomes the farthest remaining field end plus
        // its trailing gap.
        if (result.ContainsUnsplit)
        {
          {
            var list = Fields;
            int count = list.Count;
            for (int i = 0; i < count; i++)
            {
              FieldElement field = list[i];

              List<ChildSplit> before;
              if (predecessors.TryGetValue(field, out before))
              {
                double? offset;
                offset = null;

                {
                  var splits = before;
                  int splitCount = splits.Count;
                  for (int j = 0; j < splitCount; j++)
                  {
                    ChildSplit split = splits[j];

                    if (ReferenceEquals(split.Fragment.Parent, this))
                    {
                      double position = axis.GetEnd(split.Fragment) + split.Adjustment;
                      if (offset != null)
                      {
                        offset = Math.Max(offset.Value, position);
                      }
                      else
                      {
                        offset = position;
                      }
                    }
                  }
                }

                if (offset != null)
                {
                  axis.SetOffset(field, offset.Value);
                }
              }
            }
          }

          {
            double? length;
            length = null;

            {
              var splits = trailing;
              int splitCount = splits.Count;
              for (int j = 0; j < splitCount; j++)
              {
                ChildSplit split = splits[j];

                if (ReferenceEquals(split.Fragment.Parent, this))
                {
                  double position = axis.GetEnd(split.Fragment) + split.Adjustment;
                  if (length != null)
                  {
                    length = Math.Max(length.Value, position);
                  }
                  else
                  {
                    length = position;
                  }
                }
              }
            }

            axis.SetLength(this, length.Value);
          }

          ApplyAnchors(anchored, axis);
        }

        // The edges at the split line are interior, so the part loses the end-edge flag and this
        // fragment loses the start-edge flag.
        axis.SetKeepEnd(part, false);
        axis.SetKeepStart(this, false);
      }

      return part;
    }

    /// <summary>
    /// CreateSplitPart works on the vertical axis and CreateSplitCopy on the horizontal axis,
    /// matching Split and SplitInner.
    /// </summary>
    protected override LayoutElement CreateSplitPart(ValueBase value)
    {
      return CreatePartCore(value, SplitAxis.VerticalAxis);
    }

    protected override LayoutElement CreateSplitCopy(ValueBase value)
    {
      return CreatePartCore(value, SplitAxis.HorizontalAxis);
    }

    public override LayoutElement CreateEmpty()
    {
      return new SubSectionFragment(SubSection);
    }

    public override void CopyFrom(LayoutElement source)
    {
      base.CopyFrom(source);

      SubSectionFragment other = source as SubSectionFragment;
      if (other != null)
      {
        // The child list is cloned with this fragment as owner, so the copy does not share fields
        // with the source.
        children = other.children == null ? null : other.children.CloneList(this);
        splitBehavior = other.splitBehavior;
        growShrinkMode = other.growShrinkMode;
      }
    }

    /// <summary>
    /// A forced page break is applied first, using the fragment's height. Each field is then
    /// rendered below the top border at its own Top, with the clip range narrowed by the top and
    /// bottom borders.
    /// </summary>
    public override void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
      if (PageBreak != ForcePageBreakEnum.None)
      {
        breaks.ApplyForcePageBreak(PageBreak, x, y, clipTop, clipBottom, Height);
      }

      if (HasFields)
      {
        var list = Fields;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
          FieldElement child = list[i];

          child.Render2(report, breaks, x, y + TopBorderWidth + child.Top, clipTop + TopBorderWidth, clipBottom - BottomBorderWidth);
        }
      }
    }

    public override ValueBase Split(SplitRequest request, RenderTracker tracker)
    {
      return SplitCore(request, tracker, SplitAxis.VerticalAxis);
    }

    public override ValueBase SplitInner(SplitRequest request, RenderTracker tracker)
    {
      return SplitCore(request, tracker, SplitAxis.HorizontalAxis);
    }

    /// <summary>
    /// Tests the field directly so that the lazy Fields getter does not allocate an empty list.
    /// </summary>
    public bool HasFields
    {
      get
      {
        return children != null && children.Count > 0;
      }
    }

    /// <summary>
    /// Creates the list on first access, so reading Fields, or Children, on an empty fragment
    /// allocates one.
    /// </summary>
    public ElementList<FieldElement> Fields
    {
      get
      {
        if (children == null)
        {
          children = new ElementList<FieldElement>();
        }

        return children;
      }
    }

    public override bool HasChildren
    {
      get
      {
        return HasFields;
      }
    }

    public override IList<LayoutElement> Children
    {
      get
      {
        return Fields;
      }
    }

    public bool IsUnsplittable
    {
      get
      {
        return GetFlag(FlagUnsplittable);
      }
      set
      {
        SetFlag(FlagUnsplittable, value);
      }
    }
  }
}
