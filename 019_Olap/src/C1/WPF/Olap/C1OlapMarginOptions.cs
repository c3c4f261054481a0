using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Linq.Expressions;
using System.Globalization;

namespace C1.WPF.Olap
{
    /// <summary>
    /// C1 OLAP C1OlapMarginOptions
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = TopMarginEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = LeftMarginEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = BottomMarginEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = RightMarginEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = TopPaddingEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = LeftPaddingEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = BottomPaddingEditorElementName, Type = typeof(C1NumericBox))]
    [TemplatePart(Name = RightPaddingEditorElementName, Type = typeof(C1NumericBox))]
    public class C1OlapMarginOptions : Control
    {
        /// <summary>
        /// These parts are only looked up and validated. No handlers are attached to them in code,
        /// so any link between the editors and the properties below comes from the template.
        /// </summary>
        internal Grid _elementRoot;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string RootElementName = "Root";
        internal C1NumericBox _elementTopMarginEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string TopMarginEditorElementName = "TopMarginEditor";
        internal C1NumericBox _elementLeftMarginEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string LeftMarginEditorElementName = "LeftMarginEditor";
        internal C1NumericBox _elementBottomMarginEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string BottomMarginEditorElementName = "BottomMarginEditor";
        internal C1NumericBox _elementRightMarginEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string RightMarginEditorElementName = "RightMarginEditor";
        internal C1NumericBox _elementTopPaddingEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string TopPaddingEditorElementName = "TopPaddingEditor";
        internal C1NumericBox _elementLeftPaddingEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string LeftPaddingEditorElementName = "LeftPaddingEditor";
        internal C1NumericBox _elementBottomPaddingEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string BottomPaddingEditorElementName = "BottomPaddingEditor";
        internal C1NumericBox _elementRightPaddingEditor;
        /// <summary>
        /// Template Part Name.
        /// </summary>
        internal const string RightPaddingEditorElementName = "RightPaddingEditor";

        /// <summary>
        /// Identifies the TopMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty TopMarginProperty = DependencyProperty.Register(
            "TopMargin",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the LeftMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftMarginProperty = DependencyProperty.Register(
            "LeftMargin",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the BottomMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty BottomMarginProperty = DependencyProperty.Register(
            "BottomMargin",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the RightMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty RightMarginProperty = DependencyProperty.Register(
            "RightMargin",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the TopPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty TopPaddingProperty = DependencyProperty.Register(
            "TopPadding",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the LeftPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftPaddingProperty = DependencyProperty.Register(
            "LeftPadding",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the BottomPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty BottomPaddingProperty = DependencyProperty.Register(
            "BottomPadding",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Identifies the RightPadding dependency property.
        /// </summary>
        public static readonly DependencyProperty RightPaddingProperty = DependencyProperty.Register(
            "RightPadding",
            typeof(double),
            typeof(C1OlapMarginOptions),
            null);

        /// <summary>
        /// Points the default style key at this type so the theme style for C1OlapMarginOptions
        /// supplies the template with the named parts. Without it the base Control style is used.
        /// </summary>
        static C1OlapMarginOptions()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapMarginOptions), new FrameworkPropertyMetadata(typeof(C1OlapMarginOptions)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1OlapMarginOptions"/> class.
        /// </summary>
        public C1OlapMarginOptions()
        {
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Every lookup shares this string by reference. It is checked only after all nine
            // parts have been looked up, so one failure does not stop the remaining lookups.
            var errorInfo = "";
            base.OnApplyTemplate();
            _elementRoot = this.GetTemplateChild<Grid>(RootElementName, true, ref errorInfo);
            _elementTopMarginEditor = this.GetTemplateChild<C1NumericBox>(TopMarginEditorElementName, true, ref errorInfo);
            _elementLeftMarginEditor = this.GetTemplateChild<C1NumericBox>(LeftMarginEditorElementName, true, ref errorInfo);
            _elementBottomMarginEditor = this.GetTemplateChild<C1NumericBox>(BottomMarginEditorElementName, true, ref errorInfo);
            _elementRightMarginEditor = this.GetTemplateChild<C1NumericBox>(RightMarginEditorElementName, true, ref errorInfo);
            _elementTopPaddingEditor = this.GetTemplateChild<C1NumericBox>(TopPaddingEditorElementName, true, ref errorInfo);
            _elementLeftPaddingEditor = this.GetTemplateChild<C1NumericBox>(LeftPaddingEditorElementName, true, ref errorInfo);
            _elementBottomPaddingEditor = this.GetTemplateChild<C1NumericBox>(BottomPaddingEditorElementName, true, ref errorInfo);
            _elementRightPaddingEditor = this.GetTemplateChild<C1NumericBox>(RightPaddingEditorElementName, true, ref errorInfo);

            // A control with no template at all is left without parts and does not throw. A broken
            // template is tolerated in the designer and throws at run time with the collected
            // details.
            if (!string.IsNullOrEmpty(errorInfo))
            {
                if (this.Template == null)
                    return;
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapMarginOptions.\nDetails: {0}", errorInfo));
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

        /// <summary>
        /// Gets or sets the top margin value.
        /// </summary>
        public double TopMargin
        {
            // Registered without metadata, so this reads 0 until set. The cast cannot fail because
            // the property type is double.
            get
            {
                return (double)GetValue(TopMarginProperty);
            }
            // No validation or coercion is registered, so negative, NaN or infinite values are
            // stored as given. The same applies to every margin and padding property here.
            set
            {
                SetValue(TopMarginProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the left margin value.
        /// </summary>
        public double LeftMargin
        {
            get
            {
                return (double)GetValue(LeftMarginProperty);
            }
            set
            {
                SetValue(LeftMarginProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bottom margin value.
        /// </summary>
        public double BottomMargin
        {
            get
            {
                return (double)GetValue(BottomMarginProperty);
            }
            set
            {
                SetValue(BottomMarginProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the right margin value.
        /// </summary>
        public double RightMargin
        {
            get
            {
                return (double)GetValue(RightMarginProperty);
            }
            set
            {
                SetValue(RightMarginProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the top padding value.
        /// </summary>
        public double TopPadding
        {
            get
            {
                return (double)GetValue(TopPaddingProperty);
            }
            set
            {
                SetValue(TopPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the left padding value.
        /// </summary>
        public double LeftPadding
        {
            get
            {
                return (double)GetValue(LeftPaddingProperty);
            }
            set
            {
                SetValue(LeftPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the bottom padding value.
        /// </summary>
        public double BottomPadding
        {
            get
            {
                return (double)GetValue(BottomPaddingProperty);
            }
            set
            {
                SetValue(BottomPaddingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the right padding value.
        /// </summary>
        public double RightPadding
        {
            get
            {
                return (double)GetValue(RightPaddingProperty);
            }
            set
            {
                SetValue(RightPaddingProperty, value);
            }
        }
    }
}
