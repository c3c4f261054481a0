/*
 * Turns an ON/OFF setting held in values[2] into the text "ON" or "OFF" for a multi-binding. Unset
 * or unrecognised input gives an empty string, and ConvertBack splits text at colons.
 */
using System;
using System.Windows.Data;

namespace JalneZo.Converter
{
    class ConditionDataInConverter_ONOFF : IMultiValueConverter
    {
        #region "IMultiValueConverter メンバ"

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //データがない場合は処理を抜ける
            if (values == null) return true;

            string result = "";

            //オブジェクトのタイプが違う場合拒否
            if (values[0].GetType().Name != "Int32") return result;

            //入っていない場合 は拒否
            if ((int)values[0] == -1 || (values[2] is int && (int)values[2] == -1)) return "";

            // values[2] must be the ONOFFNo enum itself, matched by its type name. A plain int
            // other than -1 skips to the empty result.
            if (values[2].GetType().Name == "ONOFFNo")
            {
                // The enum is cast to int to compare it with its members' values. A member other
                // than ON or OFF leaves the text empty.
                switch ((int)((Common.FunctionClass.ONOFFNo)values[2]))
                {
                    case (int)Common.FunctionClass.ONOFFNo.ON:
                        result = "ON";
                        break;
                    case (int)Common.FunctionClass.ONOFFNo.OFF:
                        result = "OFF";
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] result;
  
            result = value.ToString().Split(':');
      
            return result;
        }

        #endregion
    }
}
