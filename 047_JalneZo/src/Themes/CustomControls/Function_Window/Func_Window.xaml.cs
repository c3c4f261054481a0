/*
 * A window owned by the main window for a FuncClass_Lamp DataContext; on close it records its
 * position in WinLocation and clears the object's LampWin reference.
 */
using System;
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public partial class Func_Window : Window
    {
        public Func_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CommonData.WindowLocationSave(((Common.FuncClass_Lamp)this.DataContext).WinLocation, this);

            ((Common.FuncClass_Lamp)this.DataContext).LampWin = null;
        }
    }
}
