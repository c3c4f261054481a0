namespace C1.WPF.Olap
{
  using System;
  using System.Linq;
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;
  using System.Windows.Media.Animation;
  using System.Globalization;
  using C1.WPF.FlexGrid;

  /// <summary>
  /// Represents a control that edits the <see cref="ReportOptions"/> used to print a pivot report.
  /// </summary>
  [TemplatePart(Name = "Root", Type = typeof(Grid))]
  [TemplatePart(Name = "BtnOk", Type = typeof(Button))]
  [TemplatePart(Name = "BtnCancel", Type = typeof(Button))]
  [TemplatePart(Name = "MarginOptions", Type = typeof(C1OlapMarginOptions))]
  public class C1OlapReportOptions : Control
  {
    #region fields
    /// <summary>
    /// The settings being edited. They are changed only in CommitChanges, so cancelling leaves them
    /// untouched. This must be set before the template is applied, because Initialize reads it
    /// without a null check.
    /// </summary>
    ReportOptions _ro;
    #endregion

    #region ctor
    /// <summary>
    /// Initializes a new instance of the <see cref="C1OlapReportOptions"/> class.
    /// </summary>
    public C1OlapReportOptions()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="C1OlapReportOptions"/> class.
    /// </summary>
    /// <param name="reportOptions">The <see cref="ReportOptions"/> edited by the control.</param>
    public C1OlapReportOptions(ReportOptions reportOptions):this()
    {
      // The dependency properties act as a working copy of these settings.
      _ro = reportOptions;
      // Copies the settings into the dependency properties at construction.
      Initialize();
    }

    /// <summary>
    /// Registers the default style key so the theme's style and template for this type are applied.
    /// </summary>
    static C1OlapReportOptions()
    {
      DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapReportOptions), new FrameworkPropertyMetadata(typeof(C1OlapReportOptions)));
    }
    #endregion

    /// <summary>
    /// Called only after every required template part was found, so both buttons exist here.
    /// </summary>
    private void EnsureEventsHandlers()
    {
      // ok button
      _elementBtnCancel.Click += new RoutedEventHandler(this.BtnCancelClick);
      _elementBtnOk.Click += new RoutedEventHandler(this.BtnOkClick);
      // Copies the settings again once the parts are connected, replacing any values set on the
      // properties before the template was applied.
      Initialize();
    }
    /// <summary>
    /// Loads every dependency property from the edited ReportOptions. Each one has a counterpart
    /// written back in CommitChanges, so a new option has to be added to both methods.
    /// </summary>
    private void Initialize()
    {
      // The Thickness sides are read one at a time here. CommitChanges rebuilds them using the
      // constructor order left, top, right, bottom.
      TopMargin = _ro.Margin.Top;
      LeftMargin = _ro.Margin.Left;
      BottomMargin = _ro.Margin.Bottom;
      RightMargin = _ro.Margin.Right;

      TopPadding = _ro.Padding.Top;
      LeftPadding = _ro.Padding.Left;
      BottomPadding = _ro.Padding.Bottom;
      RightPadding = _ro.Padding.Right;

      
      FooterLeft = _ro.FooterLeft;
      FooterCenter = _ro.FooterCenter;
      FooterRight = _ro.FooterRight;

      HeaderLeft = _ro.HeaderLeft;
      HeaderCenter = _ro.HeaderCenter;
      HeaderRight = _ro.HeaderRight;
      ShowFooterSeparator = _ro.ShowFooterSeparator;
      ShowHeaderSeparator = _ro.ShowHeaderSeparator;

      IncludeGrid = _ro.IncludeGrid;
      IncludeChart = _ro.IncludeChart;
      // IncludeRaw and RawScale are this control's names for IncludeRawData and RawDataScale.
      IncludeRaw = _ro.IncludeRawData;
      GridScale = _ro.GridScale;
      ChartScale = _ro.ChartScale;
      RawScale = _ro.RawDataScale;
    }
    /// <summary>
    /// Writes the edited values back. This is the only place the ReportOptions is changed.
    /// </summary>
    private void CommitChanges()
    {
      // The Thickness constructor takes left, top, right, bottom, unlike the top-first order used
      // in Initialize.
      _ro.Margin = new Thickness(LeftMargin, TopMargin, RightMargin, BottomMargin);
      _ro.Padding = new Thickness(LeftPadding, TopPadding, RightPadding, BottomPadding);

      _ro.FooterLeft = FooterLeft;
      _ro.FooterCenter = FooterCenter;
      _ro.FooterRight = FooterRight;

      _ro.HeaderLeft = HeaderLeft;
      _ro.HeaderCenter = HeaderCenter;
      _ro.HeaderRight = HeaderRight;
      _ro.ShowFooterSeparator = ShowFooterSeparator;
      _ro.ShowHeaderSeparator = ShowHeaderSeparator;

      _ro.IncludeGrid = IncludeGrid;
      _ro.IncludeChart = IncludeChart;
      _ro.IncludeRawData = IncludeRaw;
      _ro.GridScale = GridScale;
      _ro.ChartScale = ChartScale;
      _ro.RawDataScale = RawScale;
    }

    private void BtnOkClick(object sender, RoutedEventArgs e)
    {
      // Commits before closing, so a handler of the window's closing sees the new settings.
      CommitChanges();
      CloseWindow();
    }

    private void BtnCancelClick(object sender, RoutedEventArgs e)
    {
      // Cancel closes without calling CommitChanges, so the ReportOptions keeps its previous
      // values.
      CloseWindow();
    }

    private void CloseWindow()
    {
      // The control must be hosted inside a C1Window. The ancestor that is found is used without a
      // null check.
      UiHelpers.FindAncestor<C1Window>(this).Close();
    }

    #region Dependency Properties

    #region TopMarginProperty

    /// <summary>
    /// Identifies the <see cref="TopMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TopMarginProperty =
        DependencyProperty.Register(
            "TopMargin",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);

    /// <summary>
    /// Gets or sets a value that indicates the TopMargin...
    /// </summary>
    /// <value>TopMargin</value>
    public double TopMargin
    {
      get
      {
        // The margin properties default to 0. Values are in device-independent units (1/96 inch),
        // the same as ReportOptions.Margin.
        return (double)GetValue(TopMarginProperty);
      }
      set
      {
        SetValue(TopMarginProperty, value);
      }
    }

    #endregion
    #region LeftMarginProperty

    /// <summary>
    /// Identifies the <see cref="LeftMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty LeftMarginProperty =
        DependencyProperty.Register(
            "LeftMargin",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the LeftMargin ...
    /// </summary>
    /// <value>LeftMargin</value>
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

    #endregion
    #region BottomMarginProperty

    /// <summary>
    /// Identifies the <see cref="BottomMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty BottomMarginProperty =
        DependencyProperty.Register(
            "BottomMargin",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);


    /// <summary>
    /// Gets or sets a value that indicates the BottomMargin ...
    /// </summary>
    /// <value>BottomMargin</value>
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


    #endregion
    #region RightMarginProperty

    /// <summary>
    /// Identifies the <see cref="RightMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RightMarginProperty =
        DependencyProperty.Register(
            "RightMargin",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);

    /// <summary>
    /// Gets or sets a value that indicates the RightMargin...
    /// </summary>
    /// <value>RightMargin</value>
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

    #endregion

    #region TopPaddingProperty

    /// <summary>
    /// Identifies the <see cref="TopPadding"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty TopPaddingProperty =
        DependencyProperty.Register(
            "TopPadding",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);

    /// <summary>
    /// Gets or sets a value that indicates the TopPadding...
    /// </summary>
    /// <value>TopPadding</value>
    public double TopPadding
    {
      get
      {
        // The padding properties also default to 0.
        return (double)GetValue(TopPaddingProperty);
      }
      set
      {
        SetValue(TopPaddingProperty, value);
      }
    }

    #endregion
    #region LeftPaddingProperty

    /// <summary>
    /// Identifies the <see cref="LeftPadding"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty LeftPaddingProperty =
        DependencyProperty.Register(
            "LeftPadding",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the LeftPadding ...
    /// </summary>
    /// <value>LeftPadding</value>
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

    #endregion
    #region BottomPaddingProperty

    /// <summary>
    /// Identifies the <see cref="BottomPadding"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty BottomPaddingProperty =
        DependencyProperty.Register(
            "BottomPadding",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);


    /// <summary>
    /// Gets or sets a value that indicates the BottomPadding ...
    /// </summary>
    /// <value>BottomPadding</value>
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


    #endregion
    #region RightPaddingProperty

    /// <summary>
    /// Identifies the <see cref="RightPadding"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RightPaddingProperty =
        DependencyProperty.Register(
            "RightPadding",
            typeof(double),
            typeof(C1OlapReportOptions),
            null);

    /// <summary>
    /// Gets or sets a value that indicates the RightPadding...
    /// </summary>
    /// <value>RightPadding</value>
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

    #endregion
    
    
    #region IncludeGridProperty

    /// <summary>
    /// Identifies the IncludeGrid dependency property.
    /// </summary>
    public static readonly DependencyProperty IncludeGridProperty =
        DependencyProperty.Register(
            "IncludeGrid",
            typeof(bool),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(true));
    /// <summary>
    /// Gets or sets a value that indicates the IncludeGrid ...
    /// </summary>
    /// <value>IncludeGrid</value>
    public bool IncludeGrid
    {
      get
      {
        // These defaults apply only when no ReportOptions is supplied, because Initialize
        // overwrites them otherwise. IncludeGrid and IncludeChart default to true.
        return (bool)this.GetValue(C1OlapReportOptions.IncludeGridProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.IncludeGridProperty, value);
      }
    }

    #endregion
    #region IncludeChartProperty

    /// <summary>
    /// Identifies the IncludeChart dependency property.
    /// </summary>
    public static readonly DependencyProperty IncludeChartProperty =
        DependencyProperty.Register(
            "IncludeChart",
            typeof(bool),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(true));
    /// <summary>
    /// Gets or sets a value that indicates the IncludeChart ...
    /// </summary>
    /// <value>IncludeChart</value>
    public bool IncludeChart
    {
      get
      {
        return (bool)this.GetValue(C1OlapReportOptions.IncludeChartProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.IncludeChartProperty, value);
      }
    }

    #endregion
    #region IncludeRawProperty

    /// <summary>
    /// Identifies the IncludeRaw dependency property.
    /// </summary>
    public static readonly DependencyProperty IncludeRawProperty =
        DependencyProperty.Register(
            "IncludeRaw",
            typeof(bool),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the IncludeRaw ...
    /// </summary>
    /// <value>IncludeRaw</value>
    public bool IncludeRaw
    {
      get
      {
        // Registered with null metadata, so the default is false.
        return (bool)this.GetValue(C1OlapReportOptions.IncludeRawProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.IncludeRawProperty, value);
      }
    }

    #endregion




    #region GridScaleProperty

    /// <summary>
    /// Identifies the (<see cref="GridScale"/>) dependency property.
    /// </summary>
    public static readonly DependencyProperty GridScaleProperty =
        DependencyProperty.Register(
            "GridScale",
            typeof(ScaleMode),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(ScaleMode.PageWidth));
    /// <summary>
    /// Gets or sets a value that indicates the GridScale ...
    /// </summary>
    /// <value>GridScale</value>
    public ScaleMode GridScale
    {
      get
      {
        // The PageWidth default matches the fallback ReadXml uses when GridOptions is missing.
        return (ScaleMode)this.GetValue(C1OlapReportOptions.GridScaleProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.GridScaleProperty, value);
      }
    }

    #endregion
    #region ChartScaleProperty

    /// <summary>
    /// Identifies the (<see cref="ChartScale"/>) dependency property.
    /// </summary>
    public static readonly DependencyProperty ChartScaleProperty =
        DependencyProperty.Register(
            "ChartScale",
            typeof(ScaleMode),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(ScaleMode.SinglePage));
    /// <summary>
    /// Gets or sets a value that indicates the ChartScale ...
    /// </summary>
    /// <value>ChartScale</value>
    public ScaleMode ChartScale
    {
      get
      {
        // The SinglePage default matches ReadXml's fallback when ChartFillsPage is missing.
        return (ScaleMode)this.GetValue(C1OlapReportOptions.ChartScaleProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.ChartScaleProperty, value);
      }
    }

    #endregion
    #region RawScaleProperty

    /// <summary>
    /// Identifies the <see cref="RawScale"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty RawScaleProperty =
        DependencyProperty.Register(
            "RawScale",
            typeof(ScaleMode),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(ScaleMode.PageWidth));
    /// <summary>
    /// Gets or sets a value that indicates the RawScale ...
    /// </summary>
    /// <value>RawScale</value>
    public ScaleMode RawScale
    {
      get
      {
        return (ScaleMode)this.GetValue(C1OlapReportOptions.RawScaleProperty);
      }
      set
      {
        this.SetValue(C1OlapReportOptions.RawScaleProperty, value);
      }
    }

    #endregion
    #region HeaderLeftProperty

    /// <summary>
    /// Identifies the <see cref="HeaderLeft"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderLeftProperty =
        DependencyProperty.Register(
            "HeaderLeft",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the HeaderLeft ...
    /// </summary>
    /// <value>HeaderLeft</value>
    public String HeaderLeft
    {
      get
      {
        // Header and footer texts default to null, which WriteHeader formats as empty text.
        return (String)GetValue(HeaderLeftProperty);
      }
      set
      {
        SetValue(HeaderLeftProperty, value);
      }
    }

    #endregion
    #region HeaderCenterProperty

    /// <summary>
    /// Identifies the <see cref="HeaderCenter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderCenterProperty =
        DependencyProperty.Register(
            "HeaderCenter",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the HeaderCenter ...
    /// </summary>
    /// <value>HeaderCenter</value>
    public String HeaderCenter
    {
      get
      {
        return (String)GetValue(HeaderCenterProperty);
      }
      set
      {
        SetValue(HeaderCenterProperty, value);
      }
    }

    #endregion
    #region HeaderRightProperty

    /// <summary>
    /// Identifies the <see cref="HeaderRight"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderRightProperty =
        DependencyProperty.Register(
            "HeaderRight",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);


    /// <summary>
    /// Gets or sets a value that indicates the HeaderRight ...
    /// </summary>
    /// <value>HeaderRight</value>
    public String HeaderRight
    {
      get
      {
        return (String)GetValue(HeaderRightProperty);
      }
      set 
      {
        SetValue(HeaderRightProperty, value);
      }
    }


    #endregion
    #region FooterLeftProperty

    /// <summary>
    /// Identifies the <see cref="FooterLeft"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterLeftProperty =
        DependencyProperty.Register(
            "FooterLeft",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the FooterLeft ...
    /// </summary>
    /// <value>FooterLeft</value>
    public String FooterLeft
    {
      get
      {
        return (String)GetValue(FooterLeftProperty);
      }
      set
      {
        SetValue(FooterLeftProperty, value);
      }
    }

    #endregion
    #region FooterCenterProperty

    /// <summary>
    /// Identifies the <see cref="FooterCenter"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterCenterProperty =
        DependencyProperty.Register(
            "FooterCenter",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);
    /// <summary>
    /// Gets or sets a value that indicates the FooterCenter ...
    /// </summary>
    /// <value>FooterCenter</value>
    public String FooterCenter
    {
      get
      {
        return (String)GetValue(FooterCenterProperty);
      }
      set
      {
        SetValue(FooterCenterProperty, value);
      }
    }

    #endregion
    #region FooterRightProperty

    /// <summary>
    /// Identifies the <see cref="FooterRight"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterRightProperty =
        DependencyProperty.Register(
            "FooterRight",
            typeof(String),
            typeof(C1OlapReportOptions),
            null);


    /// <summary>
    /// Gets or sets a value that indicates the FooterRight ...
    /// </summary>
    /// <value>FooterRight</value>
    public String FooterRight
    {
      get
      {
        return (String)GetValue(FooterRightProperty);
      }
      set 
      {
        SetValue(FooterRightProperty, value);
      }
    }


    #endregion
    #region ShowHeaderSeparatorProperty

    /// <summary>
    /// Identifies the <see cref="ShowHeaderSeparator"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ShowHeaderSeparatorProperty =
        DependencyProperty.Register(
            "ShowHeaderSeparator",
            typeof(Boolean),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(true));
    /// <summary>
    /// Gets or sets a value that indicates the ShowHeaderSeparator ...
    /// </summary>
    /// <value>ShowHeaderSeparator</value>
    public Boolean ShowHeaderSeparator
    {
      get
      {
        // The default is true, although ReadXml falls back to false when Separator is missing.
        return (Boolean)GetValue(ShowHeaderSeparatorProperty);
      }
      set
      {
        SetValue(ShowHeaderSeparatorProperty, value);
      }
    }

    #endregion
    #region ShowFooterSeparatorProperty

    /// <summary>
    /// Identifies the <see cref="ShowFooterSeparator"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ShowFooterSeparatorProperty =
        DependencyProperty.Register(
            "ShowFooterSeparator",
            typeof(Boolean),
            typeof(C1OlapReportOptions),
            new PropertyMetadata(true));
    /// <summary>
    /// Gets or sets a value that indicates the ShowFooterSeparator ...
    /// </summary>
    /// <value>ShowFooterSeparator</value>
    public Boolean ShowFooterSeparator
    {
      get
      {
        return (Boolean)GetValue(ShowFooterSeparatorProperty);
      }
      set
      {
        SetValue(ShowFooterSeparatorProperty, value);
      }
    }

    #endregion

    #endregion

    #region Template

    #region RootElementName

    /// <summary>
    /// Identifier for the Root template part. 
    /// </summary>
    internal const string RootElementName = "Root";

    #endregion
    #region BtnOkElementName

    /// <summary>
    /// Identifier for the BtnOk template part. 
    /// </summary>
    internal const string BtnOkElementName = "BtnOk";

    #endregion
    #region BtnCancelElementName

    /// <summary>
    /// Identifier for the BtnCancel template part. 
    /// </summary>
    internal const string BtnCancelElementName = "BtnCancel";

    #endregion
    #region MarginOptionsElementName

    /// <summary>
    /// Identifier for the MarginOptions template part. 
    /// </summary>
    internal const string MarginOptionsElementName = "MarginOptions";

    #endregion

    /// <summary>
    /// Gets or sets the Grid object from the template.
    /// </summary>
    internal Grid _elementRoot;
    /// <summary>
    /// Gets or sets the Button object from the template.
    /// </summary>
    internal Button _elementBtnOk;
    /// <summary>
    /// Gets or sets the Button object from the template.
    /// </summary>
    internal Button _elementBtnCancel;

    /// <summary>
    /// A required part like the others. Outside design mode, a template without it makes
    /// OnApplyTemplate throw.
    /// </summary>
    internal C1OlapMarginOptions _elementMarginOptions;

    #region ** object model

    /// <summary>
    /// Applies the control template and connects the template parts.
    /// </summary>
    public override void OnApplyTemplate()
    {
      // Collects a description of every missing required part, so a single exception can list them
      // all.
      string missing = string.Empty;
      base.OnApplyTemplate();
      _elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref missing);
      _elementBtnOk = GetTemplateChild<Button>(BtnOkElementName, true, ref missing);
      _elementBtnCancel = GetTemplateChild<Button>(BtnCancelElementName, true, ref missing);
      _elementMarginOptions = GetTemplateChild<C1OlapMarginOptions>(MarginOptionsElementName, true, ref missing);
      // The event handlers and Initialize run only when no required part is missing.
      if (!string.IsNullOrEmpty(missing))
      {
        // With no template at all there is nothing to connect, so this returns without throwing.
        if (Template == null)
        {
          return;
        }
        // In design mode, missing parts are tolerated and nothing is connected. At run time they
        // throw.
        if (!PlatformIndependent.IsInDesignMode(this))
        {
          throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapReportOptions.\nDetails: {0}", missing));
        }
      }
      else
      {
        EnsureEventsHandlers();
      }
    }

    /// <summary>
    /// Validates the named part against T and records it in missing when required. Returns null
    /// when the part is absent or of another type.
    /// </summary>
    private T GetTemplateChild<T>(string name, bool required, ref string missing) where T : class
    {
      DependencyObject child = GetTemplateChild(name);
      PartValidator.ValidatePart(typeof(T), "template part", name, child, required, ref missing);
      return child as T;
    }
    /// <summary>
    /// Applies the same validation to an entry in an element's Resources dictionary, looked up by
    /// key.
    /// </summary>
    private static T GetResourceStyle<T>(FrameworkElement elem, string name, bool required, ref string missing) where T : class
    {
      object resource = elem.Resources[name];
      PartValidator.ValidatePart(typeof(T), "resource", name, resource, required, ref missing);
      return resource as T;
    }
    /// <summary>
    /// Storyboard-typed form of GetResourceStyle.
    /// </summary>
    private static Storyboard GetStoryboard(FrameworkElement elem, string name, bool required, ref string missing)
    {
      return GetResourceStyle<Storyboard>(elem, name, required, ref missing);
    }
    #endregion
    #endregion
  }
}
