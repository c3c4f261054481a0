/*
 * Message window owned by the main window. Once its native handle exists, it clears WS_SYSMENU in
 * the window style, which removes the system menu and the title-bar close button. Closing clears
 * the shared MsgsWindow reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace JalneZo.Wins
{
    /// <summary>
    /// MsgWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MsgWindow : Window
    {
        // ビット定義
        private const int GWL_STYLE = -16;
        /// <summary>
        /// Win32 style bit for the system menu. Clearing it also hides the caption buttons.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        // ウィンドウスタイル取得API
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        // ウィンドウスタイル設定API
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// SourceInitialized is the first point at which the native handle exists; the constructor
        /// is too early for GetWindowLong.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The base call runs first so that SourceInitialized subscribers still fire.
            base.OnSourceInitialized(e);

            // ウィンドウハンドルを取得
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            // ウィンドウスタイルを取得
            int oldStyle = GetWindowLong(hWnd, GWL_STYLE);

            // ボタンの無効化
            int newStyle = oldStyle & (~WS_SYSMENU);

            // ウィンドウスタイルを再設定
            SetWindowLong(hWnd, GWL_STYLE, newStyle);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MsgWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// OK
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 画面 クローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Lets the shared message data see that no message window is open.
            MotoData.m_CommonData.MessageText.MsgsWindow = null;
        }
    }
}
