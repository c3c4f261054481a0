/*
 * A control with no logic; its default style is looked up by this type, so theme resources define
 * its look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlLump : Control
    {
        static CtrlLump()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlLump), new FrameworkPropertyMetadata(typeof(CtrlLump))); 
        }
        public CtrlLump()
        {
        }
    }
}
