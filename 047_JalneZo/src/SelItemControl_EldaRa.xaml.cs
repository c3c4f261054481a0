/*
 * User control for a selection dialog bound to the shared SelItemSelected object. It lists the IN,
 * OUT and FLAG entries of controller nCtNo, and its two buttons close the hosting window with
 * DialogResult true or false.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo
{
    /// <summary>
    /// SelItemControl_EldaRa.xaml の相互作用ロジック
    /// </summary>
    public partial class SelItemControl_EldaRa : UserControl
    {
        public SelItemControl_EldaRa(int nCtNo)
        {
            InitializeComponent();
            DataContext = MotoData.m_CommonData.SelItemSelected;

            // nCtNo must be a valid index into lstCtrlData.
            IN.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.IN;
            OUT.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.OUT;
            FLAG.ItemsSource = MotoData.m_CommonData.lstCtrlData[nCtNo].IOData.SiO_Data.FLAG;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = true;
            Window.GetWindow(this).Close();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Window.GetWindow(this).DialogResult = false;
            Window.GetWindow(this).Close();
        }
    }
}
