/*
 * A control with no behaviour; it only overrides its default style key with its own type, so a
 * theme style keyed that way supplies its look.
 */
using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlEnter : Control
    {
        static CtrlEnter()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlEnter), new FrameworkPropertyMetadata(typeof(CtrlEnter))); 
        }
        public CtrlEnter()
        {
        }
    }
}
