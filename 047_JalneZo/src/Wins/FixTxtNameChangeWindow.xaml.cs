/*
 * Dialog that renames a text data entry; its fields come from XAML bindings and the code only sets
 * the owner and closes with a result.
 */
using System.Windows;

namespace JalneZo.Wins
{
    /// <summary>
    /// 文字列データの名前の変更 (DataContext は FixTextDataListClass)
    /// </summary>
    public partial class FixTxtNameChangeWindow : Window
    {
        public FixTxtNameChangeWindow()
        {
            InitializeComponent();
            // With the main window as owner, the dialog stays in front of it.
            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }
    }
}
