using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// MiO multiple output choice (SelItemMoveClass_OUTPUT_Multi): checks on MiO outputs and the outputs of each ID.
    /// </summary>
    public partial class MiOOutputMultiItemsControl : UserControl
    {
        public MiOOutputMultiItemsControl()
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
