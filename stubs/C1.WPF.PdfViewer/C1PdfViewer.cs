// Stand-in for the C1 WPF PDF viewer control (C1.WPF.PdfViewer.C1PdfViewer), holding only the members the program calls; it renders no pages.
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.veltenor.com/winfx/2006/xaml", "C1.WPF.PdfViewer")]

namespace C1.WPF.PdfViewer
{
    /// <summary>
    /// How the page is fitted into the viewer.
    /// </summary>
    public enum ViewMode
    {
        Normal,
        FitWidth,
        OnePage,
    }

    /// <summary>
    /// Keeps the loaded document, its page count and the current page, and shows the page number.
    /// </summary>
    public class C1PdfViewer : ContentControl
    {
        private byte[] _document;

        public double Zoom { get; set; } = 1.0;
        public ViewMode ViewMode { get; set; } = ViewMode.Normal;
        public int PageCount { get; private set; }
        public int PageNumber { get; private set; }

        public ICommand NextPageCommand { get; }
        public ICommand PreviousPageCommand { get; }
        public ICommand FirstPageCommand { get; }

        public C1PdfViewer()
        {
            NextPageCommand = new PageCommand(() => PageNumber < PageCount, () => GoToPage(PageNumber + 1));
            PreviousPageCommand = new PageCommand(() => PageNumber > 1, () => GoToPage(PageNumber - 1));
            FirstPageCommand = new PageCommand(() => PageCount > 0, () => GoToPage(1));
        }

        public void LoadDocument(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                _document = copy.ToArray();
            }
            stream.Dispose();
            // Page objects are the dictionaries typed /Page (not /Pages).
            string text = System.Text.Encoding.GetEncoding(28591).GetString(_document);
            PageCount = Regex.Matches(text, @"/Type\s*/Page(?![a-zA-Z])").Count;
            GoToPage(1);
        }

        public void CloseDocument()
        {
            _document = null;
            PageCount = 0;
            PageNumber = 0;
            Content = null;
        }

        public void GoToPage(int page)
        {
            if (_document == null || page < 1 || page > PageCount)
            {
                return;
            }
            PageNumber = page;
            Content = page + " / " + PageCount;
        }

        private class PageCommand : ICommand
        {
            private readonly Func<bool> _canExecute;
            private readonly Action _execute;

            public PageCommand(Func<bool> canExecute, Action execute)
            {
                _canExecute = canExecute;
                _execute = execute;
            }

            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) { return _canExecute(); }

            public void Execute(object parameter) { _execute(); }
        }
    }
}
