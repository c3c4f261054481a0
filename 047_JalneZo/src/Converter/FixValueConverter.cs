/*
 * Shows one fixed text for a FixTextNoClass value: No1 picks the entry in FixTextDataList, and No2
 * is passed to that entry's GetData. Values of any other type pass through unchanged.
 */
using static JalneZo.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneZo.Converter
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    internal class FixValueConverter : IValueConverter
    {
        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null && value.GetType().Name == "FixTextNoClass") {
                if (value != null) {
                    // Either number at -1 means no fixed text is chosen, which shows as an empty
                    // string.
                    if (((FixTextNoClass)value).No1 != -1 && ((FixTextNoClass)value).No2 != -1) {
                        return MotoData.m_CommonData.FixTextDataList[((FixTextNoClass)value).No1].GetData(((FixTextNoClass)value).No2);
                    } else {
                        return "";
                    }
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // ConvertBack ignores the value and parses the converter parameter as a name of the
            // target enum; without a string parameter, UnsetValue tells the binding not to update
            // its source.
            string s = parameter as string;
            if (s == null)
                return DependencyProperty.UnsetValue;
            return Enum.Parse(targetType, s);
        }

        #endregion
    }
}
