/*
 * Measures, draws and splits a fragment whose content is a run of items that starts at StartIndex
 * and spans Count items. Every method casts the fragment to SplitFragment and opens its own
 * FragmentMeasurer, which it disposes on exit. TrySplitFragment stores two values in the
 * SplitResult behind the SplitParams: how many items fit above the split, and whether that is all
 * of them. SplitContinuation reads those values to divide the items between the two fragments, so
 * it must receive the same SplitParams object afterwards.
 */
using C1.C1Preview;
using static C1.C1Preview.GraphicsUtils;
using System;
using System.Collections.Generic;

internal static class FragmentLayoutHelpers
{
    // Measures the total height of the fragment's content laid out at the given width.
    public static double MeasureFragmentHeight(RenderFragment f, double nWidth)
    {
        SplitFragment renderContent = (SplitFragment)f;
        // A fragment without content measures as 0, and no measurer is created for it.
        if (((FragmentRenderObject)f.RenderObject).HasContent)
        {
            using (FragmentMeasurer rs = renderContent.CreateMeasurer())
            {
                int requestedRenderContentIndex = renderContent.StartIndex;
                double height = 0.0;
                while (true)
                {
                    // Each pass measures from the current index at the given width, with -1 for
                    // both height and count. It returns the height laid out, whether all remaining
                    // content fit (isEntire) and how many items were taken (breakPos).
                    FragmentMeasurer.MeasureResult measureSize = rs.measureContent(f.Document.CreationGraphics, new RectangleD(0.0, 0.0, nWidth, -1.0), f.Document.ResolvedUnit, requestedRenderContentIndex, -1);
                    height += measureSize.rect.Height;
                    // The loop stops once the rest fits or no item was taken; the breakPos <= 0
                    // test keeps it from measuring the same index forever. Example: a first pass
                    // of 100 with breakPos 5, then a pass of 40 reporting isEntire, gives a height
                    // of 140.
                    if (measureSize.isEntire || measureSize.breakPos <= 0)
                    {
                        break;
                    }
                    requestedRenderContentIndex += measureSize.breakPos;
                }
                return height;
            }
        }
        return 0.0;
    }

    // Renders the fragment on the device context.
    public static void DrawFragment(RenderFragment f, GdiDc gr, System.Drawing.Rectangle clipRect, System.Drawing.Rectangle stretchRect)
    {
        SplitFragment renderContent = (SplitFragment)f;
        // Clipping is applied only when a non-empty clip rectangle would actually cut into the
        // target; a clip that contains the whole stretch rectangle is skipped.
        if (!clipRect.IsEmpty && !clipRect.Contains(stretchRect))
        {
            gr.SetClipRegion(clipRect);
        }
        // Converts the target rectangle from device pixels to pixels at the document's creation
        // DPI, each axis with its own device DPI. Example: X = 200 on a 192 DPI device with
        // CreationDpi 96 becomes 100.
        System.Drawing.Rectangle rCreation = new System.Drawing.Rectangle(
            Utils.Round(stretchRect.X * f.Document.CreationDpi / gr.DpiX),
            Utils.Round(stretchRect.Y * f.Document.CreationDpi / gr.DpiY),
            Utils.Round(stretchRect.Width * f.Document.CreationDpi / gr.DpiX),
            Utils.Round(stretchRect.Height * f.Document.CreationDpi / gr.DpiY)
            );
        // The HDC taken from the creation Graphics must be released in the finally block. Until
        // ReleaseHdc runs, that Graphics cannot be used for other drawing.
        IntPtr hdcCreation = f.Document.CreationGraphics.GetHdc();
        try
        {
            // The extra pixel is added after the DPI conversion, so it is one pixel at creation
            // DPI.
            rCreation.Height += 1;
            using (FragmentMeasurer rs = renderContent.CreateMeasurer())
            {
                // Draws the fragment's own item range to gr.Dc in pixel units, using the creation
                // HDC for measurement.
                rs.render(gr.Dc, hdcCreation, rCreation, UnitTypeEnum.Pixel, renderContent.StartIndex, renderContent.Count);
            }
        }
        finally
        {
            f.Document.CreationGraphics.ReleaseHdc(hdcCreation);
        }
    }

