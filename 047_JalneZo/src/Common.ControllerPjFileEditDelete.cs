/*
 * Loads I/O comment memos from a dropped file into the controller shown in the current tab, and
 * provides the commands that edit or delete that controller. ReadPjFile checks the file extension
 * against the controller type and picks a text encoding with FileReadTest. It then walks the text
 * with SkipFile, which consumes lines forward until it finds a header, so sections are matched
 * only in the order the code asks for them, and one missing header ends every later match. Parsed
 * comments collect in a fresh All_IO_Data and reach the controller only after the user confirms.
 * The edit and delete commands both act on the controller at TabDisplayData.DisplayNo, and they
 * repair references to it held in other controllers' functions and in the fixed-text list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Windows.Controls;
using System.Windows;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using C1.WPF.PdfViewer;
using MailKit.Net.Smtp;
using System.Windows.Media.Effects;
using Microsoft.WindowsAPICodePack.Dialogs;
using System.Security.Cryptography;
using MailKit.Security;
using MailKit.Net.Imap;
using MailKit;
using System.Windows.Media.Media3D;

#pragma warning disable CS0112
#pragma warning disable CS1998
#pragma warning disable CS1702
#pragma warning disable CS0219
#pragma warning disable CS1591

namespace JalneZo
{
    public partial class Common : INotifyPropertyChanged
    {
        public partial class ControllerDataClass : INotifyPropertyChanged
        {

            #region メソッド
            //ファイル読込
            public static bool ReadPjFile(string strFileName)
            {
                // blResult becomes true only on the path where the user confirms and the parsed
                // memos are handed to MemoDataIn. A wrong extension, a file with no section that
                // sets blSectionRead, or a cancelled confirmation all return false.
                bool blResult = false;
                // blCheck starts true, so a controller type other than the four listed below skips
                // the extension check entirely.
                bool blCheck = true;
                // The expected extension depends on the type of the controller in the current tab.
                // Path.GetExtension keeps the leading dot, and the comparison is ordinal and
                // case-sensitive, so "PLANT.MIO" is rejected for a MiO controller.
                if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiO)
                {
                    if (Path.GetExtension(strFileName) != ".mio")
                    {
                        blCheck = false;
                        // The message is built from two localized fragments with the expected
                        // extension placed literally between them.
                        System.Windows.MessageBox.Show(App.GetWord("コメントを反映するには、") + "mio" + App.GetWord("ファイルをドラッグしてください。"));
                    }
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.SiO)
                {
                    if (Path.GetExtension(strFileName) != ".sio")
                    {
                        blCheck = false;
                        System.Windows.MessageBox.Show(App.GetWord("コメントを反映するには、") + "sio" + App.GetWord("ファイルをドラッグしてください。"));
                    }
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.EldaRa)
                {
                    if (Path.GetExtension(strFileName) != ".eldara")
                    {
                        blCheck = false;
                        System.Windows.MessageBox.Show(App.GetWord("コメントを反映するには、") + "eldara" + App.GetWord("ファイルをドラッグしてください。"));
                    }
                }
                else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiOX)
                {
                    if (Path.GetExtension(strFileName) != ".miox")
                    {
                        blCheck = false;
                        System.Windows.MessageBox.Show(App.GetWord("コメントを反映するには、") + "miox" + App.GetWord("ファイルをドラッグしてください。"));
                    }
                }
                // Returning here means a mismatched file is never opened, and nothing is written
                // to the log beyond the message box already shown.
                if (!blCheck)
                {
                    return blCheck;
                }

                // strR is declared outside the try so the finally block can close it. It stays
                // null if FileReadTest throws first, for example on a missing file.
                StreamReader strR = null;
                // Every parsed memo is written into this new All_IO_Data rather than into the live
                // controller. Entries the file does not mention keep whatever values a new
                // All_IO_Data starts with, and the object is passed to MemoDataIn as a whole.
                All_IO_Data m_IO_Data = new All_IO_Data();
                // blSectionRead decides at the end whether the file counts as readable. Each
                // controller branch sets it only for particular sections, described at each
                // branch.
                bool blSectionRead = false;
                try
                {
                    // Only the chosen encoding is used here; the decoded text FileReadTest returns
                    // is discarded, and the file is read from disk a second time below.
                    FileReadTest(strFileName, out var enc);
                    // This StreamReader constructor also looks for a byte order mark, and a BOM in
                    // the file takes precedence over enc.
                    strR = new StreamReader(strFileName, enc);
                    //バイナリを文字列に変換した文字列を全て取得
                    var strTxt = strR.ReadToEnd();

                    // SkipFile and every ReadLine below share this one reader, so each call
                    // continues from where the previous one stopped.
                    StringReader reader = new StringReader(strTxt);

                    // strTxt is reused as the per-line buffer from here on.
                    strTxt = "";
                    // The MiO layout is read strictly in this order: global flags, inputs,
                    // outputs, Ether, then eight node blocks.
                    if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiO)
                    {
                        // Everything in the MiO branch hangs on this first header. If it is
                        // absent, SkipFile reads to the end of the text, nothing else is parsed,
                        // and the file is reported as damaged.
                        if (SkipFile(reader, "[MiO_GFLG_COMMENT]"))
                        {
                            // The line after each header holds the row count. int.Parse throws on
                            // anything non-numeric, and that exception ends parsing in the catch
                            // below.
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            // Row i is stored at index i by its position in the file. The number
                            // in field 0 of the row is not used as the index.
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                string[] strbuf = strTxt.Split(',');
                                // Rows with fewer than three comma-separated fields are skipped
                                // but still use up one of the counted rows. Field 1 is the
                                // comment, so "5,Pump start,1" puts "Pump start" at position i,
                                // and a comment that itself contains a comma keeps only the text
                                // before that comma.
                                if (strbuf.Length < 3) continue;
                                // An empty comment field leaves the memo at its starting value
                                // instead of overwriting it with an empty string.
                                if (strbuf[1] != "")
                                {
                                    // No bounds check is made here, so a count larger than
                                    // MiO_GFLAG throws an index error that lands in the catch.
                                    m_IO_Data.MiO_GFLAG[i].Memo = strbuf[1];
                                }
                            }
                            // The same header appears twice in a MiO file. Its first occurrence
                            // holds the input comments.
                            if (SkipFile(reader, "[MiO_IO_COMMENT]"))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    string[] strbuf = strTxt.Split(',');
                                    if (strbuf.Length < 3) continue;
                                    if (strbuf[1] != "")
                                    {
                                        m_IO_Data.MiO_IN[i].Memo = strbuf[1];
                                    }
                                }
                            }
                            // Because the reader is already past the first occurrence, this second
                            // match of the same header is the output block.
                            if (SkipFile(reader, "[MiO_IO_COMMENT]"))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    string[] strbuf = strTxt.Split(',');
                                    if (strbuf.Length < 3) continue;
                                    if (strbuf[1] != "")
                                    {
                                        m_IO_Data.MiO_OUT[i].Memo = strbuf[1];
                                    }
                                }
                            }
                            // MiO Ether comments are stored in the SiO_Data.Ether list, not in a
                            // MiO-specific list.
                            if (SkipFile(reader, "[MiO_Ether_COMMENT]"))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    string[] strbuf = strTxt.Split(',');
                                    if (strbuf.Length < 3) continue;
                                    if (strbuf[1] != "")
                                    {
                                        m_IO_Data.SiO_Data.Ether[i].Memo = strbuf[1];
                                    }
                                }
                            }
                            // This call moves past the first node input header, so at j = 0 the
                            // SkipFile inside the loop matches the next occurrence of that header.
                            SkipFile(reader, "[MiO_N1_INPUT_COMMENT]");
                            // The layout allows eight node blocks, each with input, output and
                            // flag sections in that order.
                            for (int j = 0; j < 8; j++)
                            {
                                // When no header is found, the rest of the text has been consumed,
                                // so every later node and section also comes up empty.
                                if (SkipFile(reader, "[MiO_N1_INPUT_COMMENT]"))
                                {
                                    // sBeforeTxt is the line read just before the matched header,
                                    // and it is taken as the node's ID name. For example, a line
                                    // "Conveyor A" followed by the header gives node j that name.
                                    // If the header is the very first line this call reads,
                                    // sBeforeTxt still holds a line from an earlier SkipFile call.
                                    m_IO_Data.MiO_ID_Data[j].ID_Name.Memo = sBeforeTxt;
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        string[] strbuf = strTxt.Split(',');
                                        if (strbuf.Length < 3) continue;
                                        if (strbuf[1] != "")
                                        {
                                            m_IO_Data.MiO_ID_Data[j].IN[i].Memo = strbuf[1];
                                        }
                                    }
                                }
                                // The output header is searched for even when the input header was
                                // not found, but by then the reader is at the end of the text, so
                                // it cannot match.
                                if (SkipFile(reader, "[MiO_N1_OUTPUT_COMMENT]"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        string[] strbuf = strTxt.Split(',');
                                        if (strbuf.Length < 3) continue;
                                        if (strbuf[1] != "")
                                        {
                                            m_IO_Data.MiO_ID_Data[j].OUT[i].Memo = strbuf[1];
                                        }
                                    }
                                }
                                if (SkipFile(reader, "[MiO_N1_FLG_COMMENT]"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        string[] strbuf = strTxt.Split(',');
                                        if (strbuf.Length < 3) continue;
                                        if (strbuf[1] != "")
                                        {
                                            // Node flag lists can hold fewer entries than the file
                                            // lists. Extra rows are dropped instead of raising an
                                            // index error.
                                            if (i < m_IO_Data.MiO_ID_Data[j].FLAG.Count)
                                            {
                                                m_IO_Data.MiO_ID_Data[j].FLAG[i].Memo = strbuf[1];
                                            }
                                        }
                                    }
                                }
                            }
                            // This is set as soon as the global flag section was found, whether or
                            // not any node section matched.
                            blSectionRead = true;
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.SiO)
                    {
                        // SiO sections are nested. Outputs are looked for only after inputs are
                        // found, and flags and Ether only after outputs. blSectionRead is set only when
                        // the flag or Ether section is found, so a file holding inputs and outputs
                        // alone counts as unreadable.
                        if (Path.GetExtension(strFileName) == ".sio")
                        {
                            if (SkipFile(reader, "[INPUTCOMMENT DATA]"))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                int mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    string[] strbuf = strTxt.Split(',');
                                    // SiO rows use the same layout as MiO rows: at least three
                                    // comma-separated fields, with the comment in field 1 and the
                                    // position setting the index.
                                    if (strbuf.Length < 3) continue;
                                    if (strbuf[1] != "")
                                    {
                                        m_IO_Data.SiO_Data.IN[i].Memo = strbuf[1];
                                    }
                                }
                                if (SkipFile(reader, "[OUTPUTCOMMENT DATA]"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        string[] strbuf = strTxt.Split(',');
                                        if (strbuf.Length < 3) continue;
                                        if (strbuf[1] != "")
                                        {
                                            m_IO_Data.SiO_Data.OUT[i].Memo = strbuf[1];
                                        }
                                    }
                                    if (SkipFile(reader, "[FLGCOMMENT DATA]"))
                                    {
                                        strTxt = reader.ReadLine();//コメント数取得
                                        mycnt = int.Parse(strTxt);
                                        for (int i = 0; i < mycnt; i++)
                                        {
                                            strTxt = reader.ReadLine();
                                            string[] strbuf = strTxt.Split(',');
                                            if (strbuf.Length < 3) continue;
                                            if (strbuf[1] != "")
                                            {
                                                // Flag rows past the end of the SiO flag list are
                                                // ignored, so a file listing more flags than the
                                                // controller has still loads.
                                                if (m_IO_Data.SiO_Data.FLAG.Count() > i)
                                                    m_IO_Data.SiO_Data.FLAG[i].Memo = strbuf[1];
                                            }
                                        }
                                        // The flag section alone is enough to accept the file,
                                        // even if the Ether section below is missing.
                                        blSectionRead = true;
                                    }

                                    // Ether is looked for after the flag section. If the flag
                                    // header was missing, the reader has already reached the end
                                    // of the text, so this search also fails.
                                    if (SkipFile(reader, "[EtherCOMMENT DATA]"))
                                    {
                                        strTxt = reader.ReadLine();//コメント数取得
                                        mycnt = int.Parse(strTxt);
                                        for (int i = 0; i < mycnt; i++)
                                        {
                                            strTxt = reader.ReadLine();
                                            string[] strbuf = strTxt.Split(',');
                                            if (strbuf.Length < 3) continue;
                                            if (strbuf[1] != "")
                                            {
                                                // Ether rows past the end of the list are ignored,
                                                // in the same way as the flag rows above.
                                                if (m_IO_Data.SiO_Data.Ether.Count() > i)
                                                    m_IO_Data.SiO_Data.Ether[i].Memo = strbuf[1];
                                            }
                                        }
                                        blSectionRead = true;
                                    }
                                }
                            }
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.EldaRa)
                    {
                        // EldaRa files differ from the older formats. The header has no brackets,
                        // and each line after the count is the whole comment, with no index field
                        // and no comma splitting. A count of 0 reads nothing but still marks the
                        // section as found.
                        if (SkipFile(reader, "MEMO_IN"))
                        {
                            // In an EldaRa file, each section header is followed by a count line
                            // and then exactly that many comment lines.
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                // The whole line becomes the memo, commas included. If the text
                                // ends early, ReadLine returns null and null is what gets
                                // assigned.
                                m_IO_Data.SiO_Data.IN[i].Memo = strTxt;
                            }
                            // Outputs are looked for only once the input section was found, and
                            // every later EldaRa section sits inside this block.
                            if (SkipFile(reader, "MEMO_OUT"))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    m_IO_Data.SiO_Data.OUT[i].Memo = strTxt;
                                }
                                // Each remaining section is searched for starting where the
                                // previous search stopped. A missing MEMO_FLAG therefore consumes
                                // the rest of the text, so ETHER, TIMER, COUNTER and SERIAL are
                                // not found either.
                                if (SkipFile(reader, "MEMO_FLAG"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        m_IO_Data.SiO_Data.FLAG[i].Memo = strTxt;
                                    }
                                    blSectionRead = true;
                                }

                                if (SkipFile(reader, "MEMO_ETHER"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        m_IO_Data.SiO_Data.Ether[i].Memo = strTxt;
                                    }
                                    blSectionRead = true;
                                }

                                if (SkipFile(reader, "MEMO_TIMER"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        // Timer memos go into the top-level TMR list, shared with
                                        // the MiOX branch below.
                                        m_IO_Data.TMR[i].Memo = strTxt;
                                    }
                                    blSectionRead = true;
                                }

                                if (SkipFile(reader, "MEMO_COUNTER"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        // Counter memos go into the top-level CNT list.
                                        m_IO_Data.CNT[i].Memo = strTxt;
                                    }
                                    blSectionRead = true;
                                }


                                if (SkipFile(reader, "MEMO_SERIAL"))
                                {
                                    strTxt = reader.ReadLine();//コメント数取得
                                    mycnt = int.Parse(strTxt);
                                    for (int i = 0; i < mycnt; i++)
                                    {
                                        strTxt = reader.ReadLine();
                                        // Only serial rows that fit the SER list are stored; the
                                        // rest are read and dropped.
                                        if (m_IO_Data.SER.Count > i)
                                        {
                                            m_IO_Data.SER[i].Memo = strTxt;
                                        }
                                    }
                                    blSectionRead = true;
                                }
                            }
                        }
                    }
                    else if (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlType == CtrlTypeNo.MiOX)
                    {
                        // A MiOX file has sixteen node blocks, all input sections first, then all
                        // outputs, then all flags. Headers are compared as whole lines, so
                        // "MEMO_IN1" never matches "MEMO_IN10".
                        for (int j = 0; j < 16; j++)
                        {
                            // If, for example, MEMO_IN3 is absent, this search consumes the rest
                            // of the text. Every later node and global section then fails,
                            // blSectionRead stays false, and the file is rejected.
                            if (SkipFile(reader, "MEMO_IN" + (j + 1).ToString()))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                int mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    // The counts are not checked against the node's IN list, so an
                                    // oversized count throws an index error that is handled in the
                                    // catch.
                                    m_IO_Data.MiOX_ID_Data[j].IN[i].Memo = strTxt;
                                }
                            }
                        }
                        for (int j = 0; j < 16; j++)
                        {
                            // The output headers are searched only after all sixteen input
                            // searches, so output sections must come after every input section.
                            if (SkipFile(reader, "MEMO_OUT" + (j + 1).ToString()))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                int mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    m_IO_Data.MiOX_ID_Data[j].OUT[i].Memo = strTxt;
                                }
                            }
                        }
                        for (int j = 0; j < 16; j++)
                        {
                            // The node flag sections are the last per-node data expected before
                            // the global sections.
                            if (SkipFile(reader, "MEMO_FLAG" + (j + 1).ToString()))
                            {
                                strTxt = reader.ReadLine();//コメント数取得
                                int mycnt = int.Parse(strTxt);
                                for (int i = 0; i < mycnt; i++)
                                {
                                    strTxt = reader.ReadLine();
                                    m_IO_Data.MiOX_ID_Data[j].FLAG[i].Memo = strTxt;
                                }
                            }
                        }


                        // Node sections alone do not set blSectionRead. At least one of the global
                        // sections from here down must be present for the file to be accepted.
                        if (SkipFile(reader, "MEMO_GFLAG"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                // Global flag memos go into MiOX_FLAG, which is separate from the
                                // per-node FLAG lists.
                                m_IO_Data.MiOX_FLAG[i].Memo = strTxt;
                            }
                            blSectionRead = true;
                        }

                        if (SkipFile(reader, "MEMO_ETHER"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                // MiOX Ether memos use the SiO_Data.Ether list, as the MiO and SiO
                                // formats do.
                                m_IO_Data.SiO_Data.Ether[i].Memo = strTxt;
                            }
                            blSectionRead = true;
                        }

                        if (SkipFile(reader, "MEMO_TIMER"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                m_IO_Data.TMR[i].Memo = strTxt;
                            }
                            blSectionRead = true;
                        }

                        if (SkipFile(reader, "MEMO_COUNTER"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                m_IO_Data.CNT[i].Memo = strTxt;
                            }
                            blSectionRead = true;
                        }


                        // In MEMO_ID, row i names node i. Rows past the number of nodes are
                        // dropped.
                        if (SkipFile(reader, "MEMO_ID"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                if (m_IO_Data.MiOX_ID_Data.Count > i)
                                {
                                    m_IO_Data.MiOX_ID_Data[i].ID_Name.Memo = strTxt;
                                }
                            }
                            blSectionRead = true;
                        }

                        // The two serial sections are read in order, MEMO_SERIAL1 before
                        // MEMO_SERIAL2.
                        if (SkipFile(reader, "MEMO_SERIAL1"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                if (m_IO_Data.SER.Count > i)
                                {
                                    m_IO_Data.SER[i].Memo = strTxt;
                                }
                            }
                            blSectionRead = true;
                        }

                        if (SkipFile(reader, "MEMO_SERIAL2"))
                        {
                            strTxt = reader.ReadLine();//コメント数取得
                            int mycnt = int.Parse(strTxt);
                            for (int i = 0; i < mycnt; i++)
                            {
                                strTxt = reader.ReadLine();
                                if (m_IO_Data.SER.Count > i)
                                {
                                    m_IO_Data.SER2[i].Memo = strTxt;
                                }
                            }
                            blSectionRead = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any parse or read error, such as a non-numeric count or a missing row, is
                    // logged with the file name and stops parsing. blSectionRead keeps whatever value it
                    // had reached, so sections read before the error can still be offered for
                    // loading.
                    MotoData.m_CommonData.LogOutDisp.LogOut("[" + strFileName + "] " + ex.Message, Common.LogoutClass.MessageType.Error);
                }
                finally
                {
                    // The stream is closed whether parsing succeeded, threw, or ended early.
                    if (strR != null)
                    {
                        strR.Close();
                    }
                }


                // Reaching this point with blSectionRead true is enough to offer the load, even if
                // an exception stopped parsing part-way through.
                if (blSectionRead == true)
                {
                    // The prompt names the target controller. Any answer other than OK, including
                    // closing the box, cancels the load.
                    if (System.Windows.MessageBox.Show("[" + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + "]" + App.GetWord("にコメントデータを読み込みます。よろしいですか？"), "", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    {
                        // On cancel, the parsed data is simply discarded. The controller is
                        // untouched and only an information entry is logged.
                        MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + " " + App.GetWord("メモの読出しを中断しました。"), Common.LogoutClass.MessageType.Information);
                        return blResult;
                    }
                    // The parsed memos are handed to the live controller's IOData here.
                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MemoDataIn(m_IO_Data);
                    blResult = true;
                }
                else
                {
                    // Reached when no section that sets blSectionRead was found. This also covers an SiO
                    // controller whose file has no matching sections.
                    MotoData.m_CommonData.LogOutDisp.LogOut("[" + strFileName + "] " + App.GetWord("ファイルが破損しているため、開くことができません。"), Common.LogoutClass.MessageType.Error);
                    // The error has already been logged, so the method returns false without
                    // prompting the user.
                    return blResult;
                }

                if (blResult)
                {
                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData.MemoDataIn(m_IO_Data);
                    MotoData.m_CommonData.LogOutDisp.LogOut(App.GetWord("接続先：") + MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].CtrlName + " " + App.GetWord("メモの読出しが終了しました。"), Common.LogoutClass.MessageType.Information);
                }
                else
                {
                    MotoData.m_CommonData.LogOutDisp.LogOut("[" + strFileName + "] " + App.GetWord("ファイルが破損しているため、開くことができません。"), Common.LogoutClass.MessageType.Error);
                    blResult = false;
                }
                // True only when the user accepted the load.
                return blResult;
            }

            /// <summary>
            /// sBeforeTxt is static, so it is shared by every SkipFile call in the process and
            /// keeps the last non-matching line read by whichever call ran most recently.
            /// </summary>
            static string sBeforeTxt = "";
            /// <summary>
            /// SkipFile reads lines until one equals strFind and returns true, leaving the reader
            /// on the line after the header. At the end of the text it returns false with every
            /// remaining line consumed, which is why a single missing header blocks all later
            /// searches on the same reader.
            /// </summary>
            private static bool SkipFile(StringReader rs, string strFind)
            {
                bool blfind = false;
                // Peek returns -1 at the end of the text. An empty string ends the loop at once,
                // and the method returns false.
                while (rs.Peek() > -1)
                {
                    string buffer = rs.ReadLine();
                    // The match is on the whole line and is case-sensitive, so a header with
                    // trailing spaces is not found.
                    if (buffer == strFind)
                    {
                        blfind = true;
                        break;
                    }
                    // Only non-matching lines are stored, so after a match sBeforeTxt holds the
                    // line directly above the header.
                    sBeforeTxt = buffer;
                }
                return blfind;
            }

            /// <summary>
            /// FileReadTest decodes the whole file with each candidate code page and keeps the one
            /// whose result is shortest when re-encoded as UTF-8. It returns that text and, through
            /// enc, the matching Encoding.
            /// </summary>
            static string FileReadTest(string path, out Encoding enc)
            {
                // フォールバック発生を検知するかをエンコード毎に設定するクロージャー
                var replacement = new System.Text.DecoderReplacementFallback("\uFFFD[FALLBACK]");
                // Encodings returned by GetEncoding are read-only, so each one is cloned before
                // its DecoderFallback is replaced.
                Func<int, Encoding> GetEnc = cp =>
                {
                    var e = (Encoding)Encoding.GetEncoding(cp).Clone();
                    // Every undecodable byte sequence becomes the fallback marker, which takes 13
                    // bytes in UTF-8. Invalid sequences therefore inflate the length measured
                    // below and push a badly fitting code page out of the running.
                    e.DecoderFallback = replacement;
                    return e;
                };
                // テスト用エンコード→自動判定・順序の決定
                int[] cps = new[] {
                   65001, // UTF-8 (BOMなし)
                   932, // SHIFT_JIS(CP932)
                    1200,   // UTF-16BE/LE は区別しない
                    1201,   // UTF-16BE/LE は区別しない
                   51932, // EUC-JP(CP51932)
               };

                // 尤度情報の格納用
                int minCodeLen = int.MaxValue;
                // enc stays null only if the candidate list is empty. For any file, including an
                // empty one, the first candidate sets it.
                string minCodeResult = null;
                enc = null;

                // The whole file is loaded into memory for the trial decodes.
                var bytes = File.ReadAllBytes(path); // ファイルを開いて byte[] 形式で取得

                foreach (var cp in cps) // エンコードフォールバック判定ループ
                {
                    var candidate = GetEnc(cp);  // フォールバック有効化したEncodingクラスを取得
                    // Decoding itself does not throw on bad input, because of the replacement
                    // fallback.
                    var decoded = candidate.GetString(bytes);  // 一旦文字列に変換

                    //-------尤度判定-------
                    var destBytes = Encoding.UTF8.GetByteCount(decoded);
                    // The comparison is strictly less-than, so on a tie the code page listed
                    // earlier wins. A 100-byte ASCII file measures 100 under both UTF-8 and 932
                    // and keeps UTF-8. Decoded as UTF-16, its 50 resulting characters take about
                    // 150 bytes in UTF-8, so it loses.
                    if (destBytes < minCodeLen)
                    {
                        minCodeLen = destBytes;
                        minCodeResult = decoded;
                        // The Encoding handed back is the clone with the replacement fallback, so
                        // the StreamReader that uses it also substitutes the marker for bad bytes.
                        enc = candidate;
                    }
                }

                return minCodeResult;
            }

            #endregion

            #region I/Fメソッド

            /// <summary>
            /// データ変更通知プロパティ
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// CallerMemberName fills in the calling property's name, so setters can call this with
            /// no argument.
            /// </summary>
            private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// CtrlEditCommander edits the controller in the current tab through a dialog on a copy
            /// and writes the copy back only when the dialog returns one. A change of controller
            /// type also prunes its functions and clears their I/O selections.
            /// </summary>
            private class CtrlEditCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    // The command is always enabled, and CanExecuteChanged is never raised in this
                    // class.
                    return true;
                }
                public event System.EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    // Working on a copy means the dialog can be abandoned without the live
                    // controller changing.
                    ControllerDataClass TempCtrlData = new ControllerDataClass();
                    TempCtrlData.In(MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo]);
                    // The type is captured before the dialog so a type change can be detected
                    // afterwards.
                    CtrlTypeNo OldType = TempCtrlData.CtrlType;
                    // A null result means the dialog produced nothing to apply, and the live
                    // controller stays as it was.
                    TempCtrlData = CommonData.CtrlStatusWindowShow(TempCtrlData);
                    if (TempCtrlData != null)
                    {
                        if (OldType != TempCtrlData.CtrlType)
                        {
                            // Answering No returns before In is called, so none of the dialog's
                            // edits, such as a new name, are applied either.
                            if (System.Windows.MessageBox.Show(App.GetWord("コントローラタイプを変更すると、一部の設定が初期化されます。") + "\r\n" + App.GetWord("よろしいですか？"), "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                            {
                                return;
                            }

                            // The I/O selections are cleared on every function, including the ones
                            // the loop below keeps.
                            for (int i = 0; i < MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Count; i++)
                            {
                                MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData[i].IO_ONOFFClass.Clear();
                            }
                            // sCnt is fixed before any removal, so the loop runs once per original
                            // function while j walks the shrinking list.
                            int sCnt = MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.Count;
                            // Removal uses a separate index j, which advances only when an item is
                            // kept, so RemoveAt never skips the element that shifts into the freed
                            // slot. For a new type other than EldaRa or MiOX, only functions of type
                            // 11 survive. For EldaRa or MiOX, all functions are kept.
                            for (int i = 0, j = 0; i < sCnt; i++)
                            {
                                if (TempCtrlData.CtrlType != CtrlTypeNo.EldaRa && TempCtrlData.CtrlType != CtrlTypeNo.MiOX && MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData[j].FunctionType != EM_FUNCTION_SIGNALOUT)
                                {
                                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].FunctionData.RemoveAt(j);
                                }
                                else
                                {
                                    j++;
                                }
                            }
                        }
                        // The edited copy is copied into the live controller only after the
                        // function list has been pruned.
                        MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].In(TempCtrlData);

                        // Fixed-text entries for barcode and I/O functions that belong to this
                        // controller, matched by GUID, get the new controller name as their
                        // prefix.
                        for (int i = 0; i < MotoData.m_CommonData.FixTextDataList.Count; i++)
                        {
                            for (int j = 0; j < MotoData.m_CommonData.FixTextDataList[i].AllData.Count; j++)
                            {
                                if ((MotoData.m_CommonData.FixTextDataList[i].AllData[j].FuncID == EM_FUNCTION_BARCODE ||
                                    MotoData.m_CommonData.FixTextDataList[i].AllData[j].FuncID == EM_FUNCTION_IO) &&
                                    MotoData.m_CommonData.FixTextDataList[i].AllData[j].CtGuid ==
                                    MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].GUID)
                                {
                                    // The text before the first "[" is replaced by the new name,
                                    // so "Press1[IN 3]" becomes "Line2[IN 3]" when the name
                                    // changes to Line2. The comment must contain "["; otherwise
                                    // IndexOf returns -1, which String.Remove rejects.
                                    MotoData.m_CommonData.FixTextDataList[i].AllData[j].FunctionComment =
                                        MotoData.m_CommonData.FixTextDataList[i].AllData[j].FunctionComment.Remove(0,
                                            MotoData.m_CommonData.FixTextDataList[i].AllData[j].FunctionComment.IndexOf("["));
                                    MotoData.m_CommonData.FixTextDataList[i].AllData[j].FunctionComment =
                                        TempCtrlData.CtrlName + MotoData.m_CommonData.FixTextDataList[i].AllData[j].FunctionComment;
                                }
                            }
                        }
                        // DisplayNo is assigned its own value, so whatever work its setter does
                        // runs again for the edited controller.
                        MotoData.m_CommonData.TabDisplayData.DisplayNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                    }
                }
            }
            /// <summary>
            /// CtrlDeleteCommander removes the controller in the current tab. Before the removal it
            /// repoints or clears every function and fixed-text entry that refers to it, and
            /// afterwards it picks a new tab.
            /// </summary>
            private class CtrlDeleteCommander : ICommand
            {
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                public event System.EventHandler CanExecuteChanged;
                public void Execute(object parameter)
                {
                    // The index is captured first because DisplayNo is changed before the list
                    // entry is removed.
                    int iDispNo = MotoData.m_CommonData.TabDisplayData.DisplayNo;
                    // Every controller's functions are scanned, including the one being deleted,
                    // because functions can refer to other controllers by index.
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                    {
                        for (int j = 0; j < MotoData.m_CommonData.lstCtrlData[i].FunctionData.Count; j++)
                        {
                            if (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_SIGNALOUT)
                            {
                                FuncClass_SignalOut temp = (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as FuncClass_SignalOut);
                                // When deleting index 2, a CtrlNo of 2 is reset to 0, a CtrlNo of
                                // 5 becomes 4, and a CtrlNo of 1 is left alone.
                                if (temp.CtrlNo == iDispNo)
                                {
                                    temp.CtrlNo = 0;
                                }
                                else if (iDispNo < temp.CtrlNo && temp.CtrlNo != 0)
                                {
                                    temp.CtrlNoMinus(temp.CtrlNo - 1);
                                }
                            }
                            // Both Excel function types are handled through the
                            // FuncClass_CtToExcel type.
                            if (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_EXCELTOCT || MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_CTTOEXCEL)
                            {
                                // A reference to the deleted controller is cleared to -1 and its
                                // item selection is emptied.
                                if (iDispNo == (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.CtNo = -1;
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.ItemData.Clear();
                                }
                                // This check must follow the one above. In the reverse order,
                                // deleting 2 would turn a CtNo of 3 into 2 and then wrongly clear
                                // it as if it pointed at the deleted controller. After the clear,
                                // CtNo is -1 and cannot pass this test.
                                if (iDispNo < (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.CtNo = (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_CtToExcel).ControllerData.CtNo - 1;
                                }

                            }
                            if (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_ENTER)
                            {
                                // Enter functions follow the same clear-then-shift rule as the
                                // Excel functions.
                                if (iDispNo == (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.CtNo = -1;
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.ItemData.Clear();
                                }
                                if (iDispNo < (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.CtNo = (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Enter).ControllerData.CtNo - 1;
                                }

                            }
                            if (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_BARCODE)
                            {
                                // Barcode functions follow the same clear-then-shift rule as well.
                                if (iDispNo == (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.CtNo = -1;
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.ItemData.Clear();
                                }
                                if (iDispNo < (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.CtNo)
                                {
                                    (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.CtNo = (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as Common.FuncClass_Barcode).ControllerData.CtNo - 1;
                                }

                            }
                        }
                    }

                    //タッチパネルの固定文言情報削除
                    for (int i = 0; i < MotoData.m_CommonData.FixTextDataList.Count; i++)
                    {
                        // This runs before RemoveAt, because the match reads the GUID of the
                        // controller still stored at iDispNo.
                        for (int j = 0; j < MotoData.m_CommonData.FixTextDataList[i].AllData.Count; j++)
                        {
                            if ((MotoData.m_CommonData.FixTextDataList[i].AllData[j].FuncID == EM_FUNCTION_BARCODE ||
                                MotoData.m_CommonData.FixTextDataList[i].AllData[j].FuncID == EM_FUNCTION_IO) &&
                                MotoData.m_CommonData.FixTextDataList[i].AllData[j].CtGuid ==
                                MotoData.m_CommonData.lstCtrlData[iDispNo].GUID)
                            {
                                MotoData.m_CommonData.FixTextDataList[i].AllData[j].Clear();
                            }
                        }
                    }

                    // DisplayNo is set to -1 before the removal, so it never holds the index being
                    // removed while the list changes, and it stays -1 if the list ends up empty.
                    MotoData.m_CommonData.TabDisplayData.DisplayNo = -1;
                    // Every controller after iDispNo moves down one place, which is why the
                    // indices above were shifted first.
                    MotoData.m_CommonData.lstCtrlData.RemoveAt(iDispNo);
                    if (MotoData.m_CommonData.lstCtrlData.Count != 0)
                    {
                        // The next controller slides into the freed index and is selected. If the
                        // last one was deleted, the one before it is selected. With three
                        // controllers, deleting index 2 selects 1, and deleting index 0 selects 0.
                        if (MotoData.m_CommonData.lstCtrlData.Count != iDispNo)
                        {
                            MotoData.m_CommonData.TabDisplayData.DisplayNo = iDispNo;
                        }
                        else
                        {
                            MotoData.m_CommonData.TabDisplayData.DisplayNo = iDispNo - 1;
                        }
                    }

                    //接点出力・アナログ表示（他コントローラ）の番号修正
                    for (int i = 0; i < MotoData.m_CommonData.lstCtrlData.Count; i++)
                    {
                        for (int j = 0; j < MotoData.m_CommonData.lstCtrlData[i].FunctionData.Count; j++)
                        {
                            // I/O display functions in the remaining controllers run GetCtNo after
                            // the list has shrunk, so they see the new indices.
                            if (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j].FunctionType == EM_FUNCTION_IO)
                            {
                                FuncClass_Display temp = (MotoData.m_CommonData.lstCtrlData[i].FunctionData[j] as FuncClass_Display);
                                temp.GetCtNo();
                            }
                        }
                    }
                }
            }

            private partial class AddFunctionCommander : ICommand
            {
                /// <summary>
                /// Adding a function is always allowed, as far as this class is concerned.
                /// </summary>
                public bool CanExecute(object parameter)
                {
                    return true;
                }
                /// <summary>
                /// CanExecuteChanged is never raised here, so WPF keeps the command enabled.
                /// </summary>
                public event System.EventHandler CanExecuteChanged;
            }
        }
        #endregion

    }

}
