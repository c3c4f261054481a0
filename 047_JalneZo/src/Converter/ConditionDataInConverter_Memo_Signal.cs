/*
 * Does the same memo lookup as the tab-based converter, but for a controller chosen by the
 * binding. values[3] is that controller's index into lstCtrlData, values[0] the data type,
 * values[1] the zero-based signal index and values[2] the one-based module ID. After the sentinel
 * checks, the switch picks a list in that controller's IOData and returns the entry's Memo,
 * otherwise an empty string. An exception raised during the lookup is shown in a message box, and
 * the current result is still returned.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace JalneZo.Converter
{
    /// <summary>
    /// Because the controller index arrives through the binding, the text does not depend on which
    /// tab is displayed.
    /// </summary>
    class ConditionDataInConverter_Memo_Signal : IMultiValueConverter
    {
        #region "IMultiValueConverter メンバ"

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Declared before the try so that the catch path can still return it. It remains empty
            // unless a lookup succeeds.
            string result = "";

            try
            {
                //null の場合拒否。
                if (values == null) return true;

                //オブジェクトのタイプが違う場合拒否
                if (values[0].GetType().Name != "Int32") return result;

                // values[1] and values[3] must be boxed ints before they are cast; anything else
                // yields an empty string. values[2] is not tested here and is cast only inside the
                // module-based branches.
                if (!(values[1] is int) || !(values[3] is int)) return result;

                //入っていない場合 は拒否
                if ((int)values[0] == -1 || (int)values[1] == -1 || (int)values[3] == -1) return result;

                //コントローラ番号と信号番号
                int ctrlNo = (int)values[3];
                // Copied once so that every branch below indexes with the same controller and
                // signal.
                int signalNo = (int)values[1];

                // The data type in values[0] picks the family. Types the switch does not list
                // return the empty result.
                switch ((int)values[0])
                {
                    case (int)Common.DataTypeClass.Input:
                        // Input branches on the chosen controller's own type rather than on the
                        // tab's controller.
                        if (MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                        {
                            if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.IN.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.IN[signalNo].Memo;
                            }
                        }
                        else if (MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                        {
                            // The ID is one-based: values[2] = 1 selects MiOX_ID_Data[0]. Zero or
                            // a negative ID means no module, and the result stays empty.
                            if ((int)values[2] > 0)
                            {
                                if (0 <= (int)values[2] && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_ID_Data[(int)values[2] - 1].IN.Count)
                                {
                                    result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_ID_Data[(int)values[2] - 1].IN[signalNo].Memo;
                                }
                            }
                        }
                        else
                        {
                            if ((int)values[2] > 0)
                            {
                                if (0 <= (int)values[2] && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].IN.Count)
                                {
                                    result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].IN[signalNo].Memo;
                                }
                            }
                        }
                        break;
                    // Output repeats the Input branches against the OUT lists.
                    case (int)Common.DataTypeClass.Output:
                        if (MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                        {
                            if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.OUT.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.OUT[signalNo].Memo;
                            }
                        }
                        else if (MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                        {
                            if ((int)values[2] > 0)
                            {
                                if (0 <= (int)values[2] && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_ID_Data[(int)values[2] - 1].OUT.Count)
                                {
                                    result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_ID_Data[(int)values[2] - 1].OUT[signalNo].Memo;
                                }
                            }
                        }
                        else
                        {
                            if ((int)values[2] > 0)
                            {
                                if (0 <= (int)values[2] && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].OUT.Count)
                                {
                                    result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].OUT[signalNo].Memo;
                                }
                            }
                        }
                        break;
                    // Unlike the current-tab converter, flags here have no separate MiOX branch.
                    // Every type other than SiO or EldaRa reads MiO_ID_Data.
                    case (int)Common.DataTypeClass.Flag:
                        if (MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[ctrlNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                        {
                            if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.FLAG.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.SiO_Data.FLAG[signalNo].Memo;
                            }
                        }
                        else
                        {
                            if ((int)values[2] > 0)
                            {
                                // For example, on a MiOX controller with values[2] = 2 and
                                // signalNo = 4, this reads MiO_ID_Data[1].FLAG[4].Memo.
                                if (0 <= (int)values[2] && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].FLAG.Count)
                                {
                                    result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_ID_Data[(int)values[2] - 1].FLAG[signalNo].Memo;
                                }
                            }
                        }
                        break;
                    // GFlag and the cases after it ignore values[2] and the controller type. They
                    // index a controller-wide list by signalNo with a two-sided range check.
                    case (int)Common.DataTypeClass.GFlag:
                        if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_GFLAG.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_GFLAG[signalNo].Memo;
                        }
                        break;
                    case (int)Common.DataTypeClass.MiO_Input:
                        if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_IN.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_IN[signalNo].Memo;
                        }
                        break;
                    case (int)Common.DataTypeClass.MiO_Output:
                        if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_OUT.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiO_OUT[signalNo].Memo;
                        }
                        break;
                    case (int)Common.DataTypeClass.GFlag2:
                        if (0 <= signalNo && signalNo < MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_FLAG.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[ctrlNo].IOData.MiOX_FLAG[signalNo].Memo;
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any exception thrown in the try lands here, for example an index beyond
                // lstCtrlData or a module ID beyond the module list. The user sees its message,
                // and the converter still returns the current result.
                System.Windows.MessageBox.Show(ex.Message);
            }

            // A memo string when a lookup matched, otherwise the empty string.
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] result;

            // Same colon split as the tab-based converter, so "2:7" becomes the strings "2" and
            // "7".
            result = value.ToString().Split(':');

            return result;
        }

        #endregion
    }
}
