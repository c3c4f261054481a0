/*
 * A window owned by the main window showing a VideoCameraDispClass from its DataContext; its
 * button just closes it. On close it sets that object's Disp to false and clears its VideoWindow
 * reference.
 */
using System;
using System.Windows;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// VideoCamera_Window.xaml の相互作用ロジック
    /// </summary>
    public partial class VideoCamera_Window : Window
    {
        public VideoCamera_Window()
        {
            InitializeComponent();

            this.Owner = MotoData.m_CommonData.MainW;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // With no DataContext there is no object to update, so closing then changes nothing.
            if (this.DataContext != null)
            {
                ((Common.VideoCameraDispClass)this.DataContext).Disp = false;
                ((Common.VideoCameraDispClass)this.DataContext).VideoWindow = null;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
