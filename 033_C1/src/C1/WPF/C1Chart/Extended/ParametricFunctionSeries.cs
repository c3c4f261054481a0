using System;
using System.Windows;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// A series collection that is capable of visualizing parametric function.
    /// </summary>
    public class ParametricFunctionSeries : FunctionSeries
    {
        private bool canCalculateX = true;
        private bool canCalculateY = true;
        private string xFunctionCodeError = "";
        private string yFunctionCodeError = "";
        private Func<double, double> xFunction;
        private Func<double, double> yFunction;
        private string xFunctionCode;
        private string yFunctionCode;

        /// <summary>
        /// Gets or sets a delegate function that plots X value. The delegate should have one parameter and one return value. The parameter is
        /// time and the return value is a x-value.
        /// </summary>
        public Func<double, double> XFunction
        {
            get
            {
                return this.xFunction;
            }
            set
            {
                if (this.xFunction != value)
                {
                    this.xFunction = value;
                    this.canCalculateX = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets a string of X function that plots X value. The string should have variable named "val" and be palsed into a function. For example, if
        /// sinus function should be ploted, set the following string:
        ///     "Math.sin(val) * Math.cos(val)".
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version. Please use XFunction property to specify function.")]
        public string XFunctionCode
        {
            get
            {
                return this.xFunctionCode;
            }
            set
            {
                if (this.xFunctionCode != value)
                {
                    this.xFunctionCode = value;
                    this.canCalculateX = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets the error message if the specified function code for creating X value is not valid.
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version.")]
        public string XFunctionCodeError
        {
            get
            {
                return this.xFunctionCodeError;
            }
            private set {
                if (this.xFunctionCodeError != value)
                {
                    this.xFunctionCodeError = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a delegate function that plots Y value. The delegate should have one parameter and one return value. The parameter is
        /// time and the return value is a y-value.
        /// </summary>
        public Func<double, double> YFunction
        {
            get
            {
                return this.yFunction;
            }
            set
            {
                if (this.yFunction != value)
                {
                    this.yFunction = value;
                    this.canCalculateY = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets a string of Y function that plots Y value. The string should have variable named "val" and be palsed into a function. For example, if
        /// sinus function should be ploted, set the following string:
        ///     "Math.sin(val) * Math.cos(val)".
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version. Please use YFunction property to specify function.")]
        public string YFunctionCode
        {
            get
            {
                return this.yFunctionCode;
            }
            set
            {
                if (this.yFunctionCode != value)
                {
                    this.yFunctionCode = value;
                    this.canCalculateY = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets the error message if the specified function code for creating Y value is not valid.
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version.")]
        public string YFunctionCodeError
        {
            get
            {
                return this.yFunctionCodeError;
            }
            private set {
                if (this.yFunctionCodeError != value)
                {
                    this.yFunctionCodeError = value;
                }
            }
        }

        /// <summary>
        /// Updates internal data of the series. This method is called when the function code of the series is updated.
        /// </summary>
        public override void UpdateData()
        {
            // Unlike y = f(x), this still runs with no functions set; every sample is then NaN.
            int sampleCount = this.SampleCount;
            double[] yValues = new double[sampleCount];
            double[] xValues = new double[sampleCount];

            double interval = (this.Max - this.Min) / (sampleCount - 1);

            for (int i = 0; i < sampleCount; i++)
            {
                // The last parameter is set exactly to Max so that rounding in Min + interval * i
                // cannot fall short of the end of the range.
                double parameter = (i == sampleCount - 1) ? this.Max : this.Min + interval * i;

                // X and Y fail independently. One failing does not stop the other being sampled.
                if (this.canCalculateX)
                {
                    string errmsg = "";
                    xValues[i] = this.CalculateValue(this.xFunction, this.xFunctionCode, parameter, out errmsg);
                    // Overwritten on every evaluated sample, so it holds the message of the last X
                    // sample computed.
                    this.XFunctionCodeError = errmsg;

                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        this.canCalculateX = false;
                    }
                }
                else
                {
                    xValues[i] = Double.NaN;
                }

                if (this.canCalculateY)
                {
                    string errmsg = "";
                    yValues[i] = this.CalculateValue(this.yFunction, this.yFunctionCode, parameter, out errmsg);
                    this.YFunctionCodeError = errmsg;

                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        this.canCalculateY = false;
                    }
                }
                else
                {
                    yValues[i] = Double.NaN;
                }
            }

            // X and Y arrays always have the same length, SampleCount, so the points stay paired.
            this.ValuesSource = yValues;
            this.XValuesSource = xValues;
        }
    }
}
