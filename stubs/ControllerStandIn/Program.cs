// Stand-in for the I/O controller (a device): listens on 127.0.0.1 at the port given on the command line.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ControllerStandIn
{
    public class Program
    {
        /// <summary>
        /// ControllerStandIn.exe PORT [miox]: serves one StandInController (a SiO-X, or a MiO-X with
        /// "miox") to any number of clients until the process is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
            var server = new StandInServer(new StandInController() { MiOX = args.Length > 1 && args[1] == "miox" }, port);
            server.Start();
            Console.WriteLine("Controller stand-in on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    /// <summary>
    /// The TCP side: each client's CRLF-terminated commands get the controller's replies.
    /// </summary>
    public class StandInServer
    {
        private readonly StandInController _controller;
        private readonly TcpListener _listener;

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        public StandInServer(StandInController controller, int port)
        {
            _controller = controller;
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // The listener was stopped.
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var line = new List<byte>();
                byte[] buffer = new byte[4096];
                try
                {
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < n; i++)
                        {
                            line.Add(buffer[i]);
                            int count = line.Count;
                            if (count >= 2 && line[count - 2] == '\r' && line[count - 1] == '\n')
                            {
                                string command = Encoding.UTF8.GetString(line.ToArray(), 0, count - 2);
                                line.Clear();
                                byte[] reply;
                                lock (_controller)
                                {
                                    reply = _controller.Reply(command);
                                }
                                stream.Write(reply, 0, reply.Length);
                            }
                        }
                    }
                }
                catch (Exception ex) when (ex is System.IO.IOException || ex is SocketException)
                {
                    // The client went away.
                }
            }
        }
    }
}
