/*
 * Reads the I/O memo texts stored in the controller chosen by TabDisplayData.DisplayNo and, if the
 * user agrees, copies them into that controller's IOData. ReadMemoFromCt pings the controller,
 * opens a TCP connection and runs the RV handshake to learn the controller's type, version and
 * level. It then sends one "@R64" request per page and decodes each reply into a fresh
 * All_IO_Data. Each decoded memo is compared with the stored one, and any difference sets
 * MemoChkFlag. Only when that flag is set is the user asked whether to apply the data through
 * MemoDataIn. The socket, the stream and the waiting message window are released in finally
 * blocks, including after early returns.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using System.Net.Sockets;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Net.NetworkInformation;

namespace JalneZo
{
    public partial class Common : INotifyPropertyChanged
    {
#region コントローラリストクラス

        /// <summary>
        /// 監視対象リストクラス
        /// </summary>
        public partial class ControllerDataClass : INotifyPropertyChanged
        {

            /// <summary>
            /// コントローラからのメモ読出し
            /// </summary>
            #region ReadMemoFromCt
            private static void ReadMemoFromCt()
            {
                // Set only when a decoded memo differs from the stored one at the same index; at
                // the end it decides whether the user is asked to apply anything.
                bool MemoChkFlag = false;
                // Fresh container that collects the memos read from the controller; the stored
                // IOData is not changed until MemoDataIn runs at the end.
                All_IO_Data TmpIOData = new All_IO_Data();
                try
                {
                    // Declared outside the inner try so the finally block below can close whatever
                    // was opened, even after an early return.
                    NetworkStream stream = null;
                    TcpClient Socket = null;

                    try
                    {
                        // A ping is tried first, so an unreachable controller is reported without
                        // waiting on a TCP connect; the same timeout value bounds the ping, the
                        // connect and every read and write.
                        if (ConnectionStatusClass.PingSimple(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlIPAdress, MotoData.m_CommonData.TimeoutData.Timeout))
                        {
#region コントローラと接続

                            Socket = new TcpClient();
                            try
                            {
                                // The task from ConnectAsync is waited on with the timeout, and
                                // Wait returns false if no connection is made in time; the return
                                // then still runs both finally blocks, closing the socket and the
                                // waiting message.
                                if (Socket.ConnectAsync(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlIPAdress, MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlPort).Wait(MotoData.m_CommonData.TimeoutData.Timeout) == false) //接続
                                {
                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                                    return;
                                }
                                // Timeouts are set on both the client and the stream, so a silent
                                // controller makes a read or write throw instead of blocking; that
                                // exception ends in the catch below.
                                Socket.SendTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                Socket.ReceiveTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                stream = Socket.GetStream();
                                stream.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                stream.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;

                                // Outputs of the RV handshake: the controller type, its version
                                // text and its level.
                                ControllerDataClass.CtrlTypeNo CtrlType;
                                string CtVersion = "";
                                int CtrlLevel = -1;

                                //接続時初期化
                                if (ConnectionStatusClass.RV(stream, -1, true, false, out CtrlType, out CtVersion, out CtrlLevel) == false)
                                {
                                    // When the handshake fails, the stream is closed here and set
                                    // to null, so the finally block does not close it a second
                                    // time.
                                    stream.Close();
                                    stream = null;
                                }
                                else
                                {
                                    // The level from the handshake is stored before the type
                                    // check, so it is kept even when the read stops for an
                                    // unsupported type.
                                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlLevel = CtrlLevel;
                                    // Only EldaRa and MiOX controllers can be read. Any other type
                                    // stops here, and the connection is still released by the
                                    // finally block.
                                    if (CtrlType != CtrlTypeNo.EldaRa && CtrlType != CtrlTypeNo.MiOX)
                                    {
                                        MessageBox.Show(App.GetWord("コントローラからのメモ読出しは、SiO-Xのみ対応しています。"));
                                        return;
                                    }

                                    // If the configured type differs from the type the controller
                                    // reports, the user decides: Yes overwrites the setting with
                                    // the reported type, and No ends the method before any memo is
                                    // requested.
                                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType != CtrlType)
                                    {
                                        if (MessageBox.Show(App.GetWord("コントローラのタイプが設定と異なります。") + "\r\n" + App.GetWord("設定") + " : " + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType.ToString() + " -> " + App.GetWord("コントローラのタイプ") + " : " + CtrlType.ToString() + App.GetWord("に変更しますか？") + "\r\n" + App.GetWord("コントローラタイプを変更すると、一部の設定が初期化されます。"), "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                        {
                                            MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType = CtrlType;
                                        }
                                        else
                                            return;
                                    }
                                    // Line breaks are stripped so the version is stored as a
                                    // single line.
                                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtVersion = CtVersion.Replace("\r", "").Replace("\n", ""); //バージョン取得
                                    // DisplayNo is assigned its own value; the number does not
                                    // change, so any effect can only come from the property's
                                    // setter.
                                    MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                                }
                                //============================================================
                                //コントローラからのメモ読出し
                                //============================================================
                                All_IO_Data TmpIOData_All = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData;
                                // TmpMemoList points at the list being filled in TmpIOData, and
                                // TmpMemoList_All points at the matching stored list, which is
                                // used only for comparison; both are reassigned for each group.
                                ObservableCollection<SelItemData> TmpMemoList = new ObservableCollection<SelItemData>();
                                ObservableCollection<SelItemData> TmpMemoList_All = new ObservableCollection<SelItemData>();

                                //SiO-X---------------------------------------------------------
                                if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                                {
                                    // EldaRa memos are read in seven groups; each case picks the
                                    // item count and the pair of lists (IN, OUT, FLAG, Ether, TMR,
                                    // CNT, SER) for one group.
                                    for (int CntTypeNo = 1; CntTypeNo <= 7; CntTypeNo++)
                                    {
                                        int Num = 0;
                                        switch (CntTypeNo)
                                        {
                                            case 1: Num = 16; TmpMemoList = TmpIOData.SiO_Data.IN; TmpMemoList_All = TmpIOData_All.SiO_Data.IN; break;
                                            case 2: Num = 16; TmpMemoList = TmpIOData.SiO_Data.OUT; TmpMemoList_All = TmpIOData_All.SiO_Data.OUT; break;
                                            case 3: Num = 256; TmpMemoList = TmpIOData.SiO_Data.FLAG; TmpMemoList_All = TmpIOData_All.SiO_Data.FLAG; break;
                                            case 4: Num = 64; TmpMemoList = TmpIOData.SiO_Data.Ether; TmpMemoList_All = TmpIOData_All.SiO_Data.Ether; break;
                                            case 5: Num = 64; TmpMemoList = TmpIOData.TMR; TmpMemoList_All = TmpIOData_All.TMR; break;
                                            case 6: Num = 64; TmpMemoList = TmpIOData.CNT; TmpMemoList_All = TmpIOData_All.CNT; break;
                                            case 7: Num = SER_NUM; TmpMemoList = TmpIOData.SER; TmpMemoList_All = TmpIOData_All.SER; break;
                                        }

                                        // Each reply carries 32 memo slots, so the page count is
                                        // Num divided by 32, rounded up: 256 gives 8 pages, 64
                                        // gives 2, and 16 gives 0 plus one for the remainder, so 1
                                        // page.
                                        int Tmp = Num % 32;
                                        Num = Num / 32;
                                        if (Tmp > 0)
                                            Num += 1;
                                        // c indexes the target list and keeps counting across
                                        // pages, so on a 256-item list page 2 fills items 32 to
                                        // 63.
                                        int c = 0;

                                        for (int j = 0; j < Num; j++)
                                        {
                                            // The request is "@R64", then the group number and the
                                            // 1-based page number, each as two uppercase hex
                                            // digits, then CR LF; group 3, page 2 gives
                                            // "@R640302\r\n".
                                            string MsgOut = "@R64" + CntTypeNo.ToString("X2") + (j + 1).ToString("X2") + "\r\n";
                                            Byte[] SendBytes = CTSearchClass.SendData_Byte(stream, MotoData.m_CommonData.TabDisplayData.DisplayNo, MsgOut, true);
                                            // A one-byte reply is treated as carrying no memo
                                            // data, and this page is not decoded.
                                            if (SendBytes.Count() != 1)
                                            {
                                                //フォーマットチェック
                                                if (SendBytes[8] == 0x0d && SendBytes[9] == 0x0a)
                                                {
                                                    // A reply whose bytes 8 and 9 are CR LF, right where
                                                    // memo data would start, is taken as coming from an
                                                    // unsupported controller; the user is told, and the
                                                    // read stops before anything is applied.
                                                    MessageBox.Show(App.GetWord("コントローラからのメモ読出しは、SiO-Xのみ対応しています。"));
                                                    return;
                                                }
                                                //Memoに書き込み
                                                for (int i = 0; i < 32; i++)
                                                {
                                                    // Slots past the end of the target list are ignored;
                                                    // for the 16-item IN list, for example, only the
                                                    // first 16 of the 32 slots are used.
                                                    if (c < TmpMemoList.Count)
                                                    {
                                                        byte[] memoBytes = new byte[32];
                                                        // Slot i starts at byte 8 + i*32 and is 32 bytes
                                                        // long, so a full page needs 1032 bytes; a shorter
                                                        // reply makes Array.Copy throw, and the catch below
                                                        // treats that as a read failure.
                                                        Array.Copy(SendBytes, 8 + (i * 32), memoBytes, 0, 32);
                                                        // Encoding.Unicode decodes the 32 bytes as UTF-16
                                                        // little-endian, giving 16 characters; CR LF pairs
                                                        // and NUL padding are removed, so a short memo comes
                                                        // back without its trailing zeros.
                                                        TmpMemoList[c].Memo = System.Text.Encoding.Unicode.GetString(memoBytes).Replace("\r\n", "").Replace("\0", "");
                                                        // A single difference anywhere in any group is
                                                        // enough to set the flag.
                                                        if (TmpMemoList_All[c].Memo != TmpMemoList[c].Memo)
                                                            MemoChkFlag = true;
                                                        c++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                //MiO-X---------------------------------------------------
                                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                                {
                                    // MiOX group numbers run from 1 to 14, but the switch handles
                                    // only 1 to 7, 13 and 14; for 8 to 12 Num stays 0, so no
                                    // request is sent.
                                    for (int CntTypeNo = 1; CntTypeNo <= 14; CntTypeNo++)
                                    {
                                        // For MiOX the page number k runs from Step to EndNo, and
                                        // Num only decides whether the group is read at all;
                                        // unlike the EldaRa loop, it does not set the page count.
                                        int Step = 1;
                                        int EndNo = -1;
                                        int Num = 0;
                                        switch (CntTypeNo)
                                        {
                                            // Groups 1 and 2 run k from 0 to 15, one page per ID,
                                            // and the lists are chosen inside the page loop.
                                            case 1: Num = 1; Step = 0; EndNo = 15; break; //0～15
                                            case 2: Num = 1; Step = 0; EndNo = 15; break; //0～15
                                            // Flags are requested from page 1 up to page GFLG_NUM.
                                            case 3: Num = 256; EndNo = GFLG_NUM; TmpMemoList = TmpIOData.MiOX_FLAG; TmpMemoList_All = TmpIOData_All.MiOX_FLAG; break;
                                            // Ether, TMR, CNT, SER and SER2 each take pages 1 and
                                            // 2, which gives room for 64 memos.
                                            case 4: Num = 64; EndNo = 2; TmpMemoList = TmpIOData.SiO_Data.Ether; TmpMemoList_All = TmpIOData_All.SiO_Data.Ether; break;
                                            case 5: Num = 64; EndNo = 2; TmpMemoList = TmpIOData.TMR; TmpMemoList_All = TmpIOData_All.TMR; break;
                                            case 6: Num = 64; EndNo = 2; TmpMemoList = TmpIOData.CNT; TmpMemoList_All = TmpIOData_All.CNT; break;
                                            case 7: Num = SER_NUM; EndNo = 2; TmpMemoList = TmpIOData.SER; TmpMemoList_All = TmpIOData_All.SER; break;
                                            case 13: Num = SER_NUM; EndNo = 2; TmpMemoList = TmpIOData.SER2; TmpMemoList_All = TmpIOData_All.SER2; break;
                                            // Group 14 reads the ID names in a single page; they
                                            // are not held as one list, so 16 empty items are
                                            // built to receive them, and 16 more carry copies of
                                            // the stored ID names for the comparison.
                                            case 14: Num = 16; EndNo = 1;
                                                TmpMemoList = new ObservableCollection<SelItemData>();
                                                for (int j = 0; j < 16; j++)
                                                    TmpMemoList.Add(new SelItemData());
                                                TmpMemoList_All = new ObservableCollection<SelItemData>();
                                                for (int j = 0; j < 16; j++)
                                                    TmpMemoList_All.Add(new SelItemData() { Memo = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MiOX_ID_Data[j].ID_Name.Memo });
                                                break;
                                        }

                                        if (Num != 0)
                                        {
                                            int memoIndex = 0;
                                            for (int k = Step; k <= EndNo; k++)
                                            {
                                                // For groups 1 and 2, every k switches to the next
                                                // ID's IN or OUT list and resets memoIndex. Groups 3 and up
                                                // keep memoIndex across pages, the same way c is kept in
                                                // the EldaRa loop.
                                                if (CntTypeNo == 1)
                                                {
                                                    TmpMemoList = TmpIOData.MiOX_ID_Data[k].IN;
                                                    TmpMemoList_All = TmpIOData_All.MiOX_ID_Data[k].IN;
                                                    memoIndex = 0;
                                                }
                                                else if (CntTypeNo == 2)
                                                {
                                                    TmpMemoList = TmpIOData.MiOX_ID_Data[k].OUT;
                                                    TmpMemoList_All = TmpIOData_All.MiOX_ID_Data[k].OUT;
                                                    memoIndex = 0;
                                                }
                                                // Unlike the EldaRa loop, k is sent as it is, so
                                                // page 0 is requested for groups 1 and 2; group 1
                                                // for ID 10 sends "@R64010A\r\n".
                                                string MsgOut = "@R64" + CntTypeNo.ToString("X2") + k.ToString("X2") + "\r\n";
                                                Byte[] SendBytes = CTSearchClass.SendData_Byte(stream, MotoData.m_CommonData.TabDisplayData.DisplayNo, MsgOut, true);
                                                // The same one-byte and CR LF checks, and the same
                                                // 32-byte slot layout, are used as in the EldaRa
                                                // loop.
                                                if (SendBytes.Count() != 1)
                                                {
                                                    //フォーマットチェック
                                                    if (SendBytes[8] == 0x0d && SendBytes[9] == 0x0a)
                                                    {
                                                        MessageBox.Show(App.GetWord("コントローラからのメモ読出しは、SiO-Xのみ対応しています。"));
                                                        return;
                                                    }
                                                    //Memoに書き込み
                                                    for (int i = 0; i < 32; i++)
                                                    {
                                                        if (memoIndex < TmpMemoList.Count)
                                                        {
                                                            byte[] memoBytes = new byte[32];
                                                            Array.Copy(SendBytes, 8 + (i * 32), memoBytes, 0, 32);
                                                            TmpMemoList[memoIndex].Memo = System.Text.Encoding.Unicode.GetString(memoBytes).Replace("\r\n", "").Replace("\0", "");
                                                            if (TmpMemoList_All[memoIndex].Memo != TmpMemoList[memoIndex].Memo)
                                                                MemoChkFlag = true;
                                                            memoIndex++;
                                                        }
                                                    }

                                                    // After the group 14 page is decoded, the names are
                                                    // copied into the ID_Name memos of the new data,
                                                    // where MemoDataIn receives them; this indexes
                                                    // MiOX_ID_Data from 0 to 15.
                                                    if (CntTypeNo == 14)
                                                    {
                                                        for (int j = 0; j < TmpMemoList.Count; j++)
                                                            TmpIOData.MiOX_ID_Data[j].ID_Name.Memo = TmpMemoList[j].Memo;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
#endregion
                            }
                            catch (Exception ex)
                            {
                                // Any exception during connect or read, including a timeout or a
                                // short reply, logs a read failure and returns, so the apply
                                // prompt below is not shown; both finally blocks still run.
                                Console.WriteLine(ex.Message);
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + App.GetWord("メモの読み込みに失敗しました。"), LogoutClass.MessageType.Error);
                                return;
                            }
                        }
                        else
                        {
                            // A failed ping is only logged here; control then passes through both
                            // finally blocks to the code after them.
                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches exceptions raised in the outer part of the connection block,
                        // such as one from the ping call or one raised inside the inner catch.
                        MotoData.m_CommonData.LogOutDisp.LogOut("[" + App.GetWord("メモ読込み") + "] " + ex.Message, LogoutClass.MessageType.Error);
                    }
                    finally
                    {
                        // The socket is closed before the stream, and each reference is set to
                        // null after closing.
                        if (Socket != null)
                        {
                            Socket.Close();
                            Socket = null;
                        }

                        if (stream != null)
                        {
                            stream.Close();
                            stream = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch handles everything thrown in its try, so this handler only
                    // sees exceptions raised by the inner catch blocks or the inner finally block.
                    MotoData.m_CommonData.LogOutDisp.LogOut("[" + App.GetWord("メモ読込み") + "] " + ex.Message, LogoutClass.MessageType.Error);
                }
                finally
                {
                    // BeginInvoke queues the closing of the waiting message on the message
                    // window's dispatcher and returns without waiting for it to run.
                    MotoData.m_CommonData.MessageText.MsgsWindow.Dispatcher.BeginInvoke(
                        (new Action(() =>
                        {
                            //待たせた時間分、待機解除
                            MotoData.m_CommonData.MessageText.MsgClose();
                        }
                         )
                    ));
                }
                    //コントローラからのメモ読出し
                    if (MemoChkFlag)
                    {
                        // This point is reached only when no return was taken. OK applies all read
                        // memos at once through MemoDataIn and logs completion; Cancel discards
                        // them and logs nothing.
                        if (MessageBox.Show(App.GetWord("読み出したメモを反映しますか？"), "", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                        {
                            MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MemoDataIn(TmpIOData);
                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + App.GetWord("メモの読出しが終了しました。"), LogoutClass.MessageType.Information);
                        }
                    }
                    else
                    {
                        // When no memo differs from the stored data, there is nothing to apply, so
                        // only completion is logged.
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + App.GetWord("メモの読出しが終了しました。"), LogoutClass.MessageType.Information);
                    }

            }
            #endregion

        }
        #endregion
    }
}
