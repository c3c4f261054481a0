/*
 * Draws a band series as three polylines (upper, middle and lower) through the same x positions.
 * Values are mapped to plot coordinates by the series' own axes, or by the chart's axes when the
 * series has none. Each point and each whole line is registered with the hit tester under the
 * series index, and drawing is clipped to the axes' rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C1.Chart;
using C1.Chart.Plotters;

class BandPlotter : BasePlotter
{
    public BandPlotter(IChart chart, DataInfo dataInfo) : base(chart, dataInfo)
    {
    }

	public override void PlotSeries(IRenderEngine engine, ISeries ser)
	{
		BandSeries bandSeries = ser as BandSeries;
		int index = Chart.Series.IndexOf(ser);

		IAxis ax = ser.AxisX ?? Chart.AxisX;
		IAxis ay = ser.AxisY ?? Chart.AxisY;

		double[] upperYVals = bandSeries.UpperYVals;
		double[] middleYVals = bandSeries.MiddleYVals;
		double[] lowerYVals = bandSeries.LowerYVals;
		double[] xVals = bandSeries.XVals;

		// calculate the number of points
		int len = (int)MathUtils.Min(upperYVals.Length, middleYVals.Length, lowerYVals.Length);
		// X values are optional, so they only shorten the point count when present.
		if (xVals != null)
			len = Math.Min(len, xVals.Length);

		if (len <= 0) 
			return;

		_Style style = GetStyle(ser);

		object strokeColor = (style != null && style.Stroke != null) ? style.Stroke : ((IPalette)Chart).GetColor(index);
		double markerSize = 2;
		// Without a style the line is drawn 2 units thick, the same as markerSize.
		double thickness = (style != null) ? style.StrokeThickness : markerSize;
		// draw line
		engine.SetStroke(strokeColor);
		engine.SetStrokeThickness(thickness);

		List<double> xList = new List<double>();
		List<double> upperYList = new List<double>();
		List<double> middleYList = new List<double>();
		List<double> lowerYList = new List<double>();
		int originalLen = bandSeries.OriginalLength;

		for (int i = 0; i < len; i++)
		{
			// Aligns the plotted values with the end of the full series: with originalLen 100 and
			// len 80, i = 0 gives dataIndex 20.
			int dataIndex = originalLen-len+i;
			// With no x values, the point's position in the full series serves as its x.
			double x = xVals != null ? xVals[i] : dataIndex;
			xList.Add(ax.Convert(x));
			upperYList.Add(ay.Convert(upperYVals[i]));

			DataPoint dp = new DataPoint(index, dataIndex, x, upperYVals[i]);
			// The hit radius is half the stroke thickness, so it matches the drawn line's width.
			IHitArea hitArea = new CircleArea(new _Point(xList[i], upperYList[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);

			middleYList.Add(ay.Convert(middleYVals[i]));

			dp = new DataPoint(index, dataIndex, x, middleYVals[i]);
			hitArea = new CircleArea(new _Point(xList[i], middleYList[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);

			lowerYList.Add(ay.Convert(lowerYVals[i]));

			dp = new DataPoint(index, dataIndex, x, lowerYVals[i]);
			hitArea = new CircleArea(new _Point(xList[i], lowerYList[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);
		}

		HitTester.Add(new LinesArea(xList, upperYList), index);
		HitTester.Add(new LinesArea(xList, middleYList), index);
		HitTester.Add(new LinesArea(xList, lowerYList), index);
		engine.SetClipRect(GetClipRect(ax, ay));
		// here don't check length >= 2, if drops below two, no line will be drew
		engine.DrawLines(xList.ToArray(), upperYList.ToArray());
		engine.DrawLines(xList.ToArray(), middleYList.ToArray());
		engine.DrawLines(xList.ToArray(), lowerYList.ToArray());

		// Clears the clip so that later drawing by other plotters is not clipped to these axes.
		engine.SetClipRect(null);
	}
}
