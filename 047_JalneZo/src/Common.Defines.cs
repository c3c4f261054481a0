/*
 * Holds the shared constants and start-up values of Common, a set of enums and int constants that
 * give DropDownItemParam.IOType and FunctionClass.FunctionTypeList values other names, a GUID
 * lookup over every controller's functions, and the change-notice parts of several nested partial
 * classes. The mapped enums take their numbers from IOType and FunctionTypeList, so renumbering
 * those lists changes every alias here with them. GetFunction walks
 * MotoData.m_CommonData.lstCtrlData controller by controller. DropDownItemParam turns a display
 * selection into a Category and SignalId pair. SelItemMoveClass keeps at most one input or output
 * kind chosen at a time.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace JalneZo
{
    /// <summary>
    /// Shared constants, the start values set by App, and the change notices of the partial
    /// classes whose other parts declare INotifyPropertyChanged.
    /// </summary>
    public partial class Common : INotifyPropertyChanged
    {
        /// <summary>
        /// Meets INotifyPropertyChanged for Common itself; the code shown here never raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Change notice of the data classes that hold a function's or a window's settings.
        /// </summary>
        public abstract class NotifyClass : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the calling property's name, so a setter can call this
            /// with no argument and bindings get the right property name.
            /// </summary>
            protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                // With no subscribers the null-conditional call does nothing, so setters are safe
                // to call before any view is bound.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 起動時に渡されたファイル(無い場合は"")
        /// </summary>
        public static string SiOFile = "";
        /// <summary>
        /// 実行ファイルのフォルダ(ログ、Excelファイルの保存先)
        /// </summary>
        public static string SYSTEM_PATH = "";
        /// <summary>
        /// 終了処理中
        /// </summary>
        public static bool CloseFlag = false;
        /// <summary>
        /// 文字量に応じたフォントサイズの倍率
        /// </summary>
        public static double FontSize_amount = 5;

        /// <summary>
        /// レジスタ(SER)の数(メモ読出しのページ割りに使う)
        /// </summary>
        public const int SER_NUM = 50;
        /// <summary>
        /// G-FLAGの数
        /// </summary>
        public const int GFLG_NUM = 256;
        /// <summary>
        /// バーコード一致リストの数
        /// </summary>
        public const int BARCODE_NUM = 10;
        /// <summary>
        /// ファイル生成設定の数
        /// </summary>
        public const int FILE_NUM = 16;
        /// <summary>
        /// コントローラのTCPポート(追加とサーチの既定値)
        /// </summary>
        public const int CTRL_PORT = 5000;
        /// <summary>
        /// 読み込めるプロジェクトファイルの拡張子
        /// </summary>
        public static readonly string[] FILEREAD_EXTENSION = { "ioxm" };
        /// <summary>
        /// Excelファイルのフォルダ(SYSTEM_PATHの下)、既定のファイル名、同梱の雛形
        /// </summary>
        public const string EXCEL_FILE = "ExcelFile";
        /// <summary>
        /// EXCEL_DEFAULT and EXCEL_DEFAULTFILE_NAME are separate names: one without an extension
        /// and one with the .xlsm template file name.
        /// </summary>
        public const string EXCEL_DEFAULT = "Excel";
        public const string EXCEL_DEFAULTFILE_NAME = "Default.xlsm";

        /// <summary>
        /// 接続状態
        /// </summary>
        public enum ConnectType
        {
            /// <summary>
            /// Disconnect is 0, so a default or zeroed ConnectType value reads as not connected.
            /// </summary>
            Disconnect,
            Connecting,
        }

        /// <summary>
        /// コントローラのレベル(RVで判定した型式とバージョン)。SiO-X は 13～16、MiO-X は 17:
        /// 15以下と16以上でテキストとSDの読み方が変わる
        /// </summary>
        public enum CtlVerLevel
        {
            SiO2_00 = 0,
            SiO3_10 = 1,
            onT1_00 = 2,
            MiO1_00 = 3,
            MiO1_50 = 4,
            MiO2_00 = 5,
            /// <summary>
            /// The numbers jump from 5 to 13 and are set explicitly. Level checks that compare by
            /// number, such as 15 or below against 16 or above, depend on these values, so new
            /// levels must not shift them.
            /// </summary>
            onX1_00 = 13,
            onX1_01 = 14,
            onX1_02 = 15,
            onX2_00 = 16,
            onX3_00 = 17,
        }

        /// <summary>
        /// .ioxmのアドレス種別
        /// </summary>
        public enum EM_ADDRESS_TYPE
        {
            /// <summary>
            /// The first six members take 0 to 5 implicitly. ETHER and MiO_IN copy their IOType
            /// values, and each member after MiO_IN counts up by one from MiO_IN's value. They do
            /// not take the values of IOType's later members.
            /// </summary>
            EldaRa_STATUS_IN,
            EldaRa_STATUS_OUT,
            EldaRa_STATUS_FLAG,
            EldaRa_STATUS_TMR,
            EldaRa_STATUS_CNT,
            EldaRa_STATUS_SER,
            EldaRa_STATUS_ETHER = DropDownItemParam.IOType.Ether,
            EldaRa_STATUS_MiO_IN = DropDownItemParam.IOType.MiO_In,
            EldaRa_STATUS_MiO_OUT,
            EldaRa_STATUS_MiO_GFLAG,
            EldaRa_STATUS_MiO_ID_IN,
            EldaRa_STATUS_MiO_ID_OUT,
            EldaRa_STATUS_MiO_ID_FLAG,
        }

        /// <summary>
        /// DropDownItemParam.Category(IOType)の値
        /// </summary>
        public enum ClsCateType
        {
            /// <summary>
            /// Each member has the same number as an IOType value, so an int Category can be cast
            /// to this enum and back without changing its meaning.
            /// </summary>
            IN = DropDownItemParam.IOType.In,
            OUT = DropDownItemParam.IOType.Out,
            FLAG = DropDownItemParam.IOType.Flg,
            TMR = DropDownItemParam.IOType.TMR,
            CNT = DropDownItemParam.IOType.CNT,
            レジスタ = DropDownItemParam.IOType.SER,
            バーコード = DropDownItemParam.IOType.Barcode,
            コントローラ時刻 = DropDownItemParam.IOType.Ct_Clock,
            ETHERバーコード = DropDownItemParam.IOType.EtherBarcode,
            Ether整数 = DropDownItemParam.IOType.EtherSeisu,
            Ether小数 = DropDownItemParam.IOType.EtherShosu,
            共用965IN = DropDownItemParam.IOType.MiO_In,
            共用965OUT = DropDownItemParam.IOType.MiO_Out,
            世代118GFLAGビット = DropDownItemParam.IOType.MiO_Gflg,
            MiO_ID_IN = DropDownItemParam.IOType.MiO_id_In,
            MiO_ID_OUT = DropDownItemParam.IOType.MiO_id_Out,
            MiO_ID_FLAG = DropDownItemParam.IOType.MiO_id_Flg,
            レジスタ_TM26 = DropDownItemParam.IOType.SER2,
            共用A3D已出力GFLAGビット = DropDownItemParam.IOType.MiOX_Flg,
            EMG_BIT = DropDownItemParam.IOType.Emg,
            SkipFilter_テキストファイル = DropDownItemParam.IOType.Txt,
            SkipFilter_マスタ = DropDownItemParam.IOType.Master,
            バーコード1文字 = DropDownItemParam.IOType.Barcode1Value,
            バーコード1一致No = DropDownItemParam.IOType.Barcode1No,
            バーコード2文字 = DropDownItemParam.IOType.Barcode2Value,
            バーコード2一致No = DropDownItemParam.IOType.Barcode2No,
            条件付きメモ = DropDownItemParam.IOType.CondMemo,
        }

        /// <summary>
        /// DropDownItemParam.Category(IOType)の値(変換器が使う名前)
        /// </summary>
        public enum DataTypeClass
        {
            /// <summary>
            /// These use the same IOType numbers as ClsCateType under other names. This enum also
            /// covers CLK and SD, which ClsCateType lacks, and it has no members for the three MiO
            /// ID types.
            /// </summary>
            Input = DropDownItemParam.IOType.In,
            Output = DropDownItemParam.IOType.Out,
            Flag = DropDownItemParam.IOType.Flg,
            TMR = DropDownItemParam.IOType.TMR,
            CNT = DropDownItemParam.IOType.CNT,
            SER = DropDownItemParam.IOType.SER,
            CLK = DropDownItemParam.IOType.CLK,
            Barcode1Status = DropDownItemParam.IOType.Barcode,
            ControllerTime = DropDownItemParam.IOType.Ct_Clock,
            SDcardData = DropDownItemParam.IOType.SD,
            EtherBarcode = DropDownItemParam.IOType.EtherBarcode,
            EtherData = DropDownItemParam.IOType.EtherSeisu,
            EtherDataStr = DropDownItemParam.IOType.EtherShosu,
            MiO_Input = DropDownItemParam.IOType.MiO_In,
            MiO_Output = DropDownItemParam.IOType.MiO_Out,
            GFlag = DropDownItemParam.IOType.MiO_Gflg,
            SER2 = DropDownItemParam.IOType.SER2,
            GFlag2 = DropDownItemParam.IOType.MiOX_Flg,
            EMG = DropDownItemParam.IOType.Emg,
            StrSequenceCheck = DropDownItemParam.IOType.Txt,
            StrSequenceCheckMaster = DropDownItemParam.IOType.Master,
            Barcode1_Match = DropDownItemParam.IOType.Barcode1Value,
            Barcode1_MatchNo = DropDownItemParam.IOType.Barcode1No,
            Barcode2_Match = DropDownItemParam.IOType.Barcode2Value,
            Barcode2_MatchNo = DropDownItemParam.IOType.Barcode2No,
            ConditionMemo = DropDownItemParam.IOType.CondMemo,
        }

        /// <summary>
        /// 実行時に機能を振り分ける種別(FunctionTypeの値)
        /// </summary>
        public enum ClsExeCate
        {
            /// <summary>
            /// Each value is a FunctionTypeList value, so an int function type can be cast straight
            /// to this enum. Only the six types listed have a member here.
            /// </summary>
            Ether書込 = FunctionClass.FunctionTypeList.EtherWrite,
            Excel貼付け = FunctionClass.FunctionTypeList.ExcelToCon,
            ON_OFF_浮動小数点2 = FunctionClass.FunctionTypeList.Start,
            コントローラ出力 = FunctionClass.FunctionTypeList.SignalOut,
            バーコード記録 = FunctionClass.FunctionTypeList.Barcode,
            警報 = FunctionClass.FunctionTypeList.Alert,
        }

        #region 機能番号(FunctionTypeList)
        /// <summary>
        /// These int copies of FunctionTypeList let code compare or switch on an int function type
        /// without casting each time.
        /// </summary>
        public const int EM_FUNCTION_MAIL = (int)FunctionClass.FunctionTypeList.Mail;
        public const int EM_FUNCTION_LOGOUT = (int)FunctionClass.FunctionTypeList.Logout;
        public const int EM_FUNCTION_ALARM = (int)FunctionClass.FunctionTypeList.Alert;
        public const int EM_FUNCTION_CLOCK = (int)FunctionClass.FunctionTypeList.CalendarTimer;
        public const int EM_FUNCTION_BUTTON = (int)FunctionClass.FunctionTypeList.Button;
        public const int EM_FUNCTION_LAMP = (int)FunctionClass.FunctionTypeList.Lamp;
        public const int EM_FUNCTION_TOGGLE = (int)FunctionClass.FunctionTypeList.OnOff;
        public const int EM_FUNCTION_SOUND = (int)FunctionClass.FunctionTypeList.Sound;
        public const int EM_FUNCTION_VIDEO = (int)FunctionClass.FunctionTypeList.Video;
        public const int EM_FUNCTION_PICTURE = (int)FunctionClass.FunctionTypeList.Picture;
        public const int EM_FUNCTION_BARCODE = (int)FunctionClass.FunctionTypeList.Barcode;
        public const int EM_FUNCTION_SIGNALOUT = (int)FunctionClass.FunctionTypeList.SignalOut;
        public const int EM_FUNCTION_POWERPOINT = (int)FunctionClass.FunctionTypeList.PowerPoint;
        public const int EM_FUNCTION_MACRO = (int)FunctionClass.FunctionTypeList.Macro;
        public const int EM_FUNCTION_CTTOMEMORY = (int)FunctionClass.FunctionTypeList.CtMemory;
        public const int EM_FUNCTION_MEMORYTOCT = (int)FunctionClass.FunctionTypeList.MemoryCt;
        public const int EM_FUNCTION_EXE = (int)FunctionClass.FunctionTypeList.Start;
        public const int EM_FUNCTION_CTTOEXCEL = (int)FunctionClass.FunctionTypeList.ConToExcel;
        public const int EM_FUNCTION_EXCELTOCT = (int)FunctionClass.FunctionTypeList.ExcelToCon;
        public const int EM_FUNCTION_SAFIE = (int)FunctionClass.FunctionTypeList.Safie;
        public const int EM_FUNCTION_IO = (int)FunctionClass.FunctionTypeList.Display;
        public const int EM_FUNCTION_ETHERWRITE = (int)FunctionClass.FunctionTypeList.EtherWrite;
        public const int EM_FUNCTION_PDF = (int)FunctionClass.FunctionTypeList.Pdf;
        public const int EM_FUNCTION_ENTER = (int)FunctionClass.FunctionTypeList.Enter;
        #endregion

        public partial class FunctionClass
        {
            /// <summary>
            /// One highlight entry in ColorData for each field of colorEnum, the fields the setting
            /// check can mark.
            /// </summary>
            protected void AddColorData(System.Type colorEnum)
            {
                // The loop value is not used; only the number of enum values matters. ColorData is
                // appended to and not cleared, so a second call with the same type adds another
                // full set of entries.
                foreach (var item in System.Enum.GetValues(colorEnum))
                {
                    ColorData.Add(new ErrorDispClass());
                }
            }

            /// <summary>
            /// FunctionTypeList under the names the template selectors use
            /// </summary>
            public enum FunctionTypeNo
            {
                /// <summary>
                /// Same numbers as FunctionTypeList, so a function type converts to this enum by a
                /// plain cast.
                /// </summary>
                Mail = FunctionTypeList.Mail,
                Log = FunctionTypeList.Logout,
                Alarm = FunctionTypeList.Alert,
                Calender = FunctionTypeList.CalendarTimer,
                Button = FunctionTypeList.Button,
                Lamp = FunctionTypeList.Lamp,
                Toggle = FunctionTypeList.OnOff,
                Sound = FunctionTypeList.Sound,
                Video = FunctionTypeList.Video,
                Photo = FunctionTypeList.Picture,
                Barcode = FunctionTypeList.Barcode,
                SignalOut = FunctionTypeList.SignalOut,
                PowerPoint = FunctionTypeList.PowerPoint,
                Macro = FunctionTypeList.Macro,
                CtMemory = FunctionTypeList.CtMemory,
                MemoryCt = FunctionTypeList.MemoryCt,
                Exe = FunctionTypeList.Start,
                CtEx = FunctionTypeList.ConToExcel,
                ExCt = FunctionTypeList.ExcelToCon,
                Safie = FunctionTypeList.Safie,
                Display = FunctionTypeList.Display,
                EtherWrite = FunctionTypeList.EtherWrite,
                Pdf = FunctionTypeList.Pdf,
                Enter = FunctionTypeList.Enter,
            }

            /// <summary>
            /// FunctionType values of the panels shown in the all-monitor window
            /// </summary>
            public static class FuncType
            {
                /// <summary>
                /// Only these five types have constants here, the types shown in the all-monitor
                /// window.
                /// </summary>
                public const int Button = (int)FunctionTypeList.Button;
                public const int Toggle = (int)FunctionTypeList.OnOff;
                public const int Lamp = (int)FunctionTypeList.Lamp;
                public const int Disp = (int)FunctionTypeList.Display;
                public const int EtherWrite = (int)FunctionTypeList.EtherWrite;
            }
        }

        /// <summary>
        /// FunctionTypeList under the names the delete command uses; a dialog box has no list
        /// entry of its own.
        /// </summary>
        public enum GetFunctionType
        {
            /// <summary>
            /// DialogBox takes FunctionTypeList.Non because a dialog box has no function type of
            /// its own.
            /// </summary>
            DialogBox = FunctionClass.FunctionTypeList.Non,
            Alarm = FunctionClass.FunctionTypeList.Alert,
            Button = FunctionClass.FunctionTypeList.Button,
            Lamp = FunctionClass.FunctionTypeList.Lamp,
            Toggle = FunctionClass.FunctionTypeList.OnOff,
            Barcode = FunctionClass.FunctionTypeList.Barcode,
            Display = FunctionClass.FunctionTypeList.Display,
            EtherWrite = FunctionClass.FunctionTypeList.EtherWrite,
        }

        /// <summary>
        /// 機能をGUIDで探す(見つからない時は -1, -1)
        /// </summary>
        public static ControllerAndFuncNo GetFunction(System.Guid guid)
        {
            // This instance is returned unchanged when nothing matches, so the not-found result is
            // whatever ControllerAndFuncNo holds by default.
            ControllerAndFuncNo result = new ControllerAndFuncNo();
            // Controllers are searched in list order and, within each one, functions in list
            // order. The first match wins, so a GUID that appears twice resolves to its earliest
            // position. For example, a GUID held by the fourth function of the second controller
            // gives ContNo 1 and Func 3.
            for (int ct = 0; ct < MotoData.m_CommonData.lstCtrlData.Count; ct++)
            {
                for (int func = 0; func < MotoData.m_CommonData.lstCtrlData[ct].FunctionData.Count; func++)
                {
                    if (MotoData.m_CommonData.lstCtrlData[ct].FunctionData[func].FunctionGuid == guid)
                    {
                        result.ContNo = ct;
                        result.Func = func;
                        return result;
                    }
                }
            }
            // Reached only when no function in any controller has this GUID.
            return result;
        }

        /// <summary>
        /// 選択した入出力: コントローラ(MiOのID)、種別(IOType)、番号、文字列データのGUID
        /// </summary>
        public partial class DropDownItemParam
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// By default the controller fields are 0, Category and SignalId are -1 (nothing
            /// chosen), and Guid is empty. Clear relies on these defaults.
            /// </summary>
            private int _CtrlMiOID = 0;
            /// <summary>
            /// Each setter raises its notice on every assignment, even when the value is unchanged.
            /// </summary>
            public int CtrlMiOID { get { return _CtrlMiOID; } set { _CtrlMiOID = value; RaisePropertyChanged(); } }
            private int _CtrlId = 0;
            public int CtrlId { get { return _CtrlId; } set { _CtrlId = value; RaisePropertyChanged(); } }
            private int _Category = -1;
            public int Category { get { return _Category; } set { _Category = value; RaisePropertyChanged(); } }
            private int _SignalId = -1;
            public int SignalId { get { return _SignalId; } set { _SignalId = value; RaisePropertyChanged(); } }
            private string _Guid = "";
            public string Guid { get { return _Guid; } set { _Guid = value; RaisePropertyChanged(); } }

            /// <summary>
            /// Copies all five fields through their setters, so the data object stays the same
            /// instance and each field raises its own change notice.
            /// </summary>
            public void DataIn(DropDownItemParam data)
            {
                CtrlMiOID = data.CtrlMiOID;
                CtrlId = data.CtrlId;
                Category = data.Category;
                SignalId = data.SignalId;
                Guid = data.Guid;
            }

            /// <summary>
            /// 表示の選択(SelItemMoveClass_Disp)から種別と番号を決める(SelItemMoveClass_Disp.DataInの逆)。
            /// 何も選ばれていない時は -1
            /// </summary>
            public void DataIn_Disp(SelItemMoveClass_Disp data)
            {
                // OtherNo is an index into this table. For example, OtherNo 2 selects IOType.SD
                // and OtherNo 7 selects IOType.CondMemo, each with SignalId 0. The order must
                // match the order of the display's other-items list.
                int[] otherCategory = { (int)IOType.Barcode, (int)IOType.Ct_Clock, (int)IOType.SD, (int)IOType.Barcode1Value, (int)IOType.Barcode1No, (int)IOType.Barcode2Value, (int)IOType.Barcode2No, (int)IOType.CondMemo };
                // The checks run in a fixed order and the first non-negative number wins. For
                // example, TMRNo -1 and CNTNo 4 give Category CNT and SignalId 4, whatever SERNo
                // holds. An OtherNo outside the table is skipped, and the checks go on to SERNo2.
                if (data.TMRNo >= 0) { Category = (int)IOType.TMR; SignalId = data.TMRNo; }
                else if (data.CNTNo >= 0) { Category = (int)IOType.CNT; SignalId = data.CNTNo; }
                else if (data.SERNo >= 0) { Category = (int)IOType.SER; SignalId = data.SERNo; }
                else if (data.EbarNo >= 0) { Category = (int)IOType.EtherBarcode; SignalId = data.EbarNo; }
                else if (data.EseNo >= 0) { Category = (int)IOType.EtherSeisu; SignalId = data.EseNo; }
                else if (data.EshNo >= 0) { Category = (int)IOType.EtherShosu; SignalId = data.EshNo; }
                else if (data.OtherNo >= 0 && data.OtherNo < otherCategory.Length) { Category = otherCategory[data.OtherNo]; SignalId = 0; }
                else if (data.SERNo2 >= 0) { Category = (int)IOType.SER2; SignalId = data.SERNo2; }
                else if (data.TxtNo >= 0) { Category = (int)IOType.Txt; SignalId = data.TxtNo; }
                else if (data.MasterNo >= 0) { Category = (int)IOType.Master; SignalId = data.MasterNo; }
                else { Category = -1; SignalId = -1; }
            }

            /// <summary>
            /// Copies the defaults from a new instance, which resets all five fields and raises a
            /// notice for each one.
            /// </summary>
            public void Clear()
            {
                DataIn(new DropDownItemParam());
            }

            /// <summary>
            /// メモ書き込みを行う: 選択の表示(メモの変換器)を更新させる
            /// </summary>
            public void UpdateMemo()
            {
                // The values stay the same; the notices only make bindings on these three
                // properties read them again and re-run their converters. CtrlId and Guid get no
                // notice.
                RaisePropertyChanged(nameof(Category));
                RaisePropertyChanged(nameof(SignalId));
                RaisePropertyChanged(nameof(CtrlMiOID));
            }
        }

        public partial class EtherDataClass
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private System.UInt16 _No;
            /// <summary>
            /// The setter raises a No notice on every assignment, changed or not.
            /// </summary>
            public System.UInt16 No { get { return _No; } set { _No = value; InvokePropertyChanged(new PropertyChangedEventArgs(nameof(No))); } }
        }

        public partial class SelItemMoveClass
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// -1 means nothing of that kind is chosen. Update reads these fields in this order, so
            /// index 0 is In and index 7 is EMG.
            /// </summary>
            private int _InNo = -1;
            private int _OutNo = -1;
            private int _FlgNo = -1;
            private int _MiOGFlgNo = -1;
            private int _MiOInNo = -1;
            private int _MiOOutNo = -1;
            private int _MiOXFlgNo = -1;
            private int _EMGNo = -1;

            /// <summary>
            /// Only one kind is chosen at a time: a number set for kind nKind (0 In ... 7 EMG)
            /// clears every other kind to -1.
            /// </summary>
            private void Update(int nKind)
            {
                // Takes a snapshot before any clearing. nKind must be 0 to 7, or indexing the
                // array throws.
                int[] values = { _InNo, _OutNo, _FlgNo, _MiOGFlgNo, _MiOInNo, _MiOOutNo, _MiOXFlgNo, _EMGNo };
                // Setting a kind to -1 clears nothing else. This is also what ends the nested
                // Update calls made by the assignments below.
                if (values[nKind] < 0)
                {
                    return;
                }
                // The setters notify only on a change, and their own Update call stops at once on -1.
                if (nKind != 0) InNo = -1;
                // Example: FlgNo set to 5 calls Update(2), which sets InNo, OutNo, MiOGFlgNo,
                // MiOInNo, MiOOutNo, MiOXNo and EMGNo to -1 and leaves FlgNo at 5.
                if (nKind != 1) OutNo = -1;
                if (nKind != 2) FlgNo = -1;
                if (nKind != 3) MiOGFlgNo = -1;
                if (nKind != 4) MiOInNo = -1;
                if (nKind != 5) MiOOutNo = -1;
                // MiOXNo is the property that holds _MiOXFlgNo, the kind at index 6.
                if (nKind != 6) MiOXNo = -1;
                if (nKind != 7) EMGNo = -1;
            }
        }

        public partial class SelItemMoveClass_OUTPUT_Multi
        {
            public event PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// 機器選択表示ウィンドウ用データセット: 出力の設定をチェックに写す(DataIn_FromSelItemの逆)
            /// </summary>
            public void DataIn(EtherOutputDataClass temp)
            {
                // Each loop copies an output's Data into the matching check box's Check. The fixed
                // counts are 64 Ether, 16 OUT, 2 MiO outputs, 8 IDs of 16 outputs and 16 IDs of 16
                // outputs. Both objects must hold at least these many entries, or indexing throws.
                for (int a = 0; a < 64; a++)
                {
                    EtherNo[a].Check = temp.Ether[a].Data;
                }
                for (int a = 0; a < 16; a++)
                {
                    OUTNo[a].Check = temp.Out[a].Data;
                }
                for (int a = 0; a < 2; a++)
                {
                    MiOOutNo[a].Check = temp.MiO_Out[a].Data;
                }
                // Outer index is the ID and inner index is the output bit within that ID, the same
                // layout on both sides.
                for (int a = 0; a < 8; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        ID_Out_No[a].OUT[b].Check = temp.Id_Out[a][b].Data;
                    }
                }
                // Same copy for the second ID table, which has 16 IDs instead of 8.
                for (int a = 0; a < 16; a++)
                {
                    for (int b = 0; b < 16; b++)
                    {
                        MiOX_ID_Out_No[a].OUT[b].Check = temp.MiOX_Id_Out[a][b].Data;
                    }
                }
            }
        }
    }
}
