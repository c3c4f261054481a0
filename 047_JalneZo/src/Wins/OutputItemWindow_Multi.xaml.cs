using JalneZo.Themes.UserControls;
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common.ControllerDataClass;

namespace JalneZo.Wins
{
    /// <summary>
    /// OutputItemWindow_Multi.xaml の相互作用ロジック
    /// </summary>
    public partial class OutputItemWindow_Multi : Window
    {
        /// <summary>
        /// Hosts one output-item control chosen by controller type; S1000 and EldaRa share the same
        /// control and size, MiOX has its own, and every other type falls through to the MiO
        /// control.
        /// </summary>
        public OutputItemWindow_Multi(CtrlTypeNo ctrlTypeNo)
        {
            InitializeComponent();
            // Owner is the shared main window, so this dialog stays above it.
            this.Owner = MotoData.m_CommonData.MainW;
            if (ctrlTypeNo == CtrlTypeNo.S1000 || ctrlTypeNo == CtrlTypeNo.EldaRa)
            {
                this.grd.Children.Add(new OutputMultiItemsControl());
                this.Height = 550;
                this.Width = 350;
            }
            else if(ctrlTypeNo == CtrlTypeNo.MiOX)
            {
                this.grd.Children.Add(new MiOXOutputMultiItemsControl());
                this.Height = 550;
                this.Width = 350;
            }
            else
            {
                this.grd.Children.Add(new MiOOutputMultiItemsControl());
                this.Height = 450;
                this.Width = 450;
            }
        }
    }
}
