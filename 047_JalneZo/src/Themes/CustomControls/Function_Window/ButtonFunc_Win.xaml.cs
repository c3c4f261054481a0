/*
 * Window owned by the main window. When it closes, it saves its location into its
 * Common.FuncClass_Button DataContext and clears that object's ButtonWin reference.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using Microsoft.WindowsAPICodePack.Dialogs;
using Color = System.Windows.Media.Color;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// ButtonDisplay.xaml の相互作用ロジック
    /// </summary>
    public partial class ButtonFunc_Window : Window
    {

        public ButtonFunc_Window()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW as Window;

        }
        #region EventCodes

        private void Window_Closed(object sender, EventArgs e)
        {
            // ButtonWin is cleared after the location is saved, because a closed WPF Window cannot
            // be shown again.
            CommonData.WindowLocationSave(((Common.FuncClass_Button)DataContext).WinLocation, this);
            ((Common.FuncClass_Button)DataContext).ButtonWin = null;
        }
        #endregion
    }
}
