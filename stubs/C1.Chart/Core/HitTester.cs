// Stand-in for the chart core's hit testing (C1.Chart): hit areas and the tester that collects them per series
// while the chart draws. Only the members the chart parts call.
using System.Collections.Generic;

namespace C1.Chart
{
    /// <summary>A shape that the pointer can hit.</summary>
    public interface IHitArea
    {
        /// <summary>Gets or sets the object hit (usually a <see cref="DataPoint"/>).</summary>
        object Tag { get; set; }
    }

    /// <summary>Collects the hit areas of the series while they are drawn.</summary>
    public interface IHitTester
    {
        /// <summary>Adds an area of a series.</summary>
        void Add(IHitArea area, int seriesIndex);
        /// <summary>Adds the rectangle of a data point.</summary>
        void Add(_Rect rect, int seriesIndex, int pointIndex, double x, double y);
    }

    /// <summary>A circle around a point.</summary>
    public class CircleArea : IHitArea
    {
        /// <summary>Creates the area.</summary>
        public CircleArea(_Point center, double radius)
        {
            Center = center;
            Radius = radius;
        }

        /// <summary>Gets the centre.</summary>
        public _Point Center { get; private set; }
        /// <summary>Gets the radius.</summary>
        public double Radius { get; private set; }
        /// <summary>Gets or sets the object hit.</summary>
        public object Tag { get; set; }
    }

    /// <summary>A polyline.</summary>
    public class LinesArea : IHitArea
    {
        /// <summary>Creates the area from the coordinates of its points.</summary>
        public LinesArea(IList<double> xs, IList<double> ys)
        {
            Xs = xs;
            Ys = ys;
        }

        /// <summary>Gets the x coordinates.</summary>
        public IList<double> Xs { get; private set; }
        /// <summary>Gets the y coordinates.</summary>
        public IList<double> Ys { get; private set; }
        /// <summary>Gets or sets the object hit.</summary>
        public object Tag { get; set; }
    }

    /// <summary>A rectangle.</summary>
    public class RectArea : IHitArea
    {
        /// <summary>Creates the area.</summary>
        public RectArea(_Rect rect)
        {
            Rect = rect;
        }

        /// <summary>Gets the rectangle.</summary>
        public _Rect Rect { get; private set; }
        /// <summary>Gets or sets the object hit.</summary>
        public object Tag { get; set; }
    }

    /// <summary>A data point: the series and point indices and the data values.</summary>
    public class DataPoint
    {
        /// <summary>Creates a data point.</summary>
        public DataPoint(int seriesIndex, int pointIndex, double x, double y)
        {
            SeriesIndex = seriesIndex;
            PointIndex = pointIndex;
            X = x;
            Y = y;
        }

        /// <summary>Gets the series index.</summary>
        public int SeriesIndex { get; private set; }
        /// <summary>Gets the index of the point in the series' data.</summary>
        public int PointIndex { get; private set; }
        /// <summary>Gets the x value.</summary>
        public double X { get; private set; }
        /// <summary>Gets the y value.</summary>
        public double Y { get; private set; }
    }

    /// <summary>The hit areas of the chart, per series.</summary>
    public class HitTester : IHitTester
    {
        readonly Dictionary<int, List<IHitArea>> areas = new Dictionary<int, List<IHitArea>>();

        /// <summary>Adds an area of a series.</summary>
        public void Add(IHitArea area, int seriesIndex)
        {
            List<IHitArea> list;
            if (!areas.TryGetValue(seriesIndex, out list))
            {
                list = new List<IHitArea>();
                areas.Add(seriesIndex, list);
            }
            list.Add(area);
        }

        /// <summary>Adds the rectangle of a data point, tagged with the point.</summary>
        public void Add(_Rect rect, int seriesIndex, int pointIndex, double x, double y)
        {
            Add(new RectArea(rect) { Tag = new DataPoint(seriesIndex, pointIndex, x, y) }, seriesIndex);
        }

        /// <summary>Gets the areas of a series, in the order they were added.</summary>
        public IList<IHitArea> GetAreas(int seriesIndex)
        {
            List<IHitArea> list;
            return areas.TryGetValue(seriesIndex, out list) ? list : new List<IHitArea>();
        }

        /// <summary>Removes all areas before the chart is drawn again.</summary>
        public void Clear()
        {
            areas.Clear();
        }
    }
}
