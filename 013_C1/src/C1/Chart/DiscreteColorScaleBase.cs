using System.Collections.Generic;
using System.Windows.Media;
using C1.Chart;

namespace C1.Chart
{
    /// <summary>
    /// This class represents a color scale that maps colors associated with specified values.
    /// </summary>
    public abstract class DiscreteColorScaleBase : IColorScale, ILegendItemProvider
    {

        /// <summary>
        /// When overridden in the derived class returns a list of intervals
        /// </summary>
        protected abstract IList<IInterval> GetIntervals();

        /// <summary>
        /// Converts a specified value into the corresponding color based on an internal dictionary.
        /// </summary>
        /// <param name="value">A value to convert.</param>
        /// <returns>Return a resulting color in numeric format.</returns>
        int IColorScale.Convert(double value)
        {
            // Values that match no interval, including NaN, give colour 0.
            var items = GetIntervals();
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (value >= items[i].Min && value <= items[i].Max)
                    {
                        return items[i].Color;
                    }
                }
            }
            // Colour 0 is fully transparent black, so unmatched cells are effectively not shown.
            return 0;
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
            var intervals = GetIntervals();
            if (intervals == null)
                return 0;
            return intervals.Count;
        }

        string ILegendItemProvider.GetItemName(int index)
        {
            var intervals = GetIntervals();
            // A negative index is not checked here, unlike the gradient scale.
            if (intervals == null || index >= intervals.Count)
                return null;
            return intervals[index].Name;
        }

        _Style ILegendItemProvider.GetItemStyle(int index)
        {
            var intervals = GetIntervals();
            if (intervals == null || index >= intervals.Count)
                return null;
            // Discrete legend swatches always get a black outline.
            return new _Style() { Fill = intervals[index].Color, Stroke = Colors.Black.ToInt() };
        }
#endregion

        /// <summary>
        /// Defines a discrete interval of a color scale.
        /// </summary>
        protected interface IInterval
        {
            /// <summary>
            /// Gets the bottom limit of the interval.
            /// </summary>
            double Min { get; }
            /// <summary>
            /// Gets the upper limit of the interval.
            /// </summary>
            double Max { get; }
            /// <summary>
            /// Gets the color of the interval in numeric format.
            /// </summary>
            int Color { get; }
            /// <summary>
            /// Gets the name of the interval.
            /// </summary>
            string Name { get; }
        }
    }
}
