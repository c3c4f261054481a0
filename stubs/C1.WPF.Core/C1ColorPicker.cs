// Stand-in for the shared controls library's colour picker (C1.WPF.Extended.C1ColorPicker), holding only what
// the Gantt dialogs (015) call: the selected colour and whether its drop-down is open.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace C1.WPF.Extended
{
    /// <summary>
    /// Picks a colour from a drop-down.
    /// </summary>
    public partial class C1ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(C1ColorPicker), new PropertyMetadata(Colors.Black));

        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(C1ColorPicker), new PropertyMetadata(false));

        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public bool IsDropDownOpen
        {
            get { return (bool)GetValue(IsDropDownOpenProperty); }
            set { SetValue(IsDropDownOpenProperty, value); }
        }
    }
}
