using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// The main window's body: the file, search, add and connect commands of CommonData, the
    /// message log, and the controller of the selected tab (TabDisplayClass.DisplayData) with its
    /// functions. It takes its data from the window's DataContext, so it follows the selection.
    /// </summary>
    public partial class CtrlSioView : UserControl
    {
        public CtrlSioView()
        {
            InitializeComponent();
        }
    }
}
