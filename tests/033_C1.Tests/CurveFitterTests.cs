/*
 * Checks that CurveFitter.Fit writes fitted coefficients into the array it is given and that
 * CurveFitter.Evaluate computes y at a given x from them for the same fit type. Each test builds y
 * from a known formula, so the fit must recover that formula's coefficients to nine places. The
 * longer Fit overload also fills the fitted values, the residuals, their sum and the standard
 * deviation. As these tests use it, its last two flags keep c[0] as a fixed offset or solve by
 * decomposition.
 */
using System;
using C1.WPF.C1Chart.Extended;
using Xunit;

public class CurveFitterTests
{
    [Fact]
    public void PolynomialFitFindsTheCoefficientsAndEvaluates()
    {
        // y = 1 + 2x + 3x^2
        double[] x = { -2, -1, 0, 1, 2, 3 };
        double[] y = new double[x.Length];
        for (int i = 0; i < x.Length; i++)
            y[i] = 1 + 2 * x[i] + 3 * x[i] * x[i];
        // There are three coefficients for a quadratic, and c[k] multiplies x to the power k, as
        // the assertions on c[0] to c[2] show.
        double[] c = new double[3];

        CurveFitter.Fit(x.Length, x, y, 3, c, FitType.Polynom, false);

        Assert.Equal(1, c[0], 9);
        Assert.Equal(2, c[1], 9);
        Assert.Equal(3, c[2], 9);
        // At x = 4 the polynomial gives 1 + 2*4 + 3*16 = 57.
        Assert.Equal(1 + 2 * 4 + 3 * 16, CurveFitter.Evaluate(FitType.Polynom, c, 4), 9);
    }

    [Fact]
    public void ExponentFitTransformsBackAndKeepsTheSignOfY()
    {
        // y = -2 e^(0.5x): all values negative, so the sign is put back on A
        double[] x = { 0, 1, 2, 3, 4 };
        double[] y = new double[x.Length];
        for (int i = 0; i < x.Length; i++)
            y[i] = -2 * Math.Exp(0.5 * x[i]);
        double[] c = new double[2];

        CurveFitter.Fit(x.Length, x, y, 5, c, FitType.Exponent, false);

        // The factor comes back as -2 rather than 2, and the rate comes back as 0.5.
        Assert.Equal(-2, c[0], 9);
        Assert.Equal(0.5, c[1], 9);
        // At x = 5 the fit evaluates to -2 e^2.5, about -24.37.
        Assert.Equal(-2 * Math.Exp(2.5), CurveFitter.Evaluate(FitType.Exponent, c, 5), 9);
    }

    [Fact]
    public void LogarithmicFitRecoversTheFactorInsideTheLog()
    {
        // y = 3 log(2x), fitted as y = 3 log x + 3 log 2
        double[] x = { 1, 2, 4, 8 };
        double[] y = new double[x.Length];
        for (int i = 0; i < x.Length; i++)
            y[i] = 3 * Math.Log(2 * x[i]);
        double[] c = new double[2];

        CurveFitter.Fit(x.Length, x, y, 2, c, FitType.Logarithmic, false);

        // Expanded, 3 log(2x) is 3 log x + 3 log 2, about 3 log x + 2.079, yet c[1] holds the
        // factor 2 inside the logarithm and not that constant.
        Assert.Equal(3, c[0], 9);
        Assert.Equal(2, c[1], 9);
    }

    [Fact]
    public void FourierFitUsesCosineAndSineColumnsInTurn()
    {
        // y = 1 + 2 cos x + 0.5 sin x - cos 2x
        double[] x = new double[12];
        double[] y = new double[12];
        for (int i = 0; i < 12; i++)
        {
            // Twelve samples at 0, 0.5, ... 5.5 give three times as many points as terms.
            x[i] = i * 0.5;
            y[i] = 1 + 2 * Math.Cos(x[i]) + 0.5 * Math.Sin(x[i]) - Math.Cos(2 * x[i]);
        }
        double[] c = new double[4];

        CurveFitter.Fit(x.Length, x, y, 4, c, FitType.Fourier, false);

        // The coefficients come out in the order constant, cos x, sin x, cos 2x, so the columns
        // alternate cosine and sine with rising frequency.
        Assert.Equal(new[] { 1, 2, 0.5, -1 }, Array.ConvertAll(c, v => Math.Round(v, 9)));
        Assert.Equal(y[5], CurveFitter.Evaluate(FitType.Fourier, c, x[5]), 9);
    }

