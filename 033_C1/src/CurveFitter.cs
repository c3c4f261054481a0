using System;
using C1.WPF.C1Chart.Extended;

/// <summary>
/// Least-squares fitting by linear design matrices. Power, exponential and logarithmic fits are
/// log-transformed into straight-line fits first, and their coefficients are transformed back at
/// the end.
/// </summary>
internal class CurveFitter
{
    #region Fitting a given set of points to a straight line

    /// <summary>
    /// Function for calculating a matrix with rows (1 x (x x^2 x^3 ...)). It is 
    /// used for calculating polinomial and linear fits.
    /// </summary>
    private static void polynomialFitCreateCoefficients(int points, int degree, double[] x, double[,] matrix, bool includeFirstConstTerm)
    {
        for (int p = 0; p < points; p++)
        {
            // Constant term
            if (includeFirstConstTerm)
            {
                // With includeFirstConstTerm, the constant column is left out, and column 0 holds
                // x instead of 1, because the offset is supplied by the caller rather than fitted.
                matrix[p, 0] = x[p];

                if (degree > 1)
                {
                    matrix[p, 1] = x[p] * x[p];
                }
            }
            else
            {
                matrix[p, 0] = 1.0;

                // Linear term
                if (degree > 1)
                {
                    matrix[p, 1] = x[p];
                }
            }

            // Quadratic or higher order terms
            for (int d = 2; d < degree; d++)
            {
                // Each column is x times the one before it. Example: x = 2 without the constant
                // column gives the row 1, 2, 4, 8.
                matrix[p, d] = x[p] * matrix[p, d - 1];
            }
        }
    }

    /// <summary>
    /// Creates the matrix used to calculate a Fourier Series
    /// </summary>
    private static void fourierFitCreateCoefficients(int points, int degree, double[] x, double[,] matrix)
    {
        // Just calculate all the coefficients in the series
        for (int p = 0; p < points; p++)
        {
            // Constant term is 1
            matrix[p, 0] = 1.0;

            // Higher order terms are alternating series of cos(n x) and sin(n x).
            // First few cases are special, so we can calculate other cases without 'if' statements.
            if (degree > 1)
            {
                matrix[p, 1] = Math.Cos(x[p]);
            }

            if (degree > 2)
            {
                matrix[p, 2] = Math.Sin(x[p]);
            }

            // 3rd order and higher cases...
            for (int d = 3; d < degree; d++)
            {
                // Column d uses frequency (d+1)/2, so the columns run 1, cos x, sin x, cos 2x, sin
                // 2x, and so on. Evaluate must follow the same order.
                int halfd = (d + 1) / 2;
                if (d % 2 == 1)
                {
                    matrix[p, d] = Math.Cos(halfd * x[p]);
                }
                else
                {
                    matrix[p, d] = Math.Sin(halfd * x[p]);
                }
            }
        }
    }

    /// <summary>
    /// Transforms data for power fitting from y = A*x^B to the linear form log y = log A + B*log x.
    /// </summary>
    /// <remarks>
    /// The xi, yi data values are transformed in to log xi = Ui, log yi = Vi. Returns the signof the yi values, since all
    /// data values must have the same sign.
    /// </remarks>
    private static double powerFitTransformData(
             int points,
             double[] x, double[] y,
             double[] u, double[] v)
    {
        // The sign of the first y decides the sign of all y values. Every y must share it, because
        // the logarithm needs positive input.
        double sign = (y[0] < 0.0) ? -1.0 : 1.0;

        for (int p = 0; p < points; p++)
        {
            // Zero or negative x is rejected because log x is undefined there.
            if (x[p] <= 0.0)
            {
                throw new Exception("Incompatible data: x values should be positive.");
            }

            double W = sign * y[p];

            if (W <= 0.0)
            {
                throw new Exception("Incompatible data: y values must all have the same sign.");
            }

            u[p] = Math.Log(x[p]);
            v[p] = Math.Log(W);
        }

        return sign;
    }

