/*
 * Describes one direction of splitting a layout element, so the split code in SubSectionFragment
 * and TextFieldFragment can work across the page (horizontal) or down the page (vertical). The
 * static constructor creates one instance of each axis and links them through OppositeAxis, which
 * lets code reach the crossing direction. Callers tell the axes apart by reference comparison with
 * HorizontalAxis or VerticalAxis. Each member maps a general idea to X, Width, Left and Right or
 * to Y, Height, Top and Bottom: extent, start and end, border insets, keep-edge flags, and offset
 * and length setters. The horizontal axis routes to SplitInner, SplitOverflow, MeasureOverflow and
 * AppendVerticalSplit, and the vertical axis to Split, SplitFragment, MeasureLayout and
 * AppendSplit.
 */
using System;
using C1.WPF.Document.Util;
using C1.WPF.Document;
using System.Windows;

namespace C1.WPF.FlexReport
{
  internal abstract class SplitAxis
  {
    public SplitAxis OppositeAxis;

    public static readonly HorizontalSplitAxis HorizontalAxis;
    public static readonly VerticalSplitAxis VerticalAxis;

    /// <summary>
    /// Both instances must exist before either OppositeAxis can be set, because each refers to the
    /// other.
    /// </summary>
    static SplitAxis()
    {
      HorizontalAxis = new HorizontalSplitAxis();
      VerticalAxis = new VerticalSplitAxis();

      HorizontalAxis.OppositeAxis = VerticalAxis;
      VerticalAxis.OppositeAxis = HorizontalAxis;
    }

    /// <summary>
    /// Horizontal maps to TextFieldFragment.AlignSplitEnd and vertical to AlignSplitStart.
    /// </summary>
    public abstract void SetAlignFlag(TextFieldFragment element, bool value);

    /// <summary>
    /// Horizontal maps to IsSplitEnd and vertical to IsSplitStart. TextFieldFragment.CreatePartCore
    /// uses these to mark the pieces it creates.
    /// </summary>
    public abstract void SetFlag(LayoutElement element, bool value);
    public abstract bool GetFlag(LayoutElement element);
    public abstract BordersSplitMode GetBordersSplitMode(LayoutElement element);
    /// <summary>
    /// The outer size of the fragment bounds along the axis; GetInnerExtent subtracts the border
    /// widths at both ends.
    /// </summary>
    public abstract double GetExtent(LayoutElement element);
    public abstract double GetInnerExtent(LayoutElement element);
    public abstract double GetStartInset(LayoutElement element);
    public abstract double GetStart(LayoutElement element);
    public abstract double GetEndInset(LayoutElement element);
    public abstract double GetEnd(LayoutElement element);
    public abstract bool GetKeepStart(LayoutElement element);
    public abstract bool GetKeepEnd(LayoutElement element);
    public abstract void SetKeepStart(LayoutElement element, bool value);
    public abstract void SetKeepEnd(LayoutElement element, bool value);
    public abstract void SetOffset(LayoutElement element, double value);
    public abstract void SetLength(LayoutElement element, double value);
    public abstract bool Overlaps(LayoutElement first, LayoutElement second);
    /// <summary>
    /// Builds the leading piece of an element for a split value produced by LayoutSplit.
    /// </summary>
    public abstract LayoutElement CloneForPart(LayoutElement element, ValueBase value);
    /// <summary>
    /// GetRemainderBounds gives the bounds of the new leading part, and GetRemainderOffset gives
    /// the length the original element keeps along the axis.
    /// </summary>
    public abstract Rect GetRemainderBounds(LayoutElement element, ValueBase value);
    public abstract double GetRemainderOffset(LayoutElement element, ValueBase value);

    /// <summary>
    /// Divides an element's bounds so the part takes the first value units of the extent and the
    /// element keeps the rest.
    /// </summary>
    public abstract void SplitBounds(LayoutElement element, LayoutElement part, ValueBase value);
    public abstract ValueBase LayoutSplit(LayoutElement element, SplitRequest request, RenderTracker tracker);

