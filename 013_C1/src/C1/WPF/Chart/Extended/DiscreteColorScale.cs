using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using C1.Chart;

namespace C1.WPF.Chart.Extended
{
    /// <summary>
    /// This class represents a color scale that maps values to the color levels represented by individual intervals, e.g. from 0 to 10 = yellow.
    /// </summary>
    public class DiscreteColorScale : DiscreteColorScaleBase
    {
        /// <summary>
        /// Intervals are checked in list order, so when intervals overlap the first match wins.
        /// </summary>
        List<Interval> intervals;

        /// <summary>
        /// Gets or sets the color scale.
        /// </summary>
        public List<Interval> Intervals
        {
            get { return intervals; }
            set { intervals = value; }
        }

        /// <summary>
        /// This member overrides <see cref="DiscreteColorScaleBase.GetIntervals"/> method.
        /// </summary>
        /// <returns></returns>
        protected override IList<IInterval> GetIntervals()
        {
            // A null list yields no intervals, which gives colour 0 for every value and no legend
            // entries.
            if (Intervals == null)
            {
                return null;
            }
            // Creates a new list on each call, so the stored list itself is never exposed through
            // the interface.
            return Intervals.ToList<IInterval>();
        }

        /// <summary>
        /// This class represents a discrete interval of a color scale.
        /// </summary>
        public class Interval : IInterval
        {
            Color color;
            double max;
            double min;
            string name;

            int IInterval.Color
            {
                get
                {
                    // Packed as ARGB with the same layout as the gradient colours.
                    return this.Color.ToInt();
                }
            }

            /// <summary>
            /// Gets or sets the color at the current position of the scale.
            /// </summary>
            public Color Color
            {
                get
                {
                    return this.color;
                }
                set
                {
                    this.color = value;
                }
            }

            /// <summary>
            /// Gets or sets the upper limit of the interval.
            /// </summary>
            public double Max
            {
                get
                {
                    return this.max;
                }
                set
                {
                    this.max = value;
                }
            }

            /// <summary>
            /// Gets or sets the bottom limit of the interval.
            /// </summary>
            public double Min
            {
                get
                {
                    return this.min;
                }
                set
                {
                    this.min = value;
                }
            }
            /// <summary>
            /// Gets or sets the name of the interval.
            /// </summary>
            /// <value>
            /// The name of the interval.
            /// </value>
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            /// <summary>
            /// Creates an instance of the <see cref="DiscreteColorScale.Interval"/> class.
            /// </summary>
            /// <param name="min">Initial <see cref="P:Min" />.</param>
            /// <param name="max">Initial <see cref="P:Max" />.</param>
            /// <param name="color">Initial <see cref="P:Color" />.</param>
            /// <param name="name">Initial <see cref="P:Name" />.</param>
            public Interval(double min, double max, Color color, string name)
            {
                this.Min = min;
                this.Max = max;
                this.Color = color;
                this.Name = name;
            }
        }
    }
}
