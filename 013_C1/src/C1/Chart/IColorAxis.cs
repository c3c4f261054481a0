using C1.Chart;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.Chart
{
    /// <summary>
    /// Defines an interface that allows interaction with <see cref="T:C1.WPF.Chart.Extended.ColorAxis"/> in the WPF version.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public interface IColorAxis : IAxis, IStyleProvider, ICustomRendering
    {
        /// <summary>
        /// Gets current color scale or null if not applicable.
        /// </summary>
        IColorScale GetScale();

        /// <summary>
        /// Creates a linear gradient brush according to the specified data.
        /// </summary>
        /// <param name="clr1">The first color of the brush.</param>
        /// <param name="clr2">The second color of the brush.</param>
        /// <param name="pt1">Start normalized point of the gradient.</param>
        /// <param name="pt2">End normalized point of the gradient.</param>
        /// <param name="r">Bounding rectangle.</param>
        /// <returns>The <see cref="LinearGradientBrush"/> object.</returns>
        object CreateGradientBrush(int clr1, int clr2, _Point pt1, _Point pt2, _Rect r);
    }
}
