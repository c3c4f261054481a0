using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;

namespace JalneZo
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private double _FontType_40 = 40;
        public double FontType_40 { get { return _FontType_40; } set { _FontType_40 = value; RaisePropertyChanged(); } }
        private double _FontType_25 = 25;
        public double FontType_25 { get { return _FontType_25; } set { _FontType_25 = value; RaisePropertyChanged(); } }
        private double _FontType_20 = 20;
        public double FontType_20 { get { return _FontType_20; } set { _FontType_20 = value; RaisePropertyChanged(); } }
        private double _FontType_18 = 18;
        public double FontType_18 { get { return _FontType_18; } set { _FontType_18 = value; RaisePropertyChanged(); } }
        private double _FontType_16 = 16;
        public double FontType_16 { get { return _FontType_16; } set { _FontType_16 = value; RaisePropertyChanged(); } }
        private double _FontType_15 = 15;
        public double FontType_15 { get { return _FontType_15; } set { _FontType_15 = value; RaisePropertyChanged(); } }
        private double _FontType_14 = 14;
        public double FontType_14 { get { return _FontType_14; } set { _FontType_14 = value; RaisePropertyChanged(); } }
        private double _FontType_13 = 13;
        public double FontType_13 { get { return _FontType_13; } set { _FontType_13 = value; RaisePropertyChanged(); } }
        private double _FontType_12 = 12;
        public double FontType_12 { get { return _FontType_12; } set { _FontType_12 = value; RaisePropertyChanged(); } }
        private double _FontType_11 = 11;
        public double FontType_11 { get { return _FontType_11; } set { _FontType_11 = value; RaisePropertyChanged(); } }
        private double _FontType_10 = 10;
        public double FontType_10 { get { return _FontType_10; } set { _FontType_10 = value; RaisePropertyChanged(); } }
        private double _FontType_9 = 9;
        public double FontType_9 { get { return _FontType_9; } set { _FontType_9 = value; RaisePropertyChanged(); } }
        private double _FontType_8 = 8;
        public double FontType_8 { get { return _FontType_8; } set { _FontType_8 = value; RaisePropertyChanged(); } }

        /// <summary>
        /// 表示言語の文字列を取得する(Lang_*.xamlのキー)。見つからない場合はキーをそのまま返す
        /// </summary>
        public static string GetWord(string key)
        {
            return Current?.TryFindResource(key) as string ?? key;
        }

        /// <summary>
        /// The function controls' templates and the language dictionary are merged in App.xaml, so
        /// they are loaded before MotoData builds CommonData; the first argument is the project
        /// file to open.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Common.SYSTEM_PATH = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Common.SiOFile = e.Args.Length > 0 ? e.Args[0] : "";

            MainWindow window = new MainWindow();
            MainWindow = window;
            window.Show();
        }
    }
}
