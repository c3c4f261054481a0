/*
 * A TextBox that moves its caret and view to the end after every text change, and selects all of
 * its text whenever it gains keyboard focus.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneZo.Themes.CustomControls.Item
{
    public class AutoScrollTextBox : TextBox
    {
        public AutoScrollTextBox()
        {
            this.TextChanged += AutoScrollTextBox_TextChanged;
        }

        private void AutoScrollTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CaretIndex = Text.Length;
            this.ScrollToEnd();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.SelectAll();
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Handling the focusing click stops the default caret placement from undoing
            // SelectAll; once the box has focus, clicks behave normally.
            if (!IsKeyboardFocusWithin)
            {
                e.Handled = true;
                Focus();
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }
    }
}
