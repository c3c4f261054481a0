/*
 * Keeps a set of controllers reachable over TCP and reads and decodes their data.
 * SendWithRetryAndReceiveAsync sends one command to many clients at the same time, resends it
 * while no reply has come, and collects one reply buffer per client. SerialCommandGet turns a
 * drop-down item into a read-command number and queues it on its controller, and the string-to-X
 * helpers decode hex or text reply strings into SelItemData collections. ConnectAgain loops over
 * MotoData.m_CommonData.lstCtrlData, reconnects any controller that has dropped, and every 60 s
 * scans /24 subnets. The scan uses PingSimpleTest and Ping_PingCompleted, which report back
 * through the static lstPingReply and PingDoneCount.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media.TextFormatting;
using System.Timers;
using System.Net.NetworkInformation;
using static JalneZo.MainWindow;
using System.Security.Principal;
using System.Windows.Markup.Primitives;
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using static JalneZo.Common.ControllerDataClass;

namespace JalneZo
{
    public partial class Common : INotifyPropertyChanged
    {
        public partial class ConnectionStatusClass : INotifyPropertyChanged
        {
            /// <summary>
            /// 送信処理（指定回数まで再送し、応答を受信する）
            /// </summary>
            private static async Task<Dictionary<TcpClient, byte[]>> SendWithRetryAndReceiveAsync(
                List<ClientInfo> clients,
                int retryCount,
                int sendIntervalMs,
                int receiveTimeoutMs)
            {
                // Maps each client to its reply buffer, or to null when no data came. The
                // per-client tasks write to it concurrently under the lock below. If the same
                // client appears twice in the list, the later write wins.
                var result = new Dictionary<TcpClient, byte[]>();
                var tasks = new List<Task>();

                // Each client gets its own thread-pool task, so a slow or silent client does not
                // hold up the others. The method returns only when every task has finished.
                foreach (var ci in clients)
                {
                    tasks.Add(Task.Run(async () =>
                    {
                        // GetStream throws on a client that is not connected. That faults the task
                        // and makes the WhenAll below throw, so no result is returned for any
                        // client.
                        var stream = ci.Client.GetStream();
                        // A single ReadAsync takes at most 1536 bytes. A longer reply leaves its
                        // remaining bytes in the stream, where the next read on this client will
                        // get them.
                        var buffer = new byte[1536]; // サイズは適宜
                        // Stays null unless the read completes with at least one byte.
                        byte[] response = null;

                        using (var cts = new CancellationTokenSource())
                        {
                            // Measures time from the last successful send. The polling loop below
                            // compares it with the shared TimeoutData.Timeout.
                            Stopwatch sendWatch = Stopwatch.StartNew();
                            // One read is started before the first send, and all resends share it,
                            // so a reply to any of the sends completes this task. With retryCount
                            // 0 nothing is sent and only the receiveTimeoutMs wait below applies.
                            var readTask = stream.ReadAsync(buffer, 0, buffer.Length, cts.Token);

                            // 再送（指定回数まで、タイムアウトごと）
                            for (int i = 0; i < retryCount; i++)
                            {
                                try
                                {
                                    // A failed write is only logged, and the loop goes on to the
                                    // next attempt. In that case sendWatch is not restarted, so the wait
                                    // below uses the time left from the last successful send, or
                                    // from the start when no send has succeeded yet.
                                    await stream.WriteAsync(ci.Command, 0, ci.Command.Length);
                                    // Logs the attempt number with the remote address so each
                                    // resend can be matched to its client.
                                    Console.WriteLine($"送信 {i + 1}回目: {ci.Client.Client.RemoteEndPoint}");
                                    // Restarting here makes the wait below count from this send
                                    // and not from the first one.
                                    sendWatch.Restart();
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine($"送信エラー {i + 1}回目: {ex.Message}");
                                }
                                // Set when the pending read finishes, so the resend loop can stop
                                // early.
                                bool End = false;
                                // Polls the read every 10 ms until Timeout ms have passed since
                                // the last send. Example: with Timeout 500 and retryCount 3, a
                                // silent client gets three sends about 500 ms apart, and then the
                                // extra receiveTimeoutMs wait.
                                while (sendWatch.ElapsedMilliseconds < MotoData.m_CommonData.TimeoutData.Timeout)
                                {
                                    if (readTask.IsCompleted)
                                    {
                                        End = true;
                                        break;
                                    }
                                    await Task.Delay(10);
                                }
                                // A completed read means a reply has arrived, so no more resends
                                // are made.
                                if(End)
                                {
                                    break;
                                }
                            }

                            // 応答待ち（最後の送信後から receiveTimeoutMs）
                            var timeoutTask = Task.Delay(receiveTimeoutMs);
                            // If the read already finished during the resend loop, WhenAny returns
                            // it at once and the timeout delay plays no part.
                            var completed = await Task.WhenAny(readTask, timeoutTask);
                            if (completed == readTask)
                            {
                                // A faulted or cancelled read counts as 0 bytes. Result is read
                                // only when the task ran to completion, so the read's exception is
                                // not rethrown here.
                                var bytesRead = readTask.Status == TaskStatus.RanToCompletion ? readTask.Result : 0;
                                if (bytesRead > 0)
                                {
                                    // The whole 1536-byte buffer is handed back, not only
                                    // bytesRead bytes. The caller sees zeros past the data,
                                    // because the buffer was newly allocated.
                                    response = buffer;
                                    Console.WriteLine($"受信成功: {response}");
                                }
                                else
                                {
                                    // A 0-byte completion means the peer ended the stream or the
                                    // read failed. The client's entry stays null.
                                    Console.WriteLine("受信完了だがデータなし");
                                }
                            }
                            else
                            {
                                Console.WriteLine("受信タイムアウト");
                                // Cancelling the token does not stop a read that is already
                                // pending on a NetworkStream, so the stream is closed too: the
                                // read ends and cannot take the reply to a later command. This
                                // closes the client's link as well.
                                cts.Cancel();
                                stream.Close();
                            }
                        }

                        // Dictionary is not thread-safe, and the tasks for all clients finish in
                        // any order, so each write is serialized.
                        lock (result)
                        {
                            // Written on every path, so each client in the list gets an entry,
                            // which is null when nothing was received.
                            result[ci.Client] = response;
                        }
                    }));
                }

                // Waits for every client. The first task that throws makes this await throw, and
                // the partly filled dictionary is then lost.
                await Task.WhenAll(tasks);
                return result;
            }

            /// <summary>
            /// Skips null clients and those whose Connected is false, which reflects the last
            /// socket operation. ReceiveWithTimeoutAsync runs for the rest at the same time, and
            /// the results come back in the order of that filtered list, so their positions need
            /// not match the input list. An empty or fully disconnected input gives an empty list.
            /// </summary>
            private async Task<List<(byte[] response, string endpoint)>> ReceiveAllAsync(List<TcpClient> clients)
            {
                // 接続が切れていないクライアントを列挙
                var activeClients = clients
                    .Where(c => c != null && c.Connected)
                    .ToList();

                // 各クライアントに対して受信タスクを作成
                var tasks = activeClients
                    .Select(c => ReceiveWithTimeoutAsync(c))
                    .ToList();

                // すべての受信処理の完了を待つ
                var results = await Task.WhenAll(tasks);

                // 成功・失敗含めてすべて返す
                return results.ToList();
            }

            /// <summary>
            /// シリアル読み出しコマンドを送信リストに加える
            /// </summary>
            private void SerialCommandGet(int nCtrl,DropDownItemParam param)
            {
                // -1 means the item needs no read command, and nothing is queued for it.
                int nRet = -1;
                // SER signals come in blocks of five: signals 0 to 49 map to commands 1 to 10,
                // which is SignalId / 5 + 1. For example, SignalId 7 gives 2 and SignalId 49 gives
                // 10. Ids outside 0 to 49 stay -1.
                if (param.Category == (int)DropDownItemParam.IOType.SER)
                {
                    if (param.SignalId >= 0 && param.SignalId <= 4)
                    {
                        nRet = 1;
                    }
                    else if (param.SignalId >= 5 && param.SignalId <= 9)
                    {
                        nRet = 2;
                    }
                    else if (param.SignalId >= 10 && param.SignalId <= 14)
                    {
                        nRet = 3;
                    }
                    else if (param.SignalId >= 15 && param.SignalId <= 19)
                    {
                        nRet = 4;
                    }
                    else if (param.SignalId >= 20 && param.SignalId <= 24)
                    {
                        nRet = 5;
                    }
                    else if (param.SignalId >= 25 && param.SignalId <= 29)
                    {
                        nRet = 6;
                    }
                    else if (param.SignalId >= 30 && param.SignalId <= 34)
                    {
                        nRet = 7;
                    }
                    else if (param.SignalId >= 35 && param.SignalId <= 39)
                    {
                        nRet = 8;
                    }
                    else if (param.SignalId >= 40 && param.SignalId <= 44)
                    {
                        nRet = 9;
                    }
                    else if (param.SignalId >= 45 && param.SignalId <= 49)
                    {
                        nRet = 10;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.SER2)
                {
                    if (param.SignalId >= 0 && param.SignalId <= 4)
                    {
                        nRet = 11;
                    }
                    else if (param.SignalId >= 5 && param.SignalId <= 9)
                    {
                        nRet = 12;
                    }
                    else if (param.SignalId >= 10 && param.SignalId <= 14)
                    {
                        nRet = 13;
                    }
                    else if (param.SignalId >= 15 && param.SignalId <= 19)
                    {
                        nRet = 14;
                    }
                    else if (param.SignalId >= 20 && param.SignalId <= 24)
                    {
                        nRet = 15;
                    }
                    else if (param.SignalId >= 25 && param.SignalId <= 29)
                    {
                        nRet = 16;
                    }
                    else if (param.SignalId >= 30 && param.SignalId <= 34)
                    {
                        nRet = 17;
                    }
                    else if (param.SignalId >= 35 && param.SignalId <= 39)
                    {
                        nRet = 18;
                    }
                    else if (param.SignalId >= 40 && param.SignalId <= 44)
                    {
                        nRet = 19;
                    }
                    else if (param.SignalId >= 45 && param.SignalId <= 49)
                    {
                        nRet = 20;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.TMR || param.Category == (int)DropDownItemParam.IOType.CNT)
                {
                    // Timer and counter items have a read command only on MiOX controllers. Other
                    // controller types leave -1.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 22;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.EtherSeisu || param.Category == (int)DropDownItemParam.IOType.EtherShosu)
                {
                    // The Ether number categories map to 16 on EldaRa and to 21 on MiOX. Command
                    // 16 is also what SER2 signals 25 to 29 produce, and the Contains check below
                    // then queues it only once.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        nRet = 16;
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 21;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.EtherBarcode)
                {
                    // Barcode Ether items use 17 on EldaRa and 22 on MiOX. On MiOX, 22 is shared
                    // with timer, counter and CondMemo items.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        nRet = 17;
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 22;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.Barcode || param.Category == (int)DropDownItemParam.IOType.Barcode1No || param.Category == (int)DropDownItemParam.IOType.Barcode1Value || param.Category == (int)DropDownItemParam.IOType.Barcode2No || param.Category == (int)DropDownItemParam.IOType.Barcode2Value)
                {
                    // Every barcode category, including the number and value sub-items of barcodes
                    // 1 and 2, maps to the single MiOX command 24.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 24;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.Txt)
                {
                    // For EldaRa, CtrlLevel 15 or below selects command 888 and level 16 or above
                    // selects 19. For example, level 15 gives 888 and level 16 gives 19.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        // CtrlLevel is the value ConnectAgain stores after a successful reconnect,
                        // so this choice depends on the level the controller reported last.
                        if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlLevel <= 15)
                        {
                            nRet = 888;
                        }
                        else
                        {
                            nRet = 19;
                        }
                    }
                    // This is a separate if and not an else-if. Only the MiOX type reaches it, so
                    // 23 is used for that type.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 23;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.Master)
                {
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        // Category 24 on EldaRa below level 16 has no command and stays -1.
                        if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlLevel >= 16)
                        {
                            nRet = 19;
                        }
                    }
                    // MiOX Master items share command 23 with MiOX Txt items.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 23;
                    }
                }
                else if (param.Category == (int)DropDownItemParam.IOType.CondMemo)
                {
                    // CondMemo maps to 18 on EldaRa and 22 on MiOX. Other controller types leave
                    // -1.
                    if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa)
                    {
                        nRet = 18;
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[nCtrl].CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                    {
                        nRet = 22;
                    }
                }
                //送るリストに加える
                if (nRet > 0)
                {
                    // The Contains check keeps each command number at most once per controller,
                    // however many items map to it. SerialExist is set only when a new number is
                    // added, and this method never clears it.
                    if (!MotoData.m_CommonData.lstCtrlData[nCtrl].SerialReadData.lstSerialCommand.Contains(nRet))
                    {
                        MotoData.m_CommonData.lstCtrlData[nCtrl].SerialReadData.SerialExist = true;
                        MotoData.m_CommonData.lstCtrlData[nCtrl].SerialReadData.lstSerialCommand.Add(nRet);
                    }

                }
            }
            
            /// <summary>
            /// Returns false if any step throws and true otherwise. An empty string returns true
            /// without changing anything.
            /// </summary>
            private static bool stringTobool(string str, ObservableCollection<SelItemData> RetData)
            {
                try
                {
                    //応答文字列を分解する
                    List<bool> boolAry = new List<bool>();
                    //文字列の個数分繰り返す
                    for (int i = 0; i < str.Length; i++)
                    {
                        //1文字ずつ文字列を16進数に変換する
                        int nibble = Convert.ToInt32(str[i].ToString(), 16);
                        //ビット数分繰り返す
                        for (int j = 0; j < 4; j++)
                        {
                            //最下位ビットから順に判定して、論理値に変換後boolAryに追加する。
                            boolAry.Add(Convert.ToBoolean(nibble & (1 << j)));
                        }
                    }
                    //ビット列とIOONOFFコレクションの個数チェック（少ない方でループする）
                    int Min = RetData.Count;
                    // Only the shorter of the two lengths is written, so extra bits are dropped
                    // and extra items keep their old values. A non-hex character throws before any
                    // item is written, so RetData is left untouched.
                    if (Min > boolAry.Count)
                    {
                        Min = boolAry.Count;
                    }
                    //個数分繰り返す
                    for (int i = 0; i < Min; i++)
                    {
                        //IOONOFFコレクションにビット列の値を、入れる
                        RetData[i].IO = boolAry[i];
                    }
                }
                catch (Exception ee)
                {
                    //エラーメッセージ
                    Console.WriteLine(ee.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Splits str into fixed-width hex fields of nCount characters, and field i goes to
            /// RetData[i] as a decimal string. For example, nCount 4 and "000A0064" give "10" and
            /// "100". Convert.ToInt32 with base 16 reads eight-digit fields as two's complement, so
            /// "FFFFFFFF" gives "-1".
            /// </summary>
            private static bool stringToValue(string str, ObservableCollection<SelItemData> RetData, int nCount)
            {
                try
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        // The field fits only when nCount * (i + 1) characters are available. A
                        // trailing part shorter than nCount is ignored, and the loop runs on
                        // without writing anything further.
                        if (str.Length >= nCount + (nCount * i))
                        {
                            // When RetData has fewer items than there are fields, the indexer
                            // throws and false is returned. The items written before that keep
                            // their new values.
                            RetData[i].Value = Convert.ToInt32(str.Substring(nCount * i, nCount), 16).ToString();
                        }
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Uses the same fixed-width split as stringToValue, but keeps each field as text and
            /// removes NUL padding. For example, nCount 3 and "AB\0CD\0" give "AB" and "CD".
            /// </summary>
            private static bool stringToTxt(string str, ObservableCollection<SelItemData> RetData,int nCount)
            {
                try
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (str.Length >= nCount + (nCount * i))
                        {
                            RetData[i].Value = (str.Substring(nCount * i, nCount)).Replace("\0", "");
                        }
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Each hex field is read as tenths and formatted with one decimal place. For example,
            /// nCount 4 and "0064" give 100 / 10.0, which is "10.0".
            /// </summary>
            private static bool stringToValue_TMR(string str, ObservableCollection<SelItemData> RetData, int nCount)
            {
                try
                {
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (str.Length >= nCount + (nCount * i))
                        {
                            // "N1" uses the current culture, so group separators and the decimal
                            // mark follow the system settings. For example, 0x3039 (12345) becomes
                            // "1,234.5" under en-US.
                            RetData[i].Value = (Convert.ToInt32(str.Substring(nCount * i, nCount), 16) / 10.0).ToString("N1");
                        }
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Reads one unit flag per character. The character '0' selects the word for seconds
            /// and '1' the word for minutes, both looked up through App.GetWord. Any other
            /// character selects the hour word.
            /// </summary>
            private static bool stringToTMRsec(string str, ObservableCollection<SelItemData> RetData)
            {
                try
                {
                    // A string longer than RetData throws on the indexer and returns false, and
                    // the items set before that keep their new values.
                    for (int i = 0; i < str.Length; i++)
                    {
                        if (str[i].ToString() == "0")
                        {
                            RetData[i].Value = App.GetWord("秒");
                        }
                        else if (str[i].ToString() == "1")
                        {
                            RetData[i].Value = App.GetWord("分");
                        }
                        else
                        {
                            RetData[i].Value = App.GetWord("_時");
                        }
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Parses str as a decimal integer and returns bit 0. For example, "3" gives true and
            /// "2" gives false. Text that does not parse, such as "A" or an empty string, gives
            /// false without throwing.
            /// </summary>
            private static bool StringToRun(string str)
            {
                bool bRet = false;

                try
                {
                    //数値に変換
                    if (Int32.TryParse(str, out Int32 n))
                    {
                        //論理値に変換する
                        bRet = Convert.ToBoolean(n & (1 << 0));
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                    return bRet;
                }
                return bRet;
            }

            /// <summary>
            /// This runs until Connect becomes false. Each pass retries every disconnected
            /// controller at its stored address. Once SubnetScanClock passes 60 s, it also scans each
            /// affected /24 subnet in case a controller now answers at a new address. Any exception
            /// in a pass is logged and the loop continues.
            /// </summary>
            public async Task ConnectAgain()
            {
                // Connect is read at the top of every pass, so clearing it stops the loop after
                // the current pass.
                while (Connect)
                {
                    try
                    {
                        // All and nAll are kept in parallel: All holds the stored address and nAll
                        // the lstCtrlData index of each controller found disconnected in this
                        // pass.
                        List<string> All = new List<string>();
                        // Holds /24 network prefixes such as "192.168.1." and is filled only
                        // during a subnet scan.
                        List<string> lstNetwork = new List<string>();
                        List<int> nAll = new List<int>();

                        //接続済みのIPとポートを探して
                        for (int nCtIdx = 0; nCtIdx < MotoData.m_CommonData.lstCtrlData.Count; nCtIdx++)
                        {
                            if(MotoData.m_CommonData.lstCtrlData[nCtIdx].GetConnect() == false)
                            {
                                // SubnetScanClock starts at the first disconnect seen. It is restarted
                                // only after a subnet scan, so the 60 s counts from the disconnect
                                // or from the last scan.
                                if(!SubnetScanClock.IsRunning)
                                {
                                    SubnetScanClock.Start();
                                }


                                // The local variable is closed and set to null, which affects only
                                // the local copy. The next block closes the stored client and
                                // clears the field.
                                TcpClient tcp = MotoData.m_CommonData.lstCtrlData[nCtIdx].TcpClient_data;
                                if (tcp != null)
                                {
                                    tcp.Close();
                                    tcp = null;
                                }

                                // Clearing the stored client and stream means a later pass, or
                                // other code reading these fields, never picks up a dead
                                // connection. A new one is stored only after a full reconnect
                                // succeeds.
                                if (MotoData.m_CommonData.lstCtrlData[nCtIdx].TcpClient_data != null)
                                {
                                    MotoData.m_CommonData.lstCtrlData[nCtIdx].TcpClient_data.Close();
                                    MotoData.m_CommonData.lstCtrlData[nCtIdx].TcpClient_data = null;
                                }

                                NetworkStream ns = MotoData.m_CommonData.lstCtrlData[nCtIdx].NetworkStream_data;
                                if (ns != null)
                                {
                                    ns.Close();
                                    ns = null;
                                }
                                if (MotoData.m_CommonData.lstCtrlData[nCtIdx].NetworkStream_data != null)
                                {
                                    MotoData.m_CommonData.lstCtrlData[nCtIdx].NetworkStream_data.Close();
                                    MotoData.m_CommonData.lstCtrlData[nCtIdx].NetworkStream_data = null;
                                }

                                // The reconnect loop below reads the address again from
                                // lstCtrlData through nAll, so All is used there only for its
                                // count.
                                All.Add(MotoData.m_CommonData.lstCtrlData[nCtIdx].CtrlIPAdress);
                                nAll.Add(nCtIdx);
                            }
                        }
                        if (All.Count != 0)
                        {
                            for (int nCtIdx = 0 ; nCtIdx < All.Count ; nCtIdx++)
                            {
                                bool bRet = false;
                                TcpClient tcp = null;
                                NetworkStream ns = null;
                                //同じネットワークにつながっているかチェックする
                                if (PingSimple(MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlIPAdress,100))
                                {
                                    tcp = new TcpClient();
                                    try
                                    {
                                        // Waits at most 100 ms for the TCP handshake, and a slower
                                        // connect counts as a failure. Wait wraps any connect
                                        // error in an AggregateException, which the catch below
                                        // handles.
                                        if (!tcp.ConnectAsync(MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlIPAdress, MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlPort).Wait(100))
                                        {
                                            bRet = false;
                                        }
                                        else
                                        {
                                            ns = tcp.GetStream();
                                            ns.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                            ns.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;

                                            // The reply from MacSend is compared with the stored
                                            // MAC address. A different value means another device
                                            // now holds this address, so the connection is closed
                                            // and the controller stays disconnected.
                                            string str = CommonData.MacSend(nAll[nCtIdx], ns, 1, true);
                                            if (MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlMacAdress != str)
                                            {
                                                bRet = false;
                                                if (tcp != null)
                                                {
                                                    tcp.Close();
                                                    tcp = null;
                                                }
                                                if (ns != null)
                                                {
                                                    ns.Close();
                                                    ns = null;
                                                }
                                            }
                                            else
                                            {
                                                bRet = true;
                                            }
                                        }
                                    }
                                    catch (Exception ee)
                                    {
                                        // Both branches set false, so any exception during connect
                                        // or the MAC check leaves this controller disconnected for
                                        // this pass.
                                        if (ee.InnerException.Message != "")
                                        {
                                            bRet = false;
                                        }
                                        else
                                        {
                                            bRet = false;

                                        }
                                    }
                                }

                                ControllerDataClass.Connect_BToI(bRet);

                                // ns is non-null only when the MAC check passed. When the call on
                                // the next line returns false, the new connection is closed and
                                // discarded.
                                if (ns != null)
                                {
                                    CtrlTypeNo nErrorNo = CtrlTypeNo.SiO;
                                    string CtVer = "";
                                    int nCtLevel = -1;
                                    if (!RV(ns, nAll[nCtIdx],ControllerDataClass.Connect_IToB(1),true,out nErrorNo, out CtVer, out nCtLevel))
                                    {
                                        bRet = false;
                                        tcp.Close();
                                        ns.Close();
                                        tcp = null;
                                        ns = null;
                                    }
                                    else
                                    {
                                        // The level returned through the out argument is stored
                                        // here. SerialCommandGet uses it for the EldaRa level 15
                                        // and 16 choices.
                                        MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlLevel = nCtLevel;
                                        bRet = true;
                                    }
                                }

                                if (bRet == true)
                                {
                                    // Connect is checked again so that a stop requested during the
                                    // attempt does not store a new connection.
                                    if(Connect)
                                    {
                                        // Storing the client and stream hands the new link to the
                                        // rest of the program. GetConnect no longer lists this
                                        // controller as disconnected in later passes.
                                        MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].TcpClient_data = tcp;
                                        MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].NetworkStream_data = ns;
                                        // Every function's MatchFlg is cleared on reconnect.
                                        for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].FunctionData.Count; nFunc++)
                                        {
                                            MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].FunctionData[nFunc].IO_ONOFFClass.MatchFlg = false;
                                        }
                                        // The Connection state and the log line mark the
                                        // controller as connected again in the UI.
                                        MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].Connection = (int)ConnectType.Connecting;
                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nAll[nCtIdx]].CtrlName + App.GetWord("が接続されました。"), LogoutClass.MessageType.Information);

                                    }
                                }

                                tcp = null;
                                ns = null;
                            }
                            //一定時間ごとに再送する
                            if (SubnetScanClock.ElapsedMilliseconds > 60000)
                            { 
                                // The lists are rebuilt because controllers that reconnected at
                                // their stored address a moment ago must not be scanned for.
                                All.Clear();
                                nAll.Clear();

                                //接続済みのIPとポートを探して
                                for (int nCtIdx = 0; nCtIdx < MotoData.m_CommonData.lstCtrlData.Count; nCtIdx++)
                                {
                                    if (MotoData.m_CommonData.lstCtrlData[nCtIdx].GetConnect() == false)
                                    {
                                        All.Add(MotoData.m_CommonData.lstCtrlData[nCtIdx].CtrlIPAdress);
                                        nAll.Add(nCtIdx);
                                    }
                                }
                                //IPアドレスごとにネットワーク部を調べる

                                for (int i = 0; i < All.Count; i++)
                                {
                                    string[] Ip = MotoData.m_CommonData.lstCtrlData[nAll[i]].CtrlIPAdress.Split('.');
                                    string IpStr = Ip[0] + "." + Ip[1] + "." + Ip[2] + ".";
                                    // Each prefix is kept once, so several controllers on one
                                    // subnet cause one scan.
                                    if (lstNetwork.Contains(IpStr) == false)
                                    {
                                        lstNetwork.Add(IpStr);
                                    }
                                }

                                // PingDoneCount and lstPingReply are static and filled by Ping_PingCompleted. They are
                                // reset here so the count and results belong to this scan only.
                                ConnectionStatusClass.PingDoneCount = 0;
                                lstPingReply.Clear();

                                for (int nCt = 0; nCt < lstNetwork.Count; nCt++)
                                {
                                    int nPingSent = 0;
                                    // Hosts 2 to 254 are probed. Addresses held by a connected
                                    // controller are skipped and not counted in nPingSent.
                                    for (int i = 2; i <= 254; i++)
                                    {
                                        //接続してたら行かない
                                        bool bInUse = false;
                                        // Every controller is checked for every host, so an
                                        // address held by any connected controller is skipped,
                                        // even one not on this list.
                                        for (int n = 0; n < MotoData.m_CommonData.lstCtrlData.Count; n++)
                                        {
                                            if (MotoData.m_CommonData.lstCtrlData[n].GetConnect() == true)
                                            {
                                                if (MotoData.m_CommonData.lstCtrlData[n].CtrlIPAdress == lstNetwork[nCt] + i.ToString())
                                                {
                                                    bInUse = true;
                                                }
                                            }
                                        }

                                        // One second per host makes a single /24 take about 253 s.
                                        // Together with the extra second at hosts 30, 60 and so on
                                        // up to 240, that is eight more, so about 261 s per
                                        // subnet.
                                        await Task.Delay(1000);


                                        if (bInUse == false)
                                        {
                                            nPingSent++;
                                            // The ping is asynchronous. Its result only shows up
                                            // later through lstPingReply and PingDoneCount.
                                            PingSimpleTest(lstNetwork[nCt] + i.ToString(), MotoData.m_CommonData.TimeoutData.Timeout);
                                        }
                                        // Adds a further one-second pause after every 30th host
                                        // number, counted whether or not that host was pinged.
                                        if ((i) % 30 == 0)
                                        {
                                            await Task.Delay(1000);
                                        }
                                    }

                                    Stopwatch stopWatch = new Stopwatch();

                                    // ストップウオッチを作動させる。
                                    stopWatch.Start();
                                    // Spins without delay until every ping sent for this subnet
                                    // has been reported, or 5 s have passed. The thread stays busy
                                    // while it waits.
                                    while (ConnectionStatusClass.PingDoneCount != nPingSent)
                                    {
                                        if (stopWatch.ElapsedMilliseconds > 5000)
                                        {
                                            break;
                                        }
                                    }

                                    // Skips the connect attempts for this subnet only. The for
                                    // loop still moves on to ping the next prefix.
                                    if (Connect == false)
                                    {
                                        continue;
                                    }


                                    // lstPingReply holds every responder gathered so far, including those
                                    // of earlier subnets. Every responder is tried against every
                                    // port of the disconnected controllers whose stored prefix
                                    // equals this subnet.
                                    if (lstPingReply.Count > 0)
                                    {
                                        // Every responder is tried in turn. A controller already
                                        // matched to an earlier responder is tried again with
                                        // later ones, because the target list is rebuilt from nAll
                                        // each time.
                                        for (int i = 0; i < lstPingReply.Count; i++)
                                        {
                                            List<int> nlstPo = new List<int>();
                                            List<int> nlstCt = new List<int>();

                                            for (int s = 0; s < nAll.Count; s++)
                                            {
                                                string[] nIp = MotoData.m_CommonData.lstCtrlData[nAll[s]].CtrlIPAdress.Split('.');
                                                string nIpStr = nIp[0] + "." + nIp[1] + "." + nIp[2] + ".";
                                                if (lstNetwork[nCt] == nIpStr)
                                                {
                                                    nlstPo.Add(MotoData.m_CommonData.lstCtrlData[nAll[s]].CtrlPort);
                                                    nlstCt.Add(nAll[s]);
                                                }
                                            }

                                            for (int nTarget = 0; nTarget < nlstPo.Count; nTarget++)
                                            {
                                                bool bRet = false;
                                                NetworkStream ns = null;
                                                TcpClient tcp = new TcpClient();
                                                try
                                                {
                                                    // Uses the configured Timeout for the handshake and
                                                    // not the 100 ms used for known addresses, since
                                                    // scanned hosts may answer more slowly.
                                                    if (!tcp.ConnectAsync(lstPingReply[i].ToString(), nlstPo[nTarget]).Wait(MotoData.m_CommonData.TimeoutData.Timeout))
                                                    {
                                                        bRet = false;
                                                    }
                                                    else
                                                    {
                                                        ns = tcp.GetStream();
                                                        ns.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                                        ns.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                                        // As in the reconnect above, only a device whose MAC
                                                        // matches this controller's stored MAC is accepted.
                                                        string str = CommonData.MacSend(nlstCt[nTarget], ns, 1, true);
                                                        if (MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].CtrlMacAdress != str)
                                                        {
                                                            bRet = false;
                                                            if (tcp != null)
                                                            {
                                                                tcp.Close();
                                                                tcp = null;
                                                            }
                                                            if (ns != null)
                                                            {
                                                                ns.Close();
                                                                ns = null;
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // The controller's stored address is replaced by the
                                                            // responder's address, so later passes and the
                                                            // subnet check use the new address.
                                                            MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].CtrlIPAdress = lstPingReply[i].ToString();
                                                            MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                                                            bRet = true;
                                                        }
                                                    }

                                                    ControllerDataClass.Connect_BToI(bRet);

                                                    if (ns != null)
                                                    {
                                                        CtrlTypeNo nErrorNo = CtrlTypeNo.SiO;
                                                        string CtVer = "";
                                                        int nCtLevel = -1;
                                                        // When this call returns false, the matched
                                                        // connection is closed and the controller stays
                                                        // disconnected.
                                                        if (!RV(ns, nlstCt[nTarget], ControllerDataClass.Connect_IToB(1), true, out nErrorNo, out CtVer, out nCtLevel))
                                                        {
                                                            bRet = false;
                                                            tcp.Close();
                                                            ns.Close();
                                                            tcp = null;
                                                            ns = null;
                                                        }
                                                        else
                                                        {
                                                            // Stores the level from the out argument, as in the
                                                            // direct reconnect above.
                                                            MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].CtrlLevel = nCtLevel;
                                                            bRet = true;
                                                        }
                                                    }

                                                    if (bRet == true)
                                                    {
                                                        // Connect is checked again so a stop requested
                                                        // during the scan does not store a new connection.
                                                        if(Connect)
                                                        { 
                                                            MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].TcpClient_data = tcp;
                                                            MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].NetworkStream_data = ns;
                                                            for (int nFunc = 0; nFunc < MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].FunctionData.Count; nFunc++)
                                                            {
                                                                MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].FunctionData[nFunc].IO_ONOFFClass.MatchFlg = false;
                                                            }
                                                            MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].Connection = (int)ConnectType.Connecting;
                                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[nlstCt[nTarget]].CtrlName + App.GetWord("が接続されました。"), LogoutClass.MessageType.Information);
                                                        }
                                                    }
                                                }
                                                catch (Exception ee)
                                                {
                                                    // Either branch leaves bRet false, so a failure with
                                                    // this responder moves on to the next target.
                                                    if (ee.InnerException.Message != "")
                                                    {
                                                        bRet = false;
                                                    }
                                                    else
                                                    {
                                                        bRet = false;
                                                    }
                                                }
                                                ns = null;
                                            }
                                        }
                                    }
                                }
                                // The clock restarts only after a full scan, so the next scan
                                // comes at least 60 s later.
                                SubnetScanClock.Restart();
                            }
                        }
                        // The one-second pause runs on every pass that completes, including passes
                        // that find no disconnected controller. An exception skips it, so the next
                        // pass starts at once.
                        await Task.Delay(1000);
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee.Message);
                    }
                }
            }

            /// <summary>
            /// Closes every controller's stored stream and client. The fields in lstCtrlData keep
            /// their references to the closed objects, because only the local variables are set to
            /// null.
            /// </summary>
            private void TcpReset()
            {
                for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                {
                    NetworkStream ns = MotoData.m_CommonData.lstCtrlData[i].NetworkStream_data;
                    if (ns != null)
                    {
                        ns.Close();
                        ns = null;
                    }
                    TcpClient tcp = MotoData.m_CommonData.lstCtrlData[i].TcpClient_data;
                    if (tcp != null)
                    {
                        tcp.Close();
                        tcp = null;
                    }
                }
                Thread.Sleep(1);
            }

            /// <summary>
            /// Calling TcpReset first closes the connections of all controllers. The method then
            /// pings the address and tries a TCP connect for at most 100 ms. The test connection is
            /// always closed in finally, so the result reports only whether ip:port accepted a
            /// connection.
            /// </summary>
            private bool ConnectOnce(string ip, int port)
            {
                bool bRet = false;
                TcpReset();
                //同じネットワークにつながっているかチェックする
                if (PingSimple(ip, 150))
                {
                    TcpClient tcp = null;
                    tcp = new TcpClient();
                    try
                    {
                        if (!tcp.ConnectAsync(ip, port).Wait(100))
                        {
                            bRet = false;
                        }
                        else
                        {
                            bRet = true;
                        }
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee.Message);
                    }
                    finally
                    {
                        if (tcp != null)
                        {
                            tcp.Close();
                            tcp = null;
                        }
                    }

                }
                return bRet;
            }
            /// <summary>
            /// Sends one synchronous ping with SER_NUM as the timeout argument. It returns true
            /// only for a Success reply, and an exception is logged and returns false.
            /// </summary>
            public static bool PingSimple(string ip, int nWaitTime)
            {
                bool bRet = false;
                try
                {
                    System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                    var reply = ping.Send(ip, SER_NUM);
                    if (reply.Status != IPStatus.Success)
                    {
                        bRet = false;
                    }
                    else
                    {
                        bRet = true;
                    }
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                }
                return bRet;
            }

            /// <summary>
            /// This is fire-and-forget: the return value is always false. The outcome arrives in
            /// Ping_PingCompleted through lstPingReply and PingDoneCount, and the caller counts pings sent in order to
            /// wait for them.
            /// </summary>
            public static bool PingSimpleTest(string ip, int nWaitTime)
            {
                bool bRet = false;
                try
                {
                    // Each call creates its own Ping, because one Ping instance cannot run two
                    // asynchronous requests at the same time.
                    System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                    ping.SendAsync(ip, 1000);
                    // The handler is attached after SendAsync. A completion raised before this
                    // line would not be counted in PingDoneCount.
                    ping.PingCompleted += Ping_PingCompleted;
                }
                catch (Exception ee)
                {
                    Console.WriteLine(ee.Message);
                }
                return bRet;
            }

            /// <summary>
            /// PingDoneCount is raised for every completion, whatever the reply status, so the scan's wait can
            /// finish once all pings have come back. Only successful replies are added to lstPingReply.
            /// </summary>
            public static void Ping_PingCompleted(object sender, PingCompletedEventArgs e)
            {
                // Reply is null when the ping itself failed with an error. Such a completion is
                // still counted below.
                if (e.Reply != null)
                {
                    if (e.Reply.Status == IPStatus.Success)
                    {
                        // lstPingReply and PingDoneCount are shared statics updated from completion callbacks.
                        lstPingReply.Add(e.Reply.Address);
                        // Only successful replies reach lstPingReply, and that list is what the
                        // subnet scan tries to connect to.
                        Console.WriteLine("Reply from {0}:bytes={1} time={2}ms TTL={3}", e.Reply.Address, e.Reply.Buffer.Length, e.Reply.RoundtripTime, e.Reply.Options.Ttl);
                    }
                    else
                    {
                        Console.WriteLine("Ping送信に失敗。({0})", e.Reply.Status);
                    }
                }
                // Counts every completion, so the scan's wait loop can match this count against
                // the pings it sent.
                PingDoneCount++;
            }

            /// <summary>
            /// Makes up to three tries, but any reply ends the loop: a non-success reply returns
            /// false at once, and a success returns true. Only an exception leads to another try,
            /// after a pause of SER_NUM milliseconds.
            /// </summary>
            public static bool PingTriple(string ip, int nWaitTime)
            {
                bool bRet = false;
                // Maximum number of tries   
                int iTry = 0;
                while (iTry < 3)
                {
                    try
                    {
                        System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                        var reply = ping.Send(ip, nWaitTime);
                        if (reply.Status != IPStatus.Success)
                        {
                            bRet = false;
                            break;
                        }
                        else
                        {
                            bRet = true;
                        }
                        break;
                    }
                    catch (Exception ee)
                    {
                        Console.WriteLine(ee.Message);
                        System.Threading.Thread.Sleep(SER_NUM);
                    }
                    iTry++;
                }
                return bRet;
            }

            /// <summary>
            /// Accepts any text with exactly six dash-separated parts, such as "00-1A-2B-3C-4D-5E".
            /// The parts themselves are not checked, so "a-b-c-d-e-f" also passes, while a
            /// colon-separated address fails. A null argument throws.
            /// </summary>
            bool MacOK(string txtMac)
            {
                bool bRet = true;
                if (txtMac.Split('-').Length != 6)
                {
                    bRet = false;
                }
                if (txtMac == "-")
                {
                    bRet = false;
                }

                return bRet;
            }
        }
    }
}
