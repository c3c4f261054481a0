/*
 * A Button with top and bottom text properties and an error flag for its style to render. It
 * matches CondButton except that it has no ONOFFContent, and it adds no behaviour of its own.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class CondButton_EtherFunc : Button
    {
        /// <summary>
        /// Both text properties default to an empty string, not null.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register("TopContent", typeof(string), typeof(CondButton_EtherFunc), new PropertyMetadata(""));

        public string TopContent
        {
            get { return (string)GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public static readonly DependencyProperty BottomContentProperty = DependencyProperty.Register("BottomContent", typeof(string), typeof(CondButton_EtherFunc), new PropertyMetadata(""));

        public string BottomContent
        {
            get { return (string)GetValue(BottomContentProperty); }
            set { SetValue(BottomContentProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the flag defaults to false.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(CondButton_EtherFunc));

        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static CondButton_EtherFunc()
        {
            // Points the default style key at this type, so WPF picks the style keyed by
            // CondButton_EtherFunc instead of the plain Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CondButton_EtherFunc), new FrameworkPropertyMetadata(typeof(CondButton_EtherFunc)));
        }
    }
}
