/*
 * Renders a Heatmap on a C1FlexChart into a RecordingEngine and checks the cell rectangles, their
 * fills, the hit areas and the axis ranges. ValueScale turns each value directly into its fill, so
 * the Fill lines show which source cell landed in which rectangle. The tests cover a 2-D array, a
 * rotated chart and a DataTable. For the table, BindingX picks the columns by name; without it,
 * the double-typed columns are used.
 */
using System.Data;
using System.Linq;
using C1.Chart;
using C1.WPF.Chart;
using C1.WPF.Chart.Extended;
using Xunit;

public class HeatmapTests
{
    /// <summary>A colour scale whose colour is the value itself, so the fills show which cell went where.</summary>
    class ValueScale : IColorScale
    {
        public int Convert(double value) { return (int)value; }
        public IColorAxis Axis { get { return null; } }
    }

    /// <summary>
    /// Each call builds a new chart and returns the engine holding every call of that one render,
    /// including the clip set-up.
    /// </summary>
    static RecordingEngine Render(Heatmap map, double width, double height, out C1FlexChart chart, bool rotated = false)
    {
        chart = new C1FlexChart() { Width = width, Height = height, Rotated = rotated };
        chart.Series.Add(map);
        var engine = new RecordingEngine();
        chart.Render(engine);
        return engine;
    }

    [Fact]
    public void Render_DrawsEachCellOfAnArray_ColumnsAlongX_RowsAlongY()
    {
        var map = new Heatmap() { ColorScale = new ValueScale(), DataSource = new double[,] { { 1, 2, 3 }, { 4, 5, 6 } } };
        C1FlexChart chart;
        var engine = Render(map, 300, 200, out chart);

        // 3 columns and 2 rows, starting at -0.5 with step 1.
        Assert.Equal(new double[] { -0.5, 2.5 }, map.GetValues(0));
        Assert.Equal(new double[] { -0.5, 1.5 }, map.GetValues(1));
        Assert.Equal("Clip 0,0,299,200", engine.Calls[0]);
        var cells = engine.Calls.Where(c => c.StartsWith("Fill") || c.StartsWith("Rect")).ToArray();
        // Each column takes 100 of 300 px and each row 100 of 200 px. Array row 0 is drawn at the
        // bottom (y 100) because screen y grows downward. Each rectangle is 101 px wide and tall,
        // one more than the 100 px step.
        Assert.Equal(new[]
        {
            "Fill 1", "Rect 0,100,101,101", "Fill 2", "Rect 100,100,101,101", "Fill 3", "Rect 200,100,101,101",
            "Fill 4", "Rect 0,0,101,101", "Fill 5", "Rect 100,0,101,101", "Fill 6", "Rect 200,0,101,101",
        }, cells);
        Assert.Equal("Clip null", engine.Calls.Last());

        // Each cell is hit at its centre, indexed column-major.
        var hits = chart.HitTester.GetAreas(0).Select(a => (DataPoint)a.Tag).ToList();
        // PointIndex runs down the columns: the cell at (column, row) gets column × 2 + row, so
        // column 1, row 0 gets 2.
        Assert.Equal(new[] { 0, 2, 4, 1, 3, 5 }, hits.Select(p => p.PointIndex));
        Assert.Equal(new[] { "0,0", "1,0", "2,0", "0,1", "1,1", "2,1" }, hits.Select(p => p.X + "," + p.Y));
    }

    [Fact]
    public void Render_OnARotatedChart_DrawsColumnsUpTheVerticalAxisX_RowsAcross()
    {
        var map = new Heatmap() { ColorScale = new ValueScale(), DataSource = new double[,] { { 1, 2, 3 }, { 4, 5, 6 } } };
        C1FlexChart chart;
        var engine = Render(map, 200, 300, out chart, true);

        // On a rotated chart, column 0 sits at the bottom (y 200) and the columns go up, while the
        // rows move across x.
        Assert.Equal(new[]
        {
            "Fill 1", "Rect 0,200,101,101", "Fill 2", "Rect 0,100,101,101", "Fill 3", "Rect 0,0,101,101",
            "Fill 4", "Rect 100,200,101,101", "Fill 5", "Rect 100,100,101,101", "Fill 6", "Rect 100,0,101,101",
        }, engine.Calls.Where(c => c.StartsWith("Fill") || c.StartsWith("Rect")));
    }

    [Fact]
    public void Render_TakesTheColumnsOfATable_NamedByBindingX_OrElseItsDoubleColumns()
    {
        var table = new DataTable();
        table.Columns.Add("a", typeof(double));
        table.Columns.Add("name", typeof(string));
        table.Columns.Add("b", typeof(int));
        table.Columns.Add("c", typeof(double));
        table.Rows.Add(1.0, "x", 2, 3.0);
        table.Rows.Add(4.0, "y", 5, 6.0);

        // The name "missing" is skipped. Column b, an int column, is used because it is named, and
        // the columns come in the order listed.
        var map = new Heatmap() { ColorScale = new ValueScale(), DataSource = table, BindingX = "b,missing,a" };
        C1FlexChart chart;
        var engine = Render(map, 100, 100, out chart);
        Assert.Equal(new[] { "Fill 2", "Fill 1", "Fill 5", "Fill 4" }, engine.Calls.Where(c => c.StartsWith("Fill")));
        // Two columns give an X range from -0.5 to 1.5.
        Assert.Equal(new double[] { -0.5, 1.5 }, map.GetValues(0));

        map.BindingX = null;
        // Without BindingX only the double columns a and c are used; "name" and the int column b
        // are left out.
        engine = Render(map, 100, 100, out chart);
        Assert.Equal(new[] { "Fill 1", "Fill 3", "Fill 4", "Fill 6" }, engine.Calls.Where(c => c.StartsWith("Fill")));

        // A 1-D array gives no cells: nothing is drawn and GetValues returns null.
        map.DataSource = new[] { 1.0, 2.0 };
        engine = Render(map, 100, 100, out chart);
        Assert.DoesNotContain(engine.Calls, c => c.StartsWith("Rect"));
        Assert.Null(map.GetValues(0));
    }
}
