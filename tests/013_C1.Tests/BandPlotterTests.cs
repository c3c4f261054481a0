/*
 * Checks BandPlotter.PlotSeries against a RecordingEngine. PlotSeries sets the stroke and
 * thickness, clips to the plot area, draws the upper, middle and lower lines in that order, then
 * removes the clip. It also registers a circle hit area for each point and a lines area for each
 * band. Chart renders the series once to fix the axes and the plot area, then clears the recorded
 * calls, so that only the calls from PlotSeries are checked.
 */
using System.Linq;
using C1.Chart;
using C1.WPF.Chart;
using Xunit;

public class BandPlotterTests
{
    static C1FlexChart Chart(BandSeries s, RecordingEngine engine)
    {
        // The chart sets the axes' ranges from the series and lays out a 100 x 100 plot area.
        var chart = new C1FlexChart() { Width = 100, Height = 100 };
        chart.Series.Add(s);
        chart.Render(engine);
        engine.Calls.Clear();
        return chart;
    }

    [Fact]
    public void PlotSeries_DrawsUpperMiddleLowerLines_AndRegistersEachPointAtItsDataIndex()
    {
        var s = new BandSeries()
        {
            XVals = new double[] { 0, 1, 2 },
            UpperYVals = new double[] { 8, 9, 10 },
            MiddleYVals = new double[] { 4, 5, 6 },
            LowerYVals = new double[] { 0, 1, 2 },
            OriginalLength = 5,
            Style = new _Style() { Stroke = 42, StrokeThickness = 3 },
        };
        var engine = new RecordingEngine();
        var chart = Chart(s, engine);

        new BandPlotter(chart, new DataInfo()).PlotSeries(engine, s);

        // x from 0 to 2 spans 100 px, and y from 0 to 10 spans 100 px with y pointing down, so x=1
        // gives 50, y=8 gives 20 and y=0 gives 100.
        Assert.Equal(new[]
        {
            "Stroke 42", "Thickness 3", "Clip 0,0,100,100",
            "Lines 0:20 50:10 100:0",
            "Lines 0:60 50:50 100:40",
            "Lines 0:100 50:90 100:80",
            "Clip null",
        }, engine.Calls);

        var areas = chart.HitTester.GetAreas(0);
        var points = areas.OfType<CircleArea>().ToList();
        // Three bands times three points give nine circle areas.
        Assert.Equal(9, points.Count);
        Assert.Equal(3, areas.OfType<LinesArea>().Count());
        // The three computed points are the last three of the five source points.
        Assert.Equal(new[] { 2, 2, 2, 3, 3, 3, 4, 4, 4 }, points.Select(p => ((DataPoint)p.Tag).PointIndex));
        Assert.Equal(new double[] { 8, 4, 0 }, points.Take(3).Select(p => ((DataPoint)p.Tag).Y));
        Assert.All(points, p => Assert.Equal(1.5, p.Radius));
    }

    [Fact]
    public void PlotSeries_StopsAtTheShortestBand_UsesThePaletteWithoutStyle_AndDrawsNothingWhenABandIsEmpty()
    {
        var s = new BandSeries()
        {
            XVals = new double[] { 0, 1, 2 },
            UpperYVals = new double[] { 8, 9, 10 },
            MiddleYVals = new double[] { 4, 5 },
            LowerYVals = new double[] { 0, 1, 2 },
            OriginalLength = 3,
        };
        var engine = new RecordingEngine();
        var chart = Chart(s, engine);

        new BandPlotter(chart, new DataInfo()).PlotSeries(engine, s);

        // Without a Style, the stroke is the palette's first colour and the thickness falls back
        // to 2.
        Assert.Equal("Stroke " + ((IPalette)chart).GetColor(0), engine.Calls[0]);
        Assert.Equal("Thickness 2", engine.Calls[1]);
        // Each line has exactly two points, because the middle band holds only two values and all
        // three bands are cut to that length.
        Assert.Equal(3, engine.Calls.Count(c => c.StartsWith("Lines ") && c.Split(' ').Length == 3));
        // The index offset is OriginalLength minus the number of points drawn: 5 − 3 = 2 in the
        // first test, and 3 − 2 = 1 here.
        Assert.Equal(new[] { 1, 2 }, chart.HitTester.GetAreas(0).OfType<CircleArea>().Select(p => ((DataPoint)p.Tag).PointIndex).Distinct());

        s.LowerYVals = new double[0];
        engine.Calls.Clear();
        new BandPlotter(chart, new DataInfo()).PlotSeries(engine, s);
        // With an empty lower band nothing is recorded, not even the stroke set-up.
        Assert.Empty(engine.Calls);
    }
}
