/*
 * A control with no behaviour; the default style key override makes WPF apply the theme style
 * keyed by this type.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlLogOut : Control
    {
        static CtrlLogOut()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlLogOut), new FrameworkPropertyMetadata(typeof(CtrlLogOut)));
        }
        public CtrlLogOut()
        {
        }

    }
}
