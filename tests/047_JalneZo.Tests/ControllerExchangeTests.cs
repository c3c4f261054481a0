using System;
using System.Net.Sockets;
using ControllerStandIn;
using Xunit;

namespace JalneZo.Tests
{
    /// <summary>
    /// The program's exchanges with the controller stand-in on 127.0.0.1, sent through
    /// CTSearchClass.SendData as the SD reader and the polling send them, read at the offsets the
    /// program reads.
    /// </summary>
    public class ControllerExchangeTests
    {
        /// <summary>
        /// Sends the commands in turn over one link and returns the last reply.
        /// </summary>
        private static string Exchange(StandInController controller, params string[] commands)
        {
            var server = new StandInServer(controller, 0);
            server.Start();
            try
            {
                using (var client = new TcpClient("127.0.0.1", server.Port))
                {
                    string reply = "";
                    foreach (string command in commands)
                    {
                        reply = Common.CTSearchClass.SendData(client.GetStream(), 0, command + "\r\n", true);
                    }
                    return reply;
                }
            }
            finally
            {
                server.Stop();
            }
        }

        /// <summary>
        /// The SD read (SDdata_Read: @W101, @R10, @R32, @R33, @R3100) counts the card's
        /// records; the delete sequence (@R34) empties the card.
        /// </summary>
        [Fact]
        public void SdReadFindsTheRecordsAndDeleteEmptiesTheCard()
        {
            var controller = new StandInController();
            string count = Exchange(controller, "@W101", "@R10", "@R32", "@R33", "@R3100");
            Assert.Equal(3, Convert.ToInt64(count.Substring(6, 16), 16));
            count = Exchange(controller, "@W101", "@R10", "@R32", "@R34", "@R33", "@W100", "@R3100");
            Assert.Equal(0, Convert.ToInt64(count.Substring(6, 16), 16));
        }

        /// <summary>
        /// Ether write: an Ether barcode written with @W09 comes back in the SiO-X's @R9911
        /// (at 6 + 50i) and the MiO-X's @R8816 (at 715 + 50i).
        /// </summary>
        [Theory]
        [InlineData(false, "@R9911", 6)]
        [InlineData(true, "@R8816", 715)]
        public void EtherBarcodeIsReadBack(bool miox, string poll, int at)
        {
            string reply = Exchange(new StandInController() { MiOX = miox }, "@W093" + "LOT-42".PadRight(50, '\0'), poll);
            Assert.Equal("LOT-42", reply.Substring(at + 50 * 3, 50).Replace("\0", ""));
        }

        /// <summary>
        /// SiO-X registers: each of @R9901-990A's five values shows as the polling shows
        /// it: "-" unless the sign is "1", then two 5-digit hex parts.
        /// </summary>
        [Fact]
        public void RegistersAreNumbers()
        {
            string reply = Exchange(new StandInController(), "@R990A");
            for (int i = 0; i < 5; i++)
            {
                string value = reply.Substring(6 + 50 * i, 50).Replace("\0", "");
                string shown = (value.Substring(0, 1) != "1" ? "-" : "") + Convert.ToInt32(value.Substring(1, 5), 16) + "." + Convert.ToInt32(value.Substring(6, 5), 16);
                Assert.Equal("0.0", shown);
            }
        }
    }
}
