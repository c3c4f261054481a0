using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// MiO-X multiple output choice (SelItemMoveClass_OUTPUT_Multi): checks on Ether items and the outputs of each ID.
    /// </summary>
    public partial class MiOXOutputMultiItemsControl : UserControl
    {
        public MiOXOutputMultiItemsControl()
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
