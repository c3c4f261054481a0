/*
 * A Button whose default style is keyed to its own type and which carries a character and two
 * strings; the two strings are copied into labels in its template when the template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Item
{
    public class CommandButton : Button
    {
        public static readonly DependencyProperty CodeProperty =
            DependencyProperty.Register("Code", typeof(char), typeof(CommandButton));

        public static readonly DependencyProperty Text1Property =
            DependencyProperty.Register("Text1", typeof(string), typeof(CommandButton));

        public static readonly DependencyProperty Text2Property =
            DependencyProperty.Register("Text2", typeof(string), typeof(CommandButton));

        static CommandButton()
        {
            // Makes default style lookup use a style keyed to CommandButton rather than the Button
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CommandButton), new FrameworkPropertyMetadata(typeof(CommandButton)));
        }

        public char Code
        {
            get { return (char)GetValue(CodeProperty); }
            set { SetValue(CodeProperty, value); }
        }
        public string Text1
        {
            get { return (string)GetValue(Text1Property); }
            set { SetValue(Text1Property, value); }
        }

        public string Text2
        {
            get { return (string)GetValue(Text2Property); }
            set { SetValue(Text2Property, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain Labels named txt1 and txt2. Values are copied once here,
            // so only what Text1 and Text2 hold at this moment reaches the labels.
            var lbl1 = GetTemplateChild("txt1") as Label;
            lbl1.Content = Text1;

            var lbl2 = GetTemplateChild("txt2") as Label;
            lbl2.Content = Text2;
        }
    }
}
