using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using C1.Document;
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using SolidColorBrush = C1.Util.DX.Direct2D.SolidColorBrush;
using C1.WPF.FlexViewer.Resources;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// The area of the viewer that shows the document's pages, or their thumbnails, and keeps the
    /// viewing state: current page, zoom, rotation, page layout and text search.
    /// </summary>
    public class C1FlexViewerPane : PaneBase, INotifyPropertyChanged
    {
        #region fields
        private C1FlexViewer _owner;
        private C1DocumentSource _document;
        private readonly List<PageModel> _pages = new List<PageModel>();
        private readonly ScrollItem _scroller = new ScrollItem();
        private PageList _pageList;
        private ThumbnailList _thumbnails;
        private readonly HashSet<ThumbnailItem> _pendingThumbnails = new HashSet<ThumbnailItem>();
        private readonly Stack<int> _backward = new Stack<int>();
        private readonly Stack<int> _forward = new Stack<int>();
        private int _pageNumber;
        private int _pagesPerView = 1;
        private bool _facingPages;
        private bool _wideLayout;
        private bool _thumbViewMode;
        private bool _paginated = true;
        private bool _selectMouseMode;
        private FlexViewerZoomMode _zoomMode = FlexViewerZoomMode.ActualSize;
        private float _zoomFactor = 1f;
        private FlexViewerRotateView _rotation;
        private string _statusText = string.Empty;
        private List<SearchMatch> _matches;
        private int _matchIndex = -1;
        #endregion

        #region thumbnail appearance
        /// <summary>Padding inside a thumbnail.</summary>
        internal Thickness ThumbnailPadding = new Thickness(6);
        /// <summary>Space between a thumbnail's label and its image.</summary>
        internal double ThumbnailLabelSpacing = 4;
        /// <summary>Size of a thumbnail's page-number label.</summary>
        internal Size ThumbnailLabelSize = new Size(120, 20);
        /// <summary>Size of a thumbnail's image box.</summary>
        internal Size ThumbnailImageSize = new Size(120, 150);
        /// <summary>Space between thumbnails, kept clear when one is scrolled into view.</summary>
        internal Size ItemSpacing = new Size(12, 12);
        /// <summary>Direction in which the thumbnails scroll.</summary>
        internal FlexViewerThumbScrollDirection ThumbnailScrollDirection = FlexViewerThumbScrollDirection.Vertical;
        /// <summary>Outer and inner colours of a thumbnail under the pointer, and of the selected one.</summary>
        internal Color ThumbnailHoverColor = Color.FromRgb(0xC5, 0xE0, 0xF8);
        internal Color ThumbnailHoverInnerColor = Color.FromRgb(0xE3, 0xF0, 0xFB);
        internal Color ThumbnailSelectedColor = Color.FromRgb(0x99, 0xC9, 0xEF);
        /// <summary>Background and text colours of the label, and background of the image box.</summary>
        internal Color ThumbnailLabelBackground = Colors.Transparent;
        internal Color ThumbnailLabelForeground = Colors.Black;
        internal Color ThumbnailImageBackground = Colors.Transparent;
        /// <summary>Colour of the page paper.</summary>
        internal Color PageColor = Colors.White;
        /// <summary>Font size of the label, in points.</summary>
        internal double ThumbnailLabelFontSize = 9;
        #endregion

        /// <summary>
        /// Creates the pane and its commands.
        /// </summary>
        public C1FlexViewerPane()
        {
            _scroller.SetPane(this);
            _pageList = new PageList(this);
            _scroller.Content = _pageList;
            OpenCommand = new RelayCommand(() => _owner != null && _owner.OpenButtonVisible, () => _owner.OnOpenDocument());
            CloseCommand = new RelayCommand(() => HasDocument, () => DocumentSource = null);
            PrintCommand = new RelayCommand(() => HasDocument && !IsBusy, () => _document.Print());
            ExportCommand = new RelayCommand(() => HasDocument && !IsBusy, () => _document.Export());
            RefreshCommand = new RelayCommand(() => HasDocument && !IsBusy, Refresh);
            StopOperationCommand = new RelayCommand(() => IsBusy, StopOperation);
            FirstPageCommand = new RelayCommand(() => _pageNumber > 1, () => NavigateTo(1));
            PreviousPageCommand = new RelayCommand(() => _pageNumber > 1, () => NavigateTo(_pageNumber - 1));
            NextPageCommand = new RelayCommand(() => _pageNumber < PageCount, () => NavigateTo(_pageNumber + 1));
            LastPageCommand = new RelayCommand(() => _pageNumber < PageCount, () => NavigateTo(PageCount));
            NavigateBackwardCommand = new RelayCommand(() => _backward.Count > 0, () => StepHistory(_backward, _forward));
            NavigateForwardCommand = new RelayCommand(() => _forward.Count > 0, () => StepHistory(_forward, _backward));
            RotateClockwiseCommand = new RelayCommand(() => HasDocument, () => Rotate(1));
            RotateCounterClockwiseCommand = new RelayCommand(() => HasDocument, () => Rotate(3));
            OnePageViewCommand = new RelayCommand(() => HasDocument, () => SetPageLayout(1, false));
            FacingPagesCommand = new RelayCommand(() => HasDocument, () => SetPageLayout(2, true));
            TwoPagesViewCommand = new RelayCommand(() => HasDocument, () => SetPageLayout(2, false));
            FourPagesViewCommand = new RelayCommand(() => HasDocument, () => SetPageLayout(4, false));
        }

        internal void SetOwner(C1FlexViewer owner)
        {
            _owner = owner;
        }

        internal override ItemBase RootItem { get { return _scroller; } }

        /// <summary>The scroll viewport over the pages or thumbnails.</summary>
        internal ScrollItem Scroller { get { return _scroller; } }

        /// <summary>The page rotation.</summary>
        internal FlexViewerRotateView RotateView { get { return _rotation; } }

        internal IList<PageModel> Pages { get { return _pages; } }

        #region document

        /// <summary>
        /// Gets or sets the document shown in the pane.
        /// </summary>
        public C1DocumentSource DocumentSource
        {
            get { return _document; }
            set
            {
                if (_document == value)
                    return;
                if (_document != null)
                    _document.PagesChanged -= OnDocumentPagesChanged;
                _document = value;
                if (_document != null)
                    _document.PagesChanged += OnDocumentPagesChanged;
                _backward.Clear();
                _forward.Clear();
                ResetSearch();
                RebuildPages();
                CommandManager.InvalidateRequerySuggested();
                OnPropertyChanged("DocumentSource");
                OnPropertyChanged("HasDocument");
            }
        }

        /// <summary>Gets the document whose pages are shown.</summary>
        public C1DocumentSource CachedDocument { get { return _document; } }

        public bool HasDocument { get { return _document != null; } }

        /// <summary>Gets whether the document is being generated.</summary>
        public bool IsBusy { get { return _document != null && _document.IsGenerating; } }

        private void OnDocumentPagesChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                RebuildPages();
                OnPropertyChanged("IsBusy");
            }));
        }

        private void Refresh()
        {
            _document.Generate();
            OnPropertyChanged("IsBusy");
            RebuildPages();
        }

        private void StopOperation()
        {
            _document.Cancel();
            OnPropertyChanged("IsBusy");
        }

        /// <summary>
        /// Makes a page model per document page and shows them, keeping the current page where it
        /// still exists.
        /// </summary>
        private void RebuildPages()
        {
            foreach (PageModel page in _pages)
                page.Dispose();
            _pages.Clear();
            _pendingThumbnails.Clear();
            int count = _document != null ? _document.PageCount : 0;
            for (int i = 0; i < count; i++)
                _pages.Add(new PageModel(this, _document, i));
            ResetSearch();
            _scroller.Content = null;
            _pageList.Dispose();
            if (_thumbnails != null)
                _thumbnails.Dispose();
            _pageList = new PageList(this);
            _thumbnails = null;
            if (_thumbViewMode && count > 0)
                ShowThumbnails();
            else
                _scroller.Content = _pageList;
            InvalidateItems();
            OnPropertyChanged("PageCount");
            SetPageNumber(count == 0 ? 0 : Math.Max(1, Math.Min(count, _pageNumber)), false);
        }
        #endregion

        #region pages

        public int PageCount { get { return _pages.Count; } }

        /// <summary>
        /// Gets or sets the current page, from 1. Values are kept within the pages.
        /// </summary>
        public int PageNumber
        {
            get { return _pageNumber; }
            set { SetPageNumber(Math.Max(Math.Min(1, PageCount), Math.Min(PageCount, value)), PageHistoryTracking); }
        }

        /// <summary>
        /// Gets or sets whether page changes are recorded for the backward and forward commands.
        /// </summary>
        public bool PageHistoryTracking { get; set; }

        private void SetPageNumber(int value, bool track)
        {
            if (_pageNumber == value)
                return;
            if (track && _pageNumber > 0)
            {
                _backward.Push(_pageNumber);
                _forward.Clear();
            }
            _pageNumber = value;
            ScrollToCurrentPage();
            OnPropertyChanged("PageNumber");
            CommandManager.InvalidateRequerySuggested();
        }

        private void NavigateTo(int pageNumber)
        {
            SetPageNumber(Math.Max(1, Math.Min(PageCount, pageNumber)), true);
        }

        private void StepHistory(Stack<int> from, Stack<int> to)
        {
            int page = from.Pop();
            to.Push(_pageNumber);
            SetPageNumber(Math.Min(page, PageCount), false);
        }

        private void ScrollToCurrentPage()
        {
            if (_thumbViewMode || _pageNumber < 1 || _pageNumber > _pageList.Children.Count)
                return;
            ArrangeItems();
            _scroller.ScrollIntoView(_pageList.Children[_pageNumber - 1], 0f, (float)ItemSpacing.Height, -1f, 0f);
        }

        /// <summary>
        /// Goes to a page by its index from 0.
        /// </summary>
        internal void GoToPageIndex(int pageIndex)
        {
            NavigateTo(pageIndex + 1);
        }

        public int PagesPerView { get { return _pagesPerView; } }

        public bool FacingPages { get { return _facingPages; } }

        public bool SupportsWideLayout { get { return _document != null && _document.Features.SupportsWideLayout; } }

        /// <summary>
        /// Gets or sets whether pages fill each row across the pane instead of a fixed count per row.
        /// </summary>
        public bool WideLayout
        {
            get { return _wideLayout; }
            set
            {
                if (_wideLayout == value)
                    return;
                _wideLayout = value;
                InvalidateItems();
                OnPropertyChanged("WideLayout");
            }
        }

        private void SetPageLayout(int pagesPerView, bool facing)
        {
            _pagesPerView = pagesPerView;
            _facingPages = facing;
            _wideLayout = false;
            InvalidateItems();
            OnPropertyChanged("PagesPerView");
            OnPropertyChanged("FacingPages");
            OnPropertyChanged("WideLayout");
        }

        /// <summary>
        /// Gets or sets whether the document is shown in pages; otherwise it flows as one sheet.
        /// </summary>
        public bool IsPaginated
        {
            get { return _paginated; }
            set
            {
                if (_paginated == value)
                    return;
                _paginated = value;
                if (!value)
                    ThumbViewMode = false;
                InvalidateItems();
                OnPropertyChanged("Paginated");
            }
        }

        /// <summary>
        /// Gets or sets whether the mouse selects text instead of moving the pages.
        /// </summary>
        public bool SelectMouseMode
        {
            get { return _selectMouseMode; }
            set
            {
                if (_selectMouseMode == value)
                    return;
                _selectMouseMode = value;
                Cursor = value ? Cursors.IBeam : null;
                OnPropertyChanged("SelectMouseMode");
            }
        }

        private void Rotate(int quarterTurns)
        {
            _rotation = (FlexViewerRotateView)(((int)_rotation + quarterTurns) % 4);
            if (_thumbnails != null)
            {
                for (int i = 0; i < _thumbnails.Children.Count; i++)
                    ((ThumbnailItem)_thumbnails.Children[i]).UpdateImageSize((float)ThumbnailImageSize.Width, (float)ThumbnailImageSize.Height);
            }
            InvalidateItems();
            OnPropertyChanged("RotateView");
        }
        #endregion

        #region zoom

        public FlexViewerZoomMode ZoomMode
        {
            get { return _zoomMode; }
            set
            {
                if (_zoomMode == value)
                    return;
                _zoomMode = value;
                InvalidateItems();
                OnPropertyChanged("ZoomMode");
            }
        }

        /// <summary>
        /// Gets or sets the zoom factor; setting it switches to the Custom zoom mode.
        /// </summary>
        public float ZoomFactor
        {
            get { return _zoomFactor; }
            set
            {
                bool changed = _zoomFactor != value;
                _zoomFactor = value;
                ZoomMode = FlexViewerZoomMode.Custom;
                if (changed)
                {
                    InvalidateItems();
                    OnPropertyChanged("ZoomFactor");
                }
            }
        }

        /// <summary>
        /// The page scale that the zoom mode gives for pages of the given largest size shown
        /// perRow to a row in the pane's area.
        /// </summary>
        internal float GetPageScale(float maxWidth, float maxHeight, int perRow)
        {
            float width = (float)ActualWidth - (float)ItemSpacing.Width * (perRow + 1);
            float height = (float)ActualHeight - (float)ItemSpacing.Height * 2;
            switch (_zoomMode)
            {
                case FlexViewerZoomMode.PageWidth:
                    return maxWidth > 0 && width > 0 ? width / (maxWidth * perRow) : 1f;
                case FlexViewerZoomMode.WholePage:
                    return maxWidth > 0 && maxHeight > 0 && width > 0 && height > 0
                        ? Math.Min(width / (maxWidth * perRow), height / maxHeight) : 1f;
                case FlexViewerZoomMode.Custom:
                    return _zoomFactor;
                default:
                    return 1f;
            }
        }
        #endregion

        #region thumbnails

        /// <summary>
        /// Gets or sets whether the pane shows page thumbnails instead of the pages.
        /// </summary>
        public bool ThumbViewMode
        {
            get { return _thumbViewMode; }
            set
            {
                if (_thumbViewMode == value)
                    return;
                _thumbViewMode = value;
                if (value)
                {
                    ShowThumbnails();
                }
                else
                {
                    FocusedItem = null;
                    _scroller.Content = _pageList;
                    InvalidateItems();
                    ScrollToCurrentPage();
                }
                OnPropertyChanged("ThumbViewMode");
            }
        }

        private void ShowThumbnails()
        {
            if (_thumbnails == null)
            {
                _thumbnails = new ThumbnailList(this);
                _thumbnails.FlowInColumns = ThumbnailScrollDirection == FlexViewerThumbScrollDirection.Horizontal;
                _thumbnails.Spacing = (float)ItemSpacing.Width;
                _thumbnails.Padding.Set((float)ItemSpacing.Width, (float)ItemSpacing.Height, (float)ItemSpacing.Width, (float)ItemSpacing.Height);
                foreach (PageModel page in _pages)
                    _thumbnails.Children.Add(new ThumbnailItem(this, page));
            }
            _scroller.Content = _thumbnails;
            InvalidateItems();
            ArrangeItems();
            _thumbnails.SelectedIndex = _pageNumber - 1;
            FocusedItem = _thumbnails;
            Focus();
        }

        /// <summary>
        /// Renders the thumbnail of an item when the dispatcher is idle, once however often it is
        /// asked for.
        /// </summary>
        internal void RequestThumbnail(ThumbnailItem item)
        {
            if (!_pendingThumbnails.Add(item))
                return;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                if (!_pendingThumbnails.Remove(item) || item.Model.Document == null)
                    return;
                item.Image.RenderThumbnail();
                item.Invalidate();
            }));
        }
        #endregion

        #region focus, status

        /// <summary>
        /// Moves the keyboard focus to the pane's first element: the thumbnail list in thumbnail
        /// view, else the pages. showCue draws the focus cue on it.
        /// </summary>
        public void FocusFirstElement(bool showCue)
        {
            FocusedItem = _thumbViewMode ? (ItemBase)_thumbnails : null;
            if (FocusedItem != null)
                FocusedItem.ShowFocusCue = showCue;
            Focus();
        }

        /// <summary>
        /// Gets or sets the text shown in the viewer's notification bar.
        /// </summary>
        public string StatusText
        {
            get { return _statusText; }
            set
            {
                _statusText = value ?? string.Empty;
                OnPropertyChanged("StatusText");
            }
        }
        #endregion

        #region search

        private struct SearchMatch
        {
            internal int Page;
            internal int Index;
        }

        /// <summary>Gets whether a search has been started since the last reset.</summary>
        public bool SearchStarted { get { return _matches != null; } }

        /// <summary>Drops the current search.</summary>
        public void ResetSearch()
        {
            _matches = null;
            _matchIndex = -1;
        }

        /// <summary>
        /// Starts a search: finds every match, then goes to the first one on or after the current
        /// page, or with backward the last one on or before it.
        /// </summary>
        public void SearchText(string text, bool wholeWord, bool matchCase, bool backward)
        {
            _matches = FindMatches(text, wholeWord, matchCase);
            if (_matches.Count == 0)
            {
                _matchIndex = -1;
                StatusText = C1_FlexViewer.SearchNotFound;
                return;
            }
            int page = _pageNumber - 1;
            _matchIndex = backward ? _matches.FindLastIndex(m => m.Page <= page) : _matches.FindIndex(m => m.Page >= page);
            if (_matchIndex < 0)
                _matchIndex = backward ? _matches.Count - 1 : 0;
            ShowMatch();
        }

        /// <summary>Goes to the next match, wrapping to the first.</summary>
        public void SearchNext()
        {
            if (_matches == null || _matches.Count == 0)
                return;
            _matchIndex = (_matchIndex + 1) % _matches.Count;
            ShowMatch();
        }

        /// <summary>Goes to the previous match, wrapping to the last.</summary>
        public void SearchPrevious()
        {
            if (_matches == null || _matches.Count == 0)
                return;
            _matchIndex = (_matchIndex - 1 + _matches.Count) % _matches.Count;
            ShowMatch();
        }

        private void ShowMatch()
        {
            SetPageNumber(_matches[_matchIndex].Page + 1, false);
            StatusText = string.Format(C1_FlexViewer.SearchMatchFormat, _matchIndex + 1, _matches.Count);
        }

        /// <summary>
        /// Every occurrence in page order, on the current page only when the viewer limits the
        /// search to it. A whole-word match has no letter or digit next to it.
        /// </summary>
        private List<SearchMatch> FindMatches(string text, bool wholeWord, bool matchCase)
        {
            var matches = new List<SearchMatch>();
            if (_document == null || string.IsNullOrEmpty(text))
                return matches;
            StringComparison comparison = matchCase ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            int first = 0, last = PageCount - 1;
            if (_owner != null && _owner.LimitSearchToCurrentPage && _pageNumber > 0)
                first = last = _pageNumber - 1;
            for (int page = first; page <= last; page++)
            {
                string pageText = _document.GetPageText(page) ?? string.Empty;
                for (int i = pageText.IndexOf(text, comparison); i >= 0; i = pageText.IndexOf(text, i + 1, comparison))
                {
                    if (wholeWord && (IsWordChar(pageText, i - 1) || IsWordChar(pageText, i + text.Length)))
                        continue;
                    matches.Add(new SearchMatch { Page = page, Index = i });
                }
            }
            return matches;
        }

        private static bool IsWordChar(string s, int index)
        {
            return index >= 0 && index < s.Length && char.IsLetterOrDigit(s[index]);
        }
        #endregion

        #region commands
        public ICommand OpenCommand { get; private set; }
        public ICommand CloseCommand { get; private set; }
        public ICommand PrintCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand RefreshCommand { get; private set; }
        public ICommand StopOperationCommand { get; private set; }
        public ICommand FirstPageCommand { get; private set; }
        public ICommand PreviousPageCommand { get; private set; }
        public ICommand NextPageCommand { get; private set; }
        public ICommand LastPageCommand { get; private set; }
        public ICommand NavigateBackwardCommand { get; private set; }
        public ICommand NavigateForwardCommand { get; private set; }
        public ICommand RotateClockwiseCommand { get; private set; }
        public ICommand RotateCounterClockwiseCommand { get; private set; }
        public ICommand OnePageViewCommand { get; private set; }
        public ICommand FacingPagesCommand { get; private set; }
        public ICommand TwoPagesViewCommand { get; private set; }
        public ICommand FourPagesViewCommand { get; private set; }

        /// <summary>
        /// A command that runs an action when its condition holds.
        /// </summary>
        private class RelayCommand : ICommand
        {
            private readonly Func<bool> _canExecute;
            private readonly Action _execute;

            internal RelayCommand(Func<bool> canExecute, Action execute)
            {
                _canExecute = canExecute;
                _execute = execute;
            }

            public event EventHandler CanExecuteChanged
            {
                add { CommandManager.RequerySuggested += value; }
                remove { CommandManager.RequerySuggested -= value; }
            }

            public bool CanExecute(object parameter)
            {
                return _canExecute();
            }

            public void Execute(object parameter)
            {
                if (_canExecute())
                    _execute();
            }
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when a property of the pane changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }

    /// <summary>
    /// The pages laid out in rows: PagesPerView to a row, the first page alone with facing pages,
    /// or as many as fit with the wide layout; scaled by the zoom and turned by the rotation.
    /// </summary>
    internal class PageList : ItemsControlBase
    {
        private readonly C1FlexViewerPane _pane;

        internal PageList(C1FlexViewerPane pane)
        {
            _pane = pane;
            foreach (PageModel page in pane.Pages)
                Children.Add(new PageItem(page));
        }

        internal override void Arrange(float x, float y, float availableWidth, float availableHeight)
        {
            C1FlexViewerPane pane = _pane;
            int perRow = pane.WideLayout ? int.MaxValue : Math.Max(1, pane.PagesPerView);
            bool quarter = pane.RotateView == FlexViewerRotateView.Rotation90Clockwise || pane.RotateView == FlexViewerRotateView.Rotation90CounterClockwise;
            float maxWidth = 0, maxHeight = 0;
            foreach (PageModel page in pane.Pages)
            {
                maxWidth = Math.Max(maxWidth, quarter ? page.Height : page.Width);
                maxHeight = Math.Max(maxHeight, quarter ? page.Width : page.Height);
            }
            float scale = pane.GetPageScale(maxWidth, maxHeight, pane.WideLayout ? 1 : perRow);
            float gapX = (float)pane.ItemSpacing.Width, gapY = (float)pane.ItemSpacing.Height;
            float left = x + gapX, top = y + gapY, rowHeight = 0, right = left;
            int inRow = pane.FacingPages ? 1 : 0;
            for (int i = 0; i < Children.Count; i++)
            {
                PageItem item = (PageItem)Children[i];
                float w = (quarter ? item.Page.Height : item.Page.Width) * scale;
                float h = (quarter ? item.Page.Width : item.Page.Height) * scale;
                bool full = pane.WideLayout ? left > x + gapX && left + w > x + availableWidth : inRow >= perRow;
                if (full)
                {
                    top += rowHeight + gapY;
                    left = x + gapX;
                    rowHeight = 0;
                    inRow = 0;
                }
                if (pane.FacingPages && i == 0)
                    left += w + gapX;
                item.RequestedWidth = w;
                item.RequestedHeight = h;
                item.Arrange(left, top, w, h);
                left += w + gapX;
                right = Math.Max(right, left);
                rowHeight = Math.Max(rowHeight, h);
                inRow++;
            }
            SetBounds(new RectF(x, y, Math.Max(availableWidth, right - x), top + rowHeight + gapY - y));
        }
    }

    /// <summary>
    /// One page drawn in the page view.
    /// </summary>
    internal class PageItem : ContentItem
    {
        internal PageItem(PageModel page)
        {
            Page = page;
        }

        internal PageModel Page { get; private set; }

        internal override void DrawContent(float x, float y, RectF clip)
        {
            RectF bounds = Bounds;
            bounds.Offset(x, y);
            clip.IntersectFast(ref bounds);
            if (!clip.HasSpace)
                return;
            C1FlexViewerPane pane = (C1FlexViewerPane)Pane;
            DeviceContext context = pane.ScreenContext;
            float scale = Page.Width > 0 ? (pane.RotateView == FlexViewerRotateView.NoRotation || pane.RotateView == FlexViewerRotateView.Rotation180
                ? Bounds.Width / Page.Width : Bounds.Height / Page.Width) : 1f;
            float degrees = 90f * (int)pane.RotateView;
            Matrix3x2 rotation = Matrix3x2.Rotation(degrees);
            float originX = Bounds.Left + x, originY = Bounds.Top + y;
            switch (pane.RotateView)
            {
                case FlexViewerRotateView.Rotation90Clockwise: originX += Bounds.Width; break;
                case FlexViewerRotateView.Rotation180: originX += Bounds.Width; originY += Bounds.Height; break;
                case FlexViewerRotateView.Rotation90CounterClockwise: originY += Bounds.Height; break;
            }
            Matrix3x2 scaling = Matrix3x2.Scale(scale);
            Matrix3x2 translation = Matrix3x2.Translation(originX, originY);
            Matrix3x2 turned = Matrix3x2.Multiply(ref scaling, ref rotation);
            context.PushAxisAlignedClip(clip, AntialiasMode.Aliased);
            SolidColorBrush brush = pane.SharedBrush;
            brush.SetColor(new ColorF(pane.PageColor));
            context.FillRectangle(clip, brush);
            context.Transform = Matrix3x2.Multiply(ref turned, ref translation);
            Page.Draw(context);
            context.Transform = Matrix3x2.Identity;
            context.PopAxisAlignedClip();
        }
    }
}
