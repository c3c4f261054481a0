/*
 * A FunctionDisplayControl subclass that only redirects its default style lookup to its own type,
 * so a theme style supplies its template.
 */
using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class LumpFunc_Disp : FunctionDisplayControl
    {
        static LumpFunc_Disp()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LumpFunc_Disp), new FrameworkPropertyMetadata(typeof(LumpFunc_Disp))); 
        }
        public LumpFunc_Disp()
        {
        }
    }
}
