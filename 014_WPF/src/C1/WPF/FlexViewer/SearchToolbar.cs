/*
 * Provides the search bar of a C1FlexViewer: it looks up its template parts, forwards typed text,
 * key presses and button clicks to the search methods of the owner's pane, and binds its toggle
 * buttons to the owner's search options. SetFlexViewer must run before the template is applied,
 * since the bindings take _owner as their source at that moment and the handlers dereference it.
 * The owner drives the bar through ResetToolbar, SelectSearchText, CollapseAndClear and the
 * searching-label methods. Search state lives in the pane; the toolbar keeps only the current
 * text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

using C1.Document;

namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// Represents a toolbar that appears on top of the document and that allows user 
    /// to search a text on document pages and to navigate through the search results.
    /// </summary>
    [TemplatePart(Name = "closeSearchButton", Type = typeof(Button))]
    [TemplatePart(Name = "searchTextBox", Type = typeof(C1TextBoxBase))]
    [TemplatePart(Name = "searchPreviousButton", Type = typeof(Button))]
    [TemplatePart(Name = "searchNextButton", Type = typeof(Button))]
    [TemplatePart(Name = "matchCaseButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "wholeWordsButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "searchOnCurrentPageButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "searchingLabel", Type = typeof(TextBlock))]
    public class SearchToolbar : Control
    {
        /// <summary>
        /// Copy of the text box content, updated on each TextChanged; UpdateSearch and the find
        /// methods read this rather than the box. Starts empty so its Length is always readable.
        /// </summary>
        private string _searchText = string.Empty;

        private Button _closeButton;
        private const string _closeButtonPartName = "closeSearchButton";

        private C1TextBoxBase _searchTextBox;
        private const string _searchTextBoxPartName = "searchTextBox";

        private Button _searchPreviousButton;
        private const string _searchPreviousButtonPartName = "searchPreviousButton";

        private Button _searchNextButton;
        private const string _searchNextButtonPartName = "searchNextButton";

        private ToggleButton _matchCaseButton;
        private const string _matchCaseButtonPartName = "matchCaseButton";

        private ToggleButton _matchWholeWordsButton;
        private const string _matchWholeWordsButtonPartName = "wholeWordsButton";

        private ToggleButton _searchOnCurrentPageButton;
        private const string _searchOnCurrentPageButtonPartName = "searchOnCurrentPageButton";

        private TextBlock _searchingLabel;
        private const string _searchingLabelPartName = "searchingLabel";

        /// <summary>
        /// Set by SetFlexViewer; every handler and binding below reaches the viewer and its Pane
        /// through it.
        /// </summary>
        private C1FlexViewer _owner;

        static SearchToolbar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchToolbar), new FrameworkPropertyMetadata(typeof(SearchToolbar)));
        }

        internal void SetFlexViewer(C1FlexViewer owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Called when the control template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The template must supply each of the eight parts with the listed type: the casts
            // fail on a wrong type, and each part is used directly below.
            base.OnApplyTemplate();

            // Get PART
            _closeButton = (Button)GetTemplateChild(_closeButtonPartName);
            _searchTextBox = (C1TextBoxBase)GetTemplateChild(_searchTextBoxPartName);
            _searchPreviousButton = (Button)GetTemplateChild(_searchPreviousButtonPartName);
            _searchNextButton = (Button)GetTemplateChild(_searchNextButtonPartName);
            _matchCaseButton = (ToggleButton)GetTemplateChild(_matchCaseButtonPartName);
            _matchWholeWordsButton = (ToggleButton)GetTemplateChild(_matchWholeWordsButtonPartName);
            _searchOnCurrentPageButton = (ToggleButton)GetTemplateChild(_searchOnCurrentPageButtonPartName);
            _searchingLabel = (TextBlock)GetTemplateChild(_searchingLabelPartName);

            // Hide by default
            Visibility = Visibility.Collapsed;

            // Event - Close the toolbar
            _closeButton.Click += (a, b) => _owner.HideSearchToolbar();

            #region Events - Text search
            // Event - Text is changed -> incremental search
            _searchTextBox.TextChanged += (a, b) =>
            {
                // Each text change resets the pane's search and, with incremental search on,
                // searches again for the new text.
                _searchText = _searchTextBox.Text;
                UpdateSearch();
            };

            // Event - Navigate through the results using F3, Shift+F3 and Enter
            _searchTextBox.KeyDown += (a, e) =>
            {
                if (e.Handled)
                {
                    return;
                }

                // Only no modifiers or Shift alone are handled; Ctrl+F3 or Shift+Return, for
                // example, pass through unhandled.
                ModifierKeys modifiers = Keyboard.Modifiers;

                if (modifiers == ModifierKeys.None)
                {
                    // With incremental search off, Return acts like F3: start or continue the
                    // search, then call the pane's FocusFirstElement.
                    if (e.Key == Key.F3 || (e.Key == Key.Return && !_owner.UseIncrementalSearch))
                    {
                        FindNext(true);
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Return)
                    {
                        // With incremental search on, the typed text has already been searched, so
                        // Return steps to the next match without moving focus and selects the text
                        // so the next keystroke replaces it.
                        FindNext(false);
                        _searchTextBox.SelectAll();
                        e.Handled = true;
                    }
                }
                else if (modifiers == ModifierKeys.Shift && e.Key == Key.F3)
                {
                    FindPrevious(true);
                    e.Handled = true;
                }
            };
            _searchTextBox.KeyUp += (a, e) =>
            {
                if (e.Handled)
                {
                    return;
                }

                // Escape is handled on KeyUp; it hides the bar through the owner and then focuses
                // the pane.
                if (Key.Escape == e.Key)
                {
                    _owner.HideSearchToolbar();
                    _owner.Pane.FocusFirstElement(false);

                    e.Handled = true;
                }
            };

            // Event - Go to the next result
            _searchNextButton.Click += (a, b) => FindNext(true);

            // Event - Go to the previous result
            _searchPreviousButton.Click += (a, b) => FindPrevious(true);
            #endregion

            #region Bind IsChecked, Visibility properties
            // TwoWay: toggling a button writes the owner's option, and changes to the option
            // update the button; the find methods read these options from the owner when a search
            // starts.
            _matchCaseButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
            {
                Source = _owner,
                Path = new PropertyPath("MatchCase"),
                Mode = BindingMode.TwoWay
            });
            _matchWholeWordsButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
            {
                Source = _owner,
                Path = new PropertyPath("MatchWholeWords"),
                Mode = BindingMode.TwoWay
            });
            _searchOnCurrentPageButton.SetBinding(ToggleButton.IsCheckedProperty, new Binding()
            {
                Source = _owner,
                Path = new PropertyPath("LimitSearchToCurrentPage"),
                Mode = BindingMode.TwoWay
            });
            // One-way binding through VisibilityConverter lets the owner show or hide the
            // current-page toggle.
            _searchOnCurrentPageButton.SetBinding(UIElement.VisibilityProperty, new Binding()
            {
                Source = _owner,
                Path = new PropertyPath("CurrentPageVisibleOnSearchToolbar"),
                Converter = new VisibilityConverter()
            });
            #endregion
        }

        /// <summary>
        /// Prepares the bar for a new search: clears the text, the pane status text and the
        /// searching label, then shows the bar and focuses the text box.
        /// </summary>
        internal void ResetToolbar()
        {
            _searchTextBox.Text = string.Empty;
            _owner.Pane.StatusText = string.Empty;
            _searchingLabel.Visibility = Visibility.Collapsed;

            Visibility = Visibility.Visible;
            _searchTextBox.Focus();
        }

        internal void SelectSearchText()
        {
            _searchTextBox.SelectAll();
            _searchTextBox.Focus();
        }

        internal void CollapseAndClear()
        {
            Visibility = Visibility.Collapsed;
            _searchTextBox.Text = string.Empty;
        }

        internal void ShowSearchingLabel()
        {
            _searchingLabel.Visibility = Visibility.Visible;
        }

        internal void HideSearchingLabel()
        {
            _searchingLabel.Visibility = Visibility.Collapsed;
        }

        internal void UpdateSearch()
        {
            // The pane's search is reset on every call, before the empty check, so clearing the
            // text also resets the previous search.
            _owner.Pane.ResetSearch();

            // Next and previous are enabled only when there is text; deleting the last character
            // disables both.
            bool notNullOrEmpty = _searchText.Length > 0;
            _searchNextButton.IsEnabled = notNullOrEmpty;
            _searchPreviousButton.IsEnabled = notNullOrEmpty;

            if (notNullOrEmpty && _owner.UseIncrementalSearch)
            {
                _owner.Pane.SearchText(_searchText, _owner.MatchWholeWords, _owner.MatchCase, false);
            }
        }

        internal void FindNext(bool keepFocus)
        {
            C1FlexViewerPane pane = _owner.Pane;

            if (!string.IsNullOrEmpty(_searchText))
            {
                // The first call after a reset starts a search with the current options; later
                // calls step through its results with SearchNext. Empty text does nothing.
                if (!pane.SearchStarted)
                {
                    pane.SearchText(_searchText, _owner.MatchWholeWords, _owner.MatchCase, false);
                }
                else
                {
                    pane.SearchNext();
                }

                // Return under incremental search passes false, so the pane's FocusFirstElement is
                // not called and focus stays in the text box.
                if (keepFocus)
                {
                    pane.FocusFirstElement(false);
                }
            }
        }

        internal void FindPrevious(bool keepFocus)
        {
            C1FlexViewerPane pane = _owner.Pane;

            if (!string.IsNullOrEmpty(_searchText))
            {
                // Same as FindNext, but a new search starts with the last argument true and later
                // calls use SearchPrevious.
                if (!pane.SearchStarted)
                {
                    pane.SearchText(_searchText, _owner.MatchWholeWords, _owner.MatchCase, true);
                }
                else
                {
                    pane.SearchPrevious();
                }

                if (keepFocus)
                {
                    pane.FocusFirstElement(false);
                }
            }
        }
    }
}
