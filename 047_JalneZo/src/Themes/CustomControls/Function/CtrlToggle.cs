/*
 * A control with no logic; WPF looks up its default style by this type, so theme resources give it
 * its whole look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlToggle : Control
    {
        static CtrlToggle()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlToggle), new FrameworkPropertyMetadata(typeof(CtrlToggle)));
        }
        public CtrlToggle()
        {
        }
    }
}
