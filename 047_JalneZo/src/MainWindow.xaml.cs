/*
 * Main window code-behind that prepares the shared MotoData.m_CommonData state at startup and
 * tears it down at shutdown. The constructor scales the app fonts, reads the ini config, switches
 * the language, localizes default text titles, binds the window to the shared data, registers
 * itself as MainW and restores the saved window bounds. After the first render it opens either a
 * file handed over in Common.SiOFile or the auto-start file. Closing asks for confirmation; once
 * closed it writes the config, saves the bounds, switches off every video and mic device,
 * disconnects and sets Common.CloseFlag.
 */
using C1.WPF.PdfViewer;

using MailKit.Net.Smtp;

using MimeKit;

using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Policy;
using System.Security.Principal;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;



namespace JalneZo
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Held as App so FontSize_Chenge can set the FontType_ properties, which the base
        /// Application type does not have.
        /// </summary>
        App app = App.Current as App;// AppクラスでFontType_40などを使いたいのでApp.Cast

        public MainWindow()
        {
            InitializeComponent();
            // 100 characters against the base of 80 gives a ratio of 1.25, so FontType_40 becomes
            // 50 and FontType_8 becomes 10.
            FontSize_Chenge(100);

            // The MiOX.txt marker is looked for next to the executing assembly; if it is absent,
            // MiOXVis is left unchanged.
            if (File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\MiOX.txt") == true)
            {
                MotoData.m_CommonData.MiOXVis = Visibility.Visible;

            }

            // The order matters: the config is read and the language switched before the loop
            // below renames titles with App.GetWord.
            MotoData.m_CommonData.Config.ReadIni(); //初期設定情報読み込み

            MotoData.m_CommonData.LanguageData.LanguageSwitch();
            // A fixed text title is treated as a default only if it equals some language's "テキスト"
            // word plus its 1-based index. For example, entry 0 titled with any dictionary's word
            // plus "1" becomes the current language's word plus "1", while custom titles are kept.
            for (int i = 0; i < MotoData.m_CommonData.FixTextDataList.Count; i++)
            {
                for (int k = 0; k < MotoData.m_CommonData.LanguageData.strLanguageCode.Count(); k++)
                {
                    string language_code = MotoData.m_CommonData.LanguageData.strLanguageCode[k].item;
                    ResourceDictionary language = new ResourceDictionary();
                    // A new dictionary is loaded from Lang_<code>.xaml for every language and
                    // every entry.
                    language.Source = new Uri("ResourceDictionary/" + "Lang_" + language_code + ".xaml", UriKind.Relative);
                    if (language["テキスト"].ToString() + (i + 1) == MotoData.m_CommonData.FixTextDataList[i].Title)
                    {
                        MotoData.m_CommonData.FixTextDataList[i].Title = App.GetWord("テキスト") + (i + 1);
                        // Stops at the first matching language, so each entry is renamed at most
                        // once.
                        break;
                    }
                }
            }


            this.DataContext = MotoData.m_CommonData; //データ連結
            // CtrlData is bound to the tab display data rather than the whole common data.
            this.CtrlData.DataContext = MotoData.m_CommonData.TabDisplayData.DisplayData; //データ連結

            CommonData.EnableDragDrop(this);

            MotoData.m_CommonData.MainW = this;

            // This runs after InitializeComponent, so the saved bounds override the sizes set in
            // the XAML.
            RecoverWindowBounds();
        }

        /// <summary>
        /// 文字量に応じて各フォントサイズを設定する関数(80文字を基準とした比率で変化)
        /// </summary>
        /// <param name="chenge_char_amount">文字量</param>
        public void FontSize_Chenge(int chenge_char_amount)
        {
            double font_percentage = chenge_char_amount / 80.0;
            // With the ratio of 1.25 from the constructor, FontSize_amount becomes 6.25.
            Common.FontSize_amount = font_percentage * 5;

            app.FontType_40 = (40 * font_percentage);
            app.FontType_25 = (25 * font_percentage);
            app.FontType_20 = (20 * font_percentage);
            app.FontType_18 = (18 * font_percentage);
            app.FontType_16 = (16 * font_percentage);
            app.FontType_15 = (15 * font_percentage);
            app.FontType_14 = (14 * font_percentage);
            app.FontType_13 = (13 * font_percentage);
            app.FontType_12 = (12 * font_percentage);
            app.FontType_11 = (11 * font_percentage);
            app.FontType_10 = (10 * font_percentage);
            app.FontType_9 = (9 * font_percentage);
            app.FontType_8 = (8 * font_percentage);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The config is written before the bounds are saved and before the device and
            // connection flags are cleared.
            MotoData.m_CommonData.Config.WriteIni(); //初期設定情報書き込み
            SaveWindowBounds();

            foreach (string key in MotoData.m_CommonData.VideoCameraData.lstVideoDevice.Keys)
            {
                MotoData.m_CommonData.VideoCameraData.lstVideoDevice[key].Disp = false;
            }
            foreach (string key in MotoData.m_CommonData.VideoCameraData.listMikeDevice.Keys)
            {
                MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Move = false;
                MotoData.m_CommonData.VideoCameraData.listMikeDevice[key].Disp = false;
            }
            MotoData.m_CommonData.ConnectionStatusData.Connect = false;
            Common.CloseFlag = true;
        }

        // See: https://stackoverflow.com/a/17422564
        // See: https://www.codeproject.com/Articles/34038/Saving-and-recovering-themes-and-window-size-betwee
        private void SaveWindowBounds()
        {
            var s = JalneZo.Properties.Settings.Default;
            // The maximized flag is captured first because the next line switches the window to
            // Normal before Left, Top, Width and Height are read.
            s.WindowMaximized = this.WindowState == WindowState.Maximized;
            this.WindowState = WindowState.Normal;
            s.WindowLeft = this.Left;
            s.WindowTop = this.Top;
            s.WindowWidth = this.Width;
            s.WindowHeight = this.Height;
            s.Save();
        }

        private void RecoverWindowBounds()
        {
            var s = JalneZo.Properties.Settings.Default;
            // Each saved value is applied only if it fits the screen. For example, a Left of 1800
            // with a width of 300 ends at 2100, which is not below a virtual width of 1920, so the
            // XAML Left is kept.
            if (s.WindowLeft >= 0 && (s.WindowLeft + s.WindowWidth) < SystemParameters.VirtualScreenWidth)
                this.Left = s.WindowLeft;
            if (s.WindowTop >= 0 && (s.WindowTop + s.WindowHeight) < SystemParameters.VirtualScreenHeight)
                this.Top = s.WindowTop;
            if (s.WindowWidth > 0 && s.WindowWidth <= SystemParameters.WorkArea.Width)
                this.Width = s.WindowWidth;
            if (s.WindowHeight > 0 && s.WindowHeight <= SystemParameters.WorkArea.Height)
                this.Height = s.WindowHeight;
            if (s.WindowMaximized)
                this.Loaded += (o, e) => WindowState = WindowState.Maximized;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            string open_file = Common.SiOFile;

            // .siaファイルが2重起動された場合
            if (open_file != "")
            {
                CommonData.ReadFile(open_file);
                MotoData.m_CommonData.ReadFileData.FilePath = Common.SiOFile;
                MotoData.m_CommonData.WindowTitleData.SetMainTitle();
            }
            // 自動接続するチェックボックスがオンの場合
            else if (MotoData.m_CommonData.AutoStartData.Ena)
            {
                // Connect is set only when ReadFile returns true, but the path and title are
                // updated either way.
                if (CommonData.ReadFile(MotoData.m_CommonData.AutoStartData.FilePath))
                {
                    MotoData.m_CommonData.ConnectionStatusData.Connect = true;
                }
                MotoData.m_CommonData.ReadFileData.FilePath = MotoData.m_CommonData.AutoStartData.FilePath;
                MotoData.m_CommonData.WindowTitleData.SetMainTitle();
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any answer other than Yes cancels the close, so Window_Closed does not run.
            if (MessageBox.Show(App.GetWord("終了します。よろしいですか？"), "", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                e.Cancel = true;
            }
        }
        private void ToggleButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
