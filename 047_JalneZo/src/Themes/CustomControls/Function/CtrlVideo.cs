/*
 * A control with no behaviour; its default style is keyed by its own type, so a theme style
 * defines its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlVideo : Control
    {
        static CtrlVideo()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlVideo), new FrameworkPropertyMetadata(typeof(CtrlVideo)));
        }
        public CtrlVideo()
        {
        }

    }
}
