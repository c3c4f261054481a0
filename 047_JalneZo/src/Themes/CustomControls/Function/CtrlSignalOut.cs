/*
 * A control with no logic; the default style key override points WPF at a theme style keyed by
 * this type for its visuals.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlSignalOut : Control
    {
        static CtrlSignalOut()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlSignalOut), new FrameworkPropertyMetadata(typeof(CtrlSignalOut))); 
        }
        public CtrlSignalOut()
        {
        }
    }
}