    /// <summary>
    /// Creates a matrix with rows (1 x) for the straight-line equation y = B + A*x.
    /// </summary>
    private static void linearFitCreateCoefficients(int points, double[] x, double[,] matrix)
    {
        for (int p = 0; p < points; p++)
        {
            // Constant term
            matrix[p, 0] = 1.0;

            // Linear term
            matrix[p, 1] = x[p];
        }
    }


    /// <summary>
    /// Transforms data for exponential fitting from y = A*e^Bx to linear form log y = log A + B*x.
    /// <remarks>
    /// The xi, yi data values are transformed by xi = xi, log yi = Ei. Returns the signof the yi values, since all
    /// data values must have the same sign.
    /// </remarks>
    /// </summary>
    private static double expoFitTransformData(
             int points,
             double[] x, double[] y,
             double[] xC, double[] wC)
    {
        double sign;

        for (int p = 0; p < points; p++)
        {
            xC[p] = x[p];
        }

        sign = (y[0] < 0.0) ? -1.0 : 1.0;

        for (int p = 0; p < points; p++)
        {
            double W = sign * y[p];

            if (W <= 0.0)
            {
                throw new Exception("Incompatible data: for expo fit all Y values must have the same sign");
            }

            wC[p] = Math.Log(W);
        }

        return sign;
    }

    /// <summary>
    /// Creates a matrix with rows (1 x) for the exponential parameter difference equation.
    /// </summary>
    private static void expoFitCreateCoefficients(int points, double[] t, double[,] tCalc)
    {
        for (int p = 0; p < points; p++)
        {
            tCalc[p, 0] = 1.0;
            tCalc[p, 1] = t[p];
        }
    }


    /// <summary>
    /// Transforms data for logarithmic fitting from y = A*log(B*x) to linear form y = A*log x + A*log B.
    /// </summary>
    /// <remarks>
    /// The xi, yi data values are transformed by log xi = Wi, yi = yi. Returns the sign of the xi values, since all
    /// x values must have the same sign.
    /// </remarks>
    private static double logFitTransformData(
             int points,
             double[] x, double[] y,
             double[] wC, double[] xC)
    {
        double sign;

        for (int p = 0; p < points; p++)
        {
            xC[p] = y[p];
        }

        // Here it is the sign of x that must be uniform, because the logarithm is taken of x, not
        // y.
        sign = (x[0] < 0.0) ? -1.0 : 1.0;

        for (int p = 0; p < points; p++)
        {
            double W = sign * x[p];

            if (W <= 0.0)
            {
                // The check is on x values, although the message mentions Y.
                throw new Exception("Incompatible data: for log fit all Y values must have the same sign");
            }

            wC[p] = Math.Log(W);
        }

        return sign;
    }

    /// <summary>
    /// Creates a matrix with rows (x 1) for the logarithmic equation.
    /// </summary>
    private static void logFitCreateCoefficients(int points, double[] t, double[,] tCalc)
    {
        for (int p = 0; p < points; p++)
        {
            // Column order (log x, 1) means coefficient 0 is A and coefficient 1 is A*log B. Fit
            // relies on this when it recovers B.
            tCalc[p, 0] = t[p];
            tCalc[p, 1] = 1.0;
        }
    }

    /// <summary>
    /// Constructs the normal equation n.
    /// </summary>
    /// <remarks>
    /// An array tCalc is input which contains the coefficients for evaluating the series. For example, tCalc might contain
    /// the i-th row written as (1 x x^2) for a quadratic evaluation.
    /// </remarks>
    private static void fitCreateNormalEquations(int points, int terms, double[] w, double[,] tCalc, double[,] normEqn)
    {
        // i indexes rows of normEqn, j indexes rows.
        // p indexes rows of tCalc along points.
        for (int i = 0; i < terms; i++)
        {
            // Do the right hand side constant vector (b) first
            double sum = 0.0;

            for (int p = 0; p < points; p++)
            {
                sum += (w[p] * tCalc[p, i]);
            }

            // The last column holds the right-hand side, so the matrix can be passed straight to
            // Gaussian elimination as an augmented matrix.
            normEqn[i, terms] = sum;

            for (int j = i; j < terms; j++)
            {
                sum = 0.0;

                for (int p = 0; p < points; p++)
                {
                    sum += (tCalc[p, j] * tCalc[p, i]);
                }

                // Note the symmetry here.
                normEqn[j, i] = sum;
                // Transpose(tCalc)*tCalc is symmetric, so each entry is computed once and written
                // to both triangles.
                normEqn[i, j] = sum;
            }
        }
    }

