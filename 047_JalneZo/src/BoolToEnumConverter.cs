/*
 * Binds an enum-valued source to a bool target by comparing text. Convert reports whether the
 * value's string equals the parameter's string. ConvertBack parses the parameter into the target
 * enum only when the bool is true and otherwise leaves the source unchanged.
 */
using System;
using System.Windows.Data;

namespace JalneZo
{
    [ValueConversion(typeof(Enum), typeof(bool))]
    class BoolToEnumConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // valueがenumの値(param)と同じならtrue
            if (value == null || parameter == null) return false;
            // The comparison is by string, so the parameter can be the member name written as
            // plain text; for example, value Lamp with parameter "Lamp" gives true.
            return value.ToString() == parameter.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null) return Binding.DoNothing;
            // valueがtrue(RadioButtonが有効になる)ならenum値をparamから返す
            if ((bool)value)
            {
                // enumの型とenumの値をバインド先のbindingpathパラメータから作る
                return Enum.Parse(targetType, parameter.ToString());
            }
            // 何もしない
            return Binding.DoNothing;
        }
    }
}
