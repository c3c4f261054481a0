using System;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents a series collection that is capable of visualizing moving average.
    /// </summary>
    public class MovingAverage : FunctionSeries
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MovingAverage"/> class.
        /// </summary>
        public MovingAverage()
        {
            // NaN for Min and Max, because the range comes from the source data rather than a
            // sampled interval.
            this.Min = double.NaN;
            this.Max = double.NaN;
            this.Symbol = null;
            this.Connection = new Lines();
            this.ConnectionStrokeThickness = 2;
        }

        /// <summary>
        /// Gets or sets the value of period.
        /// </summary>
        public int Period
        {
            get { return (int)GetValue(PeriodProperty); }
            set { SetValue(PeriodProperty, value); }
        }

        /// <summary>
        /// Called when a value of any Dependency properties of this type is changed.
        /// </summary>
        /// <param name="obj">object that this function series.</param>
        /// <param name="args">arguments related to the changed property.</param>
        protected static void OnPeriodChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Rejects values below 1, so a period of 1, which copies the data unchanged, is still
            // accepted.
            if ((int)args.NewValue < 1)
                throw new ArgumentOutOfRangeException("Period must be greater than 1.");

            ((MovingAverage)obj).UpdateData();
        }

        /// <summary>
        /// Updates internal data of the series. This method is called when the function code of the series is updated.
        /// </summary>
        public override void UpdateData()
        {
            // Redraws so that ProcessValues runs again with the current Period.
            this.Invalidate();
        }

        protected override double[,] ProcessValues(double[,] values)
        {
            if (values != null)
            {
                // Row 0 holds y and row 1 holds x. Each column is one point.
                int count = values.GetLength(1);
                int period = this.Period;

                // The data must have more points than the period. Otherwise nothing is plotted.
                if(count <= period)
                    return null; 

                // Trailing window: each output point is at the x of the window's last point.
                // Example: 10 points with period 3 give 8 averages, the first placed at point 2.
                int n = count - period + 1;
                double[,] averages = new double[2, n];

                for (int i = 0; i < n; ++i)
                {
                    int i0 = i + period - 1;
                    double xValue = values[1, i0];
                    double yValue = values[0, i0];

                    for (int j = 1; j < period; ++j)
                        yValue += values[0, i0 - j];

                    yValue /= period;

                    averages[1, i] = xValue;
                    averages[0, i] = yValue;
                }

                return averages;
            }

            // Null input passes through unchanged.
            return values;
        }

        #region Dependancy Properties

        public static readonly DependencyProperty PeriodProperty =
            DependencyProperty.Register("Period", typeof(int), typeof(MovingAverage),
                                        new PropertyMetadata(2, OnPeriodChanged));

        #endregion Dependency Properties
    }
}
