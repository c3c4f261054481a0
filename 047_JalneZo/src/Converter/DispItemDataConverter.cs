/*
 * Turns a bound data-type code and element number into text for the received-data display: titles
 * such as "TMR3" or "COM2-SER1", memo text, or the current value read from a controller's IOData.
 * The value and Guid-based memo converters find the controller by passing a function Guid to
 * CommonData.FunctionToCt, and return "-" or "" when that index is negative. The two condition
 * converters take a controller number instead and treat -1 as controller 0. Every converter checks
 * that values[0] is a boxed Int32 before casting and ignores parameter and culture, and each
 * ConvertBack only splits the text at ':'.
 */
using static JalneZo.Common;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace JalneZo.Converter
{
    /// <summary>
    /// 上位受信データ表示
    /// </summary>
    internal class DispItemDataConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// values[0] is the data type, values[1] the zero-based element number and values[2] the
        /// Guid of the owning function. The result is that element's current Value string from the
        /// matching controller, or "-".
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }
            // Either slot at -1 means nothing is assigned, so "-" is returned without touching any
            // controller data.
            if ((int)values[0] != -1 && (int)values[1] != -1) {
                // When no controller owns the Guid, "-" is kept.
                if (values[2] is Guid && CommonData.FunctionToCt((Guid)values[2]) < 0) { return ret; }
                // FunctionToCt is called again inside each case, so the Guid is looked up twice
                // per conversion.
                switch ((int)values[0]) {
                    case (int)DataTypeClass.TMR:
                        // The controller comes from FunctionToCt on the Guid. An index out of
                        // range for the TMR list throws.
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.TMR[(int)values[1]].Value;
                        // The seconds text is appended straight after the TMR value with no
                        // separator.
                        ret += MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.TMR_sec[(int)values[1]].Value;
                        break;
                    case (int)DataTypeClass.CNT:
                        // CNT, SER, SER2 and StrSequenceCheck each index their own list with
                        // values[1]; StrSequenceCheck reads the Txt list.
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.CNT[(int)values[1]].Value;
                        break;
                    case (int)DataTypeClass.SER:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.SER[(int)values[1]].Value;
                        break;

                    // ControllerTime and ConditionMemo read one whole field of the controller, so
                    // values[1] is only checked for -1 and never used as an index.
                    case (int)DataTypeClass.ControllerTime:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.ControllerDate.Value;                        
                        break;
                    case (int)DataTypeClass.SER2:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.SER2[(int)values[1]].Value;
                        break;
                    case (int)DataTypeClass.StrSequenceCheck:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.Txt[(int)values[1]].Value;
                        break;
                    case (int)DataTypeClass.ConditionMemo:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.ConditionMemo.Value;
                        break;

                    // Types with no received value here, such as CLK or the Ether types, show "-".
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
    /// バーコードコン読取値
    /// </summary>
    internal class DispItemDataConverter_BarcodeScanValue : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// Shows the scanned text of barcode 1 or 2. Here values[1], not values[2], carries the
        /// function Guid, and there is no element number.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0] != -1) {
                // When no controller owns the Guid, "-" is kept.
                if (values[1] is Guid && CommonData.FunctionToCt((Guid)values[1]) < 0) { return ret; }
                switch ((int)values[0]) {
                    //バーコード１
                    case (int)DataTypeClass.Barcode1Status:
                    // Barcode1Status shares barcode 1's scan text with Barcode1_Match.
                    case (int)DataTypeClass.Barcode1_Match:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[1])].IOData.BARCODE.Value;
                        break;
                    //バーコード２
                    case (int)DataTypeClass.Barcode2_Match:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[1])].IOData.BARCODE2.Value;
                        break;

                    // Any other type, including the MatchNo types, yields "-".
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
    /// 照合一致No
    /// </summary>
    internal class DispItemDataConverter_BarcodeMatchNo : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// Same layout as the scan-value converter, with values[0] as the type and values[1] as the
        /// Guid, but it returns the match-number text held in BARCODE_Index or BARCODE2_Index.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0] != -1) {
                // When no controller owns the Guid, "-" is kept.
                if (values[1] is Guid && CommonData.FunctionToCt((Guid)values[1]) < 0) { return ret; }
                switch ((int)values[0]) {
                    //バーコード１
                    case (int)DataTypeClass.Barcode1Status:
                    // For Barcode1Status this converter shows barcode 1's match number, while the
                    // scan-value converter shows its scanned text.
                    case (int)DataTypeClass.Barcode1_MatchNo:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[1])].IOData.BARCODE_Index.Value;
                        break;
                    //バーコード２
                    case (int)DataTypeClass.Barcode2_MatchNo:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[1])].IOData.BARCODE2_Index.Value;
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

    /// <summary>
    /// Builds an item title. With both type and number set, it gives a name plus the one-based
    /// number, or a fixed label for types without numbers. With either at -1, only the fixed-label
    /// types get a title and the rest show "-".
    /// </summary>
    internal class DispItemTitleConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0] != -1 && (int)values[1] != -1) {
                switch ((int)values[0]) {
                    case (int)DataTypeClass.TMR:
                        // Example: TMR with values[1] = 2 gives "TMR3".
                        ret = "TMR" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.CNT:
                        ret = "CNT" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.SER:
                        ret = "SER" + ((int)values[1] + 1).ToString();
                        // values[2] becomes a Guid through its string form, so a Guid or its text
                        // both work here; a negative controller index keeps the plain "SER" title.
                        int no = CommonData.FunctionToCt(new Guid(values[2].ToString()));
                        if (no >= 0) {
                            // On a MiOX controller the SER title becomes "COM1-SER" plus the
                            // number, matching the "COM2-SER" form that SER2 always gets.
                            if (MotoData.m_CommonData.lstCtrlData[no].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX) {
                                ret = "COM1-SER" + ((int)values[1] + 1).ToString();
                            }
                        }
                        break;
                    case (int)DataTypeClass.CLK:
                        ret = "CLK" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherBarcode:
                        // The word App.GetWord returns for the key is followed by the one-based
                        // number, so EtherData with values[1] = 0 ends in "1".
                        ret = App.GetWord("Etherバーコード") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherData:
                        ret = App.GetWord("Ether整数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherDataStr:
                        ret = App.GetWord("Ether小数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Barcode1Status:
                        // Types that stand for one whole item get a label with no number.
                        ret = App.GetWord("バーコード状態");
                        break;
                    case (int)DataTypeClass.ControllerTime:
                        ret = App.GetWord("コントローラ時刻");
                        break;
                    case (int)DataTypeClass.SDcardData:
                        ret = App.GetWord("SDカードデータ");
                        break;
                    case (int)DataTypeClass.SER2:
                        ret = "COM2-SER" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.StrSequenceCheck:
                        ret = "照合テキストログ" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.StrSequenceCheckMaster:
                        ret = "照合テキストマスタ" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Barcode1_Match:
                        ret = App.GetWord("バーコード1スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode1_MatchNo:
                        ret = App.GetWord("バーコード1一致No");
                        break;
                    case (int)DataTypeClass.Barcode2_Match:
                        ret = App.GetWord("バーコード2スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode2_MatchNo:
                        ret = App.GetWord("バーコード2一致No");
                        break;
                    case (int)DataTypeClass.ConditionMemo:
                        ret = App.GetWord("条件付きメモ");
                        break;
                    default:
                        ret = "-";
                        break;
                }
            } else {
                // Reached when the type or the number is -1. Numbered types cannot be titled
                // without a number and fall to "-", while the fixed-label types below still get
                // their names.
                switch ((int)values[0]) {
                    case (int)DataTypeClass.Barcode1Status:
                        ret = App.GetWord("バーコード状態");
                        break;
                    case (int)DataTypeClass.ControllerTime:
                        ret = App.GetWord("コントローラ時刻");
                        break;
                    case (int)DataTypeClass.SDcardData:
                        ret = App.GetWord("SDカードデータ");
                        break;
                    case (int)DataTypeClass.Barcode1_Match:
                        ret = App.GetWord("バーコード1スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode2_Match:
                        ret = App.GetWord("バーコード2スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode1_MatchNo:
                        ret = App.GetWord("バーコード1一致No");
                        break;
                    case (int)DataTypeClass.Barcode2_MatchNo:
                        ret = App.GetWord("バーコード2一致No");
                        break;
                    case (int)DataTypeClass.ConditionMemo:
                        ret = App.GetWord("条件付きメモ");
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

    internal class DispItemTitleConverter_Memo : IMultiValueConverter
    {

        #region IMultiValueConverter メンバ

        /// <summary>
        /// Returns the memo of a TMR, CNT, SER, CLK or SER2 element, wrapped in parentheses, to
        /// show beside its title; the controller comes from the Guid in values[2]. Unlike the value
        /// converters, the empty string means nothing to show.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            // Starts empty, so an unset type or number produces no text.
            string ret = "";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0] != -1 && (int)values[1] != -1) {
                // When no controller owns the Guid, the memo stays empty.
                if (values[2] is Guid && CommonData.FunctionToCt((Guid)values[2]) < 0) { return ret; }
                switch ((int)values[0]) {
                    case (int)DataTypeClass.TMR:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.TMR[(int)values[1]].Memo;
                        break;
                    case (int)DataTypeClass.CNT:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.CNT[(int)values[1]].Memo;
                        break;
                    case (int)DataTypeClass.SER:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.SER[(int)values[1]].Memo;
                        break;
                    case (int)DataTypeClass.CLK:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.CLK[(int)values[1]].Memo;
                        break;
                    case (int)DataTypeClass.SER2:
                        ret = MotoData.m_CommonData.lstCtrlData[CommonData.FunctionToCt((Guid)values[2])].IOData.SER2[(int)values[1]].Memo;
                        break;
                    // These types have no per-element memo, so breaking here keeps the empty
                    // string, while an unknown type falls to "-".
                    case (int)DataTypeClass.Barcode1Status:
                    case (int)DataTypeClass.ControllerTime:
                    case (int)DataTypeClass.SDcardData:
                    case (int)DataTypeClass.EtherBarcode:
                    case (int)DataTypeClass.EtherData:
                    case (int)DataTypeClass.EtherDataStr:
                    case (int)DataTypeClass.StrSequenceCheck:
                    case (int)DataTypeClass.StrSequenceCheckMaster:
                    case (int)DataTypeClass.Barcode1_Match:
                    case (int)DataTypeClass.Barcode1_MatchNo:
                    case (int)DataTypeClass.Barcode2_Match:
                    case (int)DataTypeClass.Barcode2_MatchNo:
                    case (int)DataTypeClass.ConditionMemo:
                        break;
                    default:
                        ret = "-";
                        break;
                }
                // Example: a memo of "Start" becomes "(Start)". An empty memo or one that is
                // exactly "-" is returned as it is, and so is the "-" of an unknown type.
                if (ret != "" && ret != "-") {
                    ret = "(" + ret + ")";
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
    /// 条件付き上位受信内容
    /// </summary>
    internal class DispConditionDataInConverter : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// Gives the title of the data a condition uses, with the same names as
        /// DispItemTitleConverter. Only values[0] has to be set, and values[2], when bound, is a
        /// controller number, not a function Guid.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "-";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0]!= -1 ) {
                switch ((int)values[0]) {
                    case (int)DataTypeClass.TMR:
                        ret = "TMR" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.CNT:
                        ret = "CNT" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.SER:
                        ret = "SER" + ((int)values[1] + 1).ToString();
                        // The third value is optional, and with only two bound values the SER
                        // title stays "SER" plus its number.
                        if (values.Count() > 2) {
                            //コントローラno未指定時は0を使う
                            int ctNo = (int)values[2] == -1 ? 0 : (int)values[2];
                            // If the controller at that number is MiOX, the title becomes
                            // "COM1-SER", so values[1] = 0 gives "COM1-SER1".
                            if (MotoData.m_CommonData.lstCtrlData[ctNo].CtrlType == Common.ControllerDataClass.CtrlTypeNo.MiOX) {
                                ret = "COM1-SER" + ((int)values[1] + 1).ToString();
                            }
                        }
                        break;
                    case (int)DataTypeClass.CLK:
                        ret = "CLK" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherBarcode:
                        ret = App.GetWord("Etherバーコード") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherData:
                        ret = App.GetWord("Ether整数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.EtherDataStr:
                        ret = App.GetWord("Ether小数") + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Barcode1Status:
                        ret = App.GetWord("バーコード状態");
                        break;
                    case (int)DataTypeClass.ControllerTime:
                        ret = App.GetWord("コントローラ時刻");
                        break;
                    case (int)DataTypeClass.SDcardData:
                        ret = App.GetWord("SDカードデータ");
                        break;
                    case (int)DataTypeClass.SER2:
                        ret = "COM2-SER" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.StrSequenceCheck:
                        ret = "照合テキストログ" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.StrSequenceCheckMaster:
                        ret = "照合テキストマスタ" + ((int)values[1] + 1).ToString();
                        break;
                    case (int)DataTypeClass.Barcode1_Match:
                        ret = App.GetWord("バーコード1スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode2_Match:
                        ret = App.GetWord("バーコード2スキャン値");
                        break;
                    case (int)DataTypeClass.Barcode1_MatchNo:
                        ret = App.GetWord("バーコード1一致No");
                        break;
                    case (int)DataTypeClass.Barcode2_MatchNo:
                        ret = App.GetWord("バーコード2一致No");
                        break;
                    case (int)DataTypeClass.ConditionMemo:
                        ret = App.GetWord("条件付きメモ");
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
    /// <summary>
    /// 条件付きメモ内容
    /// </summary>
    internal class DispConditionDataInConverter_Memo : IMultiValueConverter
    {
        #region IMultiValueConverter メンバ

        /// <summary>
        /// Returns the plain memo, without parentheses, of a TMR, CNT, SER, CLK or SER2 element
        /// used by a condition. values[2] is a controller number indexing lstCtrlData directly, and
        /// "" means no memo.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null) { return true; }
            string ret = "";
            if (values[0].GetType().Name != "Int32") { return ret; }
            if ((int)values[0] != -1 && (int)values[1] != -1) {
                // The 0 is written into the bound values array itself, so every case below reads
                // values[2] as controller 0.
                if ((int)values[2] == -1)
                {
                    //コントローラno未指定時は0を入れる
                    values[2] = 0;
                }
                switch ((int)values[0])
                {
                    case (int)DataTypeClass.TMR:
                        // The element number is compared with the list's Count first, so a number
                        // past the end, such as 20 for a 16-entry list, leaves "" instead of
                        // reading the list.
                        if ((int)values[1] < MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.TMR.Count)
                        {
                            ret = MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.TMR[(int)values[1]].Memo;
                        }
                        break;
                    case (int)DataTypeClass.CNT:
                        if ((int)values[1] < MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.CNT.Count)
                        {
                            ret = MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.CNT[(int)values[1]].Memo;
                        }
                        break;
                    case (int)DataTypeClass.SER:
                        if ((int)values[1] < MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.SER.Count)
                        {
                            ret = MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.SER[(int)values[1]].Memo;
                        }
                        break;
                    case (int)DataTypeClass.CLK:
                        if ((int)values[1] < MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.CLK.Count)
                        {
                            ret = MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.CLK[(int)values[1]].Memo;
                        }
                        break;
                    case (int)DataTypeClass.SER2:
                        if ((int)values[1] < MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.SER2.Count)
                        {
                            ret = MotoData.m_CommonData.lstCtrlData[(int)values[2]].IOData.SER2[(int)values[1]].Memo;
                        }
                        break;
                    // Every other type, including ones the title converters name, has no memo here
                    // and returns "".
                    default:
                        ret = "";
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
