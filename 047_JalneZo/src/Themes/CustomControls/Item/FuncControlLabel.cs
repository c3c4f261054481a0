/*
 * A Label with one extra bool, ErrFlg, for its style to react to; the static constructor makes WPF
 * use the style keyed by this type.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class FuncControlLabel : Label
    {
        /// <summary>
        /// Starts as false, because no metadata is given.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(FuncControlLabel));
        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static FuncControlLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FuncControlLabel), new FrameworkPropertyMetadata(typeof(FuncControlLabel)));
        }
    }
}
