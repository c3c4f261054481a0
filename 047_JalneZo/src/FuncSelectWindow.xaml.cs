using System.Windows;

namespace JalneZo
{
    /// <summary>
    /// FuncSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FuncSelectWindow : Window
    {
        /// <summary>
        /// The default is 0, since WPF rejects a null default for an int property.
        /// </summary>
        public static readonly DependencyProperty FuncNoProperty = DependencyProperty.Register("FuncNo", typeof(int), typeof(FuncSelectWindow), new UIPropertyMetadata(0));
        public int FuncNo
        {
            get { return (int)GetValue(FuncNoProperty); }
            set { SetValue(FuncNoProperty, value); }
        }
        public FuncSelectWindow()
        {
            InitializeComponent();
            // Without the owner, the window loses its parent and disappears.
            Owner = MotoData.m_CommonData.MainW; //オーナー指定しないとモノリスが親不明で消える
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Tag holds the function number as text; a Tag that is not an integer
            // throws here.
            FuncNo = System.Convert.ToInt32(((System.Windows.Controls.Button)sender).Tag.ToString());
            DialogResult = true;
            Close();
        }
    }
}
