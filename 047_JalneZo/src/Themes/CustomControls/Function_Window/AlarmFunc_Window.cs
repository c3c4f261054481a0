/*
 * Window owned by the main window and bound to a Common.FuncClass_Alarm. Closing hides the window
 * instead of closing it until Common.CloseFlag is set, and saves the window's location each time.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JalneZo.Themes.UserControls;
using Color = System.Windows.Media.Color;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// AlarmFunc_Window.xaml の相互作用ロジック
    /// </summary>
    public partial class AlarmFunc_Window : Window
    {
        public AlarmFunc_Window()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW as Window;
        }

        #region EventCodes
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The DataContext must be a Common.FuncClass_Alarm. Its WinLocation is updated on
            // every close attempt, including attempts that are then cancelled.
            CommonData.WindowLocationSave(((Common.FuncClass_Alarm)DataContext).WinLocation, this);
            
            // Cancelling and hiding keeps this same window object alive.
            if (Common.CloseFlag == false)
            {
                e.Cancel = true;
                Hide();
            }


        }

        #endregion
    }
}
