/*
 * A control with no logic; WPF resolves its default style by this type, so its visuals come from
 * the theme.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlMail : Control
    {
        static CtrlMail()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlMail), new FrameworkPropertyMetadata(typeof(CtrlMail))); 
        }
        public CtrlMail()
        {
        }
    }
}
