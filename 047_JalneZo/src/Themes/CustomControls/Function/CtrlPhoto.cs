/*
 * A control with no behaviour of its own; WPF finds its default style by this type, so the theme
 * defines its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlPhoto : Control
    {
        static CtrlPhoto()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlPhoto), new FrameworkPropertyMetadata(typeof(CtrlPhoto)));
        }
        public CtrlPhoto()
        {
        }
    }
}
