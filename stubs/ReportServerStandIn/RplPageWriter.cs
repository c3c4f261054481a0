// Stand-in for the report server (a whole server, not rebuilt): writes the RPL stream (version
// 10.6) that the server's RPL renderer sends, with one section a page whose body holds a text
// box with the report's name. The report's own layout is not rendered.
using System;
using System.IO;
using System.Text;

namespace ReportServerStandIn
{
    internal static class RplPageWriter
    {
        public static byte[] Write(ReportDefinition report, int startPage, int endPage)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms, Encoding.Unicode);
            w.Write("RPLIF");
            w.Write((byte)10);
            w.Write((byte)6);
            w.Write(0);
            w.Write((byte)0);   // file
            w.Write((byte)2);   // version
            w.Write((byte)15);  // report name
            w.Write(report.Name);
            w.Write((byte)12);  // execution time
            w.Write(DateTime.Now.Ticks);
            w.Write((byte)0xFF);
            for (int page = startPage; page <= endPage; page++)
                WritePage(w, report);
            w.Write((byte)18);  // report state: no more pages
            w.Flush();
            return ms.ToArray();
        }

        private static void WritePage(BinaryWriter w, ReportDefinition report)
        {
            float width = (float)report.PageSettings.PaperSize.Width;
            float height = (float)report.PageSettings.PaperSize.Height;
            w.Write((byte)19);
            long page = w.BaseStream.Position;
            w.Write((byte)3);   // page layout
            WriteFloat(w, 0x10, height);
            WriteFloat(w, 0x11, width);
            WriteFloat(w, 0x12, (float)report.PageSettings.Margins.Top);
            WriteFloat(w, 0x13, (float)report.PageSettings.Margins.Left);
            WriteFloat(w, 0x15, (float)report.PageSettings.Margins.Right);
            WriteFloat(w, 0x14, (float)report.PageSettings.Margins.Bottom);
            w.Write((byte)0xFF);

            long section = w.BaseStream.Position;
            w.Write((byte)21);
            w.Write((byte)0x16);    // section properties: one column
            w.Write((byte)1);
            w.Write(1);
            w.Write((byte)0xFF);
            long bodyArea = w.BaseStream.Position;
            w.Write((byte)20);
            long body = w.BaseStream.Position;
            w.Write((byte)6);
            w.Write((byte)15);      // body properties, shared: ID
            w.Write((byte)0);
            w.Write((byte)1);
            w.Write("Body");
            w.Write((byte)0xFF);
            w.Write((byte)0xFF);
            long textBox = w.BaseStream.Position;
            w.Write((byte)7);
            w.Write((byte)15);      // text box properties: shared name, non-shared value
            w.Write((byte)0);
            w.Write((byte)2);
            w.Write("ReportName");
            w.Write((byte)0xFF);
            w.Write((byte)1);
            w.Write((byte)27);
            w.Write(report.Name);
            w.Write((byte)0xFF);
            w.Write((byte)0xFF);
            long textBoxEnd = WriteEnd(w, textBox);
            WriteMeasurements(w, body, width, 10, textBoxEnd);
            long bodyEnd = WriteEnd(w, body);
            WriteMeasurements(w, bodyArea, width, height, bodyEnd);
            long bodyAreaEnd = WriteEnd(w, bodyArea);
            WriteMeasurements(w, section, width, height, bodyAreaEnd);
            long sectionEnd = WriteEnd(w, section);
            WriteMeasurements(w, page, width, height, sectionEnd);
            WriteEnd(w, page);
        }

        private static void WriteFloat(BinaryWriter w, byte tag, float value)
        {
            w.Write(tag);
            w.Write(value);
        }

        /// <summary>
        /// The measurements of a parent's one child element: its bounds and where it ends.
        /// </summary>
        private static void WriteMeasurements(BinaryWriter w, long parent, float width, float height, long childEnd)
        {
            w.Write((byte)16);
            w.Write(parent);
            w.Write(1);
            w.Write(0f);
            w.Write(0f);
            w.Write(width);
            w.Write(height);
            w.Write(0);         // z-index
            w.Write((byte)0);   // state
            w.Write(childEnd);
        }

        private static long WriteEnd(BinaryWriter w, long start)
        {
            long end = w.BaseStream.Position;
            w.Write((byte)254);
            w.Write(start);
            w.Write((byte)0xFF);
            return end;
        }
    }
}
