// Stand-in for the report server (a whole server, not rebuilt): the console host of ReportServer.
using System;

namespace ReportServerStandIn
{
    internal static class Program
    {
        /// <summary>
        /// ReportServerStandIn PORT CATALOG_FOLDER: serves the folder at
        /// http://127.0.0.1:PORT/ReportServer/ until Enter is pressed.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ReportServerStandIn PORT CATALOG_FOLDER");
                return 2;
            }
            using (ReportServer server = new ReportServer(int.Parse(args[0]), args[1]))
            {
                server.Start();
                Console.WriteLine("Serving {0} at {1}", args[1], server.Url);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
