/*
 * Turns the predecessor links of a Gantt chart into short pieces of line drawn row by row, then
 * paints and hit-tests those pieces. BuildLinkSegments walks every visible task that has a bar,
 * matches each of its predecessors to source rows by task ID and routes a connector from the
 * source bar to the target bar. The route is split into LinkLine, LinkCorner, LinkDiagonal and
 * LinkEndCap pieces, each stored in the list of the row it crosses, with Y measured inside that
 * row. DrawLinks and GetPredecessorAtPoint only read that per-row state, so BuildLinkSegments has
 * to run before either of them and again whenever bars or rows change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.WPF.GanttView;

/// <summary>
/// Builds and holds the link geometry for one GanttChartView. Its state is the last result of
/// BuildLinkSegments.
/// </summary>
internal class PredecessorLinkRouter
{
    /// <summary>
    /// One list per row index, filled by BuildLinkSegments. A null entry marks a row that was not
    /// visible, and such rows are skipped by routing, drawing and hit testing. Each piece's Y is
    /// local to its row: 0 is the row's top edge and the row's Height is its bottom edge.
    /// </summary>
    private List<LinkSegment>[] rowSegments;
    private GanttChartView      view;

    internal PredecessorLinkRouter(GanttChartView chartView)
    {
        view = chartView;
    }

    /// <summary>
    /// Rebuilds rowSegments from scratch in two passes. The first pass collects each visible row's
    /// task, bar rectangle and bar color. The second pass adds the pieces for every predecessor
    /// link. Each route is a horizontal stub out of the source bar, a vertical run through the rows
    /// in between and, where needed, a horizontal run into the target bar. Every change of
    /// direction is drawn as a 2-pixel chamfer made from a LinkCorner and a LinkDiagonal.
    /// </summary>
    internal void BuildLinkSegments()
    {
        var rows     = view.Rows;
        var rowCount = rows.Count;
        // These four arrays are indexed by row, so a link's source and target rows are simply
        // array positions.
        var segments = new List<LinkSegment>[rowCount];
        var bars     = new Rectangle[rowCount];
        var tasks    = new C1.GanttView.BaseTask[rowCount];
        var colors   = new Color    [rowCount];
        // The new array is published right away, but it is only complete once the second pass
        // below has finished.
        rowSegments = segments;
        for (var i = 0; i < rowCount; i++)
        {
            // A hidden row keeps a null list and a null task, so it can neither start nor end a
            // link, and vertical runs passing through it draw nothing there.
            if (rows[i].Visible)
            {
                var task = rows[i].DataItem as C1.GanttView.BaseTask;
                if (task != null && !task.HideBar)
                {
                    // bars and colors are filled only for tasks whose bar type is not None. The
                    // second pass repeats that same test before it reads bars, so every bar it
                    // uses was set here.
                    var barType = task.GetBarType();
                    if (barType != BarType.None)
                    {
                        var style = task.GetStyle(barType);
                        bars[i]   = view.GetBar(rows[i], task, barType, style);
                        colors[i] = style.BarColor;
                    }
                }
                // A visible row gets a list even if it has no task or no bar, because a link may
                // still need to pass through it.
                segments[i] = new List<LinkSegment>();
                tasks[i]    = task;
            }
        }
        // Every row index is tried as a target. Its bar must exist on the same terms as in the
        // first pass.
        for (var targetIndex = 0; targetIndex < rowCount; targetIndex++)
        {
            var target = tasks[targetIndex];
            if (target != null && !target.HideBar && target.GetBarType() != BarType.None)
            {
                var targetBar    = bars[targetIndex];
                // Vertical middle of the target row in its own coordinates. For example, a row 24
                // high gives 12, and the final horizontal piece into the target bar runs at that
                // height.
                var targetMid    = rows[targetIndex].Height / 2.0;
                var predecessors = target.Predecessors;
                // The predecessors are walked from last to first. Within one row, the pieces of a
                // later predecessor therefore come before those of an earlier one, and
                // GetPredecessorAtPoint returns the first hit in list order.
                for (var p = predecessors.Count - 1; p >= 0; p--)
                {
                    var predecessor = predecessors[p];
                    // Every row whose task ID equals PredecessorTaskID gets its own link, so
                    // duplicate IDs produce several links to the same target.
                    for (var sourceIndex = 0; sourceIndex < rowCount; sourceIndex++)
                    {
                        var source = tasks[sourceIndex];
                        if (source == null || source.HideBar || source.ID != predecessor.PredecessorTaskID || source.GetBarType() == BarType.None)
                        {
                            continue;
                        }
                        var sourceBar = bars[sourceIndex];
                        var sourceMid = rows[sourceIndex].Height / 2.0;
                        // The link takes the bar color of the source task's style, not the
                        // target's.
                        var color     = colors[sourceIndex];
                        switch (predecessor.PredecessorType)
                        {
                            // Finish-to-start: from the right end of the source bar to the start
                            // of the target bar.
                            case PredecessorType.FinishToStart:
                            {
                                // The source ends at or before the target starts, so a single
                                // vertical run can drop straight onto the target bar.
                                if (sourceBar.Margin.Left + sourceBar.Width <= targetBar.Margin.Left)
                                {
                                    // x is the larger of the source's right edge plus 4 and the
                                    // target's left edge. With a source ending at 100 and a target
                                    // starting at 150, x is 150. With a source ending at 148, x is
                                    // 152.
                                    var x = sourceBar.Margin.Left + sourceBar.Width + 4.0;
                                    if (x < targetBar.Margin.Left)
                                    {
                                        x = targetBar.Margin.Left;
                                    }
                                    // The horizontal stub stops 2 pixels short of x, leaving room
                                    // for the chamfer at the bend.
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left + sourceBar.Width, sourceMid, x - 2.0, sourceMid));
                                    // When the source row lies below the target row, the route
                                    // climbs. Otherwise it descends.
                                    if (sourceIndex > targetIndex)
                                    {
                                        // The corner and diagonal turn the stub upward. The
                                        // vertical piece then starts 2 pixels above the row middle
                                        // and runs to the row's top edge, y = 0.
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, x - 1.0, sourceMid - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x - 2.0, sourceMid, x, sourceMid - 2.0));
                                        var y = 0.0;
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid - 2.0, x, y));
                                        int row;
                                        // Each visible row strictly between source and target gets
                                        // a full-height vertical piece at x. When the loop ends,
                                        // row equals targetIndex.
                                        for (row = sourceIndex - 1; row > targetIndex; row--)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, 0.0));
                                            }
                                        }
                                        if (segments[row] != null)
                                        {
                                            // In the target row, the line climbs from the row
                                            // bottom to the bar's lower edge, (row height + bar
                                            // height) / 2. For a row 24 high and a bar 12 high,
                                            // that is 18, where an upward end cap is placed.
                                            segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, (rows[targetIndex].Height + targetBar.Height) / 2.0));
                                            segments[row].Add(new LinkEndCap(predecessor, color, x, (rows[targetIndex].Height + targetBar.Height) / 2.0, LinkSide.Up));
                                        }
                                    }
                                    else
                                    {
                                        // The mirror case: the bend turns down, and the vertical
                                        // piece runs from 2 pixels below the middle to the row's
                                        // bottom edge.
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, x - 1.0, sourceMid + 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x - 2.0, sourceMid, x, sourceMid + 2.0));
                                        var y = rows[sourceIndex].Height;
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid + 2.0, x, y));
                                        int row;
                                        // Each visible row strictly between source and target gets
                                        // a full-height vertical piece at x, after which row
                                        // equals targetIndex.
                                        for (row = sourceIndex + 1; row < targetIndex; row++)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, rows[row].Height));
                                            }
                                        }
                                        if (segments[row] != null)
                                        {
                                            // The line stops 1 pixel above the bar's top edge,
                                            // (row height − bar height) / 2. For a row 24 high and
                                            // a bar 12 high, that is 6, where the downward end cap
                                            // sits.
                                            segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, (rows[targetIndex].Height - targetBar.Height) / 2.0 - 1.0));
                                            segments[row].Add(new LinkEndCap(predecessor, color, x, (rows[targetIndex].Height - targetBar.Height) / 2.0, LinkSide.Down));
                                        }
                                    }
                                }
                                else
                                {
                                    // The source ends after the target starts, so the route has to
                                    // wrap around. It leaves the source on the right, runs left
                                    // along a row border and enters the target bar from its left
                                    // side.
                                    var sourceX = sourceBar.Margin.Left + sourceBar.Width + 4.0;
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left + sourceBar.Width, sourceMid, sourceX - 2.0, sourceMid));
                                    // The wrap-around run comes down 5 pixels plus
                                    // GanttBarResources.DefaultDisplayDepth to the left of the
                                    // target bar's start.
                                    var targetX = targetBar.Margin.Left - 5.0 - GanttBarResources.DefaultDisplayDepth;
                                    if (sourceIndex > targetIndex)
                                    {
                                        var y = 0.0;
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX - 1.0, sourceMid - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX - 2.0, sourceMid, sourceX, sourceMid - 2.0));
                                        // Climbs to 1 pixel below the source row's top. The corner
                                        // and diagonal at y = 0 then turn the route left, along
                                        // the border with the row above.
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX, sourceMid - 2.0, sourceX, y + 1.0));
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX - 1.0, y));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX, y + 1.0, sourceX - 2.0, y));
                                        int row;
                                        // Empty-bodied search for the nearest visible row above
                                        // the source that is not above the target. The horizontal
                                        // run is drawn along that row's bottom edge, which is the
                                        // border the route just reached.
                                        for (row = sourceIndex - 1; segments[row] == null && row > targetIndex; row--)
                                        {
                                        }
                                        y = rows[row].Height;
                                        if (segments[row] != null)
                                        {
                                            // The leftward run along the bottom edge ends 2 pixels
                                            // before targetX, where the chamfer turns it upward.
                                            segments[row].Add(new LinkLine(predecessor, color, sourceX - 2.0, y, targetX + 2.0, y));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX + 1.0, y - 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX + 2.0, y, targetX, y));
                                        }
                                        // The vertical run in this first row starts 2 pixels above
                                        // its bottom, just past that chamfer. Rows reached later
                                        // start at their full Height.
                                        y -= 2.0;
                                        // Fills each visible row above the border row and below
                                        // the target with a vertical piece up to its top, then
                                        // moves one row up. This leaves row at targetIndex and y
                                        // at the bottom of the target row, or at Height − 2 if the
                                        // target row is the border row itself.
                                        while (row > targetIndex)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, 0.0));
                                            }
                                            row--;
                                            y = rows[row].Height;
                                        }
                                        // The target row always has a list, since its task was
                                        // found in a visible row. The route climbs to 2 pixels
                                        // below targetMid, bends right and ends with a right-hand
                                        // cap at the bar's left edge.
                                        segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, targetMid + 2.0));
                                        segments[row].Add(new LinkCorner(predecessor, color, targetX + 1.0, targetMid + 1.0));
                                        segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid + 2.0, targetX + 2.0, targetMid));
                                        segments[row].Add(new LinkLine(predecessor, color, targetX + 2.0, targetMid, targetBar.Margin.Left - 1.0, targetMid));
                                        segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left, targetMid, LinkSide.Right));
                                    }
                                    else
                                    {
                                        // Downward wrap: the route descends to the bottom of the
                                        // source row and bends there. The leftward horizontal run
                                        // lies on the source row's own bottom edge.
                                        var y = rows[sourceIndex].Height;
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX - 1.0, sourceMid + 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX - 2.0, sourceMid, sourceX, sourceMid + 2.0));
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX, sourceMid + 2.0, sourceX, y - 2.0));
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX - 1.0, y - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX, y - 2.0, sourceX - 2.0, y));
                                        // That run ends 2 pixels before targetX, leaving room for
                                        // the chamfer that turns it downward in the next visible
                                        // row.
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX - 2.0, y, targetX + 2.0, y));
                                        int row;
                                        // Empty-bodied search for the first visible row below the
                                        // source, stopping at the target. The bend at its top
                                        // edge, y = 0, completes the turn begun on the border.
                                        for (row = sourceIndex + 1; segments[row] == null && row < targetIndex; row++)
                                        {
                                        }
                                        y = 0.0;
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX + 1.0, y));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX + 2.0, y, targetX, y));
                                        }
                                        // The first vertical piece starts 1 pixel below the top,
                                        // after the chamfer. Later rows start at 0.
                                        y += 1.0;
                                        // Visible rows from the first one below the source up to,
                                        // but not including, the target get vertical pieces that
                                        // end at their own bottom edge.
                                        while (row < targetIndex)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, rows[row].Height));
                                            }
                                            row++;
                                            y = 0.0;
                                        }
                                        // The target row descends to 2 pixels above its middle,
                                        // bends right and ends at the bar's left edge.
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, targetMid - 2.0));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX + 1.0, targetMid - 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid - 2.0, targetX + 2.0, targetMid));
                                            segments[row].Add(new LinkLine(predecessor, color, targetX + 2.0, targetMid, targetBar.Margin.Left - 1.0, targetMid));
                                            segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left, targetMid, LinkSide.Right));
                                        }
                                    }
                                }
                                break;
                            }
                            // Finish-to-finish: from the right end of the source bar around to the
                            // right end of the target bar.
                            case PredecessorType.FinishToFinish:
                            {
                                // x clears both bars on the right. For a source ending at 200 and
                                // a target ending at 180, x is the larger of 204 and 184 +
                                // DefaultDisplayDepth.
                                var x = Math.Max(sourceBar.Margin.Left + sourceBar.Width + 4.0, targetBar.Margin.Left + targetBar.Width + GanttBarResources.DefaultDisplayDepth + 4.0);
                                segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left + sourceBar.Width, sourceMid, x - 2.0, sourceMid));
                                // Same climb or descent through the rows as the straight
                                // finish-to-start case, but always at x.
                                if (sourceIndex > targetIndex)
                                {
                                    segments[sourceIndex].Add(new LinkCorner(predecessor, color, x - 1.0, sourceMid - 1.0));
                                    segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x - 2.0, sourceMid, x, sourceMid - 2.0));
                                    var y = 0.0;
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid - 2.0, x, y));
                                    int row;
                                    for (row = sourceIndex - 1; row > targetIndex; row--)
                                    {
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, 0.0));
                                        }
                                    }
                                    if (segments[row] != null)
                                    {
                                        // The route reaches 2 pixels below targetMid, bends left
                                        // and runs back to the target's right end, where a
                                        // left-hand cap is added.
                                        segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, targetMid + 2.0));
                                        segments[row].Add(new LinkCorner(predecessor, color, x - 1.0, targetMid + 1.0));
                                        segments[row].Add(new LinkDiagonal(predecessor, color, x, targetMid + 2.0, x - 2.0, targetMid));
                                        segments[row].Add(new LinkLine(predecessor, color, x - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                        segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                    }
                                }
                                else
                                {
                                    segments[sourceIndex].Add(new LinkCorner(predecessor, color, x - 1.0, sourceMid + 1.0));
                                    segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x - 2.0, sourceMid, x, sourceMid + 2.0));
                                    var y = rows[sourceIndex].Height;
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid + 2.0, x, y));
                                    int row;
                                    for (row = sourceIndex + 1; row < targetIndex; row++)
                                    {
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, rows[row].Height));
                                        }
                                    }
                                    if (segments[row] != null)
                                    {
                                        // Descending version: stops 2 pixels above targetMid,
                                        // bends left and ends at the target's right end.
                                        segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, targetMid - 2.0));
                                        segments[row].Add(new LinkCorner(predecessor, color, x - 1.0, targetMid - 1.0));
                                        segments[row].Add(new LinkDiagonal(predecessor, color, x, targetMid - 2.0, x - 2.0, targetMid));
                                        segments[row].Add(new LinkLine(predecessor, color, x - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                        segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                    }
                                }
                                break;
                            }
                            // Start-to-start: from the left end of the source bar to the left end
                            // of the target bar.
                            case PredecessorType.StartToStart:
                            {
                                // x lies left of both bars. For a source starting at 50 and a
                                // target starting at 80, x is the smaller of 45 and 75 −
                                // DefaultDisplayDepth.
                                var x = Math.Min(sourceBar.Margin.Left - 5.0, targetBar.Margin.Left - GanttBarResources.DefaultDisplayDepth - 5.0);
                                // The stub starts 1 pixel left of the source bar and runs leftward
                                // to 2 pixels before x, so every bend offset here is +1 or +2
                                // instead of −1 or −2.
                                segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left - 1.0, sourceMid, x + 2.0, sourceMid));
                                if (sourceIndex > targetIndex)
                                {
                                    segments[sourceIndex].Add(new LinkCorner(predecessor, color, x + 1.0, sourceMid - 1.0));
                                    segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x + 2.0, sourceMid, x, sourceMid - 2.0));
                                    var y = 0.0;
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid - 2.0, x, y));
                                    int row;
                                    for (row = sourceIndex - 1; row > targetIndex; row--)
                                    {
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, 0.0));
                                        }
                                    }
                                    if (segments[row] != null)
                                    {
                                        // Ends in the target row at targetMid, turning right into
                                        // the target's left edge, where a right-hand cap is
                                        // placed.
                                        segments[row].Add(new LinkLine(predecessor, color, x, rows[row].Height, x, targetMid + 2.0));
                                        segments[row].Add(new LinkCorner(predecessor, color, x + 1.0, targetMid + 1.0));
                                        segments[row].Add(new LinkDiagonal(predecessor, color, x, targetMid + 2.0, x + 2.0, targetMid));
                                        segments[row].Add(new LinkLine(predecessor, color, x + 2.0, targetMid, targetBar.Margin.Left - 1.0, targetMid));
                                        segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left, targetMid, LinkSide.Right));
                                    }
                                }
                                else
                                {
                                    segments[sourceIndex].Add(new LinkCorner(predecessor, color, x + 1.0, sourceMid + 1.0));
                                    segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, x + 2.0, sourceMid, x, sourceMid + 2.0));
                                    var y = rows[sourceIndex].Height;
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, x, sourceMid + 2.0, x, y));
                                    int row;
                                    for (row = sourceIndex + 1; row < targetIndex; row++)
                                    {
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, rows[row].Height));
                                        }
                                    }
                                    if (segments[row] != null)
                                    {
                                        segments[row].Add(new LinkLine(predecessor, color, x, 0.0, x, targetMid - 2.0));
                                        segments[row].Add(new LinkCorner(predecessor, color, x + 1.0, targetMid - 1.0));
                                        segments[row].Add(new LinkDiagonal(predecessor, color, x, targetMid - 2.0, x + 2.0, targetMid));
                                        segments[row].Add(new LinkLine(predecessor, color, x + 2.0, targetMid, targetBar.Margin.Left - 1.0, targetMid));
                                        segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left, targetMid, LinkSide.Right));
                                    }
                                }
                                break;
                            }
                            // Start-to-finish: from the left end of the source bar to the right
                            // end of the target bar.
                            case PredecessorType.StartToFinish:
                            {
                                // targetX is the column just right of the target bar plus
                                // DefaultDisplayDepth. sourceX is 5 pixels left of the source bar.
                                var targetX = targetBar.Margin.Left + targetBar.Width + GanttBarResources.DefaultDisplayDepth + 4.0;
                                var sourceX = sourceBar.Margin.Left - 5.0;
                                // If the target's right side is at or left of the source's left
                                // side, one vertical run at targetX is enough. Otherwise the route
                                // wraps along a row border, as in the overlapping finish-to-start
                                // case.
                                if (targetX <= sourceX)
                                {
                                    // The stub runs leftward from the source bar straight to the
                                    // vertical column at targetX.
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left - 1.0, sourceMid, targetX + 2.0, sourceMid));
                                    if (sourceIndex > targetIndex)
                                    {
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, targetX + 1.0, sourceMid - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, targetX + 2.0, sourceMid, targetX, sourceMid - 2.0));
                                        var y = 0.0;
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, targetX, sourceMid - 2.0, targetX, y));
                                        int row;
                                        for (row = sourceIndex - 1; row > targetIndex; row--)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, rows[row].Height, targetX, 0.0));
                                            }
                                        }
                                        if (segments[row] != null)
                                        {
                                            // The route arrives in the target row, bends left at
                                            // targetMid and ends with a left-hand cap on the
                                            // target bar's right end.
                                            segments[row].Add(new LinkLine(predecessor, color, targetX, rows[row].Height, targetX, targetMid + 2.0));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, targetMid + 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid + 2.0, targetX - 2.0, targetMid));
                                            segments[row].Add(new LinkLine(predecessor, color, targetX - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                            segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                        }
                                    }
                                    else
                                    {
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, targetX + 1.0, sourceMid + 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, targetX + 2.0, sourceMid, targetX, sourceMid + 2.0));
                                        var y = rows[sourceIndex].Height;
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, targetX, sourceMid + 2.0, targetX, y));
                                        int row;
                                        for (row = sourceIndex + 1; row < targetIndex; row++)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, 0.0, targetX, rows[row].Height));
                                            }
                                        }
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, targetX, 0.0, targetX, targetMid - 2.0));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, targetMid - 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid - 2.0, targetX - 2.0, targetMid));
                                            segments[row].Add(new LinkLine(predecessor, color, targetX - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                            segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                        }
                                    }
                                }
                                else
                                {
                                    // Wrap-around case: the stub goes only to sourceX, just left
                                    // of the source bar. The route then moves right along a row
                                    // border to targetX.
                                    segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceBar.Margin.Left - 1.0, sourceMid, sourceX + 2.0, sourceMid));
                                    if (sourceIndex > targetIndex)
                                    {
                                        var y = 0.0;
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX + 1.0, sourceMid - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX + 2.0, sourceMid, sourceX, sourceMid - 2.0));
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX, sourceMid - 2.0, sourceX, y + 1.0));
                                        // Only a corner marks the turn at the source row's top
                                        // edge. No diagonal is added there.
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX + 1.0, y));
                                        int row;
                                        // Finds the nearest visible row above the source, stopping
                                        // at the target. The rightward border run is drawn along
                                        // that row's bottom edge.
                                        for (row = sourceIndex - 1; segments[row] == null && row > targetIndex; row--)
                                        {
                                        }
                                        y = rows[row].Height;
                                        if (segments[row] != null)
                                        {
                                            // This run goes rightward from sourceX to 2 pixels
                                            // before targetX, then turns upward.
                                            segments[row].Add(new LinkLine(predecessor, color, sourceX + 2.0, y, targetX - 2.0, y));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, y - 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX - 2.0, y, targetX, y));
                                        }
                                        y -= 2.0;
                                        while (row > targetIndex)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, 0.0));
                                            }
                                            row--;
                                            y = rows[row].Height;
                                        }
                                        // The route finishes in the target row at targetMid, then
                                        // runs left to the target's right end.
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, targetMid + 2.0));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, targetMid + 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid + 2.0, targetX - 2.0, targetMid));
                                            segments[row].Add(new LinkLine(predecessor, color, targetX - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                            segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                        }
                                    }
                                    else
                                    {
                                        // Downward wrap: the route bends at the bottom of the
                                        // source row and runs right along that edge.
                                        var y = rows[sourceIndex].Height;
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX + 1.0, sourceMid + 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX + 2.0, sourceMid, sourceX, sourceMid + 2.0));
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX, sourceMid + 2.0, sourceX, y - 2.0));
                                        segments[sourceIndex].Add(new LinkCorner(predecessor, color, sourceX + 1.0, y - 1.0));
                                        segments[sourceIndex].Add(new LinkDiagonal(predecessor, color, sourceX, y - 2.0, sourceX + 2.0, y));
                                        segments[sourceIndex].Add(new LinkLine(predecessor, color, sourceX + 2.0, y, targetX - 2.0, y));
                                        int row;
                                        // Empty-bodied search for the first visible row below the
                                        // source that is not past the target.
                                        for (row = sourceIndex + 1; segments[row] == null && row < targetIndex; row++)
                                        {
                                        }
                                        y = 0.0;
                                        if (segments[row] != null)
                                        {
                                            // The bend at the top of that row completes the turn
                                            // from the border run into the vertical at targetX.
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, y));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX - 2.0, y, targetX, y));
                                        }
                                        y += 1.0;
                                        while (row < targetIndex)
                                        {
                                            if (segments[row] != null)
                                            {
                                                segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, rows[row].Height));
                                            }
                                            row++;
                                            y = 0.0;
                                        }
                                        // The route finishes in the target row at targetMid, then
                                        // runs left to the target's right end.
                                        if (segments[row] != null)
                                        {
                                            segments[row].Add(new LinkLine(predecessor, color, targetX, y, targetX, targetMid - 2.0));
                                            segments[row].Add(new LinkCorner(predecessor, color, targetX - 1.0, targetMid - 1.0));
                                            segments[row].Add(new LinkDiagonal(predecessor, color, targetX, targetMid - 2.0, targetX - 2.0, targetMid));
                                            segments[row].Add(new LinkLine(predecessor, color, targetX - 2.0, targetMid, targetBar.Margin.Left + targetBar.Width, targetMid));
                                            segments[row].Add(new LinkEndCap(predecessor, color, targetBar.Margin.Left + targetBar.Width, targetMid, LinkSide.Left));
                                        }
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Paints the stored pieces of one row into that row's grid, passing the chart's current scroll
    /// position to each piece. It depends on BuildLinkSegments having filled rowSegments.
    /// </summary>
    internal void DrawLinks(int rowIndex, Grid grid)
    {
        // Row indices past the last build are ignored. This covers rows added after the geometry
        // was built.
        if (rowSegments.Length <= rowIndex)
        {
            return;
        }
        if (rowSegments[rowIndex] != null)
        {
            var scroll = new Point(view.ScrollPosition.X, view.ScrollPosition.Y);
            foreach (var item in rowSegments[rowIndex])
            {
                // LinkDiagonal pieces are stored for routing but are not drawn here. Only lines,
                // corners and end caps reach the grid.
                if (!(item is LinkDiagonal))
                {
                    item.AddTo(scroll, grid);
                }
            }
        }
    }

    /// <summary>
    /// Finds the link under a click in the given row by testing the stored line pieces. It returns
    /// the predecessor that owns the first line hit, or null.
    /// </summary>
    internal C1.GanttView.Predecessor GetPredecessorAtPoint(int index, double clickWPosition, double clickHPosition, Point pt)
    {
        // If nothing has been built, the index is out of range or the row is hidden, there is
        // nothing to hit.
        if (rowSegments == null || rowSegments.Length <= index || rowSegments[index] == null)
        {
            return null;
        }
        // Converts the click's vertical position into the row-local coordinates the pieces use. It
        // subtracts the column header height and the row's top.
        var localY = clickHPosition - view.ColumnHeaders.ActualHeight - view.Rows[index].Top;
        foreach (var item in rowSegments[index])
        {
            // Only LinkLine pieces are tested. Corners, diagonals and end caps are never hit.
            if (!(item is LinkLine line))
            {
                continue;
            }
            // The line's bounding box is widened by 3 pixels on every side. For a line from (100,
            // 10) to (150, 10), the box spans X from 97 to 153 and Y from 7 to 13, so a click at
            // (120, 12) hits it.
            var left    = line.X1 < line.X2 ? line.X1 - 3.0 : line.X2 - 3.0;
            var right   = left + Math.Abs(line.X2 - line.X1) + 6.0;
            var top     = line.Y1 < line.Y2 ? line.Y1 - 3.0 : line.Y2 - 3.0;
            var bottom  = top + Math.Abs(line.Y2 - line.Y1) + 6.0;
            // The bounds are strict, so a click exactly on the widened edge misses. The horizontal
            // click position is compared directly with the stored X values.
            if (clickWPosition > left && clickWPosition < right && localY > top && localY < bottom)
            {
                return line.Predecessor;
            }
        }
        // No line in the row contains the point.
        return null;
    }
}
