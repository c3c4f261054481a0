// Stand-in for the chart core's plotter base (C1.Chart.Plotters): what a plotter gets from the chart to draw a series.
// Only the members the chart parts call.
namespace C1.Chart.Plotters
{
    /// <summary>Draws the series of one chart type.</summary>
    public abstract class BasePlotter
    {
        readonly IChart chart;

        /// <summary>Creates the plotter for a chart.</summary>
        protected BasePlotter(IChart chart, DataInfo dataInfo)
        {
            this.chart = chart;
        }

        /// <summary>Gets the chart.</summary>
        protected IChart Chart
        {
            get { return chart; }
        }

        /// <summary>Gets the chart's hit tester, which collects the areas of the drawn points.</summary>
        protected IHitTester HitTester
        {
            get { return chart as IHitTester; }
        }

        /// <summary>Draws a series.</summary>
        public abstract void PlotSeries(IRenderEngine engine, ISeries ser);

        /// <summary>Gets the style of a series, or null when it has none.</summary>
        protected _Style GetStyle(ISeries ser)
        {
            var provider = ser as IStyleProvider;
            return provider != null ? provider.Style : null;
        }

        /// <summary>
        /// Gets the rectangle that a series on two axes is clipped to: in this stand-in all axes share the chart's plot area.
        /// </summary>
        protected _Rect GetClipRect(IAxis ax, IAxis ay)
        {
            return chart.GetPlotRect();
        }
    }
}
