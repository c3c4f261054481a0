/*
 * Builds the Ether item window from its XAML and makes the main window its owner.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Wins
{
    /// <summary>
    /// EtherItemWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EtherItemWindow : Window
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EtherItemWindow()
        {
            this.InitializeComponent();
            this.Owner = MotoData.m_CommonData.MainW;
        }
    }
}