    /// <summary>
    /// Builds the normal equations (n x n+1) and solves them for a(1), a(2), ... a(n).
    /// Throws an exception if there is no solution.
    /// </summary>
    private static void fitSolveNormalEquations(int points, int terms, double[,] tCalc, double[] w, double[] solution)
    {
        double[,] normEqn = new double[terms, terms + 1];

        // Create the normal equations.   N = Transpose(tCalc)*tCalc
        fitCreateNormalEquations(points, terms, w, tCalc, normEqn);

        // Solve the normal equations using Gaussian elimination.
        if (!fitGaussianElimination(normEqn, solution, 0.0))
        {
            throw new Exception("Incompatible data: No solution");
        }
    }

    /// <summary>
    /// Performs Gaussian Elimination on the matrix a (n x n+1) in order to find x for the
    /// equations a x = b. The result is x. Returns true if ok, false if there is no solution.
    /// </summary>
    private static bool fitGaussianElimination(double[,] a, double[] x, double tol)
    {
        int n = a.GetLength(0);

        // The matrix must have at least n+1 columns, with the right-hand side in column n.
        if (x.Length < n || a.GetLength(1) < n + 1)
        {
            throw new ArgumentException("Dimension of matrix is not correct.");
        }

        int row, col, other;
        double scale1;
        bool ok = true;

        // Rearrange matrix to upper triangular form
        for (row = 0; row < n; row++)
        {
            // First find the maximum to avoid round off error
            other = row;
            // Partial pivoting: the row with the largest absolute value in this column is moved
            // up, to limit round-off error.
            scale1 = Math.Abs(a[row, row]);

            for (col = row + 1; col < n; col++)
            {
                if (scale1 < Math.Abs(a[col, row]))
                {
                    scale1 = Math.Abs(a[col, row]);
                    other = col;
                }
            }

            // Written with ! so that a NaN pivot also fails. With tol 0, only an exactly zero
            // pivot counts as singular.
            if (!(Math.Abs(scale1) > tol))
            {
                ok = false;
                break;
            }

            double a2;

            // Swap the two rows if required
            if (other != row)
            {
                // The swap includes column n so that the right-hand side moves with its row.
                for (col = row; col <= n; col++)
                {
                    a2 = a[row, col];
                    a[row, col] = a[other, col];
                    a[other, col] = a2;
                }
            }

            // Eliminate the values below this one.
            for (other = row + 1; other < n; other++)
            {
                a2 = a[other, row] / a[row, row];

                a[other, row] = 0.0;

                for (col = row + 1; col <= n; col++)
                {
                    a[other, col] -= (a2 * a[row, col]);
                }
            }
        }

        // Perform backsubstitution.
        if (ok)
        {
            for (row = n - 1; row >= 0; row--)
            {
                x[row] = a[row, n];
                for (col = row + 1; col < n; col++)
                {
                    x[row] -= (a[row, col] * x[col]);
                }

                // Back-substitution needs nonzero diagonals, which the pivot check above
                // guarantees.
                x[row] /= a[row, row];
            }
        }

        return ok;
    }

