/*
 * A templated control that pairs a text box with a list view: the box shows and accepts a
 * one-based row number, while SelectedIndex holds the zero-based index. OnApplyTemplate finds both
 * parts and wires the box's events. Typing a number sets SelectedIndex, Up and Down in the box
 * move the list's selection, and a list selection change writes the matching number to InputText.
 * Changes to SelectedIndex or ItemsSource go through UpdateSelectionFromIndex.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneZo.Themes.CustomControls.Item
{

    public class ScrollListView : Control
    {
        /// <summary>
        /// Both fields stay null until a template supplying PART_InputBox and PART_ListView is
        /// applied; UpdateSelectionFromIndex and the key handler do nothing while _listView is
        /// null.
        /// </summary>
        private TextBox _inputBox;
        private ListView _listView;

        #region 依存関係プロパティ

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(ScrollListView), new PropertyMetadata("Title"));

        /// <summary>
        /// Reuses ItemsControl's ItemsSource property and adds a callback, so a new source re-runs
        /// UpdateSelectionFromIndex.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            ItemsControl.ItemsSourceProperty.AddOwner(typeof(ScrollListView),
                new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ViewBase), typeof(ScrollListView), new PropertyMetadata(null));

        /// <summary>
        /// Zero-based; -1 means no selection. Bindings are two-way by default.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(ScrollListView),
                new FrameworkPropertyMetadata(-1, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedIndexChanged));

        public static readonly DependencyProperty ShowInputBoxProperty =
            DependencyProperty.Register("ShowInputBox", typeof(bool), typeof(ScrollListView), new PropertyMetadata(true));

        /// <summary>
        /// Holds the one-based number shown for the selection, or "" when SelectedIndex is
        /// negative.
        /// </summary>
        private static readonly DependencyProperty InputTextProperty =
            DependencyProperty.Register("InputText", typeof(string), typeof(ScrollListView), new PropertyMetadata(""));


        #endregion

        static ScrollListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollListView),
                new FrameworkPropertyMetadata(typeof(ScrollListView)));
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The handlers are detached from the previous box before new parts are fetched, so a
            // re-applied template leaves no handlers on the old box.
            if (_inputBox != null)
            {
                _inputBox.GotKeyboardFocus -= InputBox_GotKeyboardFocus;
                _inputBox.PreviewMouseLeftButtonDown -= InputBox_PreviewMouseLeftButtonDown;
                _inputBox.PreviewKeyDown -= InputBox_PreviewKeyDown;
                _inputBox.TextChanged -= InputBox_TextChanged;
            }

            _inputBox = GetTemplateChild("PART_InputBox") as TextBox;
            _listView = GetTemplateChild("PART_ListView") as ListView;

            if (_inputBox != null)
            {
                _inputBox.GotKeyboardFocus += InputBox_GotKeyboardFocus;
                _inputBox.PreviewMouseLeftButtonDown += InputBox_PreviewMouseLeftButtonDown;
                _inputBox.PreviewKeyDown += InputBox_PreviewKeyDown;
                _inputBox.TextChanged += InputBox_TextChanged;
            }

            if (_listView != null)
            {
                _listView.SelectionChanged += (s, e) =>
                {
                    // Converts the list's zero-based index to one-based text: index 2 gives "3",
                    // and no selection gives "".
                    if (_listView.SelectedIndex >= 0)
                        InputText
                        = (_listView.SelectedIndex + 1).ToString();
                    else InputText = "";
                };
            }

            // Runs once the parts exist, because SelectedIndex or ItemsSource callbacks that fired
            // before the template was applied found _listView null.
            UpdateSelectionFromIndex();
        }

        private void InputBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _inputBox?.SelectAll();
        }

        private void InputBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The first click only focuses the box, so placing the caret from that click does not
            // undo the SelectAll in the focus handler.
            if (_inputBox != null && !_inputBox.IsKeyboardFocusWithin)
            {
                e.Handled = true;
                _inputBox.Focus();
            }
        }

        private void InputBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_listView == null) return;

            // Up stops at the first row and Down stops at the last. With an empty list, Count - 1
            // is -1, so Down does nothing. Both keys are marked handled so the caret does not move
            // in the box.
            if (e.Key == Key.Up)
            {
                if (_listView.SelectedIndex > 0)
                    _listView.SelectedIndex--;
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                if (_listView.SelectedIndex < _listView.Items.Count - 1)
                    _listView.SelectedIndex++;
                e.Handled = true;
            }
        }

        private void InputBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Typed text is one-based: "3" sets SelectedIndex to 2, and "0" sets it to -1.
            // Out-of-range numbers are passed on, and UpdateSelectionFromIndex then clears the
            // list selection. Blank text clears the selection; other non-numeric text leaves it
            // unchanged.
            if (int.TryParse(_inputBox.Text, out int index))
            {
                SelectedIndex = index - 1;
            }
            else if (string.IsNullOrWhiteSpace(_inputBox.Text))
            {
                SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Scrolls to a valid index but does not select it. Nothing happens when there is no list,
        /// no ItemsSource, or an empty list.
        /// </summary>
        public void UpdateSelectionFromIndex()
        {
            if (_listView != null && ItemsSource != null)
            {
                int count = _listView.Items.Count;
                if (count == 0) return;

                if (SelectedIndex >= 0 && SelectedIndex < count)
                {
                    var item = _listView.Items[SelectedIndex];
                    _listView.ScrollIntoView(item);
                }
                else
                {
                    _listView.SelectedIndex = -1; // 無効な場合はクリア
                }
            }
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollListView = (ScrollListView)d;
            scrollListView.UpdateSelectionFromIndex();
        }

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ViewBase View
        {
            get => (ViewBase)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        private static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var scrollListView = (ScrollListView)d;
            scrollListView.UpdateSelectionFromIndex();
            // Refreshes InputText from the new index: 4 gives "5", and any negative value gives
            // "".
            if (scrollListView.SelectedIndex < 0)
                scrollListView.InputText = "";
            else
                scrollListView.InputText = (scrollListView.SelectedIndex + 1).ToString();
        }

        public bool ShowInputBox
        {
            get => (bool)GetValue(ShowInputBoxProperty);
            set => SetValue(ShowInputBoxProperty, value);
        }

        public string InputText
        {
            get => (string)GetValue(InputTextProperty);
            set => SetValue(InputTextProperty, value);
        }
    }
}