    public abstract FieldElement CreatePart(FieldElement field, FieldElement.FieldLayoutInfo info);
    public abstract SplitBehavior GetSplitBehavior(FieldElement field);
    public abstract FieldElement.FieldLayoutInfo MeasureSplit(FieldElement field, double extent, SplitRequest request, RenderTracker tracker);

    public abstract SplitBehavior GetSplitBehavior(SubSectionFragment subSection);
    public abstract AnchorEnum GetAnchor(FieldElement field);
    public abstract double GetSpacingBefore(FieldElement field);
    public abstract double GetSpacingAfter(FieldElement field);
  }

  internal class HorizontalSplitAxis : SplitAxis
  {
    public override void SetAlignFlag(TextFieldFragment element, bool value)
    {
      element.AlignSplitEnd = value;
    }

    public override void SetFlag(LayoutElement element, bool value)
    {
      element.IsSplitEnd = value;
    }

    public override bool GetFlag(LayoutElement element)
    {
      return element.IsSplitEnd;
    }

    public override BordersSplitMode GetBordersSplitMode(LayoutElement element)
    {
      return element.Render.BordersSplitHorzMode;
    }

    public override double GetExtent(LayoutElement element)
    {
      return element.Fragment.Bounds.Width;
    }

    public override double GetInnerExtent(LayoutElement element)
    {
      return element.Fragment.Bounds.Width - element.LeftBorderWidth - element.RightBorderWidth;
    }

    public override double GetStartInset(LayoutElement element)
    {
      return element.LeftBorderWidth;
    }

    public override double GetStart(LayoutElement element)
    {
      return element.Fragment.Bounds.X;
    }

    public override double GetEndInset(LayoutElement element)
    {
      return element.RightBorderWidth;
    }

    public override double GetEnd(LayoutElement element)
    {
      return element.Fragment.Bounds.Right;
    }

    public override bool GetKeepStart(LayoutElement element)
    {
      return element.IsLeftEdge;
    }

    public override bool GetKeepEnd(LayoutElement element)
    {
      return element.IsRightEdge;
    }

    public override void SetKeepStart(LayoutElement element, bool value)
    {
      element.IsLeftEdge = value;
    }

    public override void SetKeepEnd(LayoutElement element, bool value)
    {
      element.IsRightEdge = value;
    }

    public override void SetOffset(LayoutElement element, double value)
    {
      element.Left = value;
    }

    public override void SetLength(LayoutElement element, double value)
    {
      element.Width = value;
    }

    /// <summary>
    /// The part's X is reset to 0 and its width is set to the split value. The right border width
    /// is added when borders are split, for example value 120 with a right border of 2 gives width
    /// 122.
    /// </summary>
    public override Rect GetRemainderBounds(LayoutElement element, ValueBase value)
    {
      Rect bounds = element.Bounds;
      bounds.X = 0;
      bounds.Width = value.Value;

      if (element.Render.BordersSplitHorzMode != BordersSplitMode.None)
      {
        bounds.Width += element.RightBorderWidth;
      }

      return bounds;
    }

    /// <summary>
    /// Example: width 300, value 120, left border 2 and border splitting on gives 182; without
    /// border splitting it gives 180.
    /// </summary>
    public override double GetRemainderOffset(LayoutElement element, ValueBase value)
    {
      if (element.Render.BordersSplitHorzMode != BordersSplitMode.None)
      {
        return element.Width - value.Value + element.LeftBorderWidth;
      }
      else
      {
        return element.Width - value.Value;
      }
    }

    /// <summary>
    /// The ranges must really overlap: when first.Right equals second.Left, IsGreaterThan is false,
    /// so touching edges do not count.
    /// </summary>
    public override bool Overlaps(LayoutElement first, LayoutElement second)
    {
      Rect firstBounds = first.Fragment.Bounds;
      Rect secondBounds = second.Fragment.Bounds;

      return DoubleExtensions.IsGreaterThan(firstBounds.Right, secondBounds.Left) && DoubleExtensions.IsLessThan(firstBounds.Left, secondBounds.Right);
    }

