using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// FileGenerateWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FileGenerateWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileGenerateWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// 生成 ok
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // True tells the caller to go ahead with generation; cancel leaves it false.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// 生成 ng
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
