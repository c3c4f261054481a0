/*
 * A control with no logic; WPF resolves its default style by this type, so a themed template
 * defines everything it shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlCalender : Control
    {
        static CtrlCalender()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlCalender), new FrameworkPropertyMetadata(typeof(CtrlCalender)));
        }
        public CtrlCalender()
        {
        }
    }
}
