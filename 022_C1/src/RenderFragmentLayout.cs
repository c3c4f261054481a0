/*
 * Measures, splits and draws the text of render fragments backed by a FragmentState and a
 * TextRenderObject. ResolveLayoutFlags works out line direction, tab positions and text indent
 * once per render object: it stores the values on the fragment and the done-flags on the object's
 * ResolvedLayoutInfo, and the measuring methods call it before building a measurer.
 * TrySplitByHeight and TrySplitByWidth lay the text out against a proposed split position, apply
 * the orphans rule and write their results into the SplitResult. SplitFragmentByHeight and
 * SplitFragmentByWidth then read those results to divide the text index and length between the two
 * fragments. DrawFragment lays the text out again at draw time and renders it to a Graphics or a
 * GdiDc.
 */
using System;
using C1.C1Preview;

internal static class RenderFragmentLayout
{
    /// <summary>
    /// Largest gap, in 96-dpi pixels, between the fragment's content size and the target bounds for
    /// which DrawFragment still keeps the fragment's own size.
    /// </summary>
    private const int PixelTolerance = 6;

    /// <summary>
    /// True only for non-empty text whose effective angle is zero, where that angle comes from
    /// AdjustAngle with the inherited orientation. Even then it requires an auto height or a
    /// vertical alignment of Default or Justify. The measuring methods add vertical margins only
    /// when this returns false.
    /// </summary>
    public static bool HasAutoHeight(RenderFragment fr)
    {
        var rf = fr as FragmentState;
        if ((rf.TextLength != 0) && TextLayoutBase.IsZeroAngle(TextLayoutBase.AdjustAngle(fr.RenderObject.Style.GetTextOrientation(fr), rf.TextOrientation)))
        {
            return fr.RenderObject.Height.IsAuto || (fr.RenderObject.Style.GetTextAlignVert(fr) == AlignVertEnum.Default) || (fr.RenderObject.Style.GetTextAlignVert(fr) == AlignVertEnum.Justify);
        }
        return false;
    }

    /// <summary>
    /// Counterpart of HasAutoHeight for text at a right angle; the measuring methods add horizontal
    /// margins only when this returns false.
    /// </summary>
    public static bool HasAutoWidth(RenderFragment fr)
    {
        var rf = fr as FragmentState;
        if ((rf.TextLength != 0) && TextLayoutBase.IsRightAngle(TextLayoutBase.AdjustAngle(fr.RenderObject.Style.GetTextOrientation(fr), rf.TextOrientation)))
        {
            return fr.RenderObject.Width.IsAuto || (fr.RenderObject.Style.GetTextAlignVert(fr) == AlignVertEnum.Default) || (fr.RenderObject.Style.GetTextAlignVert(fr) == AlignVertEnum.Justify);
        }
        return false;
    }

    /// <summary>
    /// Each of the three steps runs once per render object. The flag lives on the object's
    /// SpecifiedSize while the value goes on this fragment, so fragments created later get the
    /// values only by copying, as the SplitFragment methods do.
    /// </summary>
    public static void ResolveLayoutFlags(RenderFragment fr)
    {
        var rf = (FragmentState)fr;
        var ro = (ResolvedLayoutInfo)fr.RenderObject.SpecifiedSize;
        if (!ro.IsLinesDirectionResolved)
        {
            rf.TextOrientationTranspose = IsHorizontalFlow(fr);
            ro.IsLinesDirectionResolved = true;
        }
        if (!ro.IsTabPositionsResolved)
        {
            rf.TabPositions = CalcTabPositions(fr);
            ro.IsTabPositionsResolved = true;
        }
        if (!ro.IsTextIndentResolved)
        {
            rf.TextIndent = CalcTextIndent(fr);
            ro.IsTextIndentResolved = true;
        }
    }

    public static double CalcTextIndent(RenderFragment fr)
    {
        double length;
        // The style's indent is resolved against the width dimension; the first out value is
        // discarded.
        fr.CalcLength(RefDim.Width, fr.RenderObject.Style.GetTextIndent(fr), true, out _, out length);
        return length;
    }

