using System;

namespace C1.WPF.C1Chart.Extended
{
    /// <summary>
    /// Represents a series collection that is capable of visualizing mathematical function such as y = Cos(x) in some defined period.
    /// </summary>
    public class YFunctionSeries : FunctionSeries
    {
        private bool canCalculate = true;
        private string functionCodeError = "";
        private Func<double, double> function;
        private string functionCode;

        /// <summary>
        /// Gets or sets a function to visualize. The supplied function should have one parameter and one return value. The parameter is a x-value and the return
        /// value is a y-value.
        /// </summary>
        public Func<double, double> Function
        {
            get
            {
                return this.function;
            }
            set
            {
                if (this.function != value)
                {
                    this.function = value;
                    this.canCalculate = true;
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets or sets string of the function to be visualized. The string should have variable named "val" and be palsed into a function. For example, if
        /// sinus function should be ploted, set the following string:
        ///     "Math.sin(val)".
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version. Please use Function property to specify function.")]
        public string FunctionCode
        {
            get
            {
                return this.functionCode;
            }
            set
            {
                if (this.functionCode != value)
                {
                    this.functionCode = value;
                    this.canCalculate = true;
                    this.functionCodeError = GetErrorString(this.functionCode);
                    UpdateData();
                }
            }
        }

        /// <summary>
        /// Gets the error message if the specified function code is not valid.
        /// </summary>
        [Obsolete("The property has no effect for .Net 4.0 version.")]
        public string FunctionCodeError
        {
            get
            {
                return this.functionCodeError;
            }
            private set {
                if (this.functionCodeError != value)
                {
                    this.functionCodeError = value;
                }
            }
        }

        /// <summary>
        /// Updates internal data of the series. This method is called when the function code of the series is updated.
        /// </summary>
        public override void UpdateData()
        {
            // With no delegate and no code, the previous ValuesSource and XValuesSource are left
            // in place.
            if (this.function == null && string.IsNullOrEmpty(this.functionCode))
                return;

            int sampleCount = this.SampleCount;
            double[] yValues = new double[sampleCount];
            double[] xValues = new double[sampleCount];

            // With SampleCount 1 this divides by zero, so the single x becomes NaN. Example: Min
            // 0, Max 1, 100 samples gives a step of 1/99.
            double interval = (this.Max - this.Min) / (sampleCount - 1);

            for (int i = 0; i < sampleCount; i++)
            {
                xValues[i] = this.Min + interval * i;

                // After the first failing sample, the rest are filled with NaN without calling the
                // function again. The flag is reset only when the function or its code changes.
                if (this.canCalculate)
                {
                    string errmsg = "";
                    yValues[i] = this.CalculateValue(this.function, this.functionCode, xValues[i], out errmsg);
                    // The stored error always reflects the last sample that was evaluated.
                    this.functionCodeError = errmsg;

                    if (!string.IsNullOrEmpty(errmsg))
                    {
                        this.canCalculate = false;
                    }
                }
                else
                {
                    yValues[i] = Double.NaN;
                }
            }

            // Assigning new arrays replaces the chart data as a whole.
            this.ValuesSource = yValues;
            this.XValuesSource = xValues;
        }
    }
}
