/*
 * Holds one monitored controller's connection settings, I/O data, function list, screen settings
 * and communication state; most property setters call RaisePropertyChanged so each change is
 * announced. ConnectCheck pings the controller, opens a short-lived TCP connection under the
 * shared timeout, and asks RV for model, version and level, storing them only when every step
 * succeeds. CtNameRead builds a display name from those results, and ConnectStart_One shows a
 * status message before running ReadMemoFromCt on a worker thread. SerialReadClass keeps serial
 * receive progress, which Clear resets.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 監視対象リストクラス: 接続先、型式、I/Oデータ、機能、通信の状態
        /// </summary>
        public partial class ControllerDataClass
        {
            /// <summary>
            /// A fresh GUID is made for each instance, but In overwrites it with the source's, so a
            /// copy made that way carries the same identity.
            /// </summary>
            private Guid _GUID = Guid.NewGuid();
            public Guid GUID { get { return _GUID; } set { _GUID = value; RaisePropertyChanged(); } }
            private string _CtrlName = "";
            public string CtrlName { get { return _CtrlName; } set { _CtrlName = value; RaisePropertyChanged(); } }
            private string _CtrlIPAdress = "";
            public string CtrlIPAdress { get { return _CtrlIPAdress; } set { _CtrlIPAdress = value; RaisePropertyChanged(); } }
            private int _CtrlPort = CTRL_PORT;
            public int CtrlPort { get { return _CtrlPort; } set { _CtrlPort = value; RaisePropertyChanged(); } }
            private string _CtrlMacAdress = "";
            public string CtrlMacAdress { get { return _CtrlMacAdress; } set { _CtrlMacAdress = value; RaisePropertyChanged(); } }
            private CtrlTypeNo _CtrlType = CtrlTypeNo.SiO;
            public CtrlTypeNo CtrlType { get { return _CtrlType; } set { _CtrlType = value; RaisePropertyChanged(); } }
            private string _CtVersion = "";
            public string CtVersion { get { return _CtVersion; } set { _CtVersion = value; RaisePropertyChanged(); } }
            /// <summary>
            /// CtlVerLevel (-1: 未確認)
            /// </summary>
            private int _CtrlLevel = -1;
            /// <summary>
            /// Stays -1 until a successful ConnectCheck stores the level reported by RV.
            /// </summary>
            public int CtrlLevel { get { return _CtrlLevel; } set { _CtrlLevel = value; RaisePropertyChanged(); } }

            /// <summary>
            /// コントローラ番号(.ioxmに保存する)
            /// </summary>
            private int _CtrlNo;
            public int CtrlNo { get { return _CtrlNo; } set { _CtrlNo = value; RaisePropertyChanged(); } }
            /// <summary>
            /// lstCtrlDataの中の番号
            /// </summary>
            public int GetCtNo()
            {
                // Returns -1 when the shared list holds no entry equal to this instance, such as
                // an edit copy filled by In that was never added to the list.
                return MotoData.m_CommonData.lstCtrlData.IndexOf(this);
            }

            private All_IO_Data _IOData = new All_IO_Data();
            public All_IO_Data IOData { get { return _IOData; } set { _IOData = value; RaisePropertyChanged(); } }
            private ObservableCollection<FunctionClass> _FunctionData = new ObservableCollection<FunctionClass>();
            public ObservableCollection<FunctionClass> FunctionData { get { return _FunctionData; } set { _FunctionData = value; RaisePropertyChanged(); } }
            private EtherOutputDataClass _EtherOUTPUTData = new EtherOutputDataClass();
            /// <summary>
            /// 最後に書き込んだイーサ出力(変化した時だけ書き込む)
            /// </summary>
            public EtherOutputDataClass EtherOUTPUTData { get { return _EtherOUTPUTData; } set { _EtherOUTPUTData = value; RaisePropertyChanged(); } }

            #region 通信
            /// <summary>
            /// ConnectStatus の値
            /// </summary>
            private int _Connection = (int)ConnectStatus.設定中;
            public int Connection { get { return _Connection; } set { _Connection = value; RaisePropertyChanged(); } }
            /// <summary>
            /// These auto-properties raise no change notification, unlike the properties above.
            /// </summary>
            public TcpClient TcpClient_data { get; set; }
            public NetworkStream NetworkStream_data { get; set; }
            /// <summary>
            /// ポーリングの読出し、書込みコマンドとRUNビットの位置(型式とバージョンで決まる。RVの前はnullで送らない)
            /// </summary>
            public string SendCommand { get; set; }
            public string WriteCommand { get; set; } = "";
            public int RunPlace { get; set; }
            private bool _Run;
            public bool Run { get { return _Run; } set { _Run = value; RaisePropertyChanged(); } }
            public bool BarcodeLogFlg { get; set; }
            public SerialReadClass SerialReadData { get; set; } = new SerialReadClass();

            public bool GetConnect()
            {
                // Only the 通信中 status counts as connected; the initial 設定中 value and every other
                // status give false.
                return Connection == (int)ConnectStatus.通信中;
            }
            /// <summary>
            /// Any nonzero value is true, so 2 gives true, and Connect_BToI turns that back into 1,
            /// not 2.
            /// </summary>
            public static bool Connect_IToB(int value)
            {
                return value != 0;
            }
            public static int Connect_BToI(bool value)
            {
                return value ? 1 : 0;
            }
            #endregion

            #region 画面
            private FuncWinLocationiClass _LocData = new FuncWinLocationiClass();
            public FuncWinLocationiClass LocData { get { return _LocData; } set { _LocData = value; RaisePropertyChanged(); } }
            /// <summary>
            /// The all-monitor view starts with two columns.
            /// </summary>
            private int _AllMonitorCol = 2;
            public int AllMonitorCol { get { return _AllMonitorCol; } set { _AllMonitorCol = value; RaisePropertyChanged(); } }
            public AllMonitorClass AllMonitorData { get; set; }
            /// <summary>
            /// Each controller instance gets its own command objects.
            /// </summary>
            public ICommand CommandMonitorDisp { get; private set; } = new MonitorDispCommander();
            public ICommand CommandCtrlEdit { get; private set; } = new CtrlEditCommander();
            public ICommand CommandCtrlDelete { get; private set; } = new CtrlDeleteCommander();
            public ICommand CommandCtrlConnectTest { get; private set; } = new CtrlConnectTestCommander();
            public ICommand CommandCtrlNameRead { get; private set; } = new CtrlNameReadCommander();
            public ICommand CommandAddFunction { get; private set; } = new AddFunctionCommander();
            public ICommand CommandFunctionDelete { get; private set; } = new FunctionDeleteCommander();
            public ICommand CommandFunctionUp { get; private set; } = new FunctionUpCommander();
            public ICommand CommandFunctionDown { get; private set; } = new FunctionDownCommander();
            public ICommand CommandMemoDisp { get; private set; } = new MemoDispCommander();
            public ICommand CommandMemoCtRead { get; private set; } = new MemoCtReadCommander();
            public ICommand CommandMemoFileRead { get; private set; } = new MemoFileReadCommander();
            public ICommand CommandMemoClear { get; private set; } = new MemoClearCommander();
            #endregion

            /// <summary>
            /// 設定の写し(機能は写さない)
            /// </summary>
            public void In(ControllerDataClass data)
            {
                // Copies identity, connection settings and the last RV results only; CtrlNo,
                // Connection, IOData, FunctionData, screen data and communication objects keep
                // this instance's values.
                GUID = data.GUID;
                CtrlName = data.CtrlName;
                CtrlIPAdress = data.CtrlIPAdress;
                CtrlPort = data.CtrlPort;
                CtrlMacAdress = data.CtrlMacAdress;
                CtrlType = data.CtrlType;
                CtVersion = data.CtVersion;
                CtrlLevel = data.CtrlLevel;
            }

            /// <summary>
            /// 機能リストの表示を更新する(並べ替えの後)
            /// </summary>
            public void FunctionDataRefresh()
            {
                // Raised by name because reordering items inside the existing collection runs no
                // setter, so no notification would be sent otherwise.
                RaisePropertyChanged(nameof(FunctionData));
            }

            /// <summary>
            /// 機能を複写して末尾に加える
            /// </summary>
            public void FunctionCopy(FunctionClass data)
            {
                // The copy gets a new FunctionGuid so it is distinct from the original, then goes
                // to the end of the list.
                FunctionClass copy = data.Copy();
                copy.FunctionGuid = Guid.NewGuid();
                FunctionData.Add(copy);
            }

            /// <summary>
            /// コントローラからのメモ読出しを別スレッドで行う
            /// </summary>
            public static async Task ConnectStart_One()
            {
                // The message is shown on the caller's thread before the work moves to the thread
                // pool; awaiting completes only after ReadMemoFromCt returns, and any exception it
                // throws surfaces at the await.
                MotoData.m_CommonData.MessageText.MsgShow(App.GetWord("接続確認中..."));
                await Task.Run(() => ReadMemoFromCt());
            }

            /// <summary>
            /// 接続テスト: ping、TCP接続、RVで型式とバージョンを確認し、このデータに入れる
            /// </summary>
            public bool ConnectCheck()
            {
                // A failed ping returns false at once, without a TCP attempt or a log entry.
                if (!ConnectionStatusClass.PingSimple(CtrlIPAdress, MotoData.m_CommonData.TimeoutData.Timeout))
                {
                    return false;
                }
                // The using block disposes this test client on every return path; it is separate
                // from TcpClient_data and NetworkStream_data.
                using (TcpClient tc = new TcpClient())
                {
                    try
                    {
                        // Wait takes milliseconds; if the connect has not finished in time the
                        // method returns false, and a connect that fails before then throws, which
                        // the catch below logs.
                        if (!tc.ConnectAsync(CtrlIPAdress, CtrlPort).Wait(MotoData.m_CommonData.TimeoutData.Timeout))
                        {
                            return false;
                        }
                        NetworkStream ns = tc.GetStream();
                        // Both timeouts bound the RV exchange so a silent controller cannot block
                        // the read or write indefinitely.
                        ns.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                        ns.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                        // With no list entry (-1) a checking RV call stores nothing and is true only
                        // when a model was recognised.
                        if (!ConnectionStatusClass.RV(ns, -1, true, true, out CtrlTypeNo type, out string version, out int level))
                        {
                            return false;
                        }
                        // The model, version and level are written only after RV succeeds, so a
                        // failed check leaves the previous values in place.
                        CtrlType = type;
                        CtVersion = version;
                        CtrlLevel = level;
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions are logged with the address and turned into false; ping and
                        // timeout failures above return false without logging.
                        MotoData.m_CommonData.LogOutDisp.LogOut(CtrlIPAdress + " " + ex.Message, LogoutClass.MessageType.Error);
                        return false;
                    }
                }
            }

            /// <summary>
            /// 名前の読出し: 接続を確かめ、型式とバージョンからなる名前を返す(失敗は"")
            /// </summary>
            public string CtNameRead()
            {
                if (!ConnectCheck())
                {
                    return "";
                }
                // NUL characters are stripped from the joined text, so model SiO with version
                // "1.00\0\0" gives "SiO 1.00"; any failed check gives "" instead.
                return (CtrlType.ToString() + " " + CtVersion).Replace("\0", "");
            }
        }

        /// <summary>
        /// シリアル受信の状態
        /// </summary>
        public class SerialReadClass
        {
            /// <summary>
            /// Holds the serial command values in receive order, with NowCount as the current
            /// position and SerialExist as the flag for serial data.
            /// </summary>
            public List<int> lstSerialCommand { get; set; } = new List<int>();
            public int NowCount { get; set; }
            public bool SerialExist { get; set; }
            public void Clear()
            {
                // Empties the command list and resets the count and flag together so no state is
                // left from an earlier receive.
                lstSerialCommand.Clear();
                NowCount = 0;
                SerialExist = false;
            }
        }
    }
}
