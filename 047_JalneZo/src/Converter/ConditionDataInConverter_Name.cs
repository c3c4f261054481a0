/*
 * Builds the label of one condition input: values[0] selects the data type, values[1] holds a
 * zero-based number that is shown one-based, and values[2] holds a unit ID. For Input, Output and
 * Flag the label gets an "ID.x " prefix. How that digit is derived depends on whether the
 * controller on the currently displayed tab is MiO or MiOX. The string "-" is both the result for
 * anything unresolved and the signal that no prefix is added.
 */
using static JalneZo.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace JalneZo.Converter
{
    /// <summary>
    /// 制御データ名称
    /// </summary>
    internal class ConditionDataInConverter_Name : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            // A first value that is not a boxed Int32, such as WPF's unset placeholder while the
            // binding starts, returns "-" before any cast is tried.
            if (values[0].GetType().Name != "Int32") { return ret; }

            if ((int)values[0] != -1) {
                switch ((int)values[0]) {
                    case (int)DataTypeClass.Input:
                        // Example: type Input with values[1] = 4 gives "IN5".
                        ret = "IN" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Output:
                        ret = "OUT" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Flag:
                        ret = "FLAG" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.GFlag:
                        ret = "G-FLAG" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.MiO_Input:
                        ret = "MiO-IN" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.MiO_Output:
                        ret = "MiO-OUT" + ((int)values[1] + 1).ToString();
                        break;
                    // Produces the same "G-FLAG" text as GFlag, so both types read alike.
                    case (int)DataTypeClass.GFlag2:  //G-FLAG追加
                        ret = "G-FLAG" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EMG:
                        ret = "EMG";
                        break;
                    default:
                        ret = "-";
                        break;
                }
            } else {
                ret = "-";
            }
            // Only the three plain I/O types can carry an ID, and a values[2] of zero or less
            // leaves the label unprefixed.
            if (ret != "-") {
                if (((int)values[0] == (int)DataTypeClass.Input) || ((int)values[0] == (int)DataTypeClass.Output) || ((int)values[0] == (int)DataTypeClass.Flag)) {
                    if ((int)values[2] > 0) {
                        // The controller type comes from lstCtrlData at TabDisplayData.DisplayNo,
                        // not from the bound values, so the prefix follows the tab being shown.
                        if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX) {
                            // MiOX shows the ID one lower in hex: values[2] = 11 with Output index
                            // 0 gives "ID.A OUT1".
                            ret = "ID." + ((int)values[2] - 1).ToString("X1") + " " + ret;
                        } else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiO) {
                            // MiO shows values[2] itself in hex, so 11 gives "ID.B OUT1"; any
                            // other controller type keeps the label unprefixed.
                            ret = "ID." + ((int)values[2]).ToString("X1") + " " + ret;
                        }
                    }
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
