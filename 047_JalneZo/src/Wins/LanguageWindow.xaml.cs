using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// 表示言語選択
    /// </summary>
    public partial class LanguageWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LanguageWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// ok
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Hide rather than Close keeps the window object, so the caller can read its selection
            // and show it again.
            this.DialogResult = true;
            this.Hide();
        }

        /// <summary>
        /// ng
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel hides without setting DialogResult, which stays false for the caller.
            this.Hide();
        }

    }
}
