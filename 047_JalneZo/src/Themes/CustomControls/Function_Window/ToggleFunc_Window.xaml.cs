/*
 * A window owned by the main window whose DataContext must be a FuncClass_Toggle; when it closes
 * it saves its position into that object's WinLocation and clears the object's ToggleWin reference
 * to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// ToggleFunc_Window.xaml の相互作用ロジック。
    /// </summary>
    public partial class ToggleFunc_Window : Window
    {
        public ToggleFunc_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CommonData.WindowLocationSave(((Common.FuncClass_Toggle)this.DataContext).WinLocation, this);

            ((Common.FuncClass_Toggle)this.DataContext).ToggleWin = null;
        }
    }
}
