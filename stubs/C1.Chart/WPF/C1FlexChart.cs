// Stand-in for the WPF chart control (C1.WPF.Chart.C1FlexChart): not a control here, but the chart that holds the
// series and axes, sets the axes' ranges from the series' values, lays out the plot area within its size, collects
// hit areas and has each self-drawing series and axis draw into a render engine. It has no plotters for regular series.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using C1.Chart;

namespace C1.WPF.Chart
{
    /// <summary>Render technology of the chart.</summary>
    public enum RenderMode
    {
        /// <summary>WPF drawing.</summary>
        Default,
        /// <summary>Direct2D drawing.</summary>
        Direct2D
    }

    /// <summary>The chart.</summary>
    public class C1FlexChart : IChart, IPalette, IHitTester
    {
        static readonly int[] palette = { unchecked((int)0xFF3366CC), unchecked((int)0xFFDC3912), unchecked((int)0xFFFF9900), unchecked((int)0xFF109618), unchecked((int)0xFF990099) };

        readonly SeriesCollection series;
        readonly HitTester hitTester = new HitTester();
        _Rect plotRect;

        /// <summary>Creates a chart.</summary>
        public C1FlexChart()
        {
            series = new SeriesCollection(this);
            AxisX = new Axis(AxisType.X, Position.Auto) { Chart = this };
            AxisY = new Axis(AxisType.Y, Position.Auto) { Chart = this };
        }

        /// <summary>Gets the series.</summary>
        public IList<ISeries> Series
        {
            get { return series; }
        }

        /// <summary>Gets the main X axis.</summary>
        public Axis AxisX { get; private set; }
        /// <summary>Gets the main Y axis.</summary>
        public Axis AxisY { get; private set; }
        /// <summary>Gets or sets whether the X axis is drawn vertically.</summary>
        public bool Rotated { get; set; }
        /// <summary>Gets or sets the render technology.</summary>
        public RenderMode RenderMode { get; set; }
        /// <summary>Gets or sets the width of the chart's surface.</summary>
        public double Width { get; set; }
        /// <summary>Gets or sets the height of the chart's surface.</summary>
        public double Height { get; set; }
        /// <summary>Gets the hit areas of the last drawing.</summary>
        public HitTester HitTester
        {
            get { return hitTester; }
        }

        IAxis IChart.AxisX
        {
            get { return AxisX; }
        }

        IAxis IChart.AxisY
        {
            get { return AxisY; }
        }

        bool IChart.IsRotated()
        {
            return Rotated;
        }

        _Rect IChart.GetPlotRect()
        {
            return plotRect;
        }

        int IPalette.GetColor(int index)
        {
            return palette[index % palette.Length];
        }

        void IHitTester.Add(IHitArea area, int seriesIndex)
        {
            hitTester.Add(area, seriesIndex);
        }

        void IHitTester.Add(_Rect rect, int seriesIndex, int pointIndex, double x, double y)
        {
            hitTester.Add(rect, seriesIndex, pointIndex, x, y);
        }

        /// <summary>
        /// Draws the chart: sets the axes' ranges, lays out the plot area and the axes, then lets each self-drawing
        /// series and axis draw itself.
        /// </summary>
        public void Render(IRenderEngine engine)
        {
            hitTester.Clear();
            var axes = new List<Axis>() { AxisX, AxisY };
            foreach (var s in series)
            {
                var provider = s as IAxesProvider;
                var extra = provider != null ? provider.GetAxes() : null;
                if (extra != null)
                {
                    foreach (var a in extra)
                    {
                        var axis = a as Axis;
                        // Matched by reference, as WPF's DependencyObject.Equals does (Mono's WindowsBase does not implement it).
                        if (axis != null && !axes.Exists(x => ReferenceEquals(x, axis)))
                            axes.Add(axis);
                    }
                }
            }

            UpdateLimits(AxisX, 0);
            UpdateLimits(AxisY, 1);
            Layout(engine, axes);

            foreach (var s in series)
            {
                var custom = s as ICustomRendering;
                if (custom != null)
                    custom.OnRendering(engine);
            }
            foreach (var axis in axes)
            {
                var custom = axis as ICustomRendering;
                if (custom != null)
                    custom.OnRendering(engine);
            }
        }

        // Sets a main axis' range to the smallest and largest values of the series on it.
        void UpdateLimits(Axis axis, int dim)
        {
            double min = double.PositiveInfinity, max = double.NegativeInfinity;
            foreach (var s in series)
            {
                var own = dim == 0 ? s.AxisX : s.AxisY;
                if (own != null && own != axis)
                    continue;
                var values = s.GetValues(dim);
                if (values == null)
                    continue;
                foreach (var v in values)
                {
                    if (double.IsNaN(v))
                        continue;
                    min = Math.Min(min, v);
                    max = Math.Max(max, v);
                }
            }
            if (min <= max)
                ((IAxis)axis).UpdateActualLimits(DataType.Numeric, min, max, null, null);
        }

        // The axes stand around the plot area, each on its side, in the order given.
        void Layout(IRenderEngine engine, List<Axis> axes)
        {
            var sizes = new double[axes.Count];
            double left = 0, top = 0, right = 0, bottom = 0;
            for (int i = 0; i < axes.Count; i++)
            {
                sizes[i] = axes[i].MeasureHeight(engine, axes[i].IsHorizontal ? Width : Height);
                switch (Side(axes[i]))
                {
                    case Position.Left: left += sizes[i]; break;
                    case Position.Right: right += sizes[i]; break;
                    case Position.Top: top += sizes[i]; break;
                    default: bottom += sizes[i]; break;
                }
            }
            plotRect = new _Rect(left, top, Math.Max(0, Width - left - right), Math.Max(0, Height - top - bottom));

            left = top = right = bottom = 0;
            for (int i = 0; i < axes.Count; i++)
            {
                var pr = plotRect;
                switch (Side(axes[i]))
                {
                    case Position.Left:
                        left += sizes[i];
                        axes[i].Rect = new _Rect(pr.Left - left, pr.Top, sizes[i], pr.Height);
                        break;
                    case Position.Right:
                        axes[i].Rect = new _Rect(pr.Right + right, pr.Top, sizes[i], pr.Height);
                        right += sizes[i];
                        break;
                    case Position.Top:
                        top += sizes[i];
                        axes[i].Rect = new _Rect(pr.Left, pr.Top - top, pr.Width, sizes[i]);
                        break;
                    default:
                        axes[i].Rect = new _Rect(pr.Left, pr.Bottom + bottom, pr.Width, sizes[i]);
                        bottom += sizes[i];
                        break;
                }
            }
        }

        static Position Side(Axis axis)
        {
            if (axis.Position != Position.Auto)
                return axis.Position;
            return axis.IsHorizontal ? Position.Bottom : Position.Left;
        }

        // The series of the chart: a series added is attached to the chart. Series are matched by reference, as WPF's
        // DependencyObject.Equals does (Mono's WindowsBase does not implement it).
        class SeriesCollection : Collection<ISeries>, IList<ISeries>
        {
            readonly C1FlexChart owner;

            public SeriesCollection(C1FlexChart owner)
            {
                this.owner = owner;
            }

            int IList<ISeries>.IndexOf(ISeries item)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (ReferenceEquals(this[i], item))
                        return i;
                }
                return -1;
            }

            protected override void InsertItem(int index, ISeries item)
            {
                base.InsertItem(index, item);
                item.Chart = owner;
            }
        }
    }
}
