// Stand-in for the chart core's helpers (C1.Chart): MathUtils and DataUtils. Only the members the chart parts call.
using System;
using System.Globalization;

namespace C1.Chart
{
    /// <summary>Numeric helpers.</summary>
    public static class MathUtils
    {
        /// <summary>Gets the smallest of the values.</summary>
        public static double Min(params double[] values)
        {
            double min = double.PositiveInfinity;
            foreach (double v in values)
                min = Math.Min(min, v);
            return min;
        }
    }

    /// <summary>Data conversion helpers.</summary>
    public static class DataUtils
    {
        /// <summary>
        /// Converts a data item to a double: null and DBNull give NaN, a date gives its OLE automation value.
        /// </summary>
        public static double ToDouble(object value)
        {
            if (value == null || value is DBNull)
                return double.NaN;
            if (value is DateTime)
                return ((DateTime)value).ToOADate();
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }
}
