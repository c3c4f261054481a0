/*
 * A control with no code of its own; WPF finds its default style by its type, and it accepts
 * drag-and-drop once its template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function
{
    public class CtrlAlarm : Control
    {
        static CtrlAlarm()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CtrlAlarm), new FrameworkPropertyMetadata(typeof(CtrlAlarm)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this.AllowDrop = true;
        }
    }
}