    // Finds how much of the fragment fits into the split position and records the result in the split parameters.
    public static bool TrySplitFragment(RenderFragment f, SplitParams s)
    {
        SplitFragment renderContent = (SplitFragment)f;
        FragmentMeasurer.MeasureResult sz;
        using (FragmentMeasurer rs = renderContent.CreateMeasurer())
        {
            // Measures from StartIndex for Count items, within the content width and the space
            // left above the split position.
            sz = rs.measureContent(f.Document.CreationGraphics, new RectangleD(0.0, 0.0, s.NonSplitDimensionContentSize, s.ContentRealSplitPos), f.Document.ResolvedUnit, renderContent.StartIndex, renderContent.Count);
        }
        // breakPos <= 0 means not even one item fits above the split, so nothing is recorded and
        // the caller is told not to split here.
        if (sz.breakPos <= 0)
        {
            return false;
        }
        // These two values are what SplitContinuation later uses to divide the items.
        SplitResult sp = (SplitResult)s;
        sp.isWriteEntire = sz.isEntire;
        sp.entireRenderContentCount = sz.breakPos;
        // When only part of the content fits, the split position is pulled up to the height those
        // items actually use; for example, a split at 300 with items filling 276 moves it to 276.
        if (!sp.isWriteEntire)
        {
            s.ContentRealSplitPos = sz.rect.Height;
        }
        return true;
    }

    // Calculate aggregated heights of the rendered rows of contents.
    public static void CollectPageBreaks(RenderFragment f, List<double> heights)
    {
        SplitFragment c = (SplitFragment)f;
        using (FragmentMeasurer rs = c.CreateMeasurer())
        {
            int currentRenderContentIndex = c.StartIndex;
            double aggrH = 0.0;
            while (true)
            {
                // Measures open-ended from the current index to learn where the next break falls.
                FragmentMeasurer.MeasureResult sz = rs.measureContent(f.Document.CreationGraphics, new RectangleD(0.0, 0.0, f.RenderObject.LayoutInfo.ChildWidth, -1.0), f.Document.ResolvedUnit, currentRenderContentIndex, -1);
                // Content that fits from here on adds no entry, so the list holds one cumulative
                // height per break and no final total.
                if (sz.isEntire)
                {
                    return;
                }
                if (sz.breakPos <= 0)
                {
                    return;
                }
                // Measures again, limited to the breakPos items just found, to get the height of
                // exactly those items. Example: chunks of 120 and 80 before the rest fits give the
                // heights [120, 200].
                sz = rs.measureContent(f.Document.CreationGraphics, new RectangleD(0.0, 0.0, f.RenderObject.LayoutInfo.ChildWidth, -1.0), f.Document.ResolvedUnit, currentRenderContentIndex, sz.breakPos);
                aggrH += sz.rect.Height;
                currentRenderContentIndex += sz.breakPos;
                heights.Add(aggrH);
            }
        }
    }

    // Prepare the fragment [ dest ] for actual splitting.
    public static void SplitFragment(RenderFragment f, RenderFragment dest, SplitParams s)
    {
        SplitFragment c = (SplitFragment)f;
        SplitFragment c2 = (SplitFragment)dest;
        // prepareForWriteEntire runs first; dest then takes the same item range, so both fragments
        // start out describing identical content.
        c.prepareForWriteEntire(dest, s);
        c2.StartIndex = c.StartIndex;
        c2.Count = c.Count;
    }

    // Accomplish the split of the fragment [ f ]. A part of the content rows corresponds to [ f ], another part corresponds to [ dest ].
    public static void SplitContinuation(RenderFragment f, RenderFragment dest, SplitParams s)
    {
        SplitFragment c = (SplitFragment)f;
        SplitFragment c2 = (SplitFragment)dest;
        // A Count of 0, which this method sets once all of a fragment's items fit, sends the
        // fragment to writeEntire instead of dividing its items.
        if (c.Count == 0)
        {
            c.writeEntire(dest, s);
            return;
        }
        SplitResult sp = (SplitResult)s;
        // dest takes the items that fit from the front, and f keeps the rest, starting right after
        // them. Example: StartIndex 10 with entireRenderContentCount 4 gives dest items 10 to 13
        // and moves f to 14.
        c2.StartIndex = c.StartIndex;
        c2.Count = sp.entireRenderContentCount;
        c.StartIndex += sp.entireRenderContentCount;
        // If everything fit, f is left with Count 0; otherwise its Count becomes -1, the same
        // value the measuring loops pass as a count.
        if (sp.isWriteEntire)
        {
            c.Count = 0;
            return;
        }
        else
        {
            c.Count = -1;
        }
    }
}
