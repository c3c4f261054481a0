/*
 * Dialog for editing a macro's argument list, held in the window's DataContext as a
 * FuncClass_Macro. The OK handler drops blank assignment rows from ArgumentData in place and sets
 * DialogResult to true. The other button just closes the window and leaves DialogResult unset.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    /// <summary>
    /// ArgumentWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ArgumentWindow: Window
    {
        public ArgumentWindow()
        {
            InitializeComponent();
            // The main window becomes the owner, so this dialog stays above it.
            Owner = MotoData.m_CommonData.MainW;
            aaa.DataContext = MotoData.m_CommonData;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // 編集前のコレクションブランク除いたコレクションを作る（変更中のコレクションだと正しくリムーブされないため）
            List<ArgumentClass> temp = new List<ArgumentClass>();
            // An entry is kept only when neither FixTxtData.No1 nor No2 is -1. For example, A,
            // then B with No1 of -1, then C becomes A, C, in the same order.
            for (int i = 0; i < ((FuncClass_Macro)DataContext).ArgumentData.Count; i++)
            {
                if ((((FuncClass_Macro)DataContext).ArgumentData[i].FixTxtData.No1 == -1 || ((FuncClass_Macro)DataContext).ArgumentData[i].FixTxtData.No2 == -1))
                {
                    // ブランクの代入文はスキップ
                    continue;
                }
                temp.Add(((FuncClass_Macro)DataContext).ArgumentData[i]);
            }

            // ブランク除いた編集後のコレクションを作る
            int Cnt;
            // The count is captured first because each RemoveAt(0) shrinks the collection, so the
            // loop bound must stay fixed.
            Cnt = ((FuncClass_Macro)DataContext).ArgumentData.Count;
            // いったん編集前の状態に戻す
            for (int i = 0; i < Cnt; i++)
            {
                ((FuncClass_Macro)DataContext).ArgumentData.RemoveAt(0);
            }
            // 編集後のコレクションを追加
            for (int i = 0; i < temp.Count; i++)
            {
                ((FuncClass_Macro)DataContext).ArgumentData.Add(temp[i]);
            }

            DialogResult = true;
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
