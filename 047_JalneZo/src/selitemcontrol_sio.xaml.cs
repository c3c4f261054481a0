/*
 * SiO version of the selection panel. It binds to the shared SelItemSelected object and fills the
 * IN, OUT and FLAG lists from the chosen controller's SiO_Data. Unlike the MiO panel, it does not
 * store the controller number, and OK closes without any check.
 */
using static JalneZo.MotoData;
using JalneZo.Themes.CustomControls.Item;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// SelItemControl_SiO.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemControl_SiO : UserControl
    {
        /// <summary>
        /// nCtNo must be a valid index into lstCtrlData.
        /// </summary>
        public SelItemControl_SiO(int nCtNo)
        {
            InitializeComponent();

            // 画面初期化
            this.DataContext = m_CommonData.SelItemSelected;

            // リスト設定
            IN.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.IN;
            OUT.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.OUT;
            FLAG.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.FLAG;
        }

        /// <summary>
        /// コンテンツ描画時イベント
        /// </summary>
        public void ScrollMethod()
        {
        }

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Whatever is selected is accepted, and no validation runs before the true result.
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }

        /// <summary>
        /// キャンセルボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel reports false to the ShowDialog caller.
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }

    }
}
