using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// SiO-X multiple output choice (SelItemMoveClass_OUTPUT_Multi): checks on outputs and Ether items.
    /// </summary>
    public partial class OutputMultiItemsControl : UserControl
    {
        public OutputMultiItemsControl()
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
