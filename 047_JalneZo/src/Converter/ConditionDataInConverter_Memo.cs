/*
 * Looks up the memo text of one signal on the controller currently shown on the tab, for display
 * through a WPF multi-binding. Convert reads the data type from values[0], the zero-based signal
 * index from values[1] and, for module-based stores, a one-based module ID from values[2]. It
 * picks the matching list in that controller's IOData and returns the entry's Memo. A sentinel,
 * out-of-range or unlisted combination leaves the result as an empty string. ConvertBack only
 * splits the bound text at colons.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace JalneZo.Converter
{
    /// <summary>
    /// No controller is passed in. Every lookup goes through
    /// MotoData.m_CommonData.TabDisplayData.DisplayNo, so the text follows whichever tab is
    /// selected when the binding is evaluated.
    /// </summary>
    class ConditionDataInConverter_Memo : IMultiValueConverter
    {
        #region "IMultiValueConverter メンバ"

        /// <summary>
        /// Expects at least two values. A third value holding the module ID is also needed for
        /// Input, Output and Flag on any controller other than SiO or EldaRa.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //null の場合拒否。
            if (values == null) return true;

            // Stays empty unless a case below finds an entry, so it is also the answer for data
            // types the switch does not list.
            string result = "";

            //オブジェクトのタイプが違う場合拒否
            if (values[0].GetType().Name != "Int32") return result;

            //入っていない場合 は拒否
            if ((int)values[0] == -1 || (int)values[1] == -1) return "";

            // The switch on values[0] picks the signal family. The -1 check above has already
            // turned away an unselected type or signal. Any value that is not one of the listed
            // DataTypeClass members skips every case and returns the empty string.
            switch ((int)values[0])
            {
                // Input chooses its store by controller type: the flat SiO_Data list, MiOX_ID_Data
                // for MiOX, or MiO_ID_Data for the rest.
                case (int)Common.DataTypeClass.Input :
                    // A SiO controller is handled the same as EldaRa. Both read SiO_Data by signal
                    // index alone and ignore values[2].
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        // The index is checked on both ends against IN.Count. For example, with 32
                        // inputs an index of 40 returns an empty string instead of reading the
                        // list.
                        if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.IN.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.IN[(int)values[1]].Memo;
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        // The module ID is one-based, so values[2] = 3 reads MiOX_ID_Data[2]. An
                        // ID of zero or less selects no module and leaves the memo empty.
                        if ((int)values[2] > 0)
                        {
                            // The signal index is compared with the IN count of the module chosen
                            // by the ID. For example, values[2] = 2 and values[1] = 5 read
                            // MiOX_ID_Data[1].IN[5].Memo when that module has more than five
                            // inputs.
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].IN.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].IN[(int)values[1]].Memo;
                            }
                        }
                    }
                    else 
                    {
                        // Every type other than SiO, EldaRa or MiOX reads MiO_ID_Data, using the same
                        // one-based ID rule.
                        if ((int)values[2] > 0)
                        {
                            // Same one-based rule for MiO_ID_Data: ID 1 is element 0, and its IN
                            // list supplies the memo when values[1] is below that list's count.
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].IN.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].IN[(int)values[1]].Memo;
                            }
                        }
 
                    }
                    break;
                // Output mirrors Input branch for branch, reading the OUT lists of the same three
                // stores.
                case (int)Common.DataTypeClass.Output:
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.OUT.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.OUT[(int)values[1]].Memo;
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        if ((int)values[2] > 0)
                        {
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].OUT.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].OUT[(int)values[1]].Memo;
                            }
                        }
                    }
                    else
                    {
                        if ((int)values[2] > 0)
                        {
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].OUT.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].OUT[(int)values[1]].Memo;
                            }
                        }
                    }
                    break;
                // Flag also mirrors Input and reads FLAG lists. On this tab-based path MiOX keeps
                // its own branch into MiOX_ID_Data.
                case (int)Common.DataTypeClass.Flag:
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.FLAG.Count)
                        {
                            result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.SiO_Data.FLAG[(int)values[1]].Memo;
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        if ((int)values[2] > 0)
                        {
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].FLAG.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[(int)values[2] - 1].FLAG[(int)values[1]].Memo;
                            }
                        }
                    }
                    else
                    {
                        if ((int)values[2] > 0)
                        {
                            if (0 <= (int)values[2] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].FLAG.Count)
                            {
                                result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[(int)values[2] - 1].FLAG[(int)values[1]].Memo;
                            }
                        }
                    }
                    break;
                // GFlag and the cases after it use controller-wide lists indexed by values[1]
                // alone. They make no controller-type test and never read values[2].
                case (int)Common.DataTypeClass.GFlag:
                    if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_GFLAG.Count)
                    {
                        result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_GFLAG[(int)values[1]].Memo;
                    }
                    break;
                // MiO_IN and MiO_OUT are read directly, whatever the controller type, with the
                // same two-sided range check.
                case (int)Common.DataTypeClass.MiO_Input:
                    if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_IN.Count)
                    {
                        result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_IN[(int)values[1]].Memo;
                    }
                    break;
                case (int)Common.DataTypeClass.MiO_Output:
                    if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_OUT.Count)
                    {
                        result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_OUT[(int)values[1]].Memo;
                    }
                    break;
                // GFlag2 takes its memo from MiOX_FLAG, again by signal index only.
                case (int)Common.DataTypeClass.GFlag2:
                    if (0 <= (int)values[1] && (int)values[1] < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_FLAG.Count)
                    {
                        result = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_FLAG[(int)values[1]].Memo;
                    }
                    break;
            }

            // Either a Memo from one of the lists or the empty string set at the start.
            return result;
        }

        /// <summary>
        /// Splits the bound text into parts at each colon. For "3:12" the bindings receive the
        /// strings "3" and "12", not integers.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            string[] result;

            result = value.ToString().Split(':');

            return result;
        }

        #endregion
    }
}
