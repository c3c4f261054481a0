/*
 * A window owned by the main window whose DataContext must be a FuncClass_Display; when it closes
 * it stores its position in that object's WinLocation and clears the object's DispWindow reference
 * to this closed window.
 */
using System;
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// DisplayFunc_Window.xaml の相互作用ロジック。
    /// </summary>
    public partial class DisplayFunc_Window : Window
    {
        public DisplayFunc_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            CommonData.WindowLocationSave(((Common.FuncClass_Display)this.DataContext).WinLocation, this);

            ((Common.FuncClass_Display)this.DataContext).DispWindow = null;
        }
    }
}
