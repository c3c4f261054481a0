/*
 * User control for a dialog that selects an item of controller nCtNo. It binds to the shared
 * SelItemSelected object and records nCtNo in it. It lists the controller's MiOX flags and titles
 * sixteen headers with an ID label plus each ID's TitleMemo text. OK closes the hosting window
 * with DialogResult true only when OKbtnEna passes, and otherwise shows a message and keeps the
 * dialog open. The other button closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common.SelItemSelectedClass;

namespace JalneZo
{
    /// <summary>
    /// SelItemControl_MiOX.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemControl_MiOX : UserControl
    {
        public SelItemControl_MiOX(int nCtNo)
        {
            InitializeComponent();
            DataContext = MotoData.m_CommonData.SelItemSelected;

            // The controller number is written into the shared SelItemSelected, so it stays set
            // after this dialog closes.
            MotoData.m_CommonData.SelItemSelected.CtNo = nCtNo;
            gFLAG.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_FLAG;

            // ID labels run 0 to 9 and then A to F for indexes 10 to 15, for example index 10
            // gives "ID.A". MiOX_ID_Data needs at least 16 entries, or the indexing below throws.
            n1.Header = "ID.0" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[0].ID_Name.TitleMemo();
            n2.Header = "ID.1" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[1].ID_Name.TitleMemo();
            n3.Header = "ID.2" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[2].ID_Name.TitleMemo();
            n4.Header = "ID.3" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[3].ID_Name.TitleMemo();
            n5.Header = "ID.4" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[4].ID_Name.TitleMemo();
            n6.Header = "ID.5" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[5].ID_Name.TitleMemo();
            n7.Header = "ID.6" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[6].ID_Name.TitleMemo();
            n8.Header = "ID.7" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[7].ID_Name.TitleMemo();
            n9.Header = "ID.8" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[8].ID_Name.TitleMemo();
            n10.Header = "ID.9" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[9].ID_Name.TitleMemo();
            n11.Header = "ID.A" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[10].ID_Name.TitleMemo();
            n12.Header = "ID.B" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[11].ID_Name.TitleMemo();
            n13.Header = "ID.C" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[12].ID_Name.TitleMemo();
            n14.Header = "ID.D" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[13].ID_Name.TitleMemo();
            n15.Header = "ID.E" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[14].ID_Name.TitleMemo();
            n16.Header = "ID.F" + MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.MiOX_ID_Data[15].ID_Name.TitleMemo();

        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A false result leaves the dialog open so the selection can be corrected. The message
            // text is looked up through App.GetWord first.
            if (MotoData.m_CommonData.SelItemSelected.OKbtnEna() == false)
            {
                MessageBox.Show(App.GetWord("入出力を正しく設定してください"));
            }
            else
            {
                Window.GetWindow(this).DialogResult = true;
                Window.GetWindow(this).Close();
             }
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Cancel closes without any validation.
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }


        /// <summary>
        /// インデックス変更時にScrollを実行する
        /// </summary>
        public void ScrollMethod()
        {
            //MiOX
            IN.UpdateSelectionFromIndex();
            // OUT and FLG re-apply their selection from their index in the same way as IN.
            OUT.UpdateSelectionFromIndex();
            FLG.UpdateSelectionFromIndex();
        }
    }
}
