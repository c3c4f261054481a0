/*
 * A control with no behaviour of its own; WPF looks up its default style by this type, so the
 * theme provides its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlExcelToCt : Control
    {
        static CtrlExcelToCt()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlExcelToCt), new FrameworkPropertyMetadata(typeof(CtrlExcelToCt))); 
        }
        public CtrlExcelToCt()
        {
        }
    }
}
