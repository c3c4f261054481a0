/*
 * Shows a color scale as a gradient bar on a chart axis. The constructor hides tick marks and the
 * axis line, then makes a ColorAxisRenderer that paints the bar whenever OnRendering is called.
 * The gradient scale assigns itself to Scale when its axis is requested. The renderer reads it
 * back through GetScale and asks CreateGradientBrush for each segment's brush.
 */
using C1.Chart;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.Chart.Extended
{
    /// <summary>
    /// This class represents an axis that displays the color-coding provided by the color scale.
    /// </summary>
    public class ColorAxis : Axis, IColorAxis
    {
        ColorAxisRenderer renderer;
        GradientColorScale scale;
        /// <summary>
        /// Creates an instance of the <see cref="ColorAxis"/> class.
        /// </summary>
        public ColorAxis()
        {
            MajorTickMarks = TickMark.None;
            AxisLine = false;
            // TickLength doubles as the bar's thickness: the renderer draws it TickLength minus a
            // 4-pixel gap thick, so 8 pixels here.
            TickLength = 12;
            renderer = new ColorAxisRenderer(this);
        }

        /// <summary>
        /// This member overrides <see cref="Axis.AxisType"/>.
        /// </summary>
        public override AxisType AxisType
        {
            get
            {
                if (Position == Position.Left || Position == Position.Right)
                {
                    return AxisType.Y;
                }
                return AxisType.X;
            }
        }

        /// <summary>
        /// This member overrides <see cref="Axis.GetHeight(IRenderEngine, double)"/>.
        /// </summary>
        /// <param name="engine"></param>
        /// <param name="maxWidth"></param>
        /// <returns></returns>
        protected override double GetHeight(IRenderEngine engine, double maxWidth)
        {
            // Reserves TickLength of extra height for the bar when tick marks are off, as the
            // constructor sets them.
            return base.GetHeight(engine, maxWidth) + (MajorTickMarks == TickMark.None ? TickLength : 0);
        }

        internal GradientColorScale Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        #region IColorAxis interface.

        bool ICustomRendering.OnRendering(IRenderEngine engine)
        {
            return renderer.Render(engine);
        }

        void ICustomRendering.OnRendered(IRenderEngine engine)
        {
        }

        object IColorAxis.CreateGradientBrush(int clr1, int clr2, _Point pt1, _Point pt2, _Rect r)
        {
            // Direct2D gets absolute coordinates, with each normalized point mapped into r. With
            // r.Left 10 and Width 100, X values 0 and 1 become 10 and 110. Otherwise the
            // normalized points are passed unchanged, relative to the filled shape's bounds.
            if (((C1FlexChart)Chart).RenderMode == RenderMode.Direct2D)
            {
                Point startPoint = new Point(r.Left + r.Width * pt1.X, r.Top + r.Height * pt1.Y);
                Point endPoint = new Point(r.Left + r.Width * pt2.X, r.Top + r.Height * pt2.Y);
                return new LinearGradientBrush(clr1.ToColor(), clr2.ToColor(), startPoint, endPoint) { MappingMode = BrushMappingMode.Absolute };
            }
            return new LinearGradientBrush(clr1.ToColor(), clr2.ToColor(), pt1.ToPoint(), pt2.ToPoint());
        }

        IColorScale IColorAxis.GetScale()
        {
            return Scale;
        }
        #endregion
    }
}
