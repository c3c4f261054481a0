/*
 * A control with no behaviour of its own; it only redirects its default style lookup to its own
 * type for theme templating.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlButton : Control
    {
        static CtrlButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlButton), new FrameworkPropertyMetadata(typeof(CtrlButton)));
        }

        public CtrlButton()
        {
        }
    }
}
