/*
 * A templated control that wraps a TextBox part named txtData, so that its whole text is selected
 * whenever it takes focus, whether by mouse, by keyboard or through the txtFocus call.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public class FixTextItem : Control
    {
        private TextBox txtData;

        static FixTextItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FixTextItem), new FrameworkPropertyMetadata(typeof(FixTextItem)));
        }

        /// <summary>
        /// テンプレート適用後イベント
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must supply a TextBox named txtData; both handlers and txtFocus rely on
            // it.
            var txt = this.GetTemplateChild("txtData") as TextBox;
            this.txtData = txt;
            txt.GotKeyboardFocus += Txt_GotKeyboardFocus;
            txt.PreviewMouseLeftButtonDown += Txt_PreviewMouseLeftButtonDown;
        }

        private void Txt_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null && !textBox.IsKeyboardFocusWithin)
            {
                // Handling the first click stops the TextBox from placing the caret, which would
                // clear the selection made when focus arrives through GotKeyboardFocus.
                e.Handled = true;

                textBox.Focus();
            }
        }

        private void Txt_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        public void txtFocus()
        {
            // Works only after the template has been applied, since txtData is set there.
            this.txtData.Focus();
            this.txtData.SelectAll();
        }
    }
}
