/*
 * Lets a user edit a C1OlapFilter in two ways: by ticking values in a checklist, or by opening a
 * modal dialog of comparison conditions. OnApplyTemplate finds the named template parts and wires
 * the select-all box and the filter menu items. UpdateListBox then fits the menu to the field's
 * type, and OnUpdateSelectAll builds FilterItem rows from the filter's value dictionary. Ticking
 * rows or the select-all box flows through OnEdit into Filter.ShowValues, while the menu hands a
 * copy of the filter to a CustomFilterEditor and saves it back only on OK. The _inSelectionMode
 * flag keeps these paths from re-entering one another.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Animation;
using C1.Olap;

namespace C1.WPF.Olap
{
    /// <summary>
    /// Represents a dialog that users can use to provide or edit filter conditions.
    /// </summary>
    [TemplatePart(Name = "Root", Type = typeof(Grid))]
    [TemplatePart(Name = "ListValues", Type = typeof(ListBox))]
    [TemplatePart(Name = "ToolStrip", Type = typeof(C1Menu))]
    [TemplatePart(Name = "MnuFilter", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuEquals", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuDoesNotEqual", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuBeginsWith", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuEndsWith", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuContains", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuDoesNotContain", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuGreater", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuGreaterOrEqual", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuLess", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuLessOrEqual", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuBetween", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuClear", Type = typeof(C1MenuItem))]
    [TemplatePart(Name = "MnuSeparator2", Type = typeof(C1Separator))]
    [TemplatePart(Name = "MnuSeparator3", Type = typeof(C1Separator))]
    [TemplatePart(Name = "ChkSelectAll", Type = typeof(CheckBox))]
    public class C1OlapFilterEditor : Control
    {
        #region ** fields

        /// <summary>
        /// Guard raised while code itself sets row values or the select-all box, so OnItemChanged
        /// and OnSelectAllClick do not treat those changes as user edits and call OnEdit once per
        /// row.
        /// </summary>
        private bool _inSelectionMode;
        /// <summary>
        /// Rows bound to the ListBox. OnUpdateSelectAll replaces the whole list, and the select and
        /// edit handlers read it, so it stays null until a filter with values has been shown.
        /// </summary>
        private List<FilterItem> _filterItems;
        /// <summary>
        /// Pipe-separated menu headers from resources, which UpdateListBox indexes as 0 numeric, 1
        /// date and 2 text. It is set only once the template loads with every part present.
        /// </summary>
        private string _filterTypes;
        /// <summary>
        /// Header text of the modal condition dialog opened from the filter menu.
        /// </summary>
        private string _customFilter;
        /// <summary>
        /// Captured once when the type is first used, so every instance formats with that culture
        /// even if CurrentUICulture changes later. OnEdit formats values with it before comparing
        /// them to row keys.
        /// </summary>
        private static CultureInfo _uiCulture = CultureInfo.CurrentUICulture;

        #endregion

        #region ** dependency properties

        /// <summary>
        /// Gets or sets a <see cref="C1OlapFilter"/> object defining filter conditions.
        /// </summary>
        public C1OlapFilter Filter
        {
            get
            {
                return (C1OlapFilter)GetValue(FilterProperty);
            }
            set
            {
                SetValue(FilterProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="Filter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(
            "Filter", typeof(C1OlapFilter), typeof(C1OlapFilterEditor), new PropertyMetadata(null, new PropertyChangedCallback(OnFilterChanged)));

        /// <summary>
        /// Property-changed callback. It forwards to the instance overload, which ignores the old
        /// value and rebuilds the list for the new filter.
        /// </summary>
        private static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1OlapFilterEditor filterEditor = d as C1OlapFilterEditor;
            C1OlapFilter oldValue = (C1OlapFilter)e.OldValue;
            filterEditor.OnFilterChanged(oldValue);
        }

        #endregion

        #region ** ctor

        /// <summary>
        /// Registers this type as its own default style key, so the control picks up its theme
        /// style and with it the template that holds the required parts.
        /// </summary>
        static C1OlapFilterEditor()
        {
            Type ownerType = typeof(C1OlapFilterEditor);

            // to override the default style, override style metadata
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OlapFilterEditor"/> class.
        /// </summary>
        public C1OlapFilterEditor()
        {
            this.Initialize();
        }

        #endregion

        /// <summary>
        /// Hooks Loaded so the list is rebuilt once the template exists. A Filter set earlier
        /// reaches UpdateListBox while _elementListValues is still null, so that call does nothing.
        /// </summary>
        private void Initialize()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }

        /// <summary>
        /// Passes null as the old filter, which the instance handler ignores anyway.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs args)
        {
            OnFilterChanged(null);
        }

        #region ** instantiating template parts

        /// <summary>
        /// OnApplyTemplate fills the part fields below, and each name constant must match a named
        /// element in the control template.
        /// </summary>
        internal Grid _elementRoot;
        internal const string RootElementName = "Root";

        internal ListBox _elementListValues;
        internal const string ListValuesElementName = "ListValues";

        internal C1Menu _elementToolStrip;
        internal const string ToolStripElementName = "ToolStrip";

        internal C1MenuItem _elementMnuFilter;
        internal const string MnuFilterElementName = "MnuFilter";

        internal C1MenuItem _elementMnuEquals;
        internal const string MnuEqualsElementName = "MnuEquals";

        internal C1MenuItem _elementMnuDoesNotEqual;
        internal const string MnuDoesNotEqualElementName = "MnuDoesNotEqual";

        internal C1MenuItem _elementMnuBeginsWith;
        internal const string MnuBeginsWithElementName = "MnuBeginsWith";

        internal C1MenuItem _elementMnuEndsWith;
        internal const string MnuEndsWithElementName = "MnuEndsWith";

        internal C1MenuItem _elementMnuContains;
        internal const string MnuContainsElementName = "MnuContains";

        internal C1MenuItem _elementMnuDoesNotContain;
        internal const string MnuDoesNotContainElementName = "MnuDoesNotContain";

        internal C1MenuItem _elementMnuGreater;
        internal const string MnuGreaterElementName = "MnuGreater";

        internal C1MenuItem _elementMnuGreaterOrEqual;
        internal const string MnuGreaterOrEqualElementName = "MnuGreaterOrEqual";

        internal C1MenuItem _elementMnuLess;
        internal const string MnuLessElementName = "MnuLess";

        internal C1MenuItem _elementMnuLessOrEqual;
        internal const string MnuLessOrEqualElementName = "MnuLessOrEqual";

        internal C1MenuItem _elementMnuBetween;
        internal const string MnuBetweenElementName = "MnuBetween";

        internal C1MenuItem _elementMnuClear;
        internal const string MnuClearElementName = "MnuClear";

        internal C1Separator _elementMnuSeparator2;
        internal const string MnuSeparator2ElementName = "MnuSeparator2";

        internal C1Separator _elementMnuSeparator3;
        internal const string MnuSeparator3ElementName = "MnuSeparator3";

        internal CheckBox _elementChkSelectAll;
        internal const string ChkSelectAllElementName = "ChkSelectAll";

        /// <summary>
        /// Builds the visual tree for the <see cref="C1OlapFilterEditor"/> when a new template is applied. 
        /// </summary>
        /// <remarks>
        /// <para>Invoked whenever application code or internal processes call the <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"></see> method. 
        /// In simplest terms, this means the method is called just before a UI element displays in an application. 
        /// For more information, see the Remarks in the <see cref="T:System.Windows.Controls.Control"/> control class overview. </para>
        /// </remarks>
        public override void OnApplyTemplate()
        {
            // Collects the names of missing or mistyped parts across all lookups, so one check
            // after them decides whether to fail.
            string failedElements = string.Empty;
            base.OnApplyTemplate();

            // load sub-element (template part)
            this._elementRoot = GetTemplateChild<Grid>(RootElementName, true /* isMandatory */, ref failedElements);
            this._elementListValues = GetTemplateChild<ListBox>(ListValuesElementName, true /* isMandatory */, ref failedElements);
            this._elementToolStrip = GetTemplateChild<C1Menu>(ToolStripElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuFilter = GetTemplateChild<C1MenuItem>(MnuFilterElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuEquals = GetTemplateChild<C1MenuItem>(MnuEqualsElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuDoesNotEqual = GetTemplateChild<C1MenuItem>(MnuDoesNotEqualElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuBeginsWith = GetTemplateChild<C1MenuItem>(MnuBeginsWithElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuEndsWith = GetTemplateChild<C1MenuItem>(MnuEndsWithElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuContains = GetTemplateChild<C1MenuItem>(MnuContainsElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuDoesNotContain = GetTemplateChild<C1MenuItem>(MnuDoesNotContainElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuGreater = GetTemplateChild<C1MenuItem>(MnuGreaterElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuGreaterOrEqual = GetTemplateChild<C1MenuItem>(MnuGreaterOrEqualElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuLess = GetTemplateChild<C1MenuItem>(MnuLessElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuLessOrEqual = GetTemplateChild<C1MenuItem>(MnuLessOrEqualElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuBetween = GetTemplateChild<C1MenuItem>(MnuBetweenElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuClear = GetTemplateChild<C1MenuItem>(MnuClearElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuSeparator2 = GetTemplateChild<C1Separator>(MnuSeparator2ElementName, true /* isMandatory */, ref failedElements);
            this._elementMnuSeparator3 = GetTemplateChild<C1Separator>(MnuSeparator3ElementName, true /* isMandatory */, ref failedElements);
            this._elementChkSelectAll = GetTemplateChild<CheckBox>(ChkSelectAllElementName, true /* isMandatory */, ref failedElements);
            // Every part is mandatory, so a single missing one makes failedElements non-empty and
            // skips the wiring in the else branch. With no template the method returns quietly; in
            // design mode it also returns without an error and the control stays unwired.
            if (!string.IsNullOrEmpty(failedElements))
            {
                if (Template == null)
                {
                    // this is running in the context where its style hasn't been set. It could be the
                    // theme dictionary frame of reference so exit gracefully
                    return;
                }
                else if (!PlatformIndependent.IsInDesignMode(this))
                {
                    // we are creating an instance from a string marked up as XAML but this will 
                    // fail because the XAML is missing certain requirements (named elements) to function properly
                    // properly - the resulting Exception should be caught in the call stack
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to {0}.\nDetails: {1}", "C1OlapFilterEditor", failedElements));
                }
            }
            else
            {
                // Basic Ctrl initialization
                _filterTypes = C1.WPF.Olap.Resources.Resources.FilterTypes;
                // Resource strings are read only here, so they stay null unless the template is
                // complete.
                _customFilter = C1.WPF.Olap.Resources.Resources.CustomFilter;

                _elementChkSelectAll.Click += OnSelectAllClick;

                // Only direct C1MenuItem children of the filter menu get the click handler. The
                // handler tells items apart by comparing the event source with the part fields.
                foreach (object item in _elementMnuFilter.Items)
                {
                    C1MenuItem mnuItem = item as C1MenuItem;
                    if (mnuItem != null)
                    {
                        mnuItem.Click += OnFilterMenuClick;
                    }
                }

            }
        }

        #endregion

        #region ** static helpers

        /// <summary>
        /// Typed wrapper over the base lookup. It hands the element to PartValidator with
        /// failedElements by ref and returns null if the part is absent or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string elementName, bool isMandatory, ref string failedElements) where T : class
        {
            DependencyObject element = GetTemplateChild(elementName);
            PartValidator.ValidatePart(typeof(T), "template part", elementName, element, isMandatory, ref failedElements);
            return element as T;
        }

        /// <summary>
        /// Looks the key up in the element's own Resources dictionary rather than in ancestors' or
        /// application resources, and validates it the same way as template parts.
        /// </summary>
        private static T FindResource<T>(FrameworkElement element, string resourceName, bool isMandatory, ref string failedElements) where T : class
        {
            object resource = element.Resources[resourceName];
            PartValidator.ValidatePart(typeof(T), "resource", resourceName, resource, isMandatory, ref failedElements);
            return resource as T;
        }

        /// <summary>
        /// Typed shortcut of FindResource for storyboards.
        /// </summary>
        private static Storyboard FindStoryboard(FrameworkElement element, string resourceName, bool isMandatory, ref string failedElements)
        {
            return FindResource<Storyboard>(element, resourceName, isMandatory, ref failedElements);
        }

        #endregion

        #region ** methods

        /// <summary>
        /// Rebuilds the menu and the checklist for the current Filter. It does nothing until the
        /// list part exists.
        /// </summary>
        private void UpdateListBox()
        {
            if (_elementListValues != null)
            {
                if (Filter != null)
                {
                    // Filter.Field must be set, since its Type drives every choice below.
                    Type type = Filter.Field.Type;
                    // Boolean and enum fields hide the whole condition menu and keep only the
                    // checklist.
                    _elementToolStrip.Visibility = type != typeof(Boolean) && !type.IsEnum ? Visibility.Visible : Visibility.Collapsed;

                    // Example: a numeric field takes the first segment, trimmed, and a nullable
                    // DateTime counts as a date. A type matching none of the three keeps whatever
                    // header it had before.
                    string[] filterTypes = _filterTypes.Split(new char[] { '|' });

                    if (NumericTypes.IsNumeric(type))
                        _elementMnuFilter.Header = filterTypes[0].Trim();
                    else if (type == typeof(DateTime) || Nullable.GetUnderlyingType(type) == typeof(DateTime))
                        _elementMnuFilter.Header = filterTypes[1].Trim();
                    else if (type == typeof(string))
                        _elementMnuFilter.Header = filterTypes[2].Trim();

                    // Text operators show only for string fields. Equals and DoesNotEqual are not
                    // touched here, so their visibility is the same for every type.
                    _elementMnuBeginsWith.Visibility = _elementMnuEndsWith.Visibility = _elementMnuContains.Visibility = _elementMnuDoesNotContain.Visibility = _elementMnuSeparator2.Visibility = (type == typeof(string)) ? Visibility.Visible : Visibility.Collapsed;

                    // Ordering operators and Between show for every non-string type, dates and
                    // numbers included.
                    _elementMnuGreater.Visibility = _elementMnuGreaterOrEqual.Visibility = _elementMnuLess.Visibility = _elementMnuLessOrEqual.Visibility = _elementMnuBetween.Visibility = _elementMnuSeparator3.Visibility = (type != typeof(string)) ? Visibility.Visible : Visibility.Collapsed;

                    OnUpdateSelectAll();
                }
                // Runs even with no filter, and then hides the custom-filter icon.
                OnCustomSymbol();
            }
        }

        /// <summary>
        /// Shows the filter menu's icon, when it is an Image, only while the filter reports an
        /// active custom condition.
        /// </summary>
        private void OnCustomSymbol()
        {
            Image iconSymbol = _elementMnuFilter.Icon as Image;
            if (iconSymbol != null)
            {
                iconSymbol.Visibility = (Filter != null && Filter.IsCustomFilterActive) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void OnUpdateSelectAll()
        {
            // Flag held while rows are rebuilt, so no row or select-all change counts as a user
            // edit.
            _inSelectionMode = true;
            int selectedCount = 0;
            // Any exception while reading values is swallowed. The list then keeps its previous
            // value, or stays null, and selectedCount stays 0.
            try
            {
                // Each key becomes one row, and its bool becomes the row's tick.
                Dictionary<string, bool> valueDictionary = Filter.GetValuesDictionary();
                // A fresh list is made each time. The old rows keep their handlers but are no
                // longer bound.
                _filterItems = new List<FilterItem>();
                foreach (string key in valueDictionary.Keys)
                {
                    // update select all check and count
                    if (valueDictionary[key])
                        selectedCount++;
                    // create filter items
                    FilterItem item = new FilterItem(key, valueDictionary[key]);
                    // Row changes feed OnItemChanged, which updates the select-all box and pushes
                    // the selection to the filter.
                    item.PropertyChanged += new PropertyChangedEventHandler(OnItemChanged);
                    _filterItems.Add(item);
                }
                _elementListValues.ItemsSource = _filterItems;
            }
            catch (Exception)
            {
            }

            // update select all
            _elementChkSelectAll.IsEnabled = _filterItems != null && _filterItems.Count > 0 ? true : false;
            // Three-state result. Example: 5 rows with 2 ticked give null (indeterminate), 5
            // ticked give true, and none give false. On an empty or null list selectedCount is 0,
            // so the first branch runs and the list count is never read.
            if (selectedCount == 0)
                _elementChkSelectAll.IsChecked = false;
            else if (selectedCount == _filterItems.Count)
                _elementChkSelectAll.IsChecked = true;
            else
                _elementChkSelectAll.IsChecked = null;
            _inSelectionMode = false;
        }

        #endregion

        #region ** event handlers

        /// <summary>
        /// Handles a user click on the select-all box. It is ignored while code is updating the
        /// box.
        /// </summary>
        private void OnSelectAllClick(object sender, RoutedEventArgs e)
        {
            if (_inSelectionMode)
                return;

            _inSelectionMode = true;
            // A definite checked or unchecked state ticks or clears every row. If the click leaves
            // the box indeterminate while every row is already ticked, the box is set to unchecked
            // and all rows are cleared. With only some rows ticked, an indeterminate state changes
            // nothing.
            if (_elementChkSelectAll.IsChecked != null)
            {
                OnSelect(_elementChkSelectAll.IsChecked.Value);
            }
            else if (_filterItems?.Count(i => i.Value) == _filterItems.Count)
            {
                _elementChkSelectAll.IsChecked = false;
                OnSelect(_elementChkSelectAll.IsChecked.Value);
            }
            _inSelectionMode = false;
        }

        /// <summary>
        /// Sets all rows to one value and applies the result once. Each row raises PropertyChanged,
        /// but the caller's flag makes OnItemChanged ignore these events.
        /// </summary>
        private void OnSelect(bool value)
        {
            if (_filterItems == null)
                return;

            foreach (FilterItem item in _filterItems)
            {
                item.Value = value;
            }
            OnEdit();
        }

        /// <summary>
        /// Reacts to a single row the user toggled. It recounts ticks to set the select-all state
        /// by the same three-state rule as OnUpdateSelectAll, then applies the selection to the
        /// filter.
        /// </summary>
        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_inSelectionMode)
            {
                _inSelectionMode = true;
                int selectedCount = _filterItems.Count(i => i.Value);
                if (selectedCount == 0)
                    _elementChkSelectAll.IsChecked = false;
                else if (selectedCount == _filterItems.Count)
                    _elementChkSelectAll.IsChecked = true;
                else
                    _elementChkSelectAll.IsChecked = null;
                OnEdit();

                _inSelectionMode = false;
            }
        }

        /// <summary>
        /// Turns the ticked rows into Filter.ShowValues: null when every row is ticked, otherwise
        /// an array of the raw field values whose text matches a ticked row's key.
        /// </summary>
        private void OnEdit()
        {
            // Clear runs before ShowValues is assigned below, so it cannot undo that assignment.
            Filter.Clear();
            // Every row ticked means no value restriction, stored as null rather than as a full
            // array.
            if (_filterItems.Count(i => i.Value) == _filterItems.Count)
            {
                Filter.ShowValues = null;
            }
            else
            {
                var showValues = new List<Object>();
                // Prefers the filter's own value set and falls back to the field's values.
                var values = (Filter.Values != null) ? Filter.Values : Filter.Field.Values;
                string format = Filter.Field != null ? Filter.Field.Format : null;
                foreach (object value in values)
                {
                    // The text must equal a row key exactly. Example: with Format "N1" and an
                    // English UI culture, 3.5 becomes "3.5". With no format, or a value that is
                    // not IFormattable, plain ToString is used.
                    string strValue = !string.IsNullOrEmpty(format) && value is IFormattable ?
                        ((IFormattable)value).ToString(format, _uiCulture) : value.ToString();

                    // Values whose text matches no row are left out. The first matching row
                    // decides: an unticked row ends the search without adding the value.
                    foreach (FilterItem item in _filterItems)
                    {
                        if (item.Key == strValue)
                        {
                            if (!item.Value)
                                break;
                            showValues.Add(value);
                            break;
                        }
                    }
                }
                // The result is an empty array when no ticked row matches any value.
                Filter.ShowValues = showValues.ToArray();
            }

            OnCustomSymbol();
        }

        /// <summary>
        /// Clear resets the live filter at once. Every other item edits a copy in a modal dialog,
        /// so closing without OK leaves the live filter unchanged.
        /// </summary>
        private void OnFilterMenuClick(object sender, SourcedEventArgs e)
        {
            if (e.Source.Equals(_elementMnuClear))
            {
                Filter.Clear();
                OnCustomSymbol();
            }
            else
            {
                C1OlapFilter filter = Filter.CreateCopy();

                FilterCondition condition1 = filter.Condition1;
                FilterCondition condition2 = filter.Condition2;
                // Between presets an inclusive range joined with AND. Each single-operator item
                // sets the first condition and turns the second off. Any other source keeps the
                // copy's conditions as they were.
                if (e.Source.Equals(_elementMnuBetween))
                {
                    condition1.Operator = ConditionOperator.GreaterThanOrEqualTo;
                    filter.AndConditions = true;
                    condition2.Operator = ConditionOperator.LessThanOrEqualTo;
                }
                else if (e.Source.Equals(_elementMnuBeginsWith))
                {
                    condition1.Operator = ConditionOperator.BeginsWith;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuContains))
                {
                    condition1.Operator = ConditionOperator.Contains;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuDoesNotContain))
                {
                    condition1.Operator = ConditionOperator.DoesNotContain;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuDoesNotEqual))
                {
                    condition1.Operator = ConditionOperator.NotEquals;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuEndsWith))
                {
                    condition1.Operator = ConditionOperator.EndsWith;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuEquals))
                {
                    condition1.Operator = ConditionOperator.Equals;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuGreater))
                {
                    condition1.Operator = ConditionOperator.GreaterThan;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuGreaterOrEqual))
                {
                    condition1.Operator = ConditionOperator.GreaterThanOrEqualTo;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuLess))
                {
                    condition1.Operator = ConditionOperator.LessThan;
                    condition2.Operator = ConditionOperator.None;
                }
                else if (e.Source.Equals(_elementMnuLessOrEqual))
                {
                    condition1.Operator = ConditionOperator.LessThanOrEqualTo;
                    condition2.Operator = ConditionOperator.None;
                }

                // The dialog works on the copy. OnFilterEditorWindowClosing reads it back through
                // window.Content, so Content must stay the editor.
                CustomFilterEditor filterEditor = new CustomFilterEditor();
                filterEditor.Filter = filter;

                C1Window window = new C1Window();
                window.Header = _customFilter;
                window.IsResizable = false;
                window.FontFamily = this.FontFamily;
                window.FontSize = this.FontSize;
                window.Content = filterEditor;
                window.CenterOnScreen();
                window.ModalBackground = UiHelpers.NeutralBrush;
                window.Closing += OnFilterEditorWindowClosing;

                window.ShowModal();
            }
        }

        /// <summary>
        /// Runs on every close of the condition dialog; the edited copy is saved back into the
        /// live filter only when the dialog was confirmed with OK.
        /// </summary>
        private void OnFilterEditorWindowClosing(object sender, CancelEventArgs e)
        {
            C1Window window = sender as C1Window;
            // Any other result discards the copy.
            if (window.DialogResult != MessageBoxResult.OK)
                return;
            CustomFilterEditor filterEditor = window.Content as CustomFilterEditor;
            Filter.Save(filterEditor.Filter);

            // A custom condition and a value list are not kept together here. When both are set,
            // the value list is dropped and the checklist is rebuilt from the saved filter.
            if (Filter.IsCustomFilterActive && Filter.ShowValues != null)
            {
                Filter.ShowValues = null;
                OnUpdateSelectAll();
            }
            OnCustomSymbol();
        }

        /// <summary>
        /// Rebuilds the menu and the list for the current Filter; the old filter is not used.
        /// </summary>
        private void OnFilterChanged(C1OlapFilter oldFilter)
        {
            UpdateListBox();
        }

        #endregion
    }

    /// <summary>
    /// One checklist row: a fixed display key and a bindable tick that raises change notifications.
    /// </summary>
    public class FilterItem : INotifyPropertyChanged
    {
        private string _key;
        private bool _value;

        public FilterItem(string key, bool value)
        {
            _key = key;
            _value = value;
        }

        /// <summary>
        /// OnEdit compares this with each formatted field value, so it must hold that same text.
        /// </summary>
        public string Key
        {
            get
            {
                return _key;
            }
        }

        public bool Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Raises PropertyChanged on every set, even when the value is unchanged, so
                // OnSelect notifies for every row.
                _value = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