    /// <summary>
    /// Fits the data y(j), t(j) where j = 1, 2, ... points using the coefficients determined by matrix tCalc
    /// to determine a least squares approximation to y with parameters determined by c.
    /// </summary>
    /// <remarks>
    /// The approximation is written as
    ///       w(j) = c(1) t1(x) + c(2) t2(x) + ... + c(terms) tm(x).
    /// </remarks>
    private static bool fitFunction(int points, int terms, double[] w, double[,] tCalc, double[] c)
    {
        if (points <= 0 || terms <= 0)
        {
            return false;
        }

        double[] rowv = new double[points];
        double[,] u = new double[points, terms];
        // Packed upper triangle of size terms*(terms+1)/2. Example: 3 terms uses 6 slots.
        double[] vT = new double[terms * (terms + 1) / 2];
        double p;

        int i, l, k;

        // Copy over the data
        for (i = 0; i < points; i++)
        {
            for (l = 0; l < terms; l++)
            {
                // The copy keeps the caller's tCalc unchanged, because fitFunctionStdDev needs the
                // original columns later.
                u[i, l] = tCalc[i, l];
            }
        }

        bool ok = true;

        k = -1;

        for (l = 0; l < terms; l++)
        {
            double norma = 0.0;

            for (i = 0; i < points; i++)
            {
                p = rowv[i] = u[i, l];

                norma += p * p;
            }

            // An all-zero column, after removing earlier columns, means the columns are linearly
            // dependent, so there is no unique fit.
            if (norma == 0.0)
            {
                ok = false;
                break;
            }

            // Per column, the squared norm comes first, then the projections onto later columns,
            // in packed row order.
            vT[++k] = norma;
            p = 0.0;

            for (i = 0; i < points; i++)
            {
                p += rowv[i] * w[i];
            }

            c[l] = p;

            for (int j = l + 1; j < terms; j++)
            {
                p = 0.0;

                for (i = 0; i < points; i++)
                {
                    p += rowv[i] * u[i, j];
                }

                vT[++k] = p;
                p /= norma;

                for (i = 0; i < points; i++)
                {
                    // Removes this column's component from later columns, as in Gram-Schmidt
                    // orthogonalisation.
                    u[i, j] -= rowv[i] * p;
                }
            }
        }

        if (ok)
        {
            // i and k walk the packed triangle back from its last row, so that k lands on each
            // row's diagonal entry.
            i = terms + 1;
            int row = terms;

            while (--row >= 0)
            {
                int p2 = k - row;
                p = c[row];

                for (int j = row + 1; j < terms; j++)
                {
                    p -= vT[p2 + j] * c[j];
                }

                c[row] = p / vT[k];
                k += row - i;
            }
        }

        return ok;
    }

    #endregion Fitting a given set of points to a straight line


    /// <summary>
    /// Performs a least squares fit of the points for the given fit type.
    /// </summary>
    /// <param name="points">Number of points</param>
    /// <param name="x">Array of x values.</param>
    /// <param name="y">Array of y values</param>
    /// <param name="terms">for Polynomial the highest power fitted, for Fouriier number of terms, otherwise not used</param>
    /// <param name="coarr">Array for resulting coefficients</param>
    /// <param name="fitType"></param>
    /// <param name="includeFirstConstTerm"></param>
    public static void Fit(int points, double[] x, double[] y, int terms, double[] coarr, FitType fitType, bool includeFirstConstTerm)
    {
        // Overload that discards fitted values, residuals and statistics, and uses Gaussian
        // elimination.
        double stdDev = 0.0;
        double residualSum = 0.0;
        Fit(points, x, y, terms, coarr, fitType, null, null, ref stdDev, ref residualSum, includeFirstConstTerm, false);
    }

