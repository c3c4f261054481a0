/*
 * A field that lays out rich text and splits it between characters. MeasureLayout measures how
 * many characters, from the fragment's first index, fit in the space offered. SplitFragment then
 * gives those characters to the new piece and moves this element's first index past them. Render2
 * records soft page breaks between lines. A fragment Length of -1 stands for all remaining text
 * and 0 for none, as the split and measure code use them.
 */
using System;
using System.Text;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Util;
using C1.WPF.FlexReport;

internal class RtfElement : FieldElement
{
    private const int FlagContinuation = (1 << 2);
    protected const int FlagRtfBreak = (1 << 3);
    public int RtfFlags;
    public RtfElement(FieldBase field)
        : base(field)
    {
    }
    protected internal override FieldElement SplitFragment(FieldElement.FieldLayoutInfo info)
    {
        var rtfInfo = (RtfLayoutInfo)info;
        var result = new RtfElement(Field);
        result.RtfObject = RtfObject;
        result.RtfFragment = (RenderRtfFragment)RtfFragment.CreateSame();
        result.RtfFragment.FirstCharIndex = RtfFragment.FirstCharIndex;
        // A continuation piece splits without moving the text: both pieces keep the same first
        // index and length.
        if (IsContinuation)
        {
            result.IsContinuation = true;
            result.IsSplitStart = true;
            IsSplitStart = true;
            result.RtfFragment.Length = RtfFragment.Length;
        }
        else
        {
            result.IsContinuation = false;
            result.IsSplitStart = false;
            IsSplitStart = false;
            // Example: first index 0 and 120 characters fitted with more left over. The new piece
            // covers characters 0 to 119, and this element restarts at 120 with the rest. When
            // everything fitted, the new piece takes all the text and this element is left empty,
            // with length 0.
            if (rtfInfo.HasMore)
            {
                result.RtfFragment.Length = rtfInfo.FittedChars;
                RtfFragment.FirstCharIndex += rtfInfo.FittedChars;
                RtfFragment.Length = -1;
            }
            else
            {
                result.RtfFragment.Length = -1;
                RtfFragment.FirstCharIndex += rtfInfo.FittedChars;
                RtfFragment.Length = 0;
            }
        }
        return result;
    }
    protected internal override FieldElement.FieldLayoutInfo MeasureLayout(double available, SplitRequest request, RenderTracker tracker)
    {
        // Continuation pieces and empty pieces take the whole space without measuring.
        if (IsContinuation)
        {
            return new RtfLayoutInfo { ContentLength = available };
        }
        if (RtfFragment.Length == 0)
        {
            return new RtfLayoutInfo { ContentLength = available };
        }
        using (C1RichText rt = new C1RichText())
        {
            rt.SetRtf(RtfObject.Rtf);
            rt.DetectUrls = RtfObject.DetectUrls;
            // Measures at the inner width within the offered height, starting at the fragment's
            // first character.
            System.Windows.Rect bounds = new Rect(0, 0, Unit.Convert(InnerWidth, UnitTypeEnum.Twip, UnitTypeEnum.Twip), Unit.Convert(available, UnitTypeEnum.Twip, UnitTypeEnum.Twip));
            var mi = rt.DrawOrMeasure(tracker.Report.Graphics.Graphics, tracker.Report.Graphics.Graphics, bounds, RtfFragment.FirstCharIndex, RtfFragment.Length, true);
            // Nothing fitting, or measured text more than 15 taller than the offered height, gives
            // no split.
            if (mi.FittedCharsCount <= 0)
            {
                return null;
            }
            if (bounds.Height - mi.BoundsRectTw.Height < -15)
            {
                return null;
            }
            var result = new RtfLayoutInfo();
            result.FittedChars = mi.FittedCharsCount;
            result.HasMore = !mi.AllCharsFitted;
            // With text left over, the cut sits at the measured height of the fitted lines. When
            // all of it fits, the full space is used.
            if (result.HasMore)
            {
                result.ContentLength = Unit.Convert(mi.BoundsRectTw.Height, UnitTypeEnum.Twip, UnitTypeEnum.Twip);
            }
            else
            {
                result.ContentLength = available;
            }
            return result;
        }
    }
    public override LayoutElement CreateEmpty()
    {
        return new RtfElement(Field);
    }
    public override void CopyFrom(LayoutElement source)
    {
        base.CopyFrom(source);
        var other = source as RtfElement;
        if (other != null)
        {
            RtfFlags = other.RtfFlags;
        }
    }
    /// <summary>
    /// Measures the text from its first character in ever less height, one line fewer each time,
    /// and records a soft break after each line end that lies above clipBottom, so pages break
    /// between lines.
    /// </summary>
    public override void Render2(C1FlexReport report, BreakPointList breaks, double x, double y, double clipTop, double clipBottom)
    {
        base.Render2(report, breaks, x, y, clipTop, clipBottom);
        var graphics = report.Graphics;
        using (var rt = new C1RichText())
        {
            rt.SetRtf(RtfObject.Rtf);
            rt.DetectUrls = RtfObject.DetectUrls;
            int charIndex = RtfFragment.FirstCharIndex;
            // Starts unbounded, so the first pass measures all the text at full height.
            double height = double.PositiveInfinity;
            while (height > 1)
            {
                // Just less than the height the last pass used drops that pass's last line.
                Rect rect = new Rect(0, 0, Unit.Convert(InnerWidth, UnitTypeEnum.Twip, UnitTypeEnum.Twip), height - 1);
                var mi = rt.DrawOrMeasure(graphics.Graphics, graphics.Graphics, rect, charIndex, -1, true);
                // Stops when nothing fits or the text did not get shorter, which keeps the loop from
                // running forever.
                if (mi.FittedCharsCount <= 0 || !DoubleExtensions.IsLessThan(mi.BoundsRectTw.Height, height))
                {
                    break;
                }
                height = mi.BoundsRectTw.Height;
                // The end of the whole text is no break between lines.
                if (mi.AllCharsFitted)
                {
                    continue;
                }
                // Example: y 100, top border 5 and a measured height of 60 put the break at 165.
                // It is added only if it lies above clipBottom.
                double offset = Unit.Convert(height, UnitTypeEnum.Twip, UnitTypeEnum.Twip);
                double lineY = y + TopBorderWidth + offset;
                if (DoubleExtensions.IsLessThan(lineY, clipBottom))
                {
                    breaks.AddBreak(lineY, BreakKind.Soft, true);
                }
            }
        }
    }
    public RenderRtf RtfObject
    {
        get
        {
            return (RenderRtf)base.Render;
        }
        set
        {
            base.Render = value;
        }
    }
    public RenderRtfFragment RtfFragment
    {
        get
        {
            return (RenderRtfFragment)base.Fragment;
        }
        set
        {
            base.Fragment = value;
        }
    }
    public bool IsContinuation
    {
        get
        {
            return GetFlag(FlagContinuation);
        }
        set
        {
            SetFlag(FlagContinuation, value);
        }
    }
    public class RtfLayoutInfo : FieldElement.FieldLayoutInfo
    {
        public int FittedChars;
        public bool HasMore;
    }
}