    [Fact]
    public void PolynomialFitWithAFixedOffsetFitsTheRestToYMinusTheOffset()
    {
        // y = 5 + 2x + 3x^2 with the offset 5 given in c[0]
        double[] x = { -2, -1, 0, 1, 2, 3 };
        double[] y = new double[x.Length];
        for (int i = 0; i < x.Length; i++)
            y[i] = 5 + 2 * x[i] + 3 * x[i] * x[i];
        // c[0] carries the offset 5 into the fit, and only c[1] and c[2] start at zero.
        double[] c = { 5, 0, 0 };
        double[] yc = new double[6], residuals = new double[6];
        double stdDev = 0, residualSum = 0;

        CurveFitter.Fit(6, x, y, 3, c, FitType.Polynom, yc, residuals, ref stdDev, ref residualSum, true, false);

        // The offset stays as given and the remaining terms are fitted to y - 5, which recovers 2
        // and 3 exactly, so the residual sum is zero.
        Assert.Equal(new double[] { 5, 2, 3 }, Array.ConvertAll(c, v => Math.Round(v, 9)));
        Assert.Equal(y[4], yc[4], 9);
        Assert.Equal(0, residualSum, 9);
    }

    [Fact]
    public void DecompositionAndNormalEquationsGiveTheSameFit()
    {
        double[] x = { 0, 1, 2, 3, 4, 5 };
        double[] y = { 1.1, 2.9, 5.2, 6.8, 9.1, 11.0 };
        double[] normal = new double[2], decomposed = new double[2];
        double[] yc = new double[6], residuals = new double[6];
        double stdDev = 0, residualSum = 0;

        // Both calls fit a line to the same six points, once with the short overload and once with
        // the decomposition flag set.
        CurveFitter.Fit(6, x, y, 2, normal, FitType.Polynom, false);
        CurveFitter.Fit(6, x, y, 2, decomposed, FitType.Polynom, yc, residuals, ref stdDev, ref residualSum, false, true);

        Assert.Equal(normal[0], decomposed[0], 9);
        Assert.Equal(normal[1], decomposed[1], 9);
        // residuals are against y, and the deviation divides by points - terms
        Assert.Equal(y[3] - yc[3], residuals[3], 12);
        Assert.Equal(Math.Sqrt(residualSum / 4), stdDev, 12);
    }

    [Fact]
    public void IncompatibleDataIsRejected()
    {
        double[] c = new double[3];
        // the logarithm needs positive x for a power fit
        var e = Assert.Throws<Exception>(() => CurveFitter.Fit(3, new double[] { 0, 1, 2 }, new double[] { 1, 2, 3 }, 2, c, FitType.Power, false));
        Assert.Contains("x values should be positive", e.Message);
        // an exponent fit needs all y of one sign
        e = Assert.Throws<Exception>(() => CurveFitter.Fit(3, new double[] { 0, 1, 2 }, new double[] { 1, -2, 3 }, 2, c, FitType.Exponent, false));
        Assert.Contains("same sign", e.Message);
        // more coefficients than points
        e = Assert.Throws<Exception>(() => CurveFitter.Fit(2, new double[] { 0, 1 }, new double[] { 1, 2 }, 3, c, FitType.Polynom, false));
        Assert.Contains("less than number of terms", e.Message);
        // one x only: the normal equations are singular
        e = Assert.Throws<Exception>(() => CurveFitter.Fit(3, new double[] { 2, 2, 2 }, new double[] { 1, 2, 3 }, 2, c, FitType.Polynom, false));
        Assert.Contains("No solution", e.Message);
    }
}