    public static double[] CalcTabPositions(RenderFragment fr)
    {
        var ro = (FragmentState)fr;
        var box = (TextRenderObject)fr.RenderObject;
        // An object without tab stops yields null, not an empty array.
        if (box.TabPositions == null)
        {
            return null;
        }
        var tp = new double[box.TabPositions.Count];
        for (int i = 0; i < box.TabPositions.Count; i++)
        {
            // Each stop becomes a length resolved against the width dimension, in the object's own
            // order.
            fr.CalcLength(RefDim.Width, box.TabPositions[i].Position.AsUnit, true, out _, out tp[i]);
        }
        return tp;
    }

    /// <summary>
    /// Decides whether lines run horizontally; for an angle off the axes, the box's sizing decides.
    /// </summary>
    public static bool IsHorizontalFlow(float angle, bool applyTextOrientationInheritance, bool boxWidthIsAuto, double boxWidth, bool boxHeightIsAuto, double boxHeight)
    {
        var actualAngle = Utils.AngleNorm(TextLayoutBase.AdjustAngle(angle, applyTextOrientationInheritance));
        // After normalizing, 0 and 180 degrees are horizontal and 90 and 270 are vertical,
        // compared with the layout comparer's tolerance.
        if (TextLayoutBase.Comparer.EQ(actualAngle, 0d) || TextLayoutBase.Comparer.EQ(actualAngle, 180d))
        {
            return true;
        }
        if (TextLayoutBase.Comparer.EQ(actualAngle, 90d) || TextLayoutBase.Comparer.EQ(actualAngle, 270d))
        {
            return false;
        }
        // Use proportion between width and height
        double rad = actualAngle * Math.PI / 180;
        if (boxWidthIsAuto && boxHeightIsAuto)
        {
            // With both sides auto, the larger component of the angle wins: 30 degrees gives |cos|
            // 0.87 > |sin| 0.5, so horizontal.
            return Math.Abs(Math.Cos(rad)) > Math.Abs(Math.Sin(rad));
        }
        // With only one side fixed, an auto width means vertical flow and an auto height means
        // horizontal flow.
        if (boxWidthIsAuto && !boxHeightIsAuto)
        {
            return false;
        }
        if (!boxWidthIsAuto && boxHeightIsAuto)
        {
            return true;
        }
        // With both sides fixed, width/|cos| is compared with height/|sin|. At 30 degrees in a 100
        // by 100 box that is 115.5 < 200, so horizontal; at 45 degrees in a box 100 wide and 50
        // high, 141 > 71 gives vertical.
        return Math.Abs(boxWidth / Math.Cos(rad)) < Math.Abs(boxHeight / Math.Sin(rad));
    }

    public static bool IsHorizontalFlow(RenderFragment fr)
    {
        bool boxWidthIsAuto;
        double boxWidth;
        // A resolved width in SpecifiedSize counts as fixed. Otherwise only the auto flag of
        // SpecifiedWidth is used, and the width passed on is 0.
        if (fr.RenderObject.SpecifiedSize.HasDim(RefDim.Width))
        {
            boxWidthIsAuto = false;
            boxWidth = fr.RenderObject.SpecifiedSize.Width;
        }
        else
        {
            boxWidthIsAuto = fr.RenderObject.SpecifiedWidth.IsAuto;
            boxWidth = 0.0;
        }
        bool boxHeightIsAuto;
        double boxHeight;
        if (fr.RenderObject.SpecifiedSize.HasDim(RefDim.Height))
        {
            boxHeightIsAuto = false;
            boxHeight = fr.RenderObject.SpecifiedSize.Height;
        }
        else
        {
            boxHeightIsAuto = fr.RenderObject.SpecifiedHeight.IsAuto;
            boxHeight = 0.0;
        }
        var fre = fr as FragmentState;
        return IsHorizontalFlow(fr.RenderObject.Style.GetTextOrientation(fr), fre.TextOrientation, boxWidthIsAuto, boxWidth, boxHeightIsAuto, boxHeight);
    }

