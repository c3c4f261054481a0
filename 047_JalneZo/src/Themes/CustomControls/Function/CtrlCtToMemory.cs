/*
 * A control with no logic; the static constructor points its default style key at this type, so
 * themes provide its visual template.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlCtToMemory : Control
    {
        static CtrlCtToMemory()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlCtToMemory), new FrameworkPropertyMetadata(typeof(CtrlCtToMemory))); 
        }
        public CtrlCtToMemory()
        {
        }

    }
}
