using System.Collections.Generic;
using System.Linq;
using C1.Chart;

namespace C1.Chart
{
    /// <summary>
    /// This class represents a color scale that allows smooth transitioning from one color to another.
    /// </summary>
    public abstract class GradientColorScaleBase : IColorScale, ILegendItemProvider
    {
        double min;
        double max;

        /// <summary>
        /// When overridden in the derived class returns a list of colors
        /// </summary>
        protected internal abstract IList<int> GetColors();

        /// <summary>
        /// Gets or sets the minimum value to represent.
        /// </summary>
        public double Min { get { return min; } set { min = value; } }

        /// <summary>
        /// Gets or sets the maximum value to represent.
        /// </summary>
        public double Max { get { return max; } set { max = value; } }

        /// <summary>
        /// Converts a specified value into the corresponding color based on an internal dictionary.
        /// </summary>
        /// <param name="value">A value to convert.</param>
        /// <returns>Return a resulting color in numeric format.</returns>
        int IColorScale.Convert(double value)
        {
            var clrs = GetColors();
            var count = clrs != null ? clrs.Count : 0;
            if (count == 0)
            {
                return 0;
            }
            // Maps the value linearly across the colour stops. For example, 3 colours with Min 0
            // and Max 10 and value 5 give ratio 1, which is the middle stop. When Max equals Min,
            // the ratio is NaN or infinite.
            double ratio = (clrs.Count - 1) * (value - Min) / (Max - Min);
            int index = (int)ratio;
            // Values outside Min to Max, and NaN, fail this check and return 0, which is
            // transparent.
            if (!(ratio >= 0 && ratio <= count - 1))
                return 0;
            // The exact top value needs its own case, because index plus 1 would run past the end
            // of the list.
            if (ratio == (count - 1))
            {
                return clrs[count - 1];
            }
            return ArgbColor.Interpolate(new ArgbColor(clrs[index]), new ArgbColor(clrs[index + 1]), ratio - index).ToInt();
        }

        IColorAxis IColorScale.Axis
        {
            get
            {
                return null;
            }
        }

#region ILegendItemProvider interface
        int ILegendItemProvider.GetItemsCount()
        {
            var clrs = GetColors();
            if (clrs == null)
                return 0;
            return clrs.Count;
        }

        /// <summary>
        /// Each legend label is the value at that colour stop. For example, Min 0, Max 10 and 3
        /// colours give 0, 5 and 10.
        /// </summary>
        string ILegendItemProvider.GetItemName(int index)
        {
            var clrs = GetColors();
            if (clrs == null || index < 0 || index >= clrs.Count)
                return null;
            return (Min + index * (Max - Min) / (clrs.Count - 1)).ToString();
        }

        _Style ILegendItemProvider.GetItemStyle(int index)
        {
            var clrs = GetColors();
            if (clrs == null || index < 0 || index >= clrs.Count)
                return null;
            return new _Style() { Fill = clrs[index] };
        }
#endregion
    }
}
