/*
 * A control with no behaviour of its own; its default style key is its own type, so theme
 * resources supply its template and appearance.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlCtToExcel : Control
    {
        static CtrlCtToExcel()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlCtToExcel), new FrameworkPropertyMetadata(typeof(CtrlCtToExcel))); 
        }
        public CtrlCtToExcel()
        {
        }
    }
}
