/*
 * Dialog for picking controllers found by a search. The constructor resets the shared progress and
 * waits 500 ms if the shared task flag is still set. Once the content has rendered, the shared
 * start command runs with the DataContext. Closing clears that flag and waits again if it had been
 * set. OK copies the selected entries into items, and the IP buttons edit the shared IPList.
 */
using static JalneZo.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JalneZo.Wins
{
    /// <summary>
    /// ControllerSearchWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ControllerSearchWindow : Window
    {
        /// <summary>
        /// 選択されたアイテム
        /// </summary>
        public List<SearchCtItemClass> items = new List<SearchCtItemClass>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ControllerSearchWindow()
        {
            // プログレス
            MotoData.m_CommonData.SearchWindowData.Prog = 0;

            // タスクが終わるまで待機
            if (MotoData.m_CommonData.SearchWindowData.CTSearchData.TskFlg)
            {
                // タスクが終わるまで待機
                System.Threading.Thread.Sleep(500);
            }

            // The window is built only after the wait, so the constructor blocks the UI thread for
            // up to 500 ms.
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// 全選択
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Selects every row in lst, so a following OK returns all of them.
            this.lst.SelectAll();
        }

        /// <summary>
        /// ok
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Selected entries are appended to items in selection order. Each must be a
            // SearchCtItemClass, or the cast throws.
            if (this.lst.SelectedItems != null)
            {
                for (int i = 0; i < this.lst.SelectedItems.Count; i++)
                {
                    this.items.Add((SearchCtItemClass)this.lst.SelectedItems[i]);
                }
            }

            // A true result tells the caller that items is filled. The cancel path leaves
            // DialogResult unset.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// ng
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 検索スタート
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // 検索スタート
            MotoData.m_CommonData.SearchWindowData.CommandSearchStart.Execute((SearchWindowClass)this.DataContext);
        }

        /// <summary>
        /// 画面クローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The flag is read before it is cleared, so the 500 ms wait happens only when a task
            // was marked as running.
            bool break_flg = MotoData.m_CommonData.SearchWindowData.CTSearchData.TskFlg;

            // テスクフラグ
            MotoData.m_CommonData.SearchWindowData.CTSearchData.TskFlg = false;

            // タスクが終わるまで待機
            if (break_flg)
            {
                // タスクが終わるまで待機
                System.Threading.Thread.Sleep(500);
            }
        }

        /// <summary>
        /// ip追加ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Joins the three octet boxes with a literal last part, without validation; for
            // example, 192, 168 and 1 give "192.168.1.xxx".
            MotoData.m_CommonData.SearchWindowData.IPList.Add(this.txt1.Text + "." + this.txt2.Text + "." + this.txt3.Text + ".xxx");
        }

        /// <summary>
        /// ip削除ボタン
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when no row is chosen, and RemoveAt(-1) would throw. The list
            // index is used directly as the IPList index.
            if (this.lstIP.SelectedIndex >= 0)
            {
                MotoData.m_CommonData.SearchWindowData.IPList.RemoveAt(this.lstIP.SelectedIndex);
            }
        }
    }
}
