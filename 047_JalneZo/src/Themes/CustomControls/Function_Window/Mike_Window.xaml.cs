/*
 * Window for a WaveDeviceClass passed in as DataContext and owned by the main window; however it
 * closes, it clears the device's Disp flag and its MikeWindow reference.
 */
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// Mike_Window.xaml の相互作用ロジック
    /// </summary>
    public partial class Mike_Window: Window
    {
        public Mike_Window()
        {
            InitializeComponent();
            Owner = MotoData.m_CommonData.MainW;
        }
        private void Window_Closed(object sender, System.EventArgs e)
        {
            // DataContext may be unset, and then the reset is skipped.
            if (this.DataContext != null)
            {
                ((WaveDeviceClass)this.DataContext).Disp = false;
                ((WaveDeviceClass)this.DataContext).MikeWindow = null;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
