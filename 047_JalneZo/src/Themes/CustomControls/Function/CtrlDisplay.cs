/*
 * A control with no logic; its default style is resolved by this type, so the theme's style alone
 * defines its visuals.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlDisplay : Control
    {
        static CtrlDisplay()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlDisplay), new FrameworkPropertyMetadata(typeof(CtrlDisplay))); 
        }
        public CtrlDisplay()
        {
        }
    }
}
