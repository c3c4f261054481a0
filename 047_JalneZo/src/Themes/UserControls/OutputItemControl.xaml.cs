using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// SiO-X output choice (SelItemMoveClass_OUTPUT): one output or one Ether item.
    /// </summary>
    public partial class OutputItemControl : UserControl
    {
        public OutputItemControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The control closes its host window, so it must be placed inside a Window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
