/*
 * Dialog content that fills eight selection lists from the IOData collections of control panel
 * nCTNo. It disables the SDData choice unless the condition type is AUTO, and its OK and cancel
 * buttons close the hosting window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static JalneZo.MotoData;
using static JalneZo.Common.FuncClass_Display;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// SelItemControl_DispFunc.xaml 的交互逻辑
    /// </summary>
    public partial class SelItemControl_DispFunc
    {
        /// <summary>コンストラクタ</summary>
        /// <param name="nCTNo">制御盤番号</param>
        public SelItemControl_DispFunc(int nCTNo, ConditionType type)
        {
            InitializeComponent();

            // 背景から作成する場合、データ表示はできないので選択肢から除外
            TMR.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.TMR;
            // All eight lists read from the same panel entry, the one chosen by nCTNo.
            CNT.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.CNT;
            SER.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.SER;
            Txt.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.Txt;
            Master.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.Master;
            EBar.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherBarcode;
            ESe.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherSeisu;
            ESh.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCTNo].IOData.EtherShosu;
            // Disabling and greying SDData keeps it from being chosen for any condition type other
            // than AUTO.
            if (type != ConditionType.AUTO)
            {
                SDData.IsEnabled = false;
                SDData.Background = System.Windows.Media.Brushes.LightGray;
            }
        }

        //======================================================================================
        //
        //      操作
        //
        //======================================================================================
        /// <summary>OKボタン(contentsの選択結果を受け取ったあと、自分を破棄)</summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult requires the window to have been shown with ShowDialog; that
            // call then returns true.
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        /// <summary>キャンセルボタン(自分の破棄)</summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Window.GetWindow(this).Close();
        }
    }
}
