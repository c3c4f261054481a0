/*
 * Holds the WPF view-model state for dialogs that pick signals. It covers a single-choice picker
 * across ten input and display categories, a single-choice output picker, and a multi-check output
 * picker, plus a small Ether barcode enable flag and a close command. The single-choice pickers
 * keep at most one category selected: every numeric setter calls Update, which sets the other
 * categories to -1, and those nested setters call Update again but find a negative value and stop.
 * DataIn loads a DropDownItemParam by clearing every category and then setting the one its
 * Category names. The output pickers read the controller at
 * MotoData.m_CommonData.TabDisplayData.DisplayNo to choose between MiO and MiO-X ID data and to
 * title seventeen tabs, whose Vis flags mark which tabs hold a selection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;


namespace JalneZo
{
    /// <summary>
    /// 共通関数クラス
    /// </summary>
    public partial class Common : INotifyPropertyChanged
    {
        /// <summary>
        /// Etherコントローラ入出力ビット関連
        /// </summary>
        public partial class EtherDataClass : INotifyPropertyChanged
        {
            /// <summary>
            /// 項目No
            /// </summary>
            public enum TypeItem { EtherBarcode = 0, EtherSeisu = 1, EtherShosu = 2, Num };
            /// <summary>
            /// プロパティ値が変更した時
            /// </summary>
            /// <param name="e"></param>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                // Copies the handler list into a local before the null check, so the check and the
                // call use the same delegate even if a subscriber detaches between them.
                PropertyChangedEventHandler _PropertyChanged = PropertyChanged;
                if (_PropertyChanged != null) _PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// EtherバーコードR/W
        /// </summary>
        public class EtherBarodeSelectionClass : INotifyPropertyChanged
        {
            /// <summary>
            /// 有効無効
            /// </summary>
            public bool Check { get { return _Check; } set { _Check = value; RaisePropertyChanged(); } }
            /// <summary>
            /// クリア
            /// </summary>
            public void Clear()
            {
                // Goes through the property rather than the field so bound views get a Check
                // notification. The setter has no equality test, so the event fires even when
                // Check is already false.
                Check = false;
            }
            /// <summary>
            /// Backing value for Check; starts disabled.
            /// </summary>
            private bool _Check = false;
            /// <summary>
            /// Setting the field directly means construction raises no PropertyChanged event, even
            /// though the initializer has already set the same value.
            /// </summary>
            public EtherBarodeSelectionClass()
            {
                _Check = false;
            }
            /// <summary>
            /// PropertyChanged通知
            /// </summary>
            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// プロパティ値変更通知
            /// </summary>
            /// <param name="propertyName">プロパティ名</param>
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                // With CallerMemberName, a call from a property setter passes that property's
                // name, here Check, without a string literal. The null-conditional call does
                // nothing when no handler is attached.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            private void OnPropertyChanged(string name)
            {
                // Takes the property name explicitly, for announcing a property other than the
                // calling member.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            /// <summary>
            /// プロパティ値が変更した時
            /// </summary>
            /// <param name="e"></param>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                // Takes a ready-made event argument, so a caller can reuse one
                // PropertyChangedEventArgs instance. The local copy keeps the null test and the
                // call on one delegate.
                PropertyChangedEventHandler _PropertyChanged = PropertyChanged;
                if (_PropertyChanged != null) _PropertyChanged(this, e);
            }

        }
        /// <summary>
        /// 状態表示用指定デバイス
        /// </summary>
        public class SelItemSelectedClass_Disp : INotifyPropertyChanged
        {
            /// <summary>
            /// 種別
            /// </summary>
            private int _Type = 0;
            /// <summary>
            /// 番号
            /// </summary>
            private int _No = 0;
            /// <summary>
            /// 種別
            /// </summary>
            public int Type { get { return this._Type; } set { if (this._Type != value) { this._Type = value; this.RaisePropertyChanged(); } } }
            /// <summary>
            /// 番号
            /// </summary>
            public int No { get { return this._No; } set { if (this._No != value) { this._No = value; this.RaisePropertyChanged(); } } }
            /// <summary>
            /// ダイアログクローズ
            /// </summary>
            public ICommand CommandCondClose { get; private set; } = new CondCloseCommander();
            /// <summary>
            /// コマンド使用クラス 
            /// </summary>
            private class CondCloseCommander : ICommand
            {
                /// <summary>
                /// コマンド関連：実行可能状態変更
                /// </summary>
                public event EventHandler CanExecuteChanged;
                /// <summary>
                /// コマンド関連：実行可能状態
                /// </summary>
                /// <param name="parameter"></param>
                /// <returns></returns>
                public bool CanExecute(object parameter)
                {
                    // The command can always run. Nothing in this nested class raises
                    // CanExecuteChanged, so a bound control never has its enabled state
                    // re-queried.
                    return true;
                }
                /// <summary>
                /// コマンド関連：実行
                /// </summary>
                /// <param name="parameter"></param>
                public void Execute(object parameter)
                {
                    // Expects the command parameter to be the dialog Window, since the cast
                    // requires it, and writes that window's DataContext to the console.
                    System.Console.WriteLine(((Window)parameter).DataContext);
                }
            }
            /// <summary>
            /// 入出力ステータス表示用アイテム選択
            /// </summary>
            private SelItemMoveClass_Disp _SelItemMoveClass = new SelItemMoveClass_Disp();
            /// <summary>
            /// 入出力ステータス表示用アイテム選択
            /// </summary>
            public SelItemMoveClass_Disp SelItemMoveClass { get { return this._SelItemMoveClass; } set { this._SelItemMoveClass = value; this.RaisePropertyChanged(); } }
            /// <summary>
            /// PropertyChanged通知
            /// </summary>
            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// プロパティ値変更通知
            /// </summary>
            /// <param name="propertyName">プロパティ名</param>
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                // Type and No call this only when their value actually changes. SelItemMoveClass
                // calls it on every assignment, including assignment of the same instance.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            private void OnPropertyChanged(string name)
            {
                // Explicit-name variant, for announcing a property other than the caller.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            /// <summary>
            /// プロパティ値が変更した時
            /// </summary>
            /// <param name="e"></param>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                // Same snapshot-then-invoke pattern, for callers that already hold an event
                // argument.
                PropertyChangedEventHandler _PropertyChanged = PropertyChanged;
                if (_PropertyChanged != null) _PropertyChanged(this, e);
            }
        }
        // コントローラ一覧表示用
        /// <summary>
        /// コントローラ表示用アイテム選択
        /// </summary>
        public class SelItemMoveClass_Disp: INotifyPropertyChanged
        {
            /// <summary>
            /// 項目No
            /// </summary>
            public enum Item { TMR = 0, CNT = 1, SER = 2, Ebar = 3, Ese = 4, Esh = 5, Other = 6, SER2 = 7, Txt = 8, Master = 9 };
            /// <summary>
            /// TMRNO
            /// </summary>
            private int _TMRNo = -1;
            /// <summary>
            /// CNTNO
            /// </summary>
            private int _CNTNo = -1;
            /// <summary>
            /// SERNO
            /// </summary>
            private int _SERNo = -1;
            /// <summary>
            /// EbarNo
            /// </summary>
            private int _EbarNo = -1;
            /// <summary>
            /// EseNo
            /// </summary>
            private int _EseNo = -1;
            /// <summary>
            /// EshNo
            /// </summary>
            private int _EshNo = -1;
            /// <summary>
            /// OtherNo
            /// </summary>
            private int _OtherNo = -1;
            /// <summary>
            /// SERNo2
            /// </summary>
            private int _SERNo2 = -1;
            /// <summary>
            /// TxtNo
            /// </summary>
            private int _TxtNo = -1;
            /// <summary>
            /// MasterNo
            /// </summary>
            private int _MasterNo = -1;
            /// <summary>
            /// TMRNO
            /// </summary>
            public int TMRNo { get { return _TMRNo; } set { if (value != _TMRNo) { _TMRNo = value; Update(0); RaisePropertyChanged(); } } }
            /// <summary>
            /// CNTNO
            /// </summary>
            public int CNTNo { get { return _CNTNo; } set { if (value != _CNTNo) { _CNTNo = value; Update(1); RaisePropertyChanged(); } } }
            /// <summary>
            /// SERNO
            /// </summary>
            public int SERNo { get { return _SERNo; } set { if (value != _SERNo) { _SERNo = value; Update(2); RaisePropertyChanged(); } } }
            /// <summary>
            /// SERNO2
            /// </summary>
            public int SERNo2 { get { return _SERNo2; } set { if (value != _SERNo2) { _SERNo2 = value; Update(7); RaisePropertyChanged(); } } }
            /// <summary>
            /// TxtNo
            /// </summary>
            public int TxtNo { get { return _TxtNo; } set { if (value != _TxtNo) { _TxtNo = value; Update(8); RaisePropertyChanged(); } } }
            /// <summary>
            /// MasterNo
            /// </summary>
            public int MasterNo { get { return _MasterNo; } set { if (value != _MasterNo) { _MasterNo = value; Update(9); RaisePropertyChanged(); } } }
            /// <summary>
            /// Ebar
            /// </summary>
            public int EbarNo { get { return _EbarNo; } set { if (value != _EbarNo) { _EbarNo = value; Update(3); RaisePropertyChanged(); } } }
            /// <summary>
            /// Ese
            /// </summary>
            public int EseNo { get { return _EseNo; } set { if (value != _EseNo) { _EseNo = value; Update(4); RaisePropertyChanged(); } } }
            /// <summary>
            /// Esh
            /// </summary>
            public int EshNo { get { return _EshNo; } set { if (value != _EshNo) { _EshNo = value; Update(5); RaisePropertyChanged(); } } }
            /// <summary>
            /// その他
            /// </summary>
            public int OtherNo { get { return _OtherNo; } set { if (value != _OtherNo) { _OtherNo = value; Update(6); RaisePropertyChanged(); } } }
            /// <summary>
            /// 選択項目以外の選択解除
            /// </summary>
            /// <param name="nType">NO</param>
            public void Update(int nType)
            {
                // Each branch runs only when the category named by nType holds a real selection, 0
                // or more, and then sets the other nine categories to -1. Those assignments go
                // through the setters, which call Update with their own index. Because the new
                // value is -1, the matching branch is skipped, so recursion stops after one level.
                // Example: with TMRNo 4, setting CNTNo to 2 calls Update(1). That sets TMRNo to -1
                // and raises its change, and the nested Update(0) does nothing.
                if (nType == 0 && TMRNo >= 0)
                {
                    // Categories already at -1 are unchanged, so their setters neither call Update
                    // nor raise events. Only the previously selected category sends a
                    // notification.
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 1 && CNTNo >= 0)
                {
                    TMRNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 2 && SERNo >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 3 && EbarNo >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 4 && EseNo >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 5 && EshNo >= 0)
                {
                    // Clears in a different order from the other branches, but the set of nine
                    // cleared categories is the same, so the outcome is identical.
                    CNTNo = -1;
                    SERNo = -1;
                    TMRNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 6 && OtherNo >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 7 && SERNo2 >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    TxtNo = -1;
                    MasterNo = -1;
                }
                else if (nType == 8 && TxtNo >= 0)
                {
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    MasterNo = -1;
                }
                else if (nType == 9 && MasterNo >= 0)
                {
                    // The nType values 0 to 9 line up with the Item enum. For example, Master is 9
                    // and SER2 is 7, so casting an Item to int yields the index this method
                    // expects.
                    TMRNo = -1;
                    CNTNo = -1;
                    SERNo = -1;
                    EbarNo = -1;
                    EseNo = -1;
                    EshNo = -1;
                    OtherNo = -1;
                    SERNo2 = -1;
                    TxtNo = -1;
                }

            }
            /// <summary>
            /// データ取り込み
            /// </summary>
            /// <param name="tmp">データ</param>
            public void DataIn(DropDownItemParam tmp)
            {
                // Clears every category first, so exactly one assignment below decides the
                // selection. A previously selected category raises its change to -1 here, before
                // the new one is announced.
                TMRNo = -1;
                CNTNo = -1;
                SERNo = -1;
                EbarNo = -1;
                EseNo = -1;
                EshNo = -1;
                OtherNo = -1;
                SERNo2 = -1;
                TxtNo = -1;
                MasterNo = -1;
                // Category picks the property and SignalId becomes its number. The fixed
                // categories share OtherNo and store a position code instead of SignalId: Barcode
                // gives 0, Ct_Clock 1, SD 2, and so on up to CondMemo at 7. A Category matching
                // none of the listed IOType values leaves all ten at -1. Because everything is
                // already -1, the setter's nested Update clears nothing further.
                if (tmp.Category == (int)DropDownItemParam.IOType.TMR) { TMRNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.CNT) { CNTNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.SER) { SERNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.EtherBarcode) { EbarNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.EtherSeisu) { EseNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.EtherShosu) { EshNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Barcode) { OtherNo = 0; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Ct_Clock) { OtherNo = 1; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.SD) { OtherNo = 2; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Barcode1Value) { OtherNo = 3; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Barcode1No) { OtherNo = 4; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Barcode2Value) { OtherNo = 5; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Barcode2No) { OtherNo = 6; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.CondMemo) { OtherNo = 7; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.SER2) { SERNo2 = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Txt) { TxtNo = tmp.SignalId; }
                else if (tmp.Category == (int)DropDownItemParam.IOType.Master) { MasterNo = tmp.SignalId; }
            }
            /// <summary>
            /// PropertyChanged通知
            /// </summary>
            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// プロパティ値変更通知
            /// </summary>
            /// <param name="propertyName">プロパティ名</param>
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                // Every setter in this class calls Update before this, so listeners see the
                // cleared categories' notifications before the one for the newly chosen category.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            }
            private void OnPropertyChanged(string name)
            {
                // Explicit-name variant; the setters above use the CallerMemberName form instead.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            /// <summary>
            /// プロパティ値が変更した時
            /// </summary>
            /// <param name="e"></param>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                // Snapshot-then-invoke for a caller-supplied event argument.
                PropertyChangedEventHandler _PropertyChanged = PropertyChanged;
                if (_PropertyChanged != null) _PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// 出力関連選択
        /// </summary>
        public class SelItemMoveClass_OUTPUT : INotifyPropertyChanged
        {
            /// <summary>
            /// EtherNo
            /// </summary>
            private int _EtherNo = -1;
            /// <summary>
            /// OutNo
            /// </summary>
            private int _OUTNo = -1;
            /// <summary>
            /// MiO-Out No.
            /// </summary>
            private int _MiOOutNo = -1;
            /// <summary>
            /// ID -> output
            /// </summary>
            private int _Id_OUT = -1;
            /// <summary>
            /// IDNo
            /// </summary>
            private int _ID_No = -1;

            /// <summary>
            /// Backing value for OKEna. Within this class only OKEnaChanged assigns it, and it
            /// starts false, so OK is off until a selection is made.
            /// </summary>
            private bool _OKEna = false;
            /// <summary>
            /// MiO用：タブ制御
            /// </summary>
            private CheckOnlyClass[] _MiOCheckTab = new CheckOnlyClass[17];
            /// <summary>
            /// 表示データ
            /// </summary>
            private SiO_IO_Data _DispData = new SiO_IO_Data();
            /// <summary>
            /// 表示データ
            /// </summary>
            public SiO_IO_Data DispData { get { return this._DispData; } set { if (this._DispData != value) { this._DispData = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SelItemMoveClass_OUTPUT()
            {
                // Fills all seventeen slots before titling them, because a new array holds only
                // null entries.
                for (int i = 0; i < _MiOCheckTab.Count(); i++)
                {
                    _MiOCheckTab[i] = new CheckOnlyClass();
                }
                // Tab 0 stands for the controller itself. Tabs 1 to 16 get hexadecimal titles from
                // i - 1, so tab 1 is ID.0 and tab 16 is ID.F. TabHeaderTextChange later retitles
                // them for the displayed controller.
                _MiOCheckTab[0].Title = "MiO";
                for (int i = 1; i < _MiOCheckTab.Count(); i++)
                {
                    // X1 gives at least one uppercase hex digit, so the values 0 to 15 each
                    // produce a single character.
                    _MiOCheckTab[i].Title = "ID." + (i - 1).ToString("X1");
                }
            }
            /// <summary>
            /// Etherデータ
            /// </summary>
            public int EtherNo { get { return this._EtherNo; } set { if (value != this._EtherNo) { this._EtherNo = value; Update(0); RaisePropertyChanged(); } } }
            /// <summary>
            /// データ
            /// </summary>
            public int OUTNo { get { return this._OUTNo; } set { if (value != this._OUTNo) { this._OUTNo = value; Update(1); RaisePropertyChanged(); } } }
            /// <summary>
            /// MiOデータ
            /// </summary>
            public int MiOOutNo { get { return this._MiOOutNo; } set { if (value != this._MiOOutNo) { this._MiOOutNo = value; Update(2); RaisePropertyChanged(); } } }
            /// <summary>
            /// ID出力データ
            /// </summary>
            public int Id_OUT { get { return this._Id_OUT; } set { if (value != this._Id_OUT) { this._Id_OUT = value; Update(3); RaisePropertyChanged(); } } }
            /// <summary>
            /// OK有効
            /// </summary>
            public bool OKEna { get { return this._OKEna; } set { this._OKEna = value; RaisePropertyChanged(); } }
            /// <summary>
            /// MiO用：IDNo
            /// </summary>
            public int ID_No { get { return this._ID_No; } set { if (this._ID_No != value) { _ID_No = value; ObservableCollection<Common.SiO_IO_Data> tmp = null; if (value != 0) { tmp = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data; if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX) { tmp = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data; } if (value >= 1 && tmp.Count >= (value)) { DispData = tmp[value - 1]; } else { this._ID_No = 0; } } RaisePropertyChanged(); RaisePropertyChanged("DispData"); DispData.MemoUpdate_OUT(); OKEnaChanged(); }; } }
            /// <summary>
            /// Exposed for tab binding: index 0 is the controller tab and indexes 1 to 16 are the
            /// ID tabs. Their Vis flags are set by Update.
            /// </summary>
            public CheckOnlyClass[] MiOCheckTab { get { return this._MiOCheckTab; } set { this._MiOCheckTab = value; this.RaisePropertyChanged(); } }
            /// <summary>
            /// タブ見出し更新
            /// </summary>
            public void TabHeaderTextChange() {
                // Every pass reads the controller at TabDisplayData.DisplayNo, so that index has
                // to be valid in lstCtrlData.
                for (int i = 0; i < MiOCheckTab.Count(); i++)
                {
                    if (i == 0)
                    {
                        // Controller types other than MiO and MiO-X leave tab 0's title as it was.
                        if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                        {
                            MiOCheckTab[i].Title = "MiO";
                        }
                        else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                        {
                            MiOCheckTab[i].Title = "MiO-X";
                        }
                    }
                    else
                    {
                        // For MiO the digit is i itself, so tab 1 reads ID.1. Tab 16 reads ID.10,
                        // because X1 widens to two digits at sixteen.
                        if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                        {
                            MiOCheckTab[i].Title = "ID." + (i).ToString("X1");
                        }
                        else
                        {
                            // Any controller type other than MiO uses the digit i - 1 followed by
                            // that ID's TitleMemo. For example, tab 11 reads ID.A plus the memo of
                            // MiOX_ID_Data[10]. MiOX_ID_Data has to hold at least sixteen entries
                            // on this path.
                            MiOCheckTab[i].Title = "ID." + (i - 1).ToString("X1") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[i - 1].ID_Name.TitleMemo();
                        }
                    }
                }
            }
            /// <summary>
            /// 選択項目以外の選択解除
            /// </summary>
            /// <param name="nType">NO</param>
            public void Update(int nType)
            {
                // Hides every tab mark first, so only the branch below decides which tab shows a
                // selection. A call that clears a category to -1 matches no branch and leaves all
                // tabs hidden.
                for (int i = 0; i < MiOCheckTab.Count(); i++)
                {
                    MiOCheckTab[i].Vis = false;
                }
                // As in the display picker, each branch runs only for a selection of 0 or more and
                // clears the other three through their setters. Each of those nested Update calls
                // hides every tab again. That is why the Vis assignment comes last in each branch;
                // placed before the clears, it would be undone.
                if (nType == 0 && EtherNo >= 0)
                {
                    OUTNo = -1; MiOOutNo = -1; Id_OUT = -1; MiOCheckTab[0].Vis = true;
                }
                else if (nType == 1 && OUTNo >= 0)
                {
                    // A general output selection marks no tab.
                    EtherNo = -1; MiOOutNo = -1; Id_OUT = -1;
                }
                else if (nType == 2 && MiOOutNo >= 0)
                {
                    OUTNo = -1; EtherNo = -1; Id_OUT = -1; MiOCheckTab[0].Vis = true;
                }
                else if (nType == 3 && Id_OUT >= 0)
                {
                    // Marks the tab at index ID_No. After any assignment, ID_No's setter leaves it
                    // at 0 or inside 1 to the length of the displayed controller's ID list,
                    // resetting out-of-range values to 0.
                    OUTNo = -1; EtherNo = -1; MiOOutNo = -1; MiOCheckTab[ID_No].Vis = true;
                }
                // Runs at the end of every Update, including each nested one, so OKEna is
                // recomputed once per changed category and ends up matching the final state.
                OKEnaChanged();
            }

            /// <summary>
            /// Decides OK enablement from the current selections. It assigns OKEna on every call,
            /// and that setter has no equality test, so bound views are notified each time.
            /// </summary>
            public void OKEnaChanged()
            {
                // With no ID chosen, an Ether, general output or MiO-Out pick enables OK. With an
                // ID chosen, OK needs an ID output pick. Example: ID_No 3 with Id_OUT -1 gives
                // false, and with Id_OUT 5 it gives true.
                if (ID_No == 0 && EtherNo == -1 && OUTNo == -1 && MiOOutNo == -1)
                {
                    OKEna = false;
                }
                else if (ID_No > 0 && Id_OUT == -1)
                {
                    OKEna = false;
                }
                else
                {
                    // Any other combination enables OK. For example, ID_No 0 with EtherNo 12 gives
                    // true.
                    OKEna = true;
                }
            }
            /// <summary>
            /// データ取り込み
            /// </summary>
            /// <param name="tmp">データ</param>
            public void DataIn(DropDownItemParam tmp)
            {
                // Clears all four categories before applying the loaded one, so the previous
                // selection is dropped and its change events fire first.
                EtherNo = -1;
                OUTNo = -1;
                MiOOutNo = -1;
                Id_OUT = -1;
                // Category values 0 to 3 map to the indexes Update uses: Ether, general output,
                // MiO-Out and ID output. Any other Category leaves all four at -1. ID_No is left
                // as it was.
                if (tmp.Category == 0) { EtherNo = tmp.SignalId; }
                else if (tmp.Category == 1) { OUTNo = tmp.SignalId; }
                else if (tmp.Category == 2) { MiOOutNo = tmp.SignalId; }
                else if (tmp.Category == 3) { Id_OUT = tmp.SignalId; }
            }
            /// <summary>
            /// PropertyChanged通知
            /// </summary>
            [field: NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// プロパティ値変更通知
            /// </summary>
            /// <param name="propertyName">プロパティ名</param>
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                // Setters call this after Update, so the cleared categories are announced before
                // the chosen one.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));


            }
            private void OnPropertyChanged(string name)
            {
                // Explicit-name variant for announcing another property.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            /// <summary>
            /// プロパティ値が変更した時
            /// </summary>
            /// <param name="e"></param>
            private void InvokePropertyChanged(PropertyChangedEventArgs e)
            {
                // Snapshot-then-invoke for a caller-supplied event argument.
                PropertyChangedEventHandler _PropertyChanged = PropertyChanged;
                if (_PropertyChanged != null) _PropertyChanged(this, e);
            }
        }
        /// <summary>
        /// 出力関連選択
        /// </summary>
        public partial class SelItemMoveClass_OUTPUT_Multi : INotifyPropertyChanged
        {
            /// <summary>
            /// MiO用：タブ制御
            /// </summary>
            private CheckOnlyClass[] _MiOCheckTab = new CheckOnlyClass[17];
            /// <summary>
            /// MiO用：タブ制御
            /// </summary>
            public CheckOnlyClass[] MiOCheckTab { get { return this._MiOCheckTab; } set { this._MiOCheckTab = value; this.RaisePropertyChanged(); } }
            /// <summary>
            /// データ
            /// </summary>
            private ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList> _ID_Out_No = new ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList>();
            /// <summary>
            /// データ
            /// </summary>
            public ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList> ID_Out_No { get { return this._ID_Out_No; } set { if (this._ID_Out_No != value) { this._ID_Out_No = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// データ
            /// </summary>
            private ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList> _MiOX_ID_Out_No = new ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList>();
            /// <summary>
            /// データ
            /// </summary>
            public ObservableCollection<SelItemMoveClass_OUTPUT_Multi_SettingIList> MiOX_ID_Out_No { get { return this._MiOX_ID_Out_No; } set { if (this._MiOX_ID_Out_No != value) { this._MiOX_ID_Out_No = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// 表示
            /// </summary>
            private SelItemMoveClass_OUTPUT_Multi_SettingIList _DispData = new SelItemMoveClass_OUTPUT_Multi_SettingIList();
            /// <summary>
            /// 表示
            /// </summary>
            public SelItemMoveClass_OUTPUT_Multi_SettingIList DispData { get { return this._DispData; } set { if (this._DispData != value) { this._DispData = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// TabEtherチェック用
            /// </summary>
            public ObservableCollection<SelItemMoveClass_SettingItem> EtherNo { get { return _EtherNo; } set { if (value != _EtherNo) { _EtherNo = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// TabEtherチェック用
            /// </summary>
            private ObservableCollection<SelItemMoveClass_SettingItem> _EtherNo = new ObservableCollection<SelItemMoveClass_SettingItem>();
            /// <summary>
            /// TabOUTPチェック用
            /// </summary>
            public ObservableCollection<SelItemMoveClass_SettingItem> OUTNo { get { return _OUTNo; } set { if (value != _OUTNo) { _OUTNo = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// TabOUTPチェック用
            /// </summary>
            private ObservableCollection<SelItemMoveClass_SettingItem> _OUTNo = new ObservableCollection<SelItemMoveClass_SettingItem>();
            /// <summary>
            /// MiO-OutチェックNo
            /// </summary>
            public ObservableCollection<SelItemMoveClass_SettingItem> MiOOutNo { get { return _MiO_Out; } set { if (value != _MiO_Out) { _MiO_Out = value; RaisePropertyChanged(); } } }
            /// <summary>
            /// MiO-OutチェックNo
            /// </summary>
            private ObservableCollection<SelItemMoveClass_SettingItem> _MiO_Out = new ObservableCollection<SelItemMoveClass_SettingItem>();
            /// <summary>
            /// Selected ID page, where 0 means none. The ID setter resets values outside 1 to the
            /// list length back to 0. It takes DispData from MiOX_ID_Out_No for a MiO-X controller
            /// and from ID_Out_No otherwise, and a value of 0 leaves DispData as it was. Example:
            /// with a MiO controller, ID 9 exceeds the eight ID_Out_No lists, so _ID becomes 0 and
            /// DispData is kept. DispData is announced on every change, even when the reference
            /// stayed the same.
            /// </summary>
            private int _ID = 0;
            /// <summary>
            /// IDNo
            /// </summary>
            public int ID { get { return this._ID; } set { if (this._ID != value) { _ID = value; if (_ID != 0) { if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX) { if (_ID >= 1 && MiOX_ID_Out_No.Count >= _ID) { DispData = MiOX_ID_Out_No[_ID - 1]; } else { this._ID = 0; } } else { if (_ID >= 1 && ID_Out_No.Count >= _ID) { DispData = ID_Out_No[_ID - 1]; } else { this._ID = 0; } } } RaisePropertyChanged(); RaisePropertyChanged("DispData"); } } }
            /// <summary>
            /// タブ見出し更新
            /// </summary>
            public void TabHeaderTextChange()
            {
                // Tab 0 and the MiO-X titles follow the same scheme as the single-choice picker;
                // the MiO titles differ below.
                for (int i = 0; i < MiOCheckTab.Count(); i++)
                {
                    if (i == 0)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                        {
                            MiOCheckTab[i].Title = "MiO";
                        }
                        else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                        {
                            MiOCheckTab[i].Title = "MiO-X";
                        }
                    }
                    else
                    {
                        if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                        {
                            // For MiO, only tabs 1 to 8 are retitled, one per ID_Out_No list built
                            // by the constructor, and tabs 9 to 16 keep their earlier titles. Each
                            // title is ID.1 to ID.8 plus the TitleMemo of MiO_ID_Data[i - 1], so
                            // MiO_ID_Data needs at least eight entries.
                            if (i < 9)
                            {
                                MiOCheckTab[i].Title = "ID." + (i).ToString("X1") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiO_ID_Data[i - 1].ID_Name.TitleMemo();
                            }
                        }
                        else
                        {
                            // For MiO-X, tab i reads ID. plus hex i - 1 and the memo of
                            // MiOX_ID_Data[i - 1]. For example, tab 16 reads ID.F followed by the
                            // memo of entry 15.
                            MiOCheckTab[i].Title = "ID." + (i - 1).ToString("X1") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[i - 1].ID_Name.TitleMemo();
                        }
                    }
                }
            }
            /// <summary>
            /// タブのチェック表示更新
            /// </summary>
            public void TabCheckUpdate()
            {
                // Recomputes every tab mark from the check lists as a whole, whereas the
                // single-choice picker sets marks as each selection changes.
                for (int i = 0; i < MiOCheckTab.Count(); i++)
                {
                    MiOCheckTab[i].Vis = false;
                }

                // The loop bounds are the sizes the constructor builds: 64 Ether items, 16 general
                // outputs and 2 MiO-Out items. A replacement collection must hold at least that
                // many, or the indexer throws ArgumentOutOfRangeException.
                for (int i = 0; i < 64; i++)
                {
                    if (EtherNo[i].Check == true)
                    {
                        // Stops at the first checked item, because one is enough to mark the
                        // controller tab.
                        MiOCheckTab[0].Vis = true; break;
                    }
                }
                for (int i = 0; i < 16; i++)
                {
                    if (OUTNo[i].Check == true)
                    {
                        MiOCheckTab[0].Vis = true; break;
                    }
                }
                for (int i = 0; i < 2; i++)
                {
                    if (MiOOutNo[i].Check == true)
                    {
                        MiOCheckTab[0].Vis = true; break;
                    }
                }
                // Each of the eight MiO ID lists marks tab i + 1 when any of its sixteen outputs
                // is checked. The break leaves only the inner loop, so the scan moves on to the
                // next ID.
                for (int i = 0; i < 8; i++)
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if (ID_Out_No[i].OUT[j].Check == true)
                        {
                            MiOCheckTab[i + 1].Vis = true; break;
                        }
                    }
                }
                // The sixteen MiO-X lists mark tabs 1 to 16 the same way. Both loops share tabs 1
                // to 8, so a check in either ID_Out_No[0] or MiOX_ID_Out_No[0] marks tab 1.
                for (int i = 0; i < 16; i++)
                {
                    for (int j = 0; j < 16; j++)
                    {
                        if (MiOX_ID_Out_No[i].OUT[j].Check == true)
                        {
                            MiOCheckTab[i + 1].Vis = true; break;
                        }
                    }
                }
            }
            /// <summary>
            /// コンストラクタ
            /// </summary>
            public SelItemMoveClass_OUTPUT_Multi()
            {
                // Item numbers are 1-based for display, so the Ether items run from No 1 to No 64.
                for (int i = 0; i < 64; i++)
                {
                    _EtherNo.Add(new SelItemMoveClass_SettingItem { No = i + 1 });
                }
                for (int i = 0; i < 16; i++)
                {
                    _OUTNo.Add(new SelItemMoveClass_SettingItem { No = i + 1 });
                }
                for (int i = 0; i < 2; i++)
                {
                    _MiO_Out.Add(new SelItemMoveClass_SettingItem { No = i + 1 });
                }
                // Each ID page gets its own list of sixteen outputs. Creating tmp_List anew on
                // each pass keeps pages from sharing item instances, so checking output 3 on one
                // ID leaves the others unchecked.
                for (int i = 0; i < 8; i++)
                {
                    SelItemMoveClass_OUTPUT_Multi_SettingIList tmp_List = new SelItemMoveClass_OUTPUT_Multi_SettingIList();
                    for (int j = 0; j < 16; j++)
                    {
                        tmp_List.OUT.Add(new SelItemMoveClass_SettingItem { No = j + 1 });
                    }
                    _ID_Out_No.Add(tmp_List);
                }
                // MiO-X gets sixteen ID pages against MiO's eight. ID, TabHeaderTextChange and
                // TabCheckUpdate index into these two lists by those counts.
                for (int i = 0; i < 16; i++)
                {
                    SelItemMoveClass_OUTPUT_Multi_SettingIList tmp_List = new SelItemMoveClass_OUTPUT_Multi_SettingIList();
                    for (int j = 0; j < 16; j++)
                    {
                        tmp_List.OUT.Add(new SelItemMoveClass_SettingItem { No = j + 1 });
                    }
                    _MiOX_ID_Out_No.Add(tmp_List);
                }
                // The tab array is filled and titled exactly as in the single-choice picker, with
                // tab 0 as MiO and tabs 1 to 16 as ID.0 to ID.F.
                for (int i = 0; i < _MiOCheckTab.Count(); i++)
                {
                    _MiOCheckTab[i] = new CheckOnlyClass();
                }
                _MiOCheckTab[0].Title = "MiO";
                for (int i = 1; i < _MiOCheckTab.Count(); i++)
                {
                    _MiOCheckTab[i].Title = "ID." + (i - 1).ToString("X1");
                }
            }
        }
    }
}
