using C1.Chart;
using System.ComponentModel;

namespace C1.Chart
{
    /// <summary>
    /// Defines an interface that allows interaction with heat map related classes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IHeatmap : ISeries, IStyleProvider, IAxesProvider
    {
        /// <summary>
        /// Gets the <see cref="IColorScale"/> object.
        /// </summary>
        IColorScale ColorScale { get; }
        /// <summary>
        /// Gets the starting value of the map over the X axis.
        /// </summary>
        double StartX { get; }
        /// <summary>
        /// Gets the starting value of the map over the Y axis.
        /// </summary>
        double StartY { get; }
        /// <summary>
        /// Gets the horizontal distance between those data points where the color changes.
        /// </summary>
        double StepX { get; }
        /// <summary>
        /// Gets the vertical distance between those data points where the color changes.
        /// </summary>
        double StepY { get; }
    }
}
