// Stand-in for the shared controls library's in-place window (C1.WPF.C1Window): the dialog members that 019_Olap
// calls. ShowModal hosts the window in a plain WPF window shown as a dialog; Close and DialogResult close it, and
// Closing lets the caller read the content first (or cancel).
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    public partial class C1Window
    {
        private Window _host;
        private bool _centerOnScreen;
        private MessageBoxResult _dialogResult;

        /// <summary>Gets or sets the caption shown in the window's title bar.</summary>
        public object Header { get; set; }

        /// <summary>Gets or sets whether the user may resize the window.</summary>
        public bool IsResizable { get; set; } = true;

        /// <summary>Gets or sets the brush laid over the application while the window is modal.</summary>
        public Brush ModalBackground { get; set; }

        /// <summary>Fires before the window closes; cancelling keeps it open.</summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Gets or sets how the window was closed; setting it closes the window.
        /// </summary>
        public MessageBoxResult DialogResult
        {
            get { return _dialogResult; }
            set
            {
                _dialogResult = value;
                Close();
            }
        }

        /// <summary>
        /// Places the window in the middle of the screen when it is shown.
        /// </summary>
        public void CenterOnScreen()
        {
            _centerOnScreen = true;
        }

        /// <summary>
        /// Shows the window and waits until it is closed.
        /// </summary>
        public void ShowModal()
        {
            _host = new Window
            {
                Content = this,
                Title = Convert.ToString(Header),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = IsResizable ? ResizeMode.CanResize : ResizeMode.NoResize,
                WindowStartupLocation = _centerOnScreen ? WindowStartupLocation.CenterScreen : WindowStartupLocation.Manual,
                ShowInTaskbar = false
            };
            var app = Application.Current;
            if (app != null && app.MainWindow != null && app.MainWindow.IsVisible)
                _host.Owner = app.MainWindow;
            _host.Closing += (s, e) => OnClosing(e);
            try
            {
                _host.ShowDialog();
            }
            finally
            {
                _host.Content = null;
                _host = null;
            }
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        public void Close()
        {
            if (_host != null)
                _host.Close();
            else
                OnClosing(new CancelEventArgs());
        }

        /// <summary>
        /// Raises <see cref="Closing"/>.
        /// </summary>
        protected virtual void OnClosing(CancelEventArgs e)
        {
            if (Closing != null)
                Closing(this, e);
        }
    }
}
