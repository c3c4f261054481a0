/*
 * Keeps one controller polled over a long-lived TCP connection until the token is cancelled or the
 * global Connect flag is cleared. Each cycle first yields to an SD card reader if one has asked
 * for the link, then reconnects when needed (ping, connect with timeout, MAC check, RV handshake),
 * sends the current read command and parses the ASCII reply into Ct.IOData according to controller
 * type and reply prefix. It then runs every configured function against that data, queues mail,
 * video, process and macro work, builds a fresh Ether/OUT output image and writes back only what
 * changed. The local client and stream are kept in step with Ct.TcpClient_data and
 * Ct.NetworkStream_data, and any exception drops the connection so the next cycle reconnects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace JalneZo
{
    /// <summary>
    /// 共通モジュール
    /// </summary>
    public partial class Common : INotifyPropertyChanged
    {
        /// <summary>
        /// 接続状態
        /// </summary>
        public partial class ConnectionStatusClass : INotifyPropertyChanged
        {
            private static async Task PollServerWithPersistentConnectionAsync(ControllerDataClass Ct, CancellationToken token)
            {
                // The controller number goes into queue items, log lookups in lstCtrlData and the
                // helper calls (CategorySelect, EtherCommand, OUTCommand*), so all of them address
                // the same controller.
                int nIndex = Ct.GetCtNo();
                // The loop starts from whatever connection Ct already holds. If that is null or
                // disconnected, the first cycle goes straight to the reconnect branch.
                var client = Ct.TcpClient_data;
                var stream = Ct.NetworkStream_data;
                // Counts poll cycles while serial capture is active. Its parity alternates the
                // command: even values send SndCom unchanged, odd values send a serial read. For
                // example, values 0,1,2,3 give normal, serial, normal, serial.
                Int64 SerialSend = 0;
                string recvText = "";
                byte[] recvBuffer = new byte[2477];
                // These flags persist across cycles. They are set when the output image changes
                // and cleared only when the write is attempted, so a pending OUT change waits
                // while the controller is running.
                Boolean WriteOUT = false;
                Boolean WriteEther = false;
                // Latches after the "cannot output while RUN" warning so it is logged once per RUN
                // period. It is cleared when Ct.Run goes false.
                Boolean RunChangeFlg = false;

                // Measures the work of one cycle. The end-of-loop delay is not included, and
                // cycles that leave early through continue or an exception record no time.
                var sw = new System.Diagnostics.Stopwatch();

                // 🌀 永続的に接続を維持し、必要に応じて送信
                while (!token.IsCancellationRequested && MotoData.m_CommonData.ConnectionStatusData.Connect)
                {
                    try
                    {
                        // Restarted at the top of every pass, so CycleTime reflects only the
                        // current cycle.
                        sw.Restart();

                        // An SD card read asks for the link with SD_Connect_Flg 1; polling hands it
                        // over with 2 and pauses until the reader sets 0 again.
                        if (MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg != 0)
                        {
                            // A request (1) is acknowledged as 2 once. Afterwards the loop keeps
                            // waiting on any non-zero value and does nothing else, not even a
                            // reconnect check.
                            if (MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg == 1)
                            {
                                MotoData.m_CommonData.ConnectionStatusData.SD_Connect_Flg = 2;
                            }
                            await Task.Delay(100, token);
                            // continue skips the end-of-loop delay, so the 100 ms wait above is
                            // the only pause while the SD reader holds the link.
                            continue;
                        }

                        string? SndCom = Ct.SendCommand;
                        // 🛰 接続されていない場合、再接続を試みる
                        if (client is null || !client.Connected)
                        {
                            // Leftovers from a dead connection are closed and the stream is
                            // detached before a new client is created, so Ct never exposes a
                            // closed stream.
                            stream?.Close();
                            client?.Close();
                            stream = null;
                            Ct.NetworkStream_data = null;
                            // A ping that fails leaves client and stream as they are (null or
                            // closed). Nothing else happens this cycle, and the attempt repeats
                            // after the normal delay.
                            if (PingSimple(Ct.CtrlIPAdress, MotoData.m_CommonData.TimeoutData.Timeout))
                            {
                                client = new TcpClient();
                                // ConnectAsync is raced against a delay of the same Timeout value.
                                // When the delay finishes first, a TimeoutException goes to the
                                // outer catch, which resets the connection state.
                                var connectTask = client.ConnectAsync(Ct.CtrlIPAdress, Ct.CtrlPort);
                                if (await Task.WhenAny(connectTask, Task.Delay(MotoData.m_CommonData.TimeoutData.Timeout)) != connectTask)
                                {
                                    // タイムアウト
                                    throw new TimeoutException("Connect timeout");
                                }

                                // Only a controller whose reported MAC equals the configured
                                // CtrlMacAdress is adopted. With a different MAC, Ct keeps no
                                // client or stream, and Connection is not set to 1.
                                string sMAC = CTSearchClass.MacGet(client, nIndex, MotoData.m_CommonData.TimeoutData.Timeout);
                                if (sMAC == Ct.CtrlMacAdress)
                                {
                                    // One Timeout value governs socket send/receive and stream
                                    // read/write, matching the connect and ping timeout used
                                    // above.
                                    client.SendTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                    client.ReceiveTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                    stream = client.GetStream();
                                    stream.ReadTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                    stream.WriteTimeout = MotoData.m_CommonData.TimeoutData.Timeout;
                                    // Ct's client and stream are published before the RV
                                    // handshake, so the rest of the program sees the new link even
                                    // if RV then fails and Connection stays at its previous value.
                                    Ct.TcpClient_data = client;
                                    Ct.NetworkStream_data = stream;
                                    Common.ControllerDataClass.CtrlTypeNo nErrorNo = ControllerDataClass.CtrlTypeNo.SiO;
                                    string CtVer = "";
                                    int nCtLevel = 0;
                                    if (RV(stream, nIndex, true, true, out nErrorNo, out CtVer, out nCtLevel))
                                    {
                                        Ct.Connection = 1;
                                        // Logged once per successful reconnect, because this
                                        // branch runs only when client was null or disconnected at
                                        // the start of the cycle.
                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + Ct.CtrlName + App.GetWord("が接続されました。"), LogoutClass.MessageType.Information);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // 📤 送信処理
                            if (SndCom is not null)
                            {
                                // Serial取込
                                if(Ct.SerialReadData.SerialExist)
                                {
                                    // On odd cycles, the last part of the command is replaced by
                                    // the next serial entry as two uppercase hex digits after the
                                    // first four characters. Example: SndCom "@R00" with entry 18
                                    // becomes "@R0012". SndCom needs at least four characters, and
                                    // NowCount must index a non-empty lstSerialCommand.
                                    if ((SerialSend % 2) > 0)
                                    {
                                        string prefix = SndCom.Substring(0, 4);
                                        SndCom = prefix + Ct.SerialReadData.lstSerialCommand[Ct.SerialReadData.NowCount].ToString("X2");
                                        if (Ct.SerialReadData.lstSerialCommand[Ct.SerialReadData.NowCount] == 888)
                                        {
                                            SndCom = "@R39";
                                        }
                                        // NowCount walks the list and wraps to 0 after the last
                                        // entry. With 3 entries it goes 0,1,2,0,1,... one step per
                                        // odd cycle.
                                        if (Ct.SerialReadData.NowCount + 1 < Ct.SerialReadData.lstSerialCommand.Count)
                                        {
                                            Ct.SerialReadData.NowCount += 1;
                                        }
                                        else
                                        {
                                            Ct.SerialReadData.NowCount = 0;
                                        }
                                    }
                                    // Incremented only while serial capture exists, so parity
                                    // restarts from wherever it stopped when capture is switched
                                    // back on.
                                    SerialSend++;
                                }

                                // The reconnect branch can fail to complete a connection, so the
                                // send is guarded again. recvText then keeps its previous value
                                // and the parse below reuses it.
                                if (client != null && client.Connected)
                                {
                                    // Commands are ASCII text terminated by CR LF.
                                    byte[] sendData = System.Text.Encoding.ASCII.GetBytes(SndCom + "\r\n");
                                    await stream!.WriteAsync(sendData, 0, sendData.Length, token);
                                    recvBuffer = new byte[2477];
                                    // A result of -1 is handled as a lost controller. Any other
                                    // count is decoded as the reply.
                                    int bytesRead = await ReadWithTimeoutAsync(stream, recvBuffer, MotoData.m_CommonData.TimeoutData.Timeout, token);
                                    await Task.Delay(1);
                                    if (bytesRead == -1)
                                    {
                                        // The report and mail go out only while monitoring is
                                        // still switched on globally and only if this controller
                                        // was marked connected. Because Connection is set to 0
                                        // below, a link that stays down is reported once, not
                                        // every cycle.
                                        if (MotoData.m_CommonData.ConnectionStatusData.Connect)
                                        {
                                            if (Ct.Connection != 0)
                                            {
                                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + Ct.CtrlName + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);

                                                // Only the first mail function with ConnectErrEna
                                                // set is queued (break). Data = 0 goes with the
                                                // item.
                                                for (int nFcIdx = 0; nFcIdx < Ct.FunctionData.Count; nFcIdx++)
                                                {
                                                    FunctionClass FuncData = Ct.FunctionData[nFcIdx];
                                                    if (FuncData.FunctionType == EM_FUNCTION_MAIL)
                                                    {
                                                        if (((FuncClass_Mail)FuncData).Contents.ConnectErrEna)
                                                        {
                                                            QueueItemClass queueItem = new QueueItemClass();
                                                            queueItem.CtNo = nIndex;
                                                            queueItem.Func = FuncData;
                                                            queueItem.Time = DateTime.Now;
                                                            queueItem.Data = 0;
                                                            MotoData.m_CommonData.QueueData.MailQueue.Enqueue(queueItem);
                                                            break;    // for文
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Both the local references and the ones held by Ct are
                                        // cleared, so the next cycle sees client == null and takes
                                        // the reconnect branch.
                                        Ct.Connection = 0;

                                        client?.Close();
                                        stream?.Close();
                                        if (client != null)
                                        {
                                            client = null;
                                        }
                                        if (stream != null)
                                        {
                                            stream = null;
                                        }
                                        Ct.NetworkStream_data = null;
                                        Ct.TcpClient_data = null;
                                        // continue skips parsing, the output stages, the CycleTime
                                        // update and the end-of-loop delay, so the reconnect
                                        // attempt starts immediately.
                                        continue;   // while文
                                    }
                                    // Only the bytesRead bytes actually received are decoded. Any
                                    // byte above 0x7F becomes '?' under ASCII, which is why the
                                    // UTF-16 memo fields are read from recvBuffer itself.
                                    recvText = System.Text.Encoding.ASCII.GetString(recvBuffer, 0, bytesRead);

                                }
                                // An empty reply skips only the decoding. The function evaluation
                                // and output stages below still run on the last known IO state.
                                if (recvText != "")
                                {
                                    try
                                    {
                                        bool nRunNow = Ct.Run;
                                        // The reply must start with the first four characters of
                                        // the command just sent, or with "@R39". Example: SndCom
                                        // "@R9912" gives prefix "@R99", so any "@R99…" reply
                                        // passes, and the sub-code checks below pick the layout. A
                                        // reply that does not match leaves IOData untouched this
                                        // cycle.
                                        if (recvText.StartsWith(SndCom.Substring(0, 4)) || recvText.StartsWith("@R39"))
                                        {
                                            // 各端末宛電文処理
                                            if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.SiO || (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa && recvText.StartsWith("@R00")))
                                            {
                                                Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                stringTobool(recvText.Substring(4, 4), Ct.IOData.SiO_Data.IN);
                                                stringTobool(recvText.Substring(8, 4), Ct.IOData.SiO_Data.OUT);
                                                stringTobool(recvText.Substring(12, 12), Ct.IOData.SiO_Data.FLAG);
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa && recvText.StartsWith("@R20"))
                                            {
                                                // EldaRa "@R20" uses the same IN and OUT positions,
                                                // but FLAG is 64 characters (12–75).
                                                Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                stringTobool(recvText.Substring(4, 4), Ct.IOData.SiO_Data.IN);
                                                stringTobool(recvText.Substring(8, 4), Ct.IOData.SiO_Data.OUT);
                                                stringTobool(recvText.Substring(12, 64), Ct.IOData.SiO_Data.FLAG);
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa && recvText.StartsWith("@R9900"))
                                            {
                                                // "@R9900" carries a two-character sub-code after
                                                // "@R99", so IN, OUT and FLAG start two characters
                                                // later than in "@R00" (6, 10, 14).
                                                Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                // The emergency input at offset 102 is applied only
                                                // when it is '0' or '1'. Any other character leaves
                                                // X_EMG at its previous value and avoids a
                                                // conversion exception.
                                                if (recvText.Substring(102, 1) == "0" || recvText.Substring(102, 1) == "1")
                                                {
                                                    Ct.IOData.X_EMG.IO = Convert.ToBoolean(Convert.ToInt32(recvText.Substring(102, 1)));
                                                }
                                                stringTobool(recvText.Substring(6, 4), Ct.IOData.SiO_Data.IN);
                                                stringTobool(recvText.Substring(10, 4), Ct.IOData.SiO_Data.OUT);
                                                stringTobool(recvText.Substring(14, 64), Ct.IOData.SiO_Data.FLAG);
                                                // The barcode field is SER_NUM characters from
                                                // offset 122. NULs are removed, and CR/LF are shown
                                                // as '-' so the value stays on one line.
                                                Ct.IOData.BARCODE.Value = recvText.Substring(122, SER_NUM).Replace("\0", "").Replace("\r", "-").Replace("\n", "-");
                                                // Turns the 200 flag characters at 172 into
                                                // BARCODE_lst, then lists the set positions 1-based.
                                                // Example: items 0 and 3 set gives "1,4". TrimEnd
                                                // drops the trailing comma, and with no item set the
                                                // result is "".
                                                stringTobool(recvText.Substring(172, 200), Ct.IOData.BARCODE_lst);
                                                Ct.IOData.BARCODE_Index.Value = "";
                                                for (int n = 0; n < Ct.IOData.BARCODE_lst.Count; n++)
                                                {
                                                    if (Ct.IOData.BARCODE_lst[n].IO)
                                                    {
                                                        Ct.IOData.BARCODE_Index.Value += (n + 1) + ",";
                                                    }
                                                }
                                                Ct.IOData.BARCODE_Index.Value = Ct.IOData.BARCODE_Index.Value.TrimEnd(',');
                                                // Timer values (320 characters from 372), timer
                                                // units (64 from 692) and counters (320 from 756)
                                                // follow the barcode block back to back. The last
                                                // argument 5 goes to both value helpers.
                                                stringToValue_TMR(recvText.Substring(372, 320), Ct.IOData.TMR, 5);
                                                stringToTMRsec(recvText.Substring(692, 64), Ct.IOData.TMR_sec);
                                                stringToValue(recvText.Substring(756, 320), Ct.IOData.CNT, 5);
                                                try
                                                {
                                                    // The controller clock is two-digit fields: year at
                                                    // 82 (plus 2000), month 84, day 86, hour 90, minute
                                                    // 92, second 94. Characters 88–89 are not used. An
                                                    // impossible combination makes the DateTime
                                                    // constructor throw.
                                                    DateTime dt = new DateTime(2000 + (Int32)CommonData.StringToInt(recvText.Substring(82, 2)),
                                                        (Int32)CommonData.StringToInt(recvText.Substring(84, 2)),
                                                        (Int32)CommonData.StringToInt(recvText.Substring(86, 2)),
                                                        (Int32)CommonData.StringToInt(recvText.Substring(90, 2)),
                                                        (Int32)CommonData.StringToInt(recvText.Substring(92, 2)),
                                                        (Int32)CommonData.StringToInt(recvText.Substring(94, 2)));
                                                    Ct.IOData.ControllerDate.Value = dt.ToString();
                                                }
                                                catch (Exception ex)
                                                {
                                                    // When the clock fields do not form a valid date,
                                                    // the raw digits are shown as "yy/MM/dd HH:mm:ss"
                                                    // text, so the display still updates.
                                                    System.Console.WriteLine(ex.Message);
                                                    System.Console.WriteLine("コントローラ時刻が正しくありません。");
                                                    Ct.IOData.ControllerDate.Value = recvText.Substring(82, 2) + "/" + recvText.Substring(84, 2) + "/" + recvText.Substring(86, 2)
                                                        + " " + recvText.Substring(90, 2) + ":" + recvText.Substring(92, 2) + ":" + recvText.Substring(94, 2);
                                                }
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa && recvText.StartsWith("@R99"))
                                            {
                                                // "@R990x" carries five SER values. The hex digit at
                                                // offset 5 must be 1–10, and the two hex characters
                                                // at 4–5 pick the group. Example: "@R9903" gives 3,
                                                // so No = (3−1)*5 = 10 and SER[10..14] are filled.
                                                // "@R990A" gives 10, which fills SER[45..49].
                                                if (recvText.StartsWith("@R990"))
                                                {
                                                    int nGroup;
                                                    if (int.TryParse(recvText.Substring(5, 1), System.Globalization.NumberStyles.HexNumber, null, out nGroup))
                                                    {
                                                        if (!(nGroup < 1) && !(nGroup > 10))
                                                        {
                                                            int No = (Convert.ToInt32(recvText.Substring(4, 2), 16) - 1) * 5;
                                                            for (int i = 0; i < 5; i++)
                                                            {
                                                                // Value i is SER_NUM characters starting at 6 +
                                                                // SER_NUM*i. Control characters are stripped
                                                                // entirely here, unlike the barcode fields, which
                                                                // map them to '-'.
                                                                Ct.IOData.SER[No + i].Value = recvText.Substring(6 + SER_NUM * i, SER_NUM).Replace("\0", "").Replace("\r", "").Replace("\n", "");
                                                                // A type character other than "3" at 1256+i means
                                                                // the value is numeric. The first character "1"
                                                                // means positive (anything else adds '-'),
                                                                // characters 1–5 are the hex integer part and 6–10
                                                                // the hex fraction. Example: "1000640000A" becomes
                                                                // "100.10"; the fraction here is not zero-padded.
                                                                // The raw text must be at least 11 characters, or
                                                                // Substring throws.
                                                                if (recvText.Substring(1256 + i, 1) != "3")
                                                                {
                                                                    string number = "";
                                                                    if (Ct.IOData.SER[No + i].Value.Substring(0, 1) != "1")
                                                                    {
                                                                        number += "-";
                                                                    }
                                                                    number += Convert.ToInt32(Ct.IOData.SER[No + i].Value.Substring(1, 5), 16) +
                                                                        "." + Convert.ToInt32(Ct.IOData.SER[No + i].Value.Substring(6, 5), 16);
                                                                    Ct.IOData.SER[No + i].Value = number;
                                                                }
                                                                // Each value has its own 200-flag block at 256 +
                                                                // 200*i. BARCODE_lst serves as scratch space for the
                                                                // conversion, so after the loop it holds the fifth
                                                                // value's flags, not the barcode's.
                                                                stringTobool(recvText.Substring(256 + 200 * i, 200), Ct.IOData.BARCODE_lst);
                                                                Ct.IOData.SER_Index[No + i].Value = "";
                                                                for (int n = 0; n < Ct.IOData.BARCODE_lst.Count; n++)
                                                                {
                                                                    if (Ct.IOData.BARCODE_lst[n].IO)
                                                                    {
                                                                        Ct.IOData.SER_Index[No + i].Value += (n + 1) + ",";
                                                                    }
                                                                }
                                                                Ct.IOData.SER_Index[No + i].Value = Ct.IOData.SER_Index[No + i].Value.TrimEnd(',');
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R9910"))
                                                {
                                                    // "@R9910" holds 64 integers of five hex digits each
                                                    // from offset 6. Example: "000FF" is stored as
                                                    // "255".
                                                    for (int i = 0; i < 64; i++)
                                                    {
                                                        Ct.IOData.EtherSeisu[i].Value = Convert.ToInt32(recvText.Substring(6 + 5 * i, 5).Replace("\0", ""), 16).ToString();
                                                    }
                                                    // The 64 decimals start at 326 (6 + 64*5) and take
                                                    // 11 characters each: sign character, five hex
                                                    // integer digits, five hex fraction digits. The
                                                    // fraction is zero-padded to five digits, and '+' is
                                                    // written explicitly. Example: "1000640000A" becomes
                                                    // "+100.00010", and a first character other than '1'
                                                    // gives '-'.
                                                    for (int i = 0; i < 64; i++)
                                                    {
                                                        string field = recvText.Substring(326 + 11 * i, 11).Replace("\0", "");
                                                        string decimalText = "";
                                                        if (field.Substring(0, 1) == "1")
                                                        {
                                                            decimalText += "+";
                                                        }
                                                        else
                                                        {
                                                            decimalText += "-";
                                                        }
                                                        decimalText += Convert.ToInt32(field.Substring(1, 5), 16) + "."
                                                            + Convert.ToInt32(field.Substring(6, 5), 16).ToString().PadLeft(5, '0');
                                                        Ct.IOData.EtherShosu[i].Value = decimalText;
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R9911"))
                                                {
                                                    // "@R9911" holds ten barcode texts of SER_NUM
                                                    // characters each from offset 6, with only NULs
                                                    // removed.
                                                    for (int i = 0; i < 10; i++)
                                                    {
                                                        Ct.IOData.EtherBarcode[i].Value = recvText.Substring(6 + SER_NUM * i, SER_NUM).Replace("\0", "");
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R9912"))
                                                {
                                                    // "@R9912" repeats the "@R9900" layout up to the
                                                    // first barcode. A second barcode follows at 372
                                                    // with its flags at 422, which moves timers to 622,
                                                    // timer units to 942 and counters to 1006.
                                                    Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                    if (recvText.Substring(102, 1) == "0" || recvText.Substring(102, 1) == "1")
                                                    {
                                                        Ct.IOData.X_EMG.IO = Convert.ToBoolean(Convert.ToInt32(recvText.Substring(102, 1)));
                                                    }
                                                    stringTobool(recvText.Substring(6, 4), Ct.IOData.SiO_Data.IN);
                                                    stringTobool(recvText.Substring(10, 4), Ct.IOData.SiO_Data.OUT);
                                                    stringTobool(recvText.Substring(14, 64), Ct.IOData.SiO_Data.FLAG);
                                                    Ct.IOData.BARCODE.Value = recvText.Substring(122, SER_NUM).Replace("\0", "").Replace("\r", "-").Replace("\n", "-");
                                                    stringTobool(recvText.Substring(172, 200), Ct.IOData.BARCODE_lst);
                                                    Ct.IOData.BARCODE_Index.Value = "";
                                                    for (int n = 0; n < Ct.IOData.BARCODE_lst.Count; n++)
                                                    {
                                                        if (Ct.IOData.BARCODE_lst[n].IO)
                                                        {
                                                            Ct.IOData.BARCODE_Index.Value += (n + 1) + ",";
                                                        }
                                                    }
                                                    Ct.IOData.BARCODE_Index.Value = Ct.IOData.BARCODE_Index.Value.TrimEnd(',');
                                                    Ct.IOData.BARCODE2.Value = recvText.Substring(372, SER_NUM).Replace("\0", "").Replace("\r", "-").Replace("\n", "-");
                                                    stringTobool(recvText.Substring(422, 200), Ct.IOData.BARCODE2_lst);
                                                    Ct.IOData.BARCODE2_Index.Value = "";
                                                    for (int n = 0; n < Ct.IOData.BARCODE2_lst.Count; n++)
                                                    {
                                                        if (Ct.IOData.BARCODE2_lst[n].IO)
                                                        {
                                                            Ct.IOData.BARCODE2_Index.Value += (n + 1) + ",";
                                                        }
                                                    }
                                                    Ct.IOData.BARCODE2_Index.Value = Ct.IOData.BARCODE2_Index.Value.TrimEnd(',');
                                                    stringToValue_TMR(recvText.Substring(622, 320), Ct.IOData.TMR, 5);
                                                    stringToTMRsec(recvText.Substring(942, 64), Ct.IOData.TMR_sec);
                                                    stringToValue(recvText.Substring(1006, 320), Ct.IOData.CNT, 5);
                                                    // The 32-byte memo at 1326 is copied from recvBuffer
                                                    // and decoded as UTF-16, giving 16 characters.
                                                    // Decoding recvText would have turned non-ASCII
                                                    // bytes into '?'. A failure here is only printed and
                                                    // does not stop the clock parse below.
                                                    try
                                                    {
                                                        byte[] memoBytes = new byte[32];
                                                        Array.Copy(recvBuffer, 1326, memoBytes, 0, 32);
                                                        Ct.IOData.ConditionMemo.Value = System.Text.Encoding.Unicode.GetString(memoBytes).Replace("\r\n", "").Replace("\0", "");
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Console.WriteLine(ex.Message);
                                                    }
                                                    try
                                                    {
                                                        DateTime dt = new DateTime(2000 + (Int32)CommonData.StringToInt(recvText.Substring(82, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(84, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(86, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(90, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(92, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(94, 2)));
                                                        Ct.IOData.ControllerDate.Value = dt.ToString();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Console.WriteLine(ex.Message);
                                                        System.Console.WriteLine("コントローラ時刻が正しくありません。");
                                                        Ct.IOData.ControllerDate.Value = recvText.Substring(82, 2) + "/" + recvText.Substring(84, 2) + "/" + recvText.Substring(86, 2)
                                                            + " " + recvText.Substring(90, 2) + ":" + recvText.Substring(92, 2) + ":" + recvText.Substring(94, 2);
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R9913"))
                                                {
                                                    // "@R9913" carries two 500-character text blocks,
                                                    // Txt from 6 and Master from 506, each split by
                                                    // stringToTxt into SER_NUM-sized entries.
                                                    stringToTxt(recvText.Substring(6, 500), Ct.IOData.Txt, SER_NUM);
                                                    stringToTxt(recvText.Substring(506, 500), Ct.IOData.Master, SER_NUM);
                                                }
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                                            {
                                                // MiO replies start with single-character summary IN
                                                // (offset 4) and OUT (offset 5) fields, followed by
                                                // group flags and eight per-ID blocks.
                                                Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                stringTobool(recvText.Substring(4, 1), Ct.IOData.MiO_IN);
                                                stringTobool(recvText.Substring(5, 1), Ct.IOData.MiO_OUT);
                                                // "@R00" and "@R20" use the short layout: 12 group
                                                // flags at 6, then for ID i IN at 18+8i and OUT at
                                                // 22+8i, then 12 flags at 82+12i. Example: ID 2
                                                // reads IN at 34, OUT at 38 and flags at 106. 18+8*8
                                                // = 82, so the flag area follows directly after the
                                                // eight IN/OUT pairs.
                                                if (recvText.StartsWith("@R00"))
                                                {
                                                    stringTobool(recvText.Substring(6, 12), Ct.IOData.MiO_GFLAG);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        stringTobool(recvText.Substring(18 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].IN);
                                                        stringTobool(recvText.Substring(22 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].OUT);
                                                        stringTobool(recvText.Substring(82 + i * 12, 12), Ct.IOData.MiO_ID_Data[i].FLAG);
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R20"))
                                                {
                                                    stringTobool(recvText.Substring(6, 12), Ct.IOData.MiO_GFLAG);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        stringTobool(recvText.Substring(18 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].IN);
                                                        stringTobool(recvText.Substring(22 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].OUT);
                                                        stringTobool(recvText.Substring(82 + i * 12, 12), Ct.IOData.MiO_ID_Data[i].FLAG);
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R21"))
                                                {
                                                    stringTobool(recvText.Substring(6, 32), Ct.IOData.MiO_GFLAG);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        stringTobool(recvText.Substring(38 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].IN);
                                                        stringTobool(recvText.Substring(42 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].OUT);
                                                        stringTobool(recvText.Substring(102 + i * 64, 64), Ct.IOData.MiO_ID_Data[i].FLAG);
                                                    }
                                                }
                                                else
                                                {
                                                    stringTobool(recvText.Substring(6, 32), Ct.IOData.MiO_GFLAG);
                                                    for (int i = 0; i < 8; i++)
                                                    {
                                                        stringTobool(recvText.Substring(38 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].IN);
                                                        stringTobool(recvText.Substring(42 + i * 8, 4), Ct.IOData.MiO_ID_Data[i].OUT);
                                                        stringTobool(recvText.Substring(102 + i * 64, 64), Ct.IOData.MiO_ID_Data[i].FLAG);
                                                    }
                                                }
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                                            {
                                                // "@R8800" is the MiOX status frame. For 16 IDs, IN
                                                // is at 6+8i and OUT at 10+8i. The controller flags
                                                // take 64 characters at 134 (6 + 16*8), and per-ID
                                                // flags take 64 at 198+64i, ending at 1222 where the
                                                // clock begins.
                                                if (recvText.StartsWith("@R8800"))
                                                {
                                                    Ct.Run = StringToRun(recvText.Substring(Ct.RunPlace, 1));
                                                    for (int i = 0; i < 16; i++)
                                                    {
                                                        stringTobool(recvText.Substring(6 + i * 8, 4), Ct.IOData.MiOX_ID_Data[i].IN);
                                                        stringTobool(recvText.Substring(10 + i * 8, 4), Ct.IOData.MiOX_ID_Data[i].OUT);
                                                        stringTobool(recvText.Substring(198 + i * 64, 64), Ct.IOData.MiOX_ID_Data[i].FLAG);
                                                    }
                                                    stringTobool(recvText.Substring(134, 64), Ct.IOData.MiOX_FLAG);
                                                    // The MiOX clock uses the same field order as EldaRa
                                                    // but starts at 1222 (year) through 1234 (second).
                                                    // The emergency input is at 1242 and is again
                                                    // applied only for '0' or '1'.
                                                    try
                                                    {
                                                        DateTime dt = new DateTime(2000 + (Int32)CommonData.StringToInt(recvText.Substring(1222, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(1224, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(1226, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(1230, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(1232, 2)),
                                                            (Int32)CommonData.StringToInt(recvText.Substring(1234, 2)));
                                                        Ct.IOData.ControllerDate.Value = dt.ToString();
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Console.WriteLine(ex.Message);
                                                        System.Console.WriteLine("コントローラ時刻が正しくありません。");
                                                        Ct.IOData.ControllerDate.Value = recvText.Substring(1162, 2) + "/" + recvText.Substring(1164, 2) + "/" + recvText.Substring(1166, 2)
                                                            + " " + recvText.Substring(1170, 2) + ":" + recvText.Substring(1172, 2) + ":" + recvText.Substring(1174, 2);
                                                    }
                                                    if (recvText.Substring(1242, 1) == "0" || recvText.Substring(1242, 1) == "1")
                                                    {
                                                        Ct.IOData.X_EMG.IO = Convert.ToBoolean(Convert.ToInt32(recvText.Substring(1242, 1)));
                                                    }
                                                }
                                                else if (Convert.ToInt32(recvText.Substring(4, 2), 16) >= 1 && Convert.ToInt32(recvText.Substring(4, 2), 16) <= 14)
                                                {
                                                    int No = 0;
                                                    ObservableCollection<SelItemData> SER;
                                                    // Groups 1–10 fill SER from (g−1)*5, and groups
                                                    // 11–14 fill SER2 from (g−11)*5. Example: "@R8803"
                                                    // fills SER[10..14], and "@R880C" (12) fills
                                                    // SER2[5..9].
                                                    if (Convert.ToInt32(recvText.Substring(4, 2), 16) < 11)
                                                    {
                                                        SER = Ct.IOData.SER;
                                                        No = (Convert.ToInt32(recvText.Substring(4, 2), 16) - 1) * 5;
                                                    }
                                                    else
                                                    {
                                                        SER = Ct.IOData.SER2;
                                                        No = (Convert.ToInt32(recvText.Substring(4, 2), 16) - 11) * 5;
                                                    }
                                                    for (int i = 0; i < 5; i++)
                                                    {
                                                        SER[No + i].Value = recvText.Substring(6 + SER_NUM * i, SER_NUM).Replace("\0", "").Replace("\r", "").Replace("\n", "");
                                                        // Same numeric reformatting as the EldaRa SER
                                                        // values. Type "3" at 1256+i keeps the text, any
                                                        // other type converts sign, hex integer part and hex
                                                        // fraction.
                                                        if (recvText.Substring(1256 + i, 1) != "3")
                                                        {
                                                            string number = "";
                                                            if (SER[No + i].Value.Substring(0, 1) != "1")
                                                            {
                                                                number += "-";
                                                            }
                                                            number += Convert.ToInt32(SER[No + i].Value.Substring(1, 5), 16) +
                                                                "." + Convert.ToInt32(SER[No + i].Value.Substring(6, 5), 16);
                                                            SER[No + i].Value = number;
                                                        }
                                                        // The index list follows the same SER/SER2 choice as
                                                        // the values, so SER_Index[k] always describes
                                                        // SER[k].
                                                        ObservableCollection<SelItemData> SER_Index;
                                                        if (Convert.ToInt32(recvText.Substring(4, 2), 16) < 11)
                                                        {
                                                            SER_Index = Ct.IOData.SER_Index;
                                                        }
                                                        else
                                                        {
                                                            SER_Index = Ct.IOData.SER2_Index;
                                                        }
                                                        stringTobool(recvText.Substring(256 + 200 * i, 200), Ct.IOData.BARCODE_lst);
                                                        SER_Index[No + i].Value = "";
                                                        for (int n = 0; n < Ct.IOData.BARCODE_lst.Count; n++)
                                                        {
                                                            if (Ct.IOData.BARCODE_lst[n].IO)
                                                            {
                                                                SER_Index[No + i].Value += (n + 1) + ",";
                                                            }
                                                        }
                                                        SER_Index[No + i].Value = SER_Index[No + i].Value.TrimEnd(',');
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R8815"))
                                                {
                                                    // "@R8815" has the same integer and decimal layout
                                                    // as EldaRa "@R9910": 64 five-digit hex integers
                                                    // from 6, then 64 eleven-character signed decimals
                                                    // from 326.
                                                    for (int i = 0; i < 64; i++)
                                                    {
                                                        Ct.IOData.EtherSeisu[i].Value = Convert.ToInt32(recvText.Substring(6 + 5 * i, 5).Replace("\0", ""), 16).ToString();
                                                    }
                                                    for (int i = 0; i < 64; i++)
                                                    {
                                                        string field = recvText.Substring(326 + 11 * i, 11).Replace("\0", "");
                                                        string decimalText = "";
                                                        if (field.Substring(0, 1) == "1")
                                                        {
                                                            decimalText += "+";
                                                        }
                                                        else
                                                        {
                                                            decimalText += "-";
                                                        }
                                                        decimalText += Convert.ToInt32(field.Substring(1, 5), 16) + "."
                                                            + Convert.ToInt32(field.Substring(6, 5), 16).ToString().PadLeft(5, '0');
                                                        Ct.IOData.EtherShosu[i].Value = decimalText;
                                                    }
                                                }
                                                else if (recvText.StartsWith("@R8816"))
                                                {
                                                    // "@R8816" holds timers (320 characters at 6), timer
                                                    // units (64 at 326) and counters (320 at 395), then
                                                    // ten barcode texts from 715.
                                                    stringToValue_TMR(recvText.Substring(6, 320), Ct.IOData.TMR, 5);
                                                    stringToTMRsec(recvText.Substring(326, 64), Ct.IOData.TMR_sec);
                                                    stringToValue(recvText.Substring(395, 320), Ct.IOData.CNT, 5);
                                                    for (int i = 0; i < 10; i++)
                                                    {
                                                        Ct.IOData.EtherBarcode[i].Value = recvText.Substring(715 + SER_NUM * i, SER_NUM).Replace("\0", "");
                                                    }
                                                    // The 32-byte UTF-16 memo at byte 1215 comes from
                                                    // the raw buffer for the same reason as in "@R9912".
                                                    // It has no try of its own, so a failure skips the
                                                    // rest of the parse through the catch at 606.
                                                    byte[] memoBytes = new byte[32];
                                                    Array.Copy(recvBuffer, 1215, memoBytes, 0, 32);
                                                    Ct.IOData.ConditionMemo.Value = System.Text.Encoding.Unicode.GetString(memoBytes).Replace("\r\n", "").Replace("\0", "");
                                                }
                                                else if (recvText.StartsWith("@R8817"))
                                                {
                                                    // "@R8817" carries the Txt and Master text blocks at
                                                    // the same offsets as EldaRa "@R9913".
                                                    stringToTxt(recvText.Substring(6, 500), Ct.IOData.Txt, SER_NUM);
                                                    stringToTxt(recvText.Substring(506, 500), Ct.IOData.Master, SER_NUM);
                                                }
                                                else if (recvText.StartsWith("@R8818"))
                                                {
                                                    // "@R8818" holds both barcodes with their 200-flag
                                                    // blocks: barcode 1 at 6 with flags at 56, barcode 2
                                                    // at 256 with flags at 306. CR/LF become '-' as in
                                                    // the other barcode fields.
                                                    Ct.IOData.BARCODE.Value = recvText.Substring(6, SER_NUM).Replace("\0", "").Replace("\r", "-").Replace("\n", "-");
                                                    stringTobool(recvText.Substring(56, 200), Ct.IOData.BARCODE_lst);
                                                    Ct.IOData.BARCODE_Index.Value = "";
                                                    for (int n = 0; n < Ct.IOData.BARCODE_lst.Count; n++)
                                                    {
                                                        if (Ct.IOData.BARCODE_lst[n].IO)
                                                        {
                                                            Ct.IOData.BARCODE_Index.Value += (n + 1) + ",";
                                                        }
                                                    }
                                                    Ct.IOData.BARCODE_Index.Value = Ct.IOData.BARCODE_Index.Value.TrimEnd(',');

                                                    Ct.IOData.BARCODE2.Value = recvText.Substring(256, SER_NUM).Replace("\0", "").Replace("\r", "-").Replace("\n", "-");
                                                    stringTobool(recvText.Substring(306, 200), Ct.IOData.BARCODE2_lst);
                                                    Ct.IOData.BARCODE2_Index.Value = "";
                                                    for (int n = 0; n < Ct.IOData.BARCODE2_lst.Count; n++)
                                                    {
                                                        if (Ct.IOData.BARCODE2_lst[n].IO)
                                                        {
                                                            Ct.IOData.BARCODE2_Index.Value += (n + 1) + ",";
                                                        }
                                                    }
                                                    Ct.IOData.BARCODE2_Index.Value = Ct.IOData.BARCODE2_Index.Value.TrimEnd(',');
                                                }
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.EldaRa && recvText.StartsWith("@R39"))
                                            {
                                                // The EldaRa @R39 text reply has no sub-code, so its
                                                // text block starts at offset 4.
                                                stringToTxt(recvText.Substring(4, 500), Ct.IOData.Txt, SER_NUM);
                                            }
                                        }

                                        // 他機能処理
                                        if (Ct.Run && !RunChangeFlg)
                                        {
                                            // While the controller is in RUN, the first function
                                            // that has RunNGCheck set triggers one warning, and
                                            // RunChangeFlg then blocks repeats. Example: Run
                                            // false, true, true, false, true logs on the second
                                            // and fifth cycles only.
                                            for (int nFcIdx = 0; nFcIdx < Ct.FunctionData.Count; nFcIdx++)
                                            {
                                                if (Ct.FunctionData[nFcIdx].RunNGCheck)
                                                {
                                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("コントローラ名") + " : " + MotoData.m_CommonData.lstCtrlData[nIndex].CtrlName + " " + App.GetWord("RUN中はOUTの出力を実行できません。"), LogoutClass.MessageType.Warning);
                                                    RunChangeFlg = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (Ct.Run == false)
                                        {
                                            // Clearing the latch only when Run is false re-arms
                                            // the warning for the next transition into RUN.
                                            RunChangeFlg = false;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        System.Console.WriteLine(ex.Message);
                                    }
                                }

                                // OUTの出力
                                EtherOutputDataClass OUTPUTdata = new EtherOutputDataClass();
                                // OUTPUTdata is created fresh each cycle and filled only by
                                // functions that request output now, so an output whose condition
                                // has lapsed drops out of the image. Functions are evaluated only
                                // when Connection is 1, that is, after a successful RV handshake.
                                if (Ct.Connection == 1)
                                {
                                    // Collects the Ether write requests raised this cycle, either
                                    // by an EtherWrite edge (Cond 1) or by a pending Update. They
                                    // are sent after the loop over all functions.
                                    List<FuncClass_EtherWrite> func_EtherWrite = new List<FuncClass_EtherWrite>();
                                    for (int nFcIdx = 0; nFcIdx < Ct.FunctionData.Count; nFcIdx++)
                                    {
                                        FunctionClass FuncData = Ct.FunctionData[nFcIdx];
                                        // Every function gets the current RUN state, even those
                                        // that never act on it.
                                        FuncData.RunNowStatus = Ct.Run;
                                        // 接続先のOUTの出力に対する是正催促メール
                                        Boolean bMatch = false;
                                        Boolean bFirst = false;

                                        // Edge detection: bMatch is true on every cycle where the
                                        // monitored IO equals the configured ON/OFF state. bFirst
                                        // is true only on the first such cycle, tracked by
                                        // MatchFlg. Example: condition ON with IO false, true,
                                        // true, false, true fires bFirst on cycles 2 and 5.
                                        var selItemData = CategorySelect(nIndex, FuncData, true);
                                        if (selItemData.IO == FuncData.IO_ONOFFClass.ONOFF_Bool())
                                        {
                                            if (!FuncData.IO_ONOFFClass.MatchFlg)
                                            {
                                                bFirst = true;
                                                FuncData.IO_ONOFFClass.MatchFlg = true;
                                            }
                                            bMatch = true;
                                        }
                                        else
                                        {
                                            FuncData.IO_ONOFFClass.MatchFlg = false;
                                        }
                                        // The latest IO value is stored so the function's own
                                        // state mirrors the controller.
                                        FuncData.IO_ONOFFClass.ONOFF = selItemData.IO;

                                        // The actions in this switch run only on the rising edge
                                        // of the match. A condition that stays true does not fire
                                        // them again.
                                        if (bFirst)
                                        {
                                            // メール機能発動
                                            QueueItemClass queueItem = new QueueItemClass();
                                            queueItem.CtNo = nIndex;
                                            queueItem.Func = FuncData;
                                            queueItem.Time = DateTime.Now;
                                            // The action is routed by function type. Mail,
                                            // process-type and macro items are only queued, so
                                            // this loop does not wait on their work.
                                            switch (FuncData.FunctionType)
                                            {
                                                case EM_FUNCTION_MAIL: // 各種メール
                                                    MotoData.m_CommonData.QueueData.MailQueue.Enqueue(queueItem);
                                                    break;
                                                case EM_FUNCTION_VIDEO:
                                                    // A video item is refused when the same FunctionGuid
                                                    // is already queued or its video is still being
                                                    // saved. The refusal is logged, so at most one
                                                    // capture per function is pending.
                                                    Boolean bQueue = true;
                                                    foreach (QueueItemClass q in MotoData.m_CommonData.QueueData.VideoQueue)
                                                    {
                                                        if (q.Func.FunctionGuid == queueItem.Func.FunctionGuid)
                                                        {
                                                            bQueue = false;
                                                            break;
                                                        }
                                                    }
                                                    if (MotoData.m_CommonData.QueueData.VideoSaving.Contains(queueItem.Func.FunctionGuid.ToString()))
                                                    {
                                                        bQueue = false;
                                                    }
                                                    if (bQueue)
                                                    {
                                                        MotoData.m_CommonData.QueueData.VideoQueue.Enqueue(queueItem);
                                                    }
                                                    else
                                                    {
                                                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("動画データ生成中は受付できません。"), LogoutClass.MessageType.Error);
                                                    }
                                                    break;
                                                // All of these function types share ProcessQueue and
                                                // are told apart only by the Func on the item.
                                                case EM_FUNCTION_LOGOUT: // ファイル
                                                case EM_FUNCTION_SOUND: // Word
                                                case EM_FUNCTION_POWERPOINT: // Shell
                                                case EM_FUNCTION_EXE: // Exe
                                                case EM_FUNCTION_SAFIE: // Auto Word
                                                case EM_FUNCTION_PDF: // Ping接続監視
                                                    MotoData.m_CommonData.QueueData.ProcessQueue.Enqueue(queueItem);
                                                    break;
                                                // The Enter function sends its key directly from the
                                                // polling loop instead of through a queue.
                                                case EM_FUNCTION_ENTER: // Enter
                                                    ((FuncClass_Enter)FuncData).KeySend();
                                                    break;
                                                // The alarm window is shown through its own
                                                // Dispatcher because WPF windows can only be touched
                                                // on the thread that owns them. Invoke blocks this
                                                // loop until the window has been shown.
                                                case EM_FUNCTION_ALARM:  // アラーム
                                                    ((FuncClass_Alarm)FuncData).AlarmWin.Dispatcher.Invoke(new Action(() => ((FuncClass_Alarm)FuncData).AlarmWin.Show()));
                                                    ((FuncClass_Alarm)FuncData).Time = DateTime.Now.ToString();
                                                    break;
                                                case EM_FUNCTION_PICTURE:
                                                    MotoData.m_CommonData.QueueData.ProcessQueue.Enqueue(queueItem);
                                                    break;
                                                case EM_FUNCTION_MACRO:    // Macro
                                                    MotoData.m_CommonData.QueueData.MacroQueue.Enqueue(queueItem);
                                                    break;
                                                // EtherWrite functions with Cond 1 write on the
                                                // match edge. Other values rely on the Update flag
                                                // handled in the second switch.
                                                case EM_FUNCTION_ETHERWRITE:    // Ether書込み
                                                    if (((FuncClass_EtherWrite)FuncData).Cond == 1)
                                                    {
                                                        func_EtherWrite.Add((FuncClass_EtherWrite)FuncData);
                                                    }
                                                    break;
                                                // The value comes from TxtStatus: 0 uses
                                                // DirectValue, 1 a fixed-text entry, 2 another
                                                // controller item. A lookup failure is printed and
                                                // leaves strValue "", which then writes an empty
                                                // cell.
                                                case EM_FUNCTION_CTTOEXCEL:    // CTtoExcel書込み
                                                    string strValue = "";
                                                    try
                                                    {
                                                        if (((FuncClass_CtToExcel)FuncData).TxtStatus == 0)
                                                        {
                                                            strValue = ((FuncClass_CtToExcel)FuncData).DirectValue;
                                                        }
                                                        else if (((FuncClass_CtToExcel)FuncData).TxtStatus == 1)
                                                        {
                                                            strValue = MotoData.m_CommonData.FixTextDataList[((FuncClass_CtToExcel)FuncData).FixTxtData.No1].GetData(((FuncClass_CtToExcel)FuncData).FixTxtData.No2);
                                                        }
                                                        else if (((FuncClass_CtToExcel)FuncData).TxtStatus == 2)
                                                        {
                                                            strValue = GetItemValue(((FuncClass_CtToExcel)FuncData).ControllerData.ItemData.DropDownItemParamData.Category, ((FuncClass_CtToExcel)FuncData).ControllerData.CtNo, ((FuncClass_CtToExcel)FuncData).ControllerData.ItemData.DropDownItemParamData.SignalId, 0);
                                                        }
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        System.Console.WriteLine(ex.Message);
                                                    }
                                                    // The cell is written only if the workbook file
                                                    // exists. Otherwise the path is logged as missing.
                                                    if (File.Exists(((FuncClass_CtToExcel)FuncData).FilePath))
                                                    {
                                                        using (var accessor = MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_CtoE[((FuncClass_CtToExcel)FuncData).MemoryName].CreateViewAccessor())
                                                        {
                                                            try
                                                            {
                                                                // データをワイド文字のバイト配列に変換
                                                                byte[] valueBytes = System.Text.Encoding.Unicode.GetBytes(strValue.ToString());
                                                                byte[] cellBytes = new byte[40];
                                                                for (int i = 0; i < valueBytes.Length; i++)
                                                                {
                                                                    if (cellBytes.Length > i)
                                                                    {
                                                                        cellBytes[i] = valueBytes[i];
                                                                    }
                                                                }
                                                                accessor.WriteArray<byte>(((FuncClass_CtToExcel)FuncData).Cell * 40, cellBytes, 0, 40);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                MotoData.m_CommonData.LogOutDisp.LogOut("CTtoEx:[" + ((FuncClass_CtToExcel)FuncData).FilePath + "]" + ex.Message, LogoutClass.MessageType.Error);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        MotoData.m_CommonData.LogOutDisp.LogOut("CTtoEx:[" + ((FuncClass_CtToExcel)FuncData).FilePath + "]" + App.GetWord("ファイルが存在しません。"), LogoutClass.MessageType.Error);
                                                    }
                                                    break;
                                            }
                                        }

                                        // The Display function updates every cycle, not only on
                                        // edges. DispData_1 always gets the signal's first value
                                        // (index 0). Category 3 appends the second value to
                                        // DispData_1, categories 5, 7 and 20 put it into
                                        // DispData_2, and 4 and 6 add nothing.
                                        if (FuncData.FunctionType == EM_FUNCTION_IO) // Display
                                        {
                                            ((FuncClass_Display)FuncData).DispData_1 = GetItemValue(FuncData.IO_ONOFFClass.DropDownItemParamData.Category, FuncData.CtNo, FuncData.IO_ONOFFClass.DropDownItemParamData.SignalId, 0);
                                            switch (FuncData.IO_ONOFFClass.DropDownItemParamData.Category)
                                            {
                                                case 3:     // Seisu
                                                    ((FuncClass_Display)FuncData).DispData_1 += GetItemValue(FuncData.IO_ONOFFClass.DropDownItemParamData.Category, FuncData.CtNo, FuncData.IO_ONOFFClass.DropDownItemParamData.SignalId, 1);
                                                    break;
                                                case 5:     // Shosu
                                                    ((FuncClass_Display)FuncData).DispData_2 = GetItemValue(FuncData.IO_ONOFFClass.DropDownItemParamData.Category, FuncData.CtNo, FuncData.IO_ONOFFClass.DropDownItemParamData.SignalId, 1);
                                                    break;
                                                case 7:     // バーコード
                                                    ((FuncClass_Display)FuncData).DispData_2 = GetItemValue(FuncData.IO_ONOFFClass.DropDownItemParamData.Category, FuncData.CtNo, FuncData.IO_ONOFFClass.DropDownItemParamData.SignalId, 1);
                                                    break;
                                                case 20:    //CSV取込
                                                    ((FuncClass_Display)FuncData).DispData_2 = GetItemValue(FuncData.IO_ONOFFClass.DropDownItemParamData.Category, FuncData.CtNo, FuncData.IO_ONOFFClass.DropDownItemParamData.SignalId, 1);
                                                    break;
                                                case 4: // TMR 
                                                    break;
                                                case 6: // CNT 
                                                    break;
                                            }
                                            // With OutputOK set, the display text is copied into
                                            // the chosen fixed-text entry with commas removed.
                                            // Example: "1,234" is stored as "1234".
                                            if (((FuncClass_Display)FuncData).OutputOK > 0)
                                            {
                                                // File
                                                MotoData.m_CommonData.FixTextDataList[((FuncClass_Display)FuncData).FixTxtData.No1].AllData[((FuncClass_Display)FuncData).FixTxtData.No2].Content = ((FuncClass_Display)FuncData).DispData_1.Replace(",", "");
                                            }

                                        }
                                        else if (FuncData.FunctionType == EM_FUNCTION_ALARM)    // アラーム
                                        {
                                            // Alarms with CloseEna 1 watch a separate close
                                            // condition (CategorySelect with false). The window is
                                            // closed on the first cycle that condition matches,
                                            // and MatchFlg prevents closing again until it lapses.
                                            if (((FuncClass_Alarm)FuncData).CloseEna == 1)
                                            {
                                                var selItemData_Alert = CategorySelect(nIndex, FuncData, false);
                                                if (selItemData_Alert.IO == ((FuncClass_Alarm)FuncData).CloseCond.ONOFF_Bool())
                                                {
                                                    if (!((FuncClass_Alarm)FuncData).CloseCond.MatchFlg)
                                                    {
                                                        ((FuncClass_Alarm)FuncData).AlarmWin.Dispatcher.Invoke(new Action(() => ((FuncClass_Alarm)FuncData).AlarmWin.Close()));
                                                        ((FuncClass_Alarm)FuncData).CloseCond.MatchFlg = true;
                                                    }
                                                }
                                                else
                                                {
                                                    ((FuncClass_Alarm)FuncData).CloseCond.MatchFlg = false;
                                                }
                                                ((FuncClass_Alarm)FuncData).CloseCond.ONOFF = selItemData_Alert.IO;
                                            }
                                        }
                                        else if (FuncData.FunctionType == EM_FUNCTION_EXE)   // Exe
                                        {
                                            // Exe functions with CloseEna 1 queue a second item
                                            // when the close condition first matches. Its Data of
                                            // −1 sets it apart from the start item queued on the
                                            // main edge, which leaves Data unset.
                                            if(((FuncClass_Exe)FuncData).CloseEna == 1)
                                            {
                                                var selItemData_Start = CategorySelect(nIndex, FuncData, false);
                                                if (selItemData_Start.IO == ((FuncClass_Exe)FuncData).CloseCond.ONOFF_Bool())
                                                {
                                                    if (!((FuncClass_Exe)FuncData).CloseCond.MatchFlg)
                                                    {
                                                        ((FuncClass_Exe)FuncData).CloseCond.MatchFlg = true;
                                                        QueueItemClass queueItem_Close = new QueueItemClass();
                                                        queueItem_Close.CtNo = nIndex;
                                                        queueItem_Close.Func = FuncData;
                                                        queueItem_Close.Time = DateTime.Now;
                                                        queueItem_Close.Data = -1;
                                                        MotoData.m_CommonData.QueueData.ProcessQueue.Enqueue(queueItem_Close);
                                                    }
                                                }
                                                else
                                                {
                                                    ((FuncClass_Exe)FuncData).CloseCond.MatchFlg = false;
                                                }
                                                ((FuncClass_Exe)FuncData).CloseCond.ONOFF = selItemData_Start.IO;
                                            }
                                        }
                                        else if (FuncData.FunctionType == EM_FUNCTION_CTTOMEMORY)   // CTtoメモリ
                                        {
                                            // Mirrors the monitored IO into shared memory every
                                            // cycle as one byte at Index: true becomes 1, false
                                            // becomes 0.
                                            using (var accessor = MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory[((FuncClass_CtToMemory)FuncData).MemoryName].CreateViewAccessor())
                                            {
                                                accessor.Write(((FuncClass_CtToMemory)FuncData).Index, Convert.ToByte(selItemData.IO));
                                            }
                                        }
                                        else if (FuncData.FunctionType == EM_FUNCTION_SIGNALOUT)   //Ether出力
                                        {
                                            // SignalOut asserts its output on every matching
                                            // cycle, not just on the edge, so the output holds as
                                            // long as the condition does.
                                            if (bMatch)
                                            {
                                                OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);
                                            }
                                        }
                                        // A second pass by type, independent of the edge above:
                                        // functions that drive outputs add their EtherOutputData
                                        // here whenever their own state asks for it.
                                        switch (FuncData.FunctionType)
                                        {
                                            case EM_FUNCTION_CLOCK: // カレンダー
                                                // Calendar functions add their output only on cycles
                                                // where CalenderUpdate returns true.
                                                if (((FuncClass_Calender)FuncData).CalenderUpdate())
                                                {
                                                    OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);
                                                }
                                                break;
                                            // Button and toggle outputs follow their ONOFF state,
                                            // which is set outside this loop.
                                            case EM_FUNCTION_BUTTON: // TMR
                                            case EM_FUNCTION_TOGGLE:
                                                if (FuncData.EtherOutputData.ONOFF)
                                                {
                                                    OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);
                                                }
                                                break;
                                            case EM_FUNCTION_BARCODE:    // バーコード
                                                ((FuncClass_Barcode)FuncData).CheckOnTime();
                                                if (((FuncClass_Barcode)FuncData).EtherOutputData.ONOFF)
                                                {
                                                    OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);
                                                }
                                                    // With ScanOutputOK 1, ScanAlert is added while the
                                                    // last key input lies within the past 1000 ms.
                                                    // Example: input 400 ms ago adds it, 1200 ms ago
                                                    // does not, and a timestamp later than now does not
                                                    // either.
                                                    if (((FuncClass_Barcode)FuncData).ScanOutputOK == 1)
                                                    {
                                                        if (MotoData.m_CommonData.KeyHookData.dtLastInput < DateTime.Now && DateTime.Now < MotoData.m_CommonData.KeyHookData.dtLastInput.AddMilliseconds(1000))
                                                        {
                                                            OUTPUTdata.DataIn_Plus(((FuncClass_Barcode)FuncData).ScanAlert);
                                                        }
                                                    }
                                                break;
                                            case EM_FUNCTION_MEMORYTOCT:    //  Memory To Ctr
                                                try
                                                {
                                                    using (var accessor = MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_Memory[((FuncClass_MemoryToCt)FuncData).MemoryName].CreateViewAccessor())
                                                    {
                                                        // The byte is mapped to 0 when it is non-zero and to
                                                        // 1 when it is zero, then compared with ONOFF.
                                                        // Example: byte 5 maps to 0, so a function with
                                                        // ONOFF 0 turns its output on.
                                                        byte data = accessor.ReadByte(((FuncClass_MemoryToCt)FuncData).Index);
                                                        if (((data > 0) ? 0 : 1) == ((FuncClass_MemoryToCt)FuncData).ONOFF)
                                                        {
                                                            FuncData.EtherOutputData.ONOFF = true;
                                                            OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);

                                                        }
                                                        else
                                                        {
                                                            FuncData.EtherOutputData.ONOFF = false;
                                                        }
                                                    }

                                                }
                                                catch (System.IO.FileNotFoundException e)
                                                {
                                                    System.Console.WriteLine(e.Message);
                                                }
                                                catch (Exception ex)
                                                {
                                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("CheckProcess処理") + ":" + ex.Message, LogoutClass.MessageType.Error);
                                                }
                                                break;
                                            case EM_FUNCTION_EXCELTOCT:    // Excel→CTL出力
                                                try
                                                {
                                                    // With the workbook present, the first 20 KiB of the
                                                    // mapped view are decoded as UTF-16 (10240
                                                    // characters). The cell is 20 characters at Cell*20,
                                                    // the same 40-byte slot size that CtToExcel writes.
                                                    // Example: Cell 3 reads characters 60–79.
                                                    if (File.Exists(((FuncClass_ExcelToCt)FuncData).FilePath))
                                                    {
                                                        using (var accessor = MotoData.m_CommonData.MemoryPairData.keyValuePairsExcel_EtoC[((FuncClass_ExcelToCt)FuncData).MemoryName].CreateViewAccessor())
                                                        {
                                                            byte[] data = new byte[20 * 1024];
                                                            accessor.ReadArray<byte>(0, data, 0, 20 * 1024);
                                                            string str = System.Text.Encoding.Unicode.GetString(data);
                                                            string cellText = str.Substring(((FuncClass_ExcelToCt)FuncData).Cell * 20, 20).Replace("\0", "");
                                                            string strValue = "";
                                                            // The comparison value is chosen by TxtStatus, as
                                                            // for CtToExcel: 0 direct, 1 fixed text, 2 another
                                                            // controller item.
                                                            if (((FuncClass_ExcelToCt)FuncData).TxtStatus == 0)
                                                            {
                                                                strValue = ((FuncClass_ExcelToCt)FuncData).DirectValue;
                                                            }
                                                            else if (((FuncClass_ExcelToCt)FuncData).TxtStatus == 1)
                                                            {
                                                                strValue = MotoData.m_CommonData.FixTextDataList[((FuncClass_ExcelToCt)FuncData).FixTxtData.No1].GetData(((FuncClass_ExcelToCt)FuncData).FixTxtData.No2);
                                                            }
                                                            else if (((FuncClass_ExcelToCt)FuncData).TxtStatus == 2)
                                                            {
                                                                strValue = GetItemValue(((FuncClass_ExcelToCt)FuncData).ControllerData.ItemData.DropDownItemParamData.Category, ((FuncClass_ExcelToCt)FuncData).ControllerData.CtNo, ((FuncClass_ExcelToCt)FuncData).ControllerData.ItemData.DropDownItemParamData.SignalId, 0);
                                                            }
                                                            // An exact string match turns the output on and
                                                            // mirrors the state into the referenced item.
                                                            // Anything else, including an empty cell against a
                                                            // non-empty value, turns both off.
                                                            if (cellText == strValue)
                                                            {
                                                                FuncData.EtherOutputData.ONOFF = true;
                                                                ((FuncClass_ExcelToCt)FuncData).ControllerData.ItemData.ONOFF = true;
                                                                OUTPUTdata.DataIn_Plus(FuncData.EtherOutputData);
                                                            }
                                                            else
                                                            {
                                                                FuncData.EtherOutputData.ONOFF = false;
                                                                ((FuncClass_ExcelToCt)FuncData).ControllerData.ItemData.ONOFF = false;
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (File.Exists(((FuncClass_ExcelToCt)FuncData).FilePath))
                                                        {
                                                            MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("Excel→コントローラ出力") + ":[" + ((FuncClass_ExcelToCt)FuncData).FileName + "]" + App.GetWord("ファイルが存在しません。"), LogoutClass.MessageType.Error);
                                                        }
                                                        // When the workbook file is missing, the output is
                                                        // forced off so a stale ON state is not sent.
                                                        FuncData.EtherOutputData.ONOFF = false;
                                                    }

                                                }
                                                catch (System.IO.FileNotFoundException e)
                                                {
                                                    System.Console.WriteLine(e.Message);
                                                }
                                                catch (Exception ex)
                                                {
                                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("CheckProcess処理") + ":" + ex.Message, LogoutClass.MessageType.Error);
                                                }
                                                break;
                                            case EM_FUNCTION_ETHERWRITE:    // Ether書込み
                                                try
                                                {
                                                    // A pending Update is queued once and cleared, so
                                                    // each update request causes exactly one write.
                                                    if (((FuncClass_EtherWrite)FuncData).Update)
                                                    {
                                                        func_EtherWrite.Add((FuncClass_EtherWrite)FuncData);
                                                        ((FuncClass_EtherWrite)FuncData).Update = false;
                                                    }

                                                }
                                                catch (Exception ex)
                                                {
                                                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("CheckProcess処理") + ":" + ex.Message, LogoutClass.MessageType.Error);
                                                }
                                                break;
                                        }
                                    }
                                    // The Ether and OUT parts of the new image are compared with
                                    // the last image separately. A difference raises the write
                                    // flag and stores the new part, so a later cycle that builds
                                    // the same image writes nothing.
                                    if (!Ct.EtherOUTPUTData.Compare_Ether(OUTPUTdata))
                                    {
                                        WriteEther = true;
                                        Ct.EtherOUTPUTData.DataIn_Ether(OUTPUTdata);
                                    }
                                    if (!Ct.EtherOUTPUTData.Compare_OUT(OUTPUTdata))
                                    {
                                        WriteOUT = true;
                                        Ct.EtherOUTPUTData.DataIn_OUT(OUTPUTdata);
                                    }
                                    else if (!Ct.EtherOUTPUTData.Compare_OUT_Now(Ct.IOData))
                                    {
                                        WriteOUT = true;
                                    }
                                    for (int i = 0; i < func_EtherWrite.Count; i++)
                                    {
                                        // Each queued write is sent only while Ct.GetConnect()
                                        // holds. Requests skipped here are not kept for the next
                                        // cycle.
                                        if (Ct.GetConnect())
                                        {
                                            string strLogValue = "";
                                            string Msg = "";
                                            string strCommand = "";
                                            FuncClass_EtherWrite func = func_EtherWrite[i];
                                            // Value 2 takes the CSV row at SelectNo and advances
                                            // SelectNo when Move is set. An index outside the list
                                            // leaves Contents unchanged. Value 1 takes a
                                            // fixed-text entry, and other values send Contents as
                                            // it is.
                                            if (func.Value == 2)
                                            {
                                                if (func.SelectNo >= 0 && func.SelectNo < func.CSVData.Count)
                                                {
                                                    func.Contents = func.CSVData[func.SelectNo].Content;
                                                    if (func.Move)
                                                    {
                                                        func.SelectNo++;
                                                    }
                                                }
                                            }
                                            else if(func.Value == 1)
                                            {
                                                func.Contents = MotoData.m_CommonData.FixTextDataList[func.FixTxtData.No1].GetData(func.FixTxtData.No2);
                                            }
                                            switch (func.DispItem.DropDownItemParamData.Category)
                                            {
                                                // Ether barcode write: "@W09", the signal id as one
                                                // hex digit, then the text NUL-padded to SER_NUM.
                                                // Example: SignalId 10 gives "@W09A". Padding only
                                                // extends, so text longer than SER_NUM is sent
                                                // whole.
                                                case (int)DropDownItemParam.IOType.EtherBarcode:    // Etherバーコード
                                                    strCommand = "@W09" + func.DispItem.DropDownItemParamData.SignalId.ToString("X1");
                                                    strCommand += func.Contents.PadRight(SER_NUM, '\0');
                                                    Msg = App.GetWord("Etherバーコード") + (func.DispItem.DropDownItemParamData.SignalId + 1).ToString();
                                                    break;
                                                case (int)DropDownItemParam.IOType.EtherSeisu:    // Ether整数
                                                    // Ether integer write: "@W19", a three-hex-digit id,
                                                    // then the value as five hex digits. Example:
                                                    // SignalId 5 and "300" give "@W19005" + "0012C".
                                                    // Non-numeric or negative text clears the command,
                                                    // so nothing is sent or logged.
                                                    strCommand = "@W19" + func.DispItem.DropDownItemParamData.SignalId.ToString("X3");
                                                    Int32 n = 0;
                                                    if (int.TryParse(func.Contents, out n))
                                                    {
                                                        if (n >= 0)
                                                        {
                                                            strCommand += n.ToString("X5");
                                                            Msg = App.GetWord("Ether整数") + (func.DispItem.DropDownItemParamData.SignalId + 1).ToString();
                                                        }
                                                        else
                                                        {
                                                            strCommand = "";
                                                        }

                                                    }
                                                    else
                                                    {
                                                        strCommand = "";
                                                    }
                                                    break;
                                                case (int)DropDownItemParam.IOType.EtherShosu:    // Ether小数
                                                    // Ether decimal write: "@W20", a three-hex-digit id,
                                                    // a sign digit ("2" when the text starts with '-',
                                                    // else "1"), then five hex digits for the integer
                                                    // part and five for the fraction.
                                                    strCommand = "@W20" + func.DispItem.DropDownItemParamData.SignalId.ToString("X3");
                                                    double b = 0;
                                                    if (double.TryParse(func.Contents, out b))
                                                    {
                                                        if (func.Contents.Substring(0, 1) == "-")
                                                        {
                                                            strCommand += "2";
                                                        }
                                                        else
                                                        {
                                                            strCommand += "1";
                                                        }
                                                        // The text is split on '.', or on ',' when no '.' is
                                                        // present. Sign characters are stripped from the
                                                        // integer part because the sign is already encoded.
                                                        string[] val = func.Contents.Split('.');
                                                        if (val.Count() == 1)
                                                        {
                                                            val = func.Contents.Split(',');
                                                        }
                                                        val[0] = val[0].Replace("+", "").Replace("-", "");
                                                        Boolean bOK = true;
                                                        if (val.Count() > 1)
                                                        {
                                                            // Only the last five integer digits and the first
                                                            // five fraction digits are kept. Example:
                                                            // "123456.123456" is sent as 23456 and 12345.
                                                            if (val[0].Length > 5)
                                                            {
                                                                val[0] = val[0].Substring(val[0].Length - 5, 5);
                                                            }
                                                            if (val[1].Length > 5)
                                                            {
                                                                val[1] = val[1].Substring(0, 5);
                                                            }
                                                            int parsed = 0;
                                                            if(int.TryParse(val[0], out parsed))
                                                            {
                                                                if(parsed > 99999)
                                                                {
                                                                    bOK = false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bOK = false;
                                                            }
                                                            if (int.TryParse(val[1], out parsed))
                                                            {
                                                                if (parsed > 99999)
                                                                {
                                                                    bOK = false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bOK = false;
                                                            }
                                                            if (bOK)
                                                            {
                                                                // The logged value is rebuilt from the trimmed
                                                                // parts, so the log shows what was actually sent,
                                                                // with the sign put back.
                                                                strLogValue = val[0] + "." + val[1];
                                                                if (func.Contents.Substring(0, 1) == "-")
                                                                {
                                                                    strLogValue = "-" + strLogValue;
                                                                }
                                                                // The integer part is right-aligned and the fraction
                                                                // left-aligned before conversion. Example: "-12.5"
                                                                // becomes 12 → "0000C" and "5" → 50000 → "0C350", so
                                                                // the command ends "2" + "0000C" + "0C350".
                                                                strCommand += int.Parse(val[0].PadLeft(5, '0')).ToString("X5");
                                                                strCommand += int.Parse(val[1].PadRight(5, '0')).ToString("X5");
                                                            }
                                                            else
                                                            {
                                                                strCommand = "";
                                                            }
                                                        }
                                                        else if (val.Count() > 0)
                                                        {
                                                            int parsed = 0;
                                                            if (int.TryParse(val[0], out parsed))
                                                            {
                                                                if (parsed > 99999)
                                                                {
                                                                    bOK = false;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                bOK = false;
                                                            }
                                                            if (bOK)
                                                            {
                                                                strCommand += int.Parse(val[0].PadLeft(5, '0')).ToString("X5");
                                                                strCommand += ("00000");
                                                            }
                                                            else
                                                            {
                                                                strCommand = "";
                                                            }
                                                        }
                                                        Msg = App.GetWord("Ether小数") + (func.DispItem.DropDownItemParamData.SignalId + 1).ToString();
                                                    }
                                                    else
                                                    {
                                                        strCommand = "";
                                                    }
                                                    break;
                                            }
                                            // An empty command means the value was rejected above.
                                            // It is neither sent nor logged.
                                            if (strCommand != "")
                                            {
                                                byte[] sendData = System.Text.Encoding.ASCII.GetBytes(strCommand + "\r\n");
                                                await stream!.WriteAsync(sendData, 0, sendData.Length, token);
                                                // The short reply is read after each write so it is
                                                // not left on the stream and picked up by the next
                                                // poll read.
                                                recvBuffer = new byte[30];
                                                int bytesRead = await ReadWithTimeoutAsync(stream, recvBuffer, MotoData.m_CommonData.TimeoutData.Timeout, token);
                                                recvText = System.Text.Encoding.ASCII.GetString(recvBuffer, 0, bytesRead);
                                                // Values other than decimals are logged as the raw
                                                // Contents.
                                                if(strLogValue == "")
                                                {
                                                    strLogValue = func.Contents;
                                                }
                                                MotoData.m_CommonData.LogOutDisp.LogOut(MotoData.m_CommonData.lstCtrlData[func.CtNo].CtrlName + " " + Msg + ":[" + strLogValue + "] " + App.GetWord("書込み"), LogoutClass.MessageType.Information);
                                            }
                                        }
                                    }
                                }
                                // The Ether image goes out only while the link is reported up. The
                                // command and item count depend on WriteCommand: "@W02" sends 8
                                // items, "@W04" sends 64.
                                if (Ct.GetConnect())
                                {
                                    // ETherの出力
                                    if (WriteEther)
                                    {
                                        // The flag is cleared before sending, so a changed Ether
                                        // image leads to one write attempt.
                                        WriteEther = false;
                                        string strData = "";
                                        if (Ct.WriteCommand == "@W02")
                                        {
                                            strData = EtherCommand(nIndex, 8);
                                        }
                                        else if (Ct.WriteCommand == "@W04")
                                        {
                                            strData = EtherCommand(nIndex, 64);
                                        }
                                        if (Ct.GetConnect())
                                        {
                                            byte[] sendData = System.Text.Encoding.ASCII.GetBytes(Ct.WriteCommand + strData + "\r\n");
                                            await stream!.WriteAsync(sendData, 0, sendData.Length, token);
                                            // The reply is drained into a 10-byte buffer before
                                            // the next command goes out.
                                            recvBuffer = new byte[10];
                                            int bytesRead = await ReadWithTimeoutAsync(stream, recvBuffer, MotoData.m_CommonData.TimeoutData.Timeout, token);
                                            recvText = System.Text.Encoding.ASCII.GetString(recvBuffer, 0, bytesRead);
                                        }
                                    }
                                }
                                // OUT is written only while the controller is not in RUN. WriteOUT
                                // stays set during RUN, so a change made meanwhile goes out on the
                                // first cycle after RUN ends.
                                if (Ct.Connection == 1)
                                {
                                    // OUTの出力
                                    if (Ct.Run == false)
                                    {
                                        if (WriteOUT)
                                        {
                                            WriteOUT = false;
                                            string strData = "";
                                            // The OUT payload layout depends on the controller
                                            // type, and the command prefix is always "@W03".
                                            if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.MiO)
                                            {
                                                strData = OUTCommand_MiO(nIndex);
                                            }
                                            else if (Ct.CtrlType == ControllerDataClass.CtrlTypeNo.MiOX)
                                            {
                                                strData = OUTCommand_MiOX(nIndex);
                                            }
                                            else
                                            {
                                                // SiO and EldaRa share the 64-item OUT command. MiO
                                                // and MiOX have their own layouts.
                                                strData = OUTCommand(nIndex, 64);
                                            }
                                            if (Ct.GetConnect())
                                            {
                                                byte[] sendData = System.Text.Encoding.ASCII.GetBytes("@W03" + strData + "\r\n");
                                                await stream!.WriteAsync(sendData, 0, sendData.Length, token);
                                                recvBuffer = new byte[30];
                                                int bytesRead = await ReadWithTimeoutAsync(stream, recvBuffer, MotoData.m_CommonData.TimeoutData.Timeout, token);
                                                recvText = System.Text.Encoding.ASCII.GetString(recvBuffer, 0, bytesRead);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Recorded only when the cycle reaches its end, so cycles cut short by
                        // continue or an exception leave the previous value.
                        MotoData.m_CommonData.CycleData.CycleTime = (int)sw.ElapsedMilliseconds;
                    }
                    catch (Exception ex)
                    {
                        // エラーが発生しても永続化ループを維持する
                        if (MotoData.m_CommonData.ConnectionStatusData.Connect)
                        {
                            // Connection != 0 limits the error log and mail to the first failure
                            // after a working connection. Repeated failed reconnects stay silent.
                            if (Ct.Connection != 0)
                            {
                                MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + Ct.CtrlName + App.GetWord("が見つかりません。"), LogoutClass.MessageType.Error);
                                for (int nFcIdx = 0; nFcIdx < Ct.FunctionData.Count; nFcIdx++)
                                {
                                    FunctionClass FuncData = Ct.FunctionData[nFcIdx];
                                    if (FuncData.FunctionType == EM_FUNCTION_MAIL)
                                    {
                                        if (((FuncClass_Mail)FuncData).Contents.ConnectErrEna)
                                        {
                                            QueueItemClass queueItem = new QueueItemClass();
                                            queueItem.CtNo = nIndex;
                                            queueItem.Func = FuncData;
                                            queueItem.Time = DateTime.Now;
                                            queueItem.Data = 0;
                                            MotoData.m_CommonData.QueueData.MailQueue.Enqueue(queueItem);
                                            // Only the first mail function with ConnectErrEna is
                                            // queued for this failure.
                                            break;    // for文
                                        }
                                    }
                                }
                            }
                            // Resetting Connection stops the output stages until a later reconnect
                            // passes RV again.
                            Ct.Connection = 0;
                        }
                        // Local and shared references are all cleared so the next cycle reconnects
                        // from scratch and no other code sees a closed stream through Ct.
                        stream?.Close();
                        client?.Close();
                        stream = null;
                        Ct.NetworkStream_data = null;
                        client = null;
                        Ct.TcpClient_data = null;
                    }
                    // The configured delay sets the polling interval. Cancelling the token ends
                    // the wait early and leaves the loop.
                    await Task.Delay(1);
                    try
                    {
                        // Cancelling the token makes this wait throw OperationCanceledException,
                        // which is caught here and breaks the loop.
                        await Task.Delay(MotoData.m_CommonData.TimeoutData.Delay, token);
                    }
                    catch (OperationCanceledException)
                    {
                        break;
                    }
                }
                // Reached when the loop ends by cancellation or because Connect was switched off.
                // The connection is closed and Ct's references are cleared.
                stream?.Close();
                client?.Close();
                Ct.NetworkStream_data = null;
                Ct.TcpClient_data = null;
            }
        }
    }
}
