using System;

// Double extensions
internal static class DoubleExtensions
{
  // Tolerance used to decide whether two doubles are close enough to be considered equal.
  internal const double Tolerance = (0.01);

  // Test if a double is equal within a tolerance range to another double.
  public static bool AlmostEquals(this double a, double b)
  { return (Math.Abs(a - b) <= Tolerance); }

  // Test if a double is less than or approximately equal to another double.
  public static bool IsLessOrEqual(this double a, double b)
  { return ((a < b) || Math.Abs(a - b) <= Tolerance); }

  // Test if a double is greater or approximately equal to another double.
  public static bool IsGreaterOrEqual(this double a, double b)
  { return ((a > b) || Math.Abs(a - b) <= Tolerance); }

  // Test if a double is less than but not equal within a tolerance range to another double.
  public static bool IsLessThan(this double a, double b)
  { return ((a < b) && Math.Abs(a - b) > Tolerance); }

  // Test if a double is greater and not equal within a tolerance range to another double.
  public static bool IsGreaterThan(this double a, double b)
  { return ((a > b) && Math.Abs(a - b) > Tolerance); }
}
