/*
 * Editor window for fixed-text rows shown in lstFix. Closing stores the window position in the
 * shared FixTxtLocation and clears the shared TxtWindow reference. Pressing Enter moves focus to
 * the next row's FixTextItem. It finds the row container and searches its visual tree for that
 * item. On the last row, Enter keeps its default behaviour.
 */
using static JalneZo.Common;
using JalneZo.Themes.CustomControls.Item;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace JalneZo.Wins
{
    /// <summary>
    /// FixTextWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FixTextWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FixTextWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }

        /// <summary>
        /// 画面 クローズ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // ウィンドウの位置を格納
            CommonData.WindowLocationSave(MotoData.m_CommonData.FixTxtLocation, this);

            // The location is saved first, while this window is still valid; clearing the
            // reference means the shared data no longer points at a closed window.
            MotoData.m_CommonData.TxtWindow = null;
        }

        /// <summary>
        /// ok
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // OK only closes; saving happens in Window_Closed.
            this.Close();
        }

        /// <summary>
        /// ListView内の要素でキーが押されたときの処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The preview event tunnels, so this handler sees Enter before the focused text box
            // does.
            if (e.Key == Key.Return)
            {//エンターキーを押したら
                //エンターキーを押す直前にフォーカスがあった項目のテキストボックスを取得
                var foc = Keyboard.FocusedElement as FrameworkElement;
                if (foc != null)
                {
                    //フォーカスがあったListViewItemを取得
                    var lvitem = ItemsControl.ContainerFromElement(this.lstFix, foc) as ListViewItem;

                    // The result is null when focus sits outside any lstFix row, for example on
                    // the OK button.
                    if (lvitem != null)
                    {
                        //フォーカスがあったListViewItemの項番
                        int index_before = this.lstFix.ItemContainerGenerator.IndexFromContainer(lvitem);

                        //次のフォーカス位置を項番を取得
                        int index_next = index_before + 1;

                        //最後尾じゃない場合
                        if (index_next < this.lstFix.Items.Count)
                        {
                            //次の項番のListViewItemを取得
                            ListViewItem lv = this.lstFix.ItemContainerGenerator.ContainerFromIndex(index_next) as ListViewItem;

                            // ContainerFromIndex returns null for rows that have not been
                            // generated, such as virtualized rows off screen. In that case Enter
                            // is left unhandled.
                            if (lv != null)
                            {
                                //次の項番のListViewItem内にあるFix文字を参照しているテキストボックスを取得
                                FixTextItem txtbox = FindVisualChild<FixTextItem>(lv);

                                // Handled is set only after a successful move. Example: with 5
                                // rows, focus in row 2 moves to row 3, while row 4 gives index 5,
                                // which is not less than 5, so nothing happens.
                                if (txtbox != null)
                                {
                                    //次の項番のフォーカスを移動
                                    txtbox.txtFocus();
                                    //エンターキーによる次のコントロールへのフォーカスを防ぐ
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// データコンテナからキャストした目的項目を取得
        /// </summary>
        /// <typeparam name="T">目的のUI</typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first search: each child is tested before its own subtree, and the first match
            // in tree order wins.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                // 子要素を取得
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                // 目的の型に変換する
                T result = child as T;
                if (result != null)
                {
                    return result;
                }

                // 変換できなければ、子要素を再帰的に探索する
                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            // Returns null when no descendant is of type T; the parent itself is never tested.
            return null;
        }
    }
}
