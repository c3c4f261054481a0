/*
 * Paints a gradient color bar for a color axis inside the axis rectangle, one rectangle per pair
 * of adjacent scale colors. It reads the colors from the axis's gradient scale and gets each brush
 * from the axis, so the brush type follows the chart's render mode.
 */
using C1.Chart;

internal class ColorAxisRenderer
{
    IColorAxis axis;
    public ColorAxisRenderer(IColorAxis axis)
    {
        this.axis = axis;
    }
    public bool Render(IRenderEngine engine)
    {
        GradientColorScaleBase scale = axis.GetScale() as GradientColorScaleBase;
        var clrs = scale != null ? scale.GetColors() : null;
        // One segment needs at least two colors. A discrete scale, or no scale, draws nothing.
        if (clrs != null && clrs.Count > 1)
        {
            var rc = axis.Rect;
            int segments = clrs.Count - 1;
            const int gap = 4;

            for (int i = 0; i < segments; i++)
            {
                if (axis.AxisType == AxisType.X)
                {
                    // Segments split the axis length evenly: 3 colors give 2 segments, each 100
                    // wide on a 200-wide axis. Reversed flips both the slot order and the gradient
                    // direction.
                    int index = axis.Reversed ? segments - 1 - i : i;
                    var r = axis.Position == Position.Bottom ?
                        new _Rect(rc.Left + index * rc.Width / segments, rc.Top + gap, rc.Width / segments, axis.TickLength - gap) :
                        new _Rect(rc.Left + index * rc.Width / segments, rc.Bottom - axis.TickLength, rc.Width / segments, axis.TickLength - gap);
                    var start = axis.Reversed ? new _Point(1, 0) : new _Point(0, 0);
                    var end = axis.Reversed ? new _Point(0, 0) : new _Point(1, 0);

                    var brush = axis.CreateGradientBrush(clrs[i], clrs[i + 1], start, end, r);
                    engine.SetFill(brush);
                    engine.SetStroke(null);
                    engine.DrawRect(r.Left, r.Top, r.Width, r.Height);
                }
                else
                {
                    // Vertical slots count from the top, so without Reversed the first color sits
                    // at the bottom.
                    int index = axis.Reversed ? i : segments - 1 - i;
                    var r = axis.Position == Position.Right ?
                        new _Rect(rc.Left + gap, rc.Top + index * rc.Height / segments, axis.TickLength - gap, rc.Height / segments) :
                        new _Rect(rc.Right - axis.TickLength, rc.Top + index * rc.Height / segments, axis.TickLength - gap, rc.Height / segments);
                    var start = axis.Reversed ? new _Point(0, 0) : new _Point(0, 1);
                    var end = axis.Reversed ? new _Point(0, 1) : new _Point(0, 0);

                    var brush = axis.CreateGradientBrush(clrs[i], clrs[i + 1], start, end, r);
                    engine.SetFill(brush);
                    engine.SetStroke(null);
                    engine.DrawRect(r.Left, r.Top, r.Width, r.Height - 1);
                }
            }
        }
        // Returns true whether or not a bar was drawn.
        return true;
    }
}
