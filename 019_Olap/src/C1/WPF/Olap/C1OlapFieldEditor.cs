/*
 * Defines chart tooltip converters, a label-value pair, and two templated controls.
 * C1OlapContentOptions keeps include flags and scale modes for grid, chart and raw data in
 * dependency properties, and mirrors the scale modes into radio buttons. C1OlapFieldEditor loads
 * one field's filter, format, subtotal, weight field, caption and styles into its template parts,
 * and writes them back when OK is clicked. In both controls, OnApplyTemplate looks up every named
 * part first. Only when all of them are found does bindEventListeners hook the buttons and call
 * updateData, so the parts are never touched before that.
 */
namespace C1.WPF.Olap
{
    public class ValueLabel
    {
        private double _value;
        private string _label;

        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public string Label
        {
            get { return _label; }
            set { _label = value; }
        }

        /// <summary>
        /// Returning Label lets item controls that fall back to ToString show the text rather than
        /// the type name; a null Label gives a null result.
        /// </summary>
        public override string ToString()
        {
            return this.Label;
        }
    }

    // convert series name and value to tooltip
    public class ToolTipConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Builds a two-line tooltip: the series label, then the point value formatted with the
        /// format string stored on the series.
        /// </summary>
        object System.Windows.Data.IValueConverter.Convert(object o, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            C1.WPF.C1Chart.DataPoint dp = o as C1.WPF.C1Chart.DataPoint;
            if (dp != null)
            {
                // The series Tag is expected to carry a format string; a Tag holding any other
                // non-null type makes this cast throw InvalidCastException.
                string fmt = (string)dp.Series.Tag;
                return string.Format("{0}\r\n{1}", dp.Series.Label, dp.Value.ToString(fmt));
            }
            // Any input that is not a DataPoint is handed back unchanged, so the binding still
            // shows something for other content.
            return o;
        }
        object System.Windows.Data.IValueConverter.ConvertBack(object o, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter is one-way; a two-way binding through it throws when it writes back.
            throw new System.NotImplementedException();
        }
    }

    // convert point name and value to tooltip
    public class PieChartToolTipConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Same as ToolTipConverter, except the first line is the point's own Name rather than the
        /// series label, since each slice of a pie needs its own name.
        /// </summary>
        object System.Windows.Data.IValueConverter.Convert(object o, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            C1.WPF.C1Chart.DataPoint dp = o as C1.WPF.C1Chart.DataPoint;
            if (dp != null)
            {
                string fmt = (string)dp.Series.Tag;
                return string.Format("{0}\r\n{1}", dp.Name, dp.Value.ToString(fmt));
            }
            return o;
        }
        object System.Windows.Data.IValueConverter.ConvertBack(object o, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    // Control that holds three include flags and three scale modes. Only the scale modes are kept
    // in step with the template's radio buttons, and only from properties to buttons once, when
    // the template is bound.
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.RootElementName, Type = typeof(System.Windows.Controls.Grid))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.IncludeGridElementName, Type = typeof(System.Windows.Controls.CheckBox))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.GridActualElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.GridSingleElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.GridWidthElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.IncludeChartElementName, Type = typeof(System.Windows.Controls.CheckBox))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.ChartSingleElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.ChartWidthElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.IncludeRawElementName, Type = typeof(System.Windows.Controls.CheckBox))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.RawActualElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.RawSingleElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    [System.Windows.TemplatePart(Name = C1OlapContentOptions.RawWidthElementName, Type = typeof(System.Windows.Controls.RadioButton))]
    public class C1OlapContentOptions : System.Windows.Controls.Control
    {
        // These constants are the part names looked up in OnApplyTemplate; the three Include names
        // are also used as the registered dependency-property names, so renaming one renames that
        // property too.
        internal const string RootElementName = "Root";
        internal const string IncludeGridElementName = "IncludeGrid";
        internal const string GridActualElementName = "GridActual";
        internal const string GridSingleElementName = "GridSingle";
        internal const string GridWidthElementName = "GridWidth";
        internal const string IncludeChartElementName = "IncludeChart";
        internal const string ChartSingleElementName = "ChartSingle";
        internal const string ChartWidthElementName = "ChartWidth";
        internal const string IncludeRawElementName = "IncludeRaw";
        internal const string RawActualElementName = "RawActual";
        internal const string RawSingleElementName = "RawSingle";
        internal const string RawWidthElementName = "RawWidth";
        // All element fields stay null until OnApplyTemplate finds the parts; handlers and
        // updateData rely on every one being non-null.
        internal System.Windows.Controls.Grid _elementRoot;
        internal System.Windows.Controls.CheckBox _elementIncludeGrid;
        internal System.Windows.Controls.RadioButton _elementGridActual;
        internal System.Windows.Controls.RadioButton _elementGridSingle;
        internal System.Windows.Controls.RadioButton _elementGridWidth;
        internal System.Windows.Controls.CheckBox _elementIncludeChart;
        internal System.Windows.Controls.RadioButton _elementChartSingle;
        internal System.Windows.Controls.RadioButton _elementChartWidth;
        internal System.Windows.Controls.CheckBox _elementIncludeRaw;
        internal System.Windows.Controls.RadioButton _elementRawActual;
        internal System.Windows.Controls.RadioButton _elementRawSingle;
        internal System.Windows.Controls.RadioButton _elementRawWidth;

        // Grid and chart are included by default, raw data is not.
        public static readonly System.Windows.DependencyProperty IncludeGridProperty = System.Windows.DependencyProperty.Register(C1OlapContentOptions.IncludeGridElementName, typeof(bool), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(true));
        public static readonly System.Windows.DependencyProperty IncludeChartProperty = System.Windows.DependencyProperty.Register(C1OlapContentOptions.IncludeChartElementName, typeof(bool), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(true));
        public static readonly System.Windows.DependencyProperty IncludeRawProperty = System.Windows.DependencyProperty.Register(C1OlapContentOptions.IncludeRawElementName, typeof(bool), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(false));
        // Default scale modes: PageWidth for the grid and raw data, SinglePage for the chart.
        public static readonly System.Windows.DependencyProperty GridScaleProperty = System.Windows.DependencyProperty.Register("GridScale", typeof(C1.WPF.FlexGrid.ScaleMode), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(C1.WPF.FlexGrid.ScaleMode.PageWidth));
        public static readonly System.Windows.DependencyProperty ChartScaleProperty = System.Windows.DependencyProperty.Register("ChartScale", typeof(C1.WPF.FlexGrid.ScaleMode), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(C1.WPF.FlexGrid.ScaleMode.SinglePage));
        public static readonly System.Windows.DependencyProperty RawScaleProperty = System.Windows.DependencyProperty.Register("RawScale", typeof(C1.WPF.FlexGrid.ScaleMode), typeof(C1OlapContentOptions), new System.Windows.PropertyMetadata(C1.WPF.FlexGrid.ScaleMode.PageWidth));

        // Points the default style key at this type so the control picks up its own theme template
        // instead of the base Control style.
        static C1OlapContentOptions()
        {
            global::System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(C1OlapContentOptions),
                new global::System.Windows.FrameworkPropertyMetadata(typeof(C1OlapContentOptions)));
        }

        // Runs only after every template part has been found. The chart has just two radio
        // buttons, so it gets two handlers, while grid and raw get three each. The closing
        // updateData pushes the current property values into the radios, so values set before the
        // template was applied show up checked.
        private void bindEventListeners()
        {
            _elementChartSingle.Click += ChartScale_Click;
            _elementChartWidth.Click += ChartScale_Click;
            _elementGridActual.Click += GridScale_Click;
            _elementGridSingle.Click += GridScale_Click;
            _elementGridWidth.Click += GridScale_Click;
            _elementRawActual.Click += RawScale_Click;
            _elementRawSingle.Click += RawScale_Click;
            _elementRawWidth.Click += RawScale_Click;
            updateData();
        }

        // Shared by all three raw radio buttons; it reads every button's state instead of the
        // sender, and because the checks run in order, the last checked button would win if more
        // than one were checked.
        private void RawScale_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // IsChecked is a nullable bool; Value throws if a button is in the indeterminate
            // state.
            if (_elementRawActual.IsChecked.Value)
            {
                this.RawScale = C1.WPF.FlexGrid.ScaleMode.ActualSize;
            }
            if (_elementRawSingle.IsChecked.Value)
            {
                this.RawScale = C1.WPF.FlexGrid.ScaleMode.SinglePage;
            }
            if (_elementRawWidth.IsChecked.Value)
            {
                this.RawScale = C1.WPF.FlexGrid.ScaleMode.PageWidth;
            }
        }

        private void GridScale_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_elementGridActual.IsChecked.Value)
            {
                this.GridScale = C1.WPF.FlexGrid.ScaleMode.ActualSize;
            }
            if (_elementGridSingle.IsChecked.Value)
            {
                this.GridScale = C1.WPF.FlexGrid.ScaleMode.SinglePage;
            }
            if (_elementGridWidth.IsChecked.Value)
            {
                this.GridScale = C1.WPF.FlexGrid.ScaleMode.PageWidth;
            }
        }

        // The chart offers only SinglePage and PageWidth, so ChartScale is never set to ActualSize
        // from the UI.
        private void ChartScale_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (_elementChartSingle.IsChecked.Value)
            {
                this.ChartScale = C1.WPF.FlexGrid.ScaleMode.SinglePage;
            }
            if (_elementChartWidth.IsChecked.Value)
            {
                this.ChartScale = C1.WPF.FlexGrid.ScaleMode.PageWidth;
            }
        }

        // Works in the opposite direction to the click handlers, checking the radio button that
        // matches each scale property.
        private void updateData()
        {
            switch (this.RawScale)
            {
                case C1.WPF.FlexGrid.ScaleMode.ActualSize:
                    _elementRawActual.IsChecked = true; break;
                case C1.WPF.FlexGrid.ScaleMode.PageWidth:
                    _elementRawWidth.IsChecked = true; break;
                case C1.WPF.FlexGrid.ScaleMode.SinglePage:
                    _elementRawSingle.IsChecked = true; break;
                default:
                    break;
            }

            switch (this.GridScale)
            {
                case C1.WPF.FlexGrid.ScaleMode.ActualSize:
                    _elementGridActual.IsChecked = true; break;
                case C1.WPF.FlexGrid.ScaleMode.PageWidth:
                    _elementGridWidth.IsChecked = true; break;
                case C1.WPF.FlexGrid.ScaleMode.SinglePage:
                    _elementGridSingle.IsChecked = true; break;
                default:
                    break;
            }

            // With no ActualSize case here, a ChartScale of ActualSize falls to default and no
            // chart radio gets checked by this method.
            switch (this.ChartScale)
            {
                case C1.WPF.FlexGrid.ScaleMode.PageWidth:
                    _elementChartWidth.IsChecked = true; break;
                case C1.WPF.FlexGrid.ScaleMode.SinglePage:
                    _elementChartSingle.IsChecked = true; break;
                default:
                    break;
            }
        }

        // No handler here reads the Include checkboxes; these properties are plain wrappers over
        // the registered dependency properties.
        public bool IncludeGrid
        {
            get { return (bool)this.GetValue(C1OlapContentOptions.IncludeGridProperty); }
            set { this.SetValue(C1OlapContentOptions.IncludeGridProperty, value); }
        }

        public bool IncludeChart
        {
            get { return (bool)this.GetValue(C1OlapContentOptions.IncludeChartProperty); }
            set { this.SetValue(C1OlapContentOptions.IncludeChartProperty, value); }
        }

        public bool IncludeRaw
        {
            get { return (bool)this.GetValue(C1OlapContentOptions.IncludeRawProperty); }
            set { this.SetValue(C1OlapContentOptions.IncludeRawProperty, value); }
        }

        // Setting a scale property after the template is bound does not move the radios, because
        // updateData runs only from bindEventListeners.
        public C1.WPF.FlexGrid.ScaleMode GridScale
        {
            get { return (C1.WPF.FlexGrid.ScaleMode)this.GetValue(C1OlapContentOptions.GridScaleProperty); }
            set { this.SetValue(C1OlapContentOptions.GridScaleProperty, value); }
        }

        public C1.WPF.FlexGrid.ScaleMode ChartScale
        {
            get { return (C1.WPF.FlexGrid.ScaleMode)this.GetValue(C1OlapContentOptions.ChartScaleProperty); }
            set { this.SetValue(C1OlapContentOptions.ChartScaleProperty, value); }
        }

        public C1.WPF.FlexGrid.ScaleMode RawScale
        {
            get { return (C1.WPF.FlexGrid.ScaleMode)this.GetValue(C1OlapContentOptions.RawScaleProperty); }
            set { this.SetValue(C1OlapContentOptions.RawScaleProperty, value); }
        }

        // Collects every required part first, so one error string lists all missing or mistyped
        // parts at once instead of stopping at the first.
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();

            this._elementRoot = this.getTemplatePartField<System.Windows.Controls.Grid>(C1OlapContentOptions.RootElementName, true, ref errors);
            this._elementIncludeGrid = this.getTemplatePartField<System.Windows.Controls.CheckBox>(C1OlapContentOptions.IncludeGridElementName, true, ref errors);
            this._elementGridActual = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.GridActualElementName, true, ref errors);
            this._elementGridSingle = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.GridSingleElementName, true, ref errors);
            this._elementGridWidth = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.GridWidthElementName, true, ref errors);
            this._elementIncludeChart = this.getTemplatePartField<System.Windows.Controls.CheckBox>(C1OlapContentOptions.IncludeChartElementName, true, ref errors);
            this._elementChartSingle = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.ChartSingleElementName, true, ref errors);
            this._elementChartWidth = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.ChartWidthElementName, true, ref errors);
            this._elementIncludeRaw = this.getTemplatePartField<System.Windows.Controls.CheckBox>(C1OlapContentOptions.IncludeRawElementName, true, ref errors);
            this._elementRawActual = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.RawActualElementName, true, ref errors);
            this._elementRawSingle = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.RawSingleElementName, true, ref errors);
            this._elementRawWidth = this.getTemplatePartField<System.Windows.Controls.RadioButton>(C1OlapContentOptions.RawWidthElementName, true, ref errors);

            // ValidatePart is given errors by reference, and a non-empty string after all lookups
            // is treated as failure.
            if (!string.IsNullOrEmpty(errors))
            {
                // With no template at all there is nothing to report, so the method returns
                // without binding handlers.
                if (this.Template == null)
                {
                    return;
                }
                // In the designer a broken template is tolerated silently, but no handlers are
                // bound. At run time it throws, listing the problems in the message.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture
                        , "Template cannot be applied to {0}.\nDetails: {1}"
                        , "C1OlapContentOptions"
                        , errors));
                }
            }
            else
            {
                this.bindEventListeners();
            }
        }

        // GetTemplateChild finds the named element; the "as" cast returns null when the element is
        // missing or of the wrong type, which ValidatePart has already recorded in errors.
        private TField getTemplatePartField<TField>(string fieldName, bool isRequired, ref string errors) where TField : class
        {
            System.Windows.DependencyObject templatePart = this.GetTemplateChild(fieldName);
            PartValidator.ValidatePart(typeof(TField), "template part", fieldName, templatePart, isRequired, ref errors);
            return templatePart as TField;
        }
    }

    // Dialog content that edits one C1OlapField. Edits are made on copies shown in the template
    // parts, and reach the field only in the OK handler. That handler then closes the hosting
    // C1Window.
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.RootElementName, Type = typeof(System.Windows.Controls.Grid))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.FilterEditorElementName, Type = typeof(C1OlapFilterEditor))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.FormatEditorElementName, Type = typeof(C1FormatEditor))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.CmbWeightElementName, Type = typeof(System.Windows.Controls.ComboBox))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.TabElementName, Type = typeof(System.Windows.Controls.TabControl))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.TabFormatElementName, Type = typeof(System.Windows.Controls.TabItem))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.TabFilterElementName, Type = typeof(System.Windows.Controls.TabItem))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.ListSubtotalElementName, Type = typeof(System.Windows.Controls.ListBox))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.BtnOkElementName, Type = typeof(System.Windows.Controls.Button))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.BtnCancelElementName, Type = typeof(System.Windows.Controls.Button))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.DisplayStyleEditorElementName, Type = typeof(C1FieldStyleEditor))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.HighStyleEditorElementName, Type = typeof(C1ConditionalFieldStyleEditor))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.LowStyleEditorElementName, Type = typeof(C1ConditionalFieldStyleEditor))]
    [System.Windows.TemplatePart(Name = C1OlapFieldEditor.CaptionBoxElementName, Type = typeof(System.Windows.Controls.TextBox))]
    public class C1OlapFieldEditor : System.Windows.Controls.Control
    {
        internal const string RootElementName = "Root";
        internal const string FilterEditorElementName = "FilterEditor";
        internal const string FormatEditorElementName = "FormatEditor";
        internal const string CmbWeightElementName = "CmbWeight";
        internal const string TabElementName = "Tab";
        internal const string TabFormatElementName = "TabFormat";
        internal const string TabFilterElementName = "TabFilter";
        internal const string ListSubtotalElementName = "ListSubtotal";
        internal const string BtnOkElementName = "BtnOk";
        internal const string BtnCancelElementName = "BtnCancel";
        internal const string DisplayStyleEditorElementName = "DisplayStyleEditor";
        internal const string HighStyleEditorElementName = "HighStyleEditor";
        internal const string LowStyleEditorElementName = "LowStyleEditor";
        internal const string CaptionBoxElementName = "CaptionBox";
        internal System.Windows.Controls.Grid _elementRoot;
        internal C1OlapFilterEditor _elementFilterEditor;
        internal C1FormatEditor _elementFormatEditor;
        internal System.Windows.Controls.ComboBox _elementCmbWeight;
        internal System.Windows.Controls.TabControl _elementTab;
        internal System.Windows.Controls.TabItem _elementTabFormat;
        internal System.Windows.Controls.TabItem _elementTabFilter;
        internal System.Windows.Controls.ListBox _elementListSubtotal;
        internal System.Windows.Controls.Button _elementBtnOk;
        internal System.Windows.Controls.Button _elementBtnCancel;
        internal C1FieldStyleEditor _elementDisplayStyleEditor;
        internal C1ConditionalFieldStyleEditor _elementHighStyleEditor;
        internal C1ConditionalFieldStyleEditor _elementLowStyleEditor;
        internal System.Windows.Controls.TextBox _elementCaptionBox;

        static C1OlapFieldEditor()
        {
            global::System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(C1OlapFieldEditor),
                new global::System.Windows.FrameworkPropertyMetadata(typeof(C1OlapFieldEditor)));
        }

        // This constructor leaves _field null; updateData dereferences _field, so the template
        // should only be applied to an editor built with the field constructor.
        public C1OlapFieldEditor()
        {
        }

        private C1.Olap.C1OlapField _field;
        // Maps each subtotal label shown in the list to its Subtotal value; updateData fills it,
        // and the OK handler reads the selected label back through it.
        private System.Collections.Generic.Dictionary<string, C1.Olap.Subtotal> _subtotalFuncs = new System.Collections.Generic.Dictionary<string, C1.Olap.Subtotal>();
        // _funcs holds the pipe-separated subtotal labels indexed by Subtotal value, and _none is
        // the label of the "no weight" combo entry; both are loaded in bindEventListeners.
        private string _funcs, _none;

        // At construction the template parts are still null, so this updateData call does nothing;
        // the real load happens when bindEventListeners runs after the template is applied.
        public C1OlapFieldEditor(C1.Olap.C1OlapField field)
            : this()
        {
            _field = field;
            updateData();
        }

        // The resource strings must be loaded before updateData, which splits _funcs. Setting
        // SelectedValuePath to Key makes SelectedValue the field name used by the OK handler,
        // while DisplayMemberPath shows the caption.
        private void bindEventListeners()
        {
            _funcs = global::C1.WPF.Olap.Resources.Resources.SubtotalFuncs;
            _none = global::C1.WPF.Olap.Resources.Resources.None;
            _elementBtnOk.Click += new System.Windows.RoutedEventHandler(this.c1OlapEditor_btnOk);
            _elementBtnCancel.Click += new System.Windows.RoutedEventHandler(this.c1OlapEditor_btnCancel);
            _elementCmbWeight.SelectedValuePath = "Key";
            _elementCmbWeight.DisplayMemberPath = "Value";

            updateData();
        }

        // The null check on one part is the guard: before the template is applied all parts are
        // null and the method is skipped.
        private void updateData()
        {
            if (_elementFilterEditor != null)
            {
                // A clone is edited so that cancelling leaves the field's filter untouched; OK
                // copies the clone back.
                _elementFilterEditor.Filter = _field.Filter.Clone();
                System.TypeCode tc = UiHelpers.GetUnderlyingTypeCode(_field.Type);
                // The format tab is kept for numbers and dates. Types whose base type is Enum are
                // removed even if the numeric check accepts them, since a number format does not
                // fit them.
                if (NumericTypes.IsNumber(_field.Type) || tc == System.TypeCode.DateTime)
                {
                    if (_field.Type.BaseType != typeof(System.Enum))
                    {
                        _elementFormatEditor.TypeCode = tc;
                        _elementFormatEditor.Format = _field.Format;
                    }
                    else
                    {
                        _elementTab.Items.Remove(_elementTabFormat);
                    }
                }
                else // not number, no format
                {
                    _elementTab.Items.Remove(_elementTabFormat);
                }

                // Label i of the split string belongs to the Subtotal whose integer value is i;
                // for example, a Subtotal with value 2 takes the third segment, trimmed of spaces.
                string[] funcs = _funcs.Split('|');
                if (NumericTypes.IsNumber(_field.Type) && _field.Type.BaseType != typeof(System.Enum)) // number, function list
                {
                    foreach (C1.Olap.Subtotal item in UiHelpers.GetStaticFieldValues(typeof(C1.Olap.Subtotal)))
                    {
                        string func = funcs[(int)item].Trim();
                        // The indexer assignment overwrites an entry with the same label instead
                        // of throwing, so repeated labels collapse to one.
                        _subtotalFuncs[func] = item;
                    }
                }
                else // not number, simple count
                {
                    // Non-numeric and enum fields can only be counted, so only the Count label is
                    // offered.
                    C1.Olap.Subtotal item = C1.Olap.Subtotal.Count;
                    string func = funcs[(int)item].Trim();
                    _subtotalFuncs[func] = item;
                }

                // For an OLAP-backed engine the subtotal list is shown but disabled, and the OK
                // handler skips writing Subtotal under the same condition.
                if (_field != null && _field.OlapEngine != null && _field.OlapEngine.IsOLAP)
                {
                     _elementListSubtotal.IsEnabled = false;
                }

                _elementListSubtotal.Items.Clear();
                foreach (string key in _subtotalFuncs.Keys)
                {
                    _elementListSubtotal.Items.Add(key);
                    // The list entry whose Subtotal matches the field's current one is selected;
                    // if none matches, the list is left with no selection.
                    if (_subtotalFuncs[key] == _field.Subtotal)
                    {
                        _elementListSubtotal.SelectedItem = key;
                    }
                }

                _elementCmbWeight.Items.Clear();
                // The "none" entry uses the same label as key and text and is selected first, so a
                // field without a weight field keeps it selected.
                _elementCmbWeight.Items.Add(new System.Collections.Generic.KeyValuePair<string, string>(_none, _none));
                _elementCmbWeight.SelectedIndex = 0;
                foreach (C1.Olap.C1OlapField f in _field.OlapEngine.Fields)
                {
                    // Only other numeric fields can serve as weight; the field itself is left out.
                    // When one of them is the current WeightField, its new index becomes the
                    // selection.
                    if (f != _field && NumericTypes.IsNumber(f.Type))
                    {
                        _elementCmbWeight.Items.Add(new System.Collections.Generic.KeyValuePair<string, string>(f.Name, f.Caption));
                        if (_field.WeightField == f)
                        {
                            _elementCmbWeight.SelectedIndex = _elementCmbWeight.Items.Count - 1;
                        }
                    }
                }

                // GetCaption is shown rather than Caption, so the box holds the displayed text
                // even when no custom caption is set.
                _elementCaptionBox.Text = _field.GetCaption();

                // GetValues loads each style into its editor; the OK handler writes the edits back
                // with ApplyValues in the same pairing.
                _elementDisplayStyleEditor.GetValues(_field.Style);
                _elementHighStyleEditor.GetValues(_field.StyleHigh);
                _elementLowStyleEditor.GetValues(_field.StyleLow);
            }
        }

        // The window is closed first; the writes that follow still use this control's parts, which
        // stay readable after closing.
        private void c1OlapEditor_btnOk(object sender, System.Windows.RoutedEventArgs e)
        { 
            UiHelpers.FindAncestor<C1Window>(sender as System.Windows.FrameworkElement).Close();
            C1.Olap.C1OlapEngine engine = _field.OlapEngine;
            // All changes below are grouped between BeginUpdate and EndUpdate on the engine.
            engine.BeginUpdate();

            // Copies the edited clone back into the field's own filter rather than replacing the
            // filter object.
            _field.Filter.Copy(_elementFilterEditor.Filter);
            _field.Format = _elementFormatEditor.Format;
            C1.Olap.Subtotal func;
            if (!(_field != null && _field.OlapEngine != null && _field.OlapEngine.IsOLAP))
            {
                // The selected label is turned back into a Subtotal through the dictionary; an
                // unknown label leaves Subtotal unchanged.
                if (_subtotalFuncs.TryGetValue(_elementListSubtotal.SelectedItem.ToString(), out func))
                {
                    _field.Subtotal = func;
                }
            }
            // SelectedValue is a field name through the Key path. When IndexOf finds no field of
            // that name, as for the "none" entry, the weight field is cleared.
            int index = engine.Fields.IndexOf(_elementCmbWeight.SelectedValue.ToString());
            _field.WeightField = index > -1 ? engine.Fields[index] : null;

            string caption = _elementCaptionBox.Text;
            // An empty box or the field's own name clears the custom caption: with Name "Sales",
            // typing "Sales" stores null, while "Revenue" stores "Revenue".
            _field.Caption = !string.IsNullOrEmpty(caption) && caption != _field.Name ? caption : null;

            _elementDisplayStyleEditor.ApplyValues(_field.Style);
            _elementHighStyleEditor.ApplyValues(_field.StyleHigh);
            _elementLowStyleEditor.ApplyValues(_field.StyleLow);

            engine.EndUpdate();
        }

        // Cancel only closes the window. Nothing is copied back, so the cloned filter and all
        // other edits are dropped.
        private void c1OlapEditor_btnCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            UiHelpers.FindAncestor<C1Window>(sender as System.Windows.FrameworkElement).Close();
        }

        // Follows the same pattern as C1OlapContentOptions: look up all parts, then either return,
        // stay silent in the designer, throw, or bind handlers and load the field.
        public override void OnApplyTemplate()
        {
            string errors = string.Empty;

            base.OnApplyTemplate();

            this._elementRoot = this.getTemplatePartField<System.Windows.Controls.Grid>(C1OlapFieldEditor.RootElementName, true, ref errors);
            this._elementFilterEditor = this.getTemplatePartField<C1OlapFilterEditor>(C1OlapFieldEditor.FilterEditorElementName, true, ref errors);
            this._elementFormatEditor = this.getTemplatePartField<C1FormatEditor>(C1OlapFieldEditor.FormatEditorElementName, true, ref errors);
            this._elementCmbWeight = this.getTemplatePartField<System.Windows.Controls.ComboBox>(C1OlapFieldEditor.CmbWeightElementName, true, ref errors);
            this._elementTab = this.getTemplatePartField<System.Windows.Controls.TabControl>(C1OlapFieldEditor.TabElementName, true, ref errors);
            this._elementTabFormat = this.getTemplatePartField<System.Windows.Controls.TabItem>(C1OlapFieldEditor.TabFormatElementName, true, ref errors);
            this._elementTabFilter = this.getTemplatePartField<System.Windows.Controls.TabItem>(C1OlapFieldEditor.TabFilterElementName, true, ref errors);
            this._elementListSubtotal = this.getTemplatePartField<System.Windows.Controls.ListBox>(C1OlapFieldEditor.ListSubtotalElementName, true, ref errors);
            this._elementBtnOk = this.getTemplatePartField<System.Windows.Controls.Button>(C1OlapFieldEditor.BtnOkElementName, true, ref errors);
            this._elementBtnCancel = this.getTemplatePartField<System.Windows.Controls.Button>(C1OlapFieldEditor.BtnCancelElementName, true, ref errors);
            this._elementDisplayStyleEditor = this.getTemplatePartField<C1FieldStyleEditor>(C1OlapFieldEditor.DisplayStyleEditorElementName, true, ref errors);
            this._elementHighStyleEditor = this.getTemplatePartField<C1ConditionalFieldStyleEditor>(C1OlapFieldEditor.HighStyleEditorElementName, true, ref errors);
            this._elementLowStyleEditor = this.getTemplatePartField<C1ConditionalFieldStyleEditor>(C1OlapFieldEditor.LowStyleEditorElementName, true, ref errors);
            this._elementCaptionBox = this.getTemplatePartField<System.Windows.Controls.TextBox>(C1OlapFieldEditor.CaptionBoxElementName, true, ref errors);

            if (!string.IsNullOrEmpty(errors))
            {
                if (this.Template == null)
                {
                    return;
                }
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new System.InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture
                        , "Template cannot be applied to {0}.\nDetails: {1}"
                        , "C1OlapFieldEditor"
                        , errors));
                }
            }
            else
            {
                this.bindEventListeners();
            }
        }

        // Returns null when the named part is missing or of the wrong type; ValidatePart has
        // already added the reason to errors.
        private TField getTemplatePartField<TField>(string fieldName, bool isRequired, ref string errors) where TField : class
        {
            System.Windows.DependencyObject templatePart = this.GetTemplateChild(fieldName);
            PartValidator.ValidatePart(typeof(TField), "template part", fieldName, templatePart, isRequired, ref errors);
            return templatePart as TField;
        }
    }
}
