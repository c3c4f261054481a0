/*
 * Templated control that reads logged records from a controller's SD card over TCP into a
 * UserDataGrid, clears that card, and saves what was read as a CSV file. OnApplyTemplate wires the
 * template's buttons to handlers. Each handler resets or reuses the shared strReceiveData list and
 * the nRow start index, then starts SDMonitor or SD_Delete on a worker thread through Task.Run.
 * Both workers raise SD_Connect_Flg and wait for it to reach 2, use the controller's existing
 * stream or open their own, then exchange text commands that open SD access with @W101 and close
 * it with @W100. The workers change the UI through the Dispatcher, and the bRead flag carries a
 * cancel request from the Cancel button into the read loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.Gauge;
using Microsoft.Win32;
using JalneZo.Themes.UserControls;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class DisplayFunc_Disp : Control
    {
        static DisplayFunc_Disp()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayFunc_Disp), new FrameworkPropertyMetadata(typeof(DisplayFunc_Disp)));

        }

        /// <summary>
        /// Index into MotoData.m_CommonData.lstCtrlData of the controller this control talks to. It
        /// is taken from the grid's DataContext in OnApplyTemplate and copied into a local at the
        /// start of each worker.
        /// </summary>
        private int m_CtNo = 0;
        private UserDataGrid dataGrid;
        Button btnAll;
        Button btnOnly;
        Button btnCancel;
        Button btnClaer;
        Button btnDelete;
        Button btnSave;
        Label lblbyte;
        Common.FuncClass_Display datacontext;
        /// <summary>
        /// Zero-based record index where SDdata_Read starts. It is 0 for a full read or a clear,
        /// and the grid's current row count for an incremental read; a negative value is treated as
        /// 0.
        /// </summary>
        int nRow = 0;
        /// <summary>
        /// Cleared by the Cancel button, by a card status or read error, or by declining the read
        /// prompt. SDdata_Read checks it before each part request, and each worker's finally block
        /// picks its finished or aborted log message from it and then sets it back to true.
        /// </summary>
        bool bRead = true;
        /// <summary>
        /// Records read so far, one CSV line each. BtnUpdate_Click makes this the same list object
        /// as the grid's, BtnUpdateAll_Click replaces it with a new empty list, and SDMonitor
        /// appends to it and hands it to the grid.
        /// </summary>
        List<string> strReceiveData = new List<string>();

        /// <summary>
        /// Looks up the template parts by name and subscribes their Click handlers. The template
        /// must provide every named part, because a missing part leaves its field null and the next
        /// line dereferences it.
        /// </summary>
        public override void OnApplyTemplate()
        {
            
            base.OnApplyTemplate();

            btnAll = GetTemplateChild("btnUpdateAll") as Button;
            btnAll.Click += BtnUpdateAll_Click;

            btnOnly = GetTemplateChild("btnUpdate") as Button;
            btnOnly.Click += BtnUpdate_Click;

            btnCancel = GetTemplateChild("btnUpdateCancel") as Button;
            btnCancel.Click += BtnUpdateCancel_Click;

            lblbyte = GetTemplateChild("byte") as Label;

            // The names are crossed: btnDelete holds the part named btnClear and runs
            // BtnClear_Click, while btnClaer holds the part named btnNew and runs BtnNew_Click.
            btnDelete = GetTemplateChild("btnClear") as Button;
            btnDelete.Click += BtnClear_Click;


            btnClaer = GetTemplateChild("btnNew") as Button;
            btnClaer.Click += BtnNew_Click;

            btnSave = GetTemplateChild("btnSave") as Button;
            btnSave.Click += BtnSave_Click;
            dataGrid = GetTemplateChild("GridData") as UserDataGrid;
            // The grid's DataContext must be a Common.FuncClass_Display because of this cast. The
            // label's DataContext is cast the same way and becomes the target of the ReadCount
            // progress text.
            m_CtNo = ((Common.FuncClass_Display)dataGrid.DataContext).CtNo;

            datacontext = (Common.FuncClass_Display)lblbyte.DataContext;
        }

        /// <summary>
        /// The confirmation warns that the controller's RUN stops and other communication halts. On
        /// OK, SD_Delete starts in the background, and both the local list and the grid's list are
        /// emptied at once without waiting for the task.
        /// </summary>
        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(App.GetWord("SDカードのデータを初期化します。よろしいですか？") + "\r\n" + App.GetWord("コントローラのRUNがSTOPし、他のすべての通信が停止します。"), "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
            {
                // Resetting nRow makes a later incremental read start from the first record again.
                nRow = 0;
                strReceiveData = new List<string>();
                Task task = ConnectStart_Clear();
                strReceiveData.Clear();
                dataGrid.strReceiveData.Clear();
                dataGrid.Update();
            }
        }

        /// <summary>
        /// Full read: starts at record 0 with a new empty list. SDMonitor later hands that list to
        /// the grid, which replaces whatever the grid showed.
        /// </summary>
        private void BtnUpdateAll_Click(object sender, RoutedEventArgs e)
        {
            nRow = 0;
            strReceiveData = new List<string>();
            Task task = ConnectStart_One();
        }

        /// <summary>
        /// Incremental read: starts after the rows the grid already holds and appends to the grid's
        /// own list. Example: with 5 rows shown and 8 records on the card, record indexes 5 to 7
        /// are requested.
        /// </summary>
        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            nRow = dataGrid.DataRows();
            strReceiveData = dataGrid.strReceiveData;
            Task task = ConnectStart_One();
        }

        /// <summary>
        /// Only raises the cancel request. SDdata_Read sees it before its next part request and
        /// returns what it has; SD_Delete uses it only to choose its final log message.
        /// </summary>
        private void BtnUpdateCancel_Click(object sender, RoutedEventArgs e)
        {
            bRead = false;
        }

        /// <summary>
        /// Clears the loaded records from both lists after confirmation. Nothing is sent to the
        /// controller, and nRow is left unchanged.
        /// </summary>
        private void BtnNew_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show(App.GetWord("読込んだデータを初期化します。よろしいですか？"), "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
            {
                strReceiveData.Clear();
                dataGrid.strReceiveData.Clear();
                dataGrid.Update();
            }
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is saved while the list is empty; only a message is shown.
            if (strReceiveData.Count == 0)
            {
                MessageBox.Show(App.GetWord("読込みデータがありません。"));
            }
            else
            {
                SaveFileDialog sfd = new SaveFileDialog();
                // The suggested name is the current time from year down to milliseconds as 17
                // digits, plus .csv. Cancelling the dialog writes nothing.
                sfd.FileName = DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".csv";

                sfd.Filter = "CSV File(*.csv)|*.csv";
                bool? result = sfd.ShowDialog();
                if (result == true)
                {
                   

                    WriteCsv(sfd.FileName, strReceiveData);

                    MessageBox.Show(App.GetWord("ファイル保存が完了しました。"));
                }
                else
                {

                }
            }
        }

        /// <summary>
        /// CSVファイルに文字列を出力する
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="lines"></param>
        /// <param name="encode">文字コードを指定 指定しない場合はshift-jis</param>
        /// <param name="append">追加書き込み true:する/ false:しない</param>
        private void WriteCsv(string filename, IEnumerable<string> lines, bool append = false, string encode = "shift-jis")
        {
            // Writes each string as one line, unchanged and without quoting, in the given
            // encoding, so the CSV is Shift-JIS by default. With append false an existing file is
            // overwritten, and the using block closes the writer even if a write throws.
            using (var sw = new System.IO.StreamWriter(filename, append, Encoding.GetEncoding(encode)))
            {
                foreach (string line in lines)
                {
                    sw.WriteLine(line);
                }
            }
        }


        /// <summary>
        /// Runs SDMonitor on a thread-pool thread so its blocking network calls and busy wait stay
        /// off the UI thread. The click handlers only store the returned task and never await it.
        /// </summary>
        public async Task ConnectStart_One()
        {
            await Task.Run(() => SDMonitor());
        }

        /// <summary>
        /// Runs SD_Delete on a thread-pool thread in the same way as ConnectStart_One.
        /// </summary>
        public async Task ConnectStart_Clear()
        {
            await Task.Run(() => SD_Delete());
        }

        /// <summary>
        /// Disables the buttons and confirms with the user, then obtains a stream to the
        /// controller. It reads the records through SDdata_Read and pushes them to the grid. Every
        /// path after the check below, including cancel and connection failure, ends in the finally
        /// block that re-enables the buttons and logs the outcome.
        /// </summary>
        public void SDMonitor()
        {
            // Returning here, before the try, skips the finally block, so no button state changes
            // and no log is written when the template was never applied.
            if (dataGrid == null)
            {
                return;
            }

            int nCt = m_CtNo;
            // True only when this method opened its own TcpClient. The finally block closes tc and
            // ns only then, which leaves the controller's shared stream open.
            bool bdisconnect = false;

            NetworkStream ns = null;
            TcpClient tc = null;
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnAll.IsEnabled = false;
                    btnOnly.IsEnabled = false;
                    btnClaer.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                }
                ));

                // The prompt warns that the controller's RUN stops and all other communication
                // halts. Declining sets bRead to false, so the finally block logs the aborted
                // message and re-enables the buttons.
                if (MessageBox.Show(App.GetWord("コントローラのRUNがSTOPし、他のすべての通信が停止します。")
                        + "\r\n\r\n" + App.GetWord("SDカードからデータを読み込みますか？") + "\r\n"
                        , "", MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) == MessageBoxResult.OK)
                {
                    this.Dispatcher.BeginInvoke(new Action(() => { btnCancel.IsEnabled = true; }));
                   

                    // Setting 1 requests the link for SD access, and the loop below spins without
                    // sleeping until the flag reaches 2. When no connection is active, the flag is
                    // set to 2 here so the loop exits at once.
                    MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 1;
                    if (!MotoData.m_CommonData.ConnectionStatusData.Connect)
                    {
                        MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 2;
                    }
                    while (MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg < 2)
                    {

                    }

                    // Reuses the controller's open stream when it is writable, shortening its
                    // timeouts to 3 seconds. SDdata_Read's finally block sets them back to
                    // TimeoutData.Timeout.
                    if (MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data != null && MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.CanWrite == true)
                    {
                        ns = MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data;
                        ns.ReadTimeout = 3000;
                        ns.WriteTimeout = 3000;
                    }
                    else
                    {
                        // Otherwise the controller must answer a 3-second ping. A new TcpClient is
                        // then connected, and the method gives up if ConnectAsync has not finished
                        // within 3 seconds.
                        if (Common.ConnectionStatusClass.PingSimple(MotoData.m_CommonData.lstCtrlData[nCt].CtrlIPAdress, 3000))
                        {
                            bdisconnect = true;
                            tc = new TcpClient();
                            try
                            {
                                if (!tc.ConnectAsync(MotoData.m_CommonData.lstCtrlData[nCt].CtrlIPAdress, MotoData.m_CommonData.lstCtrlData[nCt].CtrlPort).Wait(3000))
                                {
                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                                    return;
                                }
                                tc.ReceiveTimeout = 3000;
                                tc.SendTimeout = 3000;
                                ns = tc.GetStream();

                                ns.ReadTimeout = 3000;
                                ns.WriteTimeout = 3000;


                               

                                try
                                {
                                    // The version query on the new connection stores the version
                                    // text with CR and LF removed, plus the controller level.
                                    // SDdata_Read uses that level to choose byte reads for levels
                                    // 16 and 17.
                                    Common.ControllerDataClass.CtrlTypeNo CtType = Common.ControllerDataClass.CtrlTypeNo.SiO;
                                    string strRVdata = "";
                                    int ControllerLevel = -1;
                                    /*バージョンの取得*/
                                    if (Common.ConnectionStatusClass.RV(ns, nCt, Common.ControllerDataClass.Connect_IToB(1), true, out CtType, out strRVdata, out ControllerLevel))
                                    {
                                        MotoData.m_CommonData.lstCtrlData[nCt].CtVersion = strRVdata.Replace("\r","").Replace("\n", "");
                                        MotoData.m_CommonData.lstCtrlData[nCt].CtrlLevel = ControllerLevel;
                                    }
                                    else
                                    {
                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                                        return;
                                    }

                                }
                                catch (Exception exs)
                                {
                                    // A failed version query closes the new client and stream here
                                    // and returns. The finally block then runs and finds both
                                    // already null.
                                    Console.WriteLine(exs.Message);

                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);



                                    if (tc != null)
                                    {
                                        tc.Close();
                                        tc = null;
                                    }
                                    if (ns != null)
                                    {
                                        ns.Close();
                                        ns = null;
                                    }
                                    return;
                                }

                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                                if (tc != null)
                                {
                                    tc.Close();
                                    tc = null;
                                }
                                if (ns != null)
                                {
                                    ns.Close();
                                    ns = null;
                                }

                                return;
                            }
                        }
                        else
                        {
                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                            if (tc != null)
                            {
                                tc.Close();
                                tc = null;
                            }
                            if (ns != null)
                            {
                                ns.Close();
                                ns = null;
                            }

                            return;
                        }
                    }
                    // Progress is logged with the Error message type, as are the completion
                    // messages in the finally block.
                    MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SD読込み中..."), Common.LogoutClass.MessageType.Error);

                    // Appends to whichever list the click handler left in strReceiveData, so an
                    // incremental read extends the grid's rows and a full read fills a new list.
                    // The grid then takes that list and refreshes.
                    strReceiveData.AddRange(SDdata_Read(nCt, ns));
                    dataGrid.strReceiveData = strReceiveData;
                    dataGrid.Update();
                }
                else
                {
                    bRead = false;
                    return;
                }
            }  catch (Exception ex)
            {
                // Any other error is shown in a message box, and the finally block still runs.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // An early return also gives the link back to the polling.
                MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 0;
                if (bdisconnect)
                {
                    if (tc != null)
                    {
                        tc.Close();
                        tc = null;
                    }
                    if (ns != null)
                    {
                        ns.Close();
                        ns = null;
                    }

                }
                // Queued to the UI thread, this restores the buttons and turns Cancel off again.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnAll.IsEnabled = true;
                    btnOnly.IsEnabled = true;
                    btnCancel.IsEnabled = false;
                    btnClaer.IsEnabled = true;
                    btnDelete.IsEnabled = true;
                    btnSave.IsEnabled = true;
                }
                    ));


                // Clears the n/total progress text, logs finished or aborted according to bRead,
                // then resets bRead for the next run.
                datacontext.ReadCount = "";
                if (bRead == true)
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SD読込みが終了しました。"), Common.LogoutClass.MessageType.Error);
                }
                else
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SD読込みを中止しました。"), Common.LogoutClass.MessageType.Error);
                }
                    bRead = true;
            }
        }


        public void SD_Delete()
        {

            bool bdisconnect = false;
            int nCt = m_CtNo;

            NetworkStream ns = null;
            TcpClient tc = null;
            try
            {
                // Unlike SDMonitor, Cancel is enabled in the same step that disables the other
                // buttons.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnAll.IsEnabled = false;
                    btnOnly.IsEnabled = false;
                    btnClaer.IsEnabled = false;
                    btnDelete.IsEnabled = false;
                    btnSave.IsEnabled = false;
                    btnCancel.IsEnabled = true;
                }
       ));



                // Same link request and spin as in SDMonitor: the flag must reach 2 before the
                // controller is addressed.
                MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 1;
                if (!MotoData.m_CommonData.ConnectionStatusData.Connect)
                {
                    MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 2;
                }
                while (MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg < 2)
                {

                }

                string cmdreceive;
                // Stream selection and connection follow SDMonitor: the shared stream if writable,
                // otherwise ping then a new TcpClient with 3-second limits.
                if (MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data != null && MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.CanWrite == true)
                {
                    ns = MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data;
                    ns.ReadTimeout = 3000;
                    ns.WriteTimeout = 3000;
                }
                else
                {
                    if (Common.ConnectionStatusClass.PingSimple(MotoData.m_CommonData.lstCtrlData[nCt].CtrlIPAdress, 3000))
                    {
                        bdisconnect = true;
                        tc = new TcpClient();
                        try
                        {
                            if (!tc.ConnectAsync(MotoData.m_CommonData.lstCtrlData[nCt].CtrlIPAdress, MotoData.m_CommonData.lstCtrlData[nCt].CtrlPort).Wait(3000))
                            {
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                                return;
                            }
                            tc.ReceiveTimeout = 3000;
                            tc.SendTimeout = 3000;
                            ns = tc.GetStream();

                            ns.ReadTimeout = 3000;
                            ns.WriteTimeout = 3000;

                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                            if (tc != null)
                            {
                                tc.Close();
                                tc = null;
                            }
                            if (ns != null)
                            {
                                ns.Close();
                                ns = null;
                            }

                            return;
                        }
                    }
                    else
                    {
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + App.GetWord("が見つかりません。"), Common.LogoutClass.MessageType.Error);
                        if (tc != null)
                        {
                            tc.Close();
                            tc = null;
                        }
                        if (ns != null)
                        {
                            ns.Close();
                            ns = null;
                        }

                        return;
                    }
                }
                
                MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SDデータ削除中..."), Common.LogoutClass.MessageType.Error);

                // Each command is a text line ending in CR LF. An empty reply to @W101 skips every
                // step below, and the finally block then sends @W100 because the flag is still
                // set.
                cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@W101\r\n", true);
                System.Threading.Thread.Sleep(30);
                if (cmdreceive != "")
                {
                    var cnt = DateTime.Now;
                    cmdreceive = "";
                    // Polls @R10 until characters 4 and 5 are "00" or "40". Gives up silently
                    // after the shared timeout; finally then sends @W100 and resets SD_Connect_Flg.
                    while (cmdreceive == "" || (cmdreceive.Substring(4, 2) != "00" && cmdreceive.Substring(4, 2) != "40"))
                    {
                        Console.WriteLine("Read;" + cmdreceive);
                        cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R10" + "\r\n", true);
                        if (cnt.AddMilliseconds(MotoData.m_CommonData.TimeoutData.Timeout) < DateTime.Now)
                        {
                            return;
                        }
                    }

                    System.Threading.Thread.Sleep(100);
                    //状態チェック
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R32\r\n", true);
                    // A reply that is empty or starts with the echoed command is not read as a
                    // status. Otherwise character 4 is the card state: 0 means no card and 2 means
                    // an access error, and both clear bRead and return. A 1, or any other value,
                    // goes on; for example, "@R321" continues.
                    if (cmdreceive != "" && !cmdreceive.StartsWith("@R32\r\n"))
                    {
                        switch (cmdreceive.Substring(4, 1))
                        {
                            case "0":
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードが挿入されていません。"), Common.LogoutClass.MessageType.Error);
                                bRead = false;
                                return;
                            case "1":
                                break;

                            case "2":
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードのアクセス中にエラーが発生しました。"), Common.LogoutClass.MessageType.Error);
                                bRead = false;
                                return;
                        }
                    }
                    else
                    {
                        Console.WriteLine("f");
                    }
                    //エラーチェック
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R34\r\n", true);
                    // Continues only when the reply is non-empty and is not the echoed command.
                    // Otherwise it logs an access error and returns before the size is read.
                    if (cmdreceive != "" && !cmdreceive.StartsWith("@R34\r\n"))
                    { 
                    
                    }
                    else
                    {
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードのアクセス中にエラーが発生しました。"), Common.LogoutClass.MessageType.Error);
                        return;
                    }

                    //Byte取得
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R33\r\n", true);
                    if (cmdreceive != "" && !cmdreceive.StartsWith("@R33\r\n"))
                    {
                        long lngsize = 0;
                        try
                        {
                            // The size is the 11 hex digits after the 4-character prefix. Example:
                            // digits 0000000C000 are 49152 bytes, shown as "48 KB". A parse
                            // failure leaves lngsize at 0, which is shown as "0 byte".
                            lngsize = Convert.ToInt64(cmdreceive.Substring(4, 11), 16);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        this.Dispatcher.BeginInvoke(new Action(() =>
                         {
                             lblbyte.Content = ToReadableSize(lngsize);
                         }
                            ));

                    }
                    //SDアクセス完了
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@W100\r\n", true);
                    MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 0;
                    if (MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data != null)
                    {
                        // Restores the shared stream's timeouts from the 3 seconds set above to
                        // the general TimeoutData.Timeout value.
                        MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                        MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;

                    }

                }

            }
            catch (Exception ex)
            {
                // Exceptions are shown in a message box, and the finally block still closes access
                // and restores the buttons.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // SD_Connect_Flg is still set only when the access was not ended with @W100 above,
                // so an early return or an error ends it here.
                if (MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg != 0 && ns != null)
                {
                    Common.CTSearchClass.SendData(ns, nCt, "@W100\r\n", true);
                }
                // An early return also gives the link back to the polling.
                MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 0;
                if (bdisconnect)
                {
                    if (tc != null)
                    {
                        tc.Close();
                        tc = null;
                    }
                    if (ns != null)
                    {
                        ns.Close();
                        ns = null;
                    }

                }
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    btnAll.IsEnabled = true;
                    btnOnly.IsEnabled = true;
                    btnCancel.IsEnabled = false;
                    btnClaer.IsEnabled = true;
                    btnDelete.IsEnabled = true;
                    btnSave.IsEnabled = true;
                }
                    ));


                // Here bRead decides only the log message. The @R32 status branches or the Cancel
                // button may have cleared it, and it is reset afterwards.
                datacontext.ReadCount = "";
                if (bRead == true)
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SDデータが削除されました。"), Common.LogoutClass.MessageType.Error);
                }
                else
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[nCt].CtrlName + ":Process:" + App.GetWord("SDデータの削除が中断されました。"), Common.LogoutClass.MessageType.Error);
                }
                bRead = true;
            }
        }


        /// <summary>
        /// Recursively divides by standard until the value is at most standard or the unit reaches
        /// GB, then prints at most two decimals with the unit. Example: 1536 is over 1024, so it
        /// becomes 1.5 at scale 1 and prints "1.5 KB". Exactly 1024 stays "1024 byte" because the
        /// test is &lt;=, and anything past GB stays in GB, such as 5120 GB.
        /// </summary>
        public static string ToReadableSize(double size, int scale = 0, int standard = 1024)
        {
            string[] units = { "byte", "KB", "MB", "GB" };

            if (scale == units.Length - 1 || size <= standard)
            {
                // Zero is printed as a plain 0 rather than through the ".##" pattern.
                if (size == 0)
                {

                    return 0.ToString() + " " + units[scale];
                }
                else
                {
                    return size.ToString(".##") + " " + units[scale];
                }
            }

            return ToReadableSize(size / standard, scale + 1, standard);
        }

        public List<string> SDdata_Read(int nCt, NetworkStream ns)
        {
            List<string> ls = new List<string>();
            string cmdreceive = "";
            try
            {
                
                cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@W101\r\n", true);
                System.Threading.Thread.Sleep(30);
                if (cmdreceive != "")
                {
                    var cnt = DateTime.Now;
                    cmdreceive = "";
                    // Same @R10 wait as in SD_Delete. On timeout this returns the empty list, and
                    // the finally block still closes access.
                    while (cmdreceive == "" || (cmdreceive.Substring(4, 2) != "00" && cmdreceive.Substring(4, 2) != "40"))
                    {
                        Console.WriteLine("Read;" + cmdreceive);
                        cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R10" + "\r\n", true);
                        if (cnt.AddMilliseconds(MotoData.m_CommonData.TimeoutData.Timeout) < DateTime.Now)
                        {
                            return ls;
                        }
                    }
                    System.Threading.Thread.Sleep(100);
                    //状態チェック
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R32\r\n", true);
                    if (cmdreceive != "" && !cmdreceive.StartsWith("@R32\r\n"))
                    {
                        // Character 4 is the card state, as in SD_Delete: 0 or 2 logs, clears
                        // bRead and returns the empty list; other values go on to read.
                        switch (cmdreceive.Substring(4, 1))
                        {
                            case "0":
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードが挿入されていません。"), Common.LogoutClass.MessageType.Error);
                                bRead = false;
                                return ls;
                            case "1":
                                break;

                            case "2":
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードのアクセス中にエラーが発生しました。"), Common.LogoutClass.MessageType.Error);
                                bRead = false;
                                return ls;
                        }
                    }
                    else
                    {
                        Console.WriteLine("f");
                    }

                    //Byte取得
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R33\r\n", true);
                    if (cmdreceive != "" && !cmdreceive.StartsWith("@R33\r\n"))
                    {
                        long lngsize = 0;
                        try
                        {
                            lngsize = Convert.ToInt64(cmdreceive.Substring(4, 11), 16);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                        lblbyte.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            lblbyte.Content = ToReadableSize(lngsize);
                        }
                           ));
                    }

                    //データ件数の取得
                    cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R3100\r\n", true);
                    long lngCnt = 0;
                    try
                    {
                        // The record count is the 16 hex digits after the 6-character prefix.
                        // Example: digits 0000000000000003 give 3 records. A short or non-hex
                        // reply leaves the count at 0, so no record is requested.
                        lngCnt = Convert.ToInt64(cmdreceive.Substring(6, 16), 16);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }


                    // Starting at nRow skips records the grid already holds during an incremental
                    // read.
                    int Read_nRow = nRow;
                    if (Read_nRow < 0)
                    {
                        Read_nRow = 0;
                    }
                    // Stays true while usable replies arrive. An empty reply, or a part 0 reply
                    // without the expected echo, sets it false; the current record then stops, an
                    // access error is logged, bRead is cleared and the record loop ends.
                    bool blFlgNetError = true;
                    for (int nCntData = Read_nRow; nCntData < lngCnt; nCntData++)
                    {
                        // Progress text such as "5/8" counts from the zero-based index of the
                        // record being read.
                        datacontext.ReadCount = nCntData.ToString() + "/" + lngCnt.ToString();

                        StringBuilder stb = new StringBuilder();
                        int Part = 0;
                        string sRow = "";
                        // One record is fetched in parts. Part 0 sends the 1-based record number
                        // as 16 hex digits and must get a reply starting with the echoed "@R3000"
                        // and CR LF. Each later part sends only the part number in hex. Example:
                        // record index 0 sends "@R30000" followed by 0000000000000001, then
                        // "@R30001", and so on.
                        while (blFlgNetError == true)
                        {
                            if (this.bRead == false)
                            {
                                return ls;
                            }
                            if (Part == 0)
                            {
                                sRow = (nCntData + 1).ToString("X16");
                            }
                            else
                            {
                                sRow = "";
                            }
                            // For controller levels 16 and 17, later parts are fetched as bytes
                            // and decoded as UTF-8. When that reply is empty or starts with a zero
                            // byte, cmdreceive keeps its previous value.
                            if ((MotoData.m_CommonData.lstCtrlData[nCt].CtrlLevel == 16 || MotoData.m_CommonData.lstCtrlData[nCt].CtrlLevel == 17) && Part != 0)
                            {
                                byte[] RecvData = Common.CTSearchClass.SendData_Byte(ns, nCt, "@R3000" + Part.ToString("X1") + sRow + "\r\n", true);
                                
                                if ( RecvData.Count() > 0 &&  RecvData[0] != 0)
                                {
                                    cmdreceive = new UTF8Encoding().GetString(RecvData);
                                }

                            }
                            else
                            {
                                cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@R3000" + Part.ToString("X1") + sRow + "\r\n", true);
                            }
                            if (cmdreceive != "")
                            {
                                if (Part == 0)
                                {
                                    if (cmdreceive.StartsWith("@R3000\r\n"))
                                    {
                                        Part++;
                                    }
                                    else
                                    {
                                        blFlgNetError = false;
                                        break;
                                    }
                                }
                                else
                                {
                                    // A part's text runs from index 4 up to the first null
                                    // character. A reply without a null repeats the same part
                                    // request without advancing, until a reply contains one or
                                    // bRead is cleared.
                                    int nNull = cmdreceive.IndexOf('\0');
                                    if (nNull == -1)
                                    {
                                        continue;
                                    }

                                    string partText = cmdreceive.Substring(4, nNull - 4);

                                    stb.Append(partText);

                                    // The character just before the first CR flags continuation: 1
                                    // moves on to the next part, and anything else ends the
                                    // record. Example: a reply whose text ends in "1" before the
                                    // CR requests Part 2.
                                    int nCr = cmdreceive.IndexOf('\r');
                                    if (cmdreceive.Substring(nCr - 1, 1) == "1")
                                    {
                                        Part++;
                                        continue;
                                    }
                                    else
                                    {
                                        break;

                                    }
                                }
                            }
                            else
                            {
                                blFlgNetError = false;
                            }
                        }
                        // Records whose parts gave no text are not added, so the list can hold
                        // fewer entries than were requested.
                        if (stb.ToString() != "")
                        {
                            ls.Add(stb.ToString());
                        }
                        if (blFlgNetError == false)
                        {
                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("SDカードのアクセス中にエラーが発生しました。"), Common.LogoutClass.MessageType.Error);
                            bRead = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception shows its message, and the method still returns the records
                // gathered so far after the finally block.
                MessageBox.Show(ex.Message);
            }
            finally
            {

                // Runs on every exit from the try, including the early returns and a cancel, so
                // the controller always gets @W100 after this method has started.
                cmdreceive = Common.CTSearchClass.SendData(ns, nCt, "@W100\r\n", true);
                MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 0;
                if (MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data != null)
                {
                    MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                    MotoData.m_CommonData.lstCtrlData[nCt].NetworkStream_data.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;

                }

            }
            return ls;
        }
    }

}
