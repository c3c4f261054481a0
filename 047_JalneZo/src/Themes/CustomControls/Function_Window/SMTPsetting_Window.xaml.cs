/*
 * A dialog owned by the main window that edits the MailSMTPClass in its DataContext. OK closes it
 * with DialogResult true only when that object's Check passes; otherwise a message says every
 * field is required and the dialog stays open. The second button closes it without a result.
 */
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public partial class SMTPsetting_Window : Window
    {
        public SMTPsetting_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (((Common.MailSMTPClass)this.DataContext).Check() == false)
            {
                MessageBox.Show("すべて必須項目です。");
                return;
            }

            this.DialogResult = true;
            this.Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
