/*
 * An Image subclass that exposes an integer FuncNo, default 0, which its type-keyed style or
 * bindings can read; the class itself never uses the value.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class FuncIcon : Image
    {
        public static readonly DependencyProperty FuncNoProperty = DependencyProperty.Register("FuncNo", typeof(int), typeof(FuncIcon), new UIPropertyMetadata(0));

        public int FuncNo
        {
            get { return (int)GetValue(FuncNoProperty); }
            set { SetValue(FuncNoProperty, value); }
        }

        static FuncIcon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FuncIcon), new FrameworkPropertyMetadata(typeof(FuncIcon)));
        }
    }
}