    /// <summary>
    /// Performs a least squares fit of the points for the given fit type.
    /// </summary>
    /// <param name="points">Number of points</param>
    /// <param name="x">Array of x values.</param>
    /// <param name="y">Array of y values</param>
    /// <param name="terms">for Polynomial the highest power fitted, for Fourier number of terms, otherwise not used</param>
    /// <param name="coarr">Array for resulting coefficients</param>
    /// <param name="fitType"></param>
    /// <param name="yc">Array for the fitted y values.</param>
    /// <param name="residuals">Array for the residuals.</param>
    /// <param name="stdDev">The standard deviation of the residuals.</param>
    /// <param name="residualSum">The sum of squared residuals.</param>
    /// <param name="includeFirstConstTerm"></param>
    /// <param name="useSVD"></param>
    public static void Fit(int points, double[] x, double[] y, int terms, double[] coarr, FitType fitType, 
        double[] yc, double[] residuals, ref double stdDev, ref double residualSum, 
        bool includeFirstConstTerm, bool useSVD)
    {
        // Need to keep Symbol
        double sign = 0.0;
        // By default the fit works on the raw data; the transformed fit types replace u and v, and
        // a fixed polynomial offset replaces v.
        double[] u = x;
        double[] v = y;

        if (fitType == FitType.Exponent ||
            fitType == FitType.Logarithmic ||
            fitType == FitType.Power)
        {
            // Transformed fits always have exactly two coefficients, whatever value the caller
            // passed for terms.
            terms = 2;
            u = new double[points];
            v = new double[points];

            switch (fitType)
            {
                case FitType.Power:
                    sign = powerFitTransformData(points, x, y, u, v);
                    break;

                case FitType.Exponent:
                    sign = expoFitTransformData(points, x, y, u, v);
                    break;

                case FitType.Logarithmic:
                    sign = logFitTransformData(points, x, y, u, v);
                    break;

                default:
                    break;
            }
        }

        // coarr[0] must already hold the fixed offset before the call. It is saved in sign and put
        // back at index 0 at the end.
        if (includeFirstConstTerm && fitType == FitType.Polynom)
        {
            // set offset
            sign = coarr[0];
            v = new double[points];
            for (int p = 0; p < points; p++)
            {
                v[p] = y[p] - sign;
            }
            // Adjust number of terms
            terms--;
        }

        double[,] tCalc = new double[points, terms];
        // Any error here is thrown before coarr is written, apart from zeroing its first terms
        // entries.
        FittingCurveHelper(points, u, v, terms, coarr, fitType, includeFirstConstTerm, tCalc);

        // Calculate the least squares approximation to the data.
        // There are 2 algorithms available. The faster one doubles the codesize of the method because
        // it uses the normal equations. The slower decomposition uses much less code than the faster
        // method. Note that the rank-revealing method is just too slow to use.
        if (useSVD)
        {
            // Rank-revealing SVD-based decomposition.
            if (!fitFunction(points, terms, v, tCalc, coarr))
            {
                throw new Exception("Incompatible data: No solution.");
            }
        }
        else
        {
            // Create and solve the normal equations using Gaussian elimination.
            fitSolveNormalEquations(points, terms, tCalc, v, coarr);
        }

        // Calculate the rms error, if required.
        if (yc != null &&
            residuals != null)
        {
            // Residuals are taken against the original y, so fitted values for exp/power are
            // transformed back. Logarithmic fitted values are linear in log x and need no such
            // step.
            fitFunctionStdDev(points, terms, sign, y, coarr, tCalc, yc, residuals, ref stdDev, ref residualSum, fitType);
        }

        switch (fitType)
        {
            case FitType.Power:
                // The fitted intercept is log|A|, so A is e raised to it, with the data's sign put
                // back.
                coarr[0] = sign * Math.Exp(coarr[0]);
                break;

            case FitType.Exponent:
                coarr[0] = sign * Math.Exp(coarr[0]);
                break;

            case FitType.Logarithmic:
                // Coefficient 1 is A*log B, so B = exp(c1/c0). The saved sign of x makes B
                // negative when all x are negative.
                coarr[1] = sign * Math.Exp(coarr[1] / coarr[0]);
                break;

            case FitType.Polynom:
                {
                    if (includeFirstConstTerm)
                    {
                        // Shifts the fitted coefficients up one place so that the fixed offset can
                        // occupy index 0 as the constant term.
                        for (int i = coarr.Length - 1; i > 0; i--)
                        {
                            coarr[i] = coarr[i - 1];
                        }
                        coarr[0] = sign;
                    }

                    break;
                }

            default:
                break;
        }
    }


