using static JalneZo.Common;
using System;
using System.Windows;
using System.Windows.Data;

namespace JalneZo
{
  /// <summary>
  /// Shows the title of the fixed text at the bound index, wrapped in parentheses.
  /// </summary>
  internal class FixTextTitleConverter : IValueConverter
  {
    /// <summary>
    /// Converts the index of a fixed text into its title for the view.
    /// </summary>
    /// <param name="value">Value given from the view.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">Optional parameter specified in XAML.</param>
    /// <param name="culture">Culture of the binding.</param>
    /// <returns>The converted value.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // The null-conditional makes a null value take the empty-string branch instead of throwing.
      if (value?.GetType().Name == "Int32")
      {
        if (value != null && (int)value >= 0)
        {
          // The index must lie inside FixTextDataList; an index past its end throws.
          return "(" + MotoData.m_CommonData.FixTextDataList[(int)value].Title + ")";
        }
        else
        {
          // Negative indexes, such as an unselected -1, show nothing.
          return "";
        }
      }
      else
      {
        return "";
      }
    }

    /// <summary>
    /// Converts the value set in the view back.
    /// </summary>
    /// <param name="value">Value set in the view.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">Optional parameter specified in XAML.</param>
    /// <param name="culture">Culture of the binding.</param>
    /// <returns>The converted value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // One-way in practice: without a parameter the source is left unchanged, with one the
      // parameter is parsed as a member of the target enum.
      var paramString = parameter as string;
      return paramString == null ? DependencyProperty.UnsetValue : Enum.Parse(targetType, paramString);
    }
  }

  /// <summary>
  /// Like IndexConverter, but anything other than a non-negative Int32, including null, shows as an
  /// empty string.
  /// </summary>
  internal class FixTextNoConverter : IValueConverter
  {
    /// <summary>
    /// Converts the index of a fixed text into a one-based number for the view.
    /// </summary>
    /// <param name="value">Value given from the view.</param>
    /// <param name="targetType">The type of the binding target property.</param>
    /// <param name="parameter">Optional parameter specified in XAML.</param>
    /// <param name="culture">Culture of the binding.</param>
    /// <returns>The converted value.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      {
        if (value?.GetType().Name == "Int32")
        {
          if (value != null && (int)value >= 0)
          {
            // Index 0 shows as 1.
            return (int)value + 1;
          }
          else
          {
            return "";
          }
        }
        else
        {
          return "";
        }
      }
    }

    /// <summary>
    /// Converts the value set in the view back.
    /// </summary>
    /// <param name="value">Value set in the view.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">Optional parameter specified in XAML.</param>
    /// <param name="culture">Culture of the binding.</param>
    /// <returns>The converted value.</returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var paramString = parameter as string;
      return paramString == null ? DependencyProperty.UnsetValue : Enum.Parse(targetType, paramString);
    }
  }
}
