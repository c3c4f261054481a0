/*
 * Holds four concurrent queues of triggered functions and runs one loop per queue. Each loop
 * blocks its thread, dequeuing and carrying out items while the controller connection is up and
 * CloseFlag is false. Mail items become a MailKit message sent over SMTP, macro items run an Excel
 * macro, video items are saved through VideoRecorder, and the process queue covers CSV and Safie
 * logs, sounds, executables, PowerPoint, PDF and photos. Every loop goes through Serve, which logs
 * a failed item and moves on. CSV logging writes its path into the shared FileGenerateData entry,
 * and Fix mail attachments read it from there.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;

namespace JalneZo
{
    public partial class Common
    {
        /// <summary>
        /// 条件が成立した機能の待ち行列と、それを処理するタスク(接続中だけ動く)
        /// </summary>
        public class QueueClass
        {
            /// <summary>
            /// The private setter lets only Clear swap in a new queue. Items left in a replaced
            /// queue are dropped.
            /// </summary>
            public ConcurrentQueue<QueueItemClass> MailQueue { get; private set; } = new ConcurrentQueue<QueueItemClass>();
            public ConcurrentQueue<QueueItemClass> VideoQueue { get; private set; } = new ConcurrentQueue<QueueItemClass>();
            public ConcurrentQueue<QueueItemClass> ProcessQueue { get; private set; } = new ConcurrentQueue<QueueItemClass>();
            public ConcurrentQueue<QueueItemClass> MacroQueue { get; private set; } = new ConcurrentQueue<QueueItemClass>();
            /// <summary>
            /// 動画を保存中の機能のGUID
            /// </summary>
            public SynchronizedCollection<string> VideoSaving { get; private set; } = new SynchronizedCollection<string>();
            /// <summary>
            /// 実行ファイル機能が起動したプロセス(機能のGUIDごと)
            /// </summary>
            private readonly ConcurrentDictionary<Guid, Process> _Processes = new ConcurrentDictionary<Guid, Process>();

            /// <summary>
            /// Replaces the queues instead of draining them; a running Serve loop reads the new
            /// queue on its next pass.
            /// </summary>
            public void Clear()
            {
                MailQueue = new ConcurrentQueue<QueueItemClass>();
                VideoQueue = new ConcurrentQueue<QueueItemClass>();
                ProcessQueue = new ConcurrentQueue<QueueItemClass>();
                MacroQueue = new ConcurrentQueue<QueueItemClass>();
            }

            /// <summary>
            /// Every loop checks this shared state on each pass. Once the connection drops, all
            /// loops end, and any queued items wait where they are.
            /// </summary>
            private static bool Running
            {
                get { return MotoData.m_CommonData.ConnectionStatusData.Connect && !CloseFlag; }
            }

            /// <summary>
            /// Takes items from the queue while connected and hands each to work; a failure is
            /// logged and the loop goes on.
            /// </summary>
            private void Serve(Func<ConcurrentQueue<QueueItemClass>> queue, Action<QueueItemClass> work)
            {
                while (Running)
                {
                    // The queue is fetched through the delegate on every pass rather than once, so
                    // the loop follows a queue swapped in by Clear.
                    if (queue().TryDequeue(out QueueItemClass item))
                    {
                        try
                        {
                            work(item);
                        }
                        catch (Exception ex)
                        {
                            // Only the message is logged; the item is not retried.
                            MotoData.m_CommonData.LogOutDisp.LogOut(ex.Message, LogoutClass.MessageType.Error);
                        }
                    }
                    else
                    {
                        // An idle loop polls ten times a second instead of spinning.
                        Thread.Sleep(100);
                    }
                }
            }

            #region メール
            public void MailSendTask()
            {
                // The Information line comes after the send, so a failed send throws past it and
                // is logged only as an error by Serve.
                Serve(() => MailQueue, item =>
                {
                    MailSend((FuncClass_Mail)item.Func, item);
                    MotoData.m_CommonData.LogOutDisp.LogOut("Mail: " + ((FuncClass_Mail)item.Func).To, LogoutClass.MessageType.Information);
                });
            }

            /// <summary>
            /// メールを作る: 宛先(, ; 区切り)、件名、本文(接続異常の時はその旨を前に付ける)、添付ファイル
            /// </summary>
            public static MimeMessage MailMake(FuncClass_Mail func, QueueItemClass item)
            {
                MimeMessage message = new MimeMessage();
                message.From.Add(MailboxAddress.Parse(func.SMTPData.From));
                // Example: To "A; B," splits into two entries, the empty one after the last comma
                // is dropped, and each is trimmed. A malformed address makes Parse throw, and the
                // whole mail fails.
                foreach (string to in func.To.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    message.To.Add(MailboxAddress.Parse(to.Trim()));
                }
                message.Subject = func.Contents.Subect;
                message.Date = item.Time;
                string body = func.Contents.Body;
                if (item.Data == 0)
                {
                    // Puts the controller name for CtNo in front, followed by a line break and
                    // then the configured body.
                    body = ConnectErrText(item.CtNo) + "\r\n" + body;
                }
                BodyBuilder builder = new BodyBuilder() { TextBody = body };
                foreach (AttachmentClass attachment in func.Contents.Attachments)
                {
                    // A path that is empty, or whose file does not exist at send time, is skipped
                    // silently. The mail is still sent without it.
                    string path = attachment.Type == (int)SendContentClass.Attach.Normal ? attachment.FilePath : GeneratedAttachment(attachment);
                    if (path != "" && File.Exists(path))
                    {
                        builder.Attachments.Add(path);
                    }
                }
                message.Body = builder.ToMessageBody();
                return message;
            }

            /// <summary>
            /// 生成したファイルの添付: Fix はファイル生成設定(Index)が書いているログ、TemplateNomal は静止画の保存先(Index)の最新の画像
            /// </summary>
            private static string GeneratedAttachment(AttachmentClass attachment)
            {
                if (attachment.Type == (int)SendContentClass.Attach.Fix)
                {
                    // This is the path CsvLogPath last stored for that setting, i.e. the file of
                    // the latest log write.
                    return MotoData.m_CommonData.FileGenerateData[attachment.Index].m_sFilePath_Connect;
                }
                string folder = MotoData.m_CommonData.PhotoGenerateData[attachment.Index].Name;
                // Picks the .jpg with the latest write time. An empty or missing folder gives "",
                // which MailMake skips.
                return Directory.Exists(folder)
                    ? Directory.GetFiles(folder, "*.jpg").OrderByDescending(File.GetLastWriteTime).FirstOrDefault() ?? ""
                    : "";
            }

            /// <summary>
            /// 接続異常のメールの前置き
            /// </summary>
            private static string ConnectErrText(int ctNo)
            {
                // lstCtrlData is indexed directly, so a CtNo out of range throws, and the mail is
                // logged as failed.
                return App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[ctNo].CtrlName + App.GetWord("が見つかりません。");
            }

            /// <summary>
            /// SMTPで送る(Type 0: 暗号化なし, 1: SSL, 2: STARTTLS; Auth=trueは認証なし)
            /// </summary>
            public static void MailSend(FuncClass_Mail func, QueueItemClass item)
            {
                MimeMessage message = MailMake(func, item);
                using (SmtpClient client = new SmtpClient())
                {
                    // Any Type other than 1 or 2 connects without encryption.
                    SecureSocketOptions options = func.SMTPData.Type == 1 ? SecureSocketOptions.SslOnConnect
                        : func.SMTPData.Type == 2 ? SecureSocketOptions.StartTls : SecureSocketOptions.None;
                    // Port is text: int.Parse throws FormatException when it is not a number, and
                    // Serve logs that.
                    client.Connect(func.SMTPData.SMTP_Name, int.Parse(func.SMTPData.Port), options);
                    if (!func.SMTPData.Auth)
                    {
                        client.Authenticate(func.SMTPData.User, func.SMTPData.Password);
                    }
                    client.Send(message);
                    // Disconnect(true) sends QUIT before closing. The using block disposes the
                    // client even when an earlier step throws.
                    client.Disconnect(true);
                }
            }
            #endregion

            #region マクロ
            public void MacroSendTask()
            {
                Serve(() => MacroQueue, item =>
                {
                    FuncClass_Macro func = (FuncClass_Macro)item.Func;
                    // Each argument, in ArgumentData order, is either the boxed number No
                    // (MonospacedTag) or the text returned by FixTextDataList[No1].GetData(No2).
                    object[] args = func.ArgumentData.Select(a => a.Type == (int)MacroArgumentDataClass.Category.MonospacedTag
                        ? (object)a.No
                        : MotoData.m_CommonData.FixTextDataList[a.FixTxtData.No1].GetData(a.FixTxtData.No2)).ToArray();
                    CExcelMacro excel = CExcelMacro.GetInstance();
                    // Create runs before every macro call. BackOrShow 1 becomes true for
                    // MacroRun's last argument.
                    excel.Create();
                    excel.MacroRun(func.FilePath, func.MethodName, args, func.BackOrShow == 1);
                });
            }
            #endregion

            #region 動画
            /// <summary>
            /// 動画: カメラの映像(Before秒前からAfter秒後まで)を保存する。保存中は同じ機能を受け付けない
            /// </summary>
            public void VideRecTask()
            {
                // The list of video functions across all controllers is built once at task start.
                // Functions added later are not passed to StartBuffering.
                VideoRecorder.StartBuffering(MotoData.m_CommonData.lstCtrlData.SelectMany(c => c.FunctionData).OfType<FuncClass_Video>().ToList());
                try
                {
                    Serve(() => VideoQueue, item =>
                    {
                        FuncClass_Video func = (FuncClass_Video)item.Func;
                        string guid = func.FunctionGuid.ToString();
                        // The GUID stays in VideoSaving only while Record runs. The finally
                        // removes it even when Record throws, so a failure does not lock the
                        // function out.
                        VideoSaving.Add(guid);
                        try
                        {
                            VideoRecorder.Record(func, item.Time);
                        }
                        finally
                        {
                            VideoSaving.Remove(guid);
                        }
                    });
                }
                finally
                {
                    // Buffering stops however the loop ends, including on a lost connection or an
                    // exception.
                    VideoRecorder.StopBuffering();
                }
            }
            #endregion

            #region プロセス(ログ、サウンド、実行ファイル、PowerPoint、PDF、静止画、Safie)
            public void ProcessTask()
            {
                // A single loop handles these items one after another, so a slow item delays the
                // log lines queued behind it.
                Serve(() => ProcessQueue, Process);
            }

            private void Process(QueueItemClass item)
            {
                // Function types not listed here are ignored.
                switch (item.Func.FunctionType)
                {
                    case EM_FUNCTION_LOGOUT:
                        CsvLogWrite((FuncClass_LogOut)item.Func, item.Time);
                        break;
                    case EM_FUNCTION_SOUND:
                        ((FuncClass_Sound)item.Func).SoundPlay();
                        break;
                    case EM_FUNCTION_EXE:
                        // Data -1 makes ExeRun close the earlier program instead of starting a new
                        // one.
                        ExeRun((FuncClass_Exe)item.Func, item.Data == -1);
                        break;
                    case EM_FUNCTION_POWERPOINT:
                        PowerPointShow((FuncClass_PowerPoint)item.Func);
                        break;
                    case EM_FUNCTION_PDF:
                        // Invoke runs PdfShow on the UI thread because it drives a window. This
                        // loop is blocked until PdfShow returns.
                        Application.Current.Dispatcher.Invoke(() => PdfShow((FuncClass_Pdf)item.Func));
                        break;
                    case EM_FUNCTION_PICTURE:
                        VideoRecorder.Photo((FuncClass_Photo)item.Func, item.Time);
                        break;
                    case EM_FUNCTION_SAFIE:
                        SafieLogWrite((FuncClass_Safie)item.Func, item.Time);
                        break;
                }
            }

            /// <summary>
            /// ログの保存先: FileNo 0 は機能のファイル、他はファイル生成設定(更新タイミング 1: 日ごと, 2: 月ごと)
            /// </summary>
            public static string CsvLogPath(FuncClass_LogOut func, DateTime time)
            {
                // FileNo 0 uses the function's own FilePath and leaves FileGenerateData untouched.
                if (func.FileNo == 0)
                {
                    return func.FilePath;
                }
                FileGenerateClass file = MotoData.m_CommonData.FileGenerateData[func.FileIndex];
                // Example: FileName "data" with UpdateTiming 1 gives data_ plus the item time as
                // yyyyMMdd, so a new file starts each day. Timing 2 starts one each month, and any
                // other value keeps a single data.csv.
                string suffix = file.UpdateTiming == 1 ? "_" + time.ToString("yyyyMMdd") : file.UpdateTiming == 2 ? "_" + time.ToString("yyyyMM") : "";
                // Storing the path in the shared entry is how Fix mail attachments find the latest
                // file. Here the process loop writes data that the mail loop reads.
                file.m_sFilePath_Connect = Path.Combine(file.FolderPath, file.FileName + suffix + ".csv");
                return file.m_sFilePath_Connect;
            }

            /// <summary>
            /// CSVの1行: 時刻と、記録する各項目の値(Header の時は新しいファイルの先頭に項目名の行)
            /// </summary>
            public static string CsvLogLine(LogItemClass logItem, DateTime time, bool header)
            {
                if (header)
                {
                    return CsvLogHeader(logItem);
                }
                // The first column is the item time, followed by one column per controller signal
                // read with 0 as the last argument. The order matches CsvLogHeader, so the columns
                // line up.
                List<string> cols = new List<string>() { time.ToString("yyyy/MM/dd HH:mm:ss") };
                foreach (LogItemControllerDataClass data in logItem.LogItem_ControllerData)
                {
                    DropDownItemParam param = data.ItemData.DropDownItemParamData;
                    cols.Add(ConnectionStatusClass.GetItemValue(param.Category, data.CtNo, param.SignalId, 0));
                }
                return string.Join(",", cols);
            }

            private static string CsvLogHeader(LogItemClass logItem)
            {
                return string.Join(",", new[] { App.GetWord("時刻") }.Concat(logItem.LogItem_ControllerData.Select(data =>
                    ConnectionStatusClass.GetItemTitle(data.ItemData.DropDownItemParamData.Category, data.CtNo, data.ItemData.DropDownItemParamData.SignalId))));
            }

            /// <summary>
            /// Safie: the log line with the camera and the start of the scene (BeforeSec before the
            /// condition), written like the CSV log.
            /// </summary>
            public static void SafieLogWrite(FuncClass_Safie func, DateTime time)
            {
                // A temporary log function carries the Safie file settings, so the same path rules
                // apply, including the date suffix and the update of m_sFilePath_Connect.
                FuncClass_LogOut target = new FuncClass_LogOut() { FilePath = func.FilePath, FileNo = func.FileNo, FileIndex = func.FileIndex };
                // Example: with BeforeSec 10 and an item at 12:00:30, the line ends with the
                // camera ID and 12:00:20.
                string scene = "," + func.CameraID + "," + time.AddSeconds(-func.BeforeSec).ToString("yyyy/MM/dd HH:mm:ss");
                // The header tail adds two titles that match the two columns appended by scene.
                CsvAppend(CsvLogPath(target, time), func.LogItem, time, ",Safie," + App.GetWord("時刻"), scene);
            }

            public static void CsvLogWrite(FuncClass_LogOut func, DateTime time)
            {
                CsvAppend(CsvLogPath(func, time), func.LogItem, time, "", "");
            }

            /// <summary>
            /// CSV(Shift-JIS)に1行追記する。Header で新しいファイルなら先に項目名の行。headerTail/lineTail は行末に足す列
            /// </summary>
            public static void CsvAppend(string path, LogItemClass logItem, DateTime time, string headerTail, string lineTail)
            {
                StringBuilder sb = new StringBuilder();
                // The header is written only when Header is on and the file does not exist yet. So
                // each new daily or monthly file gets one, while an existing file without one
                // never does.
                if (logItem.Header && !File.Exists(path))
                {
                    sb.AppendLine(CsvLogLine(logItem, time, true) + headerTail);
                }
                sb.AppendLine(CsvLogLine(logItem, time, false) + lineTail);
                // AppendAllText creates a missing file but not its folder. A missing folder throws
                // DirectoryNotFoundException, which Serve logs.
                File.AppendAllText(path, sb.ToString(), Encoding.GetEncoding(932));
            }

            /// <summary>
            /// 実行ファイルを起動する。close=true(終了条件の成立)は起動したものを閉じる
            /// </summary>
            private void ExeRun(FuncClass_Exe func, bool close)
            {
                if (close)
                {
                    // Closing needs CloseEna 1. TryRemove drops the tracked entry even if the
                    // program has already exited, and CloseMainWindow only asks the main window to
                    // close.
                    if (func.CloseEna == 1 && _Processes.TryRemove(func.FunctionGuid, out Process started) && !started.HasExited)
                    {
                        started.CloseMainWindow();
                    }
                    return;
                }
                // Fully qualified because this class's Process method hides the type name.
                // Starting again for the same GUID replaces the earlier entry, so only the latest
                // process can be closed.
                _Processes[func.FunctionGuid] = System.Diagnostics.Process.Start(func.FilePath);
            }

            /// <summary>
            /// PowerPoint(COM): ファイルのスライドショー開始、次、前、指定ページ、最初、終了
            /// </summary>
            private static void PowerPointShow(FuncClass_PowerPoint func)
            {
                Type type = Type.GetTypeFromProgID("PowerPoint.Application");
                // A null type means PowerPoint is not registered. The exception is logged by
                // Serve.
                if (type == null)
                {
                    throw new InvalidOperationException("PowerPoint.Application is not registered.");
                }
                dynamic app = Activator.CreateInstance(type);
                if (func.PowerPointNo == (int)FuncClass_PowerPoint.PowerPointSelect.File)
                {
                    app.Presentations.Open(func.FilePath).SlideShowSettings.Run();
                    return;
                }
                // Without a running slideshow, Next, Back, Page, First and End do nothing.
                if (app.SlideShowWindows.Count == 0)
                {
                    return;
                }
                // COM collections count from 1, so [1] is the first slideshow window.
                dynamic view = app.SlideShowWindows[1].View;
                switch ((FuncClass_PowerPoint.PowerPointSelect)func.PowerPointNo)
                {
                    case FuncClass_PowerPoint.PowerPointSelect.Next: view.Next(); break;
                    case FuncClass_PowerPoint.PowerPointSelect.Back: view.Previous(); break;
                    // SlideNo is text; a value that is not a number throws and is logged.
                    case FuncClass_PowerPoint.PowerPointSelect.Page: view.GotoSlide(int.Parse(func.SlideNo)); break;
                    case FuncClass_PowerPoint.PowerPointSelect.First: view.First(); break;
                    case FuncClass_PowerPoint.PowerPointSelect.End: view.Exit(); break;
                }
            }

            /// <summary>
            /// PDF表示窓: ファイルを開く、次、前、指定ページ、最初、閉じる
            /// </summary>
            private static void PdfShow(FuncClass_Pdf func)
            {
                // All PDF functions share the static pdfWindow. File opens a document there, and
                // the other commands act on whatever it is showing.
                var window = FuncClass_Pdf.pdfWindow;
                switch ((FuncClass_Pdf.PowerPointSelect)func.PowerPointNo)
                {
                    case FuncClass_Pdf.PowerPointSelect.File: window.Start(func.FilePath); func.WindowShow(); break;
                    case FuncClass_Pdf.PowerPointSelect.Next: window.Next(); break;
                    case FuncClass_Pdf.PowerPointSelect.Back: window.Back(); break;
                    // Page passes SlideNo on as text, whereas the PowerPoint path parses it here.
                    case FuncClass_Pdf.PowerPointSelect.Page: window.Jump(func.SlideNo); break;
                    case FuncClass_Pdf.PowerPointSelect.First: window.First(); break;
                    case FuncClass_Pdf.PowerPointSelect.End: window.End(); break;
                }
            }
            #endregion
        }
    }
}
