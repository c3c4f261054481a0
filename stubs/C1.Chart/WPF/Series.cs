// Stand-in for the WPF chart's series base (C1.WPF.Chart.Series): the members the chart parts' series call and
// override. The stand-in's plain series holds no values of its own; the series the parts derive supply them.
using System.Windows;
using C1.Chart;

namespace C1.WPF.Chart
{
    /// <summary>A series of <see cref="C1FlexChart"/>.</summary>
    public class Series : DependencyObject, ISeries, IStyleProvider, ICustomRendering
    {
        IChart chart;

        /// <summary>Gets or sets the name shown in the legend.</summary>
        public string SeriesName { get; set; }
        /// <summary>Gets or sets the data source.</summary>
        public object DataSource { get; set; }
        /// <summary>Gets or sets the binding of the X values.</summary>
        public string BindingX { get; set; }
        /// <summary>Gets or sets the series' own X axis (null: the chart's).</summary>
        public Axis AxisX { get; set; }
        /// <summary>Gets or sets the series' own Y axis (null: the chart's).</summary>
        public Axis AxisY { get; set; }
        /// <summary>Gets or sets the tooltip template.</summary>
        public string Tooltip { get; set; }
        /// <summary>Gets or sets the drawing style.</summary>
        public _Style Style { get; set; }

        IChart ISeries.Chart
        {
            get { return chart; }
            set { chart = value; }
        }

        IAxis ISeries.AxisX
        {
            get { return AxisX; }
        }

        IAxis ISeries.AxisY
        {
            get { return AxisY; }
        }

        /// <summary>Gets the values of a dimension (0 - X, 1 - Y); the plain series has none.</summary>
        public virtual double[] GetValues(int dim)
        {
            return null;
        }

        int ISeries.GetLegendItemLength()
        {
            return 1;
        }

        string ISeries.GetLegendItemName(int index)
        {
            return SeriesName;
        }

        _Style ISeries.GetLegendItemStyle(int index)
        {
            return Style;
        }

        /// <summary>Draws the series; returns true if the chart should also draw it the regular way.</summary>
        protected virtual bool OnRendering(IRenderEngine engine)
        {
            return true;
        }

        /// <summary>Gets the chart type of the series, or null for the chart's.</summary>
        protected virtual ChartType? GetChartType()
        {
            return null;
        }

        /// <summary>Gets the data item of a point index, shown by the tooltip.</summary>
        protected virtual object GetItem(int i)
        {
            return null;
        }

        bool ICustomRendering.OnRendering(IRenderEngine engine)
        {
            return OnRendering(engine);
        }

        void ICustomRendering.OnRendered(IRenderEngine engine)
        {
        }
    }
}
