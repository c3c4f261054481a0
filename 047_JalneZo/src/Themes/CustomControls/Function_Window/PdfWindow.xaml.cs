/*
 * A window that wraps the C1PdfViewer1 control. Start closes any open document, opens the file for
 * reading and queues the load on the application dispatcher. Next, Back and First run the viewer's
 * page commands only when those commands report they can execute, and Jump goes to a page number
 * given as text. Closing the window only hides it, so the same instance can be shown again and
 * reused.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using System.ComponentModel;
using Microsoft.Win32;
using System.IO;

namespace JalneZo.Themes.CustomControls.Function_Window {
    /// <summary>
    /// PdfWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PdfWindow : Window, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        /// <summary>
        /// Zoom and view mode are read from and written to the viewer directly and raise no change
        /// notification.
        /// </summary>
        public double   ZoomValue       { get { return C1PdfViewer1.Zoom; }     set { C1PdfViewer1.Zoom = value; }}
        public C1.WPF.PdfViewer.ViewMode ViewModeValue { get { return C1PdfViewer1.ViewMode; } set { C1PdfViewer1.ViewMode = value; } }
        public string   FilePath        {
            get {
                return _FilePath;

            }
            set
            {
                _FilePath = value;
                // FilePath is the only property here that raises PropertyChanged.
                OnPropertyChanged("FilePath");

            }
        }
        private string _FilePath = "";

        public void Start(string path) {
            try {
                C1PdfViewer1.CloseDocument();

                // FilePath is set only after the file opens, so a failed open leaves the old path
                // in place.
                Stream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                FilePath = path;

                Application.Current.Dispatcher.BeginInvoke(new Action(() => {

                    // The lambda keeps the open stream until the dispatcher runs the load.
                    C1PdfViewer1.LoadDocument(fileStream);
                }));
            } catch(Exception ex) {
                // A failure is only written to the console, and the earlier document is already
                // closed by then.
                Console.WriteLine(ex.Message);
            }
        }
        public void Next() {
            if (C1PdfViewer1.NextPageCommand.CanExecute(null)) {

                C1PdfViewer1.NextPageCommand.Execute(null);

            }
        }

        public void Back() {
            if (C1PdfViewer1.PreviousPageCommand.CanExecute(null)) {

                C1PdfViewer1.PreviousPageCommand.Execute(null);

            }
        }
        public void Jump(string path) {
            // Text that is not a number makes int.Parse throw here, and nothing catches it.
            C1PdfViewer1.GoToPage(int.Parse(path));
        }
        public void First() {
            if (C1PdfViewer1.FirstPageCommand.CanExecute(null)) {

                C1PdfViewer1.FirstPageCommand.Execute(null);

            }
        }
        public void End() {
            Hide();
        }
        public PdfWindow() {
            InitializeComponent();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // Cancelling the close keeps the window alive so that Start can be called on it again.
            e.Cancel = true;
            this.Hide();
        }
    }
}
