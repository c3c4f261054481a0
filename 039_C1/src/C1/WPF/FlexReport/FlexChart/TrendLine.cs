using System;
using System.ComponentModel;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>Represents a TrendLine for a chart <see cref="Series"/>.</summary>
    public class TrendLine : Series
    {
        /// <summary>
        /// Every trend-line setting is stored in this calculator rather than in fields, so FitType,
        /// Order, SampleCount, MinX and MaxX read and write straight through to it.
        /// </summary>
        private C1.Chart.TrendLineCalculator _trendLineCalculator;

        /// <summary>Constructor.</summary>
        public TrendLine()
        {
            _trendLineCalculator = new C1.Chart.TrendLineCalculator();
        }

        /// <summary>Gets or sets the FitType that defines the type of fit for a 
        /// <see cref="TrendLine"/>.</summary>
        public C1.Chart.FitType FitType
        {
            get { return _trendLineCalculator.FitType; }
            set { _trendLineCalculator.FitType = value; }
        }

        /// <summary>Gets or sets the order of the polynomial used to calculate 
        /// the <see cref="TrendLine"/>.</summary>
        public int Order
        {
            get { return _trendLineCalculator.Order; }
            set { _trendLineCalculator.Order = value; }
        }

        /// <summary>Gets or sets the number of points to add to the <see cref="TrendLine"/>.</summary>
        public int SampleCount
        {
            get { return _trendLineCalculator.SampleCount; }
            set { _trendLineCalculator.SampleCount = value; }
        }

        /// <summary>Gets or sets the minimum x value to calculate with (default = NaN).</summary>
        [DefaultValue(double.NaN)]
        [TypeConverter(typeof(AutoDoubleConverter))]
        public double MinX
        {
            get { return _trendLineCalculator.MinX; }
            set { _trendLineCalculator.MinX = value; }
        }

        /// <summary>Gets or sets the maximum x value to calculate with.</summary>
        [TypeConverter(typeof(AutoDoubleConverter))]
        public double MaxX
        {
            get { return _trendLineCalculator.MaxX; }
            set { _trendLineCalculator.MaxX = value; }
        }

        /// <summary>Gets the coefficients of the calculated fit.</summary>
        [Browsable(false)]
        public double[] Coefficients
        {
            get { return _trendLineCalculator.Coeffs; }
        }

        /// <summary>
        /// Copies <see cref="TrendLine"/> properties to destination object.
        /// </summary>
        /// <param name="dst"></param>
        public override void CopyTo(C1.WPF.Document.FlexChart.Series dst)
        {
            base.CopyTo(dst);
            // The destination receives this series' calculator instance itself, not a copy, so
            // later changes here show in the destination.
            dst.TrendLineCalculator = Calculator;
        }

        /// <summary>Called by Clone methods, returns instance of the same class that is parent for this object.</summary>
        public override object CreateSame()
        {
            return new TrendLine();
        }

        /// <summary>Copies properties of argument to current object.</summary>
        /// <param name="source"></param>
        public override void AssignFrom(object source)
        {
            // The base copy runs first, so a plain Series source still fills the Series part and
            // leaves the fit settings unchanged.
            base.AssignFrom(source);
            TrendLine tl = source as TrendLine;
            if (tl == null)
            {
                return;
            }
            FitType = tl.FitType;
            Order = tl.Order;
            SampleCount = tl.SampleCount;
            // Copies the settings only. The Coefficients are left as this calculator holds them.
            MaxX = tl.MaxX;
            MinX = tl.MinX;
        }

        #region Internal Implementation

        internal C1.Chart.TrendLineCalculator Calculator
        {
            get { return _trendLineCalculator; }
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return ReportPropsTable;
        }

        #region Serialization

        /// <summary>
        /// These checks mirror the skip values used in TrendLineProps: Linear, 2, 200 and NaN. They
        /// need to stay matched.
        /// </summary>
        private bool ShouldSerializeFitType()
        {
            return FitType != C1.Chart.FitType.Linear;
        }

        private bool ShouldSerializeOrder()
        {
            return Order != 2;
        }

        private bool ShouldSerializeSampleCount()
        {
            return SampleCount != 200;
        }

        private bool ShouldSerializeMinX()
        {
            return !double.IsNaN(MinX);
        }

        private bool ShouldSerializeMaxX()
        {
            return !double.IsNaN(MaxX);
        }

        /// <summary>
        /// This table extends SeriesProps, so a trend line saves every Series property plus the
        /// five fit settings.
        /// </summary>
        internal class TrendLineProps : Series.SeriesProps<TrendLine>
        {
            private const string FITTYPE = "FitType";
            private const string ORDER = "Order";
            private const string SAMPLECOUNT = "SampleCount";
            private const string MINX = "MinX";
            private const string MAXX = "MaxX";

            public TrendLineProps()
            {
                RegisterProp(FITTYPE, (b, o) => b.WriteEnum(FITTYPE, o.FitType, C1.Chart.FitType.Linear), (b, o) => o.FitType = b.ReadEnum<C1.Chart.FitType>());
                RegisterProp(ORDER, (b, o) => b.WriteInt(ORDER, o.Order, 2), (b, o) => o.Order = b.ReadInt());
                RegisterProp(SAMPLECOUNT, (b, o) => b.WriteInt(SAMPLECOUNT, o.SampleCount, 200), (b, o) => o.SampleCount = b.ReadInt());
                // NaN is the skip value for both bounds, so an unset bound is not written and
                // reads back as the calculator's own default.
                RegisterProp(MINX, (b, o) => b.WriteDouble(MINX, o.MinX, double.NaN), (b, o) => o.MinX = b.ReadDouble());
                RegisterProp(MAXX, (b, o) => b.WriteDouble(MAXX, o.MaxX, double.NaN), (b, o) => o.MaxX = b.ReadDouble());
            }
        }
        private static readonly TrendLineProps ReportPropsTable = new TrendLineProps();
        #endregion //Serialization

        #endregion //Internal Implementation
    }
}
