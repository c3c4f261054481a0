/*
 * Edits timeout settings bound to the shared common data; OK accepts the dialog only when the
 * values pass their checks, and Cancel just closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// TimeoutWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TimeoutWindow : Window
    {
        public TimeoutWindow()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
            this.Contx.DataContext = MotoData.m_CommonData;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bool bFlg = true;
            // Timeout below 5 or a negative Delay closes the window without setting DialogResult,
            // so ShowDialog returns false. Timeout 4 fails, while Timeout 5 with Delay 0 passes. A
            // null DataContext skips both checks.
            if (DataContext != null)
            {
                if (((Common.TimeoutClass)DataContext).Timeout < 5)
                {
                    bFlg = false;
                }
                if (((Common.TimeoutClass)DataContext).Delay < 0)
                {
                    bFlg = false;
                }
            }
            if (bFlg)
            {
                this.DialogResult = true;
            }
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
