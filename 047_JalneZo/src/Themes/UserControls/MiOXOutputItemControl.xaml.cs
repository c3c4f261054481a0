/*
 * Lists the Ether entries of the controller shown in the current tab and closes its host window
 * from two buttons, only one of which marks the dialog as accepted.
 */
using JalneZo.Wins;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// MiOXOutputItemControl.xaml の相互作用ロジック
    /// </summary>
    public partial class MiOXOutputItemControl : UserControl
    {
        public MiOXOutputItemControl()
        {
            InitializeComponent();
            // DisplayNo indexes lstCtrlData directly, so it must be a valid index when the control
            // is built; the Ether source is picked once here, and switching controllers later does
            // not rebind it.
            this.ether.ItemsSource = (MotoData.m_CommonData.lstCtrlData[MotoData.m_CommonData.TabDisplayData.DisplayNo].IOData).SiO_Data.Ether;
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set when the host window was opened with ShowDialog;
            // Button_Click_1 closes without setting it.
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
