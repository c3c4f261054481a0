// Stand-in for the WPF chart's axis (C1.WPF.Chart.Axis): the range an axis shows, the linear conversion of data
// values to pixels over the chart's plot area, and the room it takes beside the plot area. It draws no labels.
using System.Windows;
using C1.Chart;

namespace C1.WPF.Chart
{
    /// <summary>An axis of <see cref="C1FlexChart"/>.</summary>
    public class Axis : DependencyObject, IAxis, IStyleProvider
    {
        AxisType axisType;
        _Rect rect;
        double actualMin;
        double actualMax = 1;

        /// <summary>Creates an axis.</summary>
        public Axis()
        {
        }

        internal Axis(AxisType axisType, Position position)
        {
            this.axisType = axisType;
            Position = position;
        }

        /// <summary>Gets or sets the chart the axis belongs to.</summary>
        public IChart Chart { get; set; }
        /// <summary>Gets or sets the major tick marks.</summary>
        public TickMark MajorTickMarks { get; set; }
        /// <summary>Gets or sets whether the axis line is shown.</summary>
        public bool AxisLine { get; set; } = true;
        /// <summary>Gets or sets the length of the tick marks.</summary>
        public int TickLength { get; set; } = 4;
        /// <summary>Gets or sets the side of the plot area the axis stands on.</summary>
        public Position Position { get; set; }
        /// <summary>Gets or sets whether the axis runs the other way.</summary>
        public bool Reversed { get; set; }
        /// <summary>Gets or sets the drawing style.</summary>
        public _Style Style { get; set; }

        /// <summary>Gets the axis type.</summary>
        public virtual AxisType AxisType
        {
            get { return axisType; }
        }

        _Rect IAxis.Rect
        {
            get { return rect; }
        }

        internal _Rect Rect
        {
            get { return rect; }
            set { rect = value; }
        }

        /// <summary>Gets the room the axis takes beside the plot area: the stand-in draws only its tick marks.</summary>
        protected virtual double GetHeight(IRenderEngine engine, double maxWidth)
        {
            return MajorTickMarks == TickMark.None ? 0 : TickLength;
        }

        internal double MeasureHeight(IRenderEngine engine, double maxWidth)
        {
            return GetHeight(engine, maxWidth);
        }

        /// <summary>Gets whether the axis runs horizontally on its chart.</summary>
        internal bool IsHorizontal
        {
            get
            {
                if (Position == Position.Left || Position == Position.Right)
                    return false;
                if (Position == Position.Top || Position == Position.Bottom)
                    return true;
                return (AxisType == AxisType.X) != (Chart != null && Chart.IsRotated());
            }
        }

        /// <summary>
        /// Maps a value linearly over the plot area: left to right on a horizontal axis, bottom to top on a vertical one,
        /// the other way round when reversed.
        /// </summary>
        public double Convert(double value)
        {
            var rc = Chart.GetPlotRect();
            double ratio = (value - actualMin) / (actualMax - actualMin);
            if (Reversed)
                ratio = 1 - ratio;
            return IsHorizontal ? rc.Left + ratio * rc.Width : rc.Bottom - ratio * rc.Height;
        }

        /// <summary>Sets the range the axis shows; the stand-in has no category axis, so item names and values are not used.</summary>
        public void UpdateActualLimits(DataType dataType, double dataMin, double dataMax, string[] itemNames, double[] itemValues)
        {
            actualMin = dataMin;
            actualMax = dataMax;
        }
    }
}
