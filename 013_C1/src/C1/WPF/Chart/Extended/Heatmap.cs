using System;
using System.Collections.Generic;
using System.Windows;
using C1.Chart;

namespace C1.WPF.Chart.Extended
{
    /// <summary>
    /// This class represents a 2-dimensional series where the 3rd dimension is represented with colors.
    /// </summary>
    public class Heatmap : Series, IHeatmap, IStyleProvider, IAxesProvider
    {
        /// <summary>
        /// All data access, drawing, hit testing and legend queries are delegated to this renderer,
        /// which is created once in the constructor and never replaced.
        /// </summary>
        HeatmapRenderer renderer;
        #region Dependency Properties
        /// <summary>
        /// StartX property.
        /// </summary>
        public double StartX
        {
            get { return (double)GetValue(StartXProperty); }
            set { SetValue(StartXProperty, value); }
        }
        /// <summary>
        /// StartY property.
        /// </summary>
        public double StartY
        {
            get { return (double)GetValue(StartYProperty); }
            set { SetValue(StartYProperty, value); }
        }
        /// <summary>
        /// StepX property.
        /// </summary>
        public double StepX
        {
            get { return (double)GetValue(StepXProperty); }
            set { SetValue(StepXProperty, value); }
        }
        /// <summary>
        /// StepY property.
        /// </summary>
        public double StepY
        {
            get { return (double)GetValue(StepYProperty); }
            set { SetValue(StepYProperty, value); }
        }
        /// <summary>
        /// ColorScale property.
        /// </summary>
        public IColorScale ColorScale
        {
            get { return (IColorScale)GetValue(ColorScaleProperty); }
            set { SetValue(ColorScaleProperty, value); }
        }
        #endregion Dependency Properties

        /// <summary>
        /// Supplies the colour axis of the current colour scale, or null when the scale has no
        /// axis.
        /// </summary>
        System.Collections.Generic.List<IAxis> IAxesProvider.GetAxes()
        {
            return renderer.GetAxes();
        }

        /// <summary>
        /// This member overrides <see cref="Series.OnRendering(IRenderEngine)"/>.
        /// </summary>
        /// <param name="engine">The render engine.</param>
        /// <returns>Return true if the basic chart shuold be rendered in the regular way, otherwise - false.</returns>
        protected override bool OnRendering(IRenderEngine engine)
        {
            // The renderer draws every cell itself, so false is returned to stop the chart from
            // also drawing this series as a regular area series.
            renderer.Render(engine);
            return false;
        }

        /// <summary>
        /// This member overrides <see cref="Series.GetValues(System.Int32)"/>.
        /// </summary>
        /// <param name="dim">The axis dimension. 0 - X, 1 - Y.</param>
        /// <returns>The list of values.</returns>
        public override double[] GetValues(int dim)
        {
            // Returns the start and end of the grid along one axis, so the axis ranges cover the
            // whole map rather than individual points.
            return renderer.GetValues(dim);
        }
        /// <summary>
        /// The legend entries come from the colour scale, not from the series, so a scale without
        /// legend items gives zero entries.
        /// </summary>
        int ISeries.GetLegendItemLength()
        {
            return renderer.GetLegendItemCount();
        }

        string ISeries.GetLegendItemName(int index)
        {
            return renderer.GetLegendItemName(index);
        }

        _Style ISeries.GetLegendItemStyle(int index)
        {
            return renderer.GetLegendItemStyle(index);
        }
        #region Protected methods

        /// <summary>
        /// This member overrides <see cref="Series.GetChartType()"/>.
        /// </summary>
        /// <returns></returns>
        protected override ChartType? GetChartType()
        {
            // The series reports itself as an area chart, but OnRendering returns false, so that
            // default drawing never happens.
            return ChartType.Area;
        }

        /// <summary>
        /// This member overrides <see cref="Series.GetItem(System.Int32)"/>.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        protected override object GetItem(int i)
        {
            // Index i is the column-major cell index used for hit testing, and the result is the
            // raw cell value or null.
            return renderer.GetItem(i);
        }
        #endregion
        #region Dependency Property definitions

        /// <summary>
        /// StartX dependency property.
        /// </summary>
        public static readonly DependencyProperty StartXProperty =
            DependencyProperty.Register("StartX", typeof(double), typeof(Heatmap), new PropertyMetadata(-0.5));

        /// <summary>
        /// StartY dependency property.
        /// </summary>
        public static readonly DependencyProperty StartYProperty =
            DependencyProperty.Register("StartY", typeof(double), typeof(Heatmap), new PropertyMetadata(-0.5));

        /// <summary>
        /// StepX dependency property.
        /// </summary>
        public static readonly DependencyProperty StepXProperty =
            DependencyProperty.Register("StepX", typeof(double), typeof(Heatmap), new PropertyMetadata(1d));

        /// <summary>
        /// StepY dependency property.
        /// </summary>
        public static readonly DependencyProperty StepYProperty =
            DependencyProperty.Register("StepY", typeof(double), typeof(Heatmap), new PropertyMetadata(1d));

        /// <summary>
        /// ColorScale dependency property.
        /// </summary>
        public static readonly DependencyProperty ColorScaleProperty =
            DependencyProperty.Register("ColorScale", typeof(IColorScale), typeof(Heatmap), new PropertyMetadata(null));
        /// <summary>
        /// Creates an instance of the <see cref="Heatmap"/> class.
        /// </summary>
        public Heatmap()
        {
            // The renderer must exist before any property or rendering callback uses it.
            renderer = new HeatmapRenderer(this);
            // The tooltip shows the cell value returned by GetItem.
            Tooltip = "{item}";
        }
        #endregion
    }
}
