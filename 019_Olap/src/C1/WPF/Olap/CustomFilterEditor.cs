namespace C1.WPF.Olap
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using C1.Olap;

    /// <summary>
    /// Represents the control that allows you to edit filter conditions.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = BtnAndElementName, Type = typeof(RadioButton))]
    [TemplatePart(Name = BtnOrElementName, Type = typeof(RadioButton))]
    [TemplatePart(Name = CmbOption1ElementName, Type = typeof(ComboBox))]
    [TemplatePart(Name = CmbOption2ElementName, Type = typeof(ComboBox))]
    [TemplatePart(Name = TxtParam1ElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = TxtParam2ElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = BtnOkElementName, Type = typeof(Button))]
    [TemplatePart(Name = BtnCancelElementName, Type = typeof(Button))]
    public class CustomFilterEditor : Control
    {
        //---------------------------------------------------------------
        #region ** fields

        // strings with condition options
        string _strOptions;
        /// <summary>
        /// Background captured from the first parameter box before any validation runs, so a
        /// successful conversion can put back the template's own brush after an error brush was
        /// shown.
        /// </summary>
        Brush _tbBrush;

        #endregion

        //---------------------------------------------------------------
        #region ** initialization

        static CustomFilterEditor()
        {
            // register dependency properties
            FilterProperty = DependencyProperty.Register("Filter", typeof(C1OlapFilter), typeof(CustomFilterEditor), 
                new PropertyMetadata(OnFilterChanged)); 
            // Points the default style key at this type so the theme's default template, which
            // must supply every named part, is picked up.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomFilterEditor), new FrameworkPropertyMetadata(typeof(CustomFilterEditor)));
        }

        /// <summary>
        /// Runs only after OnApplyTemplate has found all template parts, so every _element field is
        /// non-null here.
        /// </summary>
        void Initialize()
        {
            // get localized option names
            _strOptions = C1.WPF.Olap.Resources.Resources.Conditions;

            // remember parameter background
            _tbBrush = _elementTxtParam1.Background;

            // attach ok/cancel buttons
            _elementBtnOk.Click += (s,e) =>
            {
                // Assumes the editor is hosted inside a C1Window; with no such ancestor, parent is
                // null and setting DialogResult throws.
                C1Window parent = UiHelpers.FindAncestor<C1Window>(this);
                parent.DialogResult = MessageBoxResult.OK;
            };
            _elementBtnCancel.Click += (s, e) =>
            {
                C1Window parent = UiHelpers.FindAncestor<C1Window>(this);
                parent.DialogResult = MessageBoxResult.Cancel;
            };

            // attach condition subjects
            _elementCmbOption1.SelectionChanged += _elementCmb_SelectionChanged;
            // InitFilter attaches these same handlers again when a filter is present, so each
            // event can fire its handler twice; the handlers only assign values, so repeats give
            // the same result.
            _elementCmbOption2.SelectionChanged += _elementCmb_SelectionChanged;

            // attach parameter subjects
            _elementTxtParam1.LostFocus += _elementTxtParam_LostFocus;
            _elementTxtParam2.LostFocus += _elementTxtParam_LostFocus;

            // attach radio buttons
            _elementBtnAnd.Click += _elementBtn_Click;
            _elementBtnOr.Click += _elementBtn_Click;

            // init filter
            InitFilter();
        }
       
        #endregion

        //---------------------------------------------------------------
        #region ** object model

        /// <summary>
        /// Gets or sets the <see cref="C1OlapFilter"/> to be edited.
        /// </summary>
        public C1OlapFilter Filter
        {
            get { return (C1OlapFilter)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        #endregion

        //---------------------------------------------------------------
        #region ** implementation
        
        void InitFilter()
        {
            // _elementBtnAnd doubles as a "template applied" check: a Filter set before
            // OnApplyTemplate does nothing here and is picked up when Initialize calls this
            // method.
            if (_elementBtnAnd != null && Filter != null)
            {
                // init radio buttons
                _elementBtnAnd.IsChecked = Filter.AndConditions;
                // Both radio buttons are set explicitly so exactly one reflects
                // Filter.AndConditions.
                _elementBtnOr.IsChecked = !Filter.AndConditions;
                
                // init combo boxes
                InitCombo(Filter.Condition1, _elementCmbOption1, _elementTxtParam1);
                // Filling the combos raises SelectionChanged, which writes the selected operator
                // straight back into the same condition, leaving the filter unchanged.
                InitCombo(Filter.Condition2, _elementCmbOption2, _elementTxtParam2);

                // attach combo
                _elementCmbOption1.SelectionChanged += _elementCmb_SelectionChanged;
                _elementCmbOption2.SelectionChanged += _elementCmb_SelectionChanged;
                _elementTxtParam1.LostFocus += _elementTxtParam_LostFocus;
                _elementTxtParam2.LostFocus += _elementTxtParam_LostFocus;
            }
        }
        void InitCombo(FilterCondition fc, ComboBox cb, TextBox tbx)
        {
            // initialize combos
            cb.Items.Clear();
            // The localized Conditions string is a '|' separated list indexed by the numeric
            // ConditionOperator value, so its order and count must match the enum; a shorter list
            // throws IndexOutOfRangeException at opts[(int)op].
            string[] opts = _strOptions.Split('|');
            foreach (ConditionOperator op in UiHelpers.GetStaticFieldValues(typeof(ConditionOperator)))
            {
                string opName = opts[(int)op].Trim();
                cb.Items.Add(opName);
                if (op == fc.Operator)
                {
                    // Selects the entry just added, so the combo index equals the operator's
                    // position in enumeration order.
                    cb.SelectedIndex = cb.Items.Count - 1;
                }
            }

            // initialize parameter textbox
            tbx.Text = fc.Parameter == null
                ? string.Empty
                : fc.Parameter.ToString();
        }

        /// <summary>
        /// Handles the SelectionChanged event of the _elementCmb object.
        /// </summary>        
        void _elementCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsEnabled && _elementBtnAnd != null && Filter != null)
            {
                ComboBox cb = sender as ComboBox;
                if (cb.SelectedIndex < 0)
                {
                    return;
                }
                // Casting the index back to the enum assumes the items were added in enum value
                // order starting at 0, with no gaps, as InitCombo produces.
                ConditionOperator op = (ConditionOperator)cb.SelectedIndex;
                if (cb == _elementCmbOption1)
                {
                    Filter.Condition1.Operator = op;
                    // A parameter is meaningless with no operator, so its box is disabled while
                    // None is selected.
                    _elementTxtParam1.IsEnabled = op != ConditionOperator.None;
                }
                else if (cb == _elementCmbOption2)
                {
                    Filter.Condition2.Operator = op;
                    _elementTxtParam2.IsEnabled = op != ConditionOperator.None;
                }
            }
        }

        /// <summary>
        /// Validates on focus loss: the text is converted to the field's underlying type using the
        /// current culture, and an empty box clears the parameter to null rather than failing.
        /// </summary>
        void _elementTxtParam_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbx = sender as TextBox;
            try
            {
                // convert parameter value to field data type
                var convertedType = UiHelpers.GetUnderlyingTypeCode(Filter.Field.Type);
                // For example, with an Int32 field, "12" becomes the integer 12, while "abc"
                // throws FormatException and lands in the catch block.
                object value = tbx.Text.Length > 0
                    ? Convert.ChangeType(tbx.Text, convertedType, CultureInfo.CurrentCulture)
                    : null;
                
                if (tbx == _elementTxtParam1)
                {
                    Filter.Condition1.Parameter = value;
                }
                else if (tbx == _elementTxtParam2)
                {
                    Filter.Condition2.Parameter = value;
                }

                // all good
                ToolTipService.SetToolTip(tbx, string.Empty);
                // Restores the original brush captured in Initialize and clears any earlier error
                // tooltip.
                tbx.Background = _tbBrush;
            }
            catch(Exception ex)
            {
                // invalid parameter value 
                ToolTipService.SetToolTip(tbx, ex.Message);
                // Keeps focus in the box so the user must correct an invalid value; the filter
                // keeps its previous parameter.
                tbx.Focus();
                tbx.Background = UiHelpers.ErrorBrush;
            }
        }

        /// <summary>
        /// Shared by both radio buttons; reading the And button alone is enough because the pair is
        /// mutually exclusive.
        /// </summary>
        void _elementBtn_Click(object sender, RoutedEventArgs e)
        {
            Filter.AndConditions = _elementBtnAnd.IsChecked.Value;
        }

        /// <summary>
        /// Handles the Filter changed event.
        /// </summary>
        /// <param name="oldFilter"></param>
        void UpdateFilterChanged(C1OlapFilter oldFilter)
        {
            InitFilter();
        }
        #endregion

        //---------------------------------------------------------------
        #region ** property change handlers

        /// <summary>
        /// Identifies the Filter dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty;

        /// <summary>
        /// Any filter change, including to null, reinitializes the editor UI; the old filter is
        /// passed on but not used.
        /// </summary>
        static void OnFilterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CustomFilterEditor control = d as CustomFilterEditor;
            C1OlapFilter oldValue = (C1OlapFilter)e.OldValue;

            control.UpdateFilterChanged(oldValue);
        }

        #endregion

        /// <summary>
        /// Represents the Grid control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.Grid _elementRoot;
        
        /// <summary>
        /// The name that is used for the Root element only in the control's default 
        /// template.
        /// </summary>
        internal const string RootElementName = "Root";
        
        /// <summary>
        /// Represents the RadioButton control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.RadioButton _elementBtnAnd;
        
        /// <summary>
        /// The name that is used for the BtnAnd element only in the control's default 
        /// template.
        /// </summary>
        internal const string BtnAndElementName = "BtnAnd";
        
        /// <summary>
        /// Represents the RadioButton control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.RadioButton _elementBtnOr;
        
        /// <summary>
        /// The name that is used for the BtnOr element only in the control's default 
        /// template.
        /// </summary>
        internal const string BtnOrElementName = "BtnOr";
        
        /// <summary>
        /// Represents the ComboBox control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.ComboBox _elementCmbOption1;
        
        /// <summary>
        /// The name that is used for the CmbOption1 element only in the control's default 
        /// template.
        /// </summary>
        internal const string CmbOption1ElementName = "CmbOption1";
        
        /// <summary>
        /// Represents the ComboBox control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.ComboBox _elementCmbOption2;
        
        /// <summary>
        /// The name that is used for the CmbOption2 element only in the control's default 
        /// template.
        /// </summary>
        internal const string CmbOption2ElementName = "CmbOption2";
        
        /// <summary>
        /// Represents the TextBox control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.TextBox _elementTxtParam1;
        
        /// <summary>
        /// The name that is used for the TxtParam1 element only in the control's default 
        /// template.
        /// </summary>
        internal const string TxtParam1ElementName = "TxtParam1";
        
        /// <summary>
        /// Represents the TextBox control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.TextBox _elementTxtParam2;
        
        /// <summary>
        /// The name that is used for the TxtParam2 element only in the control's default 
        /// template.
        /// </summary>
        internal const string TxtParam2ElementName = "TxtParam2";
        
        /// <summary>
        /// Represents the Button control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.Button _elementBtnOk;
        
        /// <summary>
        /// The name that is used for the BtnOk element only in the control's default 
        /// template.
        /// </summary>
        internal const string BtnOkElementName = "BtnOk";
        
        /// <summary>
        /// Represents the Button control in the visual tree of a CustomFilterEditor instance's
        /// default ControlTemplate.
        /// </summary>
        internal global::System.Windows.Controls.Button _elementBtnCancel;
        
        /// <summary>
        /// The name that is used for the BtnCancel element only in the control's default 
        /// template.
        /// </summary>
        internal const string BtnCancelElementName = "BtnCancel";

        /// <summary>
        /// Responds when the ApplyTemplate method is called to build the control's visual tree.
        /// </summary>
        /// <remarks>
        /// <para>For more information about the ApplyTemplate method and the visual tree of a control,
        /// see the <see cref="T:System.Windows.Controls.Control"/> class reference page. For
        /// more information about <see cref="T:System.Windows.Controls.ControlTemplate">control
        /// templates</see>, see the <see cref="T:System.Windows.Controls.Control"/> class reference
        /// page and the <see cref="T:System.Windows.Controls.ControlTemplate"/> class reference page.</para>
        /// </remarks>
        public override void OnApplyTemplate()
        {
            // GetTemplateChild appends a message for each missing or mistyped part to
            // templateError, so one check below covers every part.
            string templateError = string.Empty;
            base.OnApplyTemplate();
            this._elementRoot = this.GetTemplateChild<global::System.Windows.Controls.Grid>(RootElementName, true, ref templateError);
            this._elementBtnAnd = this.GetTemplateChild<global::System.Windows.Controls.RadioButton>(BtnAndElementName, true, ref templateError);
            this._elementBtnOr = this.GetTemplateChild<global::System.Windows.Controls.RadioButton>(BtnOrElementName, true, ref templateError);
            this._elementCmbOption1 = this.GetTemplateChild<global::System.Windows.Controls.ComboBox>(CmbOption1ElementName, true, ref templateError);
            this._elementCmbOption2 = this.GetTemplateChild<global::System.Windows.Controls.ComboBox>(CmbOption2ElementName, true, ref templateError);
            this._elementTxtParam1 = this.GetTemplateChild<global::System.Windows.Controls.TextBox>(TxtParam1ElementName, true, ref templateError);
            this._elementTxtParam2 = this.GetTemplateChild<global::System.Windows.Controls.TextBox>(TxtParam2ElementName, true, ref templateError);
            this._elementBtnOk = this.GetTemplateChild<global::System.Windows.Controls.Button>(BtnOkElementName, true, ref templateError);
            this._elementBtnCancel = this.GetTemplateChild<global::System.Windows.Controls.Button>(BtnCancelElementName, true, ref templateError);
            if (!string.IsNullOrEmpty(templateError))
            {
                // With no template at all, initialization stops quietly instead of throwing.
                if ((null == this.Template))
                {
                    // default template is not available, stopping initialization
                    return;
                }
                // Missing parts are tolerated in the designer but throw at run time.
                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new global::System.InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to CustomFilterEditor.\nDetails: {0}", templateError));
                }
            }
            else
            {
                // Handlers are attached only when every part was found.
                Initialize();
            }
        }

        private T GetTemplateChild<T>(string childName, bool required, ref string error) where T : class
        {
            DependencyObject child = this.GetTemplateChild(childName);
            PartValidator.ValidatePart(typeof(T), "template part", childName, child, required, ref error);
            return child as T;
        }
    }
}
