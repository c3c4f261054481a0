// Stand-in for the chart core's interfaces (C1.Chart): render engine, chart, series, axis, palette, style,
// custom rendering and axes providers. Only the members the chart parts call or implement.
using System.Collections.Generic;

namespace C1.Chart
{
    /// <summary>Draws the chart on a platform's surface.</summary>
    public interface IRenderEngine
    {
        /// <summary>Sets the fill (a packed ARGB colour or a brush) of the shapes that follow.</summary>
        void SetFill(object fill);
        /// <summary>Sets the stroke (a packed ARGB colour, a brush or null for none) of the shapes that follow.</summary>
        void SetStroke(object stroke);
        /// <summary>Sets the stroke thickness of the shapes that follow.</summary>
        void SetStrokeThickness(double thickness);
        /// <summary>Confines the drawing that follows to a rectangle, or lifts the clip with null.</summary>
        void SetClipRect(_Rect? clipRect);
        /// <summary>Draws a polyline through the points given by the two coordinate arrays.</summary>
        void DrawLines(double[] xs, double[] ys);
        /// <summary>Draws a rectangle.</summary>
        void DrawRect(double x, double y, double w, double h);
    }

    /// <summary>The chart as its series, plotters and axes see it.</summary>
    public interface IChart
    {
        /// <summary>Gets the series of the chart.</summary>
        IList<ISeries> Series { get; }
        /// <summary>Gets the main X axis.</summary>
        IAxis AxisX { get; }
        /// <summary>Gets the main Y axis.</summary>
        IAxis AxisY { get; }
        /// <summary>Gets whether the X axis is drawn vertically.</summary>
        bool IsRotated();
        /// <summary>Gets the plot area in pixels.</summary>
        _Rect GetPlotRect();
    }

    /// <summary>A series of the chart.</summary>
    public interface ISeries
    {
        /// <summary>Gets or sets the chart the series belongs to.</summary>
        IChart Chart { get; set; }
        /// <summary>Gets the series' own X axis, or null for the chart's.</summary>
        IAxis AxisX { get; }
        /// <summary>Gets the series' own Y axis, or null for the chart's.</summary>
        IAxis AxisY { get; }
        /// <summary>Gets the data source.</summary>
        object DataSource { get; }
        /// <summary>Gets the binding of the X values.</summary>
        string BindingX { get; }
        /// <summary>Gets the values of a dimension (0 - X, 1 - Y) that the axes' ranges cover.</summary>
        double[] GetValues(int dim);
        /// <summary>Gets the number of legend entries.</summary>
        int GetLegendItemLength();
        /// <summary>Gets the name of a legend entry.</summary>
        string GetLegendItemName(int index);
        /// <summary>Gets the style of a legend entry.</summary>
        _Style GetLegendItemStyle(int index);
    }

    /// <summary>An axis of the chart.</summary>
    public interface IAxis
    {
        /// <summary>Gets or sets the chart the axis belongs to.</summary>
        IChart Chart { get; set; }
        /// <summary>Gets the axis type.</summary>
        AxisType AxisType { get; }
        /// <summary>Gets the side of the plot area the axis stands on.</summary>
        Position Position { get; }
        /// <summary>Gets whether the axis runs the other way.</summary>
        bool Reversed { get; }
        /// <summary>Gets the length of the tick marks.</summary>
        int TickLength { get; }
        /// <summary>Gets the rectangle the axis takes beside the plot area.</summary>
        _Rect Rect { get; }
        /// <summary>Converts a data value into a pixel coordinate.</summary>
        double Convert(double value);
        /// <summary>Sets the range the axis shows.</summary>
        /// <param name="dataType">The type of the values.</param>
        /// <param name="dataMin">The smallest value.</param>
        /// <param name="dataMax">The largest value.</param>
        /// <param name="itemNames">The names of category items, or null.</param>
        /// <param name="itemValues">The values of category items, or null.</param>
        void UpdateActualLimits(DataType dataType, double dataMin, double dataMax, string[] itemNames, double[] itemValues);
    }

    /// <summary>Gives the colour of a series by its index.</summary>
    public interface IPalette
    {
        /// <summary>Gets a packed ARGB colour for an index.</summary>
        int GetColor(int index);
    }

    /// <summary>An element with a drawing style.</summary>
    public interface IStyleProvider
    {
        /// <summary>Gets the style, or null.</summary>
        _Style Style { get; }
    }

    /// <summary>An element that draws itself.</summary>
    public interface ICustomRendering
    {
        /// <summary>Draws the element; returns true if the chart should also draw it the regular way.</summary>
        bool OnRendering(IRenderEngine engine);
        /// <summary>Called after the element is drawn.</summary>
        void OnRendered(IRenderEngine engine);
    }

    /// <summary>A series that brings axes of its own into the chart.</summary>
    public interface IAxesProvider
    {
        /// <summary>Gets the axes, or null.</summary>
        List<IAxis> GetAxes();
    }

    /// <summary>Type of an axis.</summary>
    public enum AxisType
    {
        /// <summary>The X axis.</summary>
        X,
        /// <summary>The Y axis.</summary>
        Y
    }

    /// <summary>
    /// The area a segment of a financial series covers.
    /// </summary>
    public class Region
    {
    }

    /// <summary>
    /// Data ranges of the chart that a plotter is created with.
    /// </summary>
    public class DataInfo
    {
    }
}
