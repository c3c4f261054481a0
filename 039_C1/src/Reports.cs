/*
 * Implements two report aggregates and helpers for converting and formatting script values. Both
 * aggregates read a numeric argument, collect the numbers in the scope, sort them ascending with
 * the shared double comparer, and return either the value at a given rank or an interpolated
 * percentile. Either one yields null when the argument or the data rule a result out.
 * ValueConverter turns script values into strings, booleans, numbers, dates or other target types;
 * its instance overloads take the culture from the abstract Culture property. LabeledIdentifier
 * pairs a name with an id and assigns ids from a shared counter when none is given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using C1.WPF.FlexReport;

using Utils = C1.WPF.Document.Utils;

  /// <summary>
  /// Returns the value at a 1-based rank in ascending order, so with values {5, 1, 3} and argument
  /// 2 the sorted array is {1, 3, 5} and the result is 3.
  /// </summary>
  internal class NthSmallestAggregate :
    ListAggregateBase
  {
    protected override object ComputeResult(ReportScriptContext rf, DataHandler dataHandler, ScriptNode valueNode, ScriptNode argumentNode, ScriptNode scopeNode)
    {
      double value;
      // A missing or non-numeric argument gives null rather than an error.
      if (!TryEvaluateFirst(rf, dataHandler, argumentNode, out value))
        return null;
      // The cast truncates, so an argument of 2.9 selects rank 2.
      int quartile = (int)value;

      double[] array;
      CollectValues(rf, dataHandler, valueNode, scopeNode, out array);
      // Ranks outside 1..Length, or an empty scope, give null instead of an index exception.
      if (array.Length == 0 || quartile < 1 || quartile > array.Length)
        return null;

      Array.Sort<double>(array, DoubleDirectionComparer.Ascending);

      return array[quartile - 1];
    }

    public override AggregateFunctionInfo Descriptor
    {
      get { return AggregateFunctionInfo.NthSmallest; }
    }
  }

  internal class PercentileAggregate :
    ListAggregateBase
  {
    protected override object ComputeResult(ReportScriptContext rf, DataHandler dataHandler, ScriptNode valueNode, ScriptNode argumentNode, ScriptNode scopeNode)
    {
      double value;
      if (!TryEvaluateFirst(rf, dataHandler, argumentNode, out value))
        return null;
      // Only percents from 0 to 100 inclusive are accepted; anything else gives null.
      if (value < 0 || value > 100)
        return null;

      double[] array;
      CollectValues(rf, dataHandler, valueNode, scopeNode, out array);
      
      return CalculatePercentile(array, value);
    }

    /// <summary>
    /// Uses the (n + 1) rank method: the position is percent/100 times (n + 1), clamped to the
    /// first and last ranks. With n = 4, 0% gives position 0, clamped to array[0]; 40% gives
    /// exactly 2.0, so array[1]; 100% gives 5, clamped to array[3].
    /// </summary>
    private object CalculatePercentile(double[] array, double percent)
    {
      int n = array.Length;
      if (n == 0)
        return null;
      // A single value is every percentile, so it is returned without sorting.
      if (n == 1)
        return array[0];

      // Sorts the collected array in place; the rank arithmetic below assumes ascending order.
      Array.Sort<double>(array, DoubleDirectionComparer.Ascending);
      
      double position = (percent / 100.0) * (n + 1);
      int index;
      
      // A position within 1E-10 of a whole number is treated as an exact rank, so floating error
      // such as 1.9999999999999 still selects rank 2 rather than interpolating.
      if (IsNearInteger(position, out index))
      {
        if (index < 1) index = 1;
        if (index > n) index = n;
        return array[index - 1];
      }

      // Truncation gives the lower neighbouring rank; at 10% with n = 4 the position is 0.5, so
      // index is 0 and the first value is returned.
      index = (int)position;
      
      if (index < 1)
        return array[0];
      // A fractional position past the last rank has no upper neighbour, so the largest value is
      // returned.
      if (index >= n)
        return array[n - 1];
      
      // For a fractional position, this interpolates linearly between the two neighbouring ranks
      // by the fractional part. With n = 4 and position 2.3, the result is
      // array[1] + 0.3 * (array[2] - array[1]).
      return array[index - 1] + (position - index) * (array[index] - array[index - 1]);
    }

    /// <summary>
    /// Rounds by adding 0.5 and truncating, which rounds half up for the non-negative positions
    /// passed here, and reports whether the value was already that close to the rounded integer.
    /// </summary>
    private bool IsNearInteger(double value, out int result)
    {
      result = (int)(value + 0.5);
      return Math.Abs(value - result) < 1E-10;
    }

    public override AggregateFunctionInfo Descriptor
    {
      get { return AggregateFunctionInfo.Percentile; }
    }
  }

  /// <summary>
  /// Orders doubles by the sign of their difference, negated for descending order; the static
  /// Ascending and Descending instances are the ones the aggregates share.
  /// </summary>
  internal class DoubleDirectionComparer : IComparer<double>
  {
    public static readonly DoubleDirectionComparer Ascending = new DoubleDirectionComparer(SortDirection.Ascending);
    public static readonly DoubleDirectionComparer Descending = new DoubleDirectionComparer(SortDirection.Descending);

    private readonly SortDirection _direction;

    public DoubleDirectionComparer(SortDirection direction)
    {
      _direction = direction;
    }

    public int Compare(double a, double b)
    {
      double result = a - b;

      if (_direction == SortDirection.Descending)
        result *= -1;

      if (result < 0)
        return -1;
      if (result > 0)
        return 1;
      return 0;
    }
  }

  /// <summary>
  /// Same ordering rule as the double comparer, applied to int differences.
  /// </summary>
  internal class IntDirectionComparer : IComparer<int>
  {
    public static readonly IntDirectionComparer Ascending = new IntDirectionComparer(SortDirection.Ascending);
    public static readonly IntDirectionComparer Descending = new IntDirectionComparer(SortDirection.Descending);

    private readonly SortDirection _direction;

    public IntDirectionComparer(SortDirection direction)
    {
      _direction = direction;
    }

    public int Compare(int a, int b)
    {
      int result = a - b;

      if (_direction == SortDirection.Descending)
        result *= -1;

      if (result < 0)
        return -1;
      if (result > 0)
        return 1;
      return 0;
    }
  }

	#region Expression evaluation support

	/// <summary>
	/// Subclasses supply the culture and the type lookup; every instance overload here forwards to
	/// a static version using that Culture.
	/// </summary>
	internal abstract class ValueConverter
	{
		public abstract object LookupValue(string typeName);

		/// <summary>
		/// The format string is applied only to the listed primitive and DateTime types; null and
		/// DBNull become an empty string and strings pass through unchanged.
		/// </summary>
		public static string FormatValue(object value, CultureInfo culture, string format)
		{
			// Types not listed here fall back to ToString without the culture.
			if (value == null || value == DBNull.Value)
				return string.Empty;
			else if (value is string)
				return (string)value;
			else if (value is byte)
				return ((byte)value).ToString(format, culture);
			else if (value is int)
				return ((int)value).ToString(format, culture);
			else if (value is short)
				return ((short)value).ToString(format, culture);
			else if (value is int)
				return ((int)value).ToString(format, culture);
			else if (value is long)
				return ((long)value).ToString(format, culture);
			else if (value is uint)
				return ((uint)value).ToString(format, culture);
			else if (value is ushort)
				return ((ushort)value).ToString(format, culture);
			else if (value is uint)
				return ((uint)value).ToString(format, culture);
			else if (value is ulong)
				return ((ulong)value).ToString(format, culture);
			else if (value is decimal)
				return ((decimal)value).ToString(format, culture);
			else if (value is float)
				return ((float)value).ToString(format, culture);
			else if (value is double)
				return ((double)value).ToString(format, culture);
			else if (value is DateTime)
				return ((DateTime)value).ToString(format, culture);
			else
				return value.ToString();
		}
		/// <summary>
		/// Same dispatch as the overload above but without a format string, so each type uses its
		/// default format for the culture.
		/// </summary>
		public static string FormatValue(object value, CultureInfo culture)
		{
			if (value == null || value == DBNull.Value)
				return string.Empty;
			else if (value is string)
				return (string)value;
			else if (value is byte)
				return ((byte)value).ToString(culture);
			else if (value is int)
				return ((int)value).ToString(culture);
			else if (value is short)
				return ((short)value).ToString(culture);
			else if (value is int)
				return ((int)value).ToString(culture);
			else if (value is long)
				return ((long)value).ToString(culture);
			else if (value is uint)
				return ((uint)value).ToString(culture);
			else if (value is ushort)
				return ((ushort)value).ToString(culture);
			else if (value is uint)
				return ((uint)value).ToString(culture);
			else if (value is ulong)
				return ((ulong)value).ToString(culture);
			else if (value is decimal)
				return ((decimal)value).ToString(culture);
			else if (value is float)
				return ((float)value).ToString(culture);
			else if (value is double)
				return ((double)value).ToString(culture);
			else if (value is DateTime)
				return ((DateTime)value).ToString(culture);
			else
				return value.ToString();
		}
		/// <summary>
		/// Unlike FormatValue, values that Utils.IsNull accepts produce the library's Null text
		/// instead of an empty string.
		/// </summary>
		public static string FormatOrNull(object value, CultureInfo culture)
		{
			if (!Utils.IsNull(value))
				return FormatValue(value, culture);
			else
				return C1.WPF.FlexReport.Strings.Null;
		}

		public string FormatValue(object value)
		{
			return FormatValue(value, this.Culture);
		}
		public string FormatOrNull(object value)
		{
			if (!Utils.IsNull(value))
				return this.FormatValue(value);
			else
				return C1.WPF.FlexReport.Strings.Null;
		}

		/// <summary>
		/// Only bool and numeric values convert: any nonzero number is true, and a string such as
		/// "true" fails with result false.
		/// </summary>
		public static bool TryToBoolean(object value, out bool result)
		{
			if (value is bool)
			{
				result = (bool)value;
				return true;
			}
			else if (Utils.IsNumber(value))
			{
				result = Utils.AsNumber(value) != 0;
				return true;
			}
			result = false;
			return false;
		}
		public static bool TryToNumber(object value, CultureInfo culture, bool throwOnError, out double result)
		{
			return Utils.TryCastNumber(value, culture, throwOnError, out result);
		}
    public bool TryToNumber(object value, bool throwOnError, out double result)
    {
      return Utils.TryCastNumber(value, Culture, throwOnError, out result);
    }
    /// <summary>
    /// Truncates the numeric result toward zero, so 3.8 and -3.8 become 3 and -3.
    /// </summary>
    public bool TryToInteger(object value, bool throwOnError, out int result)
    {
      double doubleResult;
      if (TryToNumber(value, throwOnError, out doubleResult))
      {
        result = (int)doubleResult;
        return true;
      }

      result = 0;
      return false;
    }
		/// <summary>
		/// DateTime values pass through; numbers are rejected outright, and other non-null values
		/// are formatted with the culture and parsed back with the same culture.
		/// </summary>
		public static bool TryToDateTime(object value, CultureInfo culture, out DateTime result)
		{
			if (value is DateTime)
			{
				result = (DateTime)value;
				return true;
			}
			else if (value != null && value != DBNull.Value && !Utils.IsNumber(value) && DateTime.TryParse(FormatValue(value, culture), culture, DateTimeStyles.None, out result))
			{
				return true;
			}
			result = default(DateTime);
			return false;
		}
		public bool TryToDateTime(object value, out DateTime result)
		{
			return TryToDateTime(value, Culture, out result);
		}
		public bool TryConvert(object value, Type type, out object result)
		{
			return TryConvert(value, type, Culture, out result);
		}
		/// <summary>
		/// Null values and values already of the target type are returned unchanged with success;
		/// otherwise the target type chooses the conversion, and string targets always succeed
		/// through FormatValue.
		/// </summary>
		public bool TryConvert(object value, Type type, CultureInfo culture, out object result)
		{
			if (Utils.IsNull(value) || value.GetType() == type)
			{
				result = value;
				return true;
			}

			result = null;

			if (type == typeof(bool))
			{
				bool b;
				if (TryToBoolean(value, out b))
					result = b;
				else
					return false;
			}
			else if (type == typeof(DateTime))
			{
				DateTime dt;
				if (TryToDateTime(value, culture, out dt))
					result = dt;
				else
					return false;
			}
			else if (type == typeof(string))
			{
				result = FormatValue(value, culture);
			}
			else if (type == typeof(byte))
			{
				double ret;
				// Each numeric branch converts through double with the throw flag set to true,
				// whatever the caller's preference, then casts to the target type.
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (byte)ret;
				else
					return false;
			}
			else if (type == typeof(sbyte))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (sbyte)ret;
				else
					return false;
			}
			else if (type == typeof(short))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (short)ret;
				else
					return false;
			}
			else if (type == typeof(ushort))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (ushort)ret;
				else
					return false;
			}
			else if (type == typeof(int))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (int)ret;
				else
					return false;
			}
			else if (type == typeof(uint))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (uint)ret;
				else
					return false;
			}
			else if (type == typeof(ulong))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (ulong)ret;
				else
					return false;
			}
			else if (type == typeof(long))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (long)ret;
				else
					return false;
			}
			else if (type == typeof(decimal))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (decimal)ret;
				else
					return false;
			}
			else if (type == typeof(float))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = (float)ret;
				else
					return false;
			}
			else if (type == typeof(double))
			{
				double ret;
				if (Utils.TryCastNumber(value, culture, true, out ret))
					result = ret;
				else
					return false;
			}
			else
			{
				// Types without a branch of their own go to the component-model converter, and any
				// exception from it is reported as a failed conversion, not rethrown.
				var converter = TypeDescriptor.GetConverter(type);

				try
				{
					result = converter.ConvertFrom(value);
				}
				catch
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Throws a plain Exception whose message describes the offending value whenever
		/// TryToNumber reports failure.
		/// </summary>
		public double ToNumber(object value, bool throwOnError)
		{
			double ret;
			if (TryToNumber(value, throwOnError, out ret))
				return ret;
			else
				throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotNumber, ScriptEvaluator.DescribeValue(value)));
		}
		public double ToNumber(object value)
		{
			return ToNumber(value, true);
		}
    /// <summary>
    /// Truncates like TryToInteger but fails by throwing instead of returning false.
    /// </summary>
    public int ToInteger(object value, bool throwOnError)
    {
      return (int)ToNumber(value, throwOnError);
    }
    public int ToInteger(object value)
    {
      return ToInteger(value, true);
    }
		/// <summary>
		/// Throws with a description of the value when it is neither a DateTime nor a parsable
		/// non-numeric value.
		/// </summary>
		public DateTime ToDateTime(object value)
		{
			DateTime ret;
			if (TryToDateTime(value, out ret))
				return ret;
			else
				throw new Exception(string.Format(Strings.ScriptEngineInvalidValueNotDateTime, ScriptEvaluator.DescribeValue(value)));
		}

		public abstract CultureInfo Culture
		{
			get;
		}
	}

	internal class LabeledIdentifier
	{
		/// <summary>
		/// Static, so one counter serves every instance; it advances only when a constructor
		/// receives no uid.
		/// </summary>
		static int _uniqueTypeID;

		public string Id { get; private set; }
		public bool IsLocked { get; private set; }
		public string Name { get; private set; }

		public LabeledIdentifier(string key)
			: this(key, null, false)
		{

		}

		/// <summary>
		/// A null key becomes an empty Name, and a null uid is replaced by the counter's current
		/// value as text, so the first generated Id is "0", then "1", and so on.
		/// </summary>
		public LabeledIdentifier(string key, string uid, bool isStatic)
		{
			Name = key ?? string.Empty;
			Id = uid ?? (_uniqueTypeID++).ToString();
			IsLocked = isStatic;
		}
	}

	#endregion
