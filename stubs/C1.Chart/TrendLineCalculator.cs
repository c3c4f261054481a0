// Stand-in for the chart core's trend-line calculator (C1.Chart): holds the fit settings that a trend-line series
// hands to the chart, and the coefficients of the last fit the chart computed (none until the chart draws it).
namespace C1.Chart
{
    /// <summary>
    /// Settings and result of a trend-line fit.
    /// </summary>
    public class TrendLineCalculator
    {
        /// <summary>Gets or sets the fit type.</summary>
        public FitType FitType { get; set; } = FitType.Linear;
        /// <summary>Gets or sets the order of a polynomial fit.</summary>
        public int Order { get; set; } = 2;
        /// <summary>Gets or sets the number of sample points.</summary>
        public int SampleCount { get; set; } = 150;
        /// <summary>Gets or sets the smallest x value to fit (NaN: no limit).</summary>
        public double MinX { get; set; } = double.NaN;
        /// <summary>Gets or sets the largest x value to fit (NaN: no limit).</summary>
        public double MaxX { get; set; } = double.NaN;
        /// <summary>Gets the coefficients of the last fit.</summary>
        public double[] Coeffs { get; internal set; } = new double[0];
    }
}
