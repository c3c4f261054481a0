/*
 * Binds the log-item list to the shared controller-data list and its text area to the shared
 * common data, so both show the state the rest of the program edits.
 */
using System.Windows.Controls;

namespace JalneZo.Themes.UserControls
{
    /// <summary>
    /// LogItemControlData.xaml の相互作用ロジック
    /// </summary>
    public partial class LogItemControlData : UserControl
    {
        public LogItemControlData()
        {
            InitializeComponent();
            this.BindBox.ItemsSource = MotoData.m_CommonData.lstCtrlData;
            this.BindText.DataContext = MotoData.m_CommonData;
        }
    }
}
