/*
 * A control with no logic; its default style is looked up by its own type, so its look comes from
 * theme resources.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlBarcode : Control
    {
        static CtrlBarcode()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlBarcode), new FrameworkPropertyMetadata(typeof(CtrlBarcode)));
        }
        public CtrlBarcode()
        {
        }
    }
}
