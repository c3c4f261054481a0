using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using C1.Chart;

internal static class ColorExtensions
{
    public static int ToInt(this Color c)
    {
        // Packs the colour as ARGB, with alpha in the top byte.
        return (c.A << 24) | (c.R << 16) | (c.G << 8) | c.B;
    }

    public static Color ToColor(this int value)
    {
        // BitConverter yields little-endian bytes here, so bytes[3] holds alpha and bytes[0] holds
        // blue, mirroring ToInt.
        var bytes = System.BitConverter.GetBytes(value);
        return Color.FromArgb(bytes[3], bytes[2], bytes[1], bytes[0]);
    }

    public static System.Windows.Point ToPoint(this _Point p)
    {
        return new System.Windows.Point(p.X, p.Y);
    }
}

namespace C1.WPF.Chart.Extended
{
    /// <summary>
    /// This class represents a color scale that maps values to the colors that smoothly transition from one to another.
    /// </summary>
    public class GradientColorScale : GradientColorScaleBase, IColorScale
    {
        List<Color> colors;
        List<int> colorValues;

        /// <summary>
        /// Gets or sets the color scale.
        /// </summary>
        public List<Color> Colors
        {
            get { return colors; }
            set
            {
                if (colors != value)
                {
                    colors = value;
                    // The packed values are cached once per assignment, so changing the assigned
                    // list in place afterwards does not update them.
                    colorValues = colors != null ? colors.Select(clr => clr.ToInt()).ToList() : null;
                }
            }
        }

        ColorAxis axis;

        /// <summary>
        /// Gets or sets the color axis which represents the scale in the current chart.
        /// </summary>
        public ColorAxis Axis
        {
            get { return axis; }
            set { axis = value; }
        }

        IColorAxis IColorScale.Axis
        {
            get
            {
                // Reading the axis links it back to this scale and sets its range to Min through
                // Max, so the colour bar matches the scale.
                if (Axis != null)
                {
                    Axis.Scale = this;
                    ((IAxis)Axis).UpdateActualLimits(DataType.Numeric, Min, Max, null, null);
                }
                return Axis;
            }
        }
        /// <summary>
        /// This member overrides <see cref="GradientColorScaleBase.GetColors"/> method.
        /// </summary>
        /// <returns></returns>
        protected internal override IList<int> GetColors()
        {
            return colorValues;
        }
    }
}
