/*
 * A Button with top and bottom text and an error flag, the same set as CondButton_EtherFunc, all
 * left to its type-keyed default style to display.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class OutputButton : Button
    {
        /// <summary>
        /// Defaults to an empty string, so an unset value shows nothing rather than binding to
        /// null.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register("TopContent", typeof(string), typeof(OutputButton), new PropertyMetadata(""));
        public string TopContent
        {
            get { return (string)GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public static readonly DependencyProperty BottomContentProperty = DependencyProperty.Register("BottomContent", typeof(string), typeof(OutputButton), new PropertyMetadata(""));
        public string BottomContent
        {
            get { return (string)GetValue(BottomContentProperty); }
            set { SetValue(BottomContentProperty, value); }
        }

        /// <summary>
        /// Registered with no metadata, so it reads false until set.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(OutputButton));
        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static OutputButton()
        {
            // Without this override the control would keep using the ordinary Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OutputButton), new FrameworkPropertyMetadata(typeof(OutputButton)));
        }
    }
}
