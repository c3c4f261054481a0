using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneZo.Converter
{
    /// <summary>
    /// Shows a panel only for EldaRa and MiOX controllers; any other controller type, or a value that
    /// is not a CtrlTypeNo, collapses it.
    /// </summary>
    internal class ControlDataConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The check matches the type name only, not its namespace, so any type named
            // CtrlTypeNo passes into the cast below. A null value throws here.
            if (value.GetType().Name == "CtrlTypeNo") {
                if ((Common.ControllerDataClass.CtrlTypeNo)value == Common.ControllerDataClass.CtrlTypeNo.EldaRa || (Common.ControllerDataClass.CtrlTypeNo)value == Common.ControllerDataClass.CtrlTypeNo.MiOX) {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter. Visibility cannot be mapped back to a controller type.
            throw new System.NotSupportedException();
        }

        #endregion
    }
}