    /// <summary>
    /// Get the value of function at point X.
    /// </summary>
    public static double Evaluate(FitType fitType, double[] c, double x)
    {
        double result = 0.0;

        switch (fitType)
        {
            case FitType.Polynom:
                {
                    double powX = 1.0;

                    for (int i = 0; i < c.Length; i++)
                    {
                        if (i > 0)
                        {
                            powX *= x;
                        }
                        // The sum is c0 + c1*x + c2*x^2 + ..., built with running powers of x
                        // rather than Math.Pow.
                        result += (c[i] * powX);
                    }
                    break;
                }
            case FitType.Power:
                result = c[0] * Math.Pow(x, c[1]);
                break;

            case FitType.Exponent:
                result = c[0] * Math.Exp(x * c[1]);
                break;

            case FitType.Logarithmic:
                // With a negative B, x must also be negative for the product to be positive,
                // matching how the fit treated negative x.
                result = c[0] * Math.Log(x * c[1]);
                break;

            case FitType.Fourier:
                {
                    result = c[0] * 1.0;
                    for (int d = 1; d < c.Length; d++)
                    {
                        // Must match fourierFitCreateCoefficients: odd d uses cos, even d uses
                        // sin, at frequency (d+1)/2.
                        int halfd = (d + 1) / 2;

                        if (d % 2 == 1)
                        {
                            result += (c[d] * Math.Cos(halfd * x));
                        }
                        else
                        {
                            result += (c[d] * Math.Sin(halfd * x));
                        }
                    }
                    break;
                }

            default:
                break;
        }

        return result;
    }


    #region Private/Internal methods

    /// <summary>
    /// Calculate the function deviation around line defined by the coefficients.
    /// </summary>
    /// <remarks>
    /// If the number of data points is equal to the number of terms t, the returned stddev is zero.
    /// </remarks>
    private static void fitFunctionStdDev(
    int points,
    int terms,
    double sign,
    double[] w,
    double[] c,
    double[,] tCalc,
    double[] yFit,
    double[] residuals,
    ref double stdDev,
    ref double residualSum,
    FitType fitType)
    {
        double sumResiduals = 0.0;

        for (int i = 0; i < points; i++)
        {
            yFit[i] = 0.0;

            for (int j = 0; j < terms; j++)
            {
                yFit[i] += c[j] * tCalc[i, j];
            }

            switch (fitType)
            {
                case FitType.Exponent:
                    yFit[i] = sign * Math.Exp(yFit[i]);
                    break;

                case FitType.Power:
                    yFit[i] = sign * Math.Exp(yFit[i]);
                    break;

                case FitType.Polynom:
                    // sign holds the fixed offset, or zero when none was given.
                    yFit[i] += sign;
                    break;

                default:
                    break;
            }

            residuals[i] = w[i] - yFit[i];
            sumResiduals += residuals[i] * residuals[i];
        }

        residualSum = sumResiduals;

        // With as many points as terms, the fit is exact and there are no degrees of freedom, so
        // the deviation is set to zero instead of dividing by zero.
        if (points == terms)
        {
            stdDev = 0.0;
        }
        else
        {
            stdDev = Math.Sqrt(sumResiduals / (points - terms));
        }
    }

    /// <summary>
    /// Creates the matrix with rows tCalc(1 x x x^2 x^3 ...) for the given fit type.
    /// </summary>
    private static void FittingCurveHelper(int points,
        double[] x,
        double[] w,             /* not used. */
        int terms,
        double[] c,
        FitType fitType,
        bool includeFirstConstTerm,
        double[,] tCalc)
    {
        // Errors...
        if (points < 2)
        {
            throw new Exception("Incompatible data: Less than 2 data points.");
        }

        if (terms < 1)
        {
            throw new Exception("Incompatible data: Less than 1 coefficient in the fit");
        }
        // Fewer points than unknowns would leave the system underdetermined.
        if (terms > points)
        {
            throw new Exception("Incompatible data: Number of data points less than number of terms");
        }

        for (int i = 0; i < terms; i++)
        {
            // Only the first terms entries are cleared; coarr must be at least that long.
            c[i] = 0.0;
        }

        switch (fitType)
        {
            case FitType.Polynom:
                polynomialFitCreateCoefficients(points, terms, x, tCalc, includeFirstConstTerm);
                break;

            case FitType.Power:
                linearFitCreateCoefficients(points, x, tCalc);
                break;

            case FitType.Exponent:
                expoFitCreateCoefficients(points, x, tCalc);
                break;

            case FitType.Logarithmic:
                logFitCreateCoefficients(points, x, tCalc);
                break;

            case FitType.Fourier:
                fourierFitCreateCoefficients(points, terms, x, tCalc);
                break;
        }
    }
    #endregion Private/Internal methods


}
