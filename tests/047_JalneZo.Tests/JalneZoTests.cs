using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using ControllerStandIn;
using JalneZo;
using Xunit;

namespace JalneZo.Tests
{
    /// <summary>
    /// The parts of the program's work that run without PresentationFramework: the exchange with a
    /// controller, the settings file, the saved form of the Enter command, the mail sent, the CSV log, the video, the
    /// calendar and the display selection.
    /// </summary>
    public class JalneZoTests
    {
        /// <summary>
        /// The search and the connection read the controller's MAC with @R16 over TCP on
        /// 127.0.0.1 (the model check, RV, reaches MotoData and is followed through the code).
        /// </summary>
        [Fact]
        public void MacIsReadFromTheController()
        {
            var controller = new StandInController();
            var server = new StandInServer(controller, 0);
            server.Start();
            try
            {
                using (var client = new TcpClient())
                {
                    client.Connect("127.0.0.1", server.Port);
                    // In the form the controller list stores (MacSend with hyphens), so the
                    // search and the polling's reconnect compare like with like.
                    Assert.Equal("00-00-5E-00-53-AF", Common.CTSearchClass.MacGet(client, -1, 3000));
                    Assert.Equal(Common.ControllerSearchClass.MACMake("00005e0053af"), Common.CTSearchClass.MacGet(client, -1, 3000));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// A controller that closes the link before its CRLF gives the failure marks
        /// the memo and SD readers test for ("" and a one-byte array), and no MAC.
        /// </summary>
        [Fact]
        public void ClosedLinkGivesTheFailureMarks()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var closer = System.Threading.Tasks.Task.Run(() =>
                {
                    for (int i = 0; i < 3; i++)
                    {
                        using (TcpClient peer = listener.AcceptTcpClient())
                        {
                            peer.GetStream().Read(new byte[16], 0, 16);
                            peer.GetStream().Write(new byte[] { (byte)'@', (byte)'R' }, 0, 2);
                        }
                    }
                });
                int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    Assert.Equal("", Common.CTSearchClass.SendData(client.GetStream(), 0, "@R3100\r\n", true));
                }
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    Assert.Single(Common.CTSearchClass.SendData_Byte(client.GetStream(), 0, "@R640101\r\n", true));
                }
                using (var client = new TcpClient("127.0.0.1", port))
                {
                    Assert.Equal("", Common.CTSearchClass.MacGet(client, -1, 3000));
                }
                closer.Wait(5000);
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// A command sent to a controller whose reply has not come yet counts as sent, and goes out once.
        /// </summary>
        [Fact]
        public void SendBeforeTheReplyIsASuccess()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", ((System.Net.IPEndPoint)listener.LocalEndpoint).Port))
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    Type status = typeof(Common.ConnectionStatusClass);
                    var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
                    object ci = Activator.CreateInstance(status.GetNestedType("ClientInfo", flags), true);
                    byte[] command = System.Text.Encoding.ASCII.GetBytes("@R16\r\n");
                    var send = (System.Threading.Tasks.Task<bool>)status.GetMethod("SendWithRetryAsync", flags).Invoke(null, new object[] { client, command, ci, 3 });
                    Assert.True(send.Result);
                    System.Threading.Thread.Sleep(200);
                    Assert.Equal(command.Length, peer.Available);
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        /// <summary>
        /// The settings file's sections and keys; a missing file gives nothing.
        /// </summary>
        [Fact]
        public void IniFileIsReadBySectionAndKey()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, new[] { "[Timeout]", "Timeout=2500", "; note", "[AutoStart]", "FilePath=C:\\a=b.ioxm" });
                var ini = Common.ConfigClass.ReadIniFile(path);
                Assert.Equal("2500", ini["Timeout.Timeout"]);
                Assert.Equal("C:\\a=b.ioxm", ini["AutoStart.FilePath"]);
                Assert.Equal(2, ini.Count);
            }
            finally
            {
                File.Delete(path);
            }
            Assert.Empty(Common.ConfigClass.ReadIniFile(path));
        }

        /// <summary>
        /// The Enter command's control characters are saved as tags and read back.
        /// </summary>
        [Fact]
        public void EnterCommandSurvivesSaveAndLoad()
        {
            string command = "AB\r\t<C>\u001b";
            string saved = Common.FuncClass_Enter.ReplaceAllLeftToRight_string(command,
                Common.FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_SEND_Com, Common.FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_CONV);
            Assert.Equal("AB<CR><HT><C><ESC>", saved);
            Assert.DoesNotContain(saved, c => c < 0x20);
            string loaded = Common.FuncClass_Enter.ReplaceAllLeftToRight_string(saved,
                Common.FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_CONV, Common.FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_SEND_Com);
            Assert.Equal(command, loaded);
            Assert.Equal("AB{ENTER}{TAB}<C>{ESC}", Common.FuncClass_Enter.ToSendKeys(loaded));
        }

        /// <summary>
        /// Mail: the message goes through SMTP to the server set in the function (a listener
        /// on 127.0.0.1) with every address, the subject, the body and the attached file.
        /// </summary>
        [Fact]
        public void MailIsSentToTheFunctionsServer()
        {
            string attachment = Path.GetTempFileName();
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                File.WriteAllText(attachment, "log");
                var mail = new Common.FuncClass_Mail();
                mail.SMTPData.SMTP_Name = "127.0.0.1";
                mail.SMTPData.Port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
                mail.SMTPData.Auth = true;
                mail.SMTPData.From = "io@example.com";
                mail.To = "a@example.com; b@example.com";
                mail.Contents.Subect = "Alarm";
                mail.Contents.Body = "IN1 ON";
                mail.Contents.Attachments.Add(new Common.AttachmentClass() { FilePath = attachment });
                mail.Contents.Attachments.Add(new Common.AttachmentClass() { FilePath = attachment + ".missing" });
                var item = new Common.QueueItemClass() { Func = mail, Time = new DateTime(2026, 1, 2, 3, 4, 5), Data = 1 };

                var received = System.Threading.Tasks.Task.Run(() => SmtpReceive(listener));
                Common.QueueClass.MailSend(mail, item);
                string session = received.Result;
                Assert.Contains("RCPT TO:<a@example.com>", session);
                Assert.Contains("RCPT TO:<b@example.com>", session);
                Assert.Contains("Subject: Alarm", session);
                Assert.Contains("IN1 ON", session);
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(session, "Content-Disposition: attachment"));
            }
            finally
            {
                listener.Stop();
                File.Delete(attachment);
            }
        }

        /// <summary>
        /// One SMTP session on the listener; returns what the client sent.
        /// </summary>
        private static string SmtpReceive(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream))
            using (var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" })
            {
                var session = new System.Text.StringBuilder();
                writer.WriteLine("220 localhost");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    session.AppendLine(line);
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        while ((line = reader.ReadLine()) != ".")
                        {
                            session.AppendLine(line);
                        }
                        writer.WriteLine("250 queued");
                    }
                    else if (line.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                    {
                        writer.WriteLine("250 ok");
                    }
                }
                return session.ToString();
            }
        }

        /// <summary>
        /// CSV log and Safie: each condition appends one Shift-JIS line to the file, starting
        /// with the time of the condition.
        /// </summary>
        [Fact]
        public void CsvLogAppendsALinePerCondition()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.Delete(path);
                var items = new Common.LogItemClass();
                Common.QueueClass.CsvAppend(path, items, new DateTime(2026, 1, 2, 3, 4, 5), "", ",カメラ1");
                Common.QueueClass.CsvAppend(path, items, new DateTime(2026, 1, 2, 3, 4, 6), "", "");
                Assert.Equal(new[] { "2026/01/02 03:04:05,カメラ1", "2026/01/02 03:04:06" }, File.ReadAllLines(path, System.Text.Encoding.GetEncoding(932)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Video: the camera runs while connected, so the saved video starts Before seconds
        /// ahead of the condition.
        /// </summary>
        [Fact]
        public void VideoKeepsTheSecondsBeforeTheCondition()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var video = new Common.FuncClass_Video() { Moniker = "@device:standin:camera0", FolderPath = folder, Before = "1", After = "0" };
            Common.VideoRecorder.StartBuffering(new[] { video });
            try
            {
                System.Threading.Thread.Sleep(1500);
                DateTime time = DateTime.Now;
                Common.VideoRecorder.Record(video, time);
                int frames = Directory.GetFiles(Path.Combine(folder, time.ToString("yyyyMMddHHmmss")), "*.jpg").Length;
                Assert.InRange(frames, 5, 12);
            }
            finally
            {
                Common.VideoRecorder.StopBuffering();
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Calendar: a date fires in its minute, every month on its day, and a weekday when checked.
        /// </summary>
        [Fact]
        public void CalendarFiresAtItsTime()
        {
            var date = new Common.CalendarDataClass() { CalendarType = Common.CalendarDataClass.CalendarTypeEnum.Date, SelectDate = new DateTime(2026, 3, 10), Hour = 8, Min = 30 };
            Assert.True(date.IsDue(new DateTime(2026, 3, 10, 8, 30, 15)));
            Assert.False(date.IsDue(new DateTime(2026, 4, 10, 8, 30, 15)));
            date.EveryMonth = true;
            Assert.True(date.IsDue(new DateTime(2026, 4, 10, 8, 30, 15)));
            Assert.False(date.IsDue(new DateTime(2026, 4, 10, 8, 31, 0)));

            var week = new Common.CalendarDataClass() { CalendarType = Common.CalendarDataClass.CalendarTypeEnum.DayOfWeek, Hour = 7, Min = 0 };
            week.DayOfWeek_List[(int)DayOfWeek.Monday].CheckStatus = true;
            Assert.True(week.IsDue(new DateTime(2026, 12, 14, 7, 0, 0)));
            Assert.False(week.IsDue(new DateTime(2026, 12, 15, 7, 0, 0)));
        }

        /// <summary>
        /// The display choice written back to the condition gives the same category and number it
        /// was opened with.
        /// </summary>
        [Theory]
        [InlineData(3, 5)]
        [InlineData(12, 1)]
        [InlineData(26, 0)]
        [InlineData(24, 9)]
        public void DisplayChoiceRoundTrips(int category, int signal)
        {
            var param = new Common.DropDownItemParam() { Category = category, SignalId = signal };
            var disp = new Common.SelItemMoveClass_Disp();
            disp.DataIn(param);
            var back = new Common.DropDownItemParam();
            back.DataIn_Disp(disp);
            Assert.Equal(category, back.Category);
            Assert.Equal(signal, back.SignalId);
        }
    }
}
