using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using C1.WPF.FlexViewer.Resources;
using System.Windows.Input;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// Type converter to display the user-readable zoom factors in the zoom list.
    /// </summary>
    public class FlexViewerZoomTypeConverter : TypeConverter
    {
        // Dictionary matching the zoom combo options and the converted string equivalents.
        private Dictionary<object, object> _itemValueLookup = new Dictionary<object, object>();

        /// <summary>
        /// Converts the logical zoom factor or zoom type to a string suitable for display in the zoom list.
        /// </summary>
        /// <param name="context">Reserved.</param>
        /// <param name="culture">Reserved.</param>
        /// <param name="value">The logical zoom factor or zoom type.</param>
        /// <param name="destinationType">Reserved.</param>
        /// <returns>The user-readable zoom factor in string format.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // A null item, or one the value converter can't format, gives null instead of a
            // string.
            if (value != null)
            {
                var converter = new FlexViewerZoomConverter();
                var result = converter.Convert(value, destinationType, null, null);
                if (result != null)
                {
                    // Records which display string came from which item, so ConvertFrom can map
                    // the localized mode names back to their enum values. Each item converted for
                    // display adds or overwrites one entry keyed by its string.
                    _itemValueLookup[result] = value;
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Converts the display string to a zoom factor so that the user can enter a custom zoom amount.
        /// </summary>
        /// <param name="context">Reserved.</param>
        /// <param name="culture">Reserved.</param>
        /// <param name="value">The zoom string for conversion.</param>
        /// <returns>The logical zoom factor as a percentage: double.  Defaults to 1.0.</returns>
        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            if (value != null)
            {
                // Trimming lets " 150% " match the same way as "150%".
                var text = value.ToString().Trim();

                // First handle the case of the translated Actual Size, Page Width, and Whole Page
                object logicalZoomMode;
                // Strings the combo has displayed before are looked up first. This covers the
                // named modes, which can't be parsed as numbers, and returns a preset factor
                // exactly as it was stored.
                if (_itemValueLookup.TryGetValue(text, out logicalZoomMode))
                {
                    return logicalZoomMode;
                }

                // Remove any terminal percent signs.
                if (text.EndsWith("%"))
                {
                    // Only one trailing percent sign is removed. "150%%" keeps its second sign and
                    // then fails to parse.
                    text = text.Substring(0, text.Length - 1);
                }

                // Convert the string to a percentage and the percentage to a zoom ratio. If conversion fails, use 1.0.

                int parsedValue;
                // NumberStyles.None accepts digits only, with no sign, spaces, decimal point or
                // thousands separator. So "150" parses, but "-50", "12.5" and "1,000" fall through
                // to 1.0. Zero is accepted and gives a factor of 0.
                if (Int32.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out parsedValue))
                {
                    // A percentage becomes a ratio here, for example 150 becomes 1.5.
                    return ((double)parsedValue) / 100;
                }
            }
            // Null or unparsable input returns 1.0, which is 100%, and no error is raised.
            return 1.0;
        }
    }

    /// <summary>
    /// Converter to convert between zoom values in the actual and string format.
    /// </summary>
    public class FlexViewerZoomConverter : IValueConverter
    {
        /// <summary>
        /// Converts a double value to its string representation where as a percentage.
        /// </summary>
        /// <param name="value">The source data to convert.</param>
        /// <param name="targetType">Reserved.</param>
        /// <param name="parameter">Reserved.</param>
        /// <param name="culture">Reserved.</param>
        /// <returns>The value converted into a string representation.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only boxed doubles are formatted here. A float or an int is neither a double nor a
            // zoom mode, so it returns null.
            if (value is double)
            {
                // Round the zoom factor to the nearest integer and convert it to a percentage expression.
                return System.Convert.ToString((int)(((double)value) * 100 + 0.5)) + "%";
            }
            else if (value is FlexViewerZoomMode)
            {
                // Zoom modes with no case here, such as Custom, fall through and return null.
                switch ((FlexViewerZoomMode)value)
                {
                    // Convert the named zoom modes into string values.
                    case FlexViewerZoomMode.ActualSize:
                        return C1_FlexViewer.ZoomToActualSize;
                    case FlexViewerZoomMode.PageWidth:
                        return C1_FlexViewer.ZoomToPageWidth;
                    case FlexViewerZoomMode.WholePage:
                        return C1_FlexViewer.ZoomToWholePage;
                }
            }
            // Callers treat null as "no display text". FlexViewerZoomTypeConverter then skips the
            // lookup entry.
            return null;
        }

        /// <summary>
        /// This method is not currently implemented.
        /// </summary>
        /// <param name="value">Reserved.</param>
        /// <param name="targetType">Reserved.</param>
        /// <param name="parameter">Reserved.</param>
        /// <param name="culture">Reserved.</param>
        /// <returns>Always returns <b>null</b>.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edited text is converted back by FlexViewerZoomTypeConverter.ConvertFrom, not by
            // this method.
            return null;
        }
    }

    /// <summary>
    /// Represents the main FlexViewer toolbar.
    /// </summary>
    [TemplatePart(Name = ToolbarStackName, Type = typeof(StackPanel))]
    [TemplatePart(Name = CustomButtonIndentName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = OpenButtonName, Type = typeof(Button))]
    [TemplatePart(Name = CloseButtonName, Type = typeof(Button))]
    [TemplatePart(Name = CustomItemSeparatorName, Type = typeof(Border))]
    [TemplatePart(Name = NavigateBackwardButtonName, Type = typeof(Button))]
    [TemplatePart(Name = NavigateForwardButtonName, Type = typeof(Button))]
    [TemplatePart(Name = NavigationSeparatorName, Type = typeof(Border))]
    [TemplatePart(Name = ParametersButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = PrintLayoutButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = PageSettingsButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = OutlinesButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ThumbnailsButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ZoomComboName, Type = typeof(C1ComboBox))]
    [TemplatePart(Name = MenuLayoutName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuRotateCWName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuRotateCCWName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuOnePageName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuFacingPagesName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuTwoPagesName, Type = typeof(MenuItem))]
    [TemplatePart(Name = MenuFourPagesName, Type = typeof(MenuItem))]
    [TemplatePart(Name = WideSeparatorName, Type = typeof(Separator))]
    [TemplatePart(Name = MenuWideLayoutName, Type = typeof(MenuItem))]
    [TemplatePart(Name = FirstPageButtonName, Type = typeof(Button))]
    [TemplatePart(Name = PreviousPageButtonName, Type = typeof(Button))]
    [TemplatePart(Name = PageNumberTextBoxName, Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = PageCountTextName, Type = typeof(TextBlock))]
    [TemplatePart(Name = NextPageButtonName, Type = typeof(Button))]
    [TemplatePart(Name = LastPageButtonName, Type = typeof(Button))]
    [TemplatePart(Name = TextSearchButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = SelectToolButtonName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = ExportButtonName, Type = typeof(Button))]
    [TemplatePart(Name = PrintButtonName, Type = typeof(Button))]
    [TemplatePart(Name = RefreshButtonName, Type = typeof(Button))]
    [TemplatePart(Name = StopOperationButtonName, Type = typeof(Button))]
    public class MainToolbar : Control
    {
        // Toolbar stack panel
        private StackPanel _toolBarStack;
        private const string ToolbarStackName = "toolBarStack";

        // Indent at the left of the custom content area
        private FrameworkElement _customButtonIndent;
        private const string CustomButtonIndentName = "customButtonIndent";

        // Open file button
        private Button _openButton;
        private const string OpenButtonName = "openButton";

        // Close file button
        private Button _closeButton;
        private const string CloseButtonName = "closeButton";

        // Separator between standard and custom content
        private Border _customItemSeparator;
        private const string CustomItemSeparatorName = "customItemSeparator";

        // Navigate backward button
        private Button _navigateBackwardButton;
        private const string NavigateBackwardButtonName = "navigateBackwardButton";

        // Navigate forward button
        private Button _navigateForwardButton;
        private const string NavigateForwardButtonName = "navigateForwardButton";

        // Separator between standard content and navigation
        private Border _navigationSeparator;
        private const string NavigationSeparatorName = "navigationSeparator";

        // Parameters page button
        private ToggleButton _parametersButton;
        private const string ParametersButtonName = "parametersButton";

        // Paginted mode button - Page Layout
        private ToggleButton _printLayoutButton;
        private const string PrintLayoutButtonName = "printLayoutButton";

        // Page settings button
        private ToggleButton _pageSettingsButton;
        private const string PageSettingsButtonName = "pageSettingsButton";

        // Outlines button
        private ToggleButton _outlinesButton;
        private const string OutlinesButtonName = "outlinesButton";

        // Thumbnails button
        private ToggleButton _thumbnailsButton;
        private const string ThumbnailsButtonName = "thumbnailsButton";

        // Zoom combo box
        private C1ComboBox _zoomCombo;
        private const string ZoomComboName = "zoomCombo";

        // Page layout menu item
        private MenuItem _menuLayout;
        private const string MenuLayoutName = "menuLayout";

        // Rotate clockwise button
        private MenuItem _menuRotateCW;
        private const string MenuRotateCWName = "menuRotateCW";

        // Rotate counter-clockwise button
        private MenuItem _menuRotateCCW;
        private const string MenuRotateCCWName = "menuRotateCCW";

        // One page layout menu item.
        private MenuItem _menuOnePage;
        private const string MenuOnePageName = "menuOnePage";

        // Facing pages layout menu item
        private MenuItem _menuFacingPages;
        private const string MenuFacingPagesName = "menuFacingPages";

        // Two pages layout menu item
        private MenuItem _menuTwoPages;
        private const string MenuTwoPagesName = "menuTwoPages";

        // Four pages layout menu item
        private MenuItem _menuFourPages;
        private const string MenuFourPagesName = "menuFourPages";

        // Separator between fixed and wide page layout options
        private Separator _wideSeparator;
        private const string WideSeparatorName = "wideSeparator";

        // Wide page layout menu item
        private MenuItem _menuWideLayout;
        private const string MenuWideLayoutName = "menuWideLayout";

        // First page button
        private Button _firstPageButton;
        private const string FirstPageButtonName = "firstPageButton";

        // Previous page button
        private Button _previousPageButton;
        private const string PreviousPageButtonName = "previousPageButton";

        // Page number text box
        private C1TextBoxBase _pageNumberTextBox;
        private const string PageNumberTextBoxName = "pageNumberTextBox";

        // Page count text
        private TextBlock _pageCountText;
        private const string PageCountTextName = "pageCountText";

        // Next page button
        private Button _nextPageButton;
        private const string NextPageButtonName = "nextPageButton";

        // Last page button
        private Button _lastPageButton;
        private const string LastPageButtonName = "lastPageButton";

        // Search text toggle button
        private ToggleButton _searchToggleButton;
        private const string TextSearchButtonName = "textSearchButton";

        // Select tool.
        private ToggleButton _selectToolButton;
        private const string SelectToolButtonName = "selectToolButton";

        // Export button
        private Button _exportButton;
        private const string ExportButtonName = "exportButton";

        // Print button
        private Button _printButton;
        private const string PrintButtonName = "printButton";

        // Refresh button
        private Button _refreshButton;
        private const string RefreshButtonName = "refreshButton";

        // Stop operation button
        private Button _stopOperationButton;
        private const string StopOperationButtonName = "stopOperationButton";

        // Zoom factors for the zoom box combo.
        private static readonly double[] C1ZoomFactors = new[] { 0.25, 0.5, 0.75, 1.0, 1.25, 1.50, 2.0, 4.0, 8.0 };

        // Field storing a reference to the owning FlexViewer control.
        private C1FlexViewer _owner;

        // Setting for deferred update of the control
        private bool _updateQueued;

        // Suppresses the handlers while the toolbar updates its own controls
        private bool _isTransientState;

        static MainToolbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MainToolbar),
                new FrameworkPropertyMetadata(typeof(MainToolbar)));
        }

        /// <summary>
        /// Sets the view owner.
        /// </summary>
        /// <param name="owner">The owning viewer.</param>
        internal void SetViewer(C1FlexViewer owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Called each time when control template is being changed.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // All the parts below are cast directly and used without null checks. A template that
            // leaves out any named part causes a NullReferenceException further down.
            base.OnApplyTemplate();

            // Grab the part controls.

            _toolBarStack = (StackPanel)GetTemplateChild(ToolbarStackName);
            _customButtonIndent = (FrameworkElement)GetTemplateChild(CustomButtonIndentName);
            _openButton = (Button)GetTemplateChild(OpenButtonName);
            _closeButton = (Button)GetTemplateChild(CloseButtonName);
            _customItemSeparator = (Border)GetTemplateChild(CustomItemSeparatorName);
            _navigateBackwardButton = (Button)GetTemplateChild(NavigateBackwardButtonName);
            _navigateForwardButton = (Button)GetTemplateChild(NavigateForwardButtonName);
            _navigationSeparator = (Border)GetTemplateChild(NavigationSeparatorName);
            _parametersButton = (ToggleButton)GetTemplateChild(ParametersButtonName);
            _printLayoutButton = (ToggleButton)GetTemplateChild(PrintLayoutButtonName);
            _pageSettingsButton = (ToggleButton)GetTemplateChild(PageSettingsButtonName);
            _outlinesButton = (ToggleButton)GetTemplateChild(OutlinesButtonName);
            _thumbnailsButton = (ToggleButton)GetTemplateChild(ThumbnailsButtonName);
            _zoomCombo = (C1ComboBox)GetTemplateChild(ZoomComboName);
            _menuLayout = (MenuItem)GetTemplateChild(MenuLayoutName);
            _menuRotateCW = (MenuItem)GetTemplateChild(MenuRotateCWName);
            _menuRotateCCW = (MenuItem)GetTemplateChild(MenuRotateCCWName);
            _menuOnePage = (MenuItem)GetTemplateChild(MenuOnePageName);
            _menuFacingPages = (MenuItem)GetTemplateChild(MenuFacingPagesName);
            _menuTwoPages = (MenuItem)GetTemplateChild(MenuTwoPagesName);
            _menuFourPages = (MenuItem)GetTemplateChild(MenuFourPagesName);
            _wideSeparator = (Separator)GetTemplateChild(WideSeparatorName);
            _menuWideLayout = (MenuItem)GetTemplateChild(MenuWideLayoutName);
            _firstPageButton = (Button)GetTemplateChild(FirstPageButtonName);
            _previousPageButton = (Button)GetTemplateChild(PreviousPageButtonName);
            _pageNumberTextBox = (C1TextBoxBase)GetTemplateChild(PageNumberTextBoxName);
            _pageCountText = (TextBlock)GetTemplateChild(PageCountTextName);
            _nextPageButton = (Button)GetTemplateChild(NextPageButtonName);
            _lastPageButton = (Button)GetTemplateChild(LastPageButtonName);
            _searchToggleButton = (ToggleButton)GetTemplateChild(TextSearchButtonName);
            _selectToolButton = (ToggleButton)GetTemplateChild(SelectToolButtonName);
            _exportButton = (Button)GetTemplateChild(ExportButtonName);
            _printButton = (Button)GetTemplateChild(PrintButtonName);
            _refreshButton = (Button)GetTemplateChild(RefreshButtonName);
            _stopOperationButton = (Button)GetTemplateChild(StopOperationButtonName);

            // Insert the context combo (which was initialized in the main owner).

            var docListCombo = _owner.DocumentListCombo;
            docListCombo.Style = (Style)_toolBarStack.Resources["documentListCombo"];
            docListCombo.RemoveFromParent();
            _toolBarStack.Children.Insert(1, docListCombo);

            // Update the toolbar items and configure their commands and bindings.

            _updateQueued = true;
            UpdateToolbarVisibility();
            UpdateOpenButtonToolTip();
            UpdateCloseButtonToolTip();
            UpdateDocumentListWidth();
            UpdateNavigationVisibility();
            // The commands are assigned before the bindings and before the state updates that read
            // the pane. This keeps the buttons enabled according to their commands from the first
            // layout pass.
            ConnectCommandsToViewerCommandManager();
            ConfigureDataBindings();
            UpdatePrintLayoutToggleButton();
            UpdateLayoutMenuChecks();
            UpdateWideLayoutVisibility();
            UpdateTextSearchEnabled();
            UpdateTextSearchChecked();
            UpdateOutlinesEnabled();
            UpdatePageSettingsEnabled();
            UpdateParametersEnabled();
            UpdateToolFrameButtons();
            // The zoom combo is filled and given its first selection before SelectionCommitted is
            // hooked up inside it. That way the first selection does not write a zoom back to the
            // pane.
            ConfigureZoomCombo();

            // Handlers are attached only after the initial state has been pushed to the controls.
            // This keeps the setup writes from reaching the owner. Each time the template is
            // applied, another set of handlers is added, including the one on the pane's
            // PropertyChanged.
            _pageNumberTextBox.KeyDown += OnPageNumberTextboxKeyDown;
            _pageNumberTextBox.LostFocus += OnPageNumberTextboxLostFocus;
            _owner.Pane.PropertyChanged += OnPanePropertyChanged;
            _printLayoutButton.Checked += OnPrintLayoutButtonChecked;
            _printLayoutButton.Unchecked += OnPrintLayoutButtonUnchecked;
            _outlinesButton.Checked += OnOutlinesButtonChecked;
            _pageSettingsButton.Checked += OnPageSettingsButtonChecked;
            _parametersButton.Checked += OnParametersButtonChecked;
            _outlinesButton.Unchecked += OnToggleButtonUnchecked;
            _pageSettingsButton.Unchecked += OnToggleButtonUnchecked;
            _parametersButton.Unchecked += OnToggleButtonUnchecked;
            _searchToggleButton.Checked += OnSearchToggleButtonChecked;
            _searchToggleButton.Unchecked += OnSearchToggleButtonUnchecked;
        }

        // Updates the visibility of document list combo, Open and Close buttons and their separators.
        internal void UpdateToolbarVisibility()
        {
            if (_updateQueued)
            {
                var documentListVisible = _owner.DocumentListVisible;
                var openVisible = _owner.OpenButtonVisible;
                var closeVisible = _owner.CloseButtonVisible;

                _owner.DocumentListCombo.Visibility = documentListVisible ? Visibility.Visible : Visibility.Collapsed;
                // The indent is needed only when the document list is followed by an Open or Close
                // button.
                _customButtonIndent.Visibility = documentListVisible && (openVisible || closeVisible) ? Visibility.Visible : Visibility.Collapsed;
                _openButton.Visibility = openVisible ? Visibility.Visible : Visibility.Collapsed;
                _closeButton.Visibility = closeVisible ? Visibility.Visible : Visibility.Collapsed;
                // The separator shows whenever any of the three leading items is visible.
                _customItemSeparator.Visibility = documentListVisible || openVisible || closeVisible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        // Updates the tool tip in the Open button.
        internal void UpdateOpenButtonToolTip()
        {
            if (_updateQueued)
            {
                // A null owner tooltip falls back to the localized default.
                var tooltip = _owner.OpenButtonToolTip ?? C1_FlexViewer.OpenFileTooltip;
                ToolTipService.SetToolTip(_openButton, tooltip);
            }
        }

        // Updates the tool tip in the Close button.
        internal void UpdateCloseButtonToolTip()
        {
            if (_updateQueued)
            {
                var tooltip = _owner.CloseButtonToolTip ?? C1_FlexViewer.CloseFileTooltip;
                ToolTipService.SetToolTip(_closeButton, tooltip);
            }
        }

        // Update the visibility of the navigation buttons.
        internal void UpdateNavigationVisibility()
        {
            if (_updateQueued)
            {
                if (_owner.BackwardForwardVisible)
                {
                    _navigateBackwardButton.Visibility = Visibility.Visible;
                    _navigateForwardButton.Visibility = Visibility.Visible;
                    _navigationSeparator.Visibility = Visibility.Visible;
                }
                else
                {
                    _navigateBackwardButton.Visibility = Visibility.Collapsed;
                    _navigateForwardButton.Visibility = Visibility.Collapsed;
                    _navigationSeparator.Visibility = Visibility.Collapsed;
                }
            }
        }

        // Adjust the width of the combo box.
        internal void UpdateDocumentListWidth()
        {
            if (_updateQueued)
            {
                _owner.DocumentListCombo.Width = _owner.DocumentListWidth;
            }
        }

        // Updates the state of the print layout button.
        private void UpdatePrintLayoutToggleButton()
        {
            bool isPrintLayout = _owner.Pane.IsPaginated;
            // Thumbnails and the layout menu only make sense in paginated mode, so they are
            // disabled along with the toggle.
            _isTransientState = true;
            _printLayoutButton.IsChecked = isPrintLayout;
            _thumbnailsButton.IsEnabled = isPrintLayout;
            _menuLayout.IsEnabled = isPrintLayout;
            _isTransientState = false;
        }

        // Sets the print layout to the paginated mode.
        private void OnPrintLayoutButtonChecked(object sender, RoutedEventArgs e)
        {
            // Only user clicks reach the owner. Syncs from the pane are suppressed by
            // _isTransientState.
            if (!_isTransientState)
                _owner.Paginated = true;
        }

        // Sets the print layout to the grid mode.
        private void OnPrintLayoutButtonUnchecked(object sender, RoutedEventArgs e)
        {
            if (!_isTransientState)
                _owner.Paginated = false;
        }

        // Updates the checked state of the tool frame buttons.
        internal void UpdateToolFrameButtons()
        {
            _isTransientState = true;

            // At most one of the three tool frame buttons ends up checked, the one matching the
            // frame content. When the frame is hidden, all three are cleared.
            if (_owner.IsToolFrameVisible)
            {
                var toolFrameContentMode = _owner.ActualToolFrameContent;
                _outlinesButton.IsChecked = toolFrameContentMode == FlexViewerToolFrameContent.Outlines;
                _pageSettingsButton.IsChecked = toolFrameContentMode == FlexViewerToolFrameContent.PageSettings;
                _parametersButton.IsChecked = toolFrameContentMode == FlexViewerToolFrameContent.Parameters;
            }
            else
            {
                _outlinesButton.IsChecked = false;
                _pageSettingsButton.IsChecked = false;
                _parametersButton.IsChecked = false;
            }

            _isTransientState = false;
        }

        // Enables or disables the outlines button.
        internal void UpdateOutlinesEnabled()
        {
            _outlinesButton.IsEnabled = _owner.CanShowOutlines;
        }

        // Enables or disables the page settings button.
        internal void UpdatePageSettingsEnabled()
        {
            _pageSettingsButton.IsEnabled = _owner.CanShowPageSettings;
        }

        // Enables or disables the parameters button.
        internal void UpdateParametersEnabled()
        {
            _parametersButton.IsEnabled = _owner.CanShowParameters;
        }

        // Runs when the Outlines check box is checked.
        private void OnOutlinesButtonChecked(object sender, RoutedEventArgs e)
        {
            if (_isTransientState) return;
            _owner.ToolFrameContent = FlexViewerToolFrameContent.Outlines;
        }

        // Runs when the Page Settings check box is checked.
        private void OnPageSettingsButtonChecked(object sender, RoutedEventArgs e)
        {
            if (_isTransientState) return;
            _owner.ToolFrameContent = FlexViewerToolFrameContent.PageSettings;
        }

        // Runs when the Parameters check box is checked.
        private void OnParametersButtonChecked(object sender, RoutedEventArgs e)
        {
            if (_isTransientState) return;
            _owner.ToolFrameContent = FlexViewerToolFrameContent.Parameters;
        }

        // Runs when any of three check boxes is unchecked.
        private void OnToggleButtonUnchecked(object sender, RoutedEventArgs e)
        {
            // All three toggles share this handler. Unchecking any of them closes the tool frame.
            // Switching from one to another is done through UpdateToolFrameButtons, which runs
            // with the guard set, so that switch doesn't cancel the frame.
            if (_isTransientState) return;
            _owner.CancelToolFrame();
        }

        // Enables or disables the button controller to display the text search toolbar.
        internal void UpdateTextSearchEnabled()
        {
            var pane = _owner.Pane;
            // Search needs a loaded, idle document. In paginated mode, the document must also
            // support paginated text search. CachedDocument is read only when the pane is
            // paginated.
            _searchToggleButton.IsEnabled = pane.HasDocument && !pane.IsBusy && 
                (!pane.IsPaginated || pane.CachedDocument.Features.SupportsTextSearchInPaginatedMode);
        }

        // Updates the state of the search toggle button.
        internal void UpdateTextSearchChecked()
        {
            _isTransientState = true;
            _searchToggleButton.IsChecked = _owner.SearchToolbarVisible;
            _isTransientState = false;
        }

        // Shows the search toolbar.
        private void OnSearchToggleButtonChecked(object sender, RoutedEventArgs e)
        {
            if (!_isTransientState)
            {
                _owner.ShowSearchToolbar();
            }
        }

        // Hides the search toolbar.
        private void OnSearchToggleButtonUnchecked(object sender, RoutedEventArgs e)
        {
            if (!_isTransientState)
            {
                _owner.HideSearchToolbar();
            }
        }

        // Processes the "Escape" key to cancel page entry, and "Return" to submit it.
        private void OnPageNumberTextboxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var pane = _owner.Pane;
            if (e.Key == Key.Escape)
            {
                // Escape discards what was typed by reloading the text from the bound PageNumber.
                // The binding is OneWay, so typing never changes the pane by itself.
                _pageNumberTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                pane.FocusFirstElement(false);
                e.Handled = true;
            }
            else if (e.Key == Key.Return)
            {
                // History tracking is turned on only for the page move and the focus change. The
                // page move that follows Enter is then recorded in the navigation history, and
                // tracking is turned off again.
                pane.PageHistoryTracking = true;
                // Text that can't be parsed is ignored, and the page stays as it was. Range checks
                // are left to the pane.
                int pageNumber;
                if (int.TryParse(_pageNumberTextBox.Text, out pageNumber))
                {
                    pane.PageNumber = pageNumber;
                }
                pane.FocusFirstElement(false);
                pane.PageHistoryTracking = false;
                e.Handled = true;
            }
        }

        // Sets the current page to the number displayed in the page box control, if valid.
        private void OnPageNumberTextboxLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus also commits the number. The text is then reloaded, so a rejected or
            // invalid entry shows the real page again.
            int pageNumber;
            if (int.TryParse(_pageNumberTextBox.Text, out pageNumber))
            {
                _owner.Pane.PageNumber = pageNumber;
            }
            _pageNumberTextBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
        }

        // Connects the commands in logical buttons to the commands exposed by the FlexViewer.
        private void ConnectCommandsToViewerCommandManager()
        {
            var paneCommandManager = _owner.Pane;

            _openButton.Command = paneCommandManager.OpenCommand;
            _closeButton.Command = paneCommandManager.CloseCommand;
            _printButton.Command = paneCommandManager.PrintCommand;
            _exportButton.Command = paneCommandManager.ExportCommand;
            _refreshButton.Command = paneCommandManager.RefreshCommand;
            _stopOperationButton.Command = paneCommandManager.StopOperationCommand;
            _firstPageButton.Command = paneCommandManager.FirstPageCommand;
            _previousPageButton.Command = paneCommandManager.PreviousPageCommand;
            _nextPageButton.Command = paneCommandManager.NextPageCommand;
            _lastPageButton.Command = paneCommandManager.LastPageCommand;
            _navigateBackwardButton.Command = paneCommandManager.NavigateBackwardCommand;
            _navigateForwardButton.Command = paneCommandManager.NavigateForwardCommand;
            _menuRotateCW.Command = paneCommandManager.RotateClockwiseCommand;
            _menuRotateCCW.Command = paneCommandManager.RotateCounterClockwiseCommand;
            _menuOnePage.Command = paneCommandManager.OnePageViewCommand;
            _menuFacingPages.Command = paneCommandManager.FacingPagesCommand;
            _menuTwoPages.Command = paneCommandManager.TwoPagesViewCommand;
            _menuFourPages.Command = paneCommandManager.FourPagesViewCommand;
        }

        // Make sure the correct page layout menu item is checked.
        internal void UpdateLayoutMenuChecks()
        {
            var pane = _owner.Pane;
            // Facing pages takes priority, so none of the count-based items is checked while it is
            // on. A PagesPerView other than 1, 2 or 4 leaves them all unchecked.
            _menuOnePage.IsChecked = pane.PagesPerView == 1 && !pane.FacingPages;
            _menuFacingPages.IsChecked = pane.FacingPages;
            _menuTwoPages.IsChecked = pane.PagesPerView == 2 && !pane.FacingPages;
            _menuFourPages.IsChecked = pane.PagesPerView == 4 && !pane.FacingPages;
        }

        // Update the visibility of the wide layout menu item and its separator based on whether the FlexViewer allows wide layout.
        internal void UpdateWideLayoutVisibility()
        {
            if (_owner.Pane.SupportsWideLayout)
            {
                _wideSeparator.Visibility = Visibility.Visible;
                _menuWideLayout.Visibility = Visibility.Visible;
            }
            else
            {
                _wideSeparator.Visibility = Visibility.Collapsed;
                _menuWideLayout.Visibility = Visibility.Collapsed;
            }
        }

        // Configures the bindings for the toolbar controls.
        private void ConfigureDataBindings()
        {
            var pane = _owner.Pane;

            // These are TwoWay bindings, so the user's clicks write ThumbViewMode, SelectMouseMode
            // and WideLayout straight to the pane, with no handler and no _isTransientState guard.
            _thumbnailsButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("ThumbViewMode"),
                Mode = BindingMode.TwoWay
            });

            // This is OneWay on purpose. Edits are committed only on Return or on losing focus, in
            // the handlers above.
            _pageNumberTextBox.SetBinding(TextBox.TextProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("PageNumber"),
                Mode = BindingMode.OneWay
            });

            _pageCountText.SetBinding(TextBlock.TextProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("PageCount")
            });

            // Shows the operation toolbar items.

            _stopOperationButton.SetBinding(VisibilityProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("IsBusy"),
                Converter = new VisibilityConverter()
            });

            _selectToolButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("SelectMouseMode"),
                Mode = BindingMode.TwoWay
            });

            _menuWideLayout.SetBinding(MenuItem.IsCheckedProperty, new Binding()
            {
                Source = pane,
                Path = new PropertyPath("WideLayout"),
                Mode = BindingMode.TwoWay
            });
        }

        // Configures the zoom combo.
        private void ConfigureZoomCombo()
        {
            // The combo is editable so that typed percentages go through
            // ItemConverter.ConvertFrom.
            _zoomCombo.IsEditable = true;
            _zoomCombo.ItemConverter = new FlexViewerZoomTypeConverter();
            _zoomCombo.KeyDown += OnZoomComboBoxKeyDown;

            var zoomList = new List<object>();
            zoomList.Add(FlexViewerZoomMode.ActualSize);
            zoomList.Add(FlexViewerZoomMode.PageWidth);
            zoomList.Add(FlexViewerZoomMode.WholePage);
            zoomList.AddRange(C1ZoomFactors.Cast<object>());
            _zoomCombo.ItemsSource = zoomList;

            // These indexes depend on the order in which zoomList is built above. Reordering the
            // list breaks this mapping.
            switch (_owner.Pane.ZoomMode)
            {
                case FlexViewerZoomMode.ActualSize:
                    _zoomCombo.SelectedIndex = 0; // Actual Size
                    break;
                case FlexViewerZoomMode.PageWidth:
                    _zoomCombo.SelectedIndex = 1; // Page Width
                    break;
                case FlexViewerZoomMode.WholePage:
                    _zoomCombo.SelectedIndex = 2; // Whole Page
                    break;
                case FlexViewerZoomMode.Custom:
                    // The factor is read as a float and widened to double. A value like 0.75 is
                    // exact in a float, so it matches the preset. A factor that is not in
                    // C1ZoomFactors matches no item, and nothing is selected.
                    _zoomCombo.SelectedItem = (double)_owner.Pane.ZoomFactor;
                    break;
            }

            _zoomCombo.SelectionCommitted += OnZoomComboBoxSelectionCommitted;
        }

        // Adjusts the zoom display when the selection is no longer custom.
        private void UpdateZoomWhenNotCustom()
        {
            // Custom is deliberately left out. It is handled when ZoomFactor changes, because the
            // factor may not be set yet at the moment the mode changes.
            switch (_owner.Pane.ZoomMode)
            {
                case FlexViewerZoomMode.ActualSize:
                    _isTransientState = true;
                    _zoomCombo.SelectedIndex = 0; // Actual Size
                    _isTransientState = false;
                    break;
                case FlexViewerZoomMode.PageWidth:
                    _isTransientState = true;
                    _zoomCombo.SelectedIndex = 1; // Page Width
                    _isTransientState = false;
                    break;
                case FlexViewerZoomMode.WholePage:
                    _isTransientState = true;
                    _zoomCombo.SelectedIndex = 2; // Whole Page
                    _isTransientState = false;
                    break;
            }
        }

        // Adjusts the zoom display when the selection is set to Custom.
        private void UpdateZoomWhenCustom()
        {
            var pane = _owner.Pane;
            if (pane.ZoomMode == FlexViewerZoomMode.Custom)
            {
                _isTransientState = true;
                _zoomCombo.SelectedItem = (double)pane.ZoomFactor;
                _isTransientState = false;
            }
        }

        // Returns the focus to the document when Enter is pressed in the zoom combo.
        private void OnZoomComboBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                _owner.Pane.FocusFirstElement(false);
                e.Handled = true;
            }
        }

        // Runs when the user makes a selection from the zoom combo.
        private void OnZoomComboBoxSelectionCommitted(object sender, PropertyChangedEventArgs<object> e)
        {
            var pane = _owner.Pane;
            // Selections made by the toolbar itself are ignored, so a pane update doesn't echo
            // back as a new zoom command.
            if (!_isTransientState)
            {
                var item = _zoomCombo.SelectedItem;
                if (item is double)
                {
                    // Setting a factor is expected to switch the pane to Custom mode. Named modes
                    // are sent as modes instead.
                    pane.ZoomFactor = ((float)(double)item);
                }
                else if (item is FlexViewerZoomMode)
                {
                    pane.ZoomMode = (FlexViewerZoomMode)item;
                }

                // When the user makes a selection from the ZoomCombo, focus is left in the ZoomCombo so that subsequent Up or Down
                // keypresses can be made by that same person to increment the zoom one step further.
                // However, it is crucial that, here in the event handler that handles the ZoomCombo's SelectionCommitted event,
                // the focus be returned to the FlexViewerPane's content control or first child element. Otherwise, that first child
                // element will be left in the incorrect visual state: it will only display its focused appearance when it has the focus,
                // but its focused visual state is as if it *does* have the focus. Thus, when it gains the focus, it will not be able
                // to transition to its focused state. If the user chooses a zoom from the combo box and then moves the focus away
                // without manually setting the focus to the document, the first child element will not show its focused appearance.
                pane.FocusFirstElement(false);
            }
        }

        // Adjusts the viewer state when certain events have arisen.
        private void OnPanePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Other property changes are handled by the owner through the internal Update methods.
            switch (e.PropertyName)
            {
                case "Paginated":
                    UpdatePrintLayoutToggleButton();
                    break;
                case "ZoomMode":
                    UpdateZoomWhenNotCustom();
                    break;
                case "ZoomFactor":
                    UpdateZoomWhenCustom();
                    break;
            }
        }
    }
}
