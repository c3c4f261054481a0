/*
 * Holds the program-wide state that WPF views bind to, with every setter announcing its change
 * through PropertyChanged, and hosts the command objects and static helpers that act on that
 * state. A project lives in lstCtrlData: each controller carries a list of functions, and
 * TabDisplayData.DisplayNo picks the controller on screen, with -1 meaning none. SaveFile writes
 * the project as tab-separated lines grouped under bracketed section headers. ReadFile first
 * empties everything through NewCommander.ClearAll, then rebuilds controllers and functions field
 * by field in the same order and reopens the windows the file marks as open. The remaining helpers
 * probe controllers over ping, TCP and ARP, exchange ASCII commands on a NetworkStream, and
 * refresh the camera, microphone and workbook lists while keeping the choices functions already
 * hold.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Net;
using System.Threading;
using Microsoft.Win32;
using JalneZo.Wins;
using System.Reflection;
using JalneZo.Themes.CustomControls.Function_Window;
using AForge.Video.DirectShow;
using AForge.Video;
using NAudio.Wave;
using static JalneZo.Common;

/// <summary>
/// 本ツールの中心となるクラスです
/// </summary>
namespace JalneZo
{
    /// <summary>
    /// Central shared state: the controller list, the fixed-size lists the project file format
    /// depends on, the toolbar and menu commands, and the project file reader and writer. Most
    /// members reach the live instance through MotoData.m_CommonData, not through this.
    /// </summary>
    public class CommonData : INotifyPropertyChanged
    {
        public MainWindow MainW;

        /// <summary>
        /// Win32 ARP request. DestIP and SrcIp are IPv4 addresses packed into an int, pMacAddr
        /// receives the hardware address, and PhyAddrLen goes in as the buffer size and comes back
        /// as the number of bytes written. A return of 0 means success. ArpCommand is the only
        /// caller in this class.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        static extern int SendARP(int DestIP, int SrcIp,byte[] pMacAddr,ref int PhyAddrLen);
        /// <summary>
        /// The field: target applies the attribute to the delegate field the compiler generates
        /// behind the event, so binary serialization of a CommonData skips the list of subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        //================= Property ===================================
        private void RaisePropertyChanged([CallerMemberName]string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        private void InvokePropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is read once into a local, so an unsubscribe on another thread between
            // the null test and the call cannot turn it null halfway through.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        //--------------- ドラッグアンドドロップ動作 ------------------//
        private System.Windows.Visibility _MiOXVis = System.Windows.Visibility.Collapsed;          //csvアイコン表示
        public System.Windows.Visibility MiOXVis
        {
            get {
                return _MiOXVis;
            }
            set {
                _MiOXVis = value;
                RaisePropertyChanged("MiOXVis");
            }
        }
        /// <summary>
        /// Source position of a drag inside the current controller's function list. OnDrop reads
        /// its DragNo as the index to move from.
        /// </summary>
        private DragNoClass _DragNo = new DragNoClass();          //ドラッグ選択No
        public DragNoClass SelectedNo
        {
            get
            {
                return _DragNo;
            }
            set
            {
                _DragNo = value;
                RaisePropertyChanged("DragNo");
            }
        }
        /// <summary>
        /// Hands OnDrop to a view as a plain delegate, which the view calls with the index the item
        /// was dropped on. Each read of the property creates a new delegate over the same method.
        /// </summary>
        public Action<int> DropCallback
        {
            get
            {
                return OnDrop;
            }
        }
        private void OnDrop(int index)
        {
            // A negative index means the drop landed on no item, so nothing moves.
            if (index < 0)
                return;
            // ObservableCollection.Move shifts the function from SelectedNo.DragNo to index inside
            // the controller of the visible tab. It raises a single Move change, so bound lists
            // reorder without a reset. DisplayNo must be a valid controller index and both
            // positions must lie inside FunctionData, or the call throws
            // ArgumentOutOfRangeException.
            MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Move(
                MotoData.m_CommonData.SelectedNo.DragNo, index);
        }
        /// <summary>
        /// Holds the object carried by a drag; it starts as null.
        /// </summary>
        private DragDropObject _temporaryData = null;       //ドラッグ用
        public DragDropObject TemporaryData
        {
            get
            {
                return _temporaryData;
            }
            set
            {
                _temporaryData = value;
                RaisePropertyChanged("TemporaryData");
            }
        }
        //----------------- ファイル情報・グローバル情報 ---------------------//
        private WindowTitleClass _WindowTitleData = new WindowTitleClass();          //タイトル情報
        /// <summary>
        /// SetMainTitle is called on this object after every load, Save As and reset, so the window
        /// title follows ReadFileData.FilePath.
        /// </summary>
        public WindowTitleClass WindowTitleData
        {
            get
            {
                return _WindowTitleData;
            }
            set
            {
                _WindowTitleData = value;
                RaisePropertyChanged("WindowTitleData");
            }
        }
        /// <summary>
        /// FilePath is the current project path. An empty string means the project has no file yet,
        /// which makes SaveCommander fall back to Save As. ReadFile's callers, SaveFile and
        /// ClearAll update it.
        /// </summary>
        private ReadFileClass _ReadFileData = new ReadFileClass();                      //読込データ
        public ReadFileClass ReadFileData
        {
            get
            {
                return _ReadFileData;
            }
            set
            {
                _ReadFileData = value;
                RaisePropertyChanged("ReadFileData");
            }
        }
        private ConfigClass _Config = new ConfigClass();
        public ConfigClass Config
        {
            get
            {
                return _Config;
            }
            set
            {
                _Config = value;
                RaisePropertyChanged("Config");
            }
        }
        /// <summary>
        /// Timeout and Delay are read from the [TIMEOUT] section of a project file and written back
        /// by SaveFile. TimeoutCommander edits a separate object and copies it here only on OK.
        /// </summary>
        private TimeoutClass _TimeoutData = new TimeoutClass();                //タイムアウト
        public TimeoutClass TimeoutData
        {
            get
            {
                return _TimeoutData;
            }
            set
            {
                _TimeoutData = value;
                RaisePropertyChanged("TimeoutData");
            }
        }
        /// <summary>
        /// SaveFile writes Ena and FilePath under [Option], but ReadFile consumes that line without
        /// applying it, so loading a project leaves these values as they were.
        /// </summary>
        private AutoStartClass _AutoStartData = new AutoStartClass();        //自動起動
        public AutoStartClass AutoStartData
        {
            get
            {
                return _AutoStartData;
            }
            set
            {
                _AutoStartData = value;
                RaisePropertyChanged("AutoStartData");
            }
        }

        private BarcodeKeyHookClass _KeyHookClass = new BarcodeKeyHookClass();        //バーコード受信

        public BarcodeKeyHookClass KeyHookData
        {
            get
            {
                return _KeyHookClass;
            }
            set
            {
                _KeyHookClass = value;
                RaisePropertyChanged("KeyHookData");
            }
        }
        /// <summary>
        /// Mirrors the .xlsm files found under SYSTEM_PATH plus EXCEL_FILE. ExcelFileUpdate adds
        /// and removes entries by file name, not by full path.
        /// </summary>
        private ObservableCollection<ExcelFileNamelass> _ExcelFiles = new ObservableCollection<ExcelFileNamelass>();   //excelファイル情報一覧

        public ObservableCollection<ExcelFileNamelass> ExcelFiles
        {
            get
            {
                return _ExcelFiles;
            }
            set
            {
                _ExcelFiles = value;
                RaisePropertyChanged("ExcelFiles");
            }
        }

        private QueueClass _queueClass = new QueueClass();
        public QueueClass QueueData
        {
            get
            {
                return _queueClass;
            }
            set
            {
                _queueClass = value;
                RaisePropertyChanged("QueueData");
            }
        }
        /// <summary>
        /// Sixteen picture entries created in the constructor. SaveFile always writes exactly 16
        /// rows and ReadFile fills entries by position, so the list must keep that length.
        /// </summary>
        private ObservableCollection<PictureGenerateClass> _PhotoGenerateData = new ObservableCollection<PictureGenerateClass>();      //ファイル生成All
        public ObservableCollection<PictureGenerateClass> PhotoGenerateData
        {
            get
            {
                return _PhotoGenerateData;
            }
            set
            {
                _PhotoGenerateData = value;
                RaisePropertyChanged("PhotoGenerateData");
            }
        }
        /// <summary>
        /// Holds Common.FILE_NUM entries from the constructor. ReadFile writes row n of [Log
        /// Parameter] into entry n, so a file listing more rows than FILE_NUM throws and aborts the
        /// load.
        /// </summary>
        private ObservableCollection<FileGenerateClass> _FileGenerateData = new ObservableCollection<FileGenerateClass>();      //ファイル生成All
        public ObservableCollection<FileGenerateClass> FileGenerateData
        {
            get
            {
                return _FileGenerateData;
            }
            set
            {
                _FileGenerateData = value;
                RaisePropertyChanged("FileGenerateData");
            }
        }
        private CycleClass _CycleTime = new CycleClass();        //サイクルタイム
        public CycleClass CycleData
        {
            get
            {
                return _CycleTime;
            }
            set
            {
                _CycleTime = value;
                RaisePropertyChanged("CycleData");
            }
        }
        private MessageClass _MessageText = new MessageClass();        //じかん + エラーメッセージ
        public MessageClass MessageText
        {
            get
            {
                return _MessageText;
            }
            set
            {
                _MessageText = value;
                RaisePropertyChanged("MessageText");
            }
        }
        //--------- 定型文 --------//
        private SelItemSelectedClass selItemSelected = new SelItemSelectedClass();//選択したアイテムの情報
        public SelItemSelectedClass SelItemSelected
        {
            get
            {
                return selItemSelected;
            }
            set
            {
                selItemSelected = value;
                RaisePropertyChanged("SelItemSelected");
            }
        }
        private SelItemMoveClass_OUTPUT _selItemMoveClass_OUTPUT = new SelItemMoveClass_OUTPUT();//選択したアイテムに移動する出力情報
        public SelItemMoveClass_OUTPUT SelItemMoveClass_OUTPUT
        {
            get
            {
                return _selItemMoveClass_OUTPUT;
            }
            set
            {
                _selItemMoveClass_OUTPUT = value;
                RaisePropertyChanged("SelItemMoveClass_OUTPUT");
            }
        }
        private SelItemMoveClass_OUTPUT_Multi _selItemMoveClass_OUTPUT_Multi = new SelItemMoveClass_OUTPUT_Multi();//選択したアイテムに移動する出力情報
        public SelItemMoveClass_OUTPUT_Multi SelItemMoveClass_OUTPUT_MultiData
        {
            get
            {
                return _selItemMoveClass_OUTPUT_Multi;
            }
            set
            {
                _selItemMoveClass_OUTPUT_Multi = value;
                RaisePropertyChanged("SelItemMoveClass_OUTPUT_MultiData");
            }
        }
        //--------- イーサ拡張 --------//
        private EtherOutputDataClass _EtherOutSelected = new EtherOutputDataClass();//選択したアイテムの情報
        public EtherOutputDataClass EtherOutSelected
        {
            get
            {
                return _EtherOutSelected;
            }
            set
            {
                _EtherOutSelected = value;
                RaisePropertyChanged("EtherOutSelected");
            }
        }

        private EtherDataClass _EtherDataSelected = new EtherDataClass();//選択したアイテムの情報
        public EtherDataClass EtherDataSelected
        {
            get
            {
                return _EtherDataSelected;
            }
            set
            {
                _EtherDataSelected = value;
                RaisePropertyChanged("EtherDataSelected");
            }
        }
        /// <summary>
        /// Backing list of controllers. A controller's position in this list is the controller
        /// number used everywhere else: TabDisplayData.DisplayNo, the CtNo fields inside functions
        /// and the first field of each [Comment Data] line all index into it.
        /// </summary>
        ObservableCollection<ControllerDataClass> m_lstCtrlData;        //データ本体
        public ObservableCollection<ControllerDataClass> lstCtrlData //スレーブの状態を表示するビュー
        {
            get { return m_lstCtrlData; }
            set
            {
                m_lstCtrlData = value;
                RaisePropertyChanged(nameof(lstCtrlData));
            }
        }
        /// <summary>
        /// DisplayNo selects the controller on screen. Code in this class sets it to -1 whenever
        /// the list is about to be emptied or rebuilt, and sets a real index once a controller
        /// exists.
        /// </summary>
        TabDisplayClass m_tabDisplayData;                               //タブ情報(選択している番号)
        public TabDisplayClass TabDisplayData
        {
            get { return m_tabDisplayData; }
            set
            {
                m_tabDisplayData = value;
                RaisePropertyChanged(nameof(TabDisplayData));
            }
        }
        /// <summary>
        /// 512 cell labels, A1 to A512, filled in the constructor. CellBComboBoxList holds B1 to
        /// B512 the same way.
        /// </summary>
        private ObservableCollection<ComboBoxTxtClass> _CellAComboBoxClass = new ObservableCollection<ComboBoxTxtClass>();             //エクセルA
        public ObservableCollection<ComboBoxTxtClass> CellAComboBoxList
        {
            get
            {
                return _CellAComboBoxClass;
            }
            set
            {
                _CellAComboBoxClass = value;
                RaisePropertyChanged("CellAComboBoxList");
            }
        }
        private ObservableCollection<ComboBoxTxtClass> _CellBComboBoxClass = new ObservableCollection<ComboBoxTxtClass>();             //エクセルB
        public ObservableCollection<ComboBoxTxtClass> CellBComboBoxList
        {
            get
            {
                return _CellBComboBoxClass;
            }
            set
            {
                _CellBComboBoxClass = value;
                RaisePropertyChanged("CellBComboBoxList");
            }
        }
        /// <summary>
        /// Three choices, 1 to 3, the same count as the items each fixed-text row holds in SaveFile
        /// and ReadFile.
        /// </summary>
        private ObservableCollection<ComboBoxTxtClass> _FixTextList2 = new ObservableCollection<ComboBoxTxtClass>();
        public ObservableCollection<ComboBoxTxtClass> FixTextList2
        {
            get
            {
                return _FixTextList2;
            }
            set
            {
                _FixTextList2 = value;
                RaisePropertyChanged("FixTextList2");
            }
        }

        /// <summary>
        /// The 16 fixed-text rows. SaveFile writes rows 0 to 15 and items 0 to 2 of each, and
        /// ReadFile copies back at most 16 rows and 3 items. Barcode and display functions index
        /// this list by FixTxtData.No1 and No2, so its length must stay at 16.
        /// </summary>
        private ObservableCollection<FixTextDataListClass> _FixTextDataList = new ObservableCollection<FixTextDataListClass>();          //文字列（16行）
        public ObservableCollection<FixTextDataListClass> FixTextDataList
        {
            get
            {
                return _FixTextDataList;
            }
            set
            {
                _FixTextDataList = value;
                RaisePropertyChanged("FixTextDataList");
            }
        }
        /// <summary>
        /// 256 slots numbered 1 to 256 by the constructor.
        /// </summary>
        private ObservableCollection<MemoryClass> _MemoryList = new ObservableCollection<MemoryClass>();          //メモリ
        public ObservableCollection<MemoryClass> MemoryList
        {
            get
            {
                return _MemoryList;
            }
            set
            {
                _MemoryList = value;
                RaisePropertyChanged("MemoryList");
            }
        }
        /// <summary>
        /// Ten entries numbered 1 to 10. EtherSeisuList and EtherShosuList below start empty,
        /// because the constructor fills only this one.
        /// </summary>
        private ObservableCollection<EtherDataClass> _EtherBacodeList = new ObservableCollection<EtherDataClass>();          //EtherBackup
        public ObservableCollection<EtherDataClass> EtherBacodeList
        {
            get
            {
                return _EtherBacodeList;
            }
            set
            {
                _EtherBacodeList = value;
                RaisePropertyChanged("EtherBacodeList");
            }
        }
        private ObservableCollection<EtherDataClass> _EtherSeisuList = new ObservableCollection<EtherDataClass>();          //EtherBackup
        public ObservableCollection<EtherDataClass> EtherSeisuList
        {
            get
            {
                return _EtherSeisuList;
            }
            set
            {
                _EtherSeisuList = value;
                RaisePropertyChanged("EtherSeisuList");
            }
        }
        private ObservableCollection<EtherDataClass> _EtherShosuList = new ObservableCollection<EtherDataClass>();          //EtherBackup
        public ObservableCollection<EtherDataClass> EtherShosuList
        {
            get
            {
                return _EtherShosuList;
            }
            set
            {
                _EtherShosuList = value;
                RaisePropertyChanged("EtherShosuList");
            }
        }
        /// <summary>
        /// Only empties the controller list. Unlike NewCommander.ClearAll it closes no windows and
        /// leaves the other lists and DisplayNo as they are.
        /// </summary>
        public void Clear()
        {
            lstCtrlData.Clear();
        }
        /// <summary>
        /// Null until CommandFixTextDisp first runs. SaveFile writes the open flag of [Fix Text]
        /// from whether this is null.
        /// </summary>
        private FixTextWindow textWindow;                                                                                          //文字列ウィンドウ
        public FixTextWindow TxtWindow
        {
            get
            {
                return textWindow;
            }
            set
            {
                textWindow = value;
                RaisePropertyChanged("TxtWindow");
            }
        }
        /// <summary>
        /// Saved placement of the fixed-text window. Width and Height both 0 tell
        /// FixTxtDispCommander to center the window instead of applying this rectangle.
        /// </summary>
        private FuncWinLocationiClass _FixTxtLocation = new FuncWinLocationiClass();          //文字列（16行）座標
        public FuncWinLocationiClass FixTxtLocation
        {
            get
            {
                return _FixTxtLocation;
            }
            set
            {
                _FixTxtLocation = value;
                RaisePropertyChanged("FixTxtLocation");
            }
        }

        /// <summary>
        /// CtList is emptied each time the search command opens its dialog, so every search starts
        /// from an empty result list.
        /// </summary>
        private SearchWindowClass searchWindowClass = new SearchWindowClass();
        public SearchWindowClass SearchWindowData
        {
            get
            {
                return searchWindowClass;
            }
            set
            {
                searchWindowClass = value;
                RaisePropertyChanged("SearchWindowData");
            }
        }
        /// <summary>
        /// EnableDragDrop ignores file drops while Connect on this object is true.
        /// </summary>
        private ConnectionStatusClass _connectionStatusClass = new ConnectionStatusClass();
        public ConnectionStatusClass ConnectionStatusData
        {
            get
            {
                return _connectionStatusClass;
            }
            set
            {
                _connectionStatusClass = value;
                RaisePropertyChanged("ConnectionStatusClass");
            }
        }
        /// <summary>
        /// MsgLogClearCommander and MsgLogSaveCommander use this field directly, and other code
        /// reaches the same object through LogOutDisp.
        /// </summary>
        private LogoutClass logoutClass = new LogoutClass();
        public LogoutClass LogOutDisp
        {
            get
            {
                return logoutClass;
            }
            set
            {
                logoutClass = value;
                RaisePropertyChanged("LogOutDisp");
            }
        }
        /// <summary>
        /// lstVideoDevice is keyed by camera moniker string and listMikeDevice by microphone
        /// product Guid string. CameraUpdate and MikeUpdate keep both in step with the devices
        /// present.
        /// </summary>
        private VideoCameraClass _VideoCameraData = new VideoCameraClass();
        public VideoCameraClass VideoCameraData
        {
            get
            {
                return _VideoCameraData;
            }
            set
            {
                _VideoCameraData = value;
                RaisePropertyChanged("VideoCameraData");
            }
        }
        private MemoryPairClass _MemoryPairData = new MemoryPairClass();
        public MemoryPairClass MemoryPairData
        {
            get
            {
                return _MemoryPairData;
            }
            set
            {
                _MemoryPairData = value;
                RaisePropertyChanged("MemoryPairData");
            }
        }

        //言語
        private LanguageClass _LanguageClass = new LanguageClass();
        /// <summary>
        /// Now_Langage names the active language. LangCommander edits a separate object and then
        /// calls LanguageSwitch on this one.
        /// </summary>
        public LanguageClass LanguageData
        {
            get
            {
                return _LanguageClass;
            }
            set
            {
                _LanguageClass = value;
                RaisePropertyChanged("LanguageData");
            }
        }

        /// <summary>
        /// Builds the fixed-length lists that the file format and the cell and fixed-text pickers
        /// rely on. Nothing in this class adds entries to them or removes any afterwards.
        /// </summary>
        public CommonData()
        {
            m_lstCtrlData = new ObservableCollection<ControllerDataClass>();
            m_tabDisplayData = new TabDisplayClass();
            // n runs from 0 to 511 and the labels are 1-based, so n = 0 gives A1 and B1, and n =
            // 511 gives A512 and B512.
            for (int n = 0; n < 512; n++)
            {
                var data = new ComboBoxTxtClass();
                data.Txt = "A" + (n + 1).ToString();
                CellAComboBoxList.Add(data);

                var data2 = new ComboBoxTxtClass();
                data2.Txt = "B" + (n + 1).ToString();
                CellBComboBoxList.Add(data2);
            }
            // Default titles are the localized word for the key テキスト followed by the row number,
            // so row index 2 gets that word followed by 3. LangCommander later looks for exactly
            // this pattern when it re-localizes titles the user has not changed.
            for (int n = 0; n < 16; n++)
            {
                var data = new FixTextDataListClass();
                data.No = (UInt16)(n + 1);
                data.Title = App.GetWord("テキスト") + (n + 1).ToString();
                _FixTextDataList.Add(data);
            }
            for (int n = 0; n < 3; n++)
            {
                _FixTextList2.Add(new ComboBoxTxtClass() { Txt = (n + 1).ToString() });
            }
            // No is 1-based: slot index 0 has No 1 and index 255 has No 256, which fits the UInt16
            // cast.
            for (int n = 0; n < 256; n++)
            {
                _MemoryList.Add(new MemoryClass() { No = (UInt16)(n + 1) });
            }
            for (int n = 0; n < 10; n++)
            {
                _EtherBacodeList.Add(new EtherDataClass() { No = (UInt16)(n + 1) });
            }
            // No is 1-based, so FileGenerateData[0].No is 1. SaveFile writes one [Log Parameter]
            // row per entry, FILE_NUM rows in all.
            for (int n = 0; n < Common.FILE_NUM; n++)
            {
                _FileGenerateData.Add(new FileGenerateClass() { No = (n + 1) });
            }
            // Picture entries numbered 1 to 16. The count is fixed at 16 both here and in
            // SaveFile's [Picture Parameter] section.
            for (int n = 0; n < 16; n++)
            {
                _PhotoGenerateData.Add(new PictureGenerateClass() { No = (n + 1) });
            }

        }
        //--------- コマンダードリブン --------//
        public ICommand CommandCtrlSearchClick
        {
            get;
            private set;
        } = new CtrlSearchCommander();                                  //コントローラースキャン
        /// <summary>
        /// Opens the controller search dialog and appends each controller the user confirms to
        /// lstCtrlData. Like every command class in this file, its CanExecute always returns true
        /// and CanExecuteChanged is never raised, so a bound control always stays enabled.
        /// </summary>
        class CtrlSearchCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                JalneZo.Wins.ControllerSearchWindow window
                        = new JalneZo.Wins.ControllerSearchWindow();
                window.DataContext = MotoData.m_CommonData.SearchWindowData;
                // The count is taken before the loop because CtList shrinks with every
                // RemoveAt(0). Reading Count in the loop test instead would stop after about half
                // the items.
                int nCnt = MotoData.m_CommonData.SearchWindowData.CtList.Count;

                for (int n = 0; n < nCnt; n++)
                {
                    MotoData.m_CommonData.SearchWindowData.CtList.RemoveAt(0);
                }

                // ShowDialog returns a nullable bool. Only an explicit true, the dialog's OK, adds
                // anything; any other result leaves lstCtrlData unchanged.
                if (window.ShowDialog()
                        == true)
                {


                    // Set when any added EldaRa controller reports version 1.1 or lower. The user
                    // then sees a single warning after all controllers are added, instead of one
                    // per controller.
                    bool nViewMsg = false;

                    if (window.items.Count > 0)
                    {
                        for (int n = 0; n < window.items.Count; n++)
                        {
                            if(window.items[n].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                            {
                                try
                                {
                                    double dVer = 0;
                                    if (window.items[n].Ver0RVName != "")
                                    {
                                        // The four characters after the first V are parsed as the
                                        // version. A name containing V1.10 gives 1.10, which is at
                                        // most 1.1 and triggers the warning, while V1.20 gives 1.2
                                        // and does not. With no V, IndexOf returns -1 and parsing
                                        // starts at index 0. Fewer than four characters left makes
                                        // Substring throw, and that exception is only logged.
                                        if (double.TryParse(window.items[n].Ver0RVName.Substring(window.items[n].Ver0RVName.IndexOf("V") + 1, 4), out dVer))
                                        {
                                            if (dVer <= 1.1)
                                            {
                                                nViewMsg = true;

                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                            }
                            // The add sits outside the try, so a controller whose version cannot
                            // be parsed is still added. Only IP, MAC, version and type come from
                            // the search; every other field keeps its ControllerDataClass default.
                            MotoData.m_CommonData.lstCtrlData.Add(
                                    new ControllerDataClass()
                                    {
                                        CtrlIPAdress = window.items[n].IP,
                                        CtrlMacAdress = window.items[n].MAC,
                                        CtVersion = window.items[n].Ver0RVName,
                                        CtrlType = window.items[n].CtrlType 
                                    }
                                );
                        }

                        if (nViewMsg)
                        {
                            MessageBox.Show(App.GetWord("SiO-Xコントローラ Ver1.10では、表示/Etherデータ出力ファンクションは使用できません。") + "\r\n" + App.GetWord("使用する場合は、SiO-X ProgrammerでVer1.20以上にアップデートしてください。"), "",
                                    System.Windows.MessageBoxButton.OK);
                        }
                        // Shows the last controller in the list, which is the last one added here.
                        MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.lstCtrlData.Count - 1;
                    }
                }
            }
        }
        public ICommand CommandCtrlAddButtonClick
        {
            get;
            private set;
        } = new CtrlAddCommander();                                  //コントローラー追加
        /// <summary>
        /// Adds one controller entered by hand in the WinCtrlAdd dialog. It shows the same version
        /// warning as the search command, but straight away for that one controller.
        /// </summary>
        class CtrlAddCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                ControllerDataClass data = new ControllerDataClass();
                // CtrlStatusWindowShow returns null when the dialog is cancelled, so only an
                // accepted entry reaches the list.
                data = CtrlStatusWindowShow(new ControllerDataClass());
                if(data != null)
                {
                    MotoData.m_CommonData.lstCtrlData.Add(data);
                    if (data.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        try
                        {
                            double dVer = 0;
                            // Besides an empty version, "-" is also skipped, because RV stores "-"
                            // when a controller gives no reply. The same four-characters-after-V
                            // parse applies, and a failure is only logged.
                            if (data.CtVersion != "" && data.CtVersion != "-")
                            {
                                if (double.TryParse(data.CtVersion.Substring(data.CtVersion.IndexOf("V") + 1, 4), out dVer))
                                {
                                    if (dVer <= 1.1)
                                    {
                                        MessageBox.Show(App.GetWord("SiO-Xコントローラ Ver1.10では、表示/Etherデータ出力ファンクションは使用できません。") + "\r\n" + App.GetWord("使用する場合は、SiO-X ProgrammerでVer1.20以上にアップデートしてください。"), "",
                                        System.Windows.MessageBoxButton.OK);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                }
                // This runs even after a cancel. The view then jumps to the last controller, or to
                // -1 when the list is empty.
                MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.lstCtrlData.Count - 1;
            }
        }
        //---------------------------------------------------//ファンクション定型文-----------------------------------------------//
        public static ControllerDataClass CtrlStatusWindowShow(ControllerDataClass controllerDataClass)        //ControllerConnectWindow用
        {
            // The dialog edits the passed object directly through its DataContext. On OK a new
            // ControllerDataClass receives In(controllerDataClass), and that new object is
            // returned instead of the one passed in. On any other result null comes back, and the
            // passed object keeps whatever was typed into it.
            ControllerDataClass connectCtrlData = null;
            WinCtrlAdd addWindow = new WinCtrlAdd();
            addWindow.DataContext = controllerDataClass;

            if (addWindow.ShowDialog() == true)
            {
                var data = new ControllerDataClass();
                data.In(controllerDataClass);
                connectCtrlData = data;
            }
            return connectCtrlData;
        }

        public ICommand CommandCameraUpdate
        {
            get;
            private set;
        } = new CameraUpdateCommander();                                  //カメラ一覧更新
        /// <summary>
        /// Lets a button or ReadFile refresh the camera list through the command interface.
        /// ReadFile calls Execute(null) before reading each video or picture function.
        /// </summary>
        class CameraUpdateCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                CameraUpdate();
            }
        }
        public ICommand CommandMikeUpdate
        {
            get;
            private set;
        } = new MikeUpdateCommander();                                  //Mike一覧更新
        /// <summary>
        /// The same for microphones. ReadFile runs it before each video function, right after the
        /// camera refresh.
        /// </summary>
        class MikeUpdateCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                MikeUpdate();
            }
        }
        public ICommand CommandFixTextDisp
        {
            get;
            private set;
        } = new FixTxtDispCommander();                                  //定型文ウィンドウ表示
        /// <summary>
        /// Shows the fixed-text window without blocking; the window is created on first use and the
        /// same object is reused afterwards. ReadFile also runs this when the [Fix Text] section
        /// marks the window as open, after FixTxtLocation has been loaded.
        /// </summary>
        class FixTxtDispCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (MotoData.m_CommonData.TxtWindow == null)
                {
                    MotoData.m_CommonData.TxtWindow = new JalneZo.Wins.FixTextWindow();
                    // Width and Height both 0 are the untouched defaults and mean no saved
                    // placement, so the window centers on its owner. Any other value places it at
                    // the saved rectangle. The same choice is repeated when the window is reused.
                    if (MotoData.m_CommonData.FixTxtLocation.Width == 0 && MotoData.m_CommonData.FixTxtLocation.Height == 0)
                    {
                        MotoData.m_CommonData.TxtWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    else
                    {
                        WindowLocationRead(MotoData.m_CommonData.FixTxtLocation, MotoData.m_CommonData.TxtWindow);
                    }
                }
                else
                {
                    if (MotoData.m_CommonData.FixTxtLocation.Width == 0 && MotoData.m_CommonData.FixTxtLocation.Height == 0)
                    {
                        MotoData.m_CommonData.TxtWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    }
                    else
                    {
                        WindowLocationRead(MotoData.m_CommonData.FixTxtLocation, MotoData.m_CommonData.TxtWindow);
                    }
                }
                // The window binds to the whole CommonData instead of a single row, so it can see
                // FixTextDataList and the other lists.
                MotoData.m_CommonData.TxtWindow.DataContext = MotoData.m_CommonData;
                MotoData.m_CommonData.TxtWindow.Show();

            }
        }
        public ICommand CommandTitleEdit
        {
            get;
            private set;
        } = new TitleEditCommander();                                  //タイトル名修正
        /// <summary>
        /// Renames one fixed-text row. parameter must be the FixTextDataListClass being renamed.
        /// The dialog edits a separate object filled with DataIn, so Cancel leaves the row
        /// untouched, and OK copies back only Title.
        /// </summary>
        class TitleEditCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                FixTextDataListClass data = new FixTextDataListClass();
                data.DataIn( (FixTextDataListClass)parameter );
                FixTxtNameChangeWindow nameChangeWindow = new FixTxtNameChangeWindow();
                nameChangeWindow.DataContext = data;

                // Owning the dialog by TxtWindow keeps it above the fixed-text window. TxtWindow
                // is null if that window was never created, and the dialog then has no owner.
                nameChangeWindow.Owner = MotoData.m_CommonData.TxtWindow;
                if (nameChangeWindow.ShowDialog().Value)
                {
                    ((FixTextDataListClass)parameter).Title = data.Title;
                }
            }
        }
        public ICommand CommandExcelSearch
        {
            get;
            private set;
        } = new ExcelSearchCommander();                                                             //フォルダの検索
        class ExcelSearchCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                ExcelFileUpdate();
            }
        }
        //---------------------------------------------------//ログ表示-----------------------------------------------//
        public ICommand CommandMsgLogClear
        {
            get;
            private set;
        } = new MsgLogClearCommander();                                  //ログ削除
        /// <summary>
        /// Empties the visible log text without saving it.
        /// </summary>
        class MsgLogClearCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                MotoData.m_CommonData.logoutClass.LogMsg = "";
            }
        }
        public ICommand CommandMsgLogSave
        {
            get;
            private set;
        } = new MsgLogSaveCommander();                                  //ログの保存
        class MsgLogSaveCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // Appends the log text to LogFile\EldaRaLog<n>.log under SYSTEM_PATH. It then always
                // clears the log and opens the folder, also after a failure.
                try
                {
                    if (!System.IO.Directory.Exists(Common.SYSTEM_PATH + "\\LogFile"))
                    {
                        System.IO.Directory.CreateDirectory(Common.SYSTEM_PATH + "\\LogFile");
                    }

                    var fileData = System.IO.Directory.GetFiles(Common.SYSTEM_PATH + "\\LogFile", "*", System.IO.SearchOption.AllDirectories);
                    // n is the number of files already under LogFile, subfolders included, with 0
                    // treated as 1. Three existing files give EldaRaLog3.log.
                    int fileNo = fileData.Count<string>();
                    if (fileNo == 0)
                    {
                        fileNo = 1;
                    }
                    var filePath = Common.SYSTEM_PATH + "\\LogFile\\" + "EldaRaLog" + fileNo.ToString() + ".log";
                    var fi = new System.IO.FileInfo(filePath);
                    if (System.IO.File.Exists(filePath))
                    {
                        var fileSize = fi.Length;
                        // A file over 1024 × 1000 × 1000 = 1,024,000,000 bytes moves to the next
                        // number, so EldaRaLog3.log goes on to EldaRaLog4.log.
                        if(fileSize > 1024 * 1000 * 1000)
                        {
                            fileNo++;
                            filePath = Common.SYSTEM_PATH + "\\LogFile\\" + "EldaRaLog" + fileNo.ToString() + ".log";
                        }
                    }

                    // Substring(0, Length) is the whole log text. AppendAllText creates the file
                    // when it is missing and otherwise adds to its end, so several saves in a row
                    // collect in the same numbered file.
                    System.IO.File.AppendAllText(filePath, MotoData.m_CommonData.logoutClass.LogMsg.Substring(0, MotoData.m_CommonData.logoutClass.LogMsg.Length));

                }
                catch (Exception ex)
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut("LogFileSave()" + ex.Message, LogoutClass.MessageType.Error);
                }
                finally
                {
                    MotoData.m_CommonData.logoutClass.LogMsg = MotoData.m_CommonData.logoutClass.LogMsg.Remove(0, MotoData.m_CommonData.logoutClass.LogMsg.Length);

                    Process.Start(Common.SYSTEM_PATH + "\\LogFile");
                }
            }
        }
        //---------------------------------------------------//メニューバー-----------------------------------------------//
        /*メニューバー-新規作成*/
        public ICommand CommandNew
        {
            get;
            private set;
        } = new NewCommander();
        /// <summary>
        /// Resets the whole project after a confirmation. Its ClearAll is also what ReadFile calls
        /// before it loads a file.
        /// </summary>
        class NewCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                MessageBoxResult result = MessageBox.Show(App.GetWord("すべての設定を初期化します。よろしいですか？"), "",
                    System.Windows.MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    // DisplayNo goes to -1 before the controllers are removed, so no view is left
                    // pointing at a controller that is about to disappear.
                    MotoData.m_CommonData.TabDisplayData.DisplayNo = -1;
                    ClearAll();
                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("初期化が完了しました。"), LogoutClass.MessageType.Information);
                }
            }
            /// <summary>
            /// Closes every window a function or controller has open, removes all controllers, and
            /// empties the fixed-text, file and picture settings. The fixed-length lists keep their
            /// entries and only their contents are cleared, because the file format and other code
            /// index them by position. Camera and microphone entries stay in their lists with their
            /// Disp flags set to false.
            /// </summary>
            public void ClearAll()
            {
                // An empty FilePath makes the next save ask for a name, and SetMainTitle rebuilds
                // the window title from it.
                MotoData.m_CommonData.ReadFileData.FilePath = "";
                MotoData.m_CommonData.WindowTitleData.SetMainTitle();
                MotoData.m_CommonData.TimeoutData.Clear();

                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                {
                    for (int nData = 0; nData < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count; nData++)
                    {
                        // Each type that owns a window is cast according to its FunctionType, so
                        // FunctionType must match the object's class. The windows are closed
                        // before the controllers are removed, while the functions that own them
                        // can still be reached.
                        switch (MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData].FunctionType)
                        {
                            case Common.EM_FUNCTION_LAMP:
                                if (((FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).LampWin
                                            != null)
                                {
                                    ((FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).LampWin.Close();
                                }
                                break;
                            case Common.EM_FUNCTION_ALARM:
                                if (((FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).AlarmWin
                                            != null)
                                {
                                    ((FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).AlarmWin.Close();
                                }
                                break;
                            case Common.EM_FUNCTION_BUTTON:
                                if (((FuncClass_Button)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).ButtonWin
                                            != null)
                                {
                                    ((FuncClass_Button)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).ButtonWin.Close();
                                }
                                break;
                            case Common.EM_FUNCTION_TOGGLE:
                                if (((FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).ToggleWin
                                            != null)
                                {
                                    ((FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).ToggleWin.Close();
                                }
                                break;
                            case Common.EM_FUNCTION_IO:
                                if (((FuncClass_Display)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).DispWindow
                                            != null)
                                {
                                    ((FuncClass_Display)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).DispWindow.Close();
                                }
                                break;
                            case Common.EM_FUNCTION_ETHERWRITE:
                                if (((FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).EtherWriteWindow
                                            != null)
                                {
                                    ((FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).EtherWriteWindow.Close();
                                }
                                break;
                            // The PDF window is one static instance shared by all PDF functions,
                            // not a window per function.
                            case Common.EM_FUNCTION_PDF:
                                if (FuncClass_Pdf.pdfWindow != null)
                                {
                                    FuncClass_Pdf.pdfWindow.Close();
                                }
                                break;
                        }
                    }
                    // A non-null AllMonitorData means the controller's monitor window is open;
                    // SaveFile writes the same test as the monitor's open flag.
                    if (MotoData.m_CommonData.lstCtrlData[n].AllMonitorData != null)
                    {
                        MotoData.m_CommonData.lstCtrlData[n].AllMonitorData.MonitorWindow.Close();
                    }
                }
                // The count is fixed first because RemoveAt(0) shrinks the list. Each removal
                // sends its own change notification to bound views.
                int nAll = MotoData.m_CommonData.lstCtrlData.Count;
                for (int n = 0; n < nAll; n++)
                {
                    MotoData.m_CommonData.lstCtrlData.RemoveAt(0);
                    MotoData.m_CommonData.TabDisplayData.DisplayNo = -1;
                }

                //文字列定型文クリア
                for (int n = 0; n < MotoData.m_CommonData.FixTextDataList.Count; n++)
                {
                    // Clear resets the content of each row but keeps all 16 rows in place.
                    MotoData.m_CommonData.FixTextDataList[n].Clear();
                }

                //ファイル生成クリア
                for (int n = 0; n < MotoData.m_CommonData.FileGenerateData.Count; n++)
                {
                    MotoData.m_CommonData.FileGenerateData[n].Clear();
                }
                for (int n = 0; n < MotoData.m_CommonData.PhotoGenerateData.Count; n++)
                {
                    // Only the name is reset; the 1-to-16 numbering stays.
                    MotoData.m_CommonData.PhotoGenerateData[n].Name = "";
                }

                // The device entries stay in their lists; only their Disp flags become false.
                foreach (var key in MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Keys)
                {
                    MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].Disp = false;
                }
                foreach (var key in MotoData.m_CommonData.VideoCameraData.listMikeDevice.Keys)
                {
                    MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Disp = false;
                }
            }
        }
        /*メニューバー-開く*/
        public ICommand CommandOpen
        {
            get;
            private set;
        } = new OpenCommander();
        /// <summary>
        /// Asks for a project file and loads it with ReadFile. Only a successful load updates
        /// FilePath and the window title.
        /// </summary>
        class OpenCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                var dlg = new Microsoft.Win32.OpenFileDialog();
                
                StringBuilder keyStr = new StringBuilder();
            
                StringBuilder extensionStr = new StringBuilder();
                int nCnt = 0;
                // The label uses the first extension, and the loop below then starts again at
                // index 0. With extensions x and y the filter becomes "x File(*.x)(*.y)|*.x;*.y".
                // FILEREAD_EXTENSION must hold at least one entry, or this line throws.
                extensionStr.Append(Common.FILEREAD_EXTENSION[nCnt] + " File");

                for(; nCnt<Common.FILEREAD_EXTENSION.Count<string>();nCnt++)
                {
                    extensionStr.Append("(*." + Common.FILEREAD_EXTENSION[nCnt] + ")");
                    keyStr.Append("*." + Common.FILEREAD_EXTENSION[nCnt]);
                    // The separator goes only between patterns, never after the last one.
                    if(nCnt != Common.FILEREAD_EXTENSION.Count<string>()-1)
                    {
                        keyStr.Append(";");
                    }    
                }
                dlg.Filter = extensionStr + "|" + keyStr;
                if (dlg.ShowDialog() == true)
                {
                    //ファイル読み込み
                    if (ReadFile(dlg.FileName))
                    {
                        // A failed load shows its own message and leaves FilePath with the old
                        // name. The previous project is still gone in that case, because ReadFile
                        // clears it as soon as the file has been read.
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("ファイル読込みが完了しました。"), LogoutClass.MessageType.Information);
                        MotoData.m_CommonData.ReadFileData.FilePath = dlg.FileName;
                        MotoData.m_CommonData.WindowTitleData.SetMainTitle();
                    }

                }
            }
        }
        /*メニューバー-上書き保存*/
        public ICommand CommandSave
        {
            get;
            private set;
        } = new SaveCommander();
        /// <summary>
        /// Saves to the current project path, or falls back to Save As when there is none.
        /// </summary>
        class SaveCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                if (MotoData.m_CommonData.ReadFileData.FilePath != "")
                {
                    if (SaveFile(MotoData.m_CommonData.ReadFileData.FilePath))
                    {
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("ファイル保存が完了しました。"), LogoutClass.MessageType.Information);
                    }
                }
                else
                {
                    // A new SaveAsCommander is created on the spot; it shares nothing with the
                    // instance behind CommandSaveAs.
                    new SaveAsCommander().Execute(null);
                }
            }
        }
        /*メニューバー-名前を付けて保存*/
        public ICommand CommandSaveAs
        {
            get;
            private set;
        } = new SaveAsCommander();
        class SaveAsCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                DateTime date = System.DateTime.Now;

                var dlg = new Microsoft.Win32.SaveFileDialog();
                // Suggests new plus today's date as yyyyMMdd with the .ioxm extension. The format
                // pads month and day to two digits.
                dlg.FileName = "new" + date.ToString("yyyyMMdd") + ".ioxm";
                dlg.Filter = "xiot File (*.ioxm)|*.ioxm";
                // The dialog asks before replacing an existing file, because SaveFile itself
                // overwrites without asking.
                dlg.OverwritePrompt = true;
                if (dlg.ShowDialog() == true)
                {
                    //ファイル書き込み
                    if (SaveFile(dlg.FileName))
                    {
                        MotoData.m_CommonData.LogOutDisp.LogOut("[" + dlg.FileName + "] " + App.GetWord("ファイル保存が完了しました。"), LogoutClass.MessageType.Information);
                        MotoData.m_CommonData.ReadFileData.FilePath = dlg.FileName;
                        MotoData.m_CommonData.WindowTitleData.SetMainTitle();
                    }

                }
            }
        }
        /*メニューバー-コメント反映*/
        public ICommand CommandMemoRead
        {
            get;
            private set;
        } = new MemoReadCommander();
        class MemoReadCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // Needs at least one controller and a selected tab. When parameter is given it
                // becomes the dialog's DataContext in place of the current controller, without any
                // check against the list.
                if (MotoData.m_CommonData.lstCtrlData.Count > 0 && MotoData.m_CommonData.TabDisplayData.DisplayNo >= 0)
                {
                    MemoWindow window = new MemoWindow();

                    if (parameter != null)
                    {
                        window.DataContext = parameter;
                    }
                    else
                    {
                        window.DataContext = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo];
                    }
                    window.ShowDialog();
                }
                else
                {
                    MessageBox.Show(App.GetWord("コメントを反映するコントローラを追加してください。"));
                }

            }
        }
        /*メニューバー-終了*/
        public ICommand CommandClose
        {
            get;
            private set;
        } = new CloseCommander();
        class CloseCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // Shutdown ends the application only after OK; any other answer does nothing.
                MessageBoxResult result = MessageBox.Show(App.GetWord("終了します。よろしいですか？"), "",
                           System.Windows.MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Application.Current.Shutdown();
                }
            }
        }
        /*メニューバー-自動起動*/
        public ICommand CommandAuto
        {
            get;
            private set;
        } = new AutoCommander();
        /// <summary>
        /// Edits AutoStartData through AutoStartWindow. The dialog is bound to a separate
        /// AutoStartData filled with DataIn, and DataIn on the live object runs only after OK.
        /// </summary>
        class AutoCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                AutoStartWindow window = new AutoStartWindow();
                AutoStartClass data = new AutoStartClass();

                data.DataIn(MotoData.m_CommonData.AutoStartData);

                window.DataContext = data;
                if (window.ShowDialog() == true)
                {
                    MotoData.m_CommonData.AutoStartData.DataIn(data);
                }
            }
        }
        /*メニューバー-タイムアウト*/
        public ICommand CommandTimeout
        {
            get;
            private set;
        } = new TimeoutCommander();
        /// <summary>
        /// Same pattern for TimeoutData: a separate TimeoutClass is edited, and it is copied into
        /// the live object only when the dialog returns true.
        /// </summary>
        class TimeoutCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                TimeoutWindow window = new TimeoutWindow();
                TimeoutClass data = new TimeoutClass();

                data.DataIn(MotoData.m_CommonData.TimeoutData);

                window.DataContext = data;
                if (window.ShowDialog() == true)
                {
                    MotoData.m_CommonData.TimeoutData.DataIn(data);
                }
            }
        }
        /*メニューバー-言語*/
        public ICommand CommandLang
        {
            get;
            private set;
        } = new LangCommander();
        /// <summary>
        /// Switches the UI language, then renames every label that still holds a default word and
        /// leaves labels the user has chosen alone.
        /// </summary>
        class LangCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                LanguageWindow window = new LanguageWindow();
                LanguageClass data = new LanguageClass();

                data.Now_Langage = MotoData.m_CommonData.LanguageData.Now_Langage;

                window.DataContext = data;
                if (window.ShowDialog() == true)
                {
                    // The live LanguageData receives the chosen language only after OK, and
                    // LanguageSwitch then applies it. The relabelling pass below runs after that
                    // and takes its replacement words from App.GetWord.
                    MotoData.m_CommonData.LanguageData.Now_Langage = data.Now_Langage;
                    MotoData.m_CommonData.LanguageData.LanguageSwitch();

                    for (int Ctrl = 0; Ctrl < MotoData.m_CommonData.lstCtrlData.Count; Ctrl++)
                    {
                        for (int No = 0; No < MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData.Count; No++)
                        {
                            string strIndex = "";
                            string strData = "";
                            string strOutData = "";
                            // Only display, lamp, alarm, button, toggle and barcode functions have
                            // a default label. For each one, strIndex is the resource key of that
                            // default and strData is the label it shows now: SerMae for a display
                            // function and Title for the rest.
                            if(MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_IO)
                            {
                                strIndex = "切出し値";
                                strData = ((FuncClass_Display)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).SerMae;
                            }
                            else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_LAMP)
                            {
                                strIndex = "ランプ名";
                                strData = ((FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title;
                            }
                            else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_ALARM)
                            {
                                strIndex = "タイトル";
                                strData = ((FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title;
                            }
                            else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_BUTTON)
                            {
                                strIndex = "ボタン名";
                                strData = ((FuncClass_Button)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title;
                            }
                            else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_TOGGLE)
                            {
                                strIndex = "スイッチ名";
                                strData = ((FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title;
                            }
                            else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_BARCODE)
                            {
                                strIndex = "バーコード名";
                                strData = ((FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title;
                            }
                            // Each language's resource dictionary is loaded in turn. If that
                            // language's word for strIndex equals the current label, the label was
                            // never edited, and it is replaced by App.GetWord(strIndex). A lamp
                            // titled with any language's word for ランプ名 therefore gets the word
                            // returned now, while a renamed lamp matches no language and keeps its
                            // title. The dictionaries are loaded anew for every function and
                            // language.
                            if (strData != "")
                            {
                                for (int n = 0; n < MotoData.m_CommonData.LanguageData.strLanguageCode.Count(); n++)
                                {
                                    var normalizeCode = MotoData.m_CommonData.LanguageData.strLanguageCode[n].item;

                                    ResourceDictionary dic = new ResourceDictionary();
                                    dic.Source = new System.Uri("ResourceDictionary/Lang_" + normalizeCode + ".xaml", UriKind.Relative);

                                    if (dic[strIndex].ToString() == strData)
                                    {
                                        strOutData = App.GetWord(strIndex);
                                        break;
                                    }
                                }
                            }
                            // An empty strOutData means no language matched, so the label stays as
                            // the user wrote it.
                            if (strOutData != "")
                            {
                                if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_IO)
                                {
                                    ((FuncClass_Display)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).SerMae = strOutData;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_LAMP)
                                {
                                    ((FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title = strOutData;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_ALARM)
                                {
                                    ((FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title = strOutData;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_BUTTON)
                                {
                                    ((FuncClass_Button)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title = strOutData;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_TOGGLE)
                                {
                                    ((FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title = strOutData;
                                }
                                else if (MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No].FunctionType == Common.EM_FUNCTION_BARCODE)
                                {
                                    ((FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[Ctrl].FunctionData[No]).Title = strOutData;
                                }
                            }
                        }
                    }

                    // Fixed-text titles are matched the same way, against each language's word
                    // followed by the row number. Row index 0 matches any language's word for テキスト
                    // followed by 1 and becomes the current word followed by 1, the same form the
                    // constructor builds.
                    for (int n = 0; n < MotoData.m_CommonData.FixTextDataList.Count; n++)
                    {
                        for (int nLanguageCode = 0; nLanguageCode < MotoData.m_CommonData.LanguageData.strLanguageCode.Count(); nLanguageCode++)
                        {
                            var normalizeCode = MotoData.m_CommonData.LanguageData.strLanguageCode[nLanguageCode].item;

                            ResourceDictionary dic = new ResourceDictionary();
                            dic.Source = new System.Uri("ResourceDictionary/Lang_" + normalizeCode + ".xaml", UriKind.Relative);
                            if (dic["テキスト"].ToString() + (n + 1).ToString() == MotoData.m_CommonData.FixTextDataList[n].Title)
                            {
                                MotoData.m_CommonData.FixTextDataList[n].Title = App.GetWord("テキスト") + (n + 1).ToString();
                                break;
                            }
                        }
                    }
                }
            }
        }
        /*メニューバー-ファイル生成設定*/
        public ICommand CommandFileSetting
        {
            get;
            private set;
        } = new FileSettingCommander();
        class FileSettingCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // parameter must be a boxed int holding the index into FileGenerateData of the
                // entry to edit; any other type makes the cast throw.
                CommonData.FileGenerateOpen((int)parameter);
            }
        }


        //--------------------------------//
        //---- SelItemDisplayWindow -----//
        //------------------------------//
        public ICommand CommandDispCondDisp
        {
            get;
            private set;
        } = new DispConditionCommander();                                  //条件選択（出力とLOG採取で使用。なので入力情報をチェックして使用順番を決める）
        /// <summary>
        /// Opens the condition picker for any object that carries a DropDownItemParamData. The
        /// object's runtime type name decides where the parameters live, which controller the
        /// picker lists and which ConditionType it runs in. Anything that is not one of the five
        /// named types is treated as a LogItemControllerDataClass, and the cast throws if it is not
        /// one.
        /// </summary>
        class DispConditionCommander : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }
            public event EventHandler CanExecuteChanged;
            public void Execute(object parameter)
            {
                // The dialog works on this separate SelItemMoveClass_Disp, loaded with DataIn, so
                // Cancel leaves the function's parameters as they were.
                SelItemMoveClass_Disp data = new SelItemMoveClass_Disp();
                int nNo = -1;
                FuncClass_Display.ConditionType type = FuncClass_Display.ConditionType.DisplayFunc;
                //ファンクション名確認
                if (parameter.GetType().Name == "FuncClass_Display")
                {
                    data.DataIn(((FuncClass_Display)parameter).IO_ONOFFClass.DropDownItemParamData);
                    // A display function uses the controller on the visible tab, while the other
                    // types carry their own controller number in ControllerData.CtNo.
                    nNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                    type = FuncClass_Display.ConditionType.DisplayFunc;
                }
                else if (parameter.GetType().Name == "FuncClass_CtToExcel")
                {
                    data.DataIn(((FuncClass_CtToExcel)parameter).ControllerData.ItemData.DropDownItemParamData);
                    nNo = ((FuncClass_CtToExcel)parameter).ControllerData.CtNo;
                    type = FuncClass_Display.ConditionType.CtToExcel;
                }
                else if (parameter.GetType().Name == "FuncClass_Enter")
                {
                    data.DataIn(((FuncClass_Enter)parameter).ControllerData.ItemData.DropDownItemParamData);
                    nNo = ((FuncClass_Enter)parameter).ControllerData.CtNo;
                    type = FuncClass_Display.ConditionType.Enter;
                }
                else if (parameter.GetType().Name == "FuncClass_ExcelToCt")
                {
                    data.DataIn(((FuncClass_ExcelToCt)parameter).ControllerData.ItemData.DropDownItemParamData);
                    nNo = ((FuncClass_ExcelToCt)parameter).ControllerData.CtNo;
                    // ExcelToCt opens the picker in the same CtToExcel mode as
                    // FuncClass_CtToExcel.
                    type = FuncClass_Display.ConditionType.CtToExcel;
                }
                else if (parameter.GetType().Name == "FuncClass_Barcode")
                {
                    data.DataIn(((FuncClass_Barcode)parameter).ControllerData.ItemData.DropDownItemParamData);
                    nNo = ((FuncClass_Barcode)parameter).ControllerData.CtNo;
                    type = FuncClass_Display.ConditionType.Barcode;
                }
                else
                {
                    data.DataIn(((LogItemControllerDataClass)parameter).ItemData.DropDownItemParamData);
                    nNo = ((LogItemControllerDataClass)parameter).CtNo;
                    type = FuncClass_Display.ConditionType.LogCtData;
                }

                // The dialog opens only for a controller number inside lstCtrlData. A -1 from an
                // empty tab selection, or any CtNo beyond the list, skips it without a message.
                if (nNo >= 0 && nNo < MotoData.m_CommonData.lstCtrlData.Count)
                {
                    var newWindow = new SelItemWindow_DispFunc(nNo, type);
                    newWindow.DataContext = data;
                    var result = newWindow.ShowDialog();
                    if (result == true)
                    {

                        // On OK the picked item is written back with DataIn_Disp. A display
                        // function also runs FixUpdate and blanks DispData_1 and DispData_2, so
                        // the values shown for the previous item are cleared.
                        if (parameter.GetType().Name == "FuncClass_Display")
                        {
                            ((FuncClass_Display)parameter).IO_ONOFFClass.DropDownItemParamData.DataIn_Disp(data);
                            ((FuncClass_Display)parameter).FixUpdate();
                            ((FuncClass_Display)parameter).DispData_1 = "";
                            ((FuncClass_Display)parameter).DispData_2 = "";
                        }
                        else if (parameter.GetType().Name == "FuncClass_CtToExcel")
                        {
                            ((FuncClass_CtToExcel)parameter).ControllerData.ItemData.DropDownItemParamData.DataIn_Disp(data);
                        }
                        else if (parameter.GetType().Name == "FuncClass_ExcelToCt")
                        {
                            ((FuncClass_ExcelToCt)parameter).ControllerData.ItemData.DropDownItemParamData.DataIn_Disp(data);
                        }
                        else if (parameter.GetType().Name == "FuncClass_Enter")
                        {
                            ((FuncClass_Enter)parameter).ControllerData.ItemData.DropDownItemParamData.DataIn_Disp(data);
                        }
                        else if (parameter.GetType().Name == "FuncClass_Barcode")
                        {
                            ((FuncClass_Barcode)parameter).ControllerData.ItemData.DropDownItemParamData.DataIn_Disp(data);
                        }
                        else
                        {
                            ((LogItemControllerDataClass)parameter).ItemData.DropDownItemParamData.DataIn_Disp(data);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// The Unix epoch in UTC, used as the zero point by GetUnixTime.
        /// </summary>
        private static DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// Returns a week index for today, computed from the day of the month and the weekday. nTmp
        /// is the weekday shifted so that Saturday is 0 and Sunday to Friday are 1 to 6, and the
        /// result is floor((day - nTmp + 12) / 7). Over days 1 to 31 the result stays between 1 and
        /// 6; it goes up by one on each Saturday and holds until the following Friday. Example: the
        /// 10th falling on a Wednesday gives floor(18 / 7) = 2.
        /// </summary>
        public static int WeekMath()
        {
            int nNumber = 0;
            int nTmp = 0;

            DateTime dt = DateTime.Today;
            int nDay = dt.Day;
            // DayOfWeek numbers Sunday as 0 and Saturday as 6, so these seven cases cover every
            // value and the default branch is not reached.
            switch ((int)dt.DayOfWeek)
            {
                case 0:
                    nTmp = 1;
                    break;
                case 1:
                    nTmp = 2;
                    break;
                case 2:
                    nTmp = 3;
                    break;
                case 3:
                    nTmp = 4;
                    break;
                case 4:
                    nTmp = 5;
                    break;
                case 5:
                    nTmp = 6;
                    break;
                case 6:
                    nTmp = 0;
                    break;
                default:
                    break;
            }

            double a = (double)(nDay - nTmp + 12) / 7;
            nNumber = (int)Math.Floor(a);
            return nNumber;
        }
        /// <summary>
        /// Seconds since UNIX_EPOCH, truncated toward zero by the cast. ToUniversalTime leaves a
        /// Utc value unchanged and treats Local and Unspecified values as local time, so the same
        /// clock reading gives different results in different time zones unless its kind is Utc.
        /// Example: a Utc time 90.7 seconds after the epoch gives 90.
        /// </summary>
        public static long GetUnixTime(DateTime targetTime)
        {
            // UTC時間に変換
            targetTime = targetTime.ToUniversalTime();

            // UNIX時間に変換
            return (long)((targetTime - UNIX_EPOCH).TotalSeconds);
        }
        /// <summary>
        /// Parses a saved date with the given culture. When that throws, the value is rebuilt from
        /// the space-separated parts: the first part that parses to a date other than that of new
        /// DateTime() supplies the date, and the first part with a non-midnight time supplies the
        /// time. The pieces are joined and parsed once more; if that also fails, new DateTime() is
        /// returned.
        /// </summary>
        public static System.DateTime stringToDateTime(string str, System.Globalization.CultureInfo info)
        {
            System.DateTime dt = new System.DateTime();
            try
            {
                dt = System.DateTime.Parse(str, info);
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message + ":stringToDateTime()");
                string[] parts = str.Split(' ');
                string joined = "";

                bool bNoDayAdd = false, bNoMinAdd = false;
                for (int n = 0; n < parts.Length; n++)
                {
                    DateTime dateTimeData;
                    // TryParse here uses the current culture, not info. A part that fails leaves
                    // dateTimeData at new DateTime() and adds nothing. A time-only part such as
                    // 12:30:00 parses with today's date, so it can supply both today's date and
                    // the time.
                    System.DateTime.TryParse(parts[n], out dateTimeData);
                    System.DateTime defaultDate = new System.DateTime();
                    if (defaultDate.Date.ToShortDateString() != dateTimeData.Date.ToShortDateString())
                    {
                        if (!bNoDayAdd)
                        {
                            joined += dateTimeData.ToShortDateString() + " ";
                            bNoDayAdd = true;
                        }
                    }
                    if (defaultDate.TimeOfDay != dateTimeData.TimeOfDay)
                    {
                        if (!bNoMinAdd)
                        {
                            joined += dateTimeData.TimeOfDay.ToString();
                            bNoMinAdd = true;
                        }
                    }
                }
                // joined holds the short date, a space and the time, both in current-culture
                // formats, so this last TryParse reads them back in the same culture.
                System.DateTime.TryParse(joined, out dt);
            }
            return dt;
        }
        /// <summary>
        /// Brings lstVideoDevice in line with the video capture devices present now, adding new
        /// ones and dropping those that are gone, without changing which camera any function has
        /// chosen.
        /// </summary>
        public static void CameraUpdate()
        {
            // Before the device list changes, the Moniker of each video or picture function is
            // recorded with its controller and function indexes, read through a FuncClass_Photo
            // cast for both types. The last loop writes these values back.
            List<No2Data> CameraPathList = new List<No2Data>();
            //カメラ文字列取得
            for (int CtNo = 0; CtNo < MotoData.m_CommonData.lstCtrlData.Count; CtNo++)
            {
                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData.Count; n++)
                {
                    if (MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData[n].FunctionType == Common.EM_FUNCTION_VIDEO
                        || MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData[n].FunctionType == Common.EM_FUNCTION_PICTURE)
                    {
                        CameraPathList.Add(new No2Data()
                        {
                            No1 = CtNo,
                            No2 = n,
                            Data = ((FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData[n]).Moniker,
                        });
                    }
                    
                }
            }


            //取得したリスト
            var nowList = new List<string>();
            foreach (string key in MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Keys)
            {
                nowList.Add(MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].MonikerString);
            }
            //更新リスト
            var filterInfoCollection = new FilterInfoCollection(FilterCategory.VideoInputDevice);
            var foundList = new List<string>();
            // foundList holds the current monikers in the same order as filterInfoCollection, so
            // index i names the same device in both.
            for (int i = 0; i < filterInfoCollection.Count; ++i)
            {
                foundList.Add(filterInfoCollection[i].MonikerString );
            }

            //Add
            for (int i = 0; i < filterInfoCollection.Count; ++i)
            {
                // A device whose moniker is not yet present gets an entry keyed by that moniker,
                // titled with the device name and given its own VideoCamera_Window. An empty
                // moniker is never added.
                if (!nowList.Contains(foundList[i]))
                {
                    if (filterInfoCollection[i].MonikerString != "")
                    {
                        VideoCameraDispClass data = new VideoCameraDispClass();
                        data.Title = filterInfoCollection[i].Name;
                        data.MonikerString = filterInfoCollection[i].MonikerString;
                        data.VideoWindow = new VideoCamera_Window();
                        MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Add(filterInfoCollection[i].MonikerString, data);
                    }
                }
            }


            // Adds the monikers just added, so the removal pass sees every key. They are all in
            // foundList and stay.
            foreach (string key in MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Keys)
            {
                if (!nowList.Contains(MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].MonikerString))
                {
                    nowList.Add(MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].MonikerString);       //まだ追加していないものはすべてリストに追加
                }
            }

            //Remove
            var goneList = new List<string>();
            // Entries whose moniker is no longer among the devices are collected first and removed
            // afterwards. Removing by these strings relies on each key equaling its entry's
            // MonikerString, which holds for entries added above.
            for (int i = 0; i < nowList.Count; ++i)
            {
                if (!foundList.Contains(nowList[i]))
                {
                    goneList.Add(nowList[i]);
                }
            }
            for (int i = 0; i < goneList.Count; ++i)
            {
                MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Remove(goneList[i]);
            }

            // ListUpdate runs after both the add and the remove pass, so it sees the final set of
            // devices.
            MotoData.m_CommonData.VideoCameraData.ListUpdate();

            // The recorded monikers are put back at the same indexes, so after the refresh every
            // function holds the moniker it held before, including one whose camera is now gone.
            // The indexes stay valid because this method adds and removes no functions.
            for (int i = 0; i < CameraPathList.Count; ++i)
            {
                FuncClass_Photo dataCorrection = (FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[CameraPathList[i].No1].FunctionData[CameraPathList[i].No2];
                dataCorrection.Moniker = CameraPathList[i].Data;
            }
        }
        /// <summary>
        /// Does for wave-in devices what CameraUpdate does for cameras. Entries are keyed by the
        /// device's ProductGuid string, and MikeGuid is restored on video functions only.
        /// </summary>
        public static void MikeUpdate()
        {
            List<No2Data> CameraPathList = new List<No2Data>();
            //カメラ文字列取得
            for (int CtNo = 0; CtNo < MotoData.m_CommonData.lstCtrlData.Count; CtNo++)
            {
                for (int n = 0; n < MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData.Count; n++)
                {
                    if (MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData[n].FunctionType == Common.EM_FUNCTION_VIDEO)
                    {
                        CameraPathList.Add(new No2Data()
                        {
                            No1 = CtNo,
                            No2 = n,
                            Data = ((FuncClass_Video)MotoData.m_CommonData.lstCtrlData[CtNo].FunctionData[n]).MikeGuid,
                        });
                    }
                }
            }


            //取得したリスト
            var nowList = new List<string>();
            foreach (string key in MotoData.m_CommonData.VideoCameraData.listMikeDevice.Keys)
            {
                nowList.Add(MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Guid);
            }
            //更新リスト
            var foundList = new List<string>();
            // Wave-in device numbers run from 0 to DeviceCount − 1, and foundList[i] matches
            // device i.
            for (int i = 0; i < WaveIn.DeviceCount; ++i)
            {
                foundList.Add(WaveIn.GetCapabilities(i).ProductGuid.ToString());
            }

            //Add
            for (int i = 0; i < WaveIn.DeviceCount; ++i)
            {
                if (!nowList.Contains(foundList[i]))
                {
                    if (WaveIn.GetCapabilities(i).ProductGuid.ToString()!= "")
                    {
                        WaveDeviceClass data = new WaveDeviceClass();
                        data.Name = WaveIn.GetCapabilities(i).ProductName;
                        data.Guid = WaveIn.GetCapabilities(i).ProductGuid.ToString();
                        // The dictionary key and data.Guid are the same string, which lets the
                        // removal pass below remove entries by Guid.
                        MotoData.m_CommonData.VideoCameraData.listMikeDevice.Add(data.Guid, data);
                    }
                }
            }


            foreach (string key in MotoData.m_CommonData.VideoCameraData.listMikeDevice.Keys)
            {
                if (!nowList.Contains(MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Guid))
                {
                    nowList.Add(MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Guid);       //まだ追加していないものはすべてリストに追加
                }
            }

            //Remove
            var goneList = new List<string>();
            for (int i = 0; i < nowList.Count; ++i)
            {
                if (!foundList.Contains(nowList[i]))
                {
                    goneList.Add(nowList[i]);
                }
            }
            for (int i = 0; i < goneList.Count; ++i)
            {
                MotoData.m_CommonData.VideoCameraData.listMikeDevice.Remove(goneList[i]);
            }

            MotoData.m_CommonData.VideoCameraData.ListUpdate_Mike();

            for (int i = 0; i < CameraPathList.Count; ++i)
            {
                FuncClass_Video dataCorrection = (FuncClass_Video)MotoData.m_CommonData.lstCtrlData[CameraPathList[i].No1].FunctionData[CameraPathList[i].No2];
                dataCorrection.MikeGuid = CameraPathList[i].Data;
            }
        }
        /// <summary>
        /// Shows an open-file dialog starting at the name in tmp and returns the chosen path, or an
        /// empty string on cancel. extension picks the filter and default extension for csv, ppt,
        /// xlsm or pdf; any other value shows the dialog with no filter set.
        /// </summary>
        public static string FileNameReadDialog(string tmp ,string extension)
        {
            string txt = "";
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = tmp;
            if (extension == "csv")
            {
                dlg.DefaultExt = "." + extension;//デフォルトの拡張子
                dlg.Filter = "CSV Files|*.csv";//表示するファイルの種類
            }
            else if (extension == "ppt")
            {
                dlg.DefaultExt = "." + extension;//デフォルトの拡張子
                dlg.Filter = "PPT Files (.ppt)|*.pptx";//表示するファイルの種類
            }
            else if (extension == "xlsm")
            {
                dlg.DefaultExt = "." + extension;//デフォルトの拡張子
                dlg.Filter = "xlsm Files (.xlsm)|*.xlsm";//表示するファイルの種類
            }
            else if (extension == "pdf")
            {
                dlg.DefaultExt = "." + extension;//デフォルトの拡張子
                dlg.Filter = "pdf Files (.pdf)|*.pdf";//表示するファイルの種類
            }
            //ダイアログボックスを表示する
            if (dlg.ShowDialog() == true)
            {
                txt = dlg.FileName;
            }
            return txt;
        }

        /// <summary>
        /// Save dialog for a CSV path. An empty tmp becomes a timestamp name in the format
        /// yyyyMMddhhmmss with .csv, where hh is the 12-hour clock. OverwritePrompt is off, so
        /// picking an existing file returns it without a warning. Returns an empty string on
        /// cancel.
        /// </summary>
        public static string FileNameSettingDialog(string tmp)//ファイル保存
        {
            string txt = "";
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = tmp;
            if (tmp == "")
            {
                dlg.FileName = System.DateTime.Now.ToString("yyyyMMddhhmmss") + ".csv";
            }
            dlg.DefaultExt = ".csv";//デフォルトの拡張子
            dlg.Filter = "CSV Files|*.csv";//表示するファイルの種類
            dlg.OverwritePrompt = false;
            //ダイアログボックスを表示する
            if (dlg.ShowDialog() == true)
            {
                txt = dlg.FileName;
            }
            return txt;
        }

        /// <summary>
        /// Folder picker from the Windows API Code Pack, starting at C:\. Returns the chosen folder
        /// on OK and an empty string otherwise; the using block disposes the dialog on both paths.
        /// </summary>
        public static string FolderSettingDialog(string tmp)//フォルダ保存
        {
            string txt = "";
            using (var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog()
            {
                Title = @App.GetWord("フォルダを選択してください"),
                InitialDirectory = "C:\\", // 開始フォルダ
                IsFolderPicker = true, // フォルダ選択ダイアログにするときは true
            })
            {
                // CommonOpenFileDialogResultクラスで結果を受け取る
                if (dialog.ShowDialog() != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
                {
                    return txt;
                }
                txt = dialog.FileName;
            }
            return txt;
        }
        //----------- Network関連 ----------//
        public bool ConnectOnce(string ip, int port)
        {
            // Checks whether ip:port accepts a TCP connection within about 100 ms, then closes it
            // at once and keeps no connection. Before the check, NetworkReset closes every
            // controller's TcpClient and NetworkStream, so calling this drops every open link to
            // every controller.
            bool connectRetv = false;
            NetworkReset();
            Thread.Sleep(1);
            // A host that does not answer ping within 100 ms counts as unreachable, and no TCP
            // attempt is made.
            if (PingSimple(ip, 100))//どちらにしても接続できるものだけ入れている
            {
                TcpClient TmpTcpClient = null;
                try
                {
                    TmpTcpClient = new TcpClient();
                    // Wait(100) returns false when the connect is still pending after 100 ms. A
                    // refused or failed connect instead makes Wait throw an AggregateException;
                    // the catch below handles it and the result stays false.
                    if (!TmpTcpClient.ConnectAsync(ip, port).Wait(100))
                    {
                        connectRetv = false;
                    }
                    else
                    {
                        connectRetv = true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // The probe client is closed whether or not the connect succeeded.
                    if (TmpTcpClient != null)
                    {
                        TmpTcpClient.Close();
                        TmpTcpClient = null;
                    }
                }
            }
            return connectRetv;
        }
        /// <summary>
        /// Sends one ICMP echo with a timeout of nWaitTime milliseconds and returns true only for a
        /// Success reply. Exceptions, such as one for an unparsable host name, are logged and give
        /// false.
        /// </summary>
        public static bool PingSimple(string ip, int nWaitTime)
        {
            bool bConnect = false;
            try
            {
                System.Net.NetworkInformation.Ping ping = new Ping();
                PingReply pr = ping.Send(ip, nWaitTime);//timeout ms
                if (pr.Status != IPStatus.Success)
                {
                    bConnect = false;
                }
                else
                {
                    bConnect = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return bConnect;
        }
        /// <summary>
        /// Accepts a string that splits on hyphens into exactly six parts, and rejects "-". Only
        /// the number of parts is checked: 00-11-22-33-44-55 passes, and so does a-b-c-d-e-f. A
        /// null string throws NullReferenceException.
        /// </summary>
        public static bool MacOK(string txtMac)
        {
            bool retv = true;
            if (txtMac.Split('-').Length == 6)
            {
                //-が6つあるので
            }
            else
            {
                retv = false;
            }
            if (txtMac == "-")
            {
                retv = false;
            }
            return retv;
        }
        /// <summary>
        /// Returns the first three dotted parts of an IPv4 string, so a.b.c.d gives a.b.c. With
        /// fewer than four parts the result is an empty string.
        /// </summary>
        public static string IpToNetWork(string ip)
        {
            string strRetv = "";
            try
            {
                string[] strs = ip.Split('.');

                if (strs.Count() > 3)
                {
                    strRetv = strs[0] + "." + strs[1] + "." + strs[2];
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return strRetv;
        }
        /// <summary>
        /// Sends an ARP request to each host 1 to 254 under the three-part prefix ip, as returned
        /// by IpToNetWork. Retv is overwritten on every reply, so the result is the MAC of the
        /// highest-numbered host that answered, written as six lowercase hex pairs joined by
        /// hyphens, or an empty string if none answered. Each SendARP call blocks until a reply or
        /// a timeout, and up to 254 calls run one after another.
        /// </summary>
        public static string ArpCommand(string ip)
        {
            string Retv = "";

            for (int n = 1; n < 255; n++)
            {
                string ipStr = ip + "." + n.ToString();

                var dip = IPAddress.Parse(ipStr);
                // GetAddressBytes yields the bytes in network order, and BitConverter reads them
                // in the machine's byte order. On little-endian Windows this reproduces the
                // in-memory layout SendARP expects for an IPv4 address.
                int intAddr = BitConverter.ToInt32(dip.GetAddressBytes(), 0);

                byte[] macADDR = new byte[6];
                int intLen = macADDR.Length;
                int ret = SendARP(intAddr, 0, macADDR, ref intLen);

                // A non-zero return is an error code. It is written to the console and leaves Retv
                // as it was.
                if (ret == 0)
                {
                    Retv = String.Format("{0:x2}-{1:x2}-{2:x2}-{3:x2}-{4:x2}-{5:x2}",
                        macADDR[0], macADDR[1], macADDR[2], macADDR[3], macADDR[4], macADDR[5]);
                }
                else
                {
                    Console.WriteLine(ret.ToString()); // error returned
                }
            }
            return Retv;
        }
        public static string MacSend(int nTcpIdx, NetworkStream ns, int ConnectFlg, bool bHyphen)
        {
            string retval = SendData(ns, "@R16" + "\r" + "\n", ConnectFlg, nTcpIdx);
            if (retval != "")
            {
                retval = retval.Substring(4, 12);

                if (bHyphen)
                {
                    // macAdress
                    StringBuilder builder = new StringBuilder(retval.Length + 5);

                    for (int i = 0; i < retval.Length; i++)
                    {
                        builder.Append(retval[i]);
                        // i % 2 > 0 holds at the odd positions 1, 3, 5 and so on, the second
                        // character of each pair. The last position, 11, gets no hyphen.
                        if ((i % 2 > 0) && (i != retval.Length - 1))
                        {
                            builder.Append("-");
                        }
                    }
                    retval = builder.ToString();
                }
            }
            return retval;
        }
        public static bool MacSendOnly(int nTcpIdx, NetworkStream ns, int ConnectFlg, bool bHyphen)
        {
            bool bSend = Common.ConnectionStatusClass.SendData_SendOnly(ns, "@R16" + "\r" + "\n", nTcpIdx);
            if (bSend)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Sends one ASCII command and returns the reply with its trailing LF and CR removed.
        /// Returns "" when _Connect is 0 or the stream is null. An empty reply (a closed link, or a
        /// reply made only of a line ending) is read again, up to five reads in all; after the
        /// fifth, or after an exception while reading, _Connect becomes 0 and "" is returned. An
        /// exception while writing ends the loop too. _Connect is a local copy, so nothing
        /// here changes the caller's connection flag.
        /// </summary>
        public static string SendData(NetworkStream p_ns,
                                       string p_strSendTxt, int _Connect, int nContNo)
        {
            string strRetv = "";
            if (p_ns == null)
            {
                return strRetv;
            }

            // Locking on the stream keeps two threads from interleaving a command and its reply on
            // the same connection. Every exchange made through this method holds the lock from the
            // write to the last read.
            lock (p_ns)//リプライが長時間帰ってこない場合、アプリケーションが落ちるため、別の処理をここでなぜか挟むとおちない
            {
                // The command is written once per call: after the first pass, either a reply or a
                // _Connect of 0 ends this loop.
                do
                {
                    try
                    {
                        Byte[] Send_Data;
                        int SendDatacnt;

                        // ASCII encoding turns any character outside 0 to 127 into ?, so commands
                        // must be plain ASCII.
                        System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                        Send_Data = encoding.GetBytes(p_strSendTxt);
                        SendDatacnt = System.Convert.ToInt32(Send_Data.Length);

                        //接続が回復のためここからしばらくの処理は上から1行ずつ入念に確認のこと Start
                        if (_Connect == 0)
                        {
                            break;
                        }
                        else if (p_ns == null)
                        {
                            break;
                        }
                        else
                        {
                            p_ns.Write(Send_Data, 0, SendDatacnt);
                            int ANum = 0;
                            do
                            {
                                try
                                {
                                    //バッファを用意
                                    System.IO.MemoryStream ms = new System.IO.MemoryStream();

                                    // Replies are read in chunks of up to 1536 bytes and gathered
                                    // in ms until a chunk ends with a line feed and no more data
                                    // is waiting. A read of 0 bytes, meaning the peer closed,
                                    // leaves the inner loop before its condition would index
                                    // resBytes[-1].
                                    byte[] resBytes = new byte[1536];
                                    int resSize = 0;
                                    do
                                    {
                                        if (p_ns == null)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            //データの一部を受信する
                                            resSize = p_ns.Read(resBytes, 0, resBytes.Length);

                                            //Readが0を返した時はクライアントが切断したと判断
                                            if (resSize == 0)
                                            {
                                                break;
                                            }
                                            //受信したデータを蓄積する
                                            ms.Write(resBytes, 0, resSize);

                                            if (_Connect == 0)
                                            {
                                                break;
                                            }
                                            else if (p_ns == null)
                                            {
                                                break;
                                            }
                                        }
                                        //まだ読み取れるデータがあるか、データの最後が\nでない時は、
                                        //受信を続ける
                                    } while (p_ns.DataAvailable || resBytes[resSize - 1] != '\n');
                                    // The text is decoded only when the last read returned data.
                                    // After a 0-byte read strRetv stays empty, and the pass counts
                                    // as one failed attempt.
                                    if (0 < resSize)
                                    {
                                        strRetv = encoding.GetString(ms.GetBuffer(), 0, (int)ms.Length);
                                        ms.Close();
                                        //文字列の最後の\nを削除する
                                        strRetv = strRetv.TrimEnd('\n');
                                        strRetv = strRetv.TrimEnd('\r');
                                    }
                                }
                                catch (System.IO.IOException ex)
                                {
                                    Console.WriteLine(ex.Message);
                                    break;
                                }
                                catch (System.ObjectDisposedException ex)
                                {
                                    Console.WriteLine("SendData() " + ex.Message);
                                    break;
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                    break;
                                }
                                ANum++;
                            } while (strRetv == "" && ANum < 5);

                            //最後の状態をチェック
                            if (strRetv == "")
                            {
                                _Connect = 0;
                            }
                        }
                    }
                    catch (System.IO.IOException ex)
                    {
                        Console.WriteLine(ex.Message);
                        break;
                    }
                    catch (System.ObjectDisposedException ex)
                    {
                        Console.WriteLine("SendData() " + ex.Message);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        break;
                    }

                    // A reply or a zero _Connect ends the exchange here, and the lock is released
                    // on return.
                    if (_Connect == 0)
                    {
                        break;
                    }

                } while (strRetv == "");
            }
            return strRetv;
        }
        public static bool RV(NetworkStream ns, int nContNo, out int nErrorNo)
        {
            bool bRet = false;
            nErrorNo = -1;
            Thread.Sleep(5);
            string retval = SendData(ns, "@R19" + "\r" + "\n", MotoData.m_CommonData.lstCtrlData[nContNo].Connection, nContNo);
            if (retval != "")
            {
                if (retval.StartsWith("@R19"))        //ファイル名がソフト名とバージョンになっている
                {
                    // The version is up to 40 characters from index 14, with trailing spaces
                    // removed. A reply shorter than 14 characters throws
                    // ArgumentOutOfRangeException to the caller.
                    MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = retval.Substring(14, Math.Min(40, retval.Length - 14)).TrimEnd(' ');
                    bRet = true;
                }
            }
            else
            {
                MotoData.m_CommonData.lstCtrlData[nContNo].CtVersion = "-";
                MotoData.m_CommonData.lstCtrlData[nContNo].Connection = 0;
            }
            return bRet;
        }

        /// <summary>
        /// Closes and drops every controller's TcpClient and NetworkStream, leaving both properties
        /// null. SendData then returns an empty string for those controllers until a new stream is
        /// assigned.
        /// </summary>
        public static void NetworkReset()
        {
            for (int CtNo = 0; CtNo < MotoData.m_CommonData.lstCtrlData.Count; CtNo++)
            {
                var tempTcClient = MotoData.m_CommonData.lstCtrlData[CtNo].TcpClient_data;
                if (tempTcClient != null)
                {
                    tempTcClient.Close();
                    tempTcClient = null;
                }
                if (MotoData.m_CommonData.lstCtrlData[CtNo].TcpClient_data != null)
                {
                    MotoData.m_CommonData.lstCtrlData[CtNo].TcpClient_data.Close();
                    MotoData.m_CommonData.lstCtrlData[CtNo].TcpClient_data = null;
                }

                var tempNsClient = MotoData.m_CommonData.lstCtrlData[CtNo].NetworkStream_data;
                if (tempNsClient != null)
                {
                    tempNsClient.Close();
                    tempNsClient = null;
                }
                if (MotoData.m_CommonData.lstCtrlData[CtNo].NetworkStream_data != null)
                {
                    MotoData.m_CommonData.lstCtrlData[CtNo].NetworkStream_data.Close();
                    MotoData.m_CommonData.lstCtrlData[CtNo].NetworkStream_data = null;
                }
            }
        }
        /// <summary>
        /// Calls UpdateMemo on every function, then on the extra condition data that alarm, exe and
        /// barcode functions carry. ReadFile runs it after the comment section, once all memos are
        /// in place.
        /// </summary>
        public static void UpdateMemo()
        {
            for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
            {
                for (int nData = 0; nData < MotoData.m_CommonData.lstCtrlData[n].FunctionData.Count; nData++)
                {
                    MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData].UpdateMemo();
                    if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData].FunctionType == Common.EM_FUNCTION_ALARM)
                    {
                        ((FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).CloseCond.DropDownItemParamData.UpdateMemo();
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData].FunctionType == Common.EM_FUNCTION_EXE)
                    {
                        ((FuncClass_Exe)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).CloseCond.DropDownItemParamData.UpdateMemo();
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData].FunctionType == Common.EM_FUNCTION_BARCODE)
                    {
                        ((FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[n].FunctionData[nData]).ScanAlert.UpdateMemo();
                    }
                }
            }
        }
        /// <summary>
        /// Makes ExcelFiles list exactly the usable .xlsm files under SYSTEM_PATH plus EXCEL_FILE,
        /// subfolders included. When the folder is new, or holds no files at all, the default
        /// workbook beside the executable is copied in as EXCEL_DEFAULT followed by 1.xlsm. Any
        /// exception, such as one for a missing default workbook, is written to the console and the
        /// list stays as far as it got.
        /// </summary>
        public static void ExcelFileUpdate()
        {
            try
            {
                if (!Directory.Exists(Common.SYSTEM_PATH + "\\" + Common.EXCEL_FILE))
                {
                    Directory.CreateDirectory(Common.SYSTEM_PATH + "\\" + Common.EXCEL_FILE);
                    { 
                        File.Copy(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Common.EXCEL_DEFAULTFILE_NAME, 
                            Common.SYSTEM_PATH + "\\" + Common.EXCEL_FILE + "\\" + Common.EXCEL_DEFAULT + "1.xlsm"); ;
                    }
                }
                string[] files = Directory.GetFiles(Common.SYSTEM_PATH + "\\" + Common.EXCEL_FILE, "*", SearchOption.AllDirectories);
                if (files.Count<string>() == 0)
                {
                    {
                        File.Copy(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\" + Common.EXCEL_DEFAULTFILE_NAME, 
                            Common.SYSTEM_PATH + "\\" + Common.EXCEL_FILE + "\\" + Common.EXCEL_DEFAULT + "1.xlsm"); ;
                    }
                }
                //新規追加
                for (int nFile = 0; nFile < files.Count(); nFile++)
                {
                    // A file counts when its name does not start with ~$, the prefix of the lock
                    // files left beside open workbooks, and its extension ends in xlsm.
                    if (Path.GetFileNameWithoutExtension(files[nFile]).StartsWith("~$") == false && Path.GetExtension(files[nFile]).EndsWith("xlsm"))
                    {

                        bool AddFile = false;   //新規ファイルかどうか
                        // Files are matched by name alone, so two files with the same name in
                        // different subfolders give one entry, holding the path of the first one
                        // found.
                        for (int nExcelFiles = 0; nExcelFiles < MotoData.m_CommonData.ExcelFiles.Count(); nExcelFiles++)
                        {
                            if (Path.GetFileName(files[nFile]) == MotoData.m_CommonData.ExcelFiles[nExcelFiles].FileName)
                            {
                                AddFile = true;
                                break;
                            }
                        }
                        if (AddFile == false)//かぶっているものがなかった！
                        {
                            ExcelFileNamelass data = new ExcelFileNamelass()
                            {
                                FilePath = files[nFile],
                                FileName = Path.GetFileName(files[nFile]),
                            };
                            MotoData.m_CommonData.ExcelFiles.Add(data);
                        }
                    }
                }

                // Names to drop are gathered first and removed in a second pass, so no RemoveAt
                // shifts the list while it is being scanned.
                List<string> deleteFile = new List<string>();

                //削除のための確認
                for (int nExcelFiles = 0; nExcelFiles < MotoData.m_CommonData.ExcelFiles.Count(); nExcelFiles++)
                {
                    bool DeleteFile = false;
                    for (int nFile = 0; nFile < files.Count(); nFile++)
                    {
                        if (Path.GetFileNameWithoutExtension(files[nFile]).StartsWith("~$") == false && Path.GetExtension(files[nFile]).EndsWith("xlsm"))
                        {
                            if (Path.GetFileName(files[nFile]) == MotoData.m_CommonData.ExcelFiles[nExcelFiles].FileName)
                            {
                                DeleteFile = true;
                                break;
                            }
                        }
                    }
                    if (DeleteFile == false)
                    {
                        deleteFile.Add(MotoData.m_CommonData.ExcelFiles[nExcelFiles].FileName);
                    }
                }
                //削除
                for (int nFile = 0; nFile < deleteFile.Count(); nFile++)
                {
                    for (int nExcelFiles = 0; nExcelFiles < MotoData.m_CommonData.ExcelFiles.Count(); nExcelFiles++)
                    {
                        if (deleteFile[nFile] == MotoData.m_CommonData.ExcelFiles[nExcelFiles].FileName)
                        {
                            MotoData.m_CommonData.ExcelFiles.RemoveAt(nExcelFiles);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// Returns the index of the controller holding the function with this Guid, or -1. The
        /// break leaves only the inner loop, so if the Guid appeared under several controllers the
        /// last of them would be returned.
        /// </summary>
        public static int FunctionToCt(Guid Guid)
        {
            int retv = -1;
            for (int nCtrl = 0; nCtrl < MotoData.m_CommonData.lstCtrlData.Count; nCtrl++)
            {
                for (int nFunction = 0; nFunction < MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData.Count; nFunction++)
                {
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunction].FunctionGuid == Guid)
                    {
                        retv = nCtrl;
                        break;
                    }
                }
            }
            return retv;
        }
        /// <summary>
        /// A failed TryParse returns 0, so "12" gives 12, while "1.5", an empty string or null give
        /// 0.
        /// </summary>
        public static int StringToInt(string str)
        {
            int temp = 0;
            if (int.TryParse(str, out temp))
                return temp;
            else
                return 0;
        }
        /// <summary>
        /// Loads a project file written by SaveFile and replaces the current project with it.
        /// Sections are recognized by their header lines; each section then takes the exact number
        /// of lines and tab-separated fields SaveFile wrote, and every other line is skipped.
        /// Returns true only if a [Machine Num] section was parsed. Any exception shows its message
        /// in a box and returns false, and whatever was loaded before it is kept.
        /// </summary>
        public static bool ReadFile(string strFileName)
        {
            bool retv = false;
            System.IO.StreamReader sr = null;
            System.IO.StringReader strReader = null;
            string strVersion = "";

            // Set before anything is read, so that for the whole load no view is on a controller
            // index.
            MotoData.m_CommonData.TabDisplayData.DisplayNo = -1;
            try
            {
                string text = "";
                strVersion = "";
                // ja-JP is used only for clock dates, the same culture SaveFile formats them with.
                // Every other number goes through Convert with the current culture, which is also
                // what SaveFile's ToString uses.
                System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("ja-JP");

                //------ ファイル読み込み ------//
                sr = new System.IO.StreamReader(strFileName);
                // The whole file is read into memory and the reader closed before any state is
                // touched, so a file that cannot be opened leaves the current project intact.
                text = sr.ReadToEnd();
                strReader = new StringReader(text);
                if (sr != null)
                {
                    sr.Close();
                }
                // From here on the current project is gone: ClearAll closes windows and removes
                // every controller before the first section is parsed.
                new NewCommander().ClearAll();
                // Peek returns -1 at the end of the text. Lines that match no header, including
                // blank separators and the [VideoMonitor Parameter] section, are read and skipped.
                while (strReader.Peek() > -1)
                {
                    text = strReader.ReadLine();
                    if (text == "[Version]")
                    {
                        text = strReader.ReadLine();
                        strVersion = text;
                        continue;
                    }
                    else if (text == "[Option]")
                    {
                        // The [Option] line is read so the reader stays on the right line, and its
                        // values are not applied.
                        text = strReader.ReadLine();
                        string[] strREADOPT = text.Split('\t');
                        int nOption = 0;
                        int.TryParse(strREADOPT[0], out nOption);
                        //無効
                        continue;
                    }
                    else if (text == "[TIMEOUT]")
                    {
                        // Two lines follow, Timeout then Delay. A line that is not an integer
                        // leaves that setting unchanged.
                        text = strReader.ReadLine();
                        int nValue = 1000;
                        if (int.TryParse(text, out nValue))
                        {
                            MotoData.m_CommonData.TimeoutData.Timeout = nValue;
                        }
                        text = strReader.ReadLine();
                        if (int.TryParse(text, out nValue))
                        {
                            MotoData.m_CommonData.TimeoutData.Delay = nValue;
                        }
                        continue;
                    }
                    //---- 生成ファイル設定 ----//
                    else if (text == "[Log Parameter]")
                    {
                        // A row count follows the header, then one row per file setting with No,
                        // Name, FolderPath, FileName and UpdateTiming. Row n goes into
                        // FileGenerateData[n] through DataIn, whatever its No says.
                        text = strReader.ReadLine();
                        int files = 0;
                        int.TryParse(text, out files);
                        for (int n = 0; n < files; n++)
                        {
                            text = strReader.ReadLine();
                            string[] strNAME = text.Split('\t');
                            FileGenerateClass data = new FileGenerateClass();
                            data.No = Convert.ToInt32(strNAME[0]);
                            data.Name = strNAME[1];
                            data.FolderPath = strNAME[2];
                            data.FileName = strNAME[3];
                            data.UpdateTiming = Convert.ToInt32(strNAME[4]);
                            MotoData.m_CommonData.FileGenerateData[n].DataIn(data);
                        }
                    }
                    //---- 文字列定型文 ----//
                    else if (text == "[Fix Text]")
                    {
                        // First line: the window's open flag, then Left, Top, Width and Height.
                        // The location is loaded before the flag is tested, so the window opens at
                        // the saved place.
                        text = strReader.ReadLine();
                        string[] tmp = text.Split('\t');
                        MotoData.m_CommonData.FixTxtLocation.Left = System.Convert.ToDouble(tmp[1]);
                        MotoData.m_CommonData.FixTxtLocation.Top = System.Convert.ToDouble(tmp[2]);
                        MotoData.m_CommonData.FixTxtLocation.Width = System.Convert.ToDouble(tmp[3]);
                        MotoData.m_CommonData.FixTxtLocation.Height = System.Convert.ToDouble(tmp[4]);
                        if (System.Convert.ToInt32(tmp[0]) == 1)
                        {
                            MotoData.m_CommonData.CommandFixTextDisp.Execute(null);
                        }

                        int nRow = 0;
                        int nColumn = 0;
                        
                        // Row and column counts follow; SaveFile writes 16 and 3.
                        text = strReader.ReadLine();
                        int.TryParse(text, out nRow);
                        text = strReader.ReadLine();
                        int.TryParse(text, out nColumn);

                        // Every row and item in the file is read, even beyond 16 rows or 3 items,
                        // so the reader ends on the line after this section. Only the first 16
                        // rows and 3 items are used.
                        var allData = new FixTextDataListClass[nRow];
                        for (int n = 0; n < nRow; n++)
                        {
                            allData[n] = new FixTextDataListClass();
                            //name
                            text = strReader.ReadLine();
                            allData[n].Title = text;
                            //item
                            var itemMOJI = new ObservableCollection<FixTextItemClass>();
                            for (int i = 0; i < nColumn; i++)
                            {
                                text = strReader.ReadLine();
                                // Item fields: 0 Item, 1 Content, 2 left empty by SaveFile, 3
                                // Guid, 4 FunctionComment, 5 to 8 the CtrlMiOID, CtrlId, Category
                                // and SignalId numbers, 9 the parameter Guid string and 10 CtGuid.
                                // Field 10 is optional, and a bad value there is only logged; a
                                // bad Guid in field 3 aborts the whole load.
                                string[] cols = text.Split('\t');
                                
                                itemMOJI.Add(new FixTextItemClass());
                                itemMOJI[i].Item = Convert.ToInt32(cols[0]);
                                itemMOJI[i].Content = cols[1];

                                itemMOJI[i].Guid = Guid.Parse(cols[3]);
                                itemMOJI[i].FunctionComment = cols[4];

                                itemMOJI[i].Data.DropDownItemParamData.CtrlMiOID = Convert.ToInt32(cols[5]);
                                itemMOJI[i].Data.DropDownItemParamData.CtrlId = Convert.ToInt32(cols[6]);
                                itemMOJI[i].Data.DropDownItemParamData.Category = Convert.ToInt32(cols[7]);
                                itemMOJI[i].Data.DropDownItemParamData.SignalId = Convert.ToInt32(cols[8]);
                                itemMOJI[i].Data.DropDownItemParamData.Guid = cols[9];
                                try
                                {
                                    if (cols.Count() > 10)
                                    {
                                        itemMOJI[i].CtGuid = Guid.Parse(cols[10]);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                }
                                // The parsed item is copied into the new row only where that row
                                // already has an item at position i.
                                if (allData[n].AllData.Count > i)
                                {
                                    allData[n].AllData[i].DataIn(itemMOJI[i]);
                                }
                            }
                        }
                        // Copying is capped at the 16 rows and 3 items FixTextDataList holds, so a
                        // file with 20 rows copies rows 0 to 15.
                        int nAllSize = nRow <= 16 ? nRow : 16;
                        int nItemSize = nColumn <= 3 ? nColumn : 3;
                        for (int i = 0; i < nAllSize; i++)
                        {
                            MotoData.m_CommonData.FixTextDataList[i].Title = allData[i].Title;
                            for (int j = 0; j < nItemSize; j++)
                            {
                                // The item object itself replaces the one in FixTextDataList; its
                                // values are not copied into the existing object.
                                MotoData.m_CommonData.FixTextDataList[i].AllData[j] = allData[i].AllData[j];
                            }
                        }
                    }
                    //---- 画像カメラ設定 ----//
                    else if (text == "[Picture Parameter]")
                    {
                        // A count, then No and Name per row, written into PhotoGenerateData by
                        // position. A count above 16 throws.
                        text = strReader.ReadLine();
                        int photos = 0;
                        int.TryParse(text, out photos);
                        for (int n = 0; n < photos; n++)
                        {
                            text = strReader.ReadLine();
                            string[] strNAME = text.Split('\t');
                            MotoData.m_CommonData.PhotoGenerateData[n].No = Convert.ToInt32(strNAME[0]);
                            MotoData.m_CommonData.PhotoGenerateData[n].Name = strNAME[1];
                        }
                    }

                    //--------------------------//
                    //---- 各コントローラ設定 ----//
                    //--------------------------//
                    else if (text == "[Machine Num]")
                    {
                        text = strReader.ReadLine();

                        // int.Parse, unlike the TryParse calls elsewhere, throws on anything that
                        // is not a number and ends the load with a message.
                        int nCt = int.Parse(text);
                        for (int nCts = 0; nCts < nCt; nCts++)
                        {
                            text = strReader.ReadLine();
                            string[] str = text.Split('\t');
                            // The end marker stops the loop early if the count promised more
                            // controllers than the file holds.
                            if (str.Count() > 0 && str[0] == "[Machine Data End]")
                            {
                                break;
                            }
                            ControllerDataClass ctrl = new ControllerDataClass();

                            // Controller fields: 0 CtrlNo, 1 GUID, 2 CtrlType, 3 CtrlName, 4 IP, 5
                            // port, 6 MAC, 7 version, 8 monitor column count, 9 monitor open flag,
                            // 10 to 13 monitor Left, Top, Width and Height, 14 the number of
                            // function lines that follow.
                            ctrl.CtrlNo = Convert.ToInt32(str[0]);
                            ctrl.GUID = Guid.Parse(str[1]);
                            ctrl.CtrlType = (ControllerDataClass.CtrlTypeNo)Convert.ToInt32(str[2]);
                            ctrl.CtrlName = str[3];
                            ctrl.CtrlIPAdress = str[4];
                            ctrl.CtrlPort = Convert.ToInt32(str[5]);
                            ctrl.CtrlMacAdress = str[6];
                            ctrl.CtVersion = str[7];
                            ctrl.AllMonitorCol = Convert.ToInt32(str[8]);
                            bool bMonitorWin = false;
                            FuncWinLocationiClass loc = new FuncWinLocationiClass();
                            loc.Left = Convert.ToDouble(str[10]);
                            loc.Top = Convert.ToDouble(str[11]);
                            loc.Width = Convert.ToDouble(str[12]);
                            loc.Height = Convert.ToDouble(str[13]);
                            ctrl.LocData = loc;
                            if (Convert.ToInt32(str[9]) == 1)
                            {
                                bMonitorWin = true;
                            }

                            int nFuncCnt = Convert.ToInt32(str[14]);
                            // Indexes of the functions whose window flag is 1. Their windows are
                            // opened only after the controller is in lstCtrlData.
                            List<int> LampMonitorWinFunctionList = new List<int>();
                            for (int nData = 0; nData < nFuncCnt; nData++)
                            {
                                FunctionClass data = new FunctionClass();
                                text = strReader.ReadLine();
                                string[] strData = text.Split('\t');
                                // Field 0 is the FunctionType that selects the layout below. In
                                // most layouts IO_ONOFFClass.ReadValue takes fields 1 to 6 and the
                                // type's own fields start at 7. As the indexes after each call
                                // show, ReadValue on CloseCond or ItemData also takes six fields,
                                // and FixTxtData.ReadValue takes two.
                                switch (Convert.ToInt32(strData[0]))
                                {
                                    case Common.EM_FUNCTION_LAMP:
                                        FuncClass_Lamp tmpLamp = new FuncClass_Lamp();
                                        // Lamp: 7 title, 8 and 9 the on and off lamp, 10 window
                                        // open flag, 11 to 14 window location.
                                        tmpLamp.IO_ONOFFClass.ReadValue(strData, 1);
                                        tmpLamp.Title = strData[7];
                                        tmpLamp.OnLump = Convert.ToInt32(strData[8]);
                                        tmpLamp.OffLump = Convert.ToInt32(strData[9]);

                                        tmpLamp.WinLocation.Left = Convert.ToDouble(strData[11]);
                                        tmpLamp.WinLocation.Top = Convert.ToDouble(strData[12]);
                                        tmpLamp.WinLocation.Width = Convert.ToDouble(strData[13]);
                                        tmpLamp.WinLocation.Height = Convert.ToDouble(strData[14]);
                                        if (Convert.ToInt32(strData[10]) == 1)
                                        {
                                            LampMonitorWinFunctionList.Add(nData);
                                        }
                                        data = tmpLamp;
                                        break;

                                    case Common.EM_FUNCTION_MAIL:
                                        // Mail: 7 to 14 SMTP type, server name, port, Code, from,
                                        // user, password and auth flag, 15 To, 16 subject, 17 the
                                        // escaped body, 18 to 20 log item settings, 21 SafieEna,
                                        // 22 CameraID, 23 ConnectErrEna, 24 MaxAttachByte, 25
                                        // attachment count.
                                        FuncClass_Mail data_Mail = new FuncClass_Mail();
                                        data_Mail.IO_ONOFFClass.ReadValue(strData, 1);

                                        //SMTP初期化
                                        data_Mail.SMTPData.Type = Convert.ToInt32(strData[7]);
                                        data_Mail.SMTPData.SMTP_Name = strData[8];
                                        data_Mail.SMTPData.Port = strData[9];
                                        data_Mail.SMTPData.Code = System.Convert.ToInt32(strData[10]);
                                        data_Mail.SMTPData.From = strData[11];
                                        data_Mail.SMTPData.User = strData[12];
                                        data_Mail.SMTPData.Password = strData[13];
                                        data_Mail.SMTPData.Auth = Convert.ToBoolean(Convert.ToInt32(strData[14]));
                                        data_Mail.To = strData[15];
                                        data_Mail.Contents.Subect = strData[16];
                                        string strDataCheck = strData[17];

                                        // SaveFile writes a CR as backslash-r and an LF as
                                        // backslash-n, and it doubles a backslash. Read from the
                                        // left, backslash-r comes back as CR, backslash-n as LF and
                                        // a doubled backslash as one, so a body such as a file path
                                        // reads back as it was saved.
                                        StringBuilder strBody = new StringBuilder();
                                        for (int i = 0; i < strDataCheck.Length; i++)
                                        {
                                            if (strDataCheck[i] == '\\' && i + 1 < strDataCheck.Length)
                                            {
                                                i++;
                                                strBody.Append(strDataCheck[i] == 'r' ? '\r' : strDataCheck[i] == 'n' ? '\n' : strDataCheck[i]);
                                            }
                                            else
                                            {
                                                strBody.Append(strDataCheck[i]);
                                            }
                                        }
                                        strDataCheck = strBody.ToString();

                                        data_Mail.Contents.Body = strDataCheck;
                                        data_Mail.Contents.LogItem.Header = Convert.ToBoolean(Convert.ToInt32(strData[18]));
                                        data_Mail.Contents.LogItem.LogItem = Convert.ToInt32(strData[19]);
                                        data_Mail.Contents.LogItem.LogItem_txt = Convert.ToInt32(strData[20]);
                                        data_Mail.Contents.SafieEna = Convert.ToBoolean(Convert.ToInt32(strData[21]));
                                        data_Mail.Contents.CameraID = strData[22];
                                        data_Mail.Contents.ConnectErrEna = Convert.ToBoolean(Convert.ToInt32(strData[23]));
                                        data_Mail.Contents.MaxAttachByte = Convert.ToDouble(strData[24]);

                                        // Each attachment takes four fields, Index, Type, No and
                                        // FilePath, from field 26 on. With two attachments they
                                        // fill 26 to 33, and nAttachNo ends at 34.
                                        int nAttachment = Convert.ToInt32(strData[25]);
                                        int nAttachNo = 26;
                                        for (int nAttachFile = 0; nAttachFile < nAttachment; nAttachFile++)
                                        {
                                            AttachmentClass atch = new AttachmentClass();
                                            atch.Index = Convert.ToInt32(strData[nAttachNo]);nAttachNo++;
                                            atch.Type = Convert.ToInt32(strData[nAttachNo]);nAttachNo++;
                                            atch.No = Convert.ToInt32(strData[nAttachNo]);nAttachNo++;
                                            atch.FilePath = strData[nAttachNo];nAttachNo++;
                                            data_Mail.Contents.Attachments.Add(atch);
                                        }
                                        // A line may stop after the attachments. If it goes on, a
                                        // count of log controllers follows, then seven fields for
                                        // each: CtNo and the six read by ItemData.ReadValue.
                                        if (strData.Count<string>() > nAttachNo)
                                        {
                                            int nLogItemControllerData = Convert.ToInt32(strData[nAttachNo]); nAttachNo++;
                                            for (int nFileLog = 0; nFileLog < nLogItemControllerData; nFileLog++)
                                            {
                                                LogItemControllerDataClass log = new LogItemControllerDataClass();
                                                log.CtNo = Convert.ToInt32(strData[nAttachNo++]);
                                                log.ItemData.ReadValue(strData, nAttachNo);
                                                nAttachNo += 6;
                                                data_Mail.Contents.LogItem.LogItem_ControllerData.Add(log);
                                            }
                                        }

                                        data = data_Mail;
                                        break;

                                    case Common.EM_FUNCTION_LOGOUT:
                                        FuncClass_LogOut data_FileOut = new FuncClass_LogOut();
                                        data_FileOut.IO_ONOFFClass.ReadValue(strData, 1);

                                        data_FileOut.LogItem.Header = Convert.ToBoolean(Convert.ToInt32(strData[7]));
                                        data_FileOut.LogItem.LogItem = Convert.ToInt32(strData[8]);
                                        data_FileOut.LogItem.LogItem_txt = Convert.ToInt32(strData[9]);
                                        data_FileOut.FilePath = strData[10];
                                        data_FileOut.FileNo = Convert.ToInt32(strData[11]);
                                        data_FileOut.FileIndex = Convert.ToInt32(strData[12]);

                                        // Fields 0 to 12 are fixed. A line that also carries log
                                        // controllers gives their count at 13, then seven fields
                                        // per entry, then End. With one entry: CtNo at 14, item
                                        // data at 15 to 20, End at 21.
                                        if (strData.Count<string>() > 13)
                                        {
                                            int nCtNoData = Convert.ToInt32(strData[13]);
                                            int nCtNoAdd = 14;
                                            for (int nFileLog = 0; nFileLog < nCtNoData; nFileLog++)
                                            {
                                                LogItemControllerDataClass log = new LogItemControllerDataClass();
                                                log.CtNo = Convert.ToInt32(strData[nCtNoAdd++]);
                                                log.ItemData.ReadValue(strData, nCtNoAdd++);
                                                data_FileOut.LogItem.LogItem_ControllerData.Add(log);
                                                nCtNoAdd += 5;
                                            }
                                            // Finding End only writes OK to the console; none of
                                            // the parsed values depend on it.
                                            if (strData[nCtNoAdd] == "End")
                                            {
                                                System.Console.WriteLine("OK");
                                            }
                                        }
                                        data = data_FileOut;
                                        break;

                                    case Common.EM_FUNCTION_ALARM:
                                        // Alarm: 7 title, 8 alarm number, 9 contents, 10 to 15
                                        // close condition, 16 font size, 17 close enable, 18
                                        // window open flag, 19 to 22 window location.
                                        FuncClass_Alarm alm = new FuncClass_Alarm();
                                        alm.IO_ONOFFClass.ReadValue(strData, 1);
                                        alm.Title = strData[7];
                                        alm.AlarmNo = Convert.ToInt32(strData[8]);
                                        alm.Contents = strData[9];
                                        alm.CloseCond.ReadValue(strData, 10);
                                        alm.FontSize = Convert.ToInt32(strData[16]);
                                        alm.CloseEna = Convert.ToInt32(strData[17]);

                                        alm.WinLocation.Left = Convert.ToDouble(strData[19]);
                                        alm.WinLocation.Top = Convert.ToDouble(strData[20]);
                                        alm.WinLocation.Width = Convert.ToDouble(strData[21]);
                                        alm.WinLocation.Height = Convert.ToDouble(strData[22]);

                                        if (Convert.ToInt32(strData[18]) == 1)
                                        {
                                            LampMonitorWinFunctionList.Add(nData);
                                            
                                        }
                                        
                                        data = alm;
                                        break;
                                    case Common.EM_FUNCTION_CLOCK:
                                        // Clock, with no IO block: 1 calendar type, 2 every-hour
                                        // flag, 3 the date in ja-JP format, 4 and 5 every-year and
                                        // every-month flags, 6 hour, 7 minute, 8 weekday bitmask,
                                        // 9 and 10 week settings, Ether output from 11.
                                        FuncClass_Calender data_Calender = new FuncClass_Calender();

                                        data_Calender.CalendarData.CalendarType = (CalendarDataClass.CalendarTypeEnum)Convert.ToInt32(strData[1]);
                                        data_Calender.CalendarData.EveryHour = Convert.ToBoolean(Convert.ToInt32(strData[2]));
                                        data_Calender.CalendarData.SelectDate = stringToDateTime(strData[3], info);
                                        data_Calender.CalendarData.Hour = data_Calender.CalendarData.SelectDate.Hour;
                                        data_Calender.CalendarData.Min = data_Calender.CalendarData.SelectDate.Minute;
                                        data_Calender.CalendarData.EveryYear = Convert.ToBoolean(Convert.ToInt32(strData[4]));
                                        data_Calender.CalendarData.EveryMonth = Convert.ToBoolean(Convert.ToInt32(strData[5]));
                                        // Fields 6 and 7 override the hour and minute just taken
                                        // from the date, so the separately stored values win.
                                        data_Calender.CalendarData.Hour = Convert.ToInt32(strData[6]);
                                        data_Calender.CalendarData.Min = Convert.ToInt32(strData[7]);

                                        int item = Convert.ToInt32(strData[8]);

                                        // Bit i of the mask sets the check on DayOfWeek_List[i]. A
                                        // mask of 5 has bits 0 and 2 set, so items 0 and 2 are
                                        // checked; SaveFile builds the mask the same way.
                                        for (int i = 0; i < data_Calender.CalendarData.DayOfWeek_List.Count; ++i)
                                        {
                                            data_Calender.CalendarData.DayOfWeek_List[i].CheckStatus = Convert.ToBoolean((item & (1 << i)));
                                        }
                                        data_Calender.CalendarData.PointWeekNum = Convert.ToInt32(strData[9]);
                                        data_Calender.CalendarData.PointWeek = Convert.ToInt32(strData[10]);

                                        // More than 13 fields selects the long Ether output
                                        // layout; shorter lines use the short one.
                                        bool bEtherWrite = false;
                                        if (strData.Count<string>() > 13)
                                        {
                                            bEtherWrite = true;
                                        }
                                        data_Calender.EtherOutputData.ReadValue(strData, 11, bEtherWrite);

                                        data = data_Calender;
                                        break;
                                    case Common.EM_FUNCTION_BUTTON:
                                        // Button has no condition block: 1 title, 2 index, Ether
                                        // output from 3, then the window-open flag and location:
                                        // 5, 6–9 in the short Ether layout, 30, 31–34 in the long
                                        // one, which is assumed with more than 10 fields.
                                        FuncClass_Button data_Button = new FuncClass_Button();

                                        data_Button.Title = strData[1];
                                        data_Button.Index = Convert.ToInt32(strData[2]);
                                        bool bEtherWrite_Button = false;
                                        int nWin_Button = 5;
                                        if (strData.Count<string>() > 10)
                                        {
                                            bEtherWrite_Button = true;
                                            nWin_Button = 30;
                                        }
                                        data_Button.EtherOutputData.ReadValue(strData, 3, bEtherWrite_Button);

                                        data_Button.WinLocation.Left = Convert.ToDouble(strData[nWin_Button + 1]);
                                        data_Button.WinLocation.Top = Convert.ToDouble(strData[nWin_Button + 2]);
                                        data_Button.WinLocation.Width = Convert.ToDouble(strData[nWin_Button + 3]);
                                        data_Button.WinLocation.Height = Convert.ToDouble(strData[nWin_Button + 4]);

                                        if (Convert.ToInt32(strData[nWin_Button]) == 1)
                                        {
                                            LampMonitorWinFunctionList.Add(nData);
                                        }

                                        data = data_Button;
                                        break;
                                    case Common.EM_FUNCTION_TOGGLE:
                                        // Toggle: 1 title, Ether output from 2, then the
                                        // window-open flag and location: 4, 5–8 in the short Ether
                                        // layout, 29, 30–33 in the long one, which is assumed with
                                        // more than 9 fields.
                                        FuncClass_Toggle data_Toggle = new FuncClass_Toggle();
                                        data_Toggle.Title = strData[1];
                                        bool bEtherWrite_Toggle = false;
                                        int nWin_Toggle = 4;
                                        if (strData.Count<string>() > 9)
                                        {
                                            bEtherWrite_Toggle = true;
                                            nWin_Toggle = 29;
                                        }
                                        data_Toggle.EtherOutputData.ReadValue(strData, 2, bEtherWrite_Toggle);

                                        data_Toggle.WinLocation.Left = Convert.ToDouble(strData[nWin_Toggle + 1]);
                                        data_Toggle.WinLocation.Top = Convert.ToDouble(strData[nWin_Toggle + 2]);
                                        data_Toggle.WinLocation.Width = Convert.ToDouble(strData[nWin_Toggle + 3]);
                                        data_Toggle.WinLocation.Height = Convert.ToDouble(strData[nWin_Toggle + 4]);

                                        if (Convert.ToInt32(strData[nWin_Toggle]) == 1)
                                        {
                                            LampMonitorWinFunctionList.Add(nData);
                                        }

                                        data = data_Toggle;
                                        break;

                                    case Common.EM_FUNCTION_SOUND:
                                        FuncClass_Sound data_Sound = new FuncClass_Sound();
                                        data_Sound.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_Sound.SoundNo = Convert.ToInt32(strData[7]);
                                        data = data_Sound;
                                        break;
                                    case Common.EM_FUNCTION_ENTER:
                                        FuncClass_Enter data_Enter = new FuncClass_Enter();
                                        data_Enter.IO_ONOFFClass.ReadValue(strData, 1);

                                        data_Enter.SendCommand = FuncClass_Enter.ReplaceAllLeftToRight_string(strData[7], FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_CONV, FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_SEND_Com);
                                        data_Enter.TxtStatus = Convert.ToInt32(strData[8]);
                                        data_Enter.FixTxtData.ReadValue(strData, 9);

                                        data_Enter.ControllerData.CtNo = Convert.ToInt32(strData[11]);
                                        data_Enter.ControllerData.ItemData.ReadValue(strData, 12);

                                        data = data_Enter;
                                        break;
                                    case Common.EM_FUNCTION_VIDEO:
                                        // The device lists are refreshed before the moniker is
                                        // read, once per video function. CameraUpdate restores the
                                        // monikers of functions already loaded, so earlier
                                        // functions keep their cameras.
                                        MotoData.m_CommonData.CommandCameraUpdate.Execute(null);
                                        MotoData.m_CommonData.CommandMikeUpdate.Execute(null);
                                        FuncClass_Video data_Video = new FuncClass_Video();
                                        data_Video.IO_ONOFFClass.ReadValue(strData, 1);
                                        // Video: 7 camera path, 8 moniker, 9 folder, 10 and 11 the
                                        // Before and After values, 12 wave enable, 13 microphone
                                        // Guid.
                                        data_Video.CameraPath = strData[7];
                                        data_Video.Moniker = strData[8];
                                        data_Video.FolderPath = strData[9];
                                        data_Video.Before = strData[10];
                                        data_Video.After = strData[11];
                                        data_Video.WaveEna = Convert.ToInt32(strData[12]);
                                        data_Video.MikeGuid = strData[13];
                                        data = data_Video;
                                        break;
                                    case Common.EM_FUNCTION_PICTURE:
                                        MotoData.m_CommonData.CommandCameraUpdate.Execute(null);
                                        FuncClass_Photo data_Photo = new FuncClass_Photo();
                                        data_Photo.IO_ONOFFClass.ReadValue(strData, 1);
                                        // Picture: 7 camera path, 8 moniker, 9 folder, 10 photo
                                        // number, 11 index.
                                        data_Photo.CameraPath = strData[7];
                                        data_Photo.Moniker = strData[8];
                                        data_Photo.FolderPath = strData[9];

                                        data_Photo.PhotoNo = Convert.ToInt32(strData[10]);
                                        data_Photo.Index = Convert.ToInt32(strData[11]);
                                        data = data_Photo;
                                        break;
                                    case Common.EM_FUNCTION_BARCODE:
                                        // Barcode, with no IO block: 1 title, 2 BarcodeContent, 3
                                        // Match, Ether output from 4. In the long layout, chosen
                                        // when there are more than 13 fields, Ether takes 4 to 30
                                        // and the fields after it start at nIOtemp = 31.
                                        FuncClass_Barcode data_Barcode = new FuncClass_Barcode();
                                        data_Barcode.Title = strData[1];
                                        data_Barcode.BarcodeContent = strData[2];
                                        data_Barcode.Match = Convert.ToInt32(strData[3]);

                                        bool bEtherWrite_Barcode = false;
                                        int nIOtemp = 4;
                                        if (strData.Count<string>() > 13)
                                        {
                                            bEtherWrite_Barcode = true;
                                        }
                                        data_Barcode.EtherOutputData.ReadValue(strData, 4, bEtherWrite_Barcode);
                                        if(bEtherWrite_Barcode)
                                        {
                                            nIOtemp = 31;
                                        }
                                        // From nIOtemp come OnTime, OutputOK and two fixed-text
                                        // fields, then ScanOutputOK, ScanAlert from nIOtemp + 5,
                                        // TxtStatus at nIOtemp + 32 and the value's fixed-text
                                        // fields at nIOtemp + 33 and + 34. In the long layout
                                        // these are 31, 32, 33 to 34, 35, 36 onward, 63 and 64 to
                                        // 65.
                                        data_Barcode.OnTime = Convert.ToInt32(strData[nIOtemp]);
                                        data_Barcode.OutputOK = Convert.ToInt32(strData[nIOtemp+1]);
                                        data_Barcode.FixTxtData.ReadValue(strData, nIOtemp + 2);
                                        data_Barcode.FixTxtData.Guid = data_Barcode.FunctionGuid;
                                        // No1 and No2 of -1 mean no fixed-text item is linked.
                                        // Otherwise the linked item records this function's type
                                        // and Guid, and both numbers must lie inside
                                        // FixTextDataList and its AllData, or the indexer throws.
                                        if (data_Barcode.FixTxtData.No1 != -1 && data_Barcode.FixTxtData.No2 != -1)
                                        {
                                            MotoData.m_CommonData.FixTextDataList[data_Barcode.FixTxtData.No1].AllData[data_Barcode.FixTxtData.No2].FuncID = data_Barcode.FunctionType;
                                            MotoData.m_CommonData.FixTextDataList[data_Barcode.FixTxtData.No1].AllData[data_Barcode.FixTxtData.No2].Guid = data_Barcode.FunctionGuid;
                                        }

                                        data_Barcode.ScanOutputOK = Convert.ToInt32(strData[nIOtemp + 4]);
                                        data_Barcode.ScanAlert.ReadValue(strData, nIOtemp + 5, bEtherWrite_Barcode);
                                        
                                        data_Barcode.TxtStatus = Convert.ToInt32(strData[nIOtemp + 32]);
                                        data_Barcode.FixTxtData_Value.ReadValue(strData, nIOtemp + 33);

                                        // The controller link, CtNo at nIOtemp + 35 with six item
                                        // fields after it, is read only when the line is long
                                        // enough to hold it; in the long layout it sits at 66 and
                                        // 67 to 72.
                                        if(strData.Count<string>() > nIOtemp + 35)
                                        {
                                            data_Barcode.ControllerData.CtNo = Convert.ToInt32(strData[nIOtemp + 35]);
                                            data_Barcode.ControllerData.ItemData.ReadValue(strData, nIOtemp + 36);
                                        }


                                        data = data_Barcode;
                                        break;
                                    case Common.EM_FUNCTION_SIGNALOUT:
                                        // SignalOut: IO block 1 to 6, 7 CtrlNo, Ether output from
                                        // 8, using the long layout when there are more than 10
                                        // fields. CtrlNo is read first, but its field comes after
                                        // the IO block, where SaveFile writes it.
                                        FuncClass_SignalOut data_SignalOut = new FuncClass_SignalOut();
                                        data_SignalOut.CtrlNo = Convert.ToInt32(strData[7]);
                                        data_SignalOut.IO_ONOFFClass.ReadValue(strData, 1);
                                        bool bEtherWrite_SignalOut = false;
                                        if (strData.Count<string>() > 10)
                                        {
                                            bEtherWrite_SignalOut = true;
                                        }
                                        data_SignalOut.EtherOutputData.ReadValue(strData, 8, bEtherWrite_SignalOut);
                                        data = data_SignalOut;
                                        break;
                                    case Common.EM_FUNCTION_POWERPOINT:
                                        // PowerPoint: 7 to 12 close condition, 13 number, 14
                                        // slide, 15 file path.
                                        FuncClass_PowerPoint data_PowerPoint = new FuncClass_PowerPoint();
                                        data_PowerPoint.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_PowerPoint.CloseCond.ReadValue(strData, 7);
                                        data_PowerPoint.PowerPointNo = Convert.ToInt32(strData[13]);
                                        data_PowerPoint.SlideNo = strData[14];
                                        data_PowerPoint.FilePath = strData[15];
                                        data = data_PowerPoint;
                                        break;
                                    case Common.EM_FUNCTION_PDF:
                                        // PDF: the same as PowerPoint up to field 15, then 16
                                        // zoom, 17 view mode name, 18 viewer file path, 19 window
                                        // open flag and 20 to 23 location. These values go into
                                        // the single static pdfWindow, so when a project holds
                                        // several PDF functions, the last one read sets the
                                        // viewer.
                                        FuncClass_Pdf data_Pdf = new FuncClass_Pdf();
                                        data_Pdf.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_Pdf.CloseCond.ReadValue(strData, 7);
                                        data_Pdf.PowerPointNo = Convert.ToInt32(strData[13]);
                                        data_Pdf.SlideNo = strData[14];
                                        data_Pdf.FilePath = strData[15];

                                        FuncClass_Pdf.pdfWindow.ZoomValue = Convert.ToDouble(strData[16]);
                                        // SaveFile writes ViewModeValue as its enum name. Any name
                                        // other than Normal, FitWidth and OnePage leaves the
                                        // viewer's mode unchanged.
                                        if (strData[17] == "Normal")
                                        {
                                            FuncClass_Pdf.pdfWindow.ViewModeValue = C1.WPF.PdfViewer.ViewMode.Normal;
                                        }
                                        else if (strData[17] == "FitWidth")
                                        {
                                            FuncClass_Pdf.pdfWindow.ViewModeValue = C1.WPF.PdfViewer.ViewMode.FitWidth;
                                        }
                                        else if (strData[17] == "OnePage")
                                        {
                                            FuncClass_Pdf.pdfWindow.ViewModeValue = C1.WPF.PdfViewer.ViewMode.OnePage;
                                        }
                                        FuncClass_Pdf.pdfWindow.FilePath = strData[18];

                                        
                                        data_Pdf.WinLocation.Left = Convert.ToDouble(strData[20]);
                                        data_Pdf.WinLocation.Top = Convert.ToDouble(strData[21]);
                                        data_Pdf.WinLocation.Width = Convert.ToDouble(strData[22]);
                                        data_Pdf.WinLocation.Height = Convert.ToDouble(strData[23]);

                                        FuncClass_Pdf.pdfWindow.Left = data_Pdf.WinLocation.Left;
                                        FuncClass_Pdf.pdfWindow.Top = data_Pdf.WinLocation.Top;
                                        FuncClass_Pdf.pdfWindow.Width = data_Pdf.WinLocation.Width;
                                        FuncClass_Pdf.pdfWindow.Height = data_Pdf.WinLocation.Height;

                                        if (Convert.ToInt32(strData[19]) == 1)
                                        {
                                            LampMonitorWinFunctionList.Add(nData);
                                        }

                                        data = data_Pdf;
                                        break;
                                    case Common.EM_FUNCTION_MACRO:
                                        // Macro: 7 file path, 8 method name, 9 select index, 10
                                        // BackOrShow, 11 argument count.
                                        FuncClass_Macro data_Macro = new FuncClass_Macro();
                                        data_Macro.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_Macro.FilePath = strData[7];
                                        data_Macro.MethodName = strData[8];
                                        data_Macro.SelectIndex = Convert.ToInt32(strData[9]);
                                        data_Macro.BackOrShow = Convert.ToInt32(strData[10]);

                                        int nArgument = Convert.ToInt32(strData[11]);

                                        {
                                            // Each argument takes four fields from 12 on: two
                                            // fixed-text fields, then Type and No. Two arguments
                                            // fill 12 to 15 and 16 to 19.
                                            int nEtherWriteIndex = 12;

                                            for (int n = 0; n < nArgument; n++)
                                            {
                                                ArgumentClass argumentData = new ArgumentClass();
                                                argumentData.FixTxtData.ReadValue(strData, nEtherWriteIndex);
                                                nEtherWriteIndex += 2;
                                                argumentData.FixTxtData.Guid = data_Macro.FunctionGuid;
                                                argumentData.Type = Convert.ToInt32(strData[nEtherWriteIndex]);
                                                nEtherWriteIndex++;
                                                argumentData.No = Convert.ToInt32(strData[nEtherWriteIndex]);
                                                nEtherWriteIndex++;

                                                data_Macro.ArgumentData.Add(argumentData);
                                            }
                                        }
                                        data = data_Macro;
                                        break;
                                    case Common.EM_FUNCTION_CTTOMEMORY:
                                        // CtToMemory: 7 memory name, 8 index.
                                        FuncClass_CtToMemory data_CtTomemory = new FuncClass_CtToMemory();
                                        data_CtTomemory.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_CtTomemory.MemoryName = strData[7];
                                        data_CtTomemory.Index = Convert.ToInt32(strData[8]);
                                        data = data_CtTomemory;
                                        break;
                                    case Common.EM_FUNCTION_MEMORYTOCT:
                                        // MemoryToCt, with no IO block: 1 memory name, 2 index, 3
                                        // ONOFF, Ether output from 4, using the long layout when
                                        // there are more than 6 fields.
                                        FuncClass_MemoryToCt data_memoryToCt = new FuncClass_MemoryToCt();
                                        data_memoryToCt.MemoryName = strData[1];
                                        data_memoryToCt.Index = Convert.ToInt32(strData[2]);
                                        data_memoryToCt.ONOFF = Convert.ToInt32(strData[3]);
                                        bool bEtherWrite_MemoryToCt = false;
                                        if (strData.Count<string>() > 6)
                                        {
                                            bEtherWrite_MemoryToCt = true;
                                        }
                                        data_memoryToCt.EtherOutputData.ReadValue(strData, 4, bEtherWrite_MemoryToCt);
                                        data = data_memoryToCt;
                                        break;
                                    case Common.EM_FUNCTION_EXE:
                                        // Exe: 7 to 12 close condition, 13 file path, 14 close
                                        // enable.
                                        FuncClass_Exe data_Exe = new FuncClass_Exe();
                                        data_Exe.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_Exe.CloseCond.ReadValue(strData, 7);
                                        data_Exe.FilePath = strData[13];
                                        data_Exe.CloseEna = Convert.ToInt32(strData[14]);
                                        data = data_Exe;
                                        break;
                                    case Common.EM_FUNCTION_CTTOEXCEL:
                                        // CtToExcel: 7 file name, 8 path, 9 cell, 10 TxtStatus, 11
                                        // and 12 fixed text, 13 direct value, then, when present,
                                        // CtNo at 14 and item fields from 15.
                                        FuncClass_CtToExcel data_CtToExcel = new FuncClass_CtToExcel();
                                        data_CtToExcel.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_CtToExcel.FileName = strData[7];
                                        data_CtToExcel.FilePath = strData[8];
                                        data_CtToExcel.Cell = Convert.ToInt32(strData[9]);
                                        data_CtToExcel.TxtStatus = Convert.ToInt32(strData[10]);
                                        data_CtToExcel.FixTxtData.ReadValue(strData, 11);
                                        data_CtToExcel.FixTxtData.Guid = data_CtToExcel.FunctionGuid;
                                        data_CtToExcel.DirectValue = strData[13];

                                        if (strData.Count<string>() > 14)
                                        {
                                            data_CtToExcel.ControllerData.CtNo = Convert.ToInt32(strData[14]);
                                            data_CtToExcel.ControllerData.ItemData.ReadValue(strData, 15);
                                        }

                                        data = data_CtToExcel;
                                        break;
                                    case Common.EM_FUNCTION_EXCELTOCT:
                                        // ExcelToCt, with no IO block: 1 file name, 2 path, 3
                                        // cell, 4 TxtStatus, 5 and 6 fixed text, 7 direct value,
                                        // Ether output from 8.
                                        FuncClass_ExcelToCt data_ExcelToCt = new FuncClass_ExcelToCt();
                                        data_ExcelToCt.FileName = strData[1];
                                        data_ExcelToCt.FilePath = strData[2];
                                        data_ExcelToCt.Cell = Convert.ToInt32(strData[3]);
                                        data_ExcelToCt.TxtStatus = Convert.ToInt32(strData[4]);
                                        data_ExcelToCt.FixTxtData.ReadValue(strData, 5);
                                        data_ExcelToCt.FixTxtData.Guid = data_ExcelToCt.FunctionGuid;
                                        data_ExcelToCt.DirectValue = strData[7];
                                        bool bEtherWrite_ExcelToCt = false;
                                        if (strData.Count<string>() > 10)
                                        {
                                            bEtherWrite_ExcelToCt = true;
                                        }
                                        data_ExcelToCt.EtherOutputData.ReadValue(strData, 8, bEtherWrite_ExcelToCt);

                                        // With the long Ether layout filling 8 to 34, a controller
                                        // link can follow: CtNo at 35 and item fields from 36.
                                        if (strData.Count<string>() > 35)
                                        {
                                            data_ExcelToCt.ControllerData.CtNo = Convert.ToInt32(strData[35]);
                                            data_ExcelToCt.ControllerData.ItemData.ReadValue(strData, 36);
                                        }
                                        data = data_ExcelToCt;
                                        break;
                                    case Common.EM_FUNCTION_SAFIE:
                                        // FuncClass_Safie follows the LogOut layout up to field
                                        // 12, then has 13 camera ID.
                                        FuncClass_Safie data_Safie = new FuncClass_Safie();
                                        data_Safie.IO_ONOFFClass.ReadValue(strData, 1);
                                        data_Safie.LogItem.Header = Convert.ToBoolean(Convert.ToInt32(strData[7]));
                                        data_Safie.LogItem.LogItem = Convert.ToInt32(strData[8]);
                                        data_Safie.LogItem.LogItem_txt = Convert.ToInt32(strData[9]);
                                        data_Safie.FilePath = strData[10];
                                        data_Safie.FileNo = Convert.ToInt32(strData[11]);
                                        data_Safie.FileIndex = Convert.ToInt32(strData[12]);
                                        data_Safie.CameraID = strData[13];
                                        int nStrData = 16;
                                        if (strData.Count<string>() > 14)
                                        {
                                            int nSafieLog = 0;
                                            // Field 14 holds either s followed by seconds, the
                                            // form SaveFile writes for BeforeSec, or the log
                                            // controller count itself. With s10, BeforeSec is 10,
                                            // the count is at 15 and entries start at 16; with 2,
                                            // the count is 2 and entries start at 15.
                                            if (strData[14].Contains("s"))
                                            {
                                                data_Safie.BeforeSec = int.Parse(strData[14].Replace("s", ""));
                                                nSafieLog = Convert.ToInt32(strData[15]);
                                                nStrData = 16;
                                            }
                                            else
                                            {
                                                nSafieLog = Convert.ToInt32(strData[14]);
                                                nStrData = 15;
                                            }

                                            
                                            // Each log entry is seven fields, CtNo plus six item
                                            // fields as in LogOut, and End follows the last entry.
                                            for (int n = 0; n < nSafieLog; n++)
                                            {
                                                LogItemControllerDataClass log = new LogItemControllerDataClass();
                                                log.CtNo = Convert.ToInt32(strData[nStrData++]);
                                                log.ItemData.ReadValue(strData, nStrData++);
                                                data_Safie.LogItem.LogItem_ControllerData.Add(log);
                                                nStrData += 5;

                                            }
                                            if (strData[nStrData] == "End")
                                            {
                                                System.Console.WriteLine("OK");
                                            }
                                        }

                                        data = data_Safie;
                                        break;
                                    case Common.EM_FUNCTION_IO:
                                        FuncClass_Display data_Disp = new FuncClass_Display();
                                        data_Disp.IO_ONOFFClass.ReadValue(strData, 1);
                                        // A stored Category of 7 is read as 25, so lines written
                                        // with 7 load under the category number used now.
                                        if (data_Disp.IO_ONOFFClass.DropDownItemParamData.Category == 7)
                                        {
                                            //アップデート対応
                                            data_Disp.IO_ONOFFClass.DropDownItemParamData.Category = 25;
                                        }
                                        // Display: 7 Kind, 8 No, 9 OutputOK, 10 and 11 fixed text,
                                        // 12 font size.
                                        data_Disp.Kind = Convert.ToInt32(strData[7]);
                                        data_Disp.No = Convert.ToInt32(strData[8]);
                                        data_Disp.OutputOK = Convert.ToInt32(strData[9]);
                                        data_Disp.FixTxtData.ReadValue(strData, 10);
                                        if (data_Disp.FixTxtData.No1 != -1 && data_Disp.FixTxtData.No2 != -1)
                                        {
                                            MotoData.m_CommonData.FixTextDataList[data_Disp.FixTxtData.No1].AllData[data_Disp.FixTxtData.No2].FuncID = data_Disp.FunctionType;
                                            MotoData.m_CommonData.FixTextDataList[data_Disp.FixTxtData.No1].AllData[data_Disp.FixTxtData.No2].Guid = data_Disp.FunctionGuid;
                                        }
                                        data_Disp.FixTxtData.Guid = data_Disp.FunctionGuid;
                                        data_Disp.FontSize = Convert.ToInt32(strData[12]);
                                        // More than 18 fields means the SerMae and SerUshiro
                                        // strings sit at 13 and 14, the window flag at 15 and the
                                        // location at 16 to 19. Shorter lines lack the two
                                        // strings, so their flag is at 13 and their location at 14
                                        // to 17.
                                        if (strData.Count<string>() > 18)
                                        {
                                            data_Disp.SerMae = strData[13];
                                            data_Disp.SerUshiro = strData[14];

                                            data_Disp.WinLocation.Left = Convert.ToDouble(strData[16]);
                                            data_Disp.WinLocation.Top = Convert.ToDouble(strData[17]);
                                            data_Disp.WinLocation.Width = Convert.ToDouble(strData[18]);
                                            data_Disp.WinLocation.Height = Convert.ToDouble(strData[19]);
                                            if (Convert.ToInt32(strData[15]) == 1)
                                            {
                                                LampMonitorWinFunctionList.Add(nData);
                                            }
                                        }
                                        else
                                        {
                                            data_Disp.WinLocation.Left = Convert.ToDouble(strData[14]);
                                            data_Disp.WinLocation.Top = Convert.ToDouble(strData[15]);
                                            data_Disp.WinLocation.Width = Convert.ToDouble(strData[16]);
                                            data_Disp.WinLocation.Height = Convert.ToDouble(strData[17]);
                                            if (Convert.ToInt32(strData[13]) == 1)
                                            {
                                                LampMonitorWinFunctionList.Add(nData);
                                            }
                                        }
                                        // The graph fields 20 to 23 and the free title at 24 and
                                        // 25 are read only from lines long enough to hold them.
                                        if ( strData.Count<string>() > 23)
                                        {
                                            data_Disp.CountorGraph = Convert.ToInt32(strData[20]);
                                            data_Disp.MaxValue = Convert.ToInt32(strData[21]);
                                            data_Disp.IntervalValue = Convert.ToInt32(strData[22]);
                                            data_Disp.NowValue = Convert.ToInt32(strData[23]);
                                        }
                                        if (strData.Count<string>() > 24)
                                        {
                                            data_Disp.FreeTitleEna = Convert.ToInt32(strData[24]);
                                            data_Disp.FreeTitle = strData[25];
                                        }

                                        data = data_Disp;

                                        break;

                                    case Common.EM_FUNCTION_ETHERWRITE:
                                        // EtherWrite: 1 Cond, IO block 2 to 7, display item 8 to
                                        // 13, 14 contents, 15 value, 16 and 17 fixed text, 18 file
                                        // path, 19 select number, 20 move flag, then the free
                                        // title at 21 and 22 when present.
                                        FuncClass_EtherWrite data_EtherWrite = new FuncClass_EtherWrite();
                                        data_EtherWrite.Cond = Convert.ToInt32(strData[1]);
                                        data_EtherWrite.IO_ONOFFClass.ReadValue(strData, 2);
                                        data_EtherWrite.DispItem.ReadValue(strData, 8);
                                        data_EtherWrite.Contents = strData[14];
                                        data_EtherWrite.Value = Convert.ToInt32(strData[15]);
                                        data_EtherWrite.FixTxtData.ReadValue(strData, 16);
                                        data_EtherWrite.FixTxtData.Guid = data_EtherWrite.FunctionGuid;
                                        data_EtherWrite.FilePath = strData[18];
                                        data_EtherWrite.SelectNo = Convert.ToInt32(strData[19]);
                                        data_EtherWrite.Move = Convert.ToBoolean(Convert.ToInt32(strData[20]));
                                        if (strData.Count<string>() > 21)
                                        {
                                            data_EtherWrite.FreeTitleEna = Convert.ToInt32(strData[21]);
                                            data_EtherWrite.FreeTitle = strData[22];
                                        }

                                        data = data_EtherWrite;
                                        break;
                                    // An unknown type number leaves data as the plain
                                    // FunctionClass created above. It is still added, which keeps
                                    // the function indexes of the later lines, and those in
                                    // LampMonitorWinFunctionList, aligned.
                                    default:
                                        break;
                                }
                                ctrl.FunctionData.Add(data);
                            }

                            // The controller joins lstCtrlData before any window opens, because
                            // the code below finds it as the last entry in the list.
                            MotoData.m_CommonData.lstCtrlData.Add(ctrl);


                            //ランプモニター設定
                            for (int i = 0; i < LampMonitorWinFunctionList.Count; ++i)
                            {
                                // Reopens each window marked open in the file through the
                                // function's own command, the same path a user action takes; PDF
                                // uses WindowShow on the shared viewer.
                                FunctionClass data = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.lstCtrlData.Count - 1].FunctionData[LampMonitorWinFunctionList[i]];
                                switch (data.FunctionType)
                                {
                                    case Common.EM_FUNCTION_LAMP:
                                        ((FuncClass_Lamp)data).CommandLampShow.Execute(data);
                                        break;
                                    case Common.EM_FUNCTION_ALARM:
                                        ((FuncClass_Alarm)data).CommandAlarmDisp.Execute(data);
                                        break;
                                    case Common.EM_FUNCTION_BUTTON:
                                        ((FuncClass_Button)data).CommandButtonDisp.Execute(data);
                                        break;
                                    case Common.EM_FUNCTION_TOGGLE:
                                        ((FuncClass_Toggle)data).CommandToggleDisp.Execute(data);
                                        break;
                                    case Common.EM_FUNCTION_IO:
                                        ((FuncClass_Display)data).CommandDispItemDisp.Execute(data);
                                        break;
                                    case Common.EM_FUNCTION_PDF:
                                        ((FuncClass_Pdf)data).WindowShow();
                                        break;
                                    default:
                                        break;
                                }
                            }
                            //---- メインウィンドウ表示 ----//
                            if (bMonitorWin)
                            {
                                // The monitor window opens last, after this controller's function
                                // windows.
                                MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.lstCtrlData.Count - 1].CommandMonitorDisp.Execute(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.lstCtrlData.Count - 1]);
                            }
                        }
                        // Selects the first controller once all are loaded, and leaves -1 if the
                        // file held none.
                        if (MotoData.m_CommonData.lstCtrlData.Count > 0)
                        {
                            MotoData.m_CommonData.TabDisplayData.DisplayNo = 0;
                        }
                        // Success is reported only when this section is reached, so a file without
                        // [Machine Num] returns false even if other sections loaded.
                        retv = true;
                    }

                    //---- コメント設定 ----//
                    else if (text == "[Comment Data]")
                    {
                        // Reads comment lines until the end marker. Fields: 0 controller index, 1
                        // address type, 2 item index, 3 local ID (blank except for the three
                        // MiO_ID types), 4 the memo. Lines with four fields or fewer are skipped.
                        // If the text ends before the marker, ReadLine returns null, the split
                        // throws, and the load ends with a message.
                        while (true)
                        {
                            text = strReader.ReadLine();
                            if (text != "[Comment Data End]")
                            {
                                string[] strComment = text.Split('\t');
                                if (strComment.Count<string>() > 4)
                                {

                                    switch (Convert.ToInt32(strComment[1]))
                                    {
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_IN://Sio IN
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SiO_Data.IN[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_OUT://Sio OUT
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SiO_Data.OUT[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_FLAG://Sio FLAG
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SiO_Data.FLAG[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_ETHER://Sio ETHER
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SiO_Data.Ether[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_TMR://Sio TMR
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.TMR[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_CNT://Sio CNT
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.CNT[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_SER://Sio SER/Ser2
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SER[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_IN://Gl MO_IN
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_IN[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_OUT://Gl MO_OUT
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_OUT[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_GFLAG://Gl CHO_FLAG
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_GFLAG[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_IN://Loc MO_IN
                                            // Local types use field 3 to choose the MiO_ID_Data
                                            // block and field 2 for the item inside it.
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_ID_Data[Convert.ToInt32(strComment[3])].IN[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_OUT://Loc MO_OUT
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_ID_Data[Convert.ToInt32(strComment[3])].OUT[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        case (int)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_FLAG://Loc LO_FLAG
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.MiO_ID_Data[Convert.ToInt32(strComment[3])].FLAG[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                        // Type 20 is matched as a literal number, not as an
                                        // EM_ADDRESS_TYPE member, and goes to the SER2 list.
                                        case 20://Sio SER2
                                            MotoData.m_CommonData.lstCtrlData[Convert.ToInt32(strComment[0])].IOData.SER2[Convert.ToInt32(strComment[2])].Memo = strComment[4];
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                        // Runs after all memos are set, so the functions refresh from the final
                        // comments.
                        UpdateMemo();//PLCメモを読み込んでいるコメントを上書き
                    }
                    continue;
                }
            }
            catch (System.Exception ex)
            {
                // Any failure, including a bad number or an index out of range, shows its message
                // and returns false. The project keeps what was loaded up to that point.
                MessageBox.Show(ex.Message);
                retv = false;
            }

            return retv;
        }
        /// <summary>
        /// Creates a Func_Window at a saved rectangle with a manual startup location, so the
        /// rectangle is used as given. The window is returned without being shown.
        /// </summary>
        public static JalneZo.Themes.CustomControls.Function_Window.Func_Window WindowOpen(FuncWinLocationiClass data)
        {
            var newWindow = new JalneZo.Themes.CustomControls.Function_Window.Func_Window();
            newWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            newWindow.Left = data.Left;
            newWindow.Top = data.Top;
            newWindow.Width = data.Width;
            newWindow.Height = data.Height;
            return newWindow;
        }
        /// <summary>
        /// Writes the whole project in the layout ReadFile parses: bracketed headers, CRLF line
        /// ends and tab-separated fields, with each function on one line that starts with its
        /// FunctionType. Open windows are measured first, so their current position and size are
        /// what gets saved. Returns true and sets FilePath on success. On an exception it shows the
        /// message and returns false, and the file keeps whatever was written before the failure.
        /// </summary>
        static private bool SaveFile(string strFileName)
        {
            bool retv = false;
            System.IO.StreamWriter sw = null;
            System.Globalization.CultureInfo info = new System.Globalization.CultureInfo("ja-JP");
            try
            {
                // false opens the file for overwriting, so the old content is replaced and not
                // appended to.
                sw = new System.IO.StreamWriter(strFileName, false);
                sw.Write("[Version]" + "\r\n");
                // The running assembly's version; the ?. gives an empty line if there is none.
                sw.Write(Assembly.GetExecutingAssembly().GetName().Version?.ToString() + "\r\n");
                sw.Write("\r\n");


                sw.Write("[Option]" + "\r\n");

                // The AutoStart enable flag as 0 or 1, a tab, then its path.
                sw.Write(Convert.ToInt32(MotoData.m_CommonData.AutoStartData.Ena).ToString() + "\t");
                sw.Write(MotoData.m_CommonData.AutoStartData.FilePath + "\r\n");
                sw.Write("\r\n");
                sw.Write("[TIMEOUT]" + "\r\n");
                sw.Write(MotoData.m_CommonData.TimeoutData.Timeout.ToString() + "\r\n");
                sw.Write(MotoData.m_CommonData.TimeoutData.Delay.ToString() + "\r\n");


                //---- ファイル生成 ----//
                sw.Write("\r\n");
                sw.Write("[Log Parameter]" + "\r\n");

                // The row count comes first so ReadFile knows how many rows to read; it is
                // FILE_NUM, the list's fixed length.
                sw.Write(Common.FILE_NUM.ToString() + "\r\n");
                for (int n = 0; n < Common.FILE_NUM; n++)
                {
                    sw.Write(MotoData.m_CommonData.FileGenerateData[n].No.ToString() + "\t");
                    sw.Write(MotoData.m_CommonData.FileGenerateData[n].Name.ToString() + "\t");
                    sw.Write(MotoData.m_CommonData.FileGenerateData[n].FolderPath.ToString() + "\t");
                    sw.Write(MotoData.m_CommonData.FileGenerateData[n].FileName.ToString() + "\t");
                    sw.Write(MotoData.m_CommonData.FileGenerateData[n].UpdateTiming.ToString() + "\r\n");
                }

                sw.Write("\r\n");
                sw.Write("[Picture Parameter]" + "\r\n");

                sw.Write(16.ToString() + "\r\n");
                for (int n = 0; n < 16; n++)
                {
                    sw.Write(MotoData.m_CommonData.PhotoGenerateData[n].No.ToString() + "\t");
                    sw.Write(MotoData.m_CommonData.PhotoGenerateData[n].Name.ToString() + "\r\n");
                }

                //---- 文字列定型文 ----//
                sw.Write("\r\n");
                sw.Write("[Fix Text]" + "\r\n");
                // An open fixed-text window's current rectangle is copied into FixTxtLocation
                // first, so the saved place matches the screen.
                if (MotoData.m_CommonData.TxtWindow != null)
                {
                    CommonData.WindowLocationSave(MotoData.m_CommonData.FixTxtLocation, MotoData.m_CommonData.TxtWindow);
                }
                sw.Write((MotoData.m_CommonData.TxtWindow == null ? 0 : 1).ToString() + "\t"
                    + MotoData.m_CommonData.FixTxtLocation.Left.ToString() + "\t"
                    + MotoData.m_CommonData.FixTxtLocation.Top.ToString() + "\t"
                    + MotoData.m_CommonData.FixTxtLocation.Width.ToString() + "\t"
                    + MotoData.m_CommonData.FixTxtLocation.Height.ToString());
                sw.Write("\r\n");

                //個数
                sw.Write("16" + "\r\n");
                // Fixed counts of 16 rows and 3 items per row, matching FixTextDataList. Each row
                // is written as its title line followed by three item lines.
                sw.Write("3" + "\r\n");

                string txt = "";
                for (int n = 0; n < 16; n++)
                {
                    txt = MotoData.m_CommonData.FixTextDataList[n].Title + "\r\n";
                    for (int i = 0; i < 3; i++)
                    {
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Item.ToString() + "\t";
                        // CR and LF are removed from Content so each item stays on one line. The
                        // empty field written after it keeps the Guid at index 3, where ReadFile
                        // looks for it.
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Content.Replace("\r", "").Replace("\n", "") + "\t";
                        txt = txt + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Guid.ToString() + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].FunctionComment + "\t";

                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Data.DropDownItemParamData.CtrlMiOID.ToString() + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Data.DropDownItemParamData.CtrlId.ToString() + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Data.DropDownItemParamData.Category.ToString() + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Data.DropDownItemParamData.SignalId.ToString() + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].Data.DropDownItemParamData.Guid + "\t";
                        txt = txt + MotoData.m_CommonData.FixTextDataList[n].AllData[i].CtGuid.ToString() + "\r\n";
                        
                    }
                    sw.Write(txt);
                }


                //---- カメラ設定 ----//
                sw.Write("\r\n");
                // Lists the camera keys, each followed by a tab. ReadFile has no case for this
                // header and skips these lines.
                sw.Write("[VideoMonitor Parameter]" + "\r\n");
                sw.Write(MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Count().ToString() + "\r\n");
                foreach (var kvp in MotoData.m_CommonData.VideoCameraData.lstVideoDevice)
                {
                    sw.Write(kvp.Key + "\t");
                    sw.Write("\r\n");
                }


                //****************** 各コントローラ設定 ******************//

                sw.Write("\r\n");
                sw.Write("[Machine Num]" + "\r\n");
                // The controller count, then for each controller one line of 15 fields ending with
                // its function count, followed by that many function lines.
                sw.Write(MotoData.m_CommonData.lstCtrlData.Count.ToString() + "\r\n");
                for (int nCt = 0; nCt < MotoData.m_CommonData.lstCtrlData.Count; nCt++)
                {
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtrlNo + "\t");
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].GUID.ToString() + "\t");
                    sw.Write((Int32)MotoData.m_CommonData.lstCtrlData[nCt].CtrlType + "\t");
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + "\t");
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtrlIPAdress + "\t");
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtrlPort + "\t");
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtrlMacAdress + "\t");
                    // CR and LF are stripped from the version so it cannot break the line.
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].CtVersion.Replace("\r", "").Replace("\n", "") + "\t");
                    // While the monitor window is open, its position, size and column count
                    // replace the stored ones, and the open flag written below is 1.
                    if (MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorData != null)
                    {
                        CommonData.WindowLocationSave(MotoData.m_CommonData.lstCtrlData[nCt].LocData, MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorData.MonitorWindow);
                        MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorCol = MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorData.MonitorWindow.ColValue;
                    }
                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorCol.ToString() + "\t");
                    sw.Write((MotoData.m_CommonData.lstCtrlData[nCt].AllMonitorData == null ? 0 : 1).ToString() + "\t"
                       + MotoData.m_CommonData.lstCtrlData[nCt].LocData.Left.ToString() + "\t"
                    + MotoData.m_CommonData.lstCtrlData[nCt].LocData.Top.ToString() + "\t"
                    + MotoData.m_CommonData.lstCtrlData[nCt].LocData.Width.ToString() + "\t"
                    + MotoData.m_CommonData.lstCtrlData[nCt].LocData.Height.ToString() + "\t");

                    sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].FunctionData.Count.ToString() + "\r\n");
                    for (int nData = 0; nData < MotoData.m_CommonData.lstCtrlData[nCt].FunctionData.Count; nData++)
                    {
                        // FunctionType begins every function line, and ReadFile switches on it.
                        // Each case must write the same fields in the same order as the matching
                        // case in ReadFile, or every later field of that line is read into the
                        // wrong property.
                        sw.Write(MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData].FunctionType.ToString() + "\t");
                        switch (MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData].FunctionType)
                        {
                            case Common.EM_FUNCTION_LAMP:
                                FuncClass_Lamp lamp = (FuncClass_Lamp)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];

                                lamp.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(lamp.Title + "\t");
                                sw.Write(lamp.OnLump.ToString() + "\t");
                                sw.Write(lamp.OffLump.ToString() + "\t");
                                // The window flag is 1 only while LampWin exists, and its current
                                // rectangle is stored first. Lamp lines end with the height at
                                // field 14.
                                if (lamp.LampWin != null)
                                {
                                    CommonData.WindowLocationSave(lamp.WinLocation, lamp.LampWin);
                                }
                                sw.Write((lamp.LampWin == null ? 0 : 1).ToString() + "\t"
                                    + lamp.WinLocation.Left.ToString() + "\t"
                                    + lamp.WinLocation.Top.ToString() + "\t"
                                    + lamp.WinLocation.Width.ToString() + "\t"
                                    + lamp.WinLocation.Height.ToString()
                                    );
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_MAIL:
                                FuncClass_Mail mail = (FuncClass_Mail)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                mail.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(mail.SMTPData.Type.ToString() + "\t");
                                sw.Write(mail.SMTPData.SMTP_Name + "\t");
                                sw.Write(mail.SMTPData.Port + "\t");
                                sw.Write(mail.SMTPData.Code.ToString() + "\t");
                                sw.Write(mail.SMTPData.From + "\t");
                                sw.Write(mail.SMTPData.User + "\t");
                                sw.Write(mail.SMTPData.Password + "\t");
                                sw.Write(Convert.ToInt32(mail.SMTPData.Auth).ToString() + "\t");
                                sw.Write(mail.To + "\t");
                                sw.Write(mail.Contents.Subect + "\t");


                                // CR becomes backslash-r, LF becomes backslash-n, and a backslash
                                // is doubled, which keeps the body on one line. ReadFile turns
                                // each of the three back into the character it stands for.
                                string strData = mail.Contents.Body;
                                StringBuilder strBuilder = new StringBuilder();
                                for (int i = 0; i < strData.Length; i++)
                                {
                                    if (strData[i].ToString().Contains('\r'))
                                    {
                                        strBuilder.Append("\\r");
                                    }
                                    else if (strData[i].ToString().Contains('\n'))
                                    {
                                        strBuilder.Append("\\n");
                                    }
                                    else if (strData[i].ToString().Contains('\\'))
                                    {
                                        strBuilder.Append("\\");
                                        strBuilder.Append(strData[i]);
                                    }
                                    else
                                    {
                                        strBuilder.Append(strData[i]);
                                    }
                                }
                                sw.Write(strBuilder.ToString() + "\t");

                                sw.Write(Convert.ToInt32(mail.Contents.LogItem.Header).ToString() + "\t");
                                sw.Write(mail.Contents.LogItem.LogItem.ToString() + "\t");
                                sw.Write(mail.Contents.LogItem.LogItem_txt.ToString() + "\t");
                                sw.Write(Convert.ToInt32(mail.Contents.SafieEna).ToString() + "\t");
                                sw.Write(mail.Contents.CameraID + "\t");
                                sw.Write(Convert.ToInt32(mail.Contents.ConnectErrEna).ToString() + "\t");
                                sw.Write(mail.Contents.MaxAttachByte.ToString() + "\t");
                                //個数
                                //attachmentPath
                                sw.Write(mail.Contents.Attachments.Count);
                                // Attachments follow the count, each with a leading tab and no
                                // trailing tab, four fields apiece. The tab after the loop
                                // separates the last attachment from the log count.
                                for (int nAttach = 0; nAttach < mail.Contents.Attachments.Count; nAttach++)
                                {
                                    sw.Write("\t");
                                    sw.Write(mail.Contents.Attachments[nAttach].Index.ToString() + "\t");
                                    sw.Write(mail.Contents.Attachments[nAttach].Type.ToString() + "\t");
                                    sw.Write(mail.Contents.Attachments[nAttach].No.ToString() + "\t");
                                    sw.Write(mail.Contents.Attachments[nAttach].FilePath);
                                }
                                sw.Write("\t");
                                //LogItemCtrls
                                sw.Write(mail.Contents.LogItem.LogItem_ControllerData.Count + "\t");
                                // Each log controller is its CtNo plus ItemData's fields. The mail
                                // line then ends without the End marker that LogOut and
                                // FuncClass_Safie lines carry.
                                for (int nAttach = 0; nAttach < mail.Contents.LogItem.LogItem_ControllerData.Count; nAttach++)
                                {
                                    sw.Write(mail.Contents.LogItem.LogItem_ControllerData[nAttach].CtNo.ToString() + "\t");
                                    mail.Contents.LogItem.LogItem_ControllerData[nAttach].ItemData.SaveValue(sw);
                                }
                                sw.Write("\r\n");
                                break;

                            case Common.EM_FUNCTION_LOGOUT:
                                FuncClass_LogOut file = (FuncClass_LogOut)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                file.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(Convert.ToInt32(file.LogItem.Header).ToString() + "\t");
                                sw.Write(file.LogItem.LogItem.ToString() + "\t");
                                sw.Write(file.LogItem.LogItem_txt.ToString() + "\t");
                                sw.Write(file.FilePath + "\t");
                                sw.Write(file.FileNo.ToString() + "\t");
                                sw.Write(file.FileIndex.ToString() + "\t");
                                //個数
                                //LogItemCtrls
                                sw.Write(file.LogItem.LogItem_ControllerData.Count() + "\t");
                                for (int nAttach = 0; nAttach < file.LogItem.LogItem_ControllerData.Count; nAttach++)
                                {
                                    sw.Write(file.LogItem.LogItem_ControllerData[nAttach].CtNo.ToString() + "\t");
                                    file.LogItem.LogItem_ControllerData[nAttach].ItemData.SaveValue(sw);
                                }
                                // End closes the line; ReadFile only checks for it.
                                sw.Write("End" + "\r\n");
                                break;

                            case Common.EM_FUNCTION_ALARM:
                                FuncClass_Alarm alm = (FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                alm.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(alm.Title + "\t");
                                sw.Write(alm.AlarmNo.ToString() + "\t");
                                sw.Write(alm.Contents + "\t");
                                alm.CloseCond.SaveValue(sw);
                                sw.Write(alm.FontSize.ToString() + "\t");
                                sw.Write(alm.CloseEna.ToString() + "\t");

                                if (alm.AlarmWin != null)
                                {
                                    CommonData.WindowLocationSave(alm.WinLocation, alm.AlarmWin);
                                }
                                sw.Write((alm.AlarmWin == null ? 0 : 1).ToString() + "\t"
                                    + alm.WinLocation.Left.ToString() + "\t"
                                    + alm.WinLocation.Top.ToString() + "\t"
                                    + alm.WinLocation.Width.ToString() + "\t"
                                    + alm.WinLocation.Height.ToString()
                                );

                                
                                sw.Write("\r\n");

                                break;
                            case Common.EM_FUNCTION_CLOCK:
                                FuncClass_Calender clk = (FuncClass_Calender)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];

                                sw.Write(((int)clk.CalendarData.CalendarType).ToString() + "\t");
                                sw.Write(Convert.ToInt32(clk.CalendarData.EveryHour).ToString() + "\t");
                                // The date is formatted with ja-JP, the culture ReadFile passes to
                                // stringToDateTime.
                                sw.Write(clk.CalendarData.SelectDate.ToString(info) + "\t");

                                sw.Write(Convert.ToInt32(clk.CalendarData.EveryYear).ToString() + "\t");
                                sw.Write(Convert.ToInt32(clk.CalendarData.EveryMonth).ToString() + "\t");
                                sw.Write(Convert.ToInt32(clk.CalendarData.Hour).ToString() + "\t");
                                sw.Write(Convert.ToInt32(clk.CalendarData.Min).ToString() + "\t");
                                int dayOfWeek = 0;

                                for(int n = 0; n < clk.CalendarData.DayOfWeek_List.Count;n++)
                                {
                                    // A checked item n sets bit n, so items 0 and 2 checked give 1
                                    // | 4 = 5.
                                    dayOfWeek |= (Convert.ToInt32(clk.CalendarData.DayOfWeek_List[n].CheckStatus) << n);
                                }

                                sw.Write(dayOfWeek.ToString() + "\t");
                                sw.Write(clk.CalendarData.PointWeekNum.ToString() + "\t");
                                sw.Write(clk.CalendarData.PointWeek.ToString() + "\t");

                                // This case writes no line ending of its own, so the line ends
                                // with what SaveValue writes when passed true. The same holds for
                                // SignalOut and MemoryToCt.
                                clk.EtherOutputData.SaveValue(sw, true);
                                break;
                            case Common.EM_FUNCTION_BUTTON:
                                FuncClass_Button but = (FuncClass_Button)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sw.Write(but.Title + "\t");
                                sw.Write(but.Index.ToString() + "\t");
                                // false ends the Ether fields with a tab, so the window fields
                                // follow them.
                                but.EtherOutputData.SaveValue(sw, false);
                                if (but.ButtonWin != null)
                                {
                                    CommonData.WindowLocationSave(but.WinLocation, but.ButtonWin);
                                }
                                sw.Write((but.ButtonWin == null ? 0 : 1).ToString() + "\t"
                                    + but.WinLocation.Left.ToString() + "\t"
                                    + but.WinLocation.Top.ToString() + "\t"
                                    + but.WinLocation.Width.ToString() + "\t"
                                    + but.WinLocation.Height.ToString()
                                    );
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_TOGGLE:
                                FuncClass_Toggle tog = (FuncClass_Toggle)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sw.Write(tog.Title + "\t");
                                tog.EtherOutputData.SaveValue(sw, false);
                                if (tog.ToggleWin != null)
                                {
                                    CommonData.WindowLocationSave(tog.WinLocation, tog.ToggleWin);
                                }
                                sw.Write((tog.ToggleWin == null ? 0 : 1).ToString() + "\t"
                                    + tog.WinLocation.Left.ToString() + "\t"
                                    + tog.WinLocation.Top.ToString() + "\t"
                                    + tog.WinLocation.Width.ToString() + "\t"
                                    + tog.WinLocation.Height.ToString()
                                    );
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_SOUND:
                                FuncClass_Sound snd = (FuncClass_Sound)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                snd.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(snd.SoundNo.ToString() + "\r\n");
                                break;
                            case Common.EM_FUNCTION_ENTER:
                                FuncClass_Enter ent = (FuncClass_Enter)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                ent.IO_ONOFFClass.SaveValue(sw);
                                // SendCommand passes through ReplaceAllLeftToRight_string from the
                                // SEND_Com table to the CONV table, the reverse of the pair
                                // ReadFile uses when it reads the command back.
                                sw.Write(FuncClass_Enter.ReplaceAllLeftToRight_string(ent.SendCommand, FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_SEND_Com, FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_CONV) + "\t");
                                sw.Write(ent.TxtStatus.ToString() + "\t");
                                ent.FixTxtData.SaveValue(sw);

                                sw.Write(ent.ControllerData.CtNo.ToString() + "\t");
                                ent.ControllerData.ItemData.SaveValue(sw);

                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_VIDEO:
                                FuncClass_Video vid = (FuncClass_Video)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                vid.IO_ONOFFClass.SaveValue(sw);
                                //CameraPathがデータの本体
                                sw.Write(vid.CameraPath + "\t");
                                sw.Write(vid.Moniker + "\t");
                                sw.Write(vid.FolderPath + "\t");
                                sw.Write(vid.Before + "\t");
                                sw.Write(vid.After + "\t");
                                sw.Write(vid.WaveEna.ToString() + "\t");
                                sw.Write(vid.MikeGuid + "\r\n");
                                break;
                            case Common.EM_FUNCTION_PICTURE:
                                FuncClass_Photo pt = (FuncClass_Photo)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                pt.IO_ONOFFClass.SaveValue(sw);
                                //CameraPathがデータの本体
                                sw.Write(pt.CameraPath + "\t");
                                sw.Write(pt.Moniker + "\t");
                                sw.Write(pt.FolderPath + "\t");

                                sw.Write(pt.PhotoNo.ToString() + "\t");
                                sw.Write(pt.Index.ToString() + "\r\n");

                                break;
                            case Common.EM_FUNCTION_BARCODE:
                                FuncClass_Barcode bar = (FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sw.Write(bar.Title + "\t");
                                sw.Write(bar.BarcodeContent + "\t");
                                sw.Write(bar.Match.ToString() + "\t");
                                bar.EtherOutputData.SaveValue(sw, false);
                                sw.Write(bar.OnTime.ToString() + "\t");
                                sw.Write(bar.OutputOK.ToString() + "\t");
                                bar.FixTxtData.SaveValue(sw);
                                sw.Write(bar.ScanOutputOK.ToString() + "\t");
                                bar.ScanAlert.SaveValue(sw, false);

                                sw.Write(bar.TxtStatus.ToString() + "\t");
                                bar.FixTxtData_Value.SaveValue(sw);
                                sw.Write(bar.ControllerData.CtNo.ToString() + "\t");
                                bar.ControllerData.ItemData.SaveValue(sw);

                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_SIGNALOUT:
                                FuncClass_SignalOut sig = (FuncClass_SignalOut)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sig.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(sig.CtrlNo.ToString() + "\t");
                                sig.EtherOutputData.SaveValue(sw, true);
                                break;
                            case Common.EM_FUNCTION_POWERPOINT:
                                FuncClass_PowerPoint pow = (FuncClass_PowerPoint)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                pow.IO_ONOFFClass.SaveValue(sw);
                                pow.CloseCond.SaveValue(sw);
                                sw.Write(pow.PowerPointNo.ToString() + "\t");
                                sw.Write(pow.SlideNo + "\t");
                                sw.Write(pow.FilePath + "\r\n");
                                break;
                            case Common.EM_FUNCTION_PDF:
                                FuncClass_Pdf pdf = (FuncClass_Pdf)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                pdf.IO_ONOFFClass.SaveValue(sw);
                                pdf.CloseCond.SaveValue(sw);
                                sw.Write(pdf.PowerPointNo.ToString() + "\t");
                                sw.Write(pdf.SlideNo + "\t");
                                sw.Write(pdf.FilePath + "\t");

                                // The shared pdfWindow supplies the zoom, view mode name and
                                // viewer path, so these are the same for every PDF function in the
                                // project.
                                sw.Write(FuncClass_Pdf.pdfWindow.ZoomValue.ToString() + "\t");
                                sw.Write(FuncClass_Pdf.pdfWindow.ViewModeValue.ToString() + "\t");
                                sw.Write(FuncClass_Pdf.pdfWindow.FilePath + "\t");


                                // The viewer's rectangle is copied into this function's
                                // WinLocation, so every PDF function saves the same position.
                                pdf.WinLocation.Left = FuncClass_Pdf.pdfWindow.Left;
                                pdf.WinLocation.Top = FuncClass_Pdf.pdfWindow.Top;
                                pdf.WinLocation.Width = FuncClass_Pdf.pdfWindow.Width;
                                pdf.WinLocation.Height = FuncClass_Pdf.pdfWindow.Height;

                                if (FuncClass_Pdf.pdfWindow != null)
                                {
                                    CommonData.WindowLocationSave(pdf.WinLocation, FuncClass_Pdf.pdfWindow);
                                }

                                // The open flag is 1 when the shared viewer is Visible, whereas
                                // the other types test their own window for null.
                                sw.Write((FuncClass_Pdf.pdfWindow.Visibility == Visibility.Visible ? 1 : 0).ToString() + "\t");
                                sw.Write(pdf.WinLocation.Left.ToString() + "\t"
                                    + pdf.WinLocation.Top.ToString() + "\t"
                                    + pdf.WinLocation.Width.ToString() + "\t"
                                    + pdf.WinLocation.Height.ToString()
                                    );
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_MACRO:
                                FuncClass_Macro mac = (FuncClass_Macro)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                mac.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(mac.FilePath + "\t");
                                sw.Write(mac.MethodName + "\t");
                                sw.Write(mac.SelectIndex.ToString() + "\t");
                                sw.Write(mac.BackOrShow.ToString() + "\t");

                                // The argument count, then four fields per argument, each argument
                                // preceded by a tab and no tab after the last No.
                                sw.Write(mac.ArgumentData.Count);
                                for (int i = 0; i < mac.ArgumentData.Count; i++)
                                {
                                    sw.Write("\t");
                                    mac.ArgumentData[i].FixTxtData.SaveValue(sw);
                                    sw.Write(mac.ArgumentData[i].Type.ToString() + "\t");
                                    sw.Write(mac.ArgumentData[i].No);
                                }
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_CTTOMEMORY:
                                FuncClass_CtToMemory ctmem= (FuncClass_CtToMemory)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                ctmem.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(ctmem.MemoryName + "\t");
                                sw.Write(ctmem.Index.ToString() + "\r\n");
                                break;
                            case Common.EM_FUNCTION_MEMORYTOCT:
                                FuncClass_MemoryToCt memct = (FuncClass_MemoryToCt)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sw.Write(memct.MemoryName + "\t");
                                sw.Write(memct.Index.ToString() + "\t");
                                sw.Write(memct.ONOFF.ToString() + "\t");
                                memct.EtherOutputData.SaveValue(sw, true);
                                break;
                            case Common.EM_FUNCTION_EXE:
                                FuncClass_Exe exe = (FuncClass_Exe)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                exe.IO_ONOFFClass.SaveValue(sw);
                                exe.CloseCond.SaveValue(sw);
                                sw.Write(exe.FilePath + "\t");
                                sw.Write(exe.CloseEna.ToString() + "\r\n");
                                break;
                            case Common.EM_FUNCTION_CTTOEXCEL:
                                FuncClass_CtToExcel cttoexc = (FuncClass_CtToExcel)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                cttoexc.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(cttoexc.FileName + "\t");
                                sw.Write(cttoexc.FilePath + "\t");
                                sw.Write(cttoexc.Cell.ToString() + "\t");
                                sw.Write(cttoexc.TxtStatus.ToString() + "\t");
                                cttoexc.FixTxtData.SaveValue(sw);
                                sw.Write(cttoexc.DirectValue + "\t");
                                sw.Write(cttoexc.ControllerData.CtNo.ToString() + "\t");
                                cttoexc.ControllerData.ItemData.SaveValue(sw);
                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_EXCELTOCT:
                                FuncClass_ExcelToCt excttoexc = (FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                sw.Write(excttoexc.FileName + "\t");
                                sw.Write(excttoexc.FilePath + "\t");
                                sw.Write(excttoexc.Cell.ToString() + "\t");
                                sw.Write(excttoexc.TxtStatus.ToString() + "\t");
                                excttoexc.FixTxtData.SaveValue(sw);
                                sw.Write(excttoexc.DirectValue + "\t");
                                excttoexc.EtherOutputData.SaveValue(sw, false);

                                sw.Write(excttoexc.ControllerData.CtNo.ToString() + "\t");
                                excttoexc.ControllerData.ItemData.SaveValue(sw);

                                sw.Write("\r\n");
                                break;
                            case Common.EM_FUNCTION_SAFIE:
                                FuncClass_Safie saf = (FuncClass_Safie)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                saf.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(Convert.ToInt32(saf.LogItem.Header).ToString() + "\t");
                                sw.Write(saf.LogItem.LogItem.ToString() + "\t");
                                sw.Write(saf.LogItem.LogItem_txt.ToString() + "\t");
                                sw.Write(saf.FilePath + "\t");
                                sw.Write(saf.FileNo.ToString() + "\t");
                                sw.Write(saf.FileIndex.ToString() + "\t");

                                sw.Write(saf.CameraID + "\t");
                                // BeforeSec is written with an s prefix. ReadFile uses that prefix
                                // to tell this layout from lines that put the log count at this
                                // field.
                                sw.Write("s" + saf.BeforeSec.ToString() + "\t");

                                sw.Write(saf.LogItem.LogItem_ControllerData.Count().ToString() + "\t");
                                for (int nAttach = 0; nAttach < saf.LogItem.LogItem_ControllerData.Count; nAttach++)
                                {
                                    sw.Write(saf.LogItem.LogItem_ControllerData[nAttach].CtNo.ToString() + "\t");
                                    saf.LogItem.LogItem_ControllerData[nAttach].ItemData.SaveValue(sw);
                                }
                                sw.Write("End" + "\r\n");
                                break;
                            case Common.EM_FUNCTION_IO:

                                FuncClass_Display data_Disp = (FuncClass_Display)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];
                                data_Disp.IO_ONOFFClass.SaveValue(sw);
                                sw.Write(data_Disp.Kind.ToString() + "\t");
                                sw.Write(data_Disp.No.ToString() + "\t");
                                sw.Write(data_Disp.OutputOK.ToString() + "\t");
                                // No1 and No2 are written directly here; they are the two fields
                                // ReadFile reads back with FixTxtData.ReadValue at index 10.
                                sw.Write(data_Disp.FixTxtData.No1.ToString() + "\t");
                                sw.Write(data_Disp.FixTxtData.No2.ToString() + "\t");
                                sw.Write(data_Disp.FontSize.ToString() + "\t");
                                sw.Write(data_Disp.SerMae + "\t");
                                sw.Write(data_Disp.SerUshiro + "\t");
                                if (data_Disp.DispWindow != null)
                                {
                                    CommonData.WindowLocationSave(data_Disp.WinLocation, data_Disp.DispWindow);
                                }
                                sw.Write((data_Disp.DispWindow == null ? 0 : 1).ToString() + "\t"
                                    + data_Disp.WinLocation.Left.ToString() + "\t"
                                    + data_Disp.WinLocation.Top.ToString() + "\t"
                                    + data_Disp.WinLocation.Width.ToString() + "\t"
                                    + data_Disp.WinLocation.Height.ToString()
                                    );
                                // This tab joins the location to the graph fields, which ReadFile
                                // looks for at 20 to 23 when the line has more than 23 fields.
                                sw.Write("\t");
                                sw.Write(data_Disp.CountorGraph.ToString() + "\t");
                                sw.Write(data_Disp.MaxValue.ToString() + "\t");
                                sw.Write(data_Disp.IntervalValue.ToString() + "\t");
                                sw.Write(data_Disp.NowValue.ToString() + "\t");
                                sw.Write(data_Disp.FreeTitleEna.ToString() + "\t");
                                sw.Write(data_Disp.FreeTitle + "\r\n");


                                break;

                            case Common.EM_FUNCTION_ETHERWRITE:
                                FuncClass_EtherWrite data_EtherWrite = (FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[nCt].FunctionData[nData];

                                // EtherWrite writes Cond before the IO block, which is why
                                // ReadFile starts IO_ONOFFClass at field 2 for this type.
                                sw.Write(data_EtherWrite.Cond.ToString() + "\t");

                                data_EtherWrite.IO_ONOFFClass.SaveValue(sw);
                                data_EtherWrite.DispItem.SaveValue(sw);
                                sw.Write(data_EtherWrite.Contents + "\t");
                                sw.Write(data_EtherWrite.Value.ToString() + "\t");
                                sw.Write(data_EtherWrite.FixTxtData.No1.ToString() + "\t");
                                sw.Write(data_EtherWrite.FixTxtData.No2.ToString() + "\t");
                                sw.Write(data_EtherWrite.FilePath + "\t");
                                sw.Write(data_EtherWrite.SelectNo.ToString() + "\t");
                                sw.Write(Convert.ToInt32(data_EtherWrite.Move).ToString() + "\t");
                                sw.Write(data_EtherWrite.FreeTitleEna.ToString() + "\t");
                                sw.Write(data_EtherWrite.FreeTitle);

                                sw.Write("\r\n");


                                break;
                        }
                    }
                }

                // Written after the last controller. ReadFile's controller loop stops at this
                // marker if the count overstated the controllers; otherwise the marker is skipped
                // as an unknown line.
                sw.Write("[Machine Data End]" + "\r\n");
                sw.Write("\r\n");

                // Only non-empty memos are written, each as controller index, address type, item
                // index, a local ID or a blank, and the memo text.
                sw.Write("[Comment Data]" + "\r\n");
                //****************** Memoの記入した部分をデータとして保存 ******************//
                for (int nCt = 0; nCt < MotoData.m_CommonData.lstCtrlData.Count; nCt++)
                {
                    //SIO-X/IN
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.IN.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.IN[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_IN).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.IN[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/OUT
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.OUT.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.OUT[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_OUT).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.OUT[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/FLAG
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.FLAG.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.FLAG[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_FLAG).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.FLAG[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/ETHER
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.Ether.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.Ether[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_ETHER).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.SiO_Data.Ether[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/TMR
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.TMR.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.TMR[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_TMR).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.TMR[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/CNT
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.CNT.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.CNT[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_CNT).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.CNT[m].Memo + "\r\n");
                        }
                    }
                    //SIO-X/SER
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.SER.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.SER[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_SER).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.SER[m].Memo + "\r\n");
                        }
                    }
                    //Global/GflagMIO
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_GFLAG.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_GFLAG[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_GFLAG).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_GFLAG[m].Memo + "\r\n");
                        }
                    }
                    //Global/MIO_IN
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_IN.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_IN[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_IN).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_IN[m].Memo + "\r\n");
                        }
                    }
                    //Global/MIO_OUT
                    for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_OUT.Count; m++)
                    {
                        if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_OUT[m].Memo != "")
                        {
                            sw.Write(nCt.ToString() + "\t"
                            + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_OUT).ToString() + "\t"
                            + m.ToString() + "\t"
                            + "\t"
                            + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_OUT[m].Memo + "\r\n");
                        }
                    }
                    //局所変数
                    for (int LocalNo = 0; LocalNo < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data.Count; LocalNo++)
                    {
                        //LOC_MIO_IN
                        for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].IN.Count; m++)
                        {
                            // Local MiO_ID entries put the block index LocalNo in field 3, which
                            // the three local types in ReadFile use to choose the block.
                            if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].IN[m].Memo != "")
                            {
                                sw.Write(nCt.ToString() + "\t"
                                + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_IN).ToString() + "\t"
                                + m.ToString() + "\t"
                                + LocalNo.ToString() + "\t"
                                + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].IN[m].Memo + "\r\n");
                            }
                        }
                        //LOC_MIO_OUT
                        for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].OUT.Count; m++)
                        {
                            if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].OUT[m].Memo != "")
                            {
                                sw.Write(nCt.ToString() + "\t"
                                + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_OUT).ToString() + "\t"
                                + m.ToString() + "\t"
                                + LocalNo.ToString() + "\t"
                                + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].OUT[m].Memo + "\r\n");
                            }
                        }
                        //LOC_MIO_FLAG
                        for (int m = 0; m < MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].FLAG.Count; m++)
                        {
                            if (MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].FLAG[m].Memo != "")
                            {
                                sw.Write(nCt.ToString() + "\t"
                                + ((Int32)Common.EM_ADDRESS_TYPE.EldaRa_STATUS_MiO_ID_FLAG).ToString() + "\t"
                                + m.ToString() + "\t"
                                + LocalNo.ToString() + "\t"
                                + MotoData.m_CommonData.lstCtrlData[nCt].IOData.MiO_ID_Data[LocalNo].FLAG[m].Memo + "\r\n");
                            }
                        }
                    }
                }
                // The end marker that ReadFile's comment loop waits for.
                sw.Write("[Comment Data End]" + "\r\n");
                retv = true;
                // The project path becomes the file just written, so later plain saves go to it.
                MotoData.m_CommonData.ReadFileData.FilePath = strFileName;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            // The writer is closed after the try, both on success and after a handled exception,
            // which flushes whatever was written.
            if (sw != null)
                sw.Close();

            return retv;
        }


        /// <summary>
        /// Lets a control accept a dropped file. A .ioxm project is loaded, and controller program
        /// files (.eldara, .sio, .mio, .miox) go to ControllerDataClass.ReadPjFile. Drops are ignored
        /// while ConnectionStatusData.Connect is true.
        /// </summary>
        public static void EnableDragDrop(Control control)
        {
            control.AllowDrop = true;
            // Marks file drops as copies. Handled is set for every drag-over, with or without
            // files, so later handlers of the event do not run.
            control.PreviewDragOver += (s, e) =>
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            };

            control.PreviewDrop += (s, e) =>
            {
                if (MotoData.m_CommonData.ConnectionStatusData.Connect)
                {
                    return;
                }
                else
                {
                    if (e.Data.GetDataPresent(DataFormats.FileDrop))
                    {
                        string[] dropFiles = (string[])e.Data.GetData(DataFormats.FileDrop);
                        // Only the first file counts when several are dropped. Extensions are
                        // compared case-sensitively, so a name ending in .IOXM is ignored.
                        if (dropFiles.Count<string>() > 0)
                        {
                            if (Path.GetExtension(dropFiles[0]) == ".ioxm")
                            {
                                if (CommonData.ReadFile(dropFiles[0]))
                                {
                                    MotoData.m_CommonData.ReadFileData.FilePath = dropFiles[0];
                                    MotoData.m_CommonData.WindowTitleData.SetMainTitle();
                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("ファイル読込みが完了しました。"), LogoutClass.MessageType.Information);
                                }
                            }
                            else if(Path.GetExtension(dropFiles[0]) == ".eldara"
                                || Path.GetExtension(dropFiles[0]) == ".sio"
                                || Path.GetExtension(dropFiles[0]) == ".mio"
                                || Path.GetExtension(dropFiles[0]) == ".miox")
                            {

                                // Controller program files are accepted only while at least one
                                // controller exists.
                                if (MotoData.m_CommonData.lstCtrlData.Count > 0)
                                {
                                    ControllerDataClass.ReadPjFile(dropFiles[0]);
                                }
                            }

                        }
                    }
                }
            };
        }

        //generate
        public static void FileGenerateOpen(int nNo)
        {
            // Edits the file-generation entry at index nNo through the object GetData returns;
            // DataIn writes the result back only on OK. An index outside FileGenerateData throws.
            var window = new JalneZo.Wins.FileGenerateWindow();
            FileGenerateClass data = MotoData.m_CommonData.FileGenerateData[nNo].GetData();
            window.DataContext = data;

            if (window.ShowDialog().Value == true)
            {
                MotoData.m_CommonData.FileGenerateData[nNo].DataIn(data);
            }
        }
        public static void WindowLocationSave(FuncWinLocationiClass LocData, Window window)
        {
            // Copies a window's current position and size into LocData. SaveFile calls this for
            // every open window before writing its location.
            LocData.Left = window.Left;
            LocData.Top = window.Top;
            LocData.Width = window.Width;
            LocData.Height = window.Height;
        }
        public static void WindowLocationRead(FuncWinLocationiClass LocData, Window window)
        {
            // The reverse of WindowLocationSave: applies the stored position and size in LocData
            // to the window.
            window.Left = LocData.Left;
            window.Top = LocData.Top;
            window.Width = LocData.Width;
            window.Height = LocData.Height;
        }
    }
}
