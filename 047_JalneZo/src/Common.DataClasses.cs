/*
 * Bindable data objects for a WPF program, nested in the partial class Common: settings for auto
 * start, timeouts, mail, calendar schedules, file output, camera and microphone lists, dragging,
 * and one class per configurable function. Every property setter in the file stores its value and
 * then calls RaisePropertyChanged, so bound controls refresh. The FuncClass_* types derive from
 * FunctionClass: each constructor sets FunctionType and passes AddColorData an enum whose members
 * index that function's ColorData entries. Each Copy override starts from base.Copy() and then
 * writes its own settings into the copy. Helper methods named DataIn, Clear and Check copy values,
 * reset defaults or test required fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 自動起動(起動時に開くプロジェクトと接続)
        /// </summary>
        public partial class AutoStartClass : NotifyClass
        {
            private bool _Ena;
            /// <summary>
            /// The setter has no equality check, as in every property in this file, so assigning
            /// the value it already holds still raises a change notification to bound controls.
            /// </summary>
            public bool Ena { get { return _Ena; } set { _Ena = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Copies into this existing instance instead of swapping objects, so bindings that
            /// hold this instance stay attached and see each change through its own notification. A
            /// null argument throws NullReferenceException on the first read.
            /// </summary>
            public void DataIn(AutoStartClass data)
            {
                Ena = data.Ena;
                FilePath = data.FilePath;
            }
        }

        /// <summary>
        /// タブ選択のチェック
        /// </summary>
        public partial class CheckOnlyClass : NotifyClass
        {
            /// <summary>
            /// Title and Check start empty and false, while Vis starts true, so a new entry has Vis
            /// set until code clears it.
            /// </summary>
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            private bool _Vis = true;
            public bool Vis { get { return _Vis; } set { _Vis = value; RaisePropertyChanged(); } }
            private bool _Check;
            public bool Check { get { return _Check; } set { _Check = value; RaisePropertyChanged(); } }
        }

        public partial class ComboBoxTxtClass : NotifyClass
        {
            /// <summary>
            /// Holds a single string with its own change notification, so a list of these can bind
            /// each entry's text separately.
            /// </summary>
            private string _Txt = "";
            public string Txt { get { return _Txt; } set { _Txt = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// CSVログ表示
        /// </summary>
        public partial class CsvDispClass : NotifyClass
        {
            /// <summary>
            /// Starts as an empty string, not null, so string comparisons and path calls on it do
            /// not need a null guard.
            /// </summary>
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// ポーリング1周の時間
        /// </summary>
        public partial class CycleClass : NotifyClass
        {
            /// <summary>
            /// The setter accepts any int, including zero and negative values, so a range check on
            /// the cycle time has to happen wherever the value is entered or used.
            /// </summary>
            private int _CycleTime;
            public int CycleTime { get { return _CycleTime; } set { _CycleTime = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// ドラッグ中の機能
        /// </summary>
        public partial class DragDropObject : NotifyClass
        {
            /// <summary>
            /// Starts null, and stays null until a function is assigned, so readers must test for
            /// null before using the dragged function.
            /// </summary>
            private FunctionClass _Data;
            public FunctionClass Data { get { return _Data; } set { _Data = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// ドラッグ元とドロップ先の番号
        /// </summary>
        public partial class DragNoClass : NotifyClass
        {
            /// <summary>
            /// Both numbers start at -1 rather than 0, so an unset number can be told apart from a
            /// real number 0.
            /// </summary>
            private int _DragNo = -1;
            public int DragNo { get { return _DragNo; } set { _DragNo = value; RaisePropertyChanged(); } }
            private int _DropNo = -1;
            /// <summary>
            /// DropNo is set on its own, apart from DragNo, so code that reads both must handle the
            /// case where only one has been set.
            /// </summary>
            public int DropNo { get { return _DropNo; } set { _DropNo = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 設定の未入力などを示すハイライト
        /// </summary>
        public partial class ErrorDispClass : NotifyClass
        {
            private bool _Err;
            /// <summary>
            /// Defaults to false. The lists in SendContentClass and LogItemControllerDataClass hold
            /// these objects as per-field highlight flags.
            /// </summary>
            public bool Err { get { return _Err; } set { _Err = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// EXCEL_FILEフォルダのExcelファイル
        /// </summary>
        public partial class ExcelFileNamelass : NotifyClass
        {
            /// <summary>
            /// FileName and FilePath are stored separately and nothing here keeps them consistent;
            /// changing one leaves the other as it was.
            /// </summary>
            private string _FileName = "";
            public string FileName { get { return _FileName; } set { _FileName = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 機能ウィンドウの位置と大きさ(0×0は未保存)
        /// </summary>
        public partial class FuncWinLocationiClass : NotifyClass
        {
            /// <summary>
            /// All four values start at 0.0. Per the class summary, a 0×0 size counts as not saved,
            /// so restore code must treat it as having no stored location.
            /// </summary>
            private double _Left;
            public double Left { get { return _Left; } set { _Left = value; RaisePropertyChanged(); } }
            private double _Top;
            public double Top { get { return _Top; } set { _Top = value; RaisePropertyChanged(); } }
            private double _Width;
            public double Width { get { return _Width; } set { _Width = value; RaisePropertyChanged(); } }
            private double _Height;
            public double Height { get { return _Height; } set { _Height = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 共有メモリの名前
        /// </summary>
        public partial class MemoryClass : NotifyClass
        {
            /// <summary>
            /// No is a UInt16, so it holds 0 to 65535. Assigning an int needs an explicit cast,
            /// which wraps values outside that range in an unchecked context.
            /// </summary>
            private UInt16 _No;
            public UInt16 No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Name starts empty; it is paired with No as one entry of the shared memory name list.
            /// </summary>
            private string _Name = "";
            public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 共有メモリ(名前付きメモリマップ)
        /// </summary>
        public partial class MemoryPairClass : NotifyClass
        {
            /// <summary>
            /// The three dictionaries map a name string to an open MemoryMappedFile. This object
            /// keeps those handles until DisposedMethod releases them, and keys are unique, so
            /// adding an existing name throws ArgumentException.
            /// </summary>
            private Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> _keyValuePairsExcel_CtoE = new Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile>();
            public Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> keyValuePairsExcel_CtoE { get { return _keyValuePairsExcel_CtoE; } set { _keyValuePairsExcel_CtoE = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Same shape as the dictionary above, kept separate so each of the three groups can be
            /// looked up by the same name without clashing.
            /// </summary>
            private Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> _keyValuePairsExcel_EtoC = new Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile>();
            public Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> keyValuePairsExcel_EtoC { get { return _keyValuePairsExcel_EtoC; } set { _keyValuePairsExcel_EtoC = value; RaisePropertyChanged(); } }
            /// <summary>
            /// The third group, also released by DisposedMethod; replacing any of these
            /// dictionaries through the setter drops the old one without disposing its handles.
            /// </summary>
            private Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> _keyValuePairsExcel_Memory = new Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile>();
            public Dictionary<string, System.IO.MemoryMappedFiles.MemoryMappedFile> keyValuePairsExcel_Memory { get { return _keyValuePairsExcel_Memory; } set { _keyValuePairsExcel_Memory = value; RaisePropertyChanged(); } }
            /// <summary>
            /// 作成した共有メモリをすべて破棄する
            /// </summary>
            public void DisposedMethod()
            {
                // Walks the three dictionaries in a fixed order. Because it reads the current
                // property values, any dictionary swapped in through a setter is the one that gets
                // released.
                foreach (var dic in new[] { keyValuePairsExcel_CtoE, keyValuePairsExcel_EtoC, keyValuePairsExcel_Memory })
                {
                    foreach (var memory in dic.Values)
                    {
                        // Dispose runs before Clear because, once cleared, the dictionary no
                        // longer holds the handles and they could not be reached to release them.
                        // A null value would throw NullReferenceException here.
                        memory.Dispose();
                    }
                    // Clearing leaves the same dictionary objects in place, empty, so they can be
                    // filled again after the call; calling the method on empty dictionaries does
                    // nothing.
                    dic.Clear();
                }
            }
        }

        /// <summary>
        /// 静止画の保存先
        /// </summary>
        public partial class PictureGenerateClass : NotifyClass
        {
            /// <summary>
            /// No and Name start at 0 and empty. No is an int here, unlike the UInt16 used by
            /// MemoryClass.
            /// </summary>
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private string _Name = "";
            public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 読み込んだプロジェクトファイル
        /// </summary>
        public partial class ReadFileClass : NotifyClass
        {
            /// <summary>
            /// Starts empty; WindowTitleClass.SetMainTitle reads this path through
            /// MotoData.m_CommonData.ReadFileData to build the window title.
            /// </summary>
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// サーチで見つかったコントローラ
        /// </summary>
        public partial class SearchCtItemClass : NotifyClass
        {
            /// <summary>
            /// IP, MAC and Ver0RVName are stored as plain strings with no format check;
            /// ControllerSearchClass.MACMake is the helper that brings MAC text into the hyphen
            /// form.
            /// </summary>
            private string _IP = "";
            public string IP { get { return _IP; } set { _IP = value; RaisePropertyChanged(); } }
            private string _MAC = "";
            public string MAC { get { return _MAC; } set { _MAC = value; RaisePropertyChanged(); } }
            private string _Ver0RVName = "";
            public string Ver0RVName { get { return _Ver0RVName; } set { _Ver0RVName = value; RaisePropertyChanged(); } }
            /// <summary>
            /// CtrlType uses ControllerDataClass.CtrlTypeNo and starts at that type's default
            /// value.
            /// </summary>
            private ControllerDataClass.CtrlTypeNo _CtrlType;
            public ControllerDataClass.CtrlTypeNo CtrlType { get { return _CtrlType; } set { _CtrlType = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 出力番号のチェック
        /// </summary>
        public partial class SelItemMoveClass_SettingItem : NotifyClass
        {
            /// <summary>
            /// Pairs a number with a check flag; the list in
            /// SelItemMoveClass_OUTPUT_Multi_SettingIList holds these.
            /// </summary>
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private bool _Check;
            public bool Check { get { return _Check; } set { _Check = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// IDごとの出力番号のチェック
        /// </summary>
        public partial class SelItemMoveClass_OUTPUT_Multi_SettingIList : NotifyClass
        {
            /// <summary>
            /// OUT starts as an empty ObservableCollection, so adding or removing items notifies
            /// bound lists without replacing the property.
            /// </summary>
            private ObservableCollection<SelItemMoveClass_SettingItem> _OUT = new ObservableCollection<SelItemMoveClass_SettingItem>();
            public ObservableCollection<SelItemMoveClass_SettingItem> OUT { get { return _OUT; } set { _OUT = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 通信タイムアウト(ms)と遅延
        /// </summary>
        public partial class TimeoutClass : NotifyClass
        {
            /// <summary>
            /// Timeout starts at 1000 and Delay at 0. Clear writes these same two numbers back, so
            /// both places must change together if a default changes.
            /// </summary>
            private int _Timeout = 1000;
            public int Timeout { get { return _Timeout; } set { _Timeout = value; RaisePropertyChanged(); } }
            private int _Delay = 0;
            public int Delay { get { return _Delay; } set { _Delay = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Copies both values into this instance, raising one notification for each. A null
            /// argument throws NullReferenceException.
            /// </summary>
            public void DataIn(TimeoutClass data)
            {
                Timeout = data.Timeout;
                Delay = data.Delay;
            }
            /// <summary>
            /// Restores the field defaults through the setters, so bound controls see the reset,
            /// unlike assigning a new TimeoutClass, which would leave bindings on the old object.
            /// </summary>
            public void Clear()
            {
                Timeout = 1000;
                Delay = 0;
            }
        }

        public partial class FuncClass_Display : FunctionClass
        {
            /// <summary>
            /// The window reference is not carried over by Copy, so a copied display function
            /// starts with no window until one is assigned.
            /// </summary>
            private JalneZo.Themes.CustomControls.Function_Window.DisplayFunc_Window _DispWindow;
            public JalneZo.Themes.CustomControls.Function_Window.DisplayFunc_Window DispWindow { get { return _DispWindow; } set { _DispWindow = value; RaisePropertyChanged(); } }
            /// <summary>
            /// SerMae and SerUshiro are plain settings strings; both are carried into copies.
            /// </summary>
            private string _SerMae = "";
            public string SerMae { get { return _SerMae; } set { _SerMae = value; RaisePropertyChanged(); } }
            private string _SerUshiro = "";
            public string SerUshiro { get { return _SerUshiro; } set { _SerUshiro = value; RaisePropertyChanged(); } }
            /// <summary>
            /// DispData_1, DispData_2 and ReadCount hold shown values. Clear resets only these
            /// three, so the settings fields below survive a clear.
            /// </summary>
            private string _DispData_1 = "";
            public string DispData_1 { get { return _DispData_1; } set { _DispData_1 = value; RaisePropertyChanged(); } }
            private string _DispData_2 = "";
            public string DispData_2 { get { return _DispData_2; } set { _DispData_2 = value; RaisePropertyChanged(); } }
            private string _ReadCount = "";
            public string ReadCount { get { return _ReadCount; } set { _ReadCount = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Kind, No and OutputOK are int settings with no range check here; they start at 0.
            /// </summary>
            private int _Kind;
            public int Kind { get { return _Kind; } set { _Kind = value; RaisePropertyChanged(); } }
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private int _OutputOK;
            public int OutputOK { get { return _OutputOK; } set { _OutputOK = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Each instance owns its own FixTextNoClass, so Copy writes No1 and No2 into the
            /// copy's object instead of sharing this one.
            /// </summary>
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            /// <summary>
            /// FontSize starts at 20, MaxValue at 100 and IntervalValue at 10; none of the setters
            /// checks a range or the link between these values.
            /// </summary>
            private int _FontSize = 20;
            public int FontSize { get { return _FontSize; } set { _FontSize = value; RaisePropertyChanged(); } }
            private int _CountorGraph;
            public int CountorGraph { get { return _CountorGraph; } set { _CountorGraph = value; RaisePropertyChanged(); } }
            private int _MaxValue = 100;
            public int MaxValue { get { return _MaxValue; } set { _MaxValue = value; RaisePropertyChanged(); } }
            private int _IntervalValue = 10;
            public int IntervalValue { get { return _IntervalValue; } set { _IntervalValue = value; RaisePropertyChanged(); } }
            /// <summary>
            /// NowValue starts at 0 and, unlike the three strings handled by Clear, is copied by
            /// Copy and not reset by Clear.
            /// </summary>
            private int _NowValue;
            public int NowValue { get { return _NowValue; } set { _NowValue = value; RaisePropertyChanged(); } }
            /// <summary>
            /// FreeTitleEna is an int flag and FreeTitle its text; both start at 0 and empty and
            /// are copied together.
            /// </summary>
            private int _FreeTitleEna;
            public int FreeTitleEna { get { return _FreeTitleEna; } set { _FreeTitleEna = value; RaisePropertyChanged(); } }
            private string _FreeTitle = "";
            public string FreeTitle { get { return _FreeTitle; } set { _FreeTitle = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Sets the function kind for the base class, then registers
            /// FuncClass_DisplayColor.Color so its three members index this function's ColorData
            /// entries.
            /// </summary>
            public FuncClass_Display()
            {
                FunctionType = EM_FUNCTION_IO;
                AddColorData(typeof(FuncClass_DisplayColor.Color));
            }
            /// <summary>
            /// Empties only the three shown strings; each assignment raises its own notification.
            /// </summary>
            public void Clear()
            {
                DispData_1 = "";
                DispData_2 = "";
                ReadCount = "";
            }
            /// <summary>
            /// Raises a change for FixTxtData without replacing the object, so anything bound to
            /// the whole property reads it again after No1 or No2 change inside it.
            /// </summary>
            public void FixUpdate()
            {
                RaisePropertyChanged(nameof(FixTxtData));
            }
            /// <summary>
            /// Returns CtNo from FunctionClass through a method, for callers that want a method
            /// instead of the property.
            /// </summary>
            public int GetCtNo()
            {
                return CtNo;
            }
            /// <summary>
            /// Members are numbered from 0 in declared order: AUTO 0 through LogCtData 5. Inserting
            /// or reordering members shifts every later value.
            /// </summary>
            public enum ConditionType
            {
                AUTO,
                DisplayFunc,
                CtToExcel,
                Enter,
                Barcode,
                LogCtData,
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Display at run time; any other
                // type makes it throw InvalidCastException.
                FuncClass_Display copy = (FuncClass_Display)base.Copy();
                copy.SerMae = SerMae;
                copy.SerUshiro = SerUshiro;
                copy.DispData_1 = DispData_1;
                copy.DispData_2 = DispData_2;
                copy.ReadCount = ReadCount;
                copy.Kind = Kind;
                copy.No = No;
                copy.OutputOK = OutputOK;
                // Only No1 and No2 move into the copy's own FixTextNoClass, so later edits to
                // either object do not reach the other.
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.FontSize = FontSize;
                copy.CountorGraph = CountorGraph;
                copy.MaxValue = MaxValue;
                copy.IntervalValue = IntervalValue;
                copy.NowValue = NowValue;
                copy.FreeTitleEna = FreeTitleEna;
                copy.FreeTitle = FreeTitle;
                return copy;
            }
        }

        public partial class FixTextDataListClass : NotifyClass
        {
            /// <summary>
            /// No is a UInt16 (0 to 65535), while FixTextNoClass.No1 is an int, so code that
            /// matches the two must convert between them.
            /// </summary>
            private UInt16 _No;
            public UInt16 No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            /// <summary>
            /// AllData is the list that GetData indexes by position, so an entry's number for No2
            /// is its place in this collection.
            /// </summary>
            private ObservableCollection<FixTextItemClass> _AllData = new ObservableCollection<FixTextItemClass>();
            public ObservableCollection<FixTextItemClass> AllData { get { return _AllData; } set { _AllData = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Copies No and Title, then rebuilds AllData inside the same collection object, so
            /// views bound to AllData stay attached and get the Clear and Add notifications.
            /// </summary>
            public void DataIn(FixTextDataListClass data)
            {
                No = data.No;
                Title = data.Title;
                AllData.Clear();
                foreach (FixTextItemClass item in data.AllData)
                {
                    // Each item gets a new FixTextItemClass filled through DataIn, so the copies
                    // can be edited without changing the source list's items.
                    FixTextItemClass copy = new FixTextItemClass();
                    copy.DataIn(item);
                    AllData.Add(copy);
                }
            }
            /// <summary>
            /// Empties AllData only; No and Title keep their values.
            /// </summary>
            public void Clear()
            {
                AllData.Clear();
            }
            /// <summary>
            /// 項目No2の文字列(無い時は"")
            /// </summary>
            public string GetData(int no2)
            {
                // Returns "" when no2 is out of range. With two items, no2 = 1 gives the second
                // Content, and no2 = 2 or the default -1 from FixTextNoClass gives "".
                return no2 >= 0 && no2 < AllData.Count ? AllData[no2].Content : "";
            }
        }

        public partial class LogItemClass : NotifyClass
        {
            /// <summary>
            /// Header is a flag and LogItem and LogItem_txt are int settings; In copies all three.
            /// </summary>
            private bool _Header;
            public bool Header { get { return _Header; } set { _Header = value; RaisePropertyChanged(); } }
            private int _LogItem;
            public int LogItem { get { return _LogItem; } set { _LogItem = value; RaisePropertyChanged(); } }
            private int _LogItem_txt;
            public int LogItem_txt { get { return _LogItem_txt; } set { _LogItem_txt = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Holds the controller rows of a log item; FuncClass_Safie.Copy and SendContentClass
            /// both reach it through LogItemClass.
            /// </summary>
            private ObservableCollection<LogItemControllerDataClass> _LogItem_ControllerData = new ObservableCollection<LogItemControllerDataClass>();
            public ObservableCollection<LogItemControllerDataClass> LogItem_ControllerData { get { return _LogItem_ControllerData; } set { _LogItem_ControllerData = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Copies the scalars, then replaces LogItem_ControllerData with a new collection built
            /// from the source.
            /// </summary>
            public void In(LogItemClass data)
            {
                Header = data.Header;
                LogItem = data.LogItem;
                LogItem_txt = data.LogItem_txt;
                // The new collection holds the same LogItemControllerDataClass objects as the
                // source, so adding or removing rows is independent, but editing a row changes it
                // in both.
                LogItem_ControllerData = new ObservableCollection<LogItemControllerDataClass>(data.LogItem_ControllerData);
            }
        }

        public partial class MessageClass : NotifyClass
        {
            /// <summary>
            /// Holds the one message window opened by MsgShow; null when none is open.
            /// </summary>
            private JalneZo.Wins.MsgWindow _MsgsWindow;
            public JalneZo.Wins.MsgWindow MsgsWindow { get { return _MsgsWindow; } set { _MsgsWindow = value; RaisePropertyChanged(); } }
            /// <summary>
            /// 処理中のメッセージ窓を表示する
            /// </summary>
            public void MsgShow(string msg)
            {
                // Closing first keeps at most one tracked message window: a second MsgShow
                // replaces the first instead of stacking windows.
                MsgClose();
                MsgsWindow = new JalneZo.Wins.MsgWindow();
                // The message string itself is the DataContext, so the window's bindings read the
                // text straight from it.
                MsgsWindow.DataContext = msg;
                // Show is modeless and returns at once, so the caller keeps running while the
                // window is up. As a WPF window it must be created and shown on a UI thread.
                MsgsWindow.Show();
            }
            public void MsgClose()
            {
                // The null test makes repeat calls harmless: after the first close the field is
                // null and later calls do nothing.
                if (MsgsWindow != null)
                {
                    MsgsWindow.Close();
                    // Clearing the reference after Close lets MsgShow and MsgClose tell that no
                    // window is open.
                    MsgsWindow = null;
                }
            }
        }

        public partial class VideoCameraClass : NotifyClass
        {
            /// <summary>
            /// Keyed by moniker string; CameraConnected looks up this dictionary, and ListUpdate
            /// copies its values into VideoList for display.
            /// </summary>
            private Dictionary<string, VideoCameraDispClass> _lstVideoDevice = new Dictionary<string, VideoCameraDispClass>();
            public Dictionary<string, VideoCameraDispClass> lstVideoDevice { get { return _lstVideoDevice; } set { _lstVideoDevice = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Keyed by device Guid string; MikeConnected looks up this dictionary, and
            /// ListUpdate_Mike copies its values into MikeList.
            /// </summary>
            private Dictionary<string, WaveDeviceClass> _listMikeDevice = new Dictionary<string, WaveDeviceClass>();
            public Dictionary<string, WaveDeviceClass> listMikeDevice { get { return _listMikeDevice; } set { _listMikeDevice = value; RaisePropertyChanged(); } }
            private ObservableCollection<VideoCameraDispClass> _VideoList = new ObservableCollection<VideoCameraDispClass>();
            public ObservableCollection<VideoCameraDispClass> VideoList { get { return _VideoList; } set { _VideoList = value; RaisePropertyChanged(); } }
            private ObservableCollection<WaveDeviceClass> _MikeList = new ObservableCollection<WaveDeviceClass>();
            public ObservableCollection<WaveDeviceClass> MikeList { get { return _MikeList; } set { _MikeList = value; RaisePropertyChanged(); } }
            /// <summary>
            /// 表示用のカメラ一覧を辞書から作り直す
            /// </summary>
            public void ListUpdate()
            {
                // Builds a new collection from the current values and assigns it, so the property
                // change tells bindings to re-read the list. Dictionary value order is not
                // guaranteed, so the display order may differ from insertion order.
                VideoList = new ObservableCollection<VideoCameraDispClass>(lstVideoDevice.Values);
            }
            public void ListUpdate_Mike()
            {
                // Same rebuild as ListUpdate, for the microphone dictionary and MikeList.
                MikeList = new ObservableCollection<WaveDeviceClass>(listMikeDevice.Values);
            }
            public bool CameraConnected(string moniker)
            {
                // The null test comes first because Dictionary.ContainsKey throws
                // ArgumentNullException on a null key; a null moniker returns false instead.
                return moniker != null && lstVideoDevice.ContainsKey(moniker);
            }
            public bool MikeConnected(string guid)
            {
                // Same guard as CameraConnected: a null guid returns false rather than throwing.
                return guid != null && listMikeDevice.ContainsKey(guid);
            }
        }

        public partial class WindowTitleClass : NotifyClass
        {
            /// <summary>
            /// Set only by SetMainTitle in this file, and it starts empty until that runs.
            /// </summary>
            private string _MainTitle = "";
            public string MainTitle { get { return _MainTitle; } set { _MainTitle = value; RaisePropertyChanged(); } }
            /// <summary>
            /// メインウィンドウのタイトルを読み込んだファイル名にする
            /// </summary>
            public void SetMainTitle()
            {
                // Reads the loaded file path from the shared MotoData.m_CommonData, so the title
                // follows whatever ReadFileData holds when this is called.
                string path = MotoData.m_CommonData.ReadFileData.FilePath;
                // Path.GetFileName drops the folders. For example, a path of C:\work\line1.jz
                // gives "JalneZo - line1.jz", and an empty or null path gives just "JalneZo".
                MainTitle = "JalneZo" + (string.IsNullOrEmpty(path) ? "" : " - " + System.IO.Path.GetFileName(path));
                // The null test lets this run before the main window exists; the title is still
                // stored in MainTitle for later use.
                if (MotoData.m_CommonData.MainW != null)
                {
                    MotoData.m_CommonData.MainW.Title = MainTitle;
                }
            }
        }

        public partial class FileGenerateClass : NotifyClass
        {
            /// <summary>
            /// No identifies the entry and is not copied by DataIn; GetData sets it separately when
            /// building a copy.
            /// </summary>
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private string _Name = "";
            public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(); } }
            private string _FolderPath = "";
            public string FolderPath { get { return _FolderPath; } set { _FolderPath = value; RaisePropertyChanged(); } }
            private string _FileName = "";
            public string FileName { get { return _FileName; } set { _FileName = value; RaisePropertyChanged(); } }
            private int _UpdateTiming;
            public int UpdateTiming { get { return _UpdateTiming; } set { _UpdateTiming = value; RaisePropertyChanged(); } }
            /// <summary>
            /// m_sFilePath_Connect is not touched by Clear, DataIn or GetData, so it keeps its
            /// value through all three.
            /// </summary>
            private string _m_sFilePath_Connect = "";
            public string m_sFilePath_Connect { get { return _m_sFilePath_Connect; } set { _m_sFilePath_Connect = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Resets the four settings that DataIn copies; No is left unchanged.
            /// </summary>
            public void Clear()
            {
                Name = "";
                FolderPath = "";
                FileName = "";
                UpdateTiming = 0;
            }
            /// <summary>
            /// Copies the four file settings into this instance; a null argument throws
            /// NullReferenceException.
            /// </summary>
            public void DataIn(FileGenerateClass data)
            {
                Name = data.Name;
                FolderPath = data.FolderPath;
                FileName = data.FileName;
                UpdateTiming = data.UpdateTiming;
            }
            /// <summary>
            /// Returns a detached copy: No comes from the initializer and the other four settings
            /// from DataIn, so edits to the result do not reach this instance.
            /// </summary>
            public FileGenerateClass GetData()
            {
                FileGenerateClass data = new FileGenerateClass() { No = No };
                data.DataIn(this);
                return data;
            }
            /// <summary>
            /// Both FolderPath and FileName must be non-empty; for example, a folder set with an
            /// empty FileName gives false.
            /// </summary>
            public bool Check()
            {
                return FolderPath != "" && FileName != "";
            }
        }

        public partial class QueueItemClass : NotifyClass
        {
            /// <summary>
            /// CtNo, Func and Time describe one queued entry; Time starts at the default DateTime
            /// until it is set.
            /// </summary>
            private int _CtNo;
            public int CtNo { get { return _CtNo; } set { _CtNo = value; RaisePropertyChanged(); } }
            private FunctionClass _Func;
            public FunctionClass Func { get { return _Func; } set { _Func = value; RaisePropertyChanged(); } }
            private DateTime _Time;
            public DateTime Time { get { return _Time; } set { _Time = value; RaisePropertyChanged(); } }
            /// <summary>
            /// 0: 接続異常のメール, -1: 実行ファイルを閉じる, 1(既定): 条件の成立
            /// </summary>
            private int _Data = 1;
            /// <summary>
            /// The default of 1 comes from the field initializer, so a new entry means the
            /// condition case unless Data is set.
            /// </summary>
            public int Data { get { return _Data; } set { _Data = value; RaisePropertyChanged(); } }
        }

        public partial class LogItemControllerDataClass : NotifyClass
        {
            /// <summary>
            /// CtNo starts at 0. ItemData, ColorData and ColorData2 are created with each row, so
            /// they are never null on a new row.
            /// </summary>
            private int _CtNo;
            public int CtNo { get { return _CtNo; } set { _CtNo = value; RaisePropertyChanged(); } }
            private IO_ONOFFClass _ItemData = new IO_ONOFFClass();
            public IO_ONOFFClass ItemData { get { return _ItemData; } set { _ItemData = value; RaisePropertyChanged(); } }
            private ErrorDispClass _ColorData = new ErrorDispClass();
            public ErrorDispClass ColorData { get { return _ColorData; } set { _ColorData = value; RaisePropertyChanged(); } }
            private ErrorDispClass _ColorData2 = new ErrorDispClass();
            public ErrorDispClass ColorData2 { get { return _ColorData2; } set { _ColorData2 = value; RaisePropertyChanged(); } }
        }

        public partial class LogItemSettingClass : NotifyClass
        {
            /// <summary>
            /// Starts empty, a separate collection per instance.
            /// </summary>
            private ObservableCollection<LogItemControllerDataClass> _LogItem_ControllerData = new ObservableCollection<LogItemControllerDataClass>();
            public ObservableCollection<LogItemControllerDataClass> LogItem_ControllerData { get { return _LogItem_ControllerData; } set { _LogItem_ControllerData = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 機能の位置(コントローラ番号、機能番号)と値
        /// </summary>
        public partial class No2Data : NotifyClass
        {
            /// <summary>
            /// No1 and No2 locate the function and Data holds its value as a string, empty by
            /// default.
            /// </summary>
            private int _No1;
            public int No1 { get { return _No1; } set { _No1 = value; RaisePropertyChanged(); } }
            private int _No2;
            public int No2 { get { return _No2; } set { _No2 = value; RaisePropertyChanged(); } }
            private string _Data = "";
            public string Data { get { return _Data; } set { _Data = value; RaisePropertyChanged(); } }
        }

        public partial class WaveDeviceClass : NotifyClass
        {
            /// <summary>
            /// Name and Guid start empty; VideoCameraClass keys its microphone dictionary by a guid
            /// string.
            /// </summary>
            private string _Name = "";
            public string Name { get { return _Name; } set { _Name = value; RaisePropertyChanged(); } }
            private string _Guid = "";
            public string Guid { get { return _Guid; } set { _Guid = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Disp, Move and MikeWindow are per-device view state that sits beside the identifying
            /// Name and Guid.
            /// </summary>
            private bool _Disp;
            public bool Disp { get { return _Disp; } set { _Disp = value; RaisePropertyChanged(); } }
            private bool _Move;
            public bool Move { get { return _Move; } set { _Move = value; RaisePropertyChanged(); } }
            private JalneZo.Themes.CustomControls.Function_Window.Mike_Window _MikeWindow;
            public JalneZo.Themes.CustomControls.Function_Window.Mike_Window MikeWindow { get { return _MikeWindow; } set { _MikeWindow = value; RaisePropertyChanged(); } }
        }

        public partial class VideoCameraDispClass : NotifyClass
        {
            /// <summary>
            /// MonikerString identifies the camera, and VideoCameraClass keys its camera dictionary
            /// by a moniker string; Title is the shown name.
            /// </summary>
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            private string _MonikerString = "";
            public string MonikerString { get { return _MonikerString; } set { _MonikerString = value; RaisePropertyChanged(); } }
            private bool _Disp;
            public bool Disp { get { return _Disp; } set { _Disp = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Starts null; the window is assigned elsewhere and is tied to this device entry.
            /// </summary>
            private JalneZo.Themes.CustomControls.Function_Window.VideoCamera_Window _VideoWindow;
            public JalneZo.Themes.CustomControls.Function_Window.VideoCamera_Window VideoWindow { get { return _VideoWindow; } set { _VideoWindow = value; RaisePropertyChanged(); } }
        }

        /// <summary>
        /// 文字列データ(FixTextDataList)の参照: 一覧番号No1、項目番号No2
        /// </summary>
        public partial class FixTextNoClass : NotifyClass
        {
            /// <summary>
            /// No1 and No2 both start at -1, so an unset reference makes
            /// FixTextDataListClass.GetData return "" instead of the first item.
            /// </summary>
            private int _No1 = -1;
            public int No1 { get { return _No1; } set { _No1 = value; RaisePropertyChanged(); } }
            private int _No2 = -1;
            public int No2 { get { return _No2; } set { _No2 = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Guid is neither written by SaveValue nor read by ReadValue, so it does not survive a
            /// save and reload through these two methods.
            /// </summary>
            private Guid _Guid;
            public Guid Guid { get { return _Guid; } set { _Guid = value; RaisePropertyChanged(); } }
            public void SaveValue(System.IO.StreamWriter writer)
            {
                // Writes two tab-ended fields with no line break. For No1 = 3 and No2 = 5 it
                // writes "3\t5\t", leaving the writer positioned for the next field on the same
                // line.
                writer.Write(No1.ToString() + "\t" + No2.ToString() + "\t");
            }
            public void ReadValue(string[] data, int index)
            {
                // Reads two fields starting at index, the same order SaveValue writes. Splitting
                // "3\t5\t" on tabs gives {"3","5",""}, so index 0 sets No1 = 3 and No2 = 5.
                // Non-numeric text throws FormatException, and index + 1 past the array throws
                // IndexOutOfRangeException.
                No1 = Convert.ToInt32(data[index]);
                No2 = Convert.ToInt32(data[index + 1]);
            }
        }

        public partial class FixTextItemClass : NotifyClass
        {
            /// <summary>
            /// Item, Content, Guid, FunctionComment, CtGuid and FuncID are copied by DataIn;
            /// Content is what FixTextDataListClass.GetData returns.
            /// </summary>
            private int _Item;
            public int Item { get { return _Item; } set { _Item = value; RaisePropertyChanged(); } }
            private string _Content = "";
            public string Content { get { return _Content; } set { _Content = value; RaisePropertyChanged(); } }
            private Guid _Guid;
            public Guid Guid { get { return _Guid; } set { _Guid = value; RaisePropertyChanged(); } }
            private string _FunctionComment = "";
            public string FunctionComment { get { return _FunctionComment; } set { _FunctionComment = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Data is created with each item. DataIn copies only its DropDownItemParamData, into
            /// this item's own Data object.
            /// </summary>
            private IO_ONOFFClass _Data = new IO_ONOFFClass();
            public IO_ONOFFClass Data { get { return _Data; } set { _Data = value; RaisePropertyChanged(); } }
            private Guid _CtGuid;
            public Guid CtGuid { get { return _CtGuid; } set { _CtGuid = value; RaisePropertyChanged(); } }
            private int _FuncID;
            public int FuncID { get { return _FuncID; } set { _FuncID = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Copies into this instance, keeping the same Data object. A null argument throws
            /// NullReferenceException.
            /// </summary>
            public void DataIn(FixTextItemClass data)
            {
                Item = data.Item;
                Content = data.Content;
                Guid = data.Guid;
                FunctionComment = data.FunctionComment;
                Data.DropDownItemParamData.DataIn(data.Data.DropDownItemParamData);
                CtGuid = data.CtGuid;
                FuncID = data.FuncID;
            }
            public void Clear()
            {
                // Resets by copying from a fresh instance, so every field DataIn copies returns to
                // its initializer default while this object and its Data stay in place.
                DataIn(new FixTextItemClass());
            }
        }

        public partial class ArgumentClass : NotifyClass
        {
            /// <summary>
            /// Type and No are int settings, and FixTxtData is each argument's own reference into a
            /// text list.
            /// </summary>
            private int _Type;
            public int Type { get { return _Type; } set { _Type = value; RaisePropertyChanged(); } }
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
        }

        public partial class AttachmentClass : NotifyClass
        {
            /// <summary>
            /// Index, Type, No and FilePath describe one attachment; Type is compared with
            /// SendContentClass.Attach in Check.
            /// </summary>
            private int _Index;
            public int Index { get { return _Index; } set { _Index = value; RaisePropertyChanged(); } }
            private int _Type;
            public int Type { get { return _Type; } set { _Type = value; RaisePropertyChanged(); } }
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            public bool Check()
            {
                // Only the Normal type needs a file path: Type 0 with an empty FilePath fails,
                // while TemplateNomal or Fix pass even with no path.
                return Type != (int)SendContentClass.Attach.Normal || FilePath != "";
            }
        }

        public partial class SendContentClass : NotifyClass
        {
            /// <summary>
            /// Subect and Body start empty; FuncClass_Mail.Copy carries both.
            /// </summary>
            private string _Subect = "";
            public string Subect { get { return _Subect; } set { _Subect = value; RaisePropertyChanged(); } }
            private string _Body = "";
            public string Body { get { return _Body; } set { _Body = value; RaisePropertyChanged(); } }
            private ObservableCollection<AttachmentClass> _Attachments = new ObservableCollection<AttachmentClass>();
            public ObservableCollection<AttachmentClass> Attachments { get { return _Attachments; } set { _Attachments = value; RaisePropertyChanged(); } }
            /// <summary>
            /// ColorData starts with exactly one ErrorDispClass, so index 0 is always present on a
            /// new instance.
            /// </summary>
            private ObservableCollection<ErrorDispClass> _ColorData = new ObservableCollection<ErrorDispClass> { new ErrorDispClass() };
            public ObservableCollection<ErrorDispClass> ColorData { get { return _ColorData; } set { _ColorData = value; RaisePropertyChanged(); } }
            private bool _SafieEna;
            public bool SafieEna { get { return _SafieEna; } set { _SafieEna = value; RaisePropertyChanged(); } }
            private string _CameraID = "";
            public string CameraID { get { return _CameraID; } set { _CameraID = value; RaisePropertyChanged(); } }
            private bool _ConnectErrEna;
            public bool ConnectErrEna { get { return _ConnectErrEna; } set { _ConnectErrEna = value; RaisePropertyChanged(); } }
            private LogItemClass _LogItem = new LogItemClass();
            public LogItemClass LogItem { get { return _LogItem; } set { _LogItem = value; RaisePropertyChanged(); } }
            /// <summary>
            /// MaxAttachByte is a double starting at 0; the setter checks no limit.
            /// </summary>
            private double _MaxAttachByte;
            public double MaxAttachByte { get { return _MaxAttachByte; } set { _MaxAttachByte = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Numbered 0 to 2 in declared order; AttachmentClass.Check depends on Normal staying
            /// at 0.
            /// </summary>
            public enum Attach
            {
                Normal,
                TemplateNomal,
                Fix,
            }
        }

        public partial class MailSMTPClass : NotifyClass
        {
            /// <summary>
            /// Port is kept as text with a default of "587" and turned into a number only in Check.
            /// </summary>
            private int _Type;
            public int Type { get { return _Type; } set { _Type = value; RaisePropertyChanged(); } }
            private string _SMTP_Name = "";
            public string SMTP_Name { get { return _SMTP_Name; } set { _SMTP_Name = value; RaisePropertyChanged(); } }
            private string _Port = "587";
            public string Port { get { return _Port; } set { _Port = value; RaisePropertyChanged(); } }
            private bool _Auth;
            public bool Auth { get { return _Auth; } set { _Auth = value; RaisePropertyChanged(); } }
            private int _Code;
            public int Code { get { return _Code; } set { _Code = value; RaisePropertyChanged(); } }
            private string _From = "";
            public string From { get { return _From; } set { _From = value; RaisePropertyChanged(); } }
            private string _User = "";
            public string User { get { return _User; } set { _User = value; RaisePropertyChanged(); } }
            /// <summary>
            /// User and Password are stored as plain strings, and Copy carries both to the copy.
            /// </summary>
            private string _Password = "";
            public string Password { get { return _Password; } set { _Password = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Needs a server name, a sender and a port that parses as a positive int. Port "587"
            /// passes; "0", "-25" and "abc" fail.
            /// </summary>
            public bool Check()
            {
                return SMTP_Name != "" && From != "" && int.TryParse(Port, out int port) && port > 0;
            }
        }

        /// <summary>
        /// 曜日の選択
        /// </summary>
        public partial class DayOfWeekClass : NotifyClass
        {
            /// <summary>
            /// One flag per entry; CalendarDataClass holds seven of these in a list.
            /// </summary>
            private bool _CheckStatus;
            public bool CheckStatus { get { return _CheckStatus; } set { _CheckStatus = value; RaisePropertyChanged(); } }
        }

        public partial class CalendarDataClass : NotifyClass
        {
            /// <summary>
            /// Numbered 0 to 2: Date, DayOfWeek, PointWeek. Changing the order changes the stored
            /// numbers.
            /// </summary>
            public enum CalendarTypeEnum
            {
                Date,
                DayOfWeek,
                PointWeek,
            }
            private CalendarTypeEnum _CalendarType;
            public CalendarTypeEnum CalendarType { get { return _CalendarType; } set { _CalendarType = value; RaisePropertyChanged(); } }
            private bool _EveryHour;
            public bool EveryHour { get { return _EveryHour; } set { _EveryHour = value; RaisePropertyChanged(); } }
            /// <summary>
            /// The default is read from the clock when the object is built, so each new instance
            /// starts at its own creation time.
            /// </summary>
            private DateTime _SelectDate = DateTime.Now;
            public DateTime SelectDate { get { return _SelectDate; } set { _SelectDate = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Hour and Min start at 0; the setters accept any int, so keeping them within clock
            /// limits is left to whoever sets them.
            /// </summary>
            private int _Hour;
            public int Hour { get { return _Hour; } set { _Hour = value; RaisePropertyChanged(); } }
            private int _Min;
            public int Min { get { return _Min; } set { _Min = value; RaisePropertyChanged(); } }
            private bool _EveryYear;
            public bool EveryYear { get { return _EveryYear; } set { _EveryYear = value; RaisePropertyChanged(); } }
            private bool _EveryMonth;
            public bool EveryMonth { get { return _EveryMonth; } set { _EveryMonth = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Seven DayOfWeekClass objects are created up front, so indexes 0 to 6 exist on every
            /// new instance without further setup.
            /// </summary>
            private ObservableCollection<DayOfWeekClass> _DayOfWeek_List = new ObservableCollection<DayOfWeekClass> { new DayOfWeekClass(), new DayOfWeekClass(), new DayOfWeekClass(), new DayOfWeekClass(), new DayOfWeekClass(), new DayOfWeekClass(), new DayOfWeekClass() };
            public ObservableCollection<DayOfWeekClass> DayOfWeek_List { get { return _DayOfWeek_List; } set { _DayOfWeek_List = value; RaisePropertyChanged(); } }
            /// <summary>
            /// PointWeekNum and PointWeek start at 0 and are copied by FuncClass_Calender.Copy.
            /// </summary>
            private int _PointWeekNum;
            public int PointWeekNum { get { return _PointWeekNum; } set { _PointWeekNum = value; RaisePropertyChanged(); } }
            private int _PointWeek;
            public int PointWeek { get { return _PointWeek; } set { _PointWeek = value; RaisePropertyChanged(); } }
        }

        public partial class AllMonitorClass : NotifyClass
        {
            private int _No;
            public int No { get { return _No; } set { _No = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Every AllMonitorClass builds its own AllMonitorWindow when constructed, even if the
            /// property is later replaced; building a WPF window requires a UI thread.
            /// </summary>
            private JalneZo.Wins.AllMonitorWindow _MonitorWindow = new JalneZo.Wins.AllMonitorWindow();
            public JalneZo.Wins.AllMonitorWindow MonitorWindow { get { return _MonitorWindow; } set { _MonitorWindow = value; RaisePropertyChanged(); } }
        }

        public partial class OutputItemClass : NotifyClass
        {
            /// <summary>
            /// Numbered 0 to 7 in declared order, from In through Encoder.
            /// </summary>
            public enum Select
            {
                In,
                Out,
                Flg,
                TMR,
                CNT,
                SER,
                CLK,
                Encoder,
            }
        }

        public partial class MacroArgumentDataClass : NotifyClass
        {
            /// <summary>
            /// Numbered 0 to 2: Item, Txt, MonospacedTag.
            /// </summary>
            public enum Category
            {
                Item,
                Txt,
                MonospacedTag,
            }
        }

        public partial class ControllerAndFuncNo : NotifyClass
        {
            /// <summary>
            /// Both numbers start at -1, so an unset pair differs from controller 0, function 0.
            /// </summary>
            private int _ContNo = -1;
            public int ContNo { get { return _ContNo; } set { _ContNo = value; RaisePropertyChanged(); } }
            private int _Func = -1;
            public int Func { get { return _Func; } set { _Func = value; RaisePropertyChanged(); } }
        }

        public partial class ControllerSearchClass : NotifyClass
        {
            /// <summary>
            /// Address, port and MAC are kept as text; MACMake is the helper for bringing MAC text
            /// into one form.
            /// </summary>
            private string _IpAdress = "";
            public string IpAdress { get { return _IpAdress; } set { _IpAdress = value; RaisePropertyChanged(); } }
            private string _Port = "";
            public string Port { get { return _Port; } set { _Port = value; RaisePropertyChanged(); } }
            private string _MacAdress = "";
            public string MacAdress { get { return _MacAdress; } set { _MacAdress = value; RaisePropertyChanged(); } }
            /// <summary>
            /// MACを登録と同じ"XX-XX-XX-XX-XX-XX"(大文字)にそろえる(MacSendのハイフン付きと同じ形)
            /// </summary>
            public static string MACMake(string mac)
            {
                // Removes hyphens and colons and upper-cases, and treats null as "". For example,
                // "aa:bb:cc:dd:ee:ff" becomes "AABBCCDDEEFF".
                string hex = (mac ?? "").Replace("-", "").Replace(":", "").ToUpper();
                // Inserts from the right end so earlier positions do not shift: "AABBCCDDEEFF"
                // becomes "AA-BB-CC-DD-EE-FF". Any length other than 12 returns the joined
                // upper-case text without hyphens.
                return hex.Length == 12 ? hex.Insert(10, "-").Insert(8, "-").Insert(6, "-").Insert(4, "-").Insert(2, "-") : hex;
            }
        }

        /// <summary>
        /// FunctionTypeList under the names the setting check uses
        /// </summary>
        public partial class FunctionNoClass
        {
            public enum FunctionNo
            {
                /// <summary>
                /// Each member takes the value of the matching FunctionTypeList member, so the
                /// numbers are the same under both names, and FunctionNo follows any renumbering of
                /// FunctionTypeList.
                /// </summary>
                Mail = FunctionClass.FunctionTypeList.Mail,
                Log = FunctionClass.FunctionTypeList.Logout,
                Alert = FunctionClass.FunctionTypeList.Alert,
                Calender = FunctionClass.FunctionTypeList.CalendarTimer,
                Button = FunctionClass.FunctionTypeList.Button,
                Lamp = FunctionClass.FunctionTypeList.Lamp,
                Toggle = FunctionClass.FunctionTypeList.OnOff,
                Snd = FunctionClass.FunctionTypeList.Sound,
                Video = FunctionClass.FunctionTypeList.Video,
                Captur = FunctionClass.FunctionTypeList.Picture,
                Barcode = FunctionClass.FunctionTypeList.Barcode,
                DIO_Out = FunctionClass.FunctionTypeList.SignalOut,
                PowerPoint = FunctionClass.FunctionTypeList.PowerPoint,
                Macro = FunctionClass.FunctionTypeList.Macro,
                CtToMemoryGet = FunctionClass.FunctionTypeList.CtMemory,
                CtMemoryToChange = FunctionClass.FunctionTypeList.MemoryCt,
                Exe = FunctionClass.FunctionTypeList.Start,
                CtToExcelGet = FunctionClass.FunctionTypeList.ConToExcel,
                ExcelToCtGet = FunctionClass.FunctionTypeList.ExcelToCon,
                Snap = FunctionClass.FunctionTypeList.Safie,
                DisPlay = FunctionClass.FunctionTypeList.Display,
                EtherWrite = FunctionClass.FunctionTypeList.EtherWrite,
                Pdf = FunctionClass.FunctionTypeList.Pdf,
                CondSelect = FunctionClass.FunctionTypeList.Enter,
            }
        }

        public partial class FuncClass_Alarm : FunctionClass
        {
            /// <summary>
            /// CloseCond is created with each instance; Copy writes its DropDownItemParamData and
            /// ONOFFData into the copy's own CloseCond.
            /// </summary>
            private IO_ONOFFClass _CloseCond = new IO_ONOFFClass();
            public IO_ONOFFClass CloseCond { get { return _CloseCond; } set { _CloseCond = value; RaisePropertyChanged(); } }
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            private int _AlarmNo;
            public int AlarmNo { get { return _AlarmNo; } set { _AlarmNo = value; RaisePropertyChanged(); } }
            private string _Contents = "";
            public string Contents { get { return _Contents; } set { _Contents = value; RaisePropertyChanged(); } }
            /// <summary>
            /// FontSize starts at 20, as in FuncClass_Display. CloseEna is an int compared with
            /// CloseSelect values, and Time is kept as text.
            /// </summary>
            private int _FontSize = 20;
            public int FontSize { get { return _FontSize; } set { _FontSize = value; RaisePropertyChanged(); } }
            private int _CloseEna;
            public int CloseEna { get { return _CloseEna; } set { _CloseEna = value; RaisePropertyChanged(); } }
            private string _Time = "";
            public string Time { get { return _Time; } set { _Time = value; RaisePropertyChanged(); } }
            /// <summary>
            /// None is 0 and Close is 1.
            /// </summary>
            public enum CloseSelect
            {
                None,
                Close,
            }
            public FuncClass_Alarm()
            {
                // Sets the alarm kind and registers FuncClass_AlarmColor.Color, whose four members
                // index this function's ColorData.
                FunctionType = EM_FUNCTION_ALARM;
                AddColorData(typeof(FuncClass_AlarmColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Alarm at run time; otherwise it
                // throws InvalidCastException.
                FuncClass_Alarm copy = (FuncClass_Alarm)base.Copy();
                // Fills the copy's own CloseCond instead of sharing this one, so editing either
                // close condition leaves the other alone.
                copy.CloseCond.DropDownItemParamData.DataIn(CloseCond.DropDownItemParamData);
                copy.CloseCond.ONOFFData = CloseCond.ONOFFData;
                copy.Title = Title;
                copy.AlarmNo = AlarmNo;
                copy.Contents = Contents;
                copy.FontSize = FontSize;
                copy.CloseEna = CloseEna;
                copy.Time = Time;
                return copy;
            }
        }

        public partial class FuncClass_Barcode : FunctionClass
        {
            /// <summary>
            /// ControllerData and ScanAlert are objects created with each instance; Copy fills the
            /// copy's own objects rather than assigning these.
            /// </summary>
            private LogItemControllerDataClass _ControllerData = new LogItemControllerDataClass();
            public LogItemControllerDataClass ControllerData { get { return _ControllerData; } set { _ControllerData = value; RaisePropertyChanged(); } }
            private EtherOutputDataClass _ScanAlert = new EtherOutputDataClass();
            public EtherOutputDataClass ScanAlert { get { return _ScanAlert; } set { _ScanAlert = value; RaisePropertyChanged(); } }
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            private string _BarcodeContent = "";
            public string BarcodeContent { get { return _BarcodeContent; } set { _BarcodeContent = value; RaisePropertyChanged(); } }
            private int _Match;
            public int Match { get { return _Match; } set { _Match = value; RaisePropertyChanged(); } }
            private int _OnTime;
            public int OnTime { get { return _OnTime; } set { _OnTime = value; RaisePropertyChanged(); } }
            private int _OutputOK;
            public int OutputOK { get { return _OutputOK; } set { _OutputOK = value; RaisePropertyChanged(); } }
            /// <summary>
            /// FixTxtData and FixTxtData_Value are two separate text references, both starting at
            /// No1 = No2 = -1.
            /// </summary>
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            private int _ScanOutputOK;
            public int ScanOutputOK { get { return _ScanOutputOK; } set { _ScanOutputOK = value; RaisePropertyChanged(); } }
            private int _TxtStatus;
            public int TxtStatus { get { return _TxtStatus; } set { _TxtStatus = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData_Value = new FixTextNoClass();
            public FixTextNoClass FixTxtData_Value { get { return _FixTxtData_Value; } set { _FixTxtData_Value = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Form.TxtSelect gives IO the value 0 and Txt the value 1; TxtStatus is presumably
            /// compared with these, as the same pattern recurs in other functions.
            /// </summary>
            public static class Form
            {
                public enum TxtSelect { IO, Txt }
            }
            public FuncClass_Barcode()
            {
                // Sets the barcode kind and registers FuncClass_BarcodeColor.Color, whose nine
                // members index this function's ColorData.
                FunctionType = EM_FUNCTION_BARCODE;
                AddColorData(typeof(FuncClass_BarcodeColor.Color));
            }
            public void Clear()
            {
                // Resets the title to the word App.GetWord returns for its key and empties
                // BarcodeContent; the other settings are kept.
                Title = App.GetWord("バーコード");
                BarcodeContent = "";
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Barcode at run time.
                FuncClass_Barcode copy = (FuncClass_Barcode)base.Copy();
                copy.ControllerData.CtNo = ControllerData.CtNo;
                copy.ControllerData.ItemData.DropDownItemParamData.DataIn(ControllerData.ItemData.DropDownItemParamData);
                // ScanAlert.DataIn copies into the copy's existing EtherOutputDataClass, so the
                // two objects stay separate.
                copy.ScanAlert.DataIn(ScanAlert);
                copy.Title = Title;
                copy.BarcodeContent = BarcodeContent;
                copy.Match = Match;
                copy.OnTime = OnTime;
                copy.OutputOK = OutputOK;
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.ScanOutputOK = ScanOutputOK;
                copy.TxtStatus = TxtStatus;
                // The value reference is copied field by field like FixTxtData, keeping the two
                // FixTextNoClass objects apart.
                copy.FixTxtData_Value.No1 = FixTxtData_Value.No1;
                copy.FixTxtData_Value.No2 = FixTxtData_Value.No2;
                return copy;
            }
        }

        public partial class FuncClass_Button : FunctionClass
        {
            /// <summary>
            /// The window reference is not copied, so a copied button starts without a window.
            /// </summary>
            private JalneZo.Themes.CustomControls.Function_Window.ButtonFunc_Window _ButtonWin;
            public JalneZo.Themes.CustomControls.Function_Window.ButtonFunc_Window ButtonWin { get { return _ButtonWin; } set { _ButtonWin = value; RaisePropertyChanged(); } }
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            private int _Index;
            public int Index { get { return _Index; } set { _Index = value; RaisePropertyChanged(); } }
            public FuncClass_Button()
            {
                // Sets the button kind and registers FuncClass_ButtonColor.Color, which has one
                // member, DtNashi at index 0.
                FunctionType = EM_FUNCTION_BUTTON;
                AddColorData(typeof(FuncClass_ButtonColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Button; only Title and Index
                // are added here.
                FuncClass_Button copy = (FuncClass_Button)base.Copy();
                copy.Title = Title;
                copy.Index = Index;
                return copy;
            }
        }

        public partial class FuncClass_Calender : FunctionClass
        {
            /// <summary>
            /// Each instance owns a CalendarDataClass, and Copy writes into the copy's own one.
            /// </summary>
            private CalendarDataClass _CalendarData = new CalendarDataClass();
            public CalendarDataClass CalendarData { get { return _CalendarData; } set { _CalendarData = value; RaisePropertyChanged(); } }
            public FuncClass_Calender()
            {
                // Sets the clock kind and registers FuncClass_CalenderColor.Color, which has one
                // member at index 0.
                FunctionType = EM_FUNCTION_CLOCK;
                AddColorData(typeof(FuncClass_CalenderColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // Values are assigned one by one into copy.CalendarData, so the copy's SelectDate
                // is this instance's date, not the time the copy was built.
                FuncClass_Calender copy = (FuncClass_Calender)base.Copy();
                copy.CalendarData.EveryHour = CalendarData.EveryHour;
                copy.CalendarData.SelectDate = CalendarData.SelectDate;
                copy.CalendarData.Hour = CalendarData.Hour;
                copy.CalendarData.Min = CalendarData.Min;
                copy.CalendarData.EveryYear = CalendarData.EveryYear;
                copy.CalendarData.EveryMonth = CalendarData.EveryMonth;
                copy.CalendarData.PointWeekNum = CalendarData.PointWeekNum;
                copy.CalendarData.PointWeek = CalendarData.PointWeek;
                return copy;
            }
        }

        public partial class FuncClass_CtToExcel : FunctionClass
        {
            /// <summary>
            /// ControllerData and FixTxtData are created with each instance; Copy fills the copy's
            /// own objects.
            /// </summary>
            private LogItemControllerDataClass _ControllerData = new LogItemControllerDataClass();
            public LogItemControllerDataClass ControllerData { get { return _ControllerData; } set { _ControllerData = value; RaisePropertyChanged(); } }
            private string _FileName = "";
            public string FileName { get { return _FileName; } set { _FileName = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Cell and TxtStatus are plain ints; TxtStatus is presumably compared with
            /// Form.TxtSelect, IO 0 and Txt 1.
            /// </summary>
            private int _Cell;
            public int Cell { get { return _Cell; } set { _Cell = value; RaisePropertyChanged(); } }
            private int _TxtStatus;
            public int TxtStatus { get { return _TxtStatus; } set { _TxtStatus = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            private string _DirectValue = "";
            public string DirectValue { get { return _DirectValue; } set { _DirectValue = value; RaisePropertyChanged(); } }
            /// <summary>
            /// MemoryName holds a text name, kept apart from FileName and FilePath.
            /// </summary>
            private string _MemoryName = "";
            public string MemoryName { get { return _MemoryName; } set { _MemoryName = value; RaisePropertyChanged(); } }
            public FuncClass_CtToExcel()
            {
                // Sets the kind and registers FuncClass_CtToExcelColor.Color, whose seven members
                // index this function's ColorData.
                FunctionType = EM_FUNCTION_CTTOEXCEL;
                AddColorData(typeof(FuncClass_CtToExcelColor.Color));
            }
            public static class Form
            {
                public enum TxtSelect { IO, Txt }
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_CtToExcel; the steps after it
                // match FuncClass_ExcelToCt.Copy field for field.
                FuncClass_CtToExcel copy = (FuncClass_CtToExcel)base.Copy();
                copy.ControllerData.CtNo = ControllerData.CtNo;
                copy.ControllerData.ItemData.DropDownItemParamData.DataIn(ControllerData.ItemData.DropDownItemParamData);
                copy.FileName = FileName;
                copy.FilePath = FilePath;
                copy.Cell = Cell;
                copy.TxtStatus = TxtStatus;
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.DirectValue = DirectValue;
                copy.MemoryName = MemoryName;
                return copy;
            }
        }

        public partial class FuncClass_CtToMemory : FunctionClass
        {
            /// <summary>
            /// MemoryName names a memory entry and Index is an int position, both copied as they
            /// are.
            /// </summary>
            private string _MemoryName = "";
            public string MemoryName { get { return _MemoryName; } set { _MemoryName = value; RaisePropertyChanged(); } }
            private int _Index;
            public int Index { get { return _Index; } set { _Index = value; RaisePropertyChanged(); } }
            public FuncClass_CtToMemory()
            {
                // Sets the kind and registers FuncClass_CtToMemoryColor.Color with two members,
                // OnCond 0 and MemName 1.
                FunctionType = EM_FUNCTION_CTTOMEMORY;
                AddColorData(typeof(FuncClass_CtToMemoryColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                FuncClass_CtToMemory copy = (FuncClass_CtToMemory)base.Copy();
                copy.MemoryName = MemoryName;
                copy.Index = Index;
                return copy;
            }
        }

        public partial class FuncClass_Enter : FunctionClass
        {
            /// <summary>
            /// ControllerData and FixTxtData are created with each instance, and SendCommand is
            /// stored as text.
            /// </summary>
            private LogItemControllerDataClass _ControllerData = new LogItemControllerDataClass();
            public LogItemControllerDataClass ControllerData { get { return _ControllerData; } set { _ControllerData = value; RaisePropertyChanged(); } }
            private int _TxtStatus;
            public int TxtStatus { get { return _TxtStatus; } set { _TxtStatus = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            private string _SendCommand = "";
            public string SendCommand { get { return _SendCommand; } set { _SendCommand = value; RaisePropertyChanged(); } }
            public static class Form
            {
                public enum TxtSelect { IO, Txt }
            }
            public FuncClass_Enter()
            {
                // Sets the enter kind and registers FuncClass_EnterColor.Color, whose five members
                // index ColorData.
                FunctionType = EM_FUNCTION_ENTER;
                AddColorData(typeof(FuncClass_EnterColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Enter; CtNo and
                // DropDownItemParamData go into the copy's own ControllerData.
                FuncClass_Enter copy = (FuncClass_Enter)base.Copy();
                copy.ControllerData.CtNo = ControllerData.CtNo;
                copy.ControllerData.ItemData.DropDownItemParamData.DataIn(ControllerData.ItemData.DropDownItemParamData);
                copy.TxtStatus = TxtStatus;
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.SendCommand = SendCommand;
                return copy;
            }
        }

        public partial class FuncClass_EtherWrite : FunctionClass
        {
            /// <summary>
            /// The window reference is not copied, so a copy starts without one.
            /// </summary>
            private JalneZo.Themes.CustomControls.Function_Window.EtherWriteFunc_Window _EtherWriteWindow;
            public JalneZo.Themes.CustomControls.Function_Window.EtherWriteFunc_Window EtherWriteWindow { get { return _EtherWriteWindow; } set { _EtherWriteWindow = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Cond is an int compared with CondSelect, and Value with ValueSelect; both enums
            /// number their members from 0.
            /// </summary>
            private int _Cond;
            public int Cond { get { return _Cond; } set { _Cond = value; RaisePropertyChanged(); } }
            private IO_ONOFFClass _DispItem = new IO_ONOFFClass();
            public IO_ONOFFClass DispItem { get { return _DispItem; } set { _DispItem = value; RaisePropertyChanged(); } }
            private string _Contents = "";
            public string Contents { get { return _Contents; } set { _Contents = value; RaisePropertyChanged(); } }
            private int _Value;
            public int Value { get { return _Value; } set { _Value = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            private int _SelectNo;
            public int SelectNo { get { return _SelectNo; } set { _SelectNo = value; RaisePropertyChanged(); } }
            private bool _Move;
            public bool Move { get { return _Move; } set { _Move = value; RaisePropertyChanged(); } }
            private int _FreeTitleEna;
            public int FreeTitleEna { get { return _FreeTitleEna; } set { _FreeTitleEna = value; RaisePropertyChanged(); } }
            private string _FreeTitle = "";
            public string FreeTitle { get { return _FreeTitle; } set { _FreeTitle = value; RaisePropertyChanged(); } }
            private bool _Update;
            public bool Update { get { return _Update; } set { _Update = value; RaisePropertyChanged(); } }
            /// <summary>
            /// CSVData is a List rather than an ObservableCollection, so adding or removing items
            /// does not notify bindings; only replacing the whole list does.
            /// </summary>
            private List<FixTextItemClass> _CSVData = new List<FixTextItemClass>();
            public List<FixTextItemClass> CSVData { get { return _CSVData; } set { _CSVData = value; RaisePropertyChanged(); } }
            public enum CondSelect
            {
                Direct,
                DirectAll,
                Cond,
            }
            public enum ValueSelect
            {
                Direct,
                Txt,
                List,
            }
            public FuncClass_EtherWrite()
            {
                // Sets the kind and registers FuncClass_EtherWriteColor.EtherWrite, the one color
                // enum here not named Color.
                FunctionType = EM_FUNCTION_ETHERWRITE;
                AddColorData(typeof(FuncClass_EtherWriteColor.EtherWrite));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_EtherWrite. DispItem is filled
                // into the copy's own IO_ONOFFClass, and the scalars are assigned directly.
                FuncClass_EtherWrite copy = (FuncClass_EtherWrite)base.Copy();
                copy.Cond = Cond;
                copy.DispItem.DropDownItemParamData.DataIn(DispItem.DropDownItemParamData);
                copy.DispItem.ONOFFData = DispItem.ONOFFData;
                copy.Contents = Contents;
                copy.Value = Value;
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.FilePath = FilePath;
                copy.SelectNo = SelectNo;
                copy.Move = Move;
                copy.FreeTitleEna = FreeTitleEna;
                copy.FreeTitle = FreeTitle;
                copy.Update = Update;
                return copy;
            }
        }

        public partial class FuncClass_ExcelToCt : FunctionClass
        {
            /// <summary>
            /// Holds the same field set as FuncClass_CtToExcel, each created or defaulted the same
            /// way.
            /// </summary>
            private LogItemControllerDataClass _ControllerData = new LogItemControllerDataClass();
            public LogItemControllerDataClass ControllerData { get { return _ControllerData; } set { _ControllerData = value; RaisePropertyChanged(); } }
            private string _FileName = "";
            public string FileName { get { return _FileName; } set { _FileName = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            private int _Cell;
            public int Cell { get { return _Cell; } set { _Cell = value; RaisePropertyChanged(); } }
            private int _TxtStatus;
            public int TxtStatus { get { return _TxtStatus; } set { _TxtStatus = value; RaisePropertyChanged(); } }
            private FixTextNoClass _FixTxtData = new FixTextNoClass();
            public FixTextNoClass FixTxtData { get { return _FixTxtData; } set { _FixTxtData = value; RaisePropertyChanged(); } }
            private string _DirectValue = "";
            public string DirectValue { get { return _DirectValue; } set { _DirectValue = value; RaisePropertyChanged(); } }
            private string _MemoryName = "";
            public string MemoryName { get { return _MemoryName; } set { _MemoryName = value; RaisePropertyChanged(); } }
            public FuncClass_ExcelToCt()
            {
                // Sets the kind and registers FuncClass_ExcelToCtColor.Color, whose seven members
                // index ColorData.
                FunctionType = EM_FUNCTION_EXCELTOCT;
                AddColorData(typeof(FuncClass_ExcelToCtColor.Color));
            }
            /// <summary>
            /// Select numbers None 0, IO 1 and Txt 2, so its IO and Txt values are one higher than
            /// those of the Form.TxtSelect enums in other function classes.
            /// </summary>
            public enum Select
            {
                None,
                IO,
                Txt,
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_ExcelToCt; sub-objects are
                // filled into the copy's own instances.
                FuncClass_ExcelToCt copy = (FuncClass_ExcelToCt)base.Copy();
                copy.ControllerData.CtNo = ControllerData.CtNo;
                copy.ControllerData.ItemData.DropDownItemParamData.DataIn(ControllerData.ItemData.DropDownItemParamData);
                copy.FileName = FileName;
                copy.FilePath = FilePath;
                copy.Cell = Cell;
                copy.TxtStatus = TxtStatus;
                copy.FixTxtData.No1 = FixTxtData.No1;
                copy.FixTxtData.No2 = FixTxtData.No2;
                copy.DirectValue = DirectValue;
                copy.MemoryName = MemoryName;
                return copy;
            }
        }

        public partial class FuncClass_Exe : FunctionClass
        {
            /// <summary>
            /// CloseCond, FilePath and CloseEna follow the same pattern as in FuncClass_Alarm, with
            /// CloseEna as an int.
            /// </summary>
            private IO_ONOFFClass _CloseCond = new IO_ONOFFClass();
            public IO_ONOFFClass CloseCond { get { return _CloseCond; } set { _CloseCond = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            private int _CloseEna;
            public int CloseEna { get { return _CloseEna; } set { _CloseEna = value; RaisePropertyChanged(); } }
            public FuncClass_Exe()
            {
                // Sets the kind and registers FuncClass_ExeColor.Color, whose four members index
                // ColorData.
                FunctionType = EM_FUNCTION_EXE;
                AddColorData(typeof(FuncClass_ExeColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Exe; the close condition is
                // written into the copy's own object.
                FuncClass_Exe copy = (FuncClass_Exe)base.Copy();
                copy.CloseCond.DropDownItemParamData.DataIn(CloseCond.DropDownItemParamData);
                copy.CloseCond.ONOFFData = CloseCond.ONOFFData;
                copy.FilePath = FilePath;
                copy.CloseEna = CloseEna;
                return copy;
            }
        }

        public partial class FuncClass_Macro : FunctionClass
        {
            /// <summary>
            /// ArgumentData starts as an empty collection per instance; each ArgumentClass owns its
            /// own FixTextNoClass.
            /// </summary>
            private ObservableCollection<ArgumentClass> _ArgumentData = new ObservableCollection<ArgumentClass>();
            public ObservableCollection<ArgumentClass> ArgumentData { get { return _ArgumentData; } set { _ArgumentData = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            private string _MethodName = "";
            public string MethodName { get { return _MethodName; } set { _MethodName = value; RaisePropertyChanged(); } }
            private int _SelectIndex;
            public int SelectIndex { get { return _SelectIndex; } set { _SelectIndex = value; RaisePropertyChanged(); } }
            private int _BackOrShow;
            public int BackOrShow { get { return _BackOrShow; } set { _BackOrShow = value; RaisePropertyChanged(); } }
            public FuncClass_Macro()
            {
                // Sets the kind and registers FuncClass_MacroColor.Color, whose five members index
                // ColorData.
                FunctionType = EM_FUNCTION_MACRO;
                AddColorData(typeof(FuncClass_MacroColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Macro; the four scalar settings
                // follow.
                FuncClass_Macro copy = (FuncClass_Macro)base.Copy();
                copy.FilePath = FilePath;
                copy.MethodName = MethodName;
                copy.SelectIndex = SelectIndex;
                copy.BackOrShow = BackOrShow;
                return copy;
            }
        }

        public partial class FuncClass_Mail : FunctionClass
        {
            /// <summary>
            /// SMTPData and Contents are created with each instance, and Copy writes into the
            /// copy's own objects field by field.
            /// </summary>
            private MailSMTPClass _SMTPData = new MailSMTPClass();
            public MailSMTPClass SMTPData { get { return _SMTPData; } set { _SMTPData = value; RaisePropertyChanged(); } }
            private string _To = "";
            public string To { get { return _To; } set { _To = value; RaisePropertyChanged(); } }
            private SendContentClass _Contents = new SendContentClass();
            public SendContentClass Contents { get { return _Contents; } set { _Contents = value; RaisePropertyChanged(); } }
            public FuncClass_Mail()
            {
                // Sets the mail kind and registers FuncClass_MailColor.Color, whose four members
                // index ColorData.
                FunctionType = EM_FUNCTION_MAIL;
                AddColorData(typeof(FuncClass_MailColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Mail. Server settings,
                // including User and Password, go into copy.SMTPData one field at a time.
                FuncClass_Mail copy = (FuncClass_Mail)base.Copy();
                copy.SMTPData.Type = SMTPData.Type;
                copy.SMTPData.SMTP_Name = SMTPData.SMTP_Name;
                copy.SMTPData.Port = SMTPData.Port;
                copy.SMTPData.Auth = SMTPData.Auth;
                copy.SMTPData.Code = SMTPData.Code;
                copy.SMTPData.From = SMTPData.From;
                copy.SMTPData.User = SMTPData.User;
                copy.SMTPData.Password = SMTPData.Password;
                copy.To = To;
                // The content scalars go into copy.Contents, which is a separate SendContentClass
                // from this instance's Contents.
                copy.Contents.Subect = Contents.Subect;
                copy.Contents.Body = Contents.Body;
                copy.Contents.SafieEna = Contents.SafieEna;
                copy.Contents.CameraID = Contents.CameraID;
                copy.Contents.ConnectErrEna = Contents.ConnectErrEna;
                copy.Contents.MaxAttachByte = Contents.MaxAttachByte;
                return copy;
            }
        }

        public partial class FuncClass_MemoryToCt : FunctionClass
        {
            private string _MemoryName = "";
            public string MemoryName { get { return _MemoryName; } set { _MemoryName = value; RaisePropertyChanged(); } }
            private int _Index;
            public int Index { get { return _Index; } set { _Index = value; RaisePropertyChanged(); } }
            /// <summary>
            /// ONOFF is an int that sits beside MemoryName and Index and is copied with them.
            /// </summary>
            private int _ONOFF;
            public int ONOFF { get { return _ONOFF; } set { _ONOFF = value; RaisePropertyChanged(); } }
            public FuncClass_MemoryToCt()
            {
                // Sets the kind and registers FuncClass_CtMemoryToChangeColor.Color, whose two
                // members index ColorData.
                FunctionType = EM_FUNCTION_MEMORYTOCT;
                AddColorData(typeof(FuncClass_CtMemoryToChangeColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                FuncClass_MemoryToCt copy = (FuncClass_MemoryToCt)base.Copy();
                copy.MemoryName = MemoryName;
                copy.Index = Index;
                copy.ONOFF = ONOFF;
                return copy;
            }
        }

        public partial class FuncClass_Pdf : FunctionClass
        {
            /// <summary>
            /// The static field is built when the type is first used, and one window is shared by
            /// every FuncClass_Pdf instance; building it needs a UI thread.
            /// </summary>
            public static JalneZo.Themes.CustomControls.Function_Window.PdfWindow pdfWindow = new JalneZo.Themes.CustomControls.Function_Window.PdfWindow();
            /// <summary>
            /// PDF表示窓を出す(1つを使い回す)
            /// </summary>
            public void WindowShow()
            {
                // Creates a new window only when the shared field has been set to null; otherwise
                // the same window is shown again.
                if (pdfWindow == null)
                {
                    pdfWindow = new JalneZo.Themes.CustomControls.Function_Window.PdfWindow();
                }
                pdfWindow.Show();
            }
            private IO_ONOFFClass _CloseCond = new IO_ONOFFClass();
            public IO_ONOFFClass CloseCond { get { return _CloseCond; } set { _CloseCond = value; RaisePropertyChanged(); } }
            private int _PowerPointNo;
            public int PowerPointNo { get { return _PowerPointNo; } set { _PowerPointNo = value; RaisePropertyChanged(); } }
            private string _SlideNo = "";
            public string SlideNo { get { return _SlideNo; } set { _SlideNo = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Numbered 0 to 5 from File to End, the same layout as
            /// FuncClass_PowerPoint.PowerPointSelect, but a separate type, so values need a cast to
            /// move between the two.
            /// </summary>
            public enum PowerPointSelect
            {
                File,
                Next,
                Back,
                Page,
                First,
                End,
            }
            public FuncClass_Pdf()
            {
                // Sets the kind and registers FuncClass_PdfColor.Color, whose four members index
                // ColorData.
                FunctionType = EM_FUNCTION_PDF;
                AddColorData(typeof(FuncClass_PdfColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Pdf. The shared static window
                // is not part of the copy, since it belongs to the type.
                FuncClass_Pdf copy = (FuncClass_Pdf)base.Copy();
                copy.CloseCond.DropDownItemParamData.DataIn(CloseCond.DropDownItemParamData);
                copy.CloseCond.ONOFFData = CloseCond.ONOFFData;
                copy.PowerPointNo = PowerPointNo;
                copy.SlideNo = SlideNo;
                copy.FilePath = FilePath;
                return copy;
            }
        }

        public partial class FuncClass_Photo : FunctionClass
        {
            /// <summary>
            /// Moniker is kept as text, matching the string keys that
            /// VideoCameraClass.CameraConnected looks up.
            /// </summary>
            private string _Moniker = "";
            public string Moniker { get { return _Moniker; } set { _Moniker = value; RaisePropertyChanged(); } }
            private string _CameraPath = "";
            public string CameraPath { get { return _CameraPath; } set { _CameraPath = value; RaisePropertyChanged(); } }
            private string _FolderPath = "";
            public string FolderPath { get { return _FolderPath; } set { _FolderPath = value; RaisePropertyChanged(); } }
            private int _PhotoNo;
            public int PhotoNo { get { return _PhotoNo; } set { _PhotoNo = value; RaisePropertyChanged(); } }
            private int _Index;
            public int Index { get { return _Index; } set { _Index = value; RaisePropertyChanged(); } }
            public FuncClass_Photo()
            {
                // Sets the picture kind and registers FuncClass_PhotoColor.Color, whose five
                // members index ColorData.
                FunctionType = EM_FUNCTION_PICTURE;
                AddColorData(typeof(FuncClass_PhotoColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Photo; all five settings are
                // plain values copied directly.
                FuncClass_Photo copy = (FuncClass_Photo)base.Copy();
                copy.Moniker = Moniker;
                copy.CameraPath = CameraPath;
                copy.FolderPath = FolderPath;
                copy.PhotoNo = PhotoNo;
                copy.Index = Index;
                return copy;
            }
        }

        public partial class FuncClass_PowerPoint : FunctionClass
        {
            /// <summary>
            /// Same field set and defaults as FuncClass_Pdf, without the shared window.
            /// </summary>
            private IO_ONOFFClass _CloseCond = new IO_ONOFFClass();
            public IO_ONOFFClass CloseCond { get { return _CloseCond; } set { _CloseCond = value; RaisePropertyChanged(); } }
            private int _PowerPointNo;
            public int PowerPointNo { get { return _PowerPointNo; } set { _PowerPointNo = value; RaisePropertyChanged(); } }
            private string _SlideNo = "";
            public string SlideNo { get { return _SlideNo; } set { _SlideNo = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            public enum PowerPointSelect
            {
                File,
                Next,
                Back,
                Page,
                First,
                End,
            }
            public FuncClass_PowerPoint()
            {
                // Sets the kind and registers FuncClass_PowerPointColor.Color, whose four members
                // index ColorData.
                FunctionType = EM_FUNCTION_POWERPOINT;
                AddColorData(typeof(FuncClass_PowerPointColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_PowerPoint; CloseCond is filled
                // into the copy's own object.
                FuncClass_PowerPoint copy = (FuncClass_PowerPoint)base.Copy();
                copy.CloseCond.DropDownItemParamData.DataIn(CloseCond.DropDownItemParamData);
                copy.CloseCond.ONOFFData = CloseCond.ONOFFData;
                copy.PowerPointNo = PowerPointNo;
                copy.SlideNo = SlideNo;
                copy.FilePath = FilePath;
                return copy;
            }
        }

        public partial class FuncClass_Safie : FunctionClass
        {
            /// <summary>
            /// LogItem is created with each instance; Copy passes it to the copy's LogItem through
            /// In.
            /// </summary>
            private LogItemClass _LogItem = new LogItemClass();
            public LogItemClass LogItem { get { return _LogItem; } set { _LogItem = value; RaisePropertyChanged(); } }
            private string _FilePath = "";
            public string FilePath { get { return _FilePath; } set { _FilePath = value; RaisePropertyChanged(); } }
            private int _FileNo;
            public int FileNo { get { return _FileNo; } set { _FileNo = value; RaisePropertyChanged(); } }
            private int _FileIndex;
            public int FileIndex { get { return _FileIndex; } set { _FileIndex = value; RaisePropertyChanged(); } }
            private string _CameraID = "";
            public string CameraID { get { return _CameraID; } set { _CameraID = value; RaisePropertyChanged(); } }
            /// <summary>
            /// BeforeSec is an int starting at 0 with no range check in the setter.
            /// </summary>
            private int _BeforeSec;
            public int BeforeSec { get { return _BeforeSec; } set { _BeforeSec = value; RaisePropertyChanged(); } }
            public FuncClass_Safie()
            {
                // Sets the kind and registers FuncClass_SafieColor.Color, whose eight members
                // index ColorData.
                FunctionType = EM_FUNCTION_SAFIE;
                AddColorData(typeof(FuncClass_SafieColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                FuncClass_Safie copy = (FuncClass_Safie)base.Copy();
                // In gives the copy a new controller collection that holds the same row objects,
                // so editing a row through either function changes both.
                copy.LogItem.In(LogItem);
                copy.FilePath = FilePath;
                copy.FileNo = FileNo;
                copy.FileIndex = FileIndex;
                copy.CameraID = CameraID;
                copy.BeforeSec = BeforeSec;
                return copy;
            }
        }

        public partial class FuncClass_SignalOut : FunctionClass
        {
            /// <summary>
            /// CtrlNo starts at 0 and is changed through the setter or CtrlNoMinus.
            /// </summary>
            private int _CtrlNo;
            public int CtrlNo { get { return _CtrlNo; } set { _CtrlNo = value; RaisePropertyChanged(); } }
            public FuncClass_SignalOut()
            {
                // Sets the kind and registers FuncClass_SignalOutColor.Color, whose four members
                // start with CTNo at index 0.
                FunctionType = EM_FUNCTION_SIGNALOUT;
                AddColorData(typeof(FuncClass_SignalOutColor.Color));
            }
            /// <summary>
            /// 前のコントローラが削除された時に番号を詰める
            /// </summary>
            public void CtrlNoMinus(int no)
            {
                // Assigns the given number as is rather than subtracting from CtrlNo, so the
                // caller works out the new value, e.g. passing 2 when the controller moves from 3
                // to 2.
                CtrlNo = no;
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_SignalOut; CtrlNo is the only
                // own setting.
                FuncClass_SignalOut copy = (FuncClass_SignalOut)base.Copy();
                copy.CtrlNo = CtrlNo;
                return copy;
            }
        }

        public partial class FuncClass_Toggle : FunctionClass
        {
            /// <summary>
            /// The window reference is not copied, so a copied toggle starts without a window.
            /// </summary>
            private JalneZo.Themes.CustomControls.Function_Window.ToggleFunc_Window _ToggleWin;
            public JalneZo.Themes.CustomControls.Function_Window.ToggleFunc_Window ToggleWin { get { return _ToggleWin; } set { _ToggleWin = value; RaisePropertyChanged(); } }
            private string _Title = "";
            public string Title { get { return _Title; } set { _Title = value; RaisePropertyChanged(); } }
            public FuncClass_Toggle()
            {
                // Sets the kind and registers FuncClass_ToggleColor.Color, which has one member at
                // index 0.
                FunctionType = EM_FUNCTION_TOGGLE;
                AddColorData(typeof(FuncClass_ToggleColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Toggle; Title is the only own
                // setting.
                FuncClass_Toggle copy = (FuncClass_Toggle)base.Copy();
                copy.Title = Title;
                return copy;
            }
        }

        public partial class FuncClass_Video : FunctionClass
        {
            /// <summary>
            /// MikeGuid and Moniker are text keys of the kind used by
            /// VideoCameraClass.MikeConnected and CameraConnected.
            /// </summary>
            private string _MikeGuid = "";
            public string MikeGuid { get { return _MikeGuid; } set { _MikeGuid = value; RaisePropertyChanged(); } }
            private string _CameraPath = "";
            public string CameraPath { get { return _CameraPath; } set { _CameraPath = value; RaisePropertyChanged(); } }
            private string _Moniker = "";
            public string Moniker { get { return _Moniker; } set { _Moniker = value; RaisePropertyChanged(); } }
            private string _FolderPath = "";
            public string FolderPath { get { return _FolderPath; } set { _FolderPath = value; RaisePropertyChanged(); } }
            /// <summary>
            /// Before and After are strings defaulting to "5"; nothing here parses them, so
            /// non-numeric text is stored as is.
            /// </summary>
            private string _Before = "5";
            public string Before { get { return _Before; } set { _Before = value; RaisePropertyChanged(); } }
            private string _After = "5";
            public string After { get { return _After; } set { _After = value; RaisePropertyChanged(); } }
            private int _WaveEna;
            public int WaveEna { get { return _WaveEna; } set { _WaveEna = value; RaisePropertyChanged(); } }
            public FuncClass_Video()
            {
                // Sets the video kind and registers FuncClass_VideoColor.Color, whose seven
                // members index ColorData.
                FunctionType = EM_FUNCTION_VIDEO;
                AddColorData(typeof(FuncClass_VideoColor.Color));
            }

            /// <summary>
            /// The base copies the condition and output; the settings of this function are copied here.
            /// </summary>
            public override FunctionClass Copy()
            {
                // The cast needs base.Copy() to return a FuncClass_Video; all seven settings are
                // plain values copied directly.
                FuncClass_Video copy = (FuncClass_Video)base.Copy();
                copy.MikeGuid = MikeGuid;
                copy.CameraPath = CameraPath;
                copy.Moniker = Moniker;
                copy.FolderPath = FolderPath;
                copy.Before = Before;
                copy.After = After;
                copy.WaveEna = WaveEna;
                return copy;
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Alarm entries in ColorData
        /// </summary>
        public partial class FuncClass_AlarmColor
        {
            /// <summary>
            /// Values follow declared order: OnCond 0, Start 1, AlarmNo 2, Close 3. Reordering
            /// members moves which ColorData entry each name reaches.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                AlarmNo,
                Close,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Barcode entries in ColorData
        /// </summary>
        public partial class FuncClass_BarcodeColor
        {
            /// <summary>
            /// Nine members, BarCode 0 through CTCategory 8; the ColorData entries are indexed by
            /// these positions.
            /// </summary>
            public enum Color
            {
                BarCode,
                DtNashi,
                No1,
                No2,
                DtNashi2,
                No3,
                No4,
                CTNo,
                CTCategory,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Button entries in ColorData
        /// </summary>
        public partial class FuncClass_ButtonColor
        {
            /// <summary>
            /// A single member, so this function's ColorData is reached only at index 0.
            /// </summary>
            public enum Color
            {
                DtNashi,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Calender entries in ColorData
        /// </summary>
        public partial class FuncClass_CalenderColor
        {
            /// <summary>
            /// Also a single member at index 0, the same layout as FuncClass_ButtonColor but a
            /// separate type.
            /// </summary>
            public enum Color
            {
                DtNashi,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_CtMemoryToChange entries in ColorData
        /// </summary>
        public partial class FuncClass_CtMemoryToChangeColor
        {
            /// <summary>
            /// MemName is 0 and DataNashi 1; FuncClass_MemoryToCt registers this enum.
            /// </summary>
            public enum Color
            {
                MemName,
                DataNashi,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_CtToExcel entries in ColorData
        /// </summary>
        public partial class FuncClass_CtToExcelColor
        {
            /// <summary>
            /// Seven members, OnCond 0 through Category 6, in the order listed.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FilePath,
                NoHigh,
                NoLow,
                CtNo,
                Category,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_CtToMemory entries in ColorData
        /// </summary>
        public partial class FuncClass_CtToMemoryColor
        {
            /// <summary>
            /// Two members: OnCond 0 and MemName 1.
            /// </summary>
            public enum Color
            {
                OnCond,
                MemName,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Display entries in ColorData
        /// </summary>
        public partial class FuncClass_DisplayColor
        {
            /// <summary>
            /// Three members, OnCond 0, No1 1 and No2 2, used by FuncClass_Display.
            /// </summary>
            public enum Color
            {
                OnCond,
                No1,
                No2,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Enter entries in ColorData
        /// </summary>
        public partial class FuncClass_EnterColor
        {
            /// <summary>
            /// Five members, OnCond 0 through CTCategory 4.
            /// </summary>
            public enum Color
            {
                OnCond,
                No1,
                No2,
                CTNo,
                CTCategory,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_EtherWrite entries in ColorData
        /// </summary>
        public partial class FuncClass_EtherWriteColor
        {
            /// <summary>
            /// Four members, ON_Cond 0 through ListCellMax 3; note the enum name EtherWrite, which
            /// the FuncClass_EtherWrite constructor passes.
            /// </summary>
            public enum EtherWrite
            {
                ON_Cond,
                Start,
                DataDisp,
                ListCellMax,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_ExcelToCt entries in ColorData
        /// </summary>
        public partial class FuncClass_ExcelToCtColor
        {
            /// <summary>
            /// Seven members, FilePath 0 through IoCategory 6; unlike several other enums here, it
            /// has no OnCond entry.
            /// </summary>
            public enum Color
            {
                FilePath,
                NoChangeNo1,
                TxtNo1,
                TxtNo2,
                DtNashi,
                IoCtNo,
                IoCategory,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Exe entries in ColorData
        /// </summary>
        public partial class FuncClass_ExeColor
        {
            /// <summary>
            /// Four members, OnCond 0, Start 1, FilePath 2 and Close 3.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FilePath,
                Close,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Lamp entries in ColorData
        /// </summary>
        public partial class FuncClass_LampColor
        {
            /// <summary>
            /// Three members: OnCond 0, Lmp_ON 1, Lmp_OFF 2.
            /// </summary>
            public enum Color
            {
                OnCond,
                Lmp_ON,
                Lmp_OFF,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_LogOut entries in ColorData
        /// </summary>
        public partial class FuncClass_LogOutColor
        {
            /// <summary>
            /// Seven members, OnCond 0 through LogItem 6.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FileNo,
                FilePath,
                FixFile,
                FileIndex,
                LogItem,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Macro entries in ColorData
        /// </summary>
        public partial class FuncClass_MacroColor
        {
            /// <summary>
            /// Five members, OnCond 0 through MtArg 4.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FilePath,
                MtName,
                MtArg,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Mail entries in ColorData
        /// </summary>
        public partial class FuncClass_MailColor
        {
            /// <summary>
            /// Four members, OnCond 0 through Attach 3.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                SMTP,
                Attach,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Pdf entries in ColorData
        /// </summary>
        public partial class FuncClass_PdfColor
        {
            /// <summary>
            /// Four members, OnCond 0 through SlideNo 3, the same layout as
            /// FuncClass_PowerPointColor.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FilePath,
                SlideNo,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Photo entries in ColorData
        /// </summary>
        public partial class FuncClass_PhotoColor
        {
            /// <summary>
            /// Five members, OnCond 0 through FilePath 4.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                Camera,
                FileNo,
                FilePath,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_PowerPoint entries in ColorData
        /// </summary>
        public partial class FuncClass_PowerPointColor
        {
            /// <summary>
            /// Four members, OnCond 0 through SlideNo 3.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                FilePath,
                SlideNo,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Safie entries in ColorData
        /// </summary>
        public partial class FuncClass_SafieColor
        {
            /// <summary>
            /// Eight members, OnCond 0 through LogItem 7; the layout after CameraID matches
            /// FuncClass_LogOutColor shifted by one.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                CameraID,
                FileNo,
                FilePath,
                FixFile,
                FileIndex,
                LogItem,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_SignalOut entries in ColorData
        /// </summary>
        public partial class FuncClass_SignalOutColor
        {
            /// <summary>
            /// CTNo comes first at 0, ahead of OnCond at 1, unlike most enums here where OnCond is
            /// 0.
            /// </summary>
            public enum Color
            {
                CTNo,
                OnCond,
                SndNo,
                OutNo,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Sound entries in ColorData
        /// </summary>
        public partial class FuncClass_SoundColor
        {
            /// <summary>
            /// Three members: OnCond 0, SND_ON 1, SndNo 2.
            /// </summary>
            public enum Color
            {
                OnCond,
                SND_ON,
                SndNo,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Toggle entries in ColorData
        /// </summary>
        public partial class FuncClass_ToggleColor
        {
            /// <summary>
            /// A single member at index 0.
            /// </summary>
            public enum Color
            {
                DtNashi,
            }
        }

        /// <summary>
        /// Indexes of the FuncClass_Video entries in ColorData
        /// </summary>
        public partial class FuncClass_VideoColor
        {
            /// <summary>
            /// Seven members, OnCond 0 through FilePath 6.
            /// </summary>
            public enum Color
            {
                OnCond,
                Start,
                Before,
                After,
                Cam,
                WaveDev,
                FilePath,
            }

        }
    }
}