    public override LayoutElement CloneForPart(LayoutElement element, ValueBase value)
    {
      return element.AppendVerticalSplit(value);
    }

    /// <summary>
    /// Both pieces keep the original X and Y; only the widths change, and each gains a border width
    /// when the border mode is set.
    /// </summary>
    public override void SplitBounds(LayoutElement element, LayoutElement part, ValueBase value)
    {
      Rect bounds = element.Fragment.Bounds;

      if (element.Render.BordersSplitVertMode != BordersSplitMode.None)
      {
        part.Bounds = new Rect(bounds.X, bounds.Y, value.Value + element.RightBorderWidth, bounds.Height);
        element.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width - value.Value + element.LeftBorderWidth, bounds.Height);
      }
      else
      {
        part.Bounds = new Rect(bounds.X, bounds.Y, value.Value, bounds.Height);
        element.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width - value.Value, bounds.Height);
      }
    }

    public override ValueBase LayoutSplit(LayoutElement element, SplitRequest request, RenderTracker tracker)
    {
      return element.SplitInner(request, tracker);
    }

    public override FieldElement CreatePart(FieldElement field, FieldElement.FieldLayoutInfo info)
    {
      return field.SplitOverflow(info);
    }

    public override SplitBehavior GetSplitBehavior(FieldElement field)
    {
      return field.SplitRule;
    }

    public override FieldElement.FieldLayoutInfo MeasureSplit(FieldElement field, double extent, SplitRequest request, RenderTracker tracker)
    {
      return field.MeasureOverflow(extent, request, tracker);
    }

    /// <summary>
    /// The horizontal axis ignores the subsection's own splitBehavior and treats every subsection
    /// as splittable.
    /// </summary>
    public override SplitBehavior GetSplitBehavior(SubSectionFragment subSection)
    {
      return SplitBehavior.SplitIfNeeded;
    }

    /// <summary>
    /// With a Top anchor and zero spacing, ApplyAnchors moves nothing on the horizontal axis.
    /// </summary>
    public override AnchorEnum GetAnchor(FieldElement field)
    {
      return AnchorEnum.Top;
    }

    public override double GetSpacingBefore(FieldElement field)
    {
      return 0;
    }

    public override double GetSpacingAfter(FieldElement field)
    {
      return 0;
    }
  }

  internal class VerticalSplitAxis : SplitAxis
  {
    public override void SetAlignFlag(TextFieldFragment element, bool value)
    {
      element.AlignSplitStart = value;
    }

    public override void SetFlag(LayoutElement element, bool value)
    {
      element.IsSplitStart = value;
    }

    public override bool GetFlag(LayoutElement element)
    {
      return element.IsSplitStart;
    }

    public override BordersSplitMode GetBordersSplitMode(LayoutElement element)
    {
      return element.Render.BordersSplitVertMode;
    }

    public override double GetExtent(LayoutElement element)
    {
      return element.Fragment.Bounds.Height;
    }

    public override double GetInnerExtent(LayoutElement element)
    {
      return element.Fragment.Bounds.Height - element.TopBorderWidth - element.BottomBorderWidth;
    }

    public override double GetStartInset(LayoutElement element)
    {
      return element.TopBorderWidth;
    }

    public override double GetStart(LayoutElement element)
    {
      return element.Fragment.Bounds.Y;
    }

    public override double GetEndInset(LayoutElement element)
    {
      return element.BottomBorderWidth;
    }

    public override double GetEnd(LayoutElement element)
    {
      return element.Fragment.Bounds.Bottom;
    }

    public override bool GetKeepStart(LayoutElement element)
    {
      return element.IsTopEdge;
    }

    public override bool GetKeepEnd(LayoutElement element)
    {
      return element.IsBottomEdge;
    }

    public override void SetKeepStart(LayoutElement element, bool value)
    {
      element.IsTopEdge = value;
    }

    public override void SetKeepEnd(LayoutElement element, bool value)
    {
      element.IsBottomEdge = value;
    }

    public override void SetOffset(LayoutElement element, double value)
    {
      element.Top = value;
    }

    public override void SetLength(LayoutElement element, double value)
    {
      element.Height = value;
    }

    /// <summary>
    /// Example: value 300 with a bottom border of 2 and vertical border splitting on gives a part
    /// of height 302 at Y 0.
    /// </summary>
    public override Rect GetRemainderBounds(LayoutElement element, ValueBase value)
    {
      Rect bounds = element.Bounds;
      bounds.Y = 0;
      bounds.Height = value.Value;

      if (element.Render.BordersSplitVertMode != BordersSplitMode.None)
      {
        bounds.Height += element.BottomBorderWidth;
      }

      return bounds;
    }

    /// <summary>
    /// Example: height 500, value 300, top border 2 and border splitting on gives 202 for the
    /// element that remains.
    /// </summary>
    public override double GetRemainderOffset(LayoutElement element, ValueBase value)
    {
      if (element.Render.BordersSplitVertMode != BordersSplitMode.None)
      {
        return element.Height - value.Value + element.TopBorderWidth;
      }
      else
      {
        return element.Height - value.Value;
      }
    }

    public override bool Overlaps(LayoutElement first, LayoutElement second)
    {
      Rect firstBounds = first.Fragment.Bounds;
      Rect secondBounds = second.Fragment.Bounds;

      // Same strict test as the horizontal axis, but on Top and Bottom; fields that only touch
      // vertically do not overlap.
      return DoubleExtensions.IsGreaterThan(firstBounds.Bottom, secondBounds.Top) && DoubleExtensions.IsLessThan(firstBounds.Top, secondBounds.Bottom);
    }

    public override LayoutElement CloneForPart(LayoutElement element, ValueBase value)
    {
      return element.AppendSplit(value);
    }

    /// <summary>
    /// Example: height 500, value 300, top and bottom borders of 2, border splitting on: the part
    /// gets height 302 and the element gets 202.
    /// </summary>
    public override void SplitBounds(LayoutElement element, LayoutElement part, ValueBase value)
    {
      Rect bounds = element.Fragment.Bounds;

      if (element.Render.BordersSplitVertMode != BordersSplitMode.None)
      {
        part.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width, value.Value + element.BottomBorderWidth);
        element.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - value.Value + element.TopBorderWidth);
      }
      else
      {
        part.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width, value.Value);
        element.Bounds = new Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height - value.Value);
      }
    }

    public override FieldElement CreatePart(FieldElement field, FieldElement.FieldLayoutInfo info)
    {
      return field.SplitFragment(info);
    }

    public override ValueBase LayoutSplit(LayoutElement element, SplitRequest request, RenderTracker tracker)
    {
      return element.Split(request, tracker);
    }

    public override SplitBehavior GetSplitBehavior(FieldElement field)
    {
      return field.PageSplitRule;
    }

    public override FieldElement.FieldLayoutInfo MeasureSplit(FieldElement field, double extent, SplitRequest request, RenderTracker tracker)
    {
      return field.MeasureLayout(extent, request, tracker);
    }

    /// <summary>
    /// Unlike the horizontal axis, the vertical axis honours the subsection's own split setting.
    /// </summary>
    public override SplitBehavior GetSplitBehavior(SubSectionFragment subSection)
    {
      return subSection.splitBehavior;
    }

    public override AnchorEnum GetAnchor(FieldElement field)
    {
      return field.AnchorMode;
    }

    /// <summary>
    /// SplitOffset is the gap before a field and SplitLimit the gap after it. ApplyAnchors keeps
    /// the gap after between an anchored field's end and its parent's inner end.
    /// </summary>
    public override double GetSpacingBefore(FieldElement field)
    {
      return field.SplitOffset;
    }

    public override double GetSpacingAfter(FieldElement field)
    {
      return field.SplitLimit;
    }
  }
}
