/*
 * A control with no logic; overriding the default style key with this type makes a theme style
 * keyed by it supply its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlPowerPoint : Control
    {
        static CtrlPowerPoint()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlPowerPoint), new FrameworkPropertyMetadata(typeof(CtrlPowerPoint))); 
        }
        public CtrlPowerPoint()
        {
        }
    }
}
