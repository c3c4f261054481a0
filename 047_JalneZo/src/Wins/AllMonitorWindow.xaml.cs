/*
 * Shows a monitor window, owned by the main window, whose column count is kept in the Spin1 spin
 * control. On close it saves its location and column count into the ControllerDataClass held as
 * its DataContext, then unlinks itself from that object. Its collection view filter lets only
 * button, display, lamp, toggle and Ether-write function items through.
 */
using static JalneZo.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JalneZo.Wins
{
    /// <summary>
    /// AllMonitorWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AllMonitorWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AllMonitorWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// 列数
        /// </summary>
        public int ColValue
        {
            // The spin value is cast to int, which drops any fraction, so 3.7 reads as 3; the
            // setter casts back to decimal.
            get { return (int)this.Spin1.Value; }
            set { this.Spin1.Value = (decimal)value; }
        }

        /// <summary>
        /// 画面クローズ中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// 画面クローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                // DataContext must be a ControllerDataClass. If the cast or any later step throws,
                // the catch below skips the remaining steps. Location and column count are saved
                // before the links are cleared, so AllMonitorData is still set when MonitorWindow
                // is nulled.
                CommonData.WindowLocationSave(((ControllerDataClass)this.DataContext).LocData, this);

                // 列数保存[ユーザ設定]
                ((ControllerDataClass)this.DataContext).AllMonitorCol = this.ColValue;

                ((ControllerDataClass)this.DataContext).AllMonitorData.MonitorWindow = null;
                ((ControllerDataClass)this.DataContext).AllMonitorData = null;
            }
            catch (Exception ex)
            {
                // Failures are only written to the console; the window still closes.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// フィルタリング
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFilter(object sender, FilterEventArgs e)
        {
            // Only these five item types are accepted; every other item in the source is hidden.
            e.Accepted = e.Item is FuncClass_Button || e.Item is FuncClass_Display ||
                e.Item is FuncClass_Lamp || e.Item is FuncClass_Toggle || e.Item is FuncClass_EtherWrite;
        }
    }
}
