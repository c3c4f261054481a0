using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace JalneZo
{
    public partial class Common
    {
        public partial class ControllerSearchClass_PortTest
        {
            public string IpAdress { get; set; } = "";
            public List<string> Port { get; set; } = new List<string>();

            public void AddPort(string port)
            {
                Port.Add(port);
            }
        }

        /// <summary>
        /// コントローラのサーチと、サーチ・メモ・SDで使う1回分の送受信
        /// </summary>
        public class CTSearchClass
        {
            /// <summary>
            /// サーチ中
            /// </summary>
            public bool TskFlg { get; set; }

            /// <summary>
            /// コマンドを送り、CRLFまでの返答を(CRLFを含めて)返す(失敗は"")。bWait=falseは送るだけ
            /// </summary>
            public static string SendData(NetworkStream ns, int nCt, string cmd, bool bWait)
            {
                byte[] reply = SendData_Byte(ns, nCt, cmd, bWait);
                return reply.Length <= 1 ? "" : Encoding.ASCII.GetString(reply);
            }

            /// <summary>
            /// コマンドを送り、CRLFまでの返答をバイト列で返す(失敗は1バイトの配列)
            /// </summary>
            public static byte[] SendData_Byte(NetworkStream ns, int nCt, string cmd, bool bWait)
            {
                try
                {
                    byte[] send = Encoding.ASCII.GetBytes(cmd);
                    lock (ns)
                    {
                        ns.Write(send, 0, send.Length);
                        if (!bWait)
                        {
                            return new byte[0];
                        }
                        var received = new List<byte>();
                        byte[] buffer = new byte[4096];
                        while (received.Count < 2 || received[received.Count - 2] != '\r' || received[received.Count - 1] != '\n')
                        {
                            int n = ns.Read(buffer, 0, buffer.Length);
                            if (n <= 0)
                            {
                                // Closed before the CRLF: the same failure mark as a timeout.
                                return new byte[1];
                            }
                            received.AddRange(buffer.Take(n));
                        }
                        return received.ToArray();
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("SendData(" + nCt + ") " + ex.Message);
                    return new byte[1];
                }
            }

            /// <summary>
            /// 接続したコントローラに@R16を送り、MACを登録と同じ"XX-XX-XX-XX-XX-XX"で返す(失敗は"")
            /// </summary>
            public static string MacGet(TcpClient client, int nIndex, int timeout)
            {
                NetworkStream ns = client.GetStream();
                ns.ReadTimeout = timeout;
                ns.WriteTimeout = timeout;
                string reply = SendData(ns, nIndex, "@R16\r\n", true);
                if (reply.StartsWith("@R16") && reply.Length >= 16)
                {
                    return ControllerSearchClass.MACMake(reply.Substring(4, 12));
                }
                return "";
            }

            /// <summary>
            /// 候補のネットワーク("a.b.c.0")の1～254とポートに接続してMACを読み、MacListにあるものを返す
            /// </summary>
            public List<ControllerSearchClass> Search(List<ControllerSearchClass_PortTest> candidates, string[] MacList)
            {
                TskFlg = true;
                var found = new List<ControllerSearchClass>();
                int timeout = MotoData.m_CommonData.TimeoutData.Timeout;
                try
                {
                    foreach (ControllerSearchClass_PortTest candidate in candidates)
                    {
                        string prefix = candidate.IpAdress.Substring(0, candidate.IpAdress.LastIndexOf('.') + 1);
                        foreach (string port in candidate.Port)
                        {
                            // Hosts are probed 32 at a time, each within the timeout.
                            Parallel.For(1, 255, new ParallelOptions() { MaxDegreeOfParallelism = 32 }, host =>
                            {
                                using (TcpClient client = new TcpClient())
                                {
                                    try
                                    {
                                        if (!client.ConnectAsync(prefix + host, int.Parse(port)).Wait(timeout))
                                        {
                                            return;
                                        }
                                        string mac = MacGet(client, -1, timeout);
                                        if (mac != "" && MacList.Any(m => m != null && ControllerSearchClass.MACMake(m) == mac))
                                        {
                                            lock (found)
                                            {
                                                found.Add(new ControllerSearchClass() { IpAdress = prefix + host, Port = port, MacAdress = mac });
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine(ex.Message);
                                    }
                                }
                            });
                        }
                    }
                }
                finally
                {
                    TskFlg = false;
                }
                return found;
            }
        }
    }
}
