// Stand-in for the I/O controller (a device): a SiO-X or a MiO-X answering the program's ASCII commands from its own state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ControllerStandIn
{
    /// <summary>
    /// The controller's state and its replies. A reply starts with the command's first four
    /// characters and ends with CRLF; outputs, Ether bits, Ether barcodes and numbers written by @W
    /// commands are what later polls return.
    /// </summary>
    public class StandInController
    {
        public string Mac = "00005E0053AF";
        public string Version = "1.30.00";
        /// <summary>
        /// Answers as a MiO-X (@R19 model "M", polled with @R88xx) instead of a SiO-X.
        /// </summary>
        public bool MiOX;
        public bool[] Inputs = new bool[16];
        public bool[] Outputs = new bool[16];
        public bool[] Flags = new bool[256];
        public bool[] Ether = new bool[64];
        public int[] Timers = new int[64];
        public int[] Counters = new int[64];
        public string[] Texts = new string[16];
        public string[] EtherBarcodes = new string[16];
        /// <summary>
        /// Ether integers (5 hex, @W19) and decimals (sign + 5 + 5 hex, @W20) as the polls return them.
        /// </summary>
        public string[] Integers = Enumerable.Repeat("00000", 64).ToArray();
        public string[] Decimals = Enumerable.Repeat("10000000000", 64).ToArray();
        public bool Run;
        public string Barcode1 = "";
        public string Barcode2 = "";
        public string ConditionMemo = "";
        /// <summary>
        /// Memos by group (1 IN, 2 OUT, 3 FLAG, 4 Ether, 5 TMR, 6 CNT, 7 SER), 16 characters each.
        /// </summary>
        public Dictionary<int, string[]> Memos = new Dictionary<int, string[]>();
        /// <summary>
        /// The SD card's records (CSV lines); null means no card.
        /// </summary>
        public List<string> SdRecords = new List<string> { "2026/01/01 00:00:00,IN1,ON", "2026/01/01 00:00:05,IN1,OFF", "2026/01/01 00:00:10,OUT2,ON" };
        public Func<DateTime> Clock = () => DateTime.Now;

        public StandInController()
        {
            for (int i = 1; i <= 7; i++)
            {
                Memos[i] = new string[i == 3 ? 256 : 64];
            }
            Memos[1][0] = "Start";
            Memos[2][0] = "Lamp";
        }

        /// <summary>
        /// Bits as hex characters, four to a character, lowest bit first.
        /// </summary>
        public static string BitsToHex(bool[] bits, int from, int count)
        {
            var sb = new StringBuilder();
            for (int c = 0; c < count / 4; c++)
            {
                int value = 0;
                for (int b = 0; b < 4; b++)
                {
                    if (bits[from + c * 4 + b])
                    {
                        value |= 1 << b;
                    }
                }
                sb.Append(value.ToString("X1"));
            }
            return sb.ToString();
        }

        public static void HexToBits(string hex, bool[] bits)
        {
            for (int c = 0; c < hex.Length && c * 4 < bits.Length; c++)
            {
                int value = Convert.ToInt32(hex.Substring(c, 1), 16);
                for (int b = 0; b < 4 && c * 4 + b < bits.Length; b++)
                {
                    bits[c * 4 + b] = (value & (1 << b)) != 0;
                }
            }
        }

        private static void Put(byte[] data, int at, string text)
        {
            Encoding.ASCII.GetBytes(text, 0, text.Length, data, at);
        }

        /// <summary>
        /// The controller clock as the polls give it: yyMMdd, the weekday as two digits, HHmmss.
        /// </summary>
        private static string ClockText(DateTime now)
        {
            return now.ToString("yyMMdd") + ((int)now.DayOfWeek).ToString("D2") + now.ToString("HHmmss");
        }

        /// <summary>
        /// A memo field: 16 UTF-16LE characters (32 bytes), NUL-padded or cut.
        /// </summary>
        private static byte[] Memo16(string text)
        {
            return Encoding.Unicode.GetBytes(text.PadRight(16, '\0').Substring(0, 16));
        }

        /// <summary>
        /// One command (without CRLF) to its reply bytes.
        /// </summary>
        public byte[] Reply(string command)
        {
            string head = command.Length >= 4 ? command.Substring(0, 4) : command;
            switch (head)
            {
                case "@R16": return Ascii("@R16" + Mac);
                case "@R19": return Ascii("@R19" + "STANDIN-01" + "V" + Version.PadRight(9, '\0') + (MiOX ? "M" : "S") + "iO-X stand-in".PadRight(29));
                case "@R88": return PollMiOX(Convert.ToInt32(command.Substring(4, 2), 16));
                case "@R99":
                    return command == "@R9912" || command == "@R9900" ? Poll(command) : Serial(command);
                case "@R39": return Ascii("@R39" + TextsAndMasters() + "\0\0");
                case "@R64": return Memo(command);
                case "@R10": return Ascii("@R1000");
                case "@R32": return Ascii(SdRecords == null ? "@R320" : "@R321");
                case "@R34":
                    if (SdRecords != null)
                    {
                        SdRecords.Clear();
                    }
                    return Ascii("@R340");
                case "@R33": return Ascii("@R33" + (SdRecords == null ? 0 : SdRecords.Sum(r => r.Length + 2)).ToString("X11"));
                case "@R31": return Ascii("@R3100" + (SdRecords == null ? 0 : SdRecords.Count).ToString("X16"));
                case "@R30": return Sd(command);
                case "@W03": HexToBits(command.Substring(4, Math.Min(4, command.Length - 4)), Outputs); return Ascii(head);
                case "@W02":
                case "@W04": HexToBits(command.Substring(4), Ether); return Ascii(head);
                case "@W09": EtherBarcodes[Convert.ToInt32(command.Substring(4, 1), 16)] = command.Substring(5).TrimEnd('\0'); return Ascii(head);
                case "@W19": Integers[Convert.ToInt32(command.Substring(4, 3), 16)] = command.Substring(7, 5); return Ascii(head);
                case "@W20": Decimals[Convert.ToInt32(command.Substring(4, 3), 16)] = command.Substring(7, 11); return Ascii(head);
                default: return Ascii(head);
            }
        }

        private static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text + "\r\n");
        }

        /// <summary>
        /// @R9912 (and @R9900, which has no second barcode): inputs at 6, outputs at 10, flags at
        /// 14, clock at 82, RUN at 96, emergency stop at 102, barcode 1 at 122, timers, timer units,
        /// counters and, for @R9912, barcode 2 at 372 and the condition memo (UTF-16LE) at 1326.
        /// </summary>
        private byte[] Poll(string command)
        {
            bool full = command == "@R9912";
            byte[] data = Enumerable.Repeat((byte)'0', full ? 1358 : 1076).Concat(Encoding.ASCII.GetBytes("\r\n")).ToArray();
            Put(data, 0, command);
            Put(data, 6, BitsToHex(Inputs, 0, 16));
            Put(data, 10, BitsToHex(Outputs, 0, 16));
            Put(data, 14, BitsToHex(Flags, 0, 256));
            DateTime now = Clock();
            Put(data, 82, ClockText(now));
            Put(data, 96, Run ? "1" : "0");
            Put(data, 102, "0");
            Put(data, 122, Barcode1.PadRight(50, '\0'));
            int timers = full ? 622 : 372;
            if (full)
            {
                Put(data, 372, Barcode2.PadRight(50, '\0'));
            }
            Put(data, timers, string.Concat(Timers.Select(t => t.ToString("X5"))));
            Put(data, timers + 320, new string('0', 64));
            Put(data, timers + 384, string.Concat(Counters.Select(c => c.ToString("X5"))));
            if (full)
            {
                Array.Copy(Memo16(ConditionMemo), 0, data, 1326, 32);
            }
            return data;
        }

        /// <summary>
        /// MiO-X reads by sub-code: 00 unit 1's inputs and outputs at 6/10 (16 units of 8), common
        /// flags at 134, unit flags from 198, clock at 1222, emergency stop at 1242; 01-14 five
        /// registers of 50 characters with their slot flags from 256 and kinds from 1256; 15 Ether
        /// integers and decimals; 16 timers, timer units, counters, Ether barcodes and the condition
        /// memo (UTF-16LE at 1215); 17 ten texts and the masters; 18 barcodes 1 and 2 with their slot flags.
        /// </summary>
        private byte[] PollMiOX(int code)
        {
            byte[] data = Enumerable.Repeat((byte)'0', 1262).Concat(Encoding.ASCII.GetBytes("\r\n")).ToArray();
            Put(data, 0, "@R88" + code.ToString("X2"));
            DateTime now = Clock();
            switch (code)
            {
                case 0:
                    Put(data, 6, BitsToHex(Inputs, 0, 16));
                    Put(data, 10, BitsToHex(Outputs, 0, 16));
                    Put(data, 134, BitsToHex(Flags, 0, 256));
                    Put(data, 1222, ClockText(now));
                    Put(data, 1236, Run ? "1" : "0");
                    break;
                case 0x15:
                    Put(data, 6, string.Concat(Integers) + string.Concat(Decimals));
                    break;
                case 0x16:
                    Put(data, 6, string.Concat(Timers.Select(t => t.ToString("X5"))));
                    Put(data, 395, string.Concat(Counters.Select(c => c.ToString("X5"))));
                    Put(data, 715, Slots(EtherBarcodes));
                    Array.Copy(Memo16(ConditionMemo), 0, data, 1215, 32);
                    break;
                case 0x17:
                    Put(data, 6, TextsAndMasters());
                    break;
                case 0x18:
                    Put(data, 6, Barcode1.PadRight(50, '\0'));
                    Put(data, 256, Barcode2.PadRight(50, '\0'));
                    break;
                default:
                    for (int i = 0; i < 5; i++)
                    {
                        Put(data, 6 + 50 * i, Register);
                    }
                    break;
            }
            return data;
        }

        /// <summary>
        /// Other @R99xx reads: @R9910 Ether integers at 6 and decimals at 326, @R9911 ten Ether
        /// barcodes at 6, @R9913 (and @R39 at 4) ten texts and the masters at 6, @R9901-990A five
        /// registers of 50 characters at 6 (as the MiO-X's); the rest zero-filled.
        /// </summary>
        private byte[] Serial(string command)
        {
            string fields = command == "@R9910" ? string.Concat(Integers) + string.Concat(Decimals)
                : command == "@R9911" ? Slots(EtherBarcodes)
                : command == "@R9913" ? TextsAndMasters()
                : command.StartsWith("@R990") ? string.Concat(Enumerable.Repeat(Register, 5)) : "";
            return Ascii(command.PadRight(6, '0') + fields.PadRight(1254, '0'));
        }

        /// <summary>
        /// A register's value when nothing set it: sign "1", integer and fraction 0 (hex), NUL-padded.
        /// </summary>
        private static readonly string Register = "10000000000".PadRight(50, '\0');

        private string TextsAndMasters()
        {
            return Slots(Texts) + new string('\0', 500);
        }

        /// <summary>
        /// Ten slots of 50 characters, NUL-padded or cut.
        /// </summary>
        private static string Slots(string[] values)
        {
            return string.Concat(values.Take(10).Select(t => (t ?? "").PadRight(50, '\0').Substring(0, 50)));
        }

        /// <summary>
        /// @R64 + group + page (or unit): 32 memos of 16 UTF-16LE characters.
        /// </summary>
        private byte[] Memo(string command)
        {
            int group = Convert.ToInt32(command.Substring(4, 2), 16);
            int page = Convert.ToInt32(command.Substring(6, 2), 16);
            var reply = new List<byte>(Encoding.ASCII.GetBytes(command.Substring(0, 8)));
            string[] memos = Memos.ContainsKey(group) ? Memos[group] : new string[0];
            for (int i = 0; i < 32; i++)
            {
                // A MiO-X's inputs and outputs (groups 1, 2) are asked by unit (from 0), the rest by page (from 1).
                int no = (MiOX && group <= 2 ? page : page - 1) * 32 + i;
                string memo = no < memos.Length ? memos[no] ?? "" : "";
                reply.AddRange(Memo16(memo));
            }
            reply.AddRange(Encoding.ASCII.GetBytes("\r\n"));
            return reply.ToArray();
        }

        /// <summary>
        /// @R3000 + part + record number (hex, from 1): part 0 selects the record, part 1 returns it
        /// as "@R30" + text + NUL + "0" (no further part).
        /// </summary>
        private byte[] Sd(string command)
        {
            int part = Convert.ToInt32(command.Substring(6, 1), 16);
            if (part == 0)
            {
                _SdRecord = Convert.ToInt32(command.Substring(7), 16) - 1;
                return Ascii("@R3000");
            }
            string record = SdRecords != null && _SdRecord >= 0 && _SdRecord < SdRecords.Count ? SdRecords[_SdRecord] : "";
            return Encoding.UTF8.GetBytes("@R30" + record + "\0" + "0" + "\r\n");
        }

        private int _SdRecord = -1;
    }
}
