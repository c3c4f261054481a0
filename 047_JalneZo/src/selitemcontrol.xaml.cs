/*
 * Panel for picking an I/O item on a MiO-type controller inside SelItemWindow. The constructor
 * binds to the shared SelItemSelected object and writes the controller number onto it. It then
 * fills the input, output and global flag lists from that controller's IOData. It also titles
 * eight ID headers as ID.1 to ID.8, each followed by that ID name's TitleMemo text. SelItemWindow
 * calls ScrollMethod once the content has rendered. OK closes the host window only when
 * SelItemSelected.OKbtnEna() accepts the selection.
 */
using static JalneZo.MotoData;
using JalneZo.Themes.CustomControls.Item;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// SelItemControl_MiO.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemControl_MiO : UserControl
    {
        /// <summary>
        /// nCtNo must index lstCtrlData, and that controller needs at least eight MiO_ID_Data
        /// entries, or the header lines throw.
        /// </summary>
        public SelItemControl_MiO(int nCtNo)
        {
            InitializeComponent();

            // 画面初期化
            this.DataContext = m_CommonData.SelItemSelected;

            // コントローラー番号セット
            m_CommonData.SelItemSelected.CtNo = nCtNo;

            // リスト設定
            mioIn.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.MiO_IN;
            mioOut.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.MiO_OUT;
            gFLAG.ItemsSource = m_CommonData.lstCtrlData[nCtNo].IOData.MiO_GFLAG;

            // タイトル設定
            d1.Header = ("ID.1" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[0].ID_Name.TitleMemo());
            // Headers are numbered from 1, while the array index starts at 0; for example, d2 uses
            // MiO_ID_Data[1].
            d2.Header = ("ID.2" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[1].ID_Name.TitleMemo());
            d3.Header = ("ID.3" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[2].ID_Name.TitleMemo());
            d4.Header = ("ID.4" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[3].ID_Name.TitleMemo());
            d5.Header = ("ID.5" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[4].ID_Name.TitleMemo());
            d6.Header = ("ID.6" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[5].ID_Name.TitleMemo());
            d7.Header = ("ID.7" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[6].ID_Name.TitleMemo());
            d8.Header = ("ID.8" + m_CommonData.lstCtrlData[nCtNo].IOData.MiO_ID_Data[7].ID_Name.TitleMemo());
        }

        /// <summary>
        /// コンテンツ描画時イベント
        /// </summary>
        public void ScrollMethod()
        {
            // IN, OUT and FLAG are separate elements from the mioIn, mioOut and gFLAG lists that
            // the constructor fills.
            IN.UpdateSelectionFromIndex();
            OUT.UpdateSelectionFromIndex();
            FLAG.UpdateSelectionFromIndex();
        }

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (m_CommonData.SelItemSelected.OKbtnEna() == false)
            {
                // On failure only a message is shown, and the dialog stays open.
                MessageBox.Show(App.GetWord("入出力を正しく設定してください"));
            }
            else
            {
                // The control has no window of its own, so it reaches its host through
                // Window.GetWindow before it sets the result and closes.
                Window.GetWindow(this).DialogResult = true;
                Window.GetWindow(this).Close();
            }
        }

        /// <summary>
        /// キャンセルボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel sets DialogResult to false, so ShowDialog on the host returns false.
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }
    }
}
