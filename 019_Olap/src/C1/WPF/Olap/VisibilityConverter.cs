namespace C1.WPF.Olap
{
  using System;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// Converts <see cref="Boolean"/> values to <see cref="System.Windows.Visibility"/>.
  /// </summary>
  public class VisibilityConverter : IValueConverter
  {
    /// <summary>
    /// Converts a Boolean value to <see cref="System.Windows.Visibility"/>.
    /// </summary>
    /// <param name="value">The <see cref="Boolean"/> value to convert.</param>
    /// <param name="targetType">The target binding type.</param>
    /// <param name="parameter">Optional parameter for the converter.</param>
    /// <param name="culture">Current culture (as required by the interface).</param>
    /// <returns><see cref="System.Windows.Visibility.Visible"/> if the value is true, <see cref="System.Windows.Visibility.Collapsed"/> otherwise.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The direction is chosen from the value and target types, so the same logic serves both
      // Convert and ConvertBack.
      if (value is bool && targetType == typeof(Visibility))
      {
        var b = (bool)value;
        // False maps to Collapsed, never Hidden.
        return b ? Visibility.Visible : Visibility.Collapsed;
      }

      if (value is Visibility && targetType.GetNonNullableType() == typeof(bool))
      {
        var visibility = (Visibility)value;
        // Both Hidden and Collapsed give false.
        return visibility == Visibility.Visible;
      }

      // Any other combination of value and target type is returned unchanged.
      return value;
    }

    /// <summary>
    /// Converts back a <see cref="System.Windows.Visibility"/> value to it's <see cref="Boolean"/> representation.
    /// </summary>
    /// <param name="value">The <see cref="System.Windows.Visibility"/> value to convert.</param>
    /// <param name="targetType">The target binding type.</param>
    /// <param name="parameter">Optional parameter for the converter.</param>
    /// <param name="culture">Current culture (as required by the interface).</param>
    /// <returns>True if the value is Visible, false otherwise.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Delegating works because Convert already handles Visibility to bool when the target is
      // bool.
      return Convert(value, targetType, parameter, culture);
    }
  }
}
