/*
 * Builds a command string of at most 50 characters from on-screen character buttons, with a cursor
 * that moves only through buttons and the arrow keys. The raw characters are held in _SendCommand
 * and the cursor index in _CursolNo. Every edit goes through TextChange, which shows control and
 * high bytes by their display names and maps the cursor onto that shown text. OK copies the raw
 * string into SendCommand for the caller, and Cancel sets it to null.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static JalneZo.Common;
using JalneZo.Themes.CustomControls.Item;

namespace JalneZo.Wins
{
    /// <summary>
    /// SendCommandWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SendCommandWindow : Window
    {
        /// <summary>
        /// Raw command characters as inserted by the buttons; the text box shows AsciiToStrConv of
        /// this string, not the string itself.
        /// </summary>
        private string _SendCommand = "";
        /// <summary>
        /// Insertion point as an index into _SendCommand, kept between 0 and its length.
        /// </summary>
        private int _CursolNo = 0;

        /// <summary>
        /// Result read by the caller after the dialog closes: the raw command on OK, null on
        /// Cancel.
        /// </summary>
        public static readonly DependencyProperty SendCommandProperty = DependencyProperty.Register("SendCommand", typeof(string)
                                                                                                , typeof(SendCommandWindow));
        public string SendCommand
        {
            get { return (string)GetValue(SendCommandProperty); }
            set { SetValue(SendCommandProperty, value); }
        }
        /// <summary>
        /// When bEna is false, both button grids and OK are disabled, so the window only shows
        /// _Com. The cursor starts after its last character.
        /// </summary>
        public SendCommandWindow(string _Com, bool bEna)
        {
            this.InitializeComponent();
            this._SendCommand = _Com;
            this._CursolNo = _Com.Length;
            this.TextChange();
            this.grd1.IsEnabled = bEna;
            this.grd2.IsEnabled = bEna;
            this.btnOK.IsEnabled = bEna;
            // Each of the five loops makes one button per entry of a name table and takes that
            // button's character from the byte table at the same index, so each pair of tables
            // must line up.
            for (int i = 0; i < FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR.Count(); i++)
            {
                var k = new CommandButton();
                k.Code = (char)FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_byte[i];
                k.Text1 = FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR[i];
                k.Text2 = "";
                k.Click += this.Button_Click1;
                this.Cchar_ListBox.Items.Add(k);
            }
            for (int i = 0; i < FuncClass_Enter.D_ASCII_SYMBOL_CHARACTOR.Count(); i++)
            {
                var k = new CommandButton();
                k.Code = (char)FuncClass_Enter.D_ASCII_SYMBOL_CHARACTOR_byte[i];
                k.Text1 = FuncClass_Enter.D_ASCII_SYMBOL_CHARACTOR[i];
                k.Text2 = "";
                k.Click += this.Button_Click1;
                this.Symbol_ListBox.Items.Add(k);
            }
            for (int i = 0; i < FuncClass_Enter.D_ASCII_NUMBER_CHARACTOR.Count(); i++)
            {
                var k = new CommandButton();
                k.Code = (char)FuncClass_Enter.D_ASCII_NUMBER_CHARACTOR_byte[i];
                k.Text1 = FuncClass_Enter.D_ASCII_NUMBER_CHARACTOR[i];
                k.Text2 = "";
                k.Click += this.Button_Click1;
                this.Number_ListBox.Items.Add(k);
            }
            for (int i = 0; i < FuncClass_Enter.D_ASCII_U_ALPHA_CHARACTOR.Count(); i++)
            {
                var k = new CommandButton();
                k.Code = (char)FuncClass_Enter.D_ASCII_U_ALPHA_CHARACTOR_byte[i];
                k.Text1 = FuncClass_Enter.D_ASCII_U_ALPHA_CHARACTOR[i];
                k.Text2 = "";
                k.Click += this.Button_Click1;
                this.UAlpha_ListBox.Items.Add(k);
            }
            for (int i = 0; i < FuncClass_Enter.D_ASCII_L_ALPHA_CHARACTOR.Count(); i++)
            {
                var k = new CommandButton();
                k.Code = (char)FuncClass_Enter.D_ASCII_L_ALPHA_CHARACTOR_byte[i];
                k.Text1 = FuncClass_Enter.D_ASCII_L_ALPHA_CHARACTOR[i];
                k.Text2 = "";
                k.Click += this.Button_Click1;
                this.LAlpha_ListBox.Items.Add(k);
            }
        }

        /// <summary>
        /// Shared handler of every character button: inserts the button's Code at the cursor and
        /// moves the cursor past it. Once the command holds 50 characters, further clicks are
        /// ignored.
        /// </summary>
        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            if (this._SendCommand.Length < 50)
            {
                this._SendCommand = this._SendCommand.Insert(this._CursolNo, ((CommandButton)sender).Code.ToString());
                if (this._CursolNo <= this._SendCommand.Length)
                {
                    this._CursolNo++;
                }
                this.TextChange();
            }
        }
        /// <summary>
        /// Places the caret at the shown length of the raw prefix before _CursolNo, because one raw
        /// control character can be shown as several characters. Example: if the byte at index 0 is
        /// shown as a three-letter name, _CursolNo 1 puts the caret at 3. txtCount shows the raw
        /// length.
        /// </summary>
        private void TextChange()
        {
            this.txtCommand.Text = AsciiToStrConv(this._SendCommand);
            this.txtCount.Text = this._SendCommand.Length.ToString();
            this.txtCommand.Focus();
            int LenChek = AsciiToStrConv(this._SendCommand.Substring(0, this._CursolNo)).Length;
            this.txtCommand.SelectionStart = LenChek;
        }
        /// <summary>
        /// Each char is cut to its low byte. Bytes below 0x20 and 0x7F take their name from the
        /// control table, bytes from 0x80 up take theirs from the fix table, and other characters
        /// pass through. A byte missing from its table adds nothing.
        /// </summary>
        public static string AsciiToStrConv(string Ascii)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Ascii.Length; i++)
            {
                byte C = (byte)Ascii[i];
                if (C < 0x20 || C == 0x7F)
                {
                    for (int j = 0; j < FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_byte.Count(); j++)
                    {
                        if (C == FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR_byte[j])
                        {
                            sb.Append(FuncClass_Enter.D_ASCII_CONTROL_CHARACTOR[j]);
                            break;
                        }
                    }
                }
                else if (0x80 <= C)
                {
                    for (int j = 0; j < FuncClass_Enter.D_ASCII_CONTROL_FIX_byte.Count(); j++)
                    {
                        if (C == FuncClass_Enter.D_ASCII_CONTROL_FIX_byte[j])
                        {
                            sb.Append(FuncClass_Enter.D_ASCII_CONTROL_FIX[j]);
                            break;
                        }
                    }
                }
                else
                {
                    sb.Append(Ascii[i]);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Swallows every key so the box cannot be typed into; only Left and Right move the cursor,
        /// clamped to 0 and the command length.
        /// </summary>
        private void txtCommand_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (e.Key == Key.Right)
            {
                if (this._CursolNo < this._SendCommand.Length)
                {
                    this._CursolNo++;
                }
                this.TextChange();
            }
            else if (e.Key == Key.Left)
            {
                if (this._CursolNo > 0)
                {
                    this._CursolNo--;
                }
                this.TextChange();
            }
        }

        /// <summary>
        /// Blocks mouse clicks so the caret cannot be moved away from the position taken from
        /// _CursolNo.
        /// </summary>
        private void txtCommand_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Cursor-left button, same as the Left key.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this._CursolNo > 0)
            {
                this._CursolNo--;
            }
            this.TextChange();
        }

        /// <summary>
        /// Cursor-right button, same as the Right key.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            if (this._CursolNo < this._SendCommand.Length)
            {
                this._CursolNo++;
            }
            this.TextChange();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this._SendCommand = "";
            this._CursolNo = 0;
            this.TextChange();
        }
        /// <summary>
        /// Hands back the raw characters, not the shown text.
        /// </summary>
        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.SendCommand = this._SendCommand;
            this.DialogResult = true;
            this.Close();
        }
        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.SendCommand = null;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Backspace: removes the character before the cursor; at the start of the command nothing
        /// happens.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (this._SendCommand.Length > 0 && this._CursolNo > 0)
            {
                this._SendCommand = this._SendCommand.Remove(this._CursolNo - 1, 1);
                this._CursolNo--;
                this.TextChange();
            }
        }
    }
}
