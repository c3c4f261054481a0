/*
 * Dialog for adding or editing a controller; OK closes with DialogResult true, and Cancel closes
 * without a result, so ShowDialog returns false.
 */
using System.Windows;

namespace JalneZo.Wins
{
    /// <summary>
    /// コントローラの追加と編集: 名前、IPアドレス、ポート、型式、接続テストと名前の読出し (DataContext は ControllerDataClass)
    /// </summary>
    public partial class WinCtrlAdd : Window
    {
        public WinCtrlAdd()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
            // The type list shows every value of the CtrlTypeNo enumeration.
            cmbType.ItemsSource = System.Enum.GetValues(typeof(Common.ControllerDataClass.CtrlTypeNo));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
