namespace C1.WPF.Olap
{
  using System;
  using System.Windows.Data;
  using C1.Olap;
  using C1.WPF.Olap.Resources;

  /// <summary>
  /// Converts <see cref="Subtotal"/> enumeration values to localized text representation.
  /// </summary>
  /// <remarks>
  /// Used in data-binding in OLAP controls.
  /// </remarks>
  public class SubtotalConverter : IValueConverter
  {
    /// <summary>
    /// Converts a <see cref="Subtotal"/> enumeration value to a localized text representation.
    /// </summary>
    /// <param name="value">A <see cref="Subtotal"/> enumeration value.</param>
    /// <param name="targetType">The target binding type.</param>
    /// <param name="parameter">Optional parameter for the converter.</param>
    /// <param name="culture">Current culture (as required by the interface).</param>
    /// <returns>Localized text representation of the <see cref="Subtotal"/> value.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The value must be a boxed Subtotal; unboxing null or another type throws.
      Subtotal s = (Subtotal)value;
      // The resource holds one pipe-separated name per Subtotal member, in enum order, because the
      // enum's integer value indexes the array.
      string[] funcs = Resources.Resources.SubtotalFuncs.Split('|');
      // Example: with "A|B|C" and a value of 1 this yields " (B)". The result always starts with a
      // space and wraps the trimmed name in parentheses.
      return string.Format(" ({0})", funcs[(int)s].Trim());
    }

    /// <summary>
    /// Reverse conversion (not supported).
    /// </summary>
    /// <param name="value">A <see cref="Subtotal"/> enumeration value.</param>
    /// <param name="targetType">The target binding type.</param>
    /// <param name="parameter">Optional parameter for the converter.</param>
    /// <param name="culture">Current culture (as required by the interface).</param>
    /// <returns>Should never get called.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // One-way conversion only.
      throw new NotImplementedException();
    }
  }
}
