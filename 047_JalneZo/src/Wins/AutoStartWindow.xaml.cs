using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// AutoStartWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoStartWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoStartWindow()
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
            // Setting DialogResult already closes a modal window, so Close only matters if the
            // window was not shown with ShowDialog.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// ng
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
