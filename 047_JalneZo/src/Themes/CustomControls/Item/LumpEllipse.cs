/*
 * A Label subclass that exposes an integer ColorNo, default 0, for its type-keyed style to read.
 * It defines no drawing or logic of its own and never reads the value.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class LumpEllipse : Label
    {
        public static readonly DependencyProperty ColorNoProperty = DependencyProperty.Register("ColorNo", typeof(int), typeof(LumpEllipse), new UIPropertyMetadata(0));

        public int ColorNo
        {
            get { return (int)GetValue(ColorNoProperty); }
            set { SetValue(ColorNoProperty, value); }
        }


        static LumpEllipse()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LumpEllipse), new FrameworkPropertyMetadata(typeof(LumpEllipse)));
        }
    }
}
