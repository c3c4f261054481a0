/*
 * Memo window whose content comes from XAML bindings; the code only sets the main window as owner.
 */
using System.Windows;

namespace JalneZo.Wins
{
    /// <summary>
    /// メモ(入出力のコメント)の表示と読込み (DataContext は ControllerDataClass)
    /// </summary>
    public partial class MemoWindow : Window
    {
        public MemoWindow()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }
    }
}
