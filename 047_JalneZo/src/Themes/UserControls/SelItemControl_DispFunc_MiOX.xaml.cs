using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// MiO-X choice of the item a display function shows (SelItemMoveClass_Disp), like SelItemControl_DispFunc.
    /// </summary>
    public partial class SelItemControl_DispFunc_MiOX : UserControl
    {
        public SelItemControl_DispFunc_MiOX(int nCTNo, Common.FuncClass_Display.ConditionType type)
        {
            InitializeComponent();
            // Each list is bound to the live collections of controller nCTNo.
            TMR.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.TMR;
            CNT.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.CNT;
            SER.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.SER;
            SER2.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.SER2;
            Txt.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.Txt;
            Master.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.Master;
            EBar.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherBarcode;
            ESe.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherSeisu;
            ESh.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherShosu;
        }

        /// <summary>
        /// The control closes its host window, so it must be placed inside a Window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).Close();
        }
    }
}
