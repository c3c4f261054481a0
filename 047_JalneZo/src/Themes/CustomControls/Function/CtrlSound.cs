/*
 * A control with no behaviour of its own; its default style key is this type, so a theme style
 * supplies its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlSound : Control
    {
        static CtrlSound()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlSound), new FrameworkPropertyMetadata(typeof(CtrlSound)));
        }
        public CtrlSound()
        {
        }
    }
}
