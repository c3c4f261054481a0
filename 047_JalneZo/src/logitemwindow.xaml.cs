/*
 * Dialog for log item settings. On OK it checks every controller row of the LogItemSettingClass
 * held in DataContext. A row's controller number must index the shared controller list, and its
 * category must lie in 0 to 29. Categories 20 and 24 are refused for controllers that are not
 * MiOX. Rows that fail are marked through their Err flags for display. If any row fails, a message
 * appears and the window stays open; otherwise it closes with DialogResult true.
 */
using static JalneZo.MotoData;
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// LogItemWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class LogItemWindow : Window
    {
        public LogItemWindow()
        {
            InitializeComponent();
            // The owner is the main window held in shared data, so this dialog stays above it.
            Owner = m_CommonData.MainW;
        }

        /// <summary>
        /// OKボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Common.LogItemSettingClass selData = new Common.LogItemSettingClass();
            // DataContext must hold a LogItemSettingClass, or this cast throws.
            selData = (Common.LogItemSettingClass)this.DataContext;
            // Any failing row sets this flag, but the loop still visits every row so that each bad
            // row is marked.
            bool blEr = false;
            for (int i = 0; i < selData.LogItem_ControllerData.Count; i++)
            {
                // コントローラNo
                if ((selData.LogItem_ControllerData[i].CtNo < 0) || (selData.LogItem_ControllerData[i].CtNo >= m_CommonData.lstCtrlData.Count))
                {
                    selData.LogItem_ControllerData[i].ColorData.Err = true;
                    blEr = true;
                }
                else
                {
                    // CtNo has already passed the range check, so this index into lstCtrlData is
                    // valid. The rule refuses categories 20 and 24 on any controller type other
                    // than MiOX.
                    if ((m_CommonData.lstCtrlData[selData.LogItem_ControllerData[i].CtNo].CtrlType != Common.ControllerDataClass.CtrlTypeNo.MiOX) &&
                        ((selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category == 20) || (selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category == 24)))
                    {
                        if ((selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category == 20) || (selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category == 24))
                        {
                            selData.LogItem_ControllerData[i].ColorData2.Err = true;
                            blEr = true;
                        }
                    }
                    else
                    {
                        // Only this path clears ColorData.Err for an in-range controller. The
                        // 20/24 branch leaves ColorData as it was.
                        selData.LogItem_ControllerData[i].ColorData.Err = false;
                    }
                }

                // カテゴリー
                if ((selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category < 0) || (selData.LogItem_ControllerData[i].ItemData.DropDownItemParamData.Category >= 30))
                {
                    // Example: a category of -1 or 30 fails here. Values 0 to 29 pass.
                    selData.LogItem_ControllerData[i].ColorData2.Err = true;
                    blEr = true;
                }
                else
                {
                    selData.LogItem_ControllerData[i].ColorData2.Err = false;
                }
            }
            if (blEr)
            {
                // The dialog stays open so the user can correct the marked rows and press OK
                // again.
                MessageBox.Show(App.GetWord("未設定の項目があります。"));
            }
            else
            {
                // Setting DialogResult makes ShowDialog return true to the caller.
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// キャンセルボタン押下イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // When shown with ShowDialog, closing without setting DialogResult makes the call
            // return false.
            Close();
        }
    }
}
