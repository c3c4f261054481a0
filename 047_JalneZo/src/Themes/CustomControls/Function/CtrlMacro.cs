/*
 * A control with no behaviour of its own; its default style key is this type, so a theme style
 * supplies its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlMacro : Control
    {
        static CtrlMacro()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlMacro), new FrameworkPropertyMetadata(typeof(CtrlMacro)));
        }
        public CtrlMacro()
        {
        }
    }
}
