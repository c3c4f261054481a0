/*
 * Checks the colour scales that map a value to a packed ARGB int. The gradient scale interpolates
 * between evenly spaced stops over Min to Max. The discrete scale takes the first interval whose
 * range holds the value. Both give 0, which is transparent, for values out of range and for NaN.
 * Further tests check that a Heatmap offers one legend item per gradient stop, and how ArgbColor
 * interpolates each channel.
 */
using System.Collections.Generic;
using C1.Chart;
using C1.WPF.Chart.Extended;
using Xunit;

public class ColorScaleTests
{
    // The part's own GradientColorScale and DiscreteColorScale hold WPF colours, which do not load here,
    // so these subclasses hand the bases packed colours directly.
    class Gradient : GradientColorScaleBase
    {
        public IList<int> Colors;
        protected internal override IList<int> GetColors() { return Colors; }
    }

    class Discrete : DiscreteColorScaleBase
    {
        class Interval : IInterval
        {
            public double Min { get; set; }
            public double Max { get; set; }
            public int Color { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// The two intervals overlap from 5 to 10, so their order decides which colour wins there.
        /// </summary>
        protected override IList<IInterval> GetIntervals()
        {
            return new List<IInterval>()
            {
                new Interval() { Min = 0, Max = 10, Color = 1, Name = "low" },
                new Interval() { Min = 5, Max = 20, Color = 2, Name = "high" },
            };
        }
    }

    const int Red = unchecked((int)0xFFFF0000);
    const int Blue = unchecked((int)0xFF0000FF);

    [Fact]
    public void Gradient_InterpolatesBetweenStops_AndGivesTransparentOutsideTheRange()
    {
        IColorScale scale = new Gradient() { Colors = new[] { Red, Blue }, Min = 0, Max = 10 };

        Assert.Equal(Red, scale.Convert(0));
        // 5 is halfway between the stops, so each channel moves half of 255 and is truncated to
        // 127 (0x7F).
        Assert.Equal(unchecked((int)0xFF7F007F), scale.Convert(5));
        // 2.5 is a quarter of the way: 255 × 0.75 = 191.25 gives 0xBF, and 255 × 0.25 = 63.75
        // gives 0x3F.
        Assert.Equal(unchecked((int)0xFFBF003F), scale.Convert(2.5));
        Assert.Equal(Blue, scale.Convert(10));
        // Values past Max are not clamped to Blue: 10.5 gives transparent.
        Assert.Equal(0, scale.Convert(10.5));
        Assert.Equal(0, scale.Convert(-1));
        Assert.Equal(0, scale.Convert(double.NaN));
    }

    [Fact]
    public void Gradient_GivesTheHeatmapLegendTheValueOfEachStop()
    {
        var map = new Heatmap() { ColorScale = new Gradient() { Colors = new[] { Red, Blue, Red }, Min = 0, Max = 10 } };
        ISeries series = map;

        Assert.Equal(3, series.GetLegendItemLength());
        // Three stops sit evenly from Min to Max at 0, 5 and 10, and the middle stop's fill is
        // Blue.
        Assert.Equal(new[] { "0", "5", "10" }, new[] { series.GetLegendItemName(0), series.GetLegendItemName(1), series.GetLegendItemName(2) });
        Assert.Equal(Blue, series.GetLegendItemStyle(1).Fill);
        Assert.Null(series.GetLegendItemName(3));
    }

    [Fact]
    public void Discrete_GivesTheColourOfTheFirstIntervalHoldingTheValue_ElseTransparent()
    {
        IColorScale scale = new Discrete();

        // 0 gives the first interval, so Min is inclusive there. 7 falls in both intervals and
        // takes "low", the first one. 10.5 lies only in "high".
        Assert.Equal(1, scale.Convert(0));
        Assert.Equal(1, scale.Convert(7));
        Assert.Equal(2, scale.Convert(10.5));
        Assert.Equal(0, scale.Convert(21));
        Assert.Equal(0, scale.Convert(double.NaN));
    }

    [Fact]
    public void ArgbColor_InterpolatesEachChannel_TruncatingTowardZero_AndPacksAlphaInTheTopByte()
    {
        var from = new ArgbColor(unchecked((int)0xFF000000));
        var to = new ArgbColor(unchecked((int)0x80FF4020));

        // Alpha goes from 255 to 128, and halfway is 191.5, truncated to 191. Red goes from 0 to
        // 255, and 127.5 becomes 127.
        var mid = ArgbColor.Interpolate(from, to, 0.5);

        Assert.Equal(191, mid.A);
        Assert.Equal(127, mid.R);
        Assert.Equal(32, mid.G);
        Assert.Equal(16, mid.B);
        Assert.Equal(unchecked((int)0xBF7F2010), mid.ToInt());
    }
}
