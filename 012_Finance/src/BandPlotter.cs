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
		BandSeries s = ser as BandSeries;
		int index = Chart.Series.IndexOf(ser);

		IAxis ax = ser.AxisX ?? Chart.AxisX;
		IAxis ay = ser.AxisY ?? Chart.AxisY;

		double[] yVals1 = s.UpperYVals;
		double[] yVals2 = s.MiddleYVals;
		double[] yVals3 = s.LowerYVals;
		double[] xVals = s.XVals;

		// calculate the number of points
		int len = (int)MathUtils.Min(yVals1.Length, yVals2.Length, yVals3.Length);
		if (xVals != null)
			len = Math.Min(len, xVals.Length);

		// If any array is empty, nothing is drawn or registered for hit testing.
		if (len <= 0) 
			return;

		_Style style = GetStyle(ser);

		object strokeColor = (style != null && style.Stroke != null) ? style.Stroke : ((IPalette)Chart).GetColor(index);
		double markerSize = 2;
		double thickness = (style != null) ? style.StrokeThickness : markerSize;
		// draw line
		engine.SetStroke(strokeColor);
		engine.SetStrokeThickness(thickness);

		List<double> xList = new List<double>();
		List<double> yList1 = new List<double>();
		List<double> yList2 = new List<double>();
		List<double> yList3 = new List<double>();
		int originalLen = ((IIndicatorSeries)s).OriginalLength;

		for (int i = 0; i < len; i++)
		{
			// The computed values cover only the last len points of the source data, so they are
			// offset to the original indices. For example, with OriginalLength 100 and len 80, i =
			// 0 maps to data index 20.
			int dataIndex = originalLen-len+i;
			double x = xVals != null ? xVals[i] : dataIndex;
			xList.Add(ax.Convert(x));
			yList1.Add(ay.Convert(yVals1[i]));

			DataPoint dp = new DataPoint(index, dataIndex, x, yVals1[i]);
			// The hit radius is half the stroke thickness, so each point's hit circle is as wide
			// as the drawn line.
			IHitArea hitArea = new CircleArea(new _Point(xList[i], yList1[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);

			yList2.Add(ay.Convert(yVals2[i]));

			dp = new DataPoint(index, dataIndex, x, yVals2[i]);
			hitArea = new CircleArea(new _Point(xList[i], yList2[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);

			yList3.Add(ay.Convert(yVals3[i]));

			dp = new DataPoint(index, dataIndex, x, yVals3[i]);
			hitArea = new CircleArea(new _Point(xList[i], yList3[i]), 0.5 * thickness);
			hitArea.Tag = dp;
			HitTester.Add(hitArea, index);
		}

		HitTester.Add(new LinesArea(xList, yList1), index);
		HitTester.Add(new LinesArea(xList, yList2), index);
		HitTester.Add(new LinesArea(xList, yList3), index);
		engine.SetClipRect(GetClipRect(ax, ay));
		// here don't check length >= 2, if drops below two, no line will be drew
		engine.DrawLines(xList.ToArray(), yList1.ToArray());
		engine.DrawLines(xList.ToArray(), yList2.ToArray());
		engine.DrawLines(xList.ToArray(), yList3.ToArray());

		// Reset the clip so that later drawing is not confined to this plot area.
		engine.SetClipRect(null);
	}
}
