/*
 * A TextBox with one extra bool, ErrFlg, for its style to react to; the static constructor makes
 * WPF use the style keyed by this type.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class FuncControlTextBox : TextBox
    {
        /// <summary>
        /// Registered without metadata, so it reads false until set.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(FuncControlTextBox));
        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static FuncControlTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FuncControlTextBox), new FrameworkPropertyMetadata(typeof(FuncControlTextBox)));
        }
    }
}
