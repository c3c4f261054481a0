/*
 * Tracks the controller connection state for data binding and starts the connection work. Setting
 * Connect to true first checks that at least one controller is configured and that SettingCheck
 * passes. It then starts ConnectStart without waiting for it; a failed check shows a message and
 * rolls _Connect and ConnectEna back. Setting Connect to false clears the shared queue.
 * MainEnabled is set to the opposite of Connect, so the main controls are off while connected.
 */
using MimeKit;
using MimeKit.Text;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Remoting.Channels;
using System.Threading.Tasks;
using System.Windows;


namespace JalneZo
{
    public partial class Common : System.ComponentModel.INotifyPropertyChanged
    {
        public partial class ControllerSearchClass_PortTest
        {
            /// <summary>
            /// The field target applies NonSerialized to the delegate field the compiler generates,
            /// so event subscribers are left out of serialization.
            /// </summary>
            [field: NonSerialized]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            private void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
            {
                if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            private void OnPropertyChanged(string name)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
            }

            private void InvokePropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Copying the delegate to a local first means an unsubscribe on another thread
                // between the null check and the call cannot leave a null delegate to invoke.
                System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null) handler(this, e);
            }
        }
        public partial class ConnectionStatusClass : System.ComponentModel.INotifyPropertyChanged
        {
            bool _Connect;

            /// <summary>
            /// コネクトボタン
            /// </summary>
            ///
            public bool ConnectEna
            {
                set { _ConnectEna = value; OnPropertyChanged("ConnectEna"); RaisePropertyChanged("ConnectEna"); }
                get { return _ConnectEna; }
            }
            bool _MainEnabled = true;
            bool _ConnectEna = true;
            Stopwatch SubnetScanClock = new Stopwatch();
            int _SD_Connect_Flg;

            public ConnectionStatusClass()
            {
                // Each slot of ping gets its own Ping instance, because one Ping cannot run two
                // asynchronous sends at once. All instances report to the same completion handler.
                for (int i = 0; i < ping.Count(); i++)
                {
                    ping[i] = new Ping();
                    ping[i].PingCompleted += new PingCompletedEventHandler(Ping_PingCompleted);
                }
            }
            /// <summary>
            /// 接続状態
            /// </summary>
            public bool Connect
            {
                set
                {
                    // Writing the value it already holds does nothing, so a repeated true from the
                    // binding raises no notification and does not start a second connection.
                    if (_Connect != value)
                    {
                        _Connect = value;
                        if (value == true)
                        {
                            // The connect button is disabled before the checks run, and each
                            // failure path below turns it back on.
                            ConnectEna = false;
                            if (MotoData.m_CommonData.lstCtrlData.Count() == 0)
                            {
                                MessageBox.Show(App.GetWord("コントローラが設定されていません。"));
                                _Connect = false;
                                ConnectEna = true;
                                return;
                            }
                            try
                            {
                                if (SettingCheck() == false)
                                {//未入力項目が存在したら、接続ＮＧ

                                    MessageBox.Show(App.GetWord("未設定の項目があります。"));
                                    _Connect = false;
                                    ConnectEna = true;
                                    return;
                                }

                                // The task is not awaited, so the setter returns at once. The
                                // catch only sees exceptions thrown before ConnectMethod first
                                // yields, and later failures do not reach it.
                                Task task = ConnectStart();

                            }
                            catch (Exception ex)
                            {
                                MotoData.m_CommonData.LogOutDisp.LogOut(ex.Message, LogoutClass.MessageType.Error);
                                ConnectEna = true;
                                _Connect = false;
                                MainEnabled = true;
                                return;
                            }
                        }
                        else
                        {
                            // On disconnect, queued data from the session is dropped.
                            MotoData.m_CommonData.QueueData.Clear();
                        }
                        // This is reached only after a successful start or a disconnect. The early
                        // returns above leave MainEnabled unchanged and raise no Connect
                        // notification.
                        MainEnabled = !value;
                        RaisePropertyChanged("Connect");
                    }
                }
                get { return _Connect; }
            }

            public bool MainEnabled
            {
                set { _MainEnabled = value; RaisePropertyChanged("MainEnabled"); }
                get { return _MainEnabled; }
            }


            /// <summary>
            /// SDメモリの接続状態監視
            /// </summary>
            public int SD_Connect_Flg
            {
                set { _SD_Connect_Flg = value; RaisePropertyChanged("SD_Connect_Flg"); }
                get { return _SD_Connect_Flg; }
            }




            /// <summary>
            /// The setter calls this and does not await it; it completes when ConnectMethod
            /// completes.
            /// </summary>
            public async Task ConnectStart()
            {
                await ConnectMethod();
            }
        }
    }
}
