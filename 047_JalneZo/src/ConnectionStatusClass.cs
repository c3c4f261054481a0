/*
 * Handles the disconnect side of a controller monitoring session. It also supplies helpers that
 * read cached controller values, build hex write commands and talk to controllers over TCP
 * streams. CTMonitor starts one polling task per entry in lstCtrlData with a shared cancellation
 * token and waits while Connect stays true. It then cancels, waits for the pollers and resets
 * connection, device, function and key-hook state in the shared MotoData.m_CommonData.
 * GetItemValue, GetItemTitle and CategorySelect look up items in each controller's IOData by
 * category, controller index and signal index. EtherCommand and the OUTCommand variants pack
 * output items into hex digits, while the send and receive helpers do locked blocking or timed
 * asynchronous stream I/O and set a controller's Connection to 0 when communication fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using static JalneZo.Common;
using static JalneZo.Common.ControllerDataClass;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 接続ステータスクラス
        /// </summary>
        public partial class ConnectionStatusClass : INotifyPropertyChanged
        {
            /// <summary>
            /// 接続メイン
            /// </summary>
            public async Task CTMonitor()
            {
                // One token source is shared by every poller, so a single Cancel at disconnect
                // reaches all of them.
                CancellationTokenSource cts = new CancellationTokenSource();
                // One task slot per controller; tasks[i] polls lstCtrlData[i], so the array
                // follows the order of the controller list.
                Task[] tasks = new Task[MotoData.m_CommonData.lstCtrlData.Count()];
                for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count(); i++)
                {
                    // The pollers start at once and run alongside the wait loop below.
                    tasks[i] = PollServerWithPersistentConnectionAsync(MotoData.m_CommonData.lstCtrlData[i], cts.Token);
                }

                // Connect is only read here; the loop ends when other code clears it, checking
                // every 10 ms, so disconnect handling starts within about that delay.
                while (Connect)
                {
                    await Task.Delay(10);
                }

                // disconnecting

                try
                {
                    // 切断中メッセージ
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // BeginInvoke queues the message on the UI thread and returns at once, so
                        // the shutdown below does not wait for the UI.
                        MotoData.m_CommonData.MessageText.MsgShow("切断中...");
                    }));

                    // 切断要求期間
                    MotoData.m_CommonData.ConnectionStatusData.ConnectEna = false;
                    // ConnectEna stays false from here until the finally block, covering the whole
                    // disconnect; Cancel must come before the wait so the pollers see the token
                    // set.
                    cts.Cancel();
                    // WaitAll blocks this thread until every poller has ended; a cancelled or
                    // faulted poller makes it throw an AggregateException, which skips the 200 ms
                    // pause and lands in the catch below.
                    Task.WaitAll(tasks);
                    Task.Delay(200).Wait();
                }
                catch (Exception ex)    // Task.WaitAll例外時
                {
                    // Failures while stopping the pollers are only written to the console, and the
                    // reset below still runs.
                    Console.WriteLine(ex.Message);
                }

                // Any exception in this reset skips its remaining steps but still reaches the
                // finally block, so ConnectEna is re-enabled and the message is closed either way.
                try
                {
                    // 切断
                    Connect = false;
                    // NetworkReset runs after the pollers have been waited for and before device
                    // and function state is cleared.
                    CommonData.NetworkReset();

                    // Only video devices without an open VideoWindow get Disp false; devices whose
                    // window exists keep their Disp value.
                    foreach (string key in MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Keys)
                    {
                        if (MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].VideoWindow == null)   // ビデオウィンドウを閉じる
                        {
                            MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].Disp = false;
                        }
                    }
                    // Every microphone gets Move false, but only those without a MikeWindow also
                    // get Disp false.
                    foreach (string key in MotoData.m_CommonData.VideoCameraData.listMikeDevice.Keys)
                    {
                        MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Move = false;
                        if (MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].MikeWindow == null)   // マイクウィンドウを閉じる
                        {
                            MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Disp = false;
                        }
                    }

                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count(); i++) // 未接続にする
                    {
                        // -1 is the value used after a deliberate disconnect; SendData_SendOnly
                        // and SendData_Recieve set 0 instead when communication fails.
                        MotoData.m_CommonData.lstCtrlData[i].Connection = -1;
                    }

                    // 繰り返し機能以外の実行 初期化
                    for (int nCtIdx = 0; nCtIdx < MotoData.m_CommonData.lstCtrlData.Count; nCtIdx++)
                    {
                        // Clears each function's run flags and both output switches, then the
                        // extra condition or item that only some function types carry.
                        for (int nFcIdx = 0; nFcIdx < MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData.Count; nFcIdx++)
                        {
                            MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].RunNGCheck = false;
                            MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].RunNowStatus = false;
                            MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].IO_ONOFFClass.ONOFF = false;
                            MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].EtherOutputData.ONOFF = false;

                            // These casts rely on FunctionType matching the runtime class; a
                            // mismatch throws InvalidCastException, which the catch below only
                            // logs, leaving later functions, the key hook and the rest of the
                            // reset undone.
                            if (MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].FunctionType == (int)ClsExeCate.ON_OFF_浮動小数点2) { FuncClass_Exe Func = (FuncClass_Exe)MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx]; Func.CloseCond.ONOFF = false; }
                            else if (MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].FunctionType == (int)ClsExeCate.警報) { FuncClass_Alarm Func = (FuncClass_Alarm)MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx]; Func.CloseCond.ONOFF = false; }
                            else if (MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].FunctionType == (int)ClsExeCate.Excel貼付け) { FuncClass_ExcelToCt Func = (FuncClass_ExcelToCt)MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx]; Func.ControllerData.ItemData.ONOFF = false; }
                            else if (MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx].FunctionType == (int)ClsExeCate.バーコード記録) { FuncClass_Barcode Func = (FuncClass_Barcode)MotoData.m_CommonData.lstCtrlData[nCtIdx].FunctionData[nFcIdx]; Func.ControllerData.ItemData.ONOFF = false; }

                        }
                    }
                    // アドレス数再計算
                    for (int nCtrl = 0; nCtrl < MotoData.m_CommonData.lstCtrlData.Count; nCtrl++)
                    {
                        for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData.Count; nFunc++)
                        {
                            if (MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc].FunctionType == (int)ClsExeCate.Ether書込) { FuncClass_EtherWrite Func = (FuncClass_EtherWrite)MotoData.m_CommonData.lstCtrlData[nCtrl].FunctionData[nFunc]; }
                        }
                    }

                    // The keyboard hook is removed and HookOr cleared only after all controller
                    // and function state has been reset.
                    MotoData.m_CommonData.KeyHookData.Hook.UnHook();
                    MotoData.m_CommonData.KeyHookData.HookOr = false;

                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
                finally
                {
                    // The 200 ms pause runs even after a failure, before ConnectEna allows a new
                    // connection.
                    Task.Delay(200).Wait();
                    MotoData.m_CommonData.ConnectionStatusData.ConnectEna = true;

                    // 切断中メッセージを閉じる
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Queued on the same dispatcher after the earlier show request, so the
                        // close is processed after it.
                        MotoData.m_CommonData.MessageText.MsgClose();
                    }));
                }
            }

            #region 連続送信関数

            /// <summary>
            /// 接続時、指定した情報を取得する
            /// </summary>
            /// <param name="Category">　情報の種類</param>
            /// <param name="CtNo">　選択したコントローラー</param>
            /// <param name="SignalId">　指定したラベルの番号</param>
            /// <param name="ID">　0= 値 1=加工した値</param>
            public static string GetItemValue(int Category, int CtNo, int SignalId, int ID)
            {
                // Stays empty when Category matches no case, so an unknown category gives ""
                // rather than an exception.
                string ResultData = "";

                // CtNo and SignalId are used directly as indexes with no range check; single-value
                // categories such as controller time, barcode and conditional memo ignore
                // SignalId.
                switch (Category)
                {
                    // ID 1 selects the processed companion list (TMR_sec, SER_Index,
                    // BARCODE_Index, SER2_Index) only for TMR, register, barcode and TM26
                    // register; every other category ignores ID.
                    case (int)ClsCateType.TMR:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.TMR[SignalId].Value;
                        if (ID == 1) { ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.TMR_sec[SignalId].Value; }
                        break;

                    case (int)ClsCateType.CNT:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.CNT[SignalId].Value;
                        break;

                    case (int)ClsCateType.レジスタ:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER[SignalId].Value;
                        if (ID == 1) { ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER_Index[SignalId].Value; }
                        break;

                    case (int)ClsCateType.ETHERバーコード:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.EtherBarcode[SignalId].Value;
                        break;

                    case (int)ClsCateType.Ether整数:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.EtherSeisu[SignalId].Value;
                        break;

                    case (int)ClsCateType.Ether小数:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.EtherShosu[SignalId].Value;
                        break;

                    case (int)ClsCateType.SkipFilter_テキストファイル:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.Txt[SignalId].Value;
                        break;

                    case (int)ClsCateType.SkipFilter_マスタ:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.Master[SignalId].Value;
                        break;

                    case (int)ClsCateType.コントローラ時刻:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.ControllerDate.Value;
                        break;

                    case (int)ClsCateType.バーコード:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE.Value;
                        if (ID == 1) { ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE_Index.Value; }
                        break;

                    // Reads the same BARCODE source as the plain barcode category, but here ID has
                    // no effect.
                    case (int)ClsCateType.バーコード1文字:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE.Value;
                        break;

                    case (int)ClsCateType.バーコード2文字:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE2.Value;
                        break;

                    // BARCODE_Index is also what the plain barcode category returns when ID is 1.
                    case (int)ClsCateType.バーコード1一致No:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE_Index.Value;
                        break;
                    case (int)ClsCateType.バーコード2一致No:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.BARCODE2_Index.Value;
                        break;

                    case (int)ClsCateType.条件付きメモ:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.ConditionMemo.Value;
                        break;


                    case (int)ClsCateType.レジスタ_TM26:
                        ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER2[SignalId].Value;
                        if (ID == 1) { ResultData = MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER2_Index[SignalId].Value; }
                        break;
                }

                return ResultData;

            }

            /// <summary>
            /// 接続時、指定した情報の取得名称を取得する
            /// </summary>
            /// <param name="Category">　情報の種類</param>
            /// <param name="CtNo">　選択したコントローラー</param>
            /// <param name="SignalId">　指定したラベルの番号</param>
            public static string GetItemTitle(int Category, int CtNo, int SignalId)
            {
                // An unknown category returns "".
                string ResultData = "";

                switch (Category)
                {
                    // Signal numbers are shown one-based: SignalId 0 gives "TMR1" followed by that
                    // timer's TitleMemo() text.
                    case (int)ClsCateType.TMR:
                        ResultData = "TMR" + (SignalId + 1).ToString() + MotoData.m_CommonData.lstCtrlData[CtNo].IOData.TMR[SignalId].TitleMemo();
                        break;

                    case (int)ClsCateType.CNT:
                        ResultData = "CNT" + (SignalId + 1).ToString() + MotoData.m_CommonData.lstCtrlData[CtNo].IOData.CNT[SignalId].TitleMemo();
                        break;

                    case (int)ClsCateType.レジスタ:
                        ResultData = "SER" + (SignalId + 1).ToString() + MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER[SignalId].TitleMemo();
                        break;

                    // The Ether and skip-filter titles combine a word from App.GetWord with the
                    // one-based number and read no controller data, so CtNo is used only by the
                    // TMR, CNT, SER and SER2 cases.
                    case (int)ClsCateType.ETHERバーコード:
                        ResultData = App.GetWord("Etherバーコード") + (SignalId + 1).ToString();
                        break;

                    case (int)ClsCateType.Ether整数:
                        ResultData = App.GetWord("Ether整数") + (SignalId + 1).ToString();
                        break;

                    case (int)ClsCateType.Ether小数:
                        ResultData = App.GetWord("Ether小数") + (SignalId + 1).ToString();
                        break;


                    case (int)ClsCateType.SkipFilter_テキストファイル:
                        ResultData = App.GetWord("照合テキストログ") + (SignalId + 1).ToString();
                        break;

                    case (int)ClsCateType.SkipFilter_マスタ:
                        ResultData = App.GetWord("照合テキストマスタ") + (SignalId + 1).ToString();
                        break;

                    // Single-value items get a fixed localized title with no number appended.
                    case (int)ClsCateType.コントローラ時刻:
                        ResultData = App.GetWord("コントローラ時刻");
                        break;

                    case (int)ClsCateType.バーコード:
                        ResultData = App.GetWord("バーコード読取り値");
                        break;

                    case (int)ClsCateType.バーコード1文字:
                        ResultData = App.GetWord("バーコード1スキャン値");
                        break;
                    case (int)ClsCateType.バーコード2文字:
                        ResultData = App.GetWord("バーコード2スキャン値");
                        break;
                    case (int)ClsCateType.バーコード1一致No:
                        ResultData = App.GetWord("バーコード1一致No");
                        break;
                    case (int)ClsCateType.バーコード2一致No:
                        ResultData = App.GetWord("バーコード2一致No");
                        break;


                    case (int)ClsCateType.条件付きメモ:
                        ResultData = App.GetWord("条件付きメモ");
                        break;


                    // Built like the register case but over SER2, with the prefix and one-based
                    // number joined with no separator.
                    case (int)ClsCateType.レジスタ_TM26:
                        ResultData = "SER2" + (SignalId + 1).ToString() + MotoData.m_CommonData.lstCtrlData[CtNo].IOData.SER2[SignalId].TitleMemo();
                        break;
                }

                return ResultData;
            }

            /// <summary>
            /// 書込みコマンド作成
            /// </summary>
            private static string EtherCommand(int nCtIdx, int Num)
            {
                // Builds Num / 4 hex digits from EtherOUTPUTData.Ether, four items per digit, with
                // the first item of each group as the lowest bit.
                string rData = "";
                int n = 0;

                // Integer division drops any remainder: Num 6 gives one digit, and items past the
                // last full group are not sent.
                for (int Loop = 0; Loop < (Num / 4); Loop++)
                {
                    int Data = 0;

                    for (int loop = 0; loop < 4; loop++)
                    {
                        // Items past the end of the list count as 0, so a short list still yields
                        // Num / 4 digits.
                        if (MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Ether.Count > n)
                        {
                            // Example: Data values 1, 0, 1, 1 give 1 + 4 + 8 = 13, written as "D".
                            Data |= Convert.ToInt32(MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Ether[n].Data) << loop;
                        }
                        // n advances even for missing items, keeping each group aligned to list
                        // positions 4k to 4k+3.
                        n++;
                    }

                    // X1 gives one uppercase hex digit for values 0 to 15.
                    rData += Data.ToString("X1");
                }

                return rData;
            }

            /// <summary>
            /// 書込みコマンド作成
            /// </summary>
            private static string OUTCommand(int nCtIdx, int Num)
            {
                string rData = "";
                int n = 0;

                // This produces Num/4 hex digits, like EtherCommand. Positions past the end of the
                // Out list count as 0.
                for (int Loop = 0; Loop < (Num / 4); Loop++)
                {
                    int Data = 0;

                    for (int loop = 0; loop < 4; loop++)
                    {
                        // The first of each four items is the lowest bit of its digit, as in
                        // EtherCommand.
                        if (MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Out.Count > n)
                        {
                            Data |= Convert.ToInt32(MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Out[n].Data) << loop;
                        }
                        n++;
                    }

                    rData += Data.ToString("X1");
                }

                return rData;
            }

            /// <summary>
            /// 書込みコマンド作成 MiO
            /// </summary>
            private static string OUTCommand_MiO(int nCtIdx)
            {
                // Output is one hex part per Id_Out group, then one part for MiO_Out, then "000".
                string rData = "";
                int n = 0;
                int s = 0;

                // s restarts at 0 for each ID group, so each group is read from its own first
                // item.
                for (int Loop = 0; Loop < MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Id_Out.Count; Loop++)
                {
                    s = 0;
                    // Count / 4 digits per group; a group whose count is not a multiple of 4
                    // leaves its last one to three items out, and s never passes Count because
                    // only full groups are read.
                    for (int loop = 0; loop < MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Id_Out[Loop].Count / 4; loop++)
                    {
                        n = 0;
                        for (int z = 0; z < 4; z++)
                        {
                            // Example: items 0, 1, 1, 0 give 2 + 4 = 6, digit "6".
                            n |= Convert.ToInt32(MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.Id_Out[Loop][s].Data) << z;
                            s++;
                        }
                        rData += n.ToString("X1");
                    }
                }

                // All MiO_Out items go into one value, item Loop at bit Loop; up to four items
                // make one digit, and more items widen the hex text.
                n = 0;
                for (int Loop = 0; Loop < MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.MiO_Out.Count; Loop++)
                {
                    n |= Convert.ToInt32(MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.MiO_Out[Loop].Data) << Loop;
                }
                rData += n.ToString("X1");
                // Example: two ID groups of 8 items plus four MiO_Out items give 4 + 1 + 3 = 8
                // characters.
                rData += 0.ToString("X3");

                return rData;
            }

            /// <summary>
            /// 書込みコマンド作成 MiOX
            /// </summary>
            private static string OUTCommand_MiOX(int nCtIdx)
            {
                // Uses the same group packing as the ID part of OUTCommand_MiO, but over
                // MiOX_Id_Out and with no extra digit or padding; an empty list gives "".
                string rData = "";
                int n = 0;
                int s = 0;

                for (int Loop = 0; Loop < MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.MiOX_Id_Out.Count; Loop++)
                {
                    s = 0;
                    for (int loop = 0; loop < MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.MiOX_Id_Out[Loop].Count / 4; loop++)
                    {
                        n = 0;
                        for (int z = 0; z < 4; z++)
                        {
                            n |= Convert.ToInt32(MotoData.m_CommonData.lstCtrlData[nCtIdx].EtherOUTPUTData.MiOX_Id_Out[Loop][s].Data) << z;
                            s++;
                        }
                        rData += n.ToString("X1");
                    }
                }

                return rData;
            }

            /// <summary>
            /// 選択してる内容　を取得
            /// </summary>
            private static SelItemData CategorySelect(int nCtIdx, FunctionClass FuncData, bool OnCond)
            {
                // Returned unchanged when no branch matches, so callers get a new default
                // SelItemData rather than null.
                SelItemData SelItemData = new SelItemData();
                // The open condition is used by default; ON_OFF_浮動小数点2 and 警報 functions switch to
                // their CloseCond when OnCond is false.
                IO_ONOFFClass IO_ONOFFClass = FuncData.IO_ONOFFClass;
                if (FuncData.FunctionType == (int)ClsExeCate.ON_OFF_浮動小数点2 && OnCond == false) { IO_ONOFFClass = ((FuncClass_Exe)FuncData).CloseCond; }
                if (FuncData.FunctionType == (int)ClsExeCate.警報 && OnCond == false) { IO_ONOFFClass = ((FuncClass_Alarm)FuncData).CloseCond; }

                int Ct = nCtIdx;
                // Controller output functions read signals from the controller in their CtrlNo,
                // not from the controller that owns the function.
                if (FuncData.FunctionType == (int)ClsExeCate.コントローラ出力) { Ct = ((FuncClass_SignalOut)FuncData).CtrlNo; }

                // The controller type decides which IOData collections the category and SignalId
                // index into; a type outside SiO, EldaRa, MiO and MiOX returns the default item.
                if (MotoData.m_CommonData.lstCtrlData[Ct].CtrlType == CtrlTypeNo.SiO || MotoData.m_CommonData.lstCtrlData[Ct].CtrlType == CtrlTypeNo.EldaRa)
                {
                    if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.IN)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.SiO_Data.IN[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.OUT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.SiO_Data.OUT[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.FLAG)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.SiO_Data.FLAG[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.EMG_BIT)
                    {
                        // EMG_BIT ignores SignalId and returns the controller's single X_EMG item.
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.X_EMG;
                    }
                }
                else if (MotoData.m_CommonData.lstCtrlData[Ct].CtrlType == CtrlTypeNo.MiO)
                {
                    if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.世代118GFLAGビット)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_GFLAG[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.IN)
                    {
                        // CtrlMiOID is one-based: CtrlMiOID 2 with SignalId 5 reads
                        // MiO_ID_Data[1].IN[5].
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].IN[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.OUT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].OUT[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.FLAG)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].FLAG[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.共用965IN)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_IN[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.共用965OUT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiO_OUT[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.EMG_BIT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.X_EMG;
                    }
                }
                else if (MotoData.m_CommonData.lstCtrlData[Ct].CtrlType == CtrlTypeNo.MiOX)
                {
                    if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.共用A3D已出力GFLAGビット)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiOX_FLAG[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.MiO_ID_IN || IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.IN)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiOX_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].IN[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.MiO_ID_OUT || IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.OUT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiOX_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].OUT[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.MiO_ID_FLAG || IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.FLAG)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.MiOX_ID_Data[IO_ONOFFClass.DropDownItemParamData.CtrlMiOID - 1].FLAG[IO_ONOFFClass.DropDownItemParamData.SignalId];
                    }
                    else if (IO_ONOFFClass.DropDownItemParamData.Category == (int)ClsCateType.EMG_BIT)
                    {
                        SelItemData = MotoData.m_CommonData.lstCtrlData[Ct].IOData.X_EMG;
                    }
                }

                return SelItemData;
            }

            /// <summary>
            /// データ送信
            /// </summary>
            public static bool SendData_SendOnly(
                                        NetworkStream p_ns
                                      , string p_strSendTxt
                                      , int nIdx
                                    )
            {
                // A null stream returns false without touching the controller's Connection.
                if (p_ns == null)
                {
                    return false;
                }
                // Locking on the stream object serializes this write with SendData_Recieve calls
                // on the same stream, which lock the same object.
                lock (p_ns)
                {
                    try
                    {
                        byte[] byCmd;
                        int iLen;
                        ASCIIEncoding objEncoding = new ASCIIEncoding();

                        // ASCIIEncoding turns each character outside 0 to 127 into '?', so command
                        // text must be plain ASCII to arrive unchanged.
                        byCmd = objEncoding.GetBytes(p_strSendTxt);
                        iLen = Convert.ToInt32(byCmd.Length);

                        if (p_ns == null)
                        {
                            return false;
                        }

                        // SEND REQUEST TO SERVER.
                        p_ns.Write(byCmd, 0, iLen);

                    }
                    catch (System.IO.IOException ex)
                    {
                        // Every failure is logged and sets Connection of controller nIdx to 0
                        // before returning false, so nIdx must be a valid index into lstCtrlData.
                        Console.WriteLine(ex.Message);
                        MotoData.m_CommonData.LogOutDisp.LogOut("SendData:" + ex.Message, LogoutClass.MessageType.Error);
                        MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                        return false;
                    }
                    catch (System.ObjectDisposedException ex)
                    {
                        Console.WriteLine(ex.Message);
                        MotoData.m_CommonData.LogOutDisp.LogOut("SendData:" + ex.Message, LogoutClass.MessageType.Error);
                        MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                        return false;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                        MotoData.m_CommonData.LogOutDisp.LogOut("SendData:" + ex.Message, LogoutClass.MessageType.Error);
                        MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                        return false;
                    }
                }
                return true;
            }

            /// <summary>
            /// データ受信
            /// </summary>
            public static string SendData_Recieve(
                                        NetworkStream p_ns
                                      , int nIdx
                                    )
            {
                // Returns the reply without its trailing line break, or "" after any failure; a
                // failure also sets Connection of controller nIdx to 0.
                string Result = "";
                if (p_ns == null)
                {
                    return Result;
                }
                // Holding the stream lock for the whole read keeps a concurrent SendData_SendOnly
                // on this stream from writing until the reply is complete.
                lock (p_ns)
                {
                    do
                    {
                        try
                        {
                            ASCIIEncoding objEncoding = new ASCIIEncoding();

                            // Up to 5 read attempts; an attempt that produces no text is tried
                            // again.
                            int retry = 0;
                            do
                            {
                                try
                                {
                                    // ストリームのインスタンスを作る
                                    using (MemoryStream strm = new MemoryStream())
                                    {
                                        // 受信したデータを蓄積する為のメモリ領域を作る
                                        byte[] resBytes = new byte[1536];
                                        int resSize = 0;
                                        do
                                        {
                                            // データの一部を受信する
                                            if (p_ns == null) { break; }
                                            // Read blocks until at least one byte arrives or the
                                            // peer closes; 0 means closed, which ends this attempt
                                            // with an empty result.
                                            resSize = p_ns.Read(resBytes, 0, resBytes.Length);
                                            // 受信したサイズが 0 ならデータの受信が終わった
                                            if (resSize == 0)
                                            {
                                                break;
                                            }
                                            // 受信したデータを蓄積する
                                            strm.Write(resBytes, 0, resSize);

                                            // The loop keeps reading while more bytes are already
                                            // buffered or the last byte of the latest chunk is not
                                            // LF (10), so a reply split over several segments is
                                            // joined until it ends with a newline.
                                            if (p_ns == null) { break; }

                                        } while (p_ns.DataAvailable == true || resBytes[resSize - 1] != 10);

                                        // 受信したデータを文字列に変換
                                        if (0 < resSize)
                                        {
                                            // GetBuffer can be longer than the data written, so
                                            // the length is bounded by strm.Length.
                                            Result = objEncoding.GetString(strm.GetBuffer(), 0, (int)strm.Length);
                                            strm.Close();
                                            // 改行を削除する。
                                            Result = Result.TrimEnd('\n');
                                            // LF is trimmed first, then CR: "OK\r\n" becomes "OK",
                                            // while a reply of only line endings becomes "" and
                                            // counts as an empty attempt.
                                            Result = Result.TrimEnd('\r');
                                        }
                                    }
                                }
                                catch (System.IO.IOException ex)
                                {
                                    Console.WriteLine(ex.Message);
                                    MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                                    // The inner and outer catches act alike: log, set Connection
                                    // to 0 and return "" at once, with no further retry.
                                    MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                                    return "";
                                }
                                catch (System.ObjectDisposedException ex)
                                {
                                    Console.WriteLine(ex.Message);
                                    MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                                    MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                                    return "";
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex.Message);
                                    MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                                    MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                                    return "";
                                }

                                retry++;
                            } while (Result == "" && retry < 5);

                            // Five empty attempts in a row count as a receive fault.
                            if (Result == "" && 5 <= retry)
                            {
                                MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:Recieve fault.", LogoutClass.MessageType.Error);
                                MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                                return "";
                            }
                        }
                        catch (System.IO.IOException ex)
                        {
                            Console.WriteLine(ex.Message);
                            MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                            MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                            return "";
                        }
                        catch (System.ObjectDisposedException ex)
                        {
                            Console.WriteLine(ex.Message);
                            MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                            MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                            return "";
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            MotoData.m_CommonData.LogOutDisp.LogOut("RecieveData:" + ex.Message, LogoutClass.MessageType.Error);
                            MotoData.m_CommonData.lstCtrlData[nIdx].Connection = 0;
                            return "";
                        }
                    } while (Result == "");   // 0 byte target
                }

                return Result;
            }

            /// <summary>
            /// Races one ReadAsync of up to 1536 bytes against a 1 s delay. It returns a copy of
            /// the bytes read with message "", (null, "") when the read ends with 0 bytes, (null,
            /// timeout text) on timeout and (null, exception message) on any exception. On timeout
            /// the read is neither cancelled nor kept for later use, unlike in ReceiveAsync.
            /// </summary>
            private async Task<(byte[] Data, string Message)> ReceiveWithTimeoutAsync(TcpClient client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    byte[] buffer = new byte[1536];

                    // 非同期読み取りタスク
                    Task<int> readTask = stream.ReadAsync(buffer, 0, buffer.Length);
                    Task timeoutTask = Task.Delay(1000);

                    // どちらかが先に完了するのを待つ
                    Task completedTask = await Task.WhenAny(readTask, timeoutTask);

                    if (completedTask == timeoutTask)
                    {
                        // タイムアウトした場合
                        Console.WriteLine("受信タイムアウト");
                        return (null, "タイムアウトしました。");
                    }

                    int bytesRead = await readTask;
                    if (bytesRead > 0)
                    {
                        byte[] data = new byte[bytesRead];
                        // The copy trims the 1536-byte buffer to the bytes actually read.
                        Array.Copy(buffer, data, bytesRead);

                        return (data, "");
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    return (null, ex.Message);
                }

                return (null, "");
            }

            /// <summary>
            /// Collects one reply per client in rounds: each round runs ReceiveAsync with a 1 s
            /// wait for every client still waiting, in parallel, and stores a non-null reply in
            /// LastResponse. Clients that replied leave the list, and the others go into the next
            /// round until all have replied or waitMs has passed since the start.
            /// </summary>
            private static async Task ReceiveAllAsync(List<ClientInfo> clients, int waitMs)
            {
                DateTime startTime = DateTime.Now;
                // A copy, so removing finished clients leaves the caller's list unchanged.
                List<ClientInfo> remainingClients = new List<ClientInfo>(clients);

                // ループで他クライアントをチェック
                while (remainingClients.Count > 0)
                {
                    // 各クライアントの受信を開始
                    List<Task<ClientInfo>> tasks = new List<Task<ClientInfo>>();
                    foreach (var ci in remainingClients)
                    {
                        tasks.Add(Task.Run(async () =>
                        {
                            // A client whose read timed out left it in PendingReceiveReads, so its
                            // next round resumes that read instead of starting a second one on the
                            // same stream.
                            var result = await ReceiveAsync(ci.Client, 1000); // 個別で1秒待機
                            if (result != null)
                            {
                                ci.LastResponse = result;
                                Console.WriteLine($"クライアント {ci.Client.Client.RemoteEndPoint} 受信: {result}");
                                return ci; // このクライアントは完了
                            }
                            return null;
                        }));
                    }

                    // 完了したクライアントを取得
                    ClientInfo[] finished = await Task.WhenAll(tasks);
                    // Timed-out clients return null from their task, so only clients that replied
                    // match here.
                    remainingClients.RemoveAll(c => finished.Contains(c));

                    // 全体のタイムアウトチェック
                    if ((DateTime.Now - startTime).TotalMilliseconds >= waitMs)
                    {
                        // The overall limit is checked only after a full round, so the real wait
                        // can pass waitMs by up to one round: with waitMs 2500, rounds end near 1,
                        // 2 and 3 s and the loop stops after the third.
                        Console.WriteLine("受信タイムアウト");
                        break;
                    }
                }
            }

            // A read that outlasted its wait is kept here and reused by the next ReceiveAsync on
            // the same stream.
            private static readonly Dictionary<NetworkStream, (Task<int> ReadTask, byte[] Buffer)> PendingReceiveReads = new Dictionary<NetworkStream, (Task<int> ReadTask, byte[] Buffer)>();

            /// <summary>
            /// Waits up to timeoutMs for one read of up to 1536 bytes and returns its ASCII text,
            /// or null on timeout, on a 0-byte read or on a failed read.
            /// </summary>
            private static async Task<string> ReceiveAsync(TcpClient client, int timeoutMs)
            {
                NetworkStream stream = client.GetStream();
                byte[] buffer = new byte[1536];

                // 非同期読み取りタスク
                Task<int> readTask;
                // The lock is needed because ReceiveAllAsync calls this from several thread-pool
                // tasks at once.
                lock (PendingReceiveReads)
                {
                    if (PendingReceiveReads.TryGetValue(stream, out var pending))
                    {
                        readTask = pending.ReadTask;
                        // A pending read writes into the buffer it was started with, so that same
                        // buffer must be used to decode its bytes.
                        buffer = pending.Buffer;
                        PendingReceiveReads.Remove(stream);
                    }
                    else
                    {
                        // A new read is started only when no stored read exists for this stream.
                        readTask = stream.ReadAsync(buffer, 0, buffer.Length);
                    }
                }
                Task timeoutTask = Task.Delay(timeoutMs);

                // 先に完了した方を取得
                Task completed = await Task.WhenAny(readTask, timeoutTask);

                // timeoutTaskが完了した場合はタイムアウト
                if (completed == timeoutTask)
                {
                    // The unfinished read is stored with its buffer instead of being dropped, so
                    // the next call on this stream picks up its bytes.
                    lock (PendingReceiveReads) { PendingReceiveReads[stream] = (readTask, buffer); }
                    return null; // タイムアウト
                }

                // A faulted or cancelled read counts as 0 bytes and gives null; it is not stored,
                // so the next call starts a fresh read.
                int bytesRead = readTask.Status == TaskStatus.RanToCompletion ? readTask.Result : 0;
                if (bytesRead > 0)
                {
                    // TrimEnd removes any trailing mix of CR and LF, so "12\r\n" becomes "12"; a
                    // reply of only line endings gives "", not null, and so still counts as a
                    // reply.
                    string data = Encoding.ASCII.GetString(buffer, 0, bytesRead).TrimEnd('\r', '\n');
                    return data;
                }

                return null;
            }

            /// <summary>
            /// Each try writes data and returns true once a write succeeds; the reply is read
            /// apart. A failed write is tried again, up to retryCount times.
            /// </summary>
            private static async Task<bool> SendWithRetryAsync(TcpClient client, byte[] data, ClientInfo ci, int retryCount = 3)
            {
                // Example with retryCount 3: fail, 1 s pause, fail, 1 s pause, fail, then false
                // after about 2 s of pauses; a retryCount of 0 or less returns false without
                // writing.
                int delayMs = 1000;

                for (int i = 0; i < retryCount; i++)
                {
                    try
                    {
                        await client.GetStream().WriteAsync(data, 0, data.Length);
                        Console.WriteLine($"送信成功 {i + 1}回目: {client.Client.RemoteEndPoint}");
                        // Success means only that WriteAsync finished; no reply is awaited or
                        // checked here.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine($"送信失敗 {i + 1}回目: {ex.Message}");
                        // There is a 1 s pause after a failed write, and none after the last try.
                        if (i < retryCount - 1)
                        {
                            await Task.Delay(delayMs); // 一定時間待ってからリトライ
                        }
                    }
                }
                return false; // リトライ失敗
            }

            #endregion 連続送信関数
        }
    }
}
