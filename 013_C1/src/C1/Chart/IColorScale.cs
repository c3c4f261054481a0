using C1.Chart;
using System.ComponentModel;

namespace C1.Chart
{
    /// <summary>
    /// Defines an interface that allows interaction with colorscale related classes.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IColorScale
    {
        /// <summary>
        /// Converts a specified value into the corresponding color based on an internal dictionary.
        /// </summary>
        /// <param name="value">A value to convert.</param>
        /// <returns>Return a resulting color in numeric format.</returns>
        int Convert(double value);
        /// <summary>
        /// Gets an axis associated with color scale.
        /// </summary>
        IColorAxis Axis { get; }
    }
}
