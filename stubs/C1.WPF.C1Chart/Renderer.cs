// Stand-in for the chart core's renderer base: the data analysis, coordinate conversion and render context that a renderer builds on.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace C1.WPF.C1Chart
{
    internal enum RendererKind
    {
        Column
    }

    /// <summary>
    /// Base of the chart renderers: the series it draws, their analysed ranges and the chart's coordinate converter.
    /// </summary>
    public abstract class BaseRenderer : DependencyObject
    {
        private bool _isStacked;

        internal IDataSeriesInfo[] _seriesInfos = new IDataSeriesInfo[0];
        internal GroupInfo _groupInfo = new GroupInfo();
        internal Plotter _plotter = new Plotter();
        /// <summary>
        /// The chart's item names, the labels of the category axis; null when it has none.
        /// </summary>
        internal object[] _dataRect;

        public object Symbol { get; set; }
        public object Connection { get; set; }

        /// <summary>
        /// Gets or sets the width of an item in data units (one category is 1 wide).
        /// </summary>
        public double SizeX { get; set; } = 0.7;

        public bool Inverted { get; set; }

        public bool IsStacked
        {
            get { return _isStacked || IsStacked100; }
            set { _isStacked = value; }
        }

        public bool IsStacked100 { get; set; }

        public ColorScheme ColorScheme { get; set; }

        internal CoordConverter CoordConverter { get; set; }

        internal abstract RendererKind Kind { get; }

        internal abstract void ConfigureAxis(Axis a, double dataOffset);

        internal abstract void ApplyTransform(Matrix3D transform3D, Matrix transform);

        /// <summary>
        /// Takes the chart's series and item names, and starts the palette anew.
        /// </summary>
        internal void Attach(ChartData data)
        {
            var infos = new List<IDataSeriesInfo>();
            foreach (DataSeries ds in data.Children)
                infos.Add(ds);
            _seriesInfos = infos.ToArray();
            _dataRect = data.ItemNames;
            _plotter = new Plotter();
        }

        /// <summary>
        /// Counts the series and points and finds the ranges of X and of the values (or of the stacked sums).
        /// </summary>
        internal void AnalyzeData(bool stacked)
        {
            var gi = new GroupInfo();
            gi.SeriesCount = _seriesInfos.Length;
            double minX = double.MaxValue, maxX = double.MinValue;
            double minV = double.MaxValue, maxV = double.MinValue;
            var all = new List<double[,]>();
            foreach (IDataSeriesInfo si in _seriesInfos)
            {
                double[,] v = si.GetValues();
                all.Add(v);
                int n = v == null ? 0 : v.GetLength(1);
                gi.DataLength = Math.Max(gi.DataLength, n);
                gi.MaxPointCountPerSeries = Math.Max(gi.MaxPointCountPerSeries, n);
                for (int i = 0; i < n; i++)
                {
                    double x = v.GetLength(0) > 1 ? v[1, i] : i;
                    if (!double.IsNaN(x))
                    {
                        minX = Math.Min(minX, x);
                        maxX = Math.Max(maxX, x);
                    }
                    if (!stacked && !double.IsNaN(v[0, i]))
                    {
                        minV = Math.Min(minV, v[0, i]);
                        maxV = Math.Max(maxV, v[0, i]);
                    }
                }
            }

            gi.Stacked = new double[1, gi.DataLength];
            if (stacked)
            {
                var pos = new double[gi.DataLength];
                var neg = new double[gi.DataLength];
                foreach (double[,] v in all)
                {
                    int n = v == null ? 0 : v.GetLength(1);
                    for (int i = 0; i < n; i++)
                    {
                        double y = v[0, i];
                        if (double.IsNaN(y))
                            continue;
                        gi.Stacked[0, i] += y;
                        if (y >= 0)
                            pos[i] += y;
                        else
                            neg[i] += y;
                    }
                }
                for (int i = 0; i < gi.DataLength; i++)
                {
                    // stacked to 100: the sums as shares of the point's total
                    double total = IsStacked100 ? gi.Stacked[0, i] : 1;
                    if (total == 0)
                        continue;
                    minV = Math.Min(minV, Math.Min(pos[i], neg[i]) / total);
                    maxV = Math.Max(maxV, Math.Max(pos[i], neg[i]) / total);
                }
            }

            gi.MinX = minX <= maxX ? minX : 0;
            gi.MaxX = minX <= maxX ? maxX : 0;
            gi.MinVerticalValues = new[] { minV <= maxV ? minV : 0 };
            gi.MaxVerticalValues = new[] { minV <= maxV ? maxV : 0 };
            _groupInfo = gi;
        }

        /// <summary>
        /// The offsets in X and Y that a symbol of the given size needs on each side of its point.
        /// </summary>
        internal double[] GetRequiredPointOffset(Size symbolSize)
        {
            return new[] { 0.5 * symbolSize.Width, 0.5 * symbolSize.Height };
        }

        internal double GetItemWidth()
        {
            return SizeX;
        }

        /// <summary>
        /// Columns stand on zero, so their value range takes it in; NaN for other renderers.
        /// </summary>
        internal double GetMinimumY()
        {
            return Kind == RendererKind.Column ? 0 : double.NaN;
        }

        internal void AttachTooltip(DataSeries ds, FrameworkElement element)
        {
            if (ds.ToolTip != null)
                element.ToolTip = ds.ToolTip;
        }
    }

    /// <summary>
    /// What <see cref="BaseRenderer.AnalyzeData"/> found in the series.
    /// </summary>
    internal class GroupInfo
    {
        public int SeriesCount;
        public int DataLength;
        public int MaxPointCountPerSeries;
        public double MinX, MaxX;
        public double[] MinVerticalValues = { 0 };
        public double[] MaxVerticalValues = { 0 };
        /// <summary>
        /// Row 0: the sum of the values at each point.
        /// </summary>
        public double[,] Stacked = new double[1, 0];
    }

    /// <summary>
    /// Maps data coordinates into the plot box: the data bounds fill a box of the given size from the origin.
    /// </summary>
    internal class CoordConverter
    {
        private readonly Rect3D _data;
        private readonly Size3D _box;

        internal CoordConverter(Rect3D data, Size3D box)
        {
            _data = data;
            _box = box;
        }

        internal Rect ViewBounds
        {
            get { return new Rect(0, 0, _box.X, _box.Y); }
        }

        internal double ConvertX(double x)
        {
            return Map(x, _data.X, _data.SizeX, _box.X);
        }

        internal double ConvertY(double y)
        {
            return Map(y, _data.Y, _data.SizeY, _box.Y);
        }

        internal double ConvertZ(double z)
        {
            return Map(z, _data.Z, _data.SizeZ, _box.Z);
        }

        static double Map(double v, double start, double size, double length)
        {
            // a flat range maps its single value to the middle
            if (!(size > 0))
                return 0.5 * length;
            return (v - start) / size * length;
        }
    }

    /// <summary>
    /// The state handed to plot elements while a series is rendered: the current point and the element's bounds.
    /// </summary>
    public class RenderContext
    {
        internal RenderContext(BaseRenderer renderer, DataSeries ds, int count)
        {
            Renderer = renderer;
            DataSeries = ds;
            Count = count;
        }

        internal object Renderer { get; private set; }
        internal DataSeries DataSeries { get; private set; }
        internal int Count { get; private set; }
        internal Rect ViewBounds { get; set; }
        internal Rect3D Bounds { get; set; }
        internal Point3D Current { get; private set; }
        internal int CurrentIndex { get; private set; }

        /// <summary>
        /// The running total under the current stacked point.
        /// </summary>
        internal double ClusteredValue { get; private set; }

        internal void SetPoint(int index, double x, double y, double z)
        {
            CurrentIndex = index;
            Current = new Point3D(x, y, z);
        }

        internal void PrepareClusteredValues(double value)
        {
            ClusteredValue = value;
        }
    }
}
