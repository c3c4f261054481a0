using System;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Base for series that sample a function over [Min, Max] at SampleCount points. Changing Min,
    /// Max or SampleCount calls UpdateData straight away.
    /// </summary>
    public abstract class FunctionSeries : XYDataSeries
    {
        private bool throwException;

        /// <summary>
        /// Doubled braces are literal braces for string.Format. {0} is the function body and {1} is
        /// the argument. A script error is returned as its message string rather than a number.
        /// </summary>
        private static string JS_FUNCTION_TEMPLATE = "function f(val){{  try{{ {0};}}  catch(e) {{ return e.message;}}}}f({1});";

        public FunctionSeries()
        {
            // Display is reset to the default SeriesDisplay value for every function series.
            this.Display = default(SeriesDisplay);
        }

        public abstract void UpdateData();

        #region Properties

        public double Min
        {
            get { return (double)GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(double), typeof(FunctionSeries),
                                        new PropertyMetadata(((double)0), OnDPChanged));

        public double Max
        {
            get { return (double)GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(double), typeof(FunctionSeries),
                                        new PropertyMetadata(((double)1), OnDPChanged));

        public int SampleCount
        {
            get { return (int)GetValue(SampleCountProperty); }
            set { SetValue(SampleCountProperty, value); }
        }
        public static readonly DependencyProperty SampleCountProperty =
            DependencyProperty.Register("SampleCount", typeof(int), typeof(FunctionSeries),
                                        new PropertyMetadata(100, OnDPChanged));

        /// <summary>
        /// Gets or sets a value that indicates whether exceptions should be thrown when 
        /// calculation fails.
        /// </summary>
        public bool ThrowException
        {
            get { return this.throwException; }
            set { this.throwException = value; }
        }

        /// <summary>
        /// Called when a value of any Dependency properties of this type is changed.
        /// </summary>
        /// <param name="obj">object that this function series.</param>
        /// <param name="args">arguments related to the changed property.</param>
        protected static void OnDPChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((FunctionSeries)obj).UpdateData();
        }
        #endregion Properties

        #region Common Methods

        /// <summary>
        /// Fires an exception with the specified message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        protected void FireException(string message)
        {
            // When ThrowException is false, the message is dropped and the call does nothing.
            if (this.ThrowException)
                throw new Exception(message);
        }

        /// <summary>
        /// Checks the specified value is infinity or not. 
        /// </summary>
        /// <param name="value">value to check</param>
        /// <returns>NaN if the value is infinity. Otherwise the original value is returned.</returns>
        protected static double ValidateValue(double value)
        {
            // Infinite results become NaN, so an overflowing sample is treated like a failed one
            // instead of being plotted.
            if (double.IsInfinity(value))
                value = double.NaN;
            return value;
        }

        /// <summary>
        /// Calculates the value based on the specified function.
        /// </summary>
        /// <param name="func">Function</param>
        /// <param name="funcJS">Function code</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="errmsg">The error message if an error occurs during the process.</param>
        /// <returns>NaN if error occurs</returns>
        protected double CalculateValue(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            double result = Double.NaN;
            errmsg = "";

            // With ThrowException set, errors from the delegate propagate to the caller; otherwise
            // they are caught and become NaN plus a message.
            if (this.ThrowException)
            {
                result = DoCalculate(func, funcJS, parameter, out errmsg);
            }
            else
            {
                try
                {
                    result = DoCalculate(func, funcJS, parameter, out errmsg);
                }
                catch (Exception ex)
                {
                    result = Double.NaN;
                    errmsg = ex.Message;
                }
            }

            // Both paths pass through ValidateValue, so the result is never infinite.
            return ValidateValue(result);
        }

        /// <summary>
        /// A real function to calculate the value
        /// </summary>
        /// <param name="func">Function to calculate the value</param>
        /// <param name="funcJS">Function code</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="errmsg">the error message</param>
        /// <returns>the result of calculation</returns>
        private double DoCalculate(Func<double, double> func, string funcJS, double parameter, out string errmsg)
        {
            errmsg = "";

            // A delegate takes priority over script code whenever both are set.
            if (func != null)
            {
                return func(parameter);
            }
            else
            {
                if (!string.IsNullOrEmpty(funcJS))
                {
                    // A non-double result, including null, is treated as an error. Its string
                    // form, if any, becomes the message.
                    object result = ScriptHost.RunScript(funcTemplate(funcJS, parameter));

                    if (result is double)
                    {
                        return (double)result;
                    }
                    else
                    {
                        errmsg = result as string;
                        return Double.NaN;
                    }
                }
            }

            // Reached when neither a delegate nor script code is given; the sample is NaN with an
            // empty error message.
            return Double.NaN;
        }

        private static string funcTemplate(string funcJS, double parameter)
        {
            // Bare expressions such as "Math.sin(val)" get "return " prefixed. Any text that
            // already contains "return" anywhere is left unchanged.
            if (!funcJS.Contains("return"))
            {
                funcJS = "return " + funcJS;
            }

            // Invariant culture keeps '.' as the decimal separator, so the number is valid inside
            // the script.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, JS_FUNCTION_TEMPLATE, funcJS, parameter);
        }

        /// <summary>
        /// Get an error string if the specified function code contains invalid one.
        /// </summary>
        /// <param name="funcJS">function code in string</param>
        /// <returns></returns>
        protected string GetErrorString(string funcJS)
        {
            string result;

            if (!string.IsNullOrEmpty(funcJS))
            {
                try
                {
                    // A trial run with argument 0. A non-string result, such as a number, gives
                    // null here, which means no error.
                    result = ScriptHost.RunScript(funcTemplate(funcJS, 0)) as string;
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
            }
            else
            {
                return "";
            }
            return result;
        }
        #endregion Common Methods
    }
}
