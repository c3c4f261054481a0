/*
 * TextBox subclass that shows Placeholder text as a VisualBrush background while the box is empty.
 * Setting the Placeholder dependency property runs OnPlaceHolderChanged, which paints the hint at
 * once if Text is empty. It also attaches a TextChanged handler that repaints the hint or clears
 * the background on each edit. ErrFlg puts a pink backdrop behind the hint instead of a
 * transparent one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalneZo.Themes.CustomControls.Item
{
    public class PlaceholderTextBox : TextBox
    {
        /// <summary>
        /// Registered with a false default, matching the bool property type.
        /// </summary>
        public static readonly DependencyProperty ErrFlgProperty =
            DependencyProperty.Register(
                "ErrFlg", // プロパティ名
                typeof(bool), // プロパティの型
                typeof(PlaceholderTextBox), // このプロパティを持つクラス
                new PropertyMetadata(false) //  メタデータ
            );

        /// <summary>
        /// ErrFlg has no change callback, so a new value shows only at the next TextChanged or
        /// Placeholder change.
        /// </summary>
        public bool ErrFlg
        {
            get { return (bool)GetValue(ErrFlgProperty); }
            set { SetValue(ErrFlgProperty, value); }
        }

        /// <summary>
        /// The default is null, and each change runs OnPlaceHolderChanged with the new string in
        /// e.NewValue.
        /// </summary>
        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.Register(
                "Placeholder", // プロパティ名
                typeof(string), // プロパティの型
                typeof(PlaceholderTextBox), // このプロパティを持つクラス
                new PropertyMetadata(null, new PropertyChangedCallback(OnPlaceHolderChanged)) //  メタデータ
            );

        private string _placeholder = string.Empty;
        public string Placeholder
        {
            get
            {
                return _placeholder;
            }
            set
            {
                _placeholder = value;
            }
        }

        /// <summary>
        /// Senders that are not TextBoxes are ignored; others are treated as PlaceholderTextBox to
        /// read ErrFlg.
        /// </summary>
        private static void OnPlaceHolderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }

            // The backdrop is pink when ErrFlg is true and transparent otherwise, read once at
            // this change.
            Brush _brush = new SolidColorBrush(Colors.Pink);
            if (!((PlaceholderTextBox)sender).ErrFlg)
            {
                _brush = new SolidColorBrush(Colors.Transparent);
            }

            // プレースホルダテキストを設定する
            string placeHolder = e.NewValue as string;

            // TextBoxにイベントを設定する
            TextChangedEventHandler textBoxHandler = CreateEventHandler(placeHolder);
            // 値を削除したときは、イベントも削除する
            if (string.IsNullOrEmpty(placeHolder))
            {
                // イベントを解除する
                tb.TextChanged -= textBoxHandler;
            }
            else
            {
                // プレースホルダにテキストを設定した時
                tb.TextChanged += textBoxHandler;

                // A box that already has text keeps its background; the hint appears later, when
                // an edit empties it.
                if (string.IsNullOrEmpty(tb.Text))
                {
                    // プレースホルダテキストブラシを作成する
                    tb.Background = CreateVisualBrush(placeHolder, _brush);
                }
            }
        }

        /// <summary>
        /// イベントを作成する
        /// </summary>
        private static TextChangedEventHandler CreateEventHandler(string placeHolder)
        {
            // Each call returns a new closure capturing placeHolder, so the hint text it draws is
            // fixed when it is created.
            return (sender, e) =>
            {
                TextBox tb = (TextBox)sender;

                if (string.IsNullOrEmpty(tb.Text))
                {
                    // While empty, the placeholder reappears; it is tinted pink only when ErrFlg
                    // is set, otherwise it sits on a transparent background.
                    tb.Background = CreateVisualBrush(placeHolder, new SolidColorBrush(((PlaceholderTextBox)sender).ErrFlg ? Colors.Pink : Colors.Transparent));
                }
                else
                {
                    // Any text hides the hint by replacing the whole background with a transparent
                    // brush.
                    tb.Background = new SolidColorBrush(Colors.Transparent);
                }
            };
        }

        /// <summary>
        /// プレースホルダテキストが表示されたブラシを作成する
        /// </summary>
        private static System.Windows.Media.VisualBrush CreateVisualBrush(string placeHolder, Brush brush)
        {
            // The 500 right padding widens the block, so its backdrop brush reaches far past the
            // light gray hint text.
            TextBlock block = new TextBlock()
            {
                Text = placeHolder,
                Padding = new Thickness(2, 1, 500, 1),
                Foreground = new SolidColorBrush(Colors.LightGray),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = brush
            };

            // Stretch None keeps the text at its natural size, pinned to the left and centered
            // vertically inside the box.
            VisualBrush _visualBrush = new VisualBrush(block)
            {
                Stretch = Stretch.None,
                TileMode = TileMode.None,
                AlignmentX = AlignmentX.Left,
                AlignmentY = AlignmentY.Center
            };

            return _visualBrush;
        }

        /// <summary>
        /// プレースホルダテキストを設定する
        /// </summary>
        private static void SetPlaceHolderText(TextBox textbox, string placeHolder)
        {
            // Writes the dependency property itself, which runs OnPlaceHolderChanged.
            textbox.SetValue(PlaceholderProperty, placeHolder);
        }

        /// <summary>
        /// プレースホルダテキストを取得する
        /// </summary>
        public static string GetPlaceHolderText(TextBox textBox)
        {
            // Returns null when the stored value is not a string.
            return textBox.GetValue(PlaceholderProperty) as string;
        }

    }


}
