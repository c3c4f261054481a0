/*
 * Declares a templated control with no members of its own. Its static constructor points the
 * default style key at its own type, so WPF looks up its theme style by that type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using JalneZo.Themes.UserControls;
using static JalneZo.Common;
namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class AlarmFunc_Disp : System.Windows.Controls.Control
    {
        static AlarmFunc_Disp()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AlarmFunc_Disp), new FrameworkPropertyMetadata(typeof(AlarmFunc_Disp)));

        }

      

    }
}
