/*
 * A Label subclass that only switches its default style key to its own type; the template override
 * just defers to the base behaviour.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class CalenderLabel : Label
    {
        static CalenderLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CalenderLabel), new FrameworkPropertyMetadata(typeof(CalenderLabel)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }
    }
}
