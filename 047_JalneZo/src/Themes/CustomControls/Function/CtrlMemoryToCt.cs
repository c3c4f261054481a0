/*
 * A control with no behaviour; the static constructor makes WPF use the theme style keyed by this
 * type as its default look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlMemoryToCt : Control
    {
        static CtrlMemoryToCt()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlMemoryToCt), new FrameworkPropertyMetadata(typeof(CtrlMemoryToCt))); 
        }
        public CtrlMemoryToCt()
        {
        }
    }
}
