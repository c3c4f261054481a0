/*
 * Both converters turn an Ether data type and a zero-based number into a title: the word
 * App.GetWord returns for the type's key, followed by the one-based number. Only EtherBarcode,
 * EtherData and EtherDataStr are named. Any other type, a type of -1, or a first value that is not
 * a boxed Int32 shows "-".
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static JalneZo.Common;

namespace JalneZo.Converter
{
    /// <summary>
    /// EthertとCOでの上位受信バインド先データ変換クラス
    /// </summary>
    internal class EtherDataInConverter: IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }

            // values[1] is read only inside the three named cases; EtherDataStr with values[1] = 3
            // ends in "4".
            if ((int)values[0] != -1) {
                switch ((int)values[0]) {
                    case (int)DataTypeClass.EtherBarcode:
                        ret = App.GetWord("Etherバーコード") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherData:
                        ret = App.GetWord("Ether整数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherDataStr:
                        ret = App.GetWord("Ether小数") + ((int)values[1] + 1).ToString();
                        break;
                    // Non-Ether types, such as TMR, are left to other converters and show "-"
                    // here.
                    default:
                        ret = "-";
                        break;
                }
            }
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString().Split(':');
        }

        #endregion
    }

    /// <summary>
    /// ValueConversion is descriptive metadata only; WPF does not check it at run time, and this
    /// converter returns strings.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(bool))]
    internal class EtherWriteItemTitleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// Gives the same result as EtherDataInConverter for every input.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }

            if ((int)values[0] != -1) {
                switch ((int)values[0]) {
                    case (int)DataTypeClass.EtherBarcode:
                        ret = App.GetWord("Etherバーコード") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherData:
                        ret = App.GetWord("Ether整数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherDataStr:
                        ret = App.GetWord("Ether小数") + ((int)values[1] + 1).ToString();
                        break;
                    default:
                        ret = "-";
                        break;
                }
            }
            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToString().Split(':');
        }

        #endregion
    }
}
