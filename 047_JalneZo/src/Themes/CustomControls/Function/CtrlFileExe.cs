/*
 * A control with no logic; its default style is keyed by this type, so a theme style gives it its
 * whole look.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlFileExe : Control
    {
        static CtrlFileExe()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlFileExe), new FrameworkPropertyMetadata(typeof(CtrlFileExe)));
        }
        public CtrlFileExe()
        {
        }

    }
}
