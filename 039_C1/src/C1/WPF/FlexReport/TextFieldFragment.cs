/*
 * A text field fragment that can be split down the page (vertical axis) or across it (horizontal
 * axis) by cutting its text at a line boundary. MeasureSplitCore lays the text out with
 * C1TextLayout, limited on the crossing axis, and asks for a split position at the available
 * extent. It returns a TextSplitInfo holding character ranges for the pieces before and after the
 * split. CreatePartCore then gives the new part the before range and keeps the after range in this
 * fragment. When the align flag for that direction is set, no text is cut: both pieces keep the
 * same range and are marked as split. SetVerticalAlign and SetHorizontalAlign set those flags.
 */
using C1.WPF.Document;
using C1.WPF.Document.Util;
using System.Windows;

namespace C1.WPF.FlexReport
{
  internal class TextFieldFragment : FieldElement
  {
    /// <summary>
    /// Minimum lines per piece, passed to GetSplitPosition; a layout needs at least twice this many
    /// lines to be split at all.
    /// </summary>
    public int MinLines = 0;

    /// <summary>
    /// Flag bits in the base element's flag set backing AlignSplitStart and AlignSplitEnd;
    /// FlagNoWrap is a further bit for subclasses.
    /// </summary>
    private const int FlagAlignSplitStart = 4;
    private const int FlagAlignSplitEnd = 8;

    protected const int FlagNoWrap = 16;

    /// <summary>
    /// Character ranges are absolute text indexes, with the fragment's FirstCharIndex already
    /// added.
    /// </summary>
    public class TextSplitInfo : FieldLayoutInfo
    {
      public int BeforeFirstChar, BeforeLength, AfterFirstChar, AfterLength;
    }

    public TextFieldFragment(FieldBase field) : base(field)
    {
    }

    private FieldLayoutInfo MeasureSplitCore(double extent, SplitRequest request, RenderTracker tracker, bool aligned, SplitAxis axis)
    {
      {
        // An aligned fragment is not measured; it reports the whole extent as its content length.
        if (aligned)
        {
          TextSplitInfo whole;
          whole = new TextSplitInfo();

          whole.ContentLength = extent;
          return whole;
        }
      }

      RenderTextFragment fragment = TextFragment;

      // Text-free fragments likewise take the whole extent without layout.
      if (!fragment.HasText())
      {
        TextSplitInfo empty;
        empty = new TextSplitInfo();

        empty.ContentLength = extent;
        return empty;
      }

      IC1TextMeasurementContext measurement = tracker.Report.TextMeasurement;
      C1TextLayout layout = measurement.TextLayout;

      double? maxWidth, maxHeight;
      double pixelExtent;

      // For a vertical split the width is limited to the inner width and the height is left open,
      // and the extent is converted to pixels along Y; the horizontal case swaps the roles.
      if (ReferenceEquals(axis, SplitAxis.VerticalAxis))
      {
        maxWidth = measurement.ToPixelsX(InnerWidth, UnitTypeEnum.Document);
        maxHeight = null;
        pixelExtent = measurement.ToPixelsY(extent, UnitTypeEnum.Document);
      }
      else
      {
        maxWidth = null;
        maxHeight = measurement.ToPixelsY(InnerHeight, UnitTypeEnum.Document);
        pixelExtent = measurement.ToPixelsX(extent, UnitTypeEnum.Document);
      }

      fragment.BuildTextLayout(measurement, layout, maxWidth, maxHeight, (IC1HighlightingManager)null, false, UnitTypeEnum.Document);

      layout.MeasureAutoSize();
      // Lines count as vertical when the layout's flow direction lacks the LeftRight bit.
      fragment.VerticalLines = (layout.LinesFlowDirection & C1TextLinesFlowDirection.LeftRight) == 0;

      // Example: MinLines 2 needs at least 4 laid-out lines before a split is attempted.
      if (layout.Lines.Count > 0 &&
        layout.Lines.Count >= MinLines * 2)
      {
        C1TextLayout.SplitPositionInfo position = new C1TextLayout.SplitPositionInfo();

        if (layout.GetSplitPosition(pixelExtent, MinLines, ref position))
        {
          TextSplitInfo split;
          split = new TextSplitInfo();

          // Layout indexes are relative to the fragment's text, so FirstCharIndex is added; a
          // fragment starting at character 50 with a layout index of 0 gives 50.
          split.BeforeFirstChar = position.Before.FirstCharIndex + fragment.FirstCharIndex;
          split.BeforeLength = position.Before.Length;
          split.AfterFirstChar = position.After.FirstCharIndex + fragment.FirstCharIndex;
          split.AfterLength = position.After.Length;

          // A Before length of -1 leaves the content length at the full extent; otherwise the
          // Before size is converted back from pixels on the split axis.
          if (position.Before.Length == -1)
          {
            split.ContentLength = extent;
          }
          else
          {
            if (ReferenceEquals(axis, SplitAxis.VerticalAxis))
            {
              split.ContentLength = measurement.FromPixelsY(position.Before.Size, UnitTypeEnum.Document);
            }
            else
            {
              split.ContentLength = measurement.FromPixelsX(position.Before.Size, UnitTypeEnum.Document);
            }
          }

          return split;
        }
      }

      return null;
    }