    /// <summary>
    /// Returns 0 for an object without text. Otherwise it lays out with lineHeight as the first
    /// limit and 0 as the second, reading OffsetY, and adds the vertical margins only when
    /// HasAutoHeight is false.
    /// </summary>
    public static double CalcVerticalTextExtent(RenderFragment fr, double lineHeight)
    {
        if (((TextRenderObject)fr.RenderObject).HasText)
        {
            ResolveLayoutFlags(fr);
            // Created with false, as in the split methods, whereas DrawFragment passes true; the
            // measurer is disposed after each use.
            using (var ts = ((FragmentState)fr).CreateMeasurer(false))
            {
                ts.Layout(fr.Document, lineHeight, 0, false, true);
                var w = ts.OffsetY;
                if (!HasAutoHeight(fr))
                {
                    w += fr.Margins.Top + fr.Margins.Bottom;
                }
                return w;
            }
        }
        return 0;
    }

    /// <summary>
    /// Mirror of CalcVerticalTextExtent: maxLineWidth is the second limit, OffsetX is the result,
    /// and horizontal margins are added unless HasAutoWidth holds.
    /// </summary>
    public static double CalcHorizontalTextExtent(RenderFragment fr, double maxLineWidth)
    {
        if (((TextRenderObject)fr.RenderObject).HasText)
        {
            ResolveLayoutFlags(fr);
            using (var ts = ((FragmentState)fr).CreateMeasurer(false))
            {
                ts.Layout(fr.Document, 0, maxLineWidth, true, false);
                var h = ts.OffsetX;
                if (!HasAutoWidth(fr))
                {
                    h += fr.Margins.Left + fr.Margins.Right;
                }
                return h;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Lays out with both limits at 0 and both measuring flags set, writing OffsetX to w and
    /// OffsetY to h. Each gets its margins unless the matching auto check holds, and both are set
    /// to 0 when there is no text.
    /// </summary>
    public static void CalcTextExtents(RenderFragment fr, ref double w, ref double h)
    {
        var fre = (FragmentState)fr;
        if (((TextRenderObject)fr.RenderObject).HasText)
        {
            ResolveLayoutFlags(fr);
            using (var ts = fre.CreateMeasurer(false))
            {
                ts.Layout(fr.Document, 0, 0, true, true);
                w = ts.OffsetX;
                h = ts.OffsetY;
                if (!HasAutoHeight(fr))
                {
                    h += fr.Margins.Top + fr.Margins.Bottom;
                }
                if (!HasAutoWidth(fr))
                {
                    w += fr.Margins.Left + fr.Margins.Right;
                }
            }
        }
        else
        {
            w = 0;
            h = 0;
        }
    }

    /// <summary>
    /// Picks the layout size first. The content size (full size minus margins) is converted from
    /// document units at the creation DPI to 96-dpi pixels, and the bounds are scaled from device
    /// DPI to 96. If either axis differs by more than PixelTolerance, layout uses the bounds
    /// converted to document units; otherwise it uses the fragment's own content size. For example,
    /// content of 200 px against bounds of 204 px keeps the fragment size, while 210 px switches to
    /// the bounds.
    /// </summary>
    public static void DrawFragment(RenderFragment fr, System.Drawing.Graphics g, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle bounds, bool drawBackgroundImages)
    {
        var fre = (FragmentState)fr;

        var contentWidthPx = Utils.Round(Utils.ConvertUnits(fr.FullWidth - fr.Margins.Left - fr.Margins.Right, fr.Document.ResolvedUnit, UnitTypeEnum.Pixel, fr.Document.CreationDpi, 96f));
        var contentHeightPx = Utils.Round(Utils.ConvertUnits(fr.FullHeight - fr.Margins.Top - fr.Margins.Bottom, fr.Document.ResolvedUnit, UnitTypeEnum.Pixel, fr.Document.CreationDpi, 96f));
        var boundsWidthPx = Utils.Round(Utils.ConvertUnits(bounds.Width, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, g.DpiX, 96f));
        var boundsHeightPx = Utils.Round(Utils.ConvertUnits(bounds.Height, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, g.DpiY, 96f));
        double cWidth, cHeight;
        if (Math.Abs(contentWidthPx - boundsWidthPx) > PixelTolerance || Math.Abs(contentHeightPx - boundsHeightPx) > PixelTolerance)
        {
            cWidth = Utils.ConvertUnits(bounds.Size.Width, UnitTypeEnum.Pixel, fr.Document.ResolvedUnit, g.DpiX, fr.Document.CreationDpi);
            cHeight = Utils.ConvertUnits(bounds.Size.Height, UnitTypeEnum.Pixel, fr.Document.ResolvedUnit, g.DpiY, fr.Document.CreationDpi);
        }
        else
        {
            cWidth = fr.FullWidth - fr.Margins.Left - fr.Margins.Right;
            cHeight = fr.FullHeight - fr.Margins.Top - fr.Margins.Bottom;
        }
        using (var ts = fre.CreateMeasurer(true))
        {
            // Layout runs without measuring flags; Draw then places the text at the bounds'
            // top-left corner, clipped to clipBounds.
            ts.Layout(fr.Document, cWidth, cHeight, false, false);
            ts.Draw(g, bounds.X, bounds.Y, clipBounds, drawBackgroundImages);
        }
    }

    /// <summary>
    /// Same size choice and drawing as the Graphics overload, with the DPI read from the GdiDc.
    /// </summary>
    public static void DrawFragment(RenderFragment fr, C1.C1Preview.GraphicsUtils.GdiDc gdc, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle bounds, bool drawBackgroundImages)
    {
        var fre = (FragmentState)fr;

        var contentWidthPx = Utils.Round(Utils.ConvertUnits(fr.FullWidth - fr.Margins.Left - fr.Margins.Right, fr.Document.ResolvedUnit, UnitTypeEnum.Pixel, fr.Document.CreationDpi, 96f));
        var contentHeightPx = Utils.Round(Utils.ConvertUnits(fr.FullHeight - fr.Margins.Top - fr.Margins.Bottom, fr.Document.ResolvedUnit, UnitTypeEnum.Pixel, fr.Document.CreationDpi, 96f));
        var boundsWidthPx = Utils.Round(Utils.ConvertUnits(bounds.Width, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, gdc.DpiX, 96f));
        var boundsHeightPx = Utils.Round(Utils.ConvertUnits(bounds.Height, UnitTypeEnum.Pixel, UnitTypeEnum.Pixel, gdc.DpiY, 96f));
        double cWidth, cHeight;
        if (Math.Abs(contentWidthPx - boundsWidthPx) > PixelTolerance || Math.Abs(contentHeightPx - boundsHeightPx) > PixelTolerance)
        {
            cWidth = Utils.ConvertUnits(bounds.Size.Width, UnitTypeEnum.Pixel, fr.Document.ResolvedUnit, gdc.DpiX, fr.Document.CreationDpi);
            cHeight = Utils.ConvertUnits(bounds.Size.Height, UnitTypeEnum.Pixel, fr.Document.ResolvedUnit, gdc.DpiY, fr.Document.CreationDpi);
        }
        else
        {
            cWidth = fr.FullWidth - fr.Margins.Left - fr.Margins.Right;
            cHeight = fr.FullHeight - fr.Margins.Top - fr.Margins.Bottom;
        }
        using (var ts = fre.CreateMeasurer(true))
        {
            ts.Layout(fr.Document, cWidth, cHeight, false, false);
            ts.Draw(gdc, bounds.X, bounds.Y, clipBounds, drawBackgroundImages);
        }
    }

    /// <summary>
    /// Lays out with the non-split content size and the proposed split position as limits. It
    /// writes the outcome into the SplitResult and, when the position moves, into
    /// sp.ContentRealSplitPos. Returns false when no line fits or the orphans rule cannot be met.
    /// </summary>
    public static bool TrySplitByHeight(RenderFragment fr, SplitParams sp)
    {
        var fre = (FragmentState)fr;
        var spEx = (SplitResult)sp;
        using (var ts = fre.CreateMeasurer(false))
        {
            ts.Layout(fr.Document, sp.NonSplitDimensionContentSize, sp.ContentRealSplitPos, false, false);
            if (ts.LineCount == 0)
            {
                return false;
            }
            // do not split after or before orphans or widows.
            var psameOrph = fr.RenderObject.Style.GetOrphans(fr);
            // An orphan count of 0 turns the rule off; otherwise at least that many lines must
            // stay on each side.
            if (psameOrph != 0)
            {
                // If fewer lines fit than the orphan count, no split happens here.
                if (ts.LineCount < psameOrph)
                {
                    return false;
                }
                // If too few lines would move on, the split is pulled back so that exactly the
                // orphan count moves. Example: with 10 lines, 8 fitting and orphans 3, 10 - 8 = 2
                // < 3 and 10 - 3 = 7 >= 3. Lines[6] then ends this part: its bottom corner becomes
                // the split position and its end offset becomes the text length.
                if (ts.Lines.Count - ts.LineCount < psameOrph)
                {
                    // If both sides cannot hold the orphan count, for example 5 lines with orphans
                    // 3, the split fails.
                    if (ts.Lines.Count - psameOrph < psameOrph)
                    {
                        return false;
                    }
                    var best = ts.Lines[ts.Lines.Count - psameOrph - 1];
                    ts.GetRunCorners(ts.Lines.Count - psameOrph - 1, out _,
                      out _,
                      out var q2,
                      out _);
                    sp.ContentRealSplitPos = q2.Y;
                    spEx.RemainderFits = false;
                    spEx.BestTextLength = best.Start + best.Length;
                    spEx.BestTextIndentContinuation = best.IsWrapped;
                    return true;
                }
            }
            // A layout with nothing pending means the rest of the text still fits; only otherwise is the split
            // position moved to the last laid-out line.
            spEx.RemainderFits = !ts.LayoutPending;
            // BestTextLength is the laid-out length. When the remainder does not fit, the split
            // position drops to the laid-out height, and the last fitting line's wrap state is
            // kept for the continuation indent.
            spEx.BestTextLength = ts.TotalLength;
            if (!spEx.RemainderFits)
            {
                spEx.BestTextIndentContinuation = ts.Lines[ts.LineCount - 1].IsWrapped;
                sp.ContentRealSplitPos = ts.OffsetY;
            }
            return true;
        }
    }

    /// <summary>
    /// Same logic as TrySplitByHeight on the other axis: the split position is the first layout
    /// limit, the non-split size the second, and positions come from X coordinates.
    /// </summary>
    public static bool TrySplitByWidth(RenderFragment fr, SplitParams sp)
    {
        var fre = (FragmentState)fr;
        var spEx = (SplitResult)sp;
        using (var ts = fre.CreateMeasurer(false))
        {
            ts.Layout(fr.Document, sp.ContentRealSplitPos, sp.NonSplitDimensionContentSize, false, false);
            if (ts.LineCount == 0)
            {
                return false;
            }
            // do not split after or before orphans or widows.
            var psameOrph = fr.RenderObject.Style.GetOrphans(fr);
            if (psameOrph != 0)
            {
                if (ts.LineCount < psameOrph)
                {
                    return false;
                }
                if (ts.Lines.Count - ts.LineCount < psameOrph)
                {
                    if (ts.Lines.Count - psameOrph < psameOrph)
                    {
                        return false;
                    }
                    var best = ts.Lines[ts.Lines.Count - psameOrph - 1];
                    ts.GetRunCorners(ts.Lines.Count - psameOrph - 1, out _,
                      out _,
                      out var q2,
                      out _);
                    sp.ContentRealSplitPos = q2.X;
                    spEx.RemainderFits = false;
                    spEx.BestTextLength = best.Start + best.Length;
                    spEx.BestTextIndentContinuation = best.IsWrapped;
                    return true;
                }
            }
            spEx.RemainderFits = !ts.LayoutPending;
            spEx.BestTextLength = ts.TotalLength;
            if (!spEx.RemainderFits)
            {
                spEx.BestTextIndentContinuation = ts.Lines[ts.LineCount - 1].IsWrapped;
                sp.ContentRealSplitPos = ts.OffsetX;
            }
            return true;
        }
    }

    /// <summary>
    /// When the height is auto, this must run after TrySplitByHeight on the same sp, since it reads
    /// the SplitResult values set there. Tab stops, indent and direction are copied to the new
    /// fragment because ResolveLayoutFlags does not recompute them for the same render object; an
    /// empty tab array is stored as null.
    /// </summary>
    public static void SplitFragmentByHeight(RenderFragment fr, RenderFragment frnew, SplitParams sp)
    {
        var ro = (FragmentState)fr;
        var rn = (FragmentState)frnew;
        if ((ro.TabPositions == null) || (ro.TabPositions.Length == 0))
        {
            rn.TabPositions = null;
        }
        else
        {
            rn.TabPositions = ro.TabPositions;
        }
        rn.TextIndent = ro.TextIndent;
        rn.TextOrientationTranspose = ro.TextOrientationTranspose;
        // Without an auto height, choosing the text is left to SelectTextV, and the new fragment
        // takes the index and length it leaves on the old one.
        if (!HasAutoHeight(fr))
        {
            ro.SelectTextV(frnew, sp);

            rn.TextIndex = ro.TextIndex;
            rn.TextLength = ro.TextLength;
            return;
        }

        var spEx = (SplitResult)sp;
        rn.TextIndex = ro.TextIndex;
        // The new fragment starts at the old index, with a length of -1 if the remainder fits and
        // BestTextLength otherwise. The old one then advances by BestTextLength, with a length of
        // 0 when the remainder fits and -1 otherwise. Example: index 0, BestTextLength 120,
        // remainder not fitting gives new 0/120 and old 120/-1.
        rn.TextLength = spEx.RemainderFits ? -1 : spEx.BestTextLength;
        ro.TextIndex += spEx.BestTextLength;
        ro.TextLength = spEx.RemainderFits ? 0 : -1;
        // Carries whether the split line was wrapped, for the indent of the continued text.
        ro.TextIndentContinue = spEx.BestTextIndentContinuation;
    }

    /// <summary>
    /// Width-axis twin of SplitFragmentByHeight, using HasAutoWidth, SelectTextH and the
    /// SplitResult from TrySplitByWidth.
    /// </summary>
    public static void SplitFragmentByWidth(RenderFragment fr, RenderFragment frnew, SplitParams sp)
    {
        var ro = (FragmentState)fr;
        var sn = (FragmentState)frnew;
        if ((ro.TabPositions == null) || (ro.TabPositions.Length == 0))
        {
            sn.TabPositions = null;
        } 
        else
        {
            sn.TabPositions = ro.TabPositions;
        }
        sn.TextIndent = ro.TextIndent;
        sn.TextOrientationTranspose = ro.TextOrientationTranspose;
        if (!HasAutoWidth(fr))
        {
            ro.SelectTextH(frnew, sp);

            sn.TextIndex = ro.TextIndex;
            sn.TextLength = ro.TextLength;
            return;
        }

        var spEx = (SplitResult)sp;
        sn.TextIndex = ro.TextIndex;
        sn.TextLength = spEx.RemainderFits ? -1 : spEx.BestTextLength;
        ro.TextIndex += spEx.BestTextLength;
        ro.TextLength = spEx.RemainderFits ? 0 : -1;
        ro.TextIndentContinue = spEx.BestTextIndentContinuation;
    }
}
