/*
 * A control with no behaviour; its default style is resolved by its own type, so the theme gives
 * it its entire appearance.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlSafie : Control
    {
        static CtrlSafie()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlSafie), new FrameworkPropertyMetadata(typeof(CtrlSafie))); 
        }
        public CtrlSafie()
        {
        }
    }
}
