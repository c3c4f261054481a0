using System;
using System.Windows;
using System.Windows.Data;

namespace JalneZo
{
    /// <summary>
    /// Maps a zero-based index to the one-based number shown in the view and back again.
    /// </summary>
    internal class IndexConverter : IValueConverter
    {
        /// <summary>
        /// Converts a zero-based index into a one-based number for the view.
        /// -1 is shown as an empty string.
        /// </summary>
        /// <param name="value">Value given from the view.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">Optional parameter specified in XAML.</param>
        /// <param name="culture">Culture of the binding.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only boxed Int32 values are shifted; any other type passes through unchanged, and a
            // null value throws here.
            if (value.GetType().Name == "Int32")
            {
                // Index 0 shows as 1, index 4 as 5.
                if ((int)value >= 0)
                {
                    return (int)value + 1;
                }
                else if ((int)value == -1)
                {
                    return "";
                }
            }
            return value;
        }

        /// <summary>
        /// Converts a one-based number from the view back into a zero-based index.
        /// </summary>
        /// <param name="value">Value set in the view.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">Optional parameter specified in XAML.</param>
        /// <param name="culture">Culture of the binding.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.GetType().Name == "String")
            {
                // Text such as "3" goes back as the string "2", not an int; text that is not a
                // number or is below 1 falls through to the parameter handling.
                if (int.TryParse(value.ToString(), out int index))
                {
                    if (index >= 1)
                    {
                        return (index - 1).ToString();
                    }
                }
            }

            // SelectedIndexに-1をセットするとSelectedItemもNULLをセットしてしまうため、SelectedItemのunsetを返す
            var paramString = parameter as string;
            // With no parameter the target is left unchanged; with one, the parameter names a
            // member of the target enum.
            return paramString == null ? DependencyProperty.UnsetValue : Enum.Parse(targetType, paramString);
        }
    }
}
