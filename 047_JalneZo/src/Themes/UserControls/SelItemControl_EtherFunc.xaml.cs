using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// Ether item choice shown by SelItemWindow_EtherFunc; OK and Cancel close the window with
    /// their dialog result.
    /// </summary>
    public partial class SelItemControl_EtherFunc : UserControl
    {
        public SelItemControl_EtherFunc()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }
    }
}
