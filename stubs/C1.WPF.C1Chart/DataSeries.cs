// Stand-in for the chart core's data series (values, X values, styles and templates that the chart extensions and the 3D renderer use).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.C1Chart
{
    /// <summary>
    /// How a series treats missing (NaN) values when it is drawn.
    /// </summary>
    public enum SeriesDisplay
    {
        SkipNaN,
        ShowNaNGap
    }

    /// <summary>
    /// The values of one series as the renderers read them.
    /// </summary>
    public interface IDataSeriesInfo
    {
        /// <summary>
        /// Row 0 holds the values, row 1 (when present) the X values; one column per point.
        /// </summary>
        double[,] GetValues();

        string Label { get; }
    }

    /// <summary>
    /// A series of values. Its values are read once and kept until <see cref="Invalidate"/> is called.
    /// </summary>
    public class DataSeries : DependencyObject, IDataSeriesInfo
    {
        // Style, template and visibility values are kept untyped, so that a series and its values can be used
        // without the presentation assemblies loaded.
        private object _symbolStyle, _connectionStyle, _pointLabelTemplate;
        private int _visibility;
        private IEnumerable _valuesSource;
        private double[,] _values;

        /// <summary>
        /// The symbol template an editor shows for the series' points; null outside an editor.
        /// </summary>
        internal object _editorSymbolTemplate;
        internal ChartData Owner;

        public IEnumerable ValuesSource
        {
            get { return _valuesSource; }
            set { _valuesSource = value; Invalidate(); }
        }

        public Visibility Visibility
        {
            get { return (Visibility)_visibility; }
            set { _visibility = (int)value; }
        }

        public object ToolTip { get; set; }
        public object Tag { get; set; }
        public string Label { get; set; }
        public SeriesDisplay Display { get; set; }
        public object Symbol { get; set; }
        public object Connection { get; set; }
        public double ConnectionStrokeThickness { get; set; } = 1;

        public Style SymbolStyle
        {
            get { return (Style)_symbolStyle; }
            set { _symbolStyle = value; }
        }

        public Style ConnectionStyle
        {
            get { return (Style)_connectionStyle; }
            set { _connectionStyle = value; }
        }

        public DataTemplate PointLabelTemplate
        {
            get { return (DataTemplate)_pointLabelTemplate; }
            set { _pointLabelTemplate = value; }
        }

        /// <summary>
        /// Gets or sets whether the series takes the renderer's symbol when it has none of its own (the default).
        /// </summary>
        public bool CustomStyle { get; set; } = true;

        internal ShapeStyle ActualShapeStyle { get; set; }
        internal ShapeStyle ActualConnectionStyle { get; set; }

        /// <summary>
        /// Drops the values read so far; the next read takes them from the sources again and the chart redraws.
        /// </summary>
        public void Invalidate()
        {
            _values = null;
            if (Owner != null)
                Owner.OnChanged();
        }

        /// <summary>
        /// Lets a derived series replace the values read from the sources.
        /// </summary>
        protected virtual double[,] ProcessValues(double[,] values)
        {
            return values;
        }

        /// <summary>
        /// The value rows this series reads: the values first.
        /// </summary>
        internal virtual IEnumerable[] GetSources()
        {
            return new IEnumerable[] { ValuesSource };
        }

        double[,] IDataSeriesInfo.GetValues()
        {
            if (_values == null)
            {
                IEnumerable[] sources = GetSources();
                var rows = new List<double[]>();
                int count = 0;
                foreach (IEnumerable source in sources)
                {
                    double[] row = ToArray(source);
                    if (row == null)
                        break;
                    rows.Add(row);
                    count = rows.Count == 1 ? row.Length : Math.Min(count, row.Length);
                }
                // a series of X and values without X values takes the point indices as X
                while (rows.Count > 0 && rows.Count < sources.Length)
                {
                    double[] index = new double[count];
                    for (int i = 0; i < count; i++)
                        index[i] = i;
                    rows.Add(index);
                }
                double[,] values = null;
                if (rows.Count > 0)
                {
                    values = new double[rows.Count, count];
                    for (int r = 0; r < rows.Count; r++)
                        for (int i = 0; i < count; i++)
                            values[r, i] = rows[r][i];
                }
                _values = ProcessValues(values);
            }
            return _values;
        }

        static double[] ToArray(IEnumerable source)
        {
            if (source == null)
                return null;
            var list = new List<double>();
            foreach (object o in source)
                list.Add(o == null ? double.NaN : Convert.ToDouble(o, System.Globalization.CultureInfo.InvariantCulture));
            return list.ToArray();
        }

        /// <summary>
        /// The point <paramref name="pointIndex"/> of this series, named after the chart's item names.
        /// </summary>
        internal DataPoint GetDataPoint(int seriesIndex, int pointIndex)
        {
            string[] names = Owner != null ? Owner.ItemNames : null;
            string name = names != null && pointIndex >= 0 && pointIndex < names.Length ? names[pointIndex] : null;
            return new DataPoint(this, seriesIndex, pointIndex, name);
        }

        /// <summary>
        /// A name for the element of a point, usable as an element name.
        /// </summary>
        internal string GetItemName(int seriesIndex, int pointIndex)
        {
            return "s" + seriesIndex + "p" + pointIndex;
        }
    }

    /// <summary>
    /// A series with X values beside its values.
    /// </summary>
    public class XYDataSeries : DataSeries
    {
        private IEnumerable _xValuesSource;

        public IEnumerable XValuesSource
        {
            get { return _xValuesSource; }
            set { _xValuesSource = value; Invalidate(); }
        }

        internal override IEnumerable[] GetSources()
        {
            return new IEnumerable[] { ValuesSource, XValuesSource };
        }
    }

    /// <summary>
    /// One point of a series, handed to point elements and labels as their data.
    /// </summary>
    public class DataPoint
    {
        public DataPoint(DataSeries series, int seriesIndex, int pointIndex, string name)
        {
            Series = series;
            SeriesIndex = seriesIndex;
            PointIndex = pointIndex;
            Name = name;
        }

        public DataSeries Series { get; private set; }
        public int SeriesIndex { get; private set; }

        /// <summary>
        /// The index of the point in its series; -1 stands for the series as a whole.
        /// </summary>
        public int PointIndex { get; private set; }

        public string Name { get; private set; }

        public double Value
        {
            get
            {
                double[,] values = ((IDataSeriesInfo)Series).GetValues();
                if (values == null || PointIndex < 0 || PointIndex >= values.GetLength(1))
                    return double.NaN;
                return values[0, PointIndex];
            }
        }
    }
}
