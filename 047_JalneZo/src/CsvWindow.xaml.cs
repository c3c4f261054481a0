/*
 * Window that reads a text file line by line and hands the lines to the CsvData control. On first
 * render it takes the FuncClass_LogOut passed as DataContext and resolves the file path from it.
 * It then swaps in a new CsvDispClass holding that path and runs the same load as the browse
 * button. The file is read with a detected encoding and read again as Shift_JIS if a replacement
 * character appears. Closing the window clears csvWindow on the log item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace JalneZo
{
    /// <summary>
    /// CsvWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class CsvWindow : Window
    {
        /// <summary>
        /// Set in Window_ContentRendered and used by Window_Closed, so it is null until the window
        /// has rendered.
        /// </summary>
        private Common.FuncClass_LogOut funcClass_LogOut;
        public Common.CsvDispClass CsvDispClass = new Common.CsvDispClass();

        public CsvWindow()
        {
            InitializeComponent();
            // Owning the window keeps it in front of the main window and minimizes it along with
            // it.
            Owner = MotoData.m_CommonData.MainW;
        }
        /// <summary>
        /// 参照ボタンクリック時のファイル読み出しと表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // If txt does not name an existing file, nothing is read and CsvData keeps its current
            // lines.
            if (File.Exists(txt.Text) == true)
            {
                List<string> TempList = new List<string>();

                //UTF8
                var encInfo = UtfUnknown.CharsetDetector.DetectFromFile(txt.Text);
                // UTF-8 is the fallback when the detector reports no charset.
                var Encoding = System.Text.Encoding.UTF8;
                if (encInfo.Detected != null)
                {
                    Encoding = encInfo.Detected.Encoding;
                }

                // Stays true until a line with a replacement character is read, which also ends
                // that pass early.
                bool bError = true;
                // At most two passes: the first uses the detected encoding, and the second runs
                // with Shift_JIS only if the first hit a replacement character.
                for (int i = 0; i < 2; i++)
                {
                    using (var file = new FileStream(txt.Text,
                                  FileMode.Open,
                                  FileAccess.Read,
                                  FileShare.ReadWrite))
                    using (TextReader _txtReader = new StreamReader(file, Encoding))
                    {
                        while (true)
                        {
                            string line = _txtReader.ReadLine();
                            if (line == null)
                            {
                                break;
                            }

                            TempList.Add(line);
                            if (line.Contains("�"))
                            {
                                bError = false;
                                break;
                            }
                        }
                        //読んだファイルが正しくない場合2回目はShiftJis
                        if (i == 0 && bError == false)
                        {
                            // Lines from the failed pass are dropped so the Shift_JIS pass starts
                            // from an empty list.
                            TempList.Clear();
                            Encoding = System.Text.Encoding.GetEncoding("Shift_JIS");
                        }
                        else
                        {
                            // Reached on a clean first pass or on any second pass. On the second
                            // pass the list still stops at the first bad line, and that line is
                            // included.
                            CsvData.strReceiveData = TempList;
                            CsvData.Update();
                            break;
                        }
                    }
                }
            }
        }
        private void Window_Closed(object sender, EventArgs e)
        {
            funcClass_LogOut.csvWindow = null;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Common.CsvDispClass CsvDispClass = new Common.CsvDispClass();

            // FileNo 0 uses the item's own FilePath. Any other value reads m_sFilePath_Connect
            // from FileGenerateData at FileIndex.
            if (((Common.FuncClass_LogOut)DataContext).FileNo == 0)
            {
              CsvDispClass.FilePath = ((Common.FuncClass_LogOut)DataContext).FilePath;
            }
            else
            {
              CsvDispClass.FilePath = MotoData.m_CommonData.FileGenerateData[((Common.FuncClass_LogOut)DataContext).FileIndex].m_sFilePath_Connect;
            }
            // The log item has to be taken from DataContext here, before the next line replaces
            // it.
            funcClass_LogOut = ((Common.FuncClass_LogOut)DataContext);
            DataContext = (CsvDispClass);
            txt.DataContext = (CsvDispClass);
            Sansyo.DataContext = (CsvDispClass);

            // Loads right away with the path just set. Button_Click reads neither argument, so
            // null is passed for both.
            Button_Click(null, null);
        }

        private void CsvData_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// テスト用データクラス
        /// </summary>
        public class MyDataModel
        {
            public string[] Data { get; set; }
        }
    }
}
