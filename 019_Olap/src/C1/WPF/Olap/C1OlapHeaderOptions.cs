using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace C1.WPF.Olap
{
    /// <summary>
    /// C1 OLAP C1OlapHeaderOptions
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = HeaderLeftElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = HeaderCenterElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = HeaderRightElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = FooterLeftElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = FooterCenterElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = FooterRightElementName, Type = typeof(TextBox))]
    [TemplatePart(Name = HeaderSeparatorElementName, Type = typeof(CheckBox))]
    [TemplatePart(Name = FooterSeparatorElementName, Type = typeof(CheckBox))]
    [TemplatePart(Name = PresetsMenuElementName, Type = typeof(C1Menu))]
    [TemplatePart(Name = PageNumberElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = PageCountElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = CurrentDateElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = CurrentTimeElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = TitleElementName, Type = typeof(C1MenuItem))]
    public class C1OlapHeaderOptions : Control
    {
        /// <summary>
        /// Last header or footer box that received focus. Placeholder menu clicks append to this
        /// box. It stays set after focus moves elsewhere. It is null until one of the six boxes is
        /// focused, and until then menu clicks do nothing.
        /// </summary>
        TextBox _focusedTextBox = null;

        internal Grid _elementRoot;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string RootElementName = "Root";
        /// <summary>
        /// The HeaderLeft constant is also the registered name of the HeaderLeft dependency
        /// property. The same holds for the other five text parts, so renaming one of these
        /// constants also renames a public property.
        /// </summary>
        internal TextBox _elementHeaderLeft;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string HeaderLeftElementName = "HeaderLeft";
        internal TextBox _elementHeaderCenter;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string HeaderCenterElementName = "HeaderCenter";
        internal TextBox _elementHeaderRight;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string HeaderRightElementName = "HeaderRight";
        internal TextBox _elementFooterLeft;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string FooterLeftElementName = "FooterLeft";
        internal TextBox _elementFooterCenter;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string FooterCenterElementName = "FooterCenter";
        internal TextBox _elementFooterRight;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string FooterRightElementName = "FooterRight";
        internal CheckBox _elementHeaderSeparator;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string HeaderSeparatorElementName = "HeaderSeparator";
        internal CheckBox _elementFooterSeparator;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string FooterSeparatorElementName = "FooterSeparator";
        /// <summary>
        /// Menu items are matched by reference against the five item parts below. They must be the
        /// same objects the presets menu reports as the source of its item clicks.
        /// </summary>
        internal C1Menu _elementPresetsMenu;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string PresetsMenuElementName = "PresetsMenu";
        internal C1MenuItem _elementPageNumber;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string PageNumberElementName = "PageNumber";
        internal C1MenuItem _elementPageCount;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string PageCountElementName = "PageCount";
        internal C1MenuItem _elementCurrentDate;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string CurrentDateElementName = "CurrentDate";
        internal C1MenuItem _elementCurrentTime;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string CurrentTimeElementName = "CurrentTime";
        internal C1MenuItem _elementTitle;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string TitleElementName = "Title";

        /// <summary>
        /// Identifies the HeaderLeft dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderLeftProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.HeaderLeftElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the HeaderCenter dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderCenterProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.HeaderCenterElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the HeaderRight dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderRightProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.HeaderRightElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the FooterLeft dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterLeftProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.FooterLeftElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the FooterCenter dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterCenterProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.FooterCenterElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the FooterRight dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterRightProperty = DependencyProperty.Register(
            C1OlapHeaderOptions.FooterRightElementName,
            typeof(string),
            typeof(C1OlapHeaderOptions),
            null);

        /// <summary>
        /// Identifies the HeaderSeparator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowHeaderSeparatorProperty = DependencyProperty.Register(
            "ShowHeaderSeparator",
            typeof(bool),
            typeof(C1OlapHeaderOptions),
            new PropertyMetadata(true)
            );

        /// <summary>
        /// Identifies the FooterSeparator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowFooterSeparatorProperty = DependencyProperty.Register(
            "ShowFooterSeparator",
            typeof(bool),
            typeof(C1OlapHeaderOptions),
            new PropertyMetadata(true)
            );

        /// <summary>
        /// Points the default style key at this type so the theme style for C1OlapHeaderOptions
        /// supplies the template with the named parts. Without it the base Control style is used.
        /// </summary>
        static C1OlapHeaderOptions()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapHeaderOptions), new FrameworkPropertyMetadata(typeof(C1OlapHeaderOptions)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OlapHeaderOptions"/> class.
        /// </summary>
        public C1OlapHeaderOptions()
        {
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Every lookup shares this string by reference. It is checked only after all fifteen
            // parts have been looked up.
            var errorInfo = "";
            base.OnApplyTemplate();
            _elementRoot = this.GetTemplateChild<Grid>(RootElementName, true, ref errorInfo);
            _elementHeaderLeft = this.GetTemplateChild<TextBox>(HeaderLeftElementName, true, ref errorInfo);
            _elementHeaderCenter = this.GetTemplateChild<TextBox>(HeaderCenterElementName, true, ref errorInfo);
            _elementHeaderRight = this.GetTemplateChild<TextBox>(HeaderRightElementName, true, ref errorInfo);
            _elementFooterLeft = this.GetTemplateChild<TextBox>(FooterLeftElementName, true, ref errorInfo);
            _elementFooterCenter = this.GetTemplateChild<TextBox>(FooterCenterElementName, true, ref errorInfo);
            _elementFooterRight = this.GetTemplateChild<TextBox>(FooterRightElementName, true, ref errorInfo);
            _elementHeaderSeparator = this.GetTemplateChild<CheckBox>(HeaderSeparatorElementName, true, ref errorInfo);
            _elementFooterSeparator = this.GetTemplateChild<CheckBox>(FooterSeparatorElementName, true, ref errorInfo);
            _elementPresetsMenu = this.GetTemplateChild<C1Menu>(PresetsMenuElementName, true, ref errorInfo);
            _elementPageNumber = this.GetTemplateChild<C1MenuItem>(PageNumberElementName, true, ref errorInfo);
            _elementPageCount = this.GetTemplateChild<C1MenuItem>(PageCountElementName, true, ref errorInfo);
            _elementCurrentDate = this.GetTemplateChild<C1MenuItem>(CurrentDateElementName, true, ref errorInfo);
            _elementCurrentTime = this.GetTemplateChild<C1MenuItem>(CurrentTimeElementName, true, ref errorInfo);
            _elementTitle = this.GetTemplateChild<C1MenuItem>(TitleElementName, true, ref errorInfo);

            // If any part is missing or of the wrong type, no handlers are attached, so
            // InitializeElements never runs with a null part.
            if (!string.IsNullOrEmpty(errorInfo))
            {
                // A control with no template at all is not treated as an error. It is left without
                // parts and without handlers.
                if (this.Template == null)
                    return;
                // In the designer a broken template is tolerated silently. At run time it throws
                // with the collected details.
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapHeaderOptions.\nDetails: {0}", errorInfo));
            }
            else
            {
                // Runs only when every part was found. It runs again each time a template is
                // applied, attaching handlers to the new parts.
                this.InitializeElements();
            }
        }

        /// <summary>
        /// Returns null when the part is absent or is not a T. The required flag and the error text
        /// are handled by PartValidator.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errorInfo) where T : class
        {
            DependencyObject child = this.GetTemplateChild(childName);
            PartValidator.ValidatePart(typeof(T), "template part", childName, child, required, ref errorInfo);
            return child as T;
        }

        private void InitializeElements()
        {
            // All six text boxes share one focus handler so the menu can target whichever box was
            // focused last.
            _elementHeaderLeft.GotFocus += TextBox_GotFocus;
            _elementHeaderCenter.GotFocus += TextBox_GotFocus;
            _elementHeaderRight.GotFocus += TextBox_GotFocus;
            _elementFooterLeft.GotFocus += TextBox_GotFocus;
            _elementFooterCenter.GotFocus += TextBox_GotFocus;
            _elementFooterRight.GotFocus += TextBox_GotFocus;
            // Clicks arrive from the whole presets menu, and the clicked item is identified from
            // the event source.
            _elementPresetsMenu.ItemClick += PresetsMenu_ItemClick;
        }

        /// <summary>
        /// Appends a placeholder token to the end of the remembered box, not at the caret. For
        /// example, a box holding "Page " becomes "Page &amp;[Page]" after the page-number item is
        /// clicked.
        /// </summary>
        private void PresetsMenu_ItemClick(object sender, SourcedEventArgs e)
        {
            // The menu can be used before any box has taken focus, and then the click is ignored.
            if (_focusedTextBox != null)
            {
                // Null when the source is not a C1MenuItem. In that case, or for any item other
                // than the five parts, no branch matches and an empty string is appended.
                C1MenuItem clickedElement = e.Source as C1MenuItem;
                string value = string.Empty;

                if (clickedElement == _elementPageCount)
                {
                    value = "&[PageCount]";
                }
                else if (clickedElement == _elementPageNumber)
                {
                    value = "&[Page]";
                }
                else if (clickedElement == _elementCurrentDate)
                {
                    value = "&[Date]";
                }
                else if (clickedElement == _elementCurrentTime)
                {
                    value = "&[Time]";
                }
                else if (clickedElement == _elementTitle)
                {
                    value = "&[ViewTitle]";
                }

                // The token is written into the TextBox as literal text. HeaderLeft through
                // FooterRight change only through whatever binding the template sets up.
                _focusedTextBox.Text += value;
            }
        }

        /// <summary>
        /// Clicking the presets menu can move focus off the text box. The target is therefore
        /// recorded here on focus rather than looked up at click time.
        /// </summary>
        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // This handler is attached only to the six text boxes, so sender is always one of
            // them.
            _focusedTextBox = sender as TextBox;
        }

        /// <summary>
        /// Gets or sets the header left string value.
        /// </summary>
        public string HeaderLeft
        {
            // Registered without metadata, so this is null until set.
            get
            {
                return (string)GetValue(HeaderLeftProperty);
            }
            set
            {
                SetValue(HeaderLeftProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the header center string value.
        /// </summary>
        public string HeaderCenter
        {
            get
            {
                return (string)GetValue(HeaderCenterProperty);
            }
            set
            {
                SetValue(HeaderCenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the header right string value.
        /// </summary>
        public string HeaderRight
        {
            get
            {
                return (string)GetValue(HeaderRightProperty);
            }
            set
            {
                SetValue(HeaderRightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the footer left string value.
        /// </summary>
        public string FooterLeft
        {
            get
            {
                return (string)GetValue(FooterLeftProperty);
            }
            set
            {
                SetValue(FooterLeftProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the footer center string value.
        /// </summary>
        public string FooterCenter
        {
            get
            {
                return (string)GetValue(FooterCenterProperty);
            }
            set
            {
                SetValue(FooterCenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the footer right string value.
        /// </summary>
        public string FooterRight
        {
            get
            {
                return (string)GetValue(FooterRightProperty);
            }
            set
            {
                SetValue(FooterRightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value if the header separator should be shown.
        /// </summary>
        public bool ShowHeaderSeparator
        {
            // Defaults to true from the property metadata.
            get
            {
                return (bool)GetValue(ShowHeaderSeparatorProperty);
            }
            set
            {
                SetValue(ShowHeaderSeparatorProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value if the footer separator should be shown.
        /// </summary>
        public bool ShowFooterSeparator
        {
            get
            {
                return (bool)GetValue(ShowFooterSeparatorProperty);
            }
            set
            {
                SetValue(ShowFooterSeparatorProperty, value);
            }
        }
    }
}
