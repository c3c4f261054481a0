/*
 * Declares three controls that differ from their bases only in styling hooks. CondButton_Sig has
 * the same text properties and error flag as CondButton. FunctionButton only redirects its default
 * style key, and DragBorder is a Border subclass with no members. None of them handles events or
 * holds other state, so any behaviour beyond Button or Border lives in the style keyed to each
 * type.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class CondButton_Sig : Button
    {
        /// <summary>
        /// Defaults to an empty string. TopContent, BottomContent and ONOFFContent are independent
        /// values that only the style interprets.
        /// </summary>
        public static readonly DependencyProperty TopContentProperty = DependencyProperty.Register("TopContent", typeof(string), typeof(CondButton_Sig), new PropertyMetadata(""));

        public string TopContent
        {
            get { return (string)GetValue(TopContentProperty); }
            set { SetValue(TopContentProperty, value); }
        }

        public static readonly DependencyProperty BottomContentProperty = DependencyProperty.Register("BottomContent", typeof(string), typeof(CondButton_Sig), new PropertyMetadata(""));

        public string BottomContent
        {
            get { return (string)GetValue(BottomContentProperty); }
            set { SetValue(BottomContentProperty, value); }
        }

        public static readonly DependencyProperty ONOFFContentProperty = DependencyProperty.Register("ONOFFContent", typeof(string), typeof(CondButton_Sig), new PropertyMetadata(""));

        public string ONOFFContent
        {
            get { return (string)GetValue(ONOFFContentProperty); }
            set { SetValue(ONOFFContentProperty, value); }
        }

        /// <summary>
        /// Without metadata the flag starts as false.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty = DependencyProperty.Register("ErrFlg", typeof(bool), typeof(CondButton_Sig));

        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        static CondButton_Sig()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CondButton_Sig), new FrameworkPropertyMetadata(typeof(CondButton_Sig)));
        }
    }

    public class FunctionButton : Button
    {
        static FunctionButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FunctionButton), new FrameworkPropertyMetadata(typeof(FunctionButton)));
        }
    }

    /// <summary>
    /// Unlike the other classes here, it does not override DefaultStyleKey.
    /// </summary>
    public class DragBorder : Border
    {
    }
}
