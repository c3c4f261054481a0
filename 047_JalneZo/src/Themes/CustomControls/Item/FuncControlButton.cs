/*
 * A Button with one extra bool, ErrFlg, for its style to react to; the static constructor makes
 * WPF use the style keyed by this type.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class FuncControlButton : Button
    {
        /// <summary>
        /// No metadata is given, so the flag is false by default.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(FuncControlButton));
        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static FuncControlButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FuncControlButton), new FrameworkPropertyMetadata(typeof(FuncControlButton)));
        }
    }
}
