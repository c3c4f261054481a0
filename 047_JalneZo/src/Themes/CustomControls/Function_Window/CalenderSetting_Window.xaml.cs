/*
 * A dialog owned by the main window whose file menu binds to the shared common data; OK closes it
 * with DialogResult true.
 */
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public partial class CalenderSetting_Window : Window
    {
        public CalenderSetting_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;

            fileMenu.DataContext = MotoData.m_CommonData;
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
