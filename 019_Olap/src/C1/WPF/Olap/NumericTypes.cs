using System;

namespace C1.WPF.Olap
{
    /// <summary>
    /// Tells the numeric field types, which get number formats, aggregates and number filters.
    /// </summary>
    internal static class NumericTypes
    {
        /// <summary>
        /// Gets whether a type, or the type under a nullable, is stored as a number (enumerations included).
        /// </summary>
        internal static bool IsNumber(Type type)
        {
            if (type == null)
                return false;
            TypeCode tc = Type.GetTypeCode(Nullable.GetUnderlyingType(type) ?? type);
            return tc >= TypeCode.SByte && tc <= TypeCode.Decimal;
        }

        /// <summary>
        /// Gets whether a type, or the type under a nullable, is a number other than an enumeration.
        /// </summary>
        internal static bool IsNumeric(Type type)
        {
            return IsNumber(type) && !(Nullable.GetUnderlyingType(type) ?? type).IsEnum;
        }
    }
}
