/*
 * A window owned by the main window whose DataContext must be a FuncClass_EtherWrite; on close it
 * saves its position in WinLocation and clears that object's EtherWriteWindow.
 */
using System;
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public partial class EtherWriteFunc_Window : Window
    {
        public EtherWriteFunc_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CommonData.WindowLocationSave(((Common.FuncClass_EtherWrite)this.DataContext).WinLocation, this);
            ((Common.FuncClass_EtherWrite)this.DataContext).EtherWriteWindow = null;
        }

    }
}
