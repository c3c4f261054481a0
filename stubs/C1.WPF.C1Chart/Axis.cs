// Stand-in for the chart core's axis: its range, and the labelled positions that a renderer gives it.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace C1.WPF.C1Chart
{
    public enum AxisType
    {
        X,
        Y,
        Z
    }

    public class Axis
    {
        private readonly List<KeyValuePair<double, string>> _labels = new List<KeyValuePair<double, string>>();

        public Axis(AxisType axisType, double visualMinimum, double visualMaximum)
        {
            AxisType = axisType;
            VisualMinimum = visualMinimum;
            VisualMaximum = visualMaximum;
        }

        public AxisType AxisType { get; private set; }
        public double VisualMinimum { get; private set; }
        public double VisualMaximum { get; private set; }

        /// <summary>
        /// Gets or sets whether every label is shown, even where labels overlap.
        /// </summary>
        public bool ForceShowAllLabels { get; set; }

        /// <summary>
        /// The labelled positions in data units.
        /// </summary>
        public IList<KeyValuePair<double, string>> Labels
        {
            get { return _labels; }
        }

        /// <summary>
        /// Adds a label at each position.
        /// </summary>
        public void AddWorldRange(double[] positions, string[] labels)
        {
            for (int i = 0; i < positions.Length && i < labels.Length; i++)
                _labels.Add(new KeyValuePair<double, string>(positions[i], labels[i]));
        }

        /// <summary>
        /// Adds at each position the item whose index the position is (category axes).
        /// </summary>
        public void AddWorldRange(double[] positions, object[] items)
        {
            foreach (double pos in positions)
            {
                int index = (int)Math.Round(pos);
                if (index >= 0 && index < items.Length && Math.Abs(pos - index) < 1e-9)
                    _labels.Add(new KeyValuePair<double, string>(pos, Convert.ToString(items[index], CultureInfo.CurrentCulture)));
            }
        }
    }

    /// <summary>
    /// Round tick positions for an axis range.
    /// </summary>
    internal class AxisTickInfo
    {
        public double[] Positions;
        public string[] Labels;

        /// <summary>
        /// Positions at a step of 1, 2 or 5 times a power of ten that gives at most 10 ticks in [min, max].
        /// </summary>
        internal static AxisTickInfo CalcInterestingValues(double min, double max, Axis axis)
        {
            var info = new AxisTickInfo { Positions = new double[0], Labels = new string[0] };
            double range = max - min;
            if (!(range > 0) || double.IsInfinity(range))
                return info;

            double step = Math.Pow(10, Math.Floor(Math.Log10(range / 10)));
            foreach (double f in new double[] { 1, 2, 5, 10 })
            {
                if (range / (step * f) <= 10)
                {
                    step *= f;
                    break;
                }
            }

            var positions = new List<double>();
            for (double v = Math.Ceiling(min / step) * step; v <= max + step * 1e-9; v += step)
                positions.Add(Math.Abs(v) < step * 1e-9 ? 0 : v);
            info.Positions = positions.ToArray();
            info.Labels = positions.ConvertAll(v => v.ToString("G", CultureInfo.CurrentCulture)).ToArray();
            return info;
        }
    }
}
