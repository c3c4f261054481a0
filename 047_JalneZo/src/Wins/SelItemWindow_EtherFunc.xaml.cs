/*
 * Window whose only setup in code is loading its markup and making the shared main window its
 * owner, so it stays above that window.
 */
using JalneZo.Themes.UserControls;
using System.Windows;

namespace JalneZo.Wins
{
    /// <summary>
    /// SelItemWindow_EtherFunc.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemWindow_EtherFunc : Window
    {
        public SelItemWindow_EtherFunc()
        {
            InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }
    }
}
