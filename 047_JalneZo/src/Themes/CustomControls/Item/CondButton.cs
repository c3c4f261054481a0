/*
 * A Button that carries three extra text properties and an error flag for its default style to
 * display. The class adds no logic, so all appearance and any flag-driven visuals come from the
 * style that WPF looks up by this type's key.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class CondButton : Button
    {
        /// <summary>
        /// Defaults to an empty string rather than null, so a template binding shows nothing until
        /// a value is set; the same holds for BottomContent and ONOFFContent.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register("TopContent", typeof(string), typeof(CondButton), new PropertyMetadata(""));

        public string TopContent
        {
            get { return (string)GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public static readonly DependencyProperty BottomContentProperty = DependencyProperty.Register("BottomContent", typeof(string), typeof(CondButton), new PropertyMetadata(""));

        public string BottomContent
        {
            get { return (string)GetValue(BottomContentProperty); }
            set { SetValue(BottomContentProperty, value); }
        }

        public static readonly DependencyProperty ONOFFContentProperty = DependencyProperty.Register("ONOFFContent", typeof(string), typeof(CondButton), new PropertyMetadata(""));

        public string ONOFFContent
        {
            get { return (string)GetValue(ONOFFContentProperty); }
            set { SetValue(ONOFFContentProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so it starts as false.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(CondButton));

        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static CondButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CondButton), new FrameworkPropertyMetadata(typeof(CondButton)));
        }
    }
}
