using System.Windows;

namespace JalneZo
{
    /// <summary>
    /// FuncSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FuncSelectWindow : Window
    {
        /// <summary>
        /// Default metadata is null although the type is int, and the getter's cast depends on the
        /// value having been set.
        /// </summary>
        public static readonly DependencyProperty FuncNoProperty = DependencyProperty.Register("FuncNo", typeof(int), typeof(FuncSelectWindow), new UIPropertyMetadata(null));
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
