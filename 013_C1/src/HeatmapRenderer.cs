/*
 * Draws a heat map: a matrix of values with one colored rectangle per cell. Cells are placed on
 * the chart axes by StartX/StepX and StartY/StepY and colored by the series' color scale. The
 * Heatmap series forwards rendering, axis ranges, item lookup, legend entries and extra axes here.
 * Every read of Data rebuilds the matrix from the current data source. Cells are numbered
 * column-major: the hit-test index j * rows + i is the same one GetItem decodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using C1.Chart;

internal class HeatmapRenderer
{
    IHeatmap heatmap;
    public HeatmapRenderer(IHeatmap heatmap)
    {
        this.heatmap = heatmap;
    }

    private double[,] Data
    {
        get
        {
            var source = heatmap.DataSource;
            // A DataTable becomes a rows-by-columns matrix, with one matrix row per table row.
            if (source is DataTable table)
            {
                string[] columnNames = null;
                // BindingX lists the columns as comma-separated names, and names the table lacks
                // are skipped. Without it, every column typed double is used, in table order.
                if (!string.IsNullOrEmpty(heatmap.BindingX))
                {
                    columnNames = heatmap.BindingX.Split(new char[] { ',' });
                }

                List<DataColumn> columns = new List<DataColumn>();
                if (columnNames != null)
                {
                    foreach (string name in columnNames)
                    {
                        if (table.Columns.Contains(name))
                        {
                            columns.Add(table.Columns[name]);
                        }
                    }
                }
                else
                {
                    foreach (DataColumn dataColumn in table.Columns)
                    {
                        if (dataColumn.DataType == typeof(double))
                        {
                            columns.Add(dataColumn);
                        }
                    }
                }

                double[,] values = new double[table.Rows.Count, columns.Count];
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    for (int j = 0; j < columns.Count; j++)
                    {
                        values[i, j] = DataUtils.ToDouble(table.Rows[i][columns[j]]);
                    }
                }

                return values;
            }

            // Any other source yields null unless it already is a double[,].
            return source as double[,];
        }
    }

    private IChart Chart
    {
        get { return ((ISeries)heatmap).Chart; }
    }

    private ILegendItemProvider LegendItemProvider
    {
        get {
            if (heatmap == null)
            {
                return null;
            }
            return heatmap.ColorScale as ILegendItemProvider;
        }
    }

    public void Render(IRenderEngine engine)
    {
        var data = Data;
        if (data != null)
        {
            int rows = data.GetLength(0);

            int columns = data.GetLength(1);
            int seriesIndex = Chart.Series.IndexOf(heatmap);
            bool isRotated = Chart.IsRotated();
            double startX = heatmap.StartX;
            double startY = heatmap.StartY;
            double stepX = heatmap.StepX;
            double stepY = heatmap.StepY;
            var scale = heatmap.ColorScale;
            
            var rc = Chart.GetPlotRect();
            rc.Width--;
            // Clipping keeps cells that extend past the axis range inside the plot.
            engine.SetClipRect(rc);
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                {
                    // Columns run along AxisX and rows along AxisY, as GetValues sizes them. A
                    // rotated chart draws AxisX vertically, so its pixels give the cell's top and bottom.
                    double x = j * stepX + startX;
                    // With the default StartX of -0.5 and StepX of 1, column 0 spans -0.5 to 0.5,
                    // centered on 0.
                    double y = i * stepY + startY;

                    var left = Chart.AxisX.Convert(x);
                    var top = Chart.AxisY.Convert(y);
                    var right = Chart.AxisX.Convert(x + stepX);
                    var bottom = Chart.AxisY.Convert(y + stepY);
                    if (isRotated)
                        (left, top, right, bottom) = (top, left, bottom, right);
                    // Without a scale the fill is left unchanged, so cells keep whatever fill the
                    // engine last had.
                    if (scale != null)
                    {
                        engine.SetFill(scale.Convert(data[i, j]));
                    }
                    engine.SetStroke(null);

                    // Min and Abs normalize the rectangle when an axis runs backwards, and each
                    // cell grows one pixel into its neighbour. The cell is then registered for hit
                    // testing at its center value.
                    var r = new _Rect(Math.Min(left, right), Math.Min(top, bottom), Math.Abs(right - left) + 1, Math.Abs(bottom - top) + 1);
                    engine.DrawRect(r.Left, r.Top, r.Width, r.Height);
                    (Chart as IHitTester).Add(r, seriesIndex, j * rows + i, x + 0.5 * stepX, y + 0.5 * stepY);
                }
            }
            engine.SetClipRect(null);
        }
    }

    public double[] GetValues(int dim)
    {
        var values = Data;
        if (values != null)
        {
            if (dim == 0)
            {
                // The X range covers all columns: 4 columns with the defaults give -0.5 to 3.5.
                // Any dim other than 0 or 1 returns null.
                return new double[] { heatmap.StartX, values.GetLength(1) * heatmap.StepX + heatmap.StartX };
            }
            if (dim == 1)
            {
                return new double[] { heatmap.StartY, values.GetLength(0) * heatmap.StepY + heatmap.StartY };
            }
        }
        return null;
    }

    public object GetItem(int i)
    {
        var data = Data;
        if (data != null)
        {
            int rows = data.GetLength(0);
            int columns = data.GetLength(1);
            if (i >= 0 && i < rows * columns)
            {
                // Decodes the column-major index used in hit testing: with 3 rows, index 7 is
                // column 2, row 1.
                int c = i / rows, r = i % rows;
                return data[r, c];
            }
        }
        return null;
    }

    public int GetLegendItemCount()
    {
        // A scale that doesn't implement the interface contributes no legend entries.
        if (LegendItemProvider == null)
            return 0;
        return LegendItemProvider.GetItemsCount();
    }

    public string GetLegendItemName(int index)
    {
        if (LegendItemProvider == null)
            return null;
        return LegendItemProvider.GetItemName(index);
    }

    public _Style GetLegendItemStyle(int index)
    {
        if (LegendItemProvider == null)
            return null;
        return LegendItemProvider.GetItemStyle(index);
    }

    public List<IAxis> GetAxes()
    {
        // For a GradientColorScale, reading Axis also binds the axis to the scale and sets its
        // limits to the scale's Min and Max. The axis is given this chart before it is returned.
        var axis = heatmap.ColorScale != null ? heatmap.ColorScale.Axis : null;
        if (axis != null)
        {
            ((IAxis)axis).Chart = Chart;
            return new List<IAxis>() { axis };
        }
        return null;
    }
}
