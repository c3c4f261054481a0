/*
 * Backs the controller search screen, holding the networks to scan, the controllers found and a
 * progress value, all raising change notifications. The start command scans on a background task,
 * probing hosts in parallel and adding hits to CtList on the UI thread. Probe reads the MAC and
 * model over TCP within the configured timeout. CTSearchData.TskFlg is shared by the command, the
 * probes and the screen; it both blocks a second scan and stops the running one.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// コントローラサーチ画面: 調べるネットワーク("a.b.c.xxx")、見つかったコントローラ、進み具合
        /// </summary>
        public class SearchWindowClass : NotifyClass
        {
            private ObservableCollection<SearchCtItemClass> _CtList = new ObservableCollection<SearchCtItemClass>();
            public ObservableCollection<SearchCtItemClass> CtList { get { return _CtList; } set { _CtList = value; RaisePropertyChanged(); } }
            private ObservableCollection<string> _IPList = new ObservableCollection<string>();
            public ObservableCollection<string> IPList { get { return _IPList; } set { _IPList = value; RaisePropertyChanged(); } }
            /// <summary>
            /// 進み具合(0～100)
            /// </summary>
            private int _Prog;
            public int Prog { get { return _Prog; } set { _Prog = value; RaisePropertyChanged(); } }
            public CTSearchClass CTSearchData { get; set; } = new CTSearchClass();

            public ICommand CommandSearchStart { get; private set; } = new SearchStartCommander();

            /// <summary>
            /// IPListの各ネットワークの1～254に接続し、MAC(@R16)と型式(@R19)を読めたものをCtListに加える。
            /// 画面を閉じるとTskFlgが落ちて止まる
            /// </summary>
            private class SearchStartCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    SearchWindowClass data = (SearchWindowClass)parameter;
                    // A set TskFlg means a scan is already running, so another click returns
                    // without starting a second one.
                    if (data.CTSearchData.TskFlg)
                    {
                        return;
                    }
                    data.CTSearchData.TskFlg = true;
                    // The networks are copied to an array, so the background task does not read
                    // the collection while the screen edits it.
                    string[] networks = new string[data.IPList.Count];
                    data.IPList.CopyTo(networks, 0);
                    Application app = Application.Current;
                    Task.Run(() =>
                    {
                        try
                        {
                            // Example: two networks give 508 probes, and after 127 of them Prog is
                            // 127*100/508 = 25. Max(total,1) keeps an empty list from dividing by
                            // zero.
                            int total = networks.Length * 254;
                            int done = 0;
                            foreach (string network in networks)
                            {
                                // "a.b.c.xxx" becomes the prefix "a.b.c.", and Parallel.For
                                // supplies hosts 1 to 254 because its upper bound of 255 is
                                // excluded.
                                string prefix = network.Replace("xxx", "");
                                // Hosts are probed 32 at a time, each within the timeout; closing
                                // the window (TskFlg false) stops the remaining ones.
                                Parallel.For(1, 255, new ParallelOptions() { MaxDegreeOfParallelism = 32 }, (host, state) =>
                                {
                                    if (!data.CTSearchData.TskFlg)
                                    {
                                        state.Stop();
                                        return;
                                    }
                                    SearchCtItemClass item = Probe(prefix + host, CTRL_PORT);
                                    if (item != null)
                                    {
                                        // CtList is bound to the screen, so adds go through the
                                        // dispatcher. Controllers appear in the order their probes
                                        // finish, not in address order.
                                        app.Dispatcher.Invoke(() => data.CtList.Add(item));
                                    }
                                    // Interlocked keeps the count exact across parallel probes.
                                    data.Prog = System.Threading.Interlocked.Increment(ref done) * 100 / Math.Max(total, 1);
                                });
                            }
                            data.Prog = 100;
                        }
                        finally
                        {
                            // The flag is cleared even when the scan throws, so the next click can
                            // start again.
                            data.CTSearchData.TskFlg = false;
                        }
                    });
                }
            }

            /// <summary>
            /// 1台を調べる(応答が無い時はnull)
            /// </summary>
            public static SearchCtItemClass Probe(string ip, int port)
            {
                using (TcpClient client = new TcpClient())
                {
                    try
                    {
                        // Wait returns false when the timeout passes first. A refused connection
                        // instead throws AggregateException, which is caught below.
                        if (!client.ConnectAsync(ip, port).Wait(MotoData.m_CommonData.TimeoutData.Timeout))
                        {
                            return null;
                        }
                        string mac = CTSearchClass.MacGet(client, -1, MotoData.m_CommonData.TimeoutData.Timeout);
                        if (mac == "")
                        {
                            return null;
                        }
                        // Reads the model type and version; if the read fails, the host is
                        // dropped.
                        if (!ConnectionStatusClass.RV(client.GetStream(), -1, true, true, out ControllerDataClass.CtrlTypeNo type, out string version, out int level))
                        {
                            return null;
                        }
                        return new SearchCtItemClass() { IP = ip, MAC = mac, Ver0RVName = version, CtrlType = type };
                    }
                    catch (Exception ex)
                    {
                        // Any error while probing counts as no controller at that address.
                        Console.WriteLine(ex.Message);
                        return null;
                    }
                }
            }
        }
    }
}
