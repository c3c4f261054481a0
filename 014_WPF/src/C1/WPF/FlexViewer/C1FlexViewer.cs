using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Document;
using C1.WPF.FlexViewer.Resources;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// A document viewer: the main toolbar, the search toolbar, a tool frame for the outline, page
    /// settings or parameters, the pane with the pages, and a notification bar.
    /// </summary>
    public class C1FlexViewer : ContentControl
    {
        #region fields
        private readonly C1FlexViewerPane _pane = new C1FlexViewerPane();
        private readonly MainToolbar _mainToolbar = new MainToolbar();
        private readonly SearchToolbar _searchToolbar = new SearchToolbar();
        private readonly NotificationBar _notificationBar = new NotificationBar();
        private readonly Border _toolFrame = new Border();
        private readonly ComboBox _documentList = new ComboBox();
        private FlexViewerToolFrameContent _toolFrameContent;
        private FlexViewerToolFrameContent _shownToolFrameContent;
        private bool _documentListVisible;
        private bool _openButtonVisible = true;
        private bool _closeButtonVisible = true;
        private bool _backwardForwardVisible = true;
        private double _documentListWidth = 160;
        private object _openButtonToolTip;
        private object _closeButtonToolTip;
        private bool _searchToolbarVisible;
        #endregion

        /// <summary>
        /// Creates the viewer and puts its parts together.
        /// </summary>
        public C1FlexViewer()
        {
            UseIncrementalSearch = true;
            InputFieldWidth = 150;
            _pane.SetOwner(this);
            _mainToolbar.SetViewer(this);
            _searchToolbar.SetFlexViewer(this);
            _pane.PropertyChanged += OnPanePropertyChanged;
            _documentList.SelectionChanged += OnDocumentListSelectionChanged;
            _documentList.Visibility = Visibility.Collapsed;
            _toolFrame.Width = 240;
            _toolFrame.BorderBrush = Brushes.LightGray;
            _toolFrame.BorderThickness = new Thickness(0, 0, 1, 0);
            _toolFrame.Visibility = Visibility.Collapsed;

            var layout = new DockPanel();
            DockPanel.SetDock(_mainToolbar, Dock.Top);
            DockPanel.SetDock(_searchToolbar, Dock.Top);
            DockPanel.SetDock(_notificationBar, Dock.Bottom);
            DockPanel.SetDock(_toolFrame, Dock.Left);
            layout.Children.Add(_mainToolbar);
            layout.Children.Add(_searchToolbar);
            layout.Children.Add(_notificationBar);
            layout.Children.Add(_toolFrame);
            layout.Children.Add(_pane);
            Content = layout;
        }

        #region document

        /// <summary>
        /// Gets the pane that shows the pages.
        /// </summary>
        public C1FlexViewerPane Pane { get { return _pane; } }

        /// <summary>
        /// Gets or sets the document shown; a new document is also added to the document list.
        /// </summary>
        public C1DocumentSource DocumentSource
        {
            get { return _pane.DocumentSource; }
            set
            {
                if (value != null && !_documentList.Items.Contains(value))
                    _documentList.Items.Add(value);
                _documentList.SelectedItem = value;
                _pane.DocumentSource = value;
            }
        }

        /// <summary>
        /// Occurs when the user asks to open a document; the handler sets <see cref="DocumentSource"/>.
        /// </summary>
        public event EventHandler OpenDocument;

        internal void OnOpenDocument()
        {
            var handler = OpenDocument;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the list of the documents opened in the viewer, shown in the main toolbar.
        /// </summary>
        public ComboBox DocumentListCombo { get { return _documentList; } }

        private void OnDocumentListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var document = _documentList.SelectedItem as C1DocumentSource;
            if (document != null)
                _pane.DocumentSource = document;
        }

        /// <summary>
        /// Gets or sets whether the pages are shown paginated.
        /// </summary>
        public bool Paginated
        {
            get { return _pane.IsPaginated; }
            set { _pane.IsPaginated = value; }
        }
        #endregion

        #region toolbar items

        public bool DocumentListVisible
        {
            get { return _documentListVisible; }
            set { _documentListVisible = value; _mainToolbar.UpdateToolbarVisibility(); }
        }

        public bool OpenButtonVisible
        {
            get { return _openButtonVisible; }
            set { _openButtonVisible = value; _mainToolbar.UpdateToolbarVisibility(); }
        }

        public bool CloseButtonVisible
        {
            get { return _closeButtonVisible; }
            set { _closeButtonVisible = value; _mainToolbar.UpdateToolbarVisibility(); }
        }

        /// <summary>
        /// Gets or sets the tooltip of the Open button; null shows the default text.
        /// </summary>
        public object OpenButtonToolTip
        {
            get { return _openButtonToolTip; }
            set { _openButtonToolTip = value; _mainToolbar.UpdateOpenButtonToolTip(); }
        }

        /// <summary>
        /// Gets or sets the tooltip of the Close button; null shows the default text.
        /// </summary>
        public object CloseButtonToolTip
        {
            get { return _closeButtonToolTip; }
            set { _closeButtonToolTip = value; _mainToolbar.UpdateCloseButtonToolTip(); }
        }

        public bool BackwardForwardVisible
        {
            get { return _backwardForwardVisible; }
            set { _backwardForwardVisible = value; _mainToolbar.UpdateNavigationVisibility(); }
        }

        public double DocumentListWidth
        {
            get { return _documentListWidth; }
            set { _documentListWidth = value; _mainToolbar.UpdateDocumentListWidth(); }
        }

        /// <summary>
        /// Gets or sets the width of the input fields in the tool frame.
        /// </summary>
        public double InputFieldWidth { get; set; }
        #endregion

        #region tool frame

        /// <summary>
        /// Gets or sets what the tool frame is asked to show.
        /// </summary>
        public FlexViewerToolFrameContent ToolFrameContent
        {
            get { return _toolFrameContent; }
            set
            {
                _toolFrameContent = value;
                UpdateToolFrame();
            }
        }

        /// <summary>
        /// Gets what the tool frame shows: the requested content while the document allows it.
        /// </summary>
        public FlexViewerToolFrameContent ActualToolFrameContent
        {
            get
            {
                switch (_toolFrameContent)
                {
                    case FlexViewerToolFrameContent.Outlines:
                        return CanShowOutlines ? _toolFrameContent : FlexViewerToolFrameContent.None;
                    case FlexViewerToolFrameContent.PageSettings:
                        return CanShowPageSettings ? _toolFrameContent : FlexViewerToolFrameContent.None;
                    case FlexViewerToolFrameContent.Parameters:
                        return CanShowParameters ? _toolFrameContent : FlexViewerToolFrameContent.None;
                }
                return FlexViewerToolFrameContent.None;
            }
        }

        public bool IsToolFrameVisible { get { return ActualToolFrameContent != FlexViewerToolFrameContent.None; } }

        public bool CanShowOutlines
        {
            get { return _pane.HasDocument && _pane.CachedDocument.Features.HasOutlines && _pane.CachedDocument.Outlines.Count > 0; }
        }

        public bool CanShowPageSettings
        {
            get { return _pane.HasDocument && _pane.IsPaginated && _pane.CachedDocument.Features.SupportsPageSettings; }
        }

        public bool CanShowParameters
        {
            get { return _pane.HasDocument && _pane.CachedDocument.Features.HasParameters; }
        }

        /// <summary>
        /// Closes the tool frame.
        /// </summary>
        public void CancelToolFrame()
        {
            ToolFrameContent = FlexViewerToolFrameContent.None;
        }

        /// <summary>
        /// Shows the content the tool frame can show, built anew when it changes, and updates the
        /// toolbar buttons to match.
        /// </summary>
        private void UpdateToolFrame()
        {
            FlexViewerToolFrameContent content = ActualToolFrameContent;
            if (content != _shownToolFrameContent)
            {
                _shownToolFrameContent = content;
                _toolFrame.Child = CreateToolFrameContent(content);
                _toolFrame.Visibility = content != FlexViewerToolFrameContent.None ? Visibility.Visible : Visibility.Collapsed;
            }
            if (ToolbarReady)
                _mainToolbar.UpdateToolFrameButtons();
        }

        private UIElement CreateToolFrameContent(FlexViewerToolFrameContent content)
        {
            C1DocumentSource document = _pane.CachedDocument;
            switch (content)
            {
                case FlexViewerToolFrameContent.Outlines:
                    var outlines = new ListBox { ItemsSource = document.Outlines };
                    outlines.SelectionChanged += (s, e) =>
                    {
                        var node = outlines.SelectedItem as OutlineNode;
                        if (node != null)
                            _pane.PageNumber = node.PageIndex + 1;
                    };
                    return outlines;
                case FlexViewerToolFrameContent.PageSettings:
                    return new PageSettingsView(this);
                case FlexViewerToolFrameContent.Parameters:
                    return CreateParametersView(document);
            }
            return null;
        }

        /// <summary>
        /// One text box per document parameter; Apply stores the texts and generates the document.
        /// </summary>
        private UIElement CreateParametersView(C1DocumentSource document)
        {
            var panel = new StackPanel { Margin = new Thickness(6) };
            var boxes = new Dictionary<string, TextBox>();
            foreach (KeyValuePair<string, object> parameter in document.Parameters)
            {
                panel.Children.Add(new TextBlock { Text = parameter.Key });
                var box = new TextBox { Text = Convert.ToString(parameter.Value), Width = InputFieldWidth, HorizontalAlignment = HorizontalAlignment.Left };
                boxes.Add(parameter.Key, box);
                panel.Children.Add(box);
            }
            var apply = new Button { Content = C1_FlexViewer.Apply, Margin = new Thickness(0, 6, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
            apply.Click += (s, e) =>
            {
                foreach (KeyValuePair<string, TextBox> box in boxes)
                    document.Parameters[box.Key] = box.Value.Text;
                _pane.RefreshCommand.Execute(null);
            };
            panel.Children.Add(apply);
            return new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
        #endregion

        #region search

        public static readonly DependencyProperty MatchCaseProperty = DependencyProperty.Register(
            "MatchCase", typeof(bool), typeof(C1FlexViewer), new PropertyMetadata(false, OnSearchOptionChanged));

        public static readonly DependencyProperty MatchWholeWordsProperty = DependencyProperty.Register(
            "MatchWholeWords", typeof(bool), typeof(C1FlexViewer), new PropertyMetadata(false, OnSearchOptionChanged));

        public static readonly DependencyProperty LimitSearchToCurrentPageProperty = DependencyProperty.Register(
            "LimitSearchToCurrentPage", typeof(bool), typeof(C1FlexViewer), new PropertyMetadata(false, OnSearchOptionChanged));

        public static readonly DependencyProperty CurrentPageVisibleOnSearchToolbarProperty = DependencyProperty.Register(
            "CurrentPageVisibleOnSearchToolbar", typeof(bool), typeof(C1FlexViewer), new PropertyMetadata(true));

        /// <summary>Gets or sets whether the search tells upper and lower case apart.</summary>
        public bool MatchCase
        {
            get { return (bool)GetValue(MatchCaseProperty); }
            set { SetValue(MatchCaseProperty, value); }
        }

        /// <summary>Gets or sets whether the search finds whole words only.</summary>
        public bool MatchWholeWords
        {
            get { return (bool)GetValue(MatchWholeWordsProperty); }
            set { SetValue(MatchWholeWordsProperty, value); }
        }

        /// <summary>Gets or sets whether the search looks at the current page only.</summary>
        public bool LimitSearchToCurrentPage
        {
            get { return (bool)GetValue(LimitSearchToCurrentPageProperty); }
            set { SetValue(LimitSearchToCurrentPageProperty, value); }
        }

        /// <summary>Gets or sets whether the search toolbar offers the current-page option.</summary>
        public bool CurrentPageVisibleOnSearchToolbar
        {
            get { return (bool)GetValue(CurrentPageVisibleOnSearchToolbarProperty); }
            set { SetValue(CurrentPageVisibleOnSearchToolbarProperty, value); }
        }

        /// <summary>Gets or sets whether typing in the search box searches at once.</summary>
        public bool UseIncrementalSearch { get; set; }

        /// <summary>
        /// A changed option starts the search again with the same text.
        /// </summary>
        private static void OnSearchOptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var viewer = (C1FlexViewer)d;
            if (viewer._searchToolbarVisible)
                viewer._searchToolbar.UpdateSearch();
        }

        public bool SearchToolbarVisible { get { return _searchToolbarVisible; } }

        /// <summary>
        /// Shows the search toolbar with an empty query, or selects the query when it is shown.
        /// </summary>
        public void ShowSearchToolbar()
        {
            if (_searchToolbarVisible)
            {
                _searchToolbar.SelectSearchText();
                return;
            }
            _searchToolbarVisible = true;
            _searchToolbar.ResetToolbar();
            if (ToolbarReady)
                _mainToolbar.UpdateTextSearchChecked();
        }

        /// <summary>
        /// Hides the search toolbar and drops the search.
        /// </summary>
        public void HideSearchToolbar()
        {
            if (!_searchToolbarVisible)
                return;
            _searchToolbarVisible = false;
            _searchToolbar.CollapseAndClear();
            _pane.ResetSearch();
            if (ToolbarReady)
                _mainToolbar.UpdateTextSearchChecked();
        }
        #endregion

        /// <summary>
        /// Whether the main toolbar's template has been applied, so its parts exist.
        /// </summary>
        private bool ToolbarReady
        {
            get { return _mainToolbar.Template != null && VisualTreeHelper.GetChildrenCount(_mainToolbar) > 0; }
        }

        /// <summary>
        /// Keeps the toolbars, the tool frame and the notification bar in step with the pane.
        /// </summary>
        private void OnPanePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "StatusText":
                    _notificationBar.ShowStatus(_pane.StatusText);
                    break;
                case "DocumentSource":
                    // The tool frame shows the new document's outline, settings or parameters.
                    _shownToolFrameContent = FlexViewerToolFrameContent.None;
                    _toolFrame.Child = null;
                    goto case "HasDocument";
                case "HasDocument":
                case "IsBusy":
                case "Paginated":
                    if (_searchToolbarVisible && !_pane.HasDocument)
                        HideSearchToolbar();
                    UpdateToolFrame();
                    if (ToolbarReady)
                    {
                        _mainToolbar.UpdateTextSearchEnabled();
                        _mainToolbar.UpdateOutlinesEnabled();
                        _mainToolbar.UpdatePageSettingsEnabled();
                        _mainToolbar.UpdateParametersEnabled();
                        _mainToolbar.UpdateWideLayoutVisibility();
                    }
                    break;
                case "PagesPerView":
                case "FacingPages":
                    if (ToolbarReady)
                        _mainToolbar.UpdateLayoutMenuChecks();
                    break;
            }
        }
    }
}
