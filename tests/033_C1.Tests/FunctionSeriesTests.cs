using System;
using C1.WPF.C1Chart;
using C1.WPF.C1Chart.Extended;
using Xunit;

public class FunctionSeriesTests
{
    // The values as the chart reads them: row 0 holds y, row 1 holds x.
    static double[,] Values(DataSeries series)
    {
        return ((IDataSeriesInfo)series).GetValues();
    }

    [Fact]
    public void YFunctionSeriesSamplesTheFunctionOverItsRange()
    {
        var series = new YFunctionSeries { SampleCount = 5, Min = -1 };
        series.Function = x => x * x;

        double[,] v = Values(series);
        Assert.Equal(new[] { -1, -0.5, 0, 0.5, 1 }, new[] { v[1, 0], v[1, 1], v[1, 2], v[1, 3], v[1, 4] });
        Assert.Equal(new[] { 1, 0.25, 0, 0.25, 1 }, new[] { v[0, 0], v[0, 1], v[0, 2], v[0, 3], v[0, 4] });
    }

    [Fact]
    public void AFailingSampleStopsTheCalculation()
    {
        int calls = 0;
        var series = new YFunctionSeries { SampleCount = 5, Min = 0, Max = 4 };
        series.Function = x =>
        {
            calls++;
            if (x == 2)
                throw new InvalidOperationException("no value at 2");
            return x == 1 ? double.PositiveInfinity : x;
        };

        double[,] v = Values(series);
        // an infinite sample becomes NaN; from the failing sample on, nothing more is calculated
        Assert.Equal(new[] { 0, double.NaN, double.NaN, double.NaN, double.NaN }, new[] { v[0, 0], v[0, 1], v[0, 2], v[0, 3], v[0, 4] });
        Assert.Equal(3, calls);
#pragma warning disable CS0618
        Assert.Equal("no value at 2", series.FunctionCodeError);
#pragma warning restore CS0618

        // with ThrowException the error reaches the caller
        series.ThrowException = true;
        Assert.Throws<InvalidOperationException>(() => series.Function = x => x == 2 ? throw new InvalidOperationException() : x);
    }

    [Fact]
    public void ParametricSeriesEndsExactlyAtMaxAndFailsPerCoordinate()
    {
        var series = new ParametricFunctionSeries { SampleCount = 4, Min = 0, Max = 0.3 };
        series.XFunction = t => t;
        series.YFunction = t => { throw new ArgumentException("y fails"); };

        double[,] v = Values(series);
        Assert.Equal(0.3, v[1, 3]);
        Assert.Equal(0.1, v[1, 1], 12);
        // Y failed from the first sample, X went on
        Assert.True(double.IsNaN(v[0, 0]) && double.IsNaN(v[0, 3]));
    }
}
