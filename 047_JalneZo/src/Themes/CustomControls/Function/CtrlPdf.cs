/*
 * A control with no logic; its default style key is this type, so a theme style supplies its whole
 * template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlPdf : Control
    {
        static CtrlPdf()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlPdf), new FrameworkPropertyMetadata(typeof(CtrlPdf)));
        }
        public CtrlPdf()
        {
        }
    }
}
