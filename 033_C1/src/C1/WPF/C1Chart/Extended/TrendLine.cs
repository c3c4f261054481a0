using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
	/// <summary>
	/// Represents a <see cref="FunctionSeries"/> function computed using linear regression according to type determined by the property <see cref="FitType"/>.
	/// </summary>
	public class TrendLine : FunctionSeries
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TrendLine"/> class.
		/// </summary>
		public TrendLine()
		{
			// NaN range bounds mean the sampled range comes from the data's own X extent unless
			// Min or Max is set.
			Min = double.NaN;
			Max = double.NaN;
			// No point markers. The trend is drawn only as a connecting line.
			Symbol = null;
			Connection = ScriptHost.CreateTemplate(typeof(Lines));
			ConnectionStrokeThickness = 2;
		}

		/// <summary>
		/// Identifies the <see cref="FitType"/> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="FitType"/> dependency property.</value>
		public static readonly DependencyProperty FitTypeProperty = DependencyProperty.Register(nameof(FitType), typeof(FitType), typeof(TrendLine), new PropertyMetadata(FitType.Polynom, OnDPChanged));

		/// <summary>
		/// Gets or sets the type of regression.
		/// </summary>
		public FitType FitType
		{
			// The default is Polynom. Any change re-runs OnDPChanged.
			get { return (FitType)GetValue(FitTypeProperty); }
			set { SetValue(FitTypeProperty, value); }
		}

		// ------------------------------------------------------------------------
		/// <summary>
		/// Identifies the <see cref="Order"/> dependency property.
		/// </summary>
		/// <value>The identifier for the <see cref="Order"/> dependency property.</value>
		public static readonly DependencyProperty OrderProperty = DependencyProperty.Register(nameof(Order), typeof(int), typeof(TrendLine), new PropertyMetadata(2, OnOrderChanged));

		/// <summary>
		/// Gets or sets the regression order (Polynomial degree, Number of harmonics).
		/// </summary>
		public int Order
		{
			// The default is 2. OnOrderChanged rejects values below 1 before the data is
			// recalculated.
			get { return (int)GetValue(OrderProperty); }
			set { SetValue(OrderProperty, value); }
		}

		/// <summary>
		/// Gets regression coefficients array. 
		/// </summary>
		public double[] Coefficients
		{
			get
			{
				// Reading the values runs ProcessValues, which fills _coefficients. A canceled
				// load leaves it null.
				if (_coefficients == null)
					(this as IDataSeriesInfo).GetValues(); // the DataLoading event can be canceled!

				if (_coefficients == null)
					return null;

				// A copy is returned so callers cannot alter the cached coefficients that
				// Aproximate and drawing use.
				return (double[])_coefficients.Clone();
			}
		}

		internal double[] _coefficients;

		// ----------------------------------------------------------------------

		/// <summary>
		/// This callback is invoked after <see cref="Order"/> dependency property has been changed.
		/// </summary>
		/// <param name="obj">The object on which the dependency property was set.</param>
		/// <param name="args">The <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.</param>
		protected static void OnOrderChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			// Only values below 1 are rejected, so 1 is allowed.
			if ((int)args.NewValue < 1)
				throw new ArgumentOutOfRangeException("Order must be greater than 1.");

			(obj as TrendLine).UpdateData();
		}

		// ----------------------------------------------------------------------
		/// <summary>
		/// Causes trend line to update data. The trend line recalculates its data from linear regression of data points of series according to <see cref="FitType"/>, <see cref="Order"/> and <see cref="FunctionSeries.SampleCount"/> properties of the series.
		/// </summary>
		public override void UpdateData()
		{
			// Only marks the series dirty. The fit is redone in ProcessValues when values are next
			// requested.
			Invalidate();
		}

		/// <summary>
		/// Processes the values.
		/// </summary>
		/// <param name="values">The two-dimensional array of X and Y values of data points which serves for calculation trend line function.</param>
		protected override double[,] ProcessValues(double[,] values)
		{
			// Row 1 holds X values and row 0 holds Y values throughout this method.
			if (values != null)
			{
				// Statistic types draw a fixed two-point segment and do not use a regression.
				if (FitType == FitType.AverageX || FitType == FitType.AverageY || FitType == FitType.MinX || FitType == FitType.MinY || FitType == FitType.MaxX || FitType == FitType.MaxY)
				{
					return ProcessStatisticFitType(values);
				}

				// REMOVE NaN VALUES
				int N = values.GetLength(1);
				double xMin = double.MaxValue, xMax = double.MinValue;
				List<double> xl = new List<double>();
				List<double> yl = new List<double>();
				for (int i = 0; i < N; i++)
				{
					// A point with NaN X is dropped entirely. A point with NaN Y still widens the
					// X range before it is skipped.
					if (Double.IsNaN(values[1, i]))
						continue;
					var val = values[1, i];
					if (val < xMin)
						xMin = val;
					if (val > xMax)
						xMax = val;

					if (Double.IsNaN(values[0, i]))
						continue;
					xl.Add(val);
					yl.Add(values[0, i]);
				}

				// From here on, N counts only points where both X and Y are numbers.
				N = xl.Count;
				var x = xl.ToArray();
				var y = yl.ToArray();

				// The number of coefficients cannot exceed the number of usable points. For
				// example, Order 3 with 2 points gives 2 coefficients.
				int dim = Math.Min(Order, N);

				// REGRESSION
				_coefficients = new double[dim];
				// When ThrowException is false, a failed fit is swallowed and the coefficients
				// stay as far as the fitter left them.
				if (!ThrowException)
				{
					try
					{
						CurveFitter.Fit(N, x, y, dim, _coefficients, FitType, false);
					}
					catch (Exception)
					{ }
				}
				else
					CurveFitter.Fit(N, x, y, dim, _coefficients, FitType, false);

				// EVALUATION
				// range can be predefined in Min and Max properties
				if (!Double.IsNaN(Min))
					xMin = Min;
				if (!Double.IsNaN(Max))
					xMax = Max;
				int n = SampleCount;
				// With n samples there are n-1 steps, so the last sample lands on xMax. For
				// example, xMin 0, xMax 10 and SampleCount 11 give dx = 1.
				double dx = (xMax - xMin) / (n - 1);

				// The input array is replaced by the sampled curve, which keeps the same X-row and
				// Y-row layout.
				values = new double[2, n];
				for (int i = 0; i < n; i++)
				{
					double xx = xMin + dx * i;
					double yy = CurveFitter.Evaluate(FitType, _coefficients, xx);
					values[1, i] = xx;
					values[0, i] = yy;
				}
			}

			// A null input is returned unchanged, and the coefficients are not touched.
			return values;
		}

		/// <summary>
		/// Reduces the data to one two-point segment. X-based types give a vertical line spanning
		/// the Y range, and Y-based types give a horizontal line spanning the X range.
		/// </summary>
		double[,] ProcessStatisticFitType(double[,] values)
		{
			int N = values.GetLength(1);
			double xMin = double.MaxValue, xMax = double.MinValue, yMin = double.MaxValue, yMax = double.MinValue;
			double xAverage = 0.0, yAverage = 0.0;
			int xCount = 0, yCount = 0;
			for (int i = 0; i < N; i++)
			{
				var x = values[1, i];
				if (x < xMin)
					xMin = x;

				if (x > xMax)
					xMax = x;

				if (!Double.IsNaN(x))
				{
					xAverage += x;
					xCount++;
				}

				var y = values[0, i];
				if (y < yMin)
					yMin = y;
				if (y > yMax)
					yMax = y;

				if (!Double.IsNaN(y))
				{
					yAverage += y;
					yCount++;
				}
			}

			// Averages divide by the count of non-NaN values in each row, and NaN values are left out of the sums.
			xAverage /= xCount;
			yAverage /= yCount;
			// The output is always two points, whatever the input size.
			values = new double[2, 2]; // smazat predchozi data
			switch (FitType)
			{
				case FitType.MinX:
					values[1, 0] = xMin;
					values[1, 1] = xMin;
					values[0, 0] = yMin;
					values[0, 1] = yMax;
					break;
				case FitType.MaxX:
					values[1, 0] = xMax;
					values[1, 1] = xMax;
					values[0, 0] = yMin;
					values[0, 1] = yMax;
					break;
				case FitType.MinY:
					values[1, 0] = xMin;
					values[1, 1] = xMax;
					values[0, 0] = yMin;
					values[0, 1] = yMin;
					break;
				case FitType.MaxY:
					values[1, 0] = xMin;
					values[1, 1] = xMax;
					values[0, 0] = yMax;
					values[0, 1] = yMax;
					break;
				case FitType.AverageX:
					values[1, 0] = xAverage;
					values[1, 1] = xAverage;
					values[0, 0] = yMin;
					values[0, 1] = yMax;
					break;
				case FitType.AverageY:
					values[1, 0] = xMin;
					values[1, 1] = xMax;
					values[0, 0] = yAverage;
					values[0, 1] = yAverage;
					break;
				// Other fit types leave both points at zero.
				default: break;
			}

			return values;
		}

		/// <summary>
		/// Interpolates and returns the value of the X or Y function variable identified by the parameter <paramref name="value"/> according to <see cref="FitType"/> property.
		/// </summary>
		/// <param name="value">The X or Y value argument to interpolate depending on <see cref="FitType"/> property.</param>
		/// <returns>The value of the function according to the type of regression(<see cref="FitType"/>) for specified X or Y argument (depending on <see cref="FitType"/> property.</returns>
		public double Aproximate(double value)
		{
			// Coefficients exist only after values have been processed at least once.
			if (_coefficients == null)
			{
				FireException("Regression coefficients are not calculated.");
				return double.NaN;
			}

			// The argument is X or Y depending on FitType, as the fitter interprets it.
			return CurveFitter.Evaluate(FitType, _coefficients, value);
		}
	}
}
