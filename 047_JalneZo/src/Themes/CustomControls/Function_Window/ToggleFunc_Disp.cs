/*
 * A FunctionDisplayControl subclass that only redirects its default style lookup to its own type,
 * so theme resources define its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class ToggleFunc_Disp : FunctionDisplayControl
    {
        static ToggleFunc_Disp()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleFunc_Disp), new FrameworkPropertyMetadata(typeof(ToggleFunc_Disp))); 
        }
        public ToggleFunc_Disp()
        {
        }
    }
}
