/*
 * Templated control derived from FunctionDisplayControl that adds only a default style key
 * override, so its look comes from a style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = System.Windows.Controls.Image;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class ButtonFunc_Disp : FunctionDisplayControl
    {
        static ButtonFunc_Disp()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ButtonFunc_Disp), new FrameworkPropertyMetadata(typeof(ButtonFunc_Disp)));
        }


    }
}
