/*
 * A control with no logic; its default style key is its own type, so its entire appearance comes
 * from a theme style for it.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlEtherWrite : Control
    {
        static CtrlEtherWrite()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlEtherWrite), new FrameworkPropertyMetadata(typeof(CtrlEtherWrite)));

        }
        public CtrlEtherWrite()
        {
        }
    }
}