    private FieldElement CreatePartCore(FieldLayoutInfo info, bool aligned, SplitAxis axis)
    {
      TextSplitInfo split = (TextSplitInfo)info;

      TextFieldFragment part;
      part = new TextFieldFragment(Field);

      part.RenderText = RenderText;
      part.TextFragment = (RenderTextFragment)TextFragment.CreateSame();
      part.VerticalLines = VerticalLines;
      part.AlignSplitEnd = AlignSplitEnd;
      part.AlignSplitStart = AlignSplitStart;

      if (aligned)
      {
        // Aligned split: the part copies this fragment's flag for the opposite axis, and both
        // pieces are marked split on this axis. Both keep the same character range.
        axis.OppositeAxis.SetFlag(part, axis.OppositeAxis.GetFlag(this));
        axis.SetFlag(part, true);

        axis.SetFlag(this, true);

        part.TextFragment.FirstCharIndex = TextFragment.FirstCharIndex;
        part.TextFragment.Length = TextFragment.Length;
      }
      else
      {
        // Text split: both split flags are cleared, the part takes the text before the cut and
        // this fragment keeps the text after it.
        axis.SetFlag(part, false);
        axis.SetFlag(this, false);

        part.TextFragment.FirstCharIndex = split.BeforeFirstChar;
        part.TextFragment.Length = split.BeforeLength;

        TextFragment.FirstCharIndex = split.AfterFirstChar;
        TextFragment.Length = split.AfterLength;
      }

      return part;
    }

    protected internal override FieldElement SplitFragment(FieldLayoutInfo info)
    {
      return CreatePartCore(info, AlignSplitStart, SplitAxis.VerticalAxis);
    }

    protected internal override FieldLayoutInfo MeasureLayout(double extent, SplitRequest request, RenderTracker tracker)
    {
      return MeasureSplitCore(extent, request, tracker, AlignSplitStart, SplitAxis.VerticalAxis);
    }

    protected internal override FieldElement SplitOverflow(FieldLayoutInfo info)
    {
      return CreatePartCore(info, AlignSplitEnd, SplitAxis.HorizontalAxis);
    }

    protected internal override FieldLayoutInfo MeasureOverflow(double extent, SplitRequest request, RenderTracker tracker)
    {
      return MeasureSplitCore(extent, request, tracker, AlignSplitEnd, SplitAxis.HorizontalAxis);
    }

    public override LayoutElement CreateEmpty()
    {
      return new TextFieldFragment(Field);
    }

    public override void CopyFrom(LayoutElement source)
    {
      base.CopyFrom(source);

      TextFieldFragment other = source as TextFieldFragment;
      if (other != null)
      {
        MinLines = other.MinLines;
      }
    }

    /// <summary>
    /// Any writing mode other than Auto sets AlignSplitStart. Otherwise a fixed position clears it,
    /// and other fields set it unless the alignment is General or one of the Top alignments.
    /// </summary>
    public void SetVerticalAlign(FieldAlignEnum align, bool fixedPosition, WritingMode mode)
    {
      if (mode != WritingMode.Auto)
      {
        AlignSplitStart = true;
      }
      else
      {
        if (fixedPosition)
        {
          AlignSplitStart = false;
        }
        else
        {
          AlignSplitStart = align != FieldAlignEnum.General && align != FieldAlignEnum.LeftTop && align != FieldAlignEnum.CenterTop && align != FieldAlignEnum.RightTop;
        }
      }
    }

    /// <summary>
    /// Auto writing mode sets AlignSplitEnd and a fixed position clears it. Otherwise LeftRight
    /// mode sets it for General or Top alignments, and other modes set it for Bottom alignments.
    /// </summary>
    public void SetHorizontalAlign(FieldAlignEnum align, bool fixedPosition, WritingMode mode)
    {
      if (mode == WritingMode.Auto)
      {
        AlignSplitEnd = true;
      }
      else
      {
        if (fixedPosition)
        {
          AlignSplitEnd = false;
        }
        else
        {
          if (mode == WritingMode.LeftRight)
          {
            AlignSplitEnd = align == FieldAlignEnum.General || align == FieldAlignEnum.LeftTop || align == FieldAlignEnum.CenterTop || align == FieldAlignEnum.RightTop;
          }
          else
          {
            AlignSplitEnd = align == FieldAlignEnum.LeftBottom || align == FieldAlignEnum.CenterBottom || align == FieldAlignEnum.RightBottom;
          }
        }
      }
    }

    public RenderTextBase RenderText
    {
      get
      {
        return (RenderTextBase)base.Render;
      }
      set
      {
        base.Render = value;
      }
    }

    public RenderTextFragment TextFragment
    {
      get
      {
        return (RenderTextFragment)base.Fragment;
      }
      set
      {
        base.Fragment = value;
      }
    }

    public bool AlignSplitStart
    {
      get
      {
        return GetFlag(FlagAlignSplitStart);
      }
      set
      {
        SetFlag(FlagAlignSplitStart, value);
      }
    }

    public bool AlignSplitEnd
    {
      get
      {
        return GetFlag(FlagAlignSplitEnd);
      }
      set
      {
        SetFlag(FlagAlignSplitEnd, value);
      }
    }

    public bool? VerticalLines
    {
      get
      {
        return TextFragment.VerticalLines;
      }
      set
      {
        TextFragment.VerticalLines = value;
      }
    }
  }
}
