/*
 * Builds a pivot page from its control template and wires the parts together. OnApplyTemplate
 * looks up nine named parts; if any is absent it throws outside design mode and otherwise returns
 * without wiring anything. Once all parts are found, the panel becomes the data source of both the
 * pivot grid and the chart, and the panel's two events are re-raised as the page's own. The menu
 * items open the report options dialog and print, and an undo/redo controller is built over the
 * undo and redo items. DataSource reaches the panel either from the property callback or, if the
 * panel did not yet exist, from OnApplyTemplate.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using C1.WPF.FlexGrid;

namespace C1.WPF.Olap
{
    /// <summary>
    /// A complete pivot page: a <see cref="C1OlapPanel"/> to arrange the fields, the <see cref="C1OlapGrid"/> and
    /// <see cref="C1OlapChart"/> that show its output, a grid of the raw data, and a menu to undo and redo layout
    /// changes, set the report options and print.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(Grid))]
    [TemplatePart(Name = OlapPanelElementName, Type = typeof(C1OlapPanel))]
    [TemplatePart(Name = OlapGridElementName, Type = typeof(C1OlapGrid))]
    [TemplatePart(Name = OlapChartElementName, Type = typeof(C1OlapChart))]
    [TemplatePart(Name = RawDataGridElementName, Type = typeof(C1FlexGrid))]
    [TemplatePart(Name = MnuUndoElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = MnuRedoElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = MnuReportOptionsElementName, Type = typeof(C1MenuItem))]
    [TemplatePart(Name = MnuPrintElementName, Type = typeof(C1MenuItem))]
    public class C1OlapPage : Control
    {
        /// <summary>
        /// These names must match the x:Name of each part in the template and are also used by the
        /// TemplatePart attributes, so renaming one means changing the template too.
        /// </summary>
        internal const string RootElementName = "Root";
        internal const string OlapPanelElementName = "OlapPanel";
        internal const string OlapGridElementName = "OlapGrid";
        internal const string OlapChartElementName = "OlapChart";
        internal const string RawDataGridElementName = "RawDataGrid";
        internal const string MnuUndoElementName = "MnuUndo";
        internal const string MnuRedoElementName = "MnuRedo";
        internal const string MnuReportOptionsElementName = "MnuReportOptions";
        internal const string MnuPrintElementName = "MnuPrint";

        /// <summary>
        /// Set only by OnApplyTemplate, so these stay null until the template is applied, and the
        /// object model getters return null before then.
        /// </summary>
        internal Grid _elementRoot;
        internal C1OlapPanel _elementOlapPanel;
        internal C1OlapGrid _elementOlapGrid;
        internal C1OlapChart _elementOlapChart;
        internal C1FlexGrid _elementRawDataGrid;
        internal C1MenuItem _elementMnuUndo;
        internal C1MenuItem _elementMnuRedo;
        internal C1MenuItem _elementMnuReportOptions;
        internal C1MenuItem _elementMnuPrint;

        /// <summary>
        /// Created at the end of a successful OnApplyTemplate.
        /// </summary>
        private UndoRedoController _undoRedo;
        /// <summary>
        /// Built on first read of ReportOptions and then kept, so the dialog and printing work on
        /// the same instance.
        /// </summary>
        private ReportOptions _reportOptions;

        /// <summary>
        /// Identifies the <see cref="DataSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(object), typeof(C1OlapPage), new PropertyMetadata(OnDataSourceChanged));

        /// <summary>
        /// Identifies the <see cref="ShortcutsEnabled"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShortcutsEnabledProperty = DependencyProperty.Register(
            "ShortcutsEnabled", typeof(bool), typeof(C1OlapPage), new PropertyMetadata(true));

        static C1OlapPage()
        {
            // Points the default style lookup at this type, so the page takes its template from
            // the theme dictionary rather than from Control's style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1OlapPage), new FrameworkPropertyMetadata(typeof(C1OlapPage)));
        }

        #region ** object model

        /// <summary>Gets the panel that arranges the fields.</summary>
        public C1OlapPanel OlapPanel
        {
            get { return _elementOlapPanel; }
        }

        /// <summary>Gets the grid that shows the panel's output.</summary>
        public C1OlapGrid OlapGrid
        {
            get { return _elementOlapGrid; }
        }

        /// <summary>Gets the chart that shows the panel's output.</summary>
        public C1OlapChart OlapChart
        {
            get { return _elementOlapChart; }
        }

        /// <summary>Gets the grid that shows the raw data.</summary>
        public C1FlexGrid RawDataGrid
        {
            get { return _elementRawDataGrid; }
        }

        /// <summary>
        /// Gets or sets the source of the data, handed on to the panel.
        /// </summary>
        public object DataSource
        {
            get { return GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether Ctrl+Z and Ctrl+Y undo and redo layout changes.
        /// </summary>
        public bool ShortcutsEnabled
        {
            get { return (bool)GetValue(ShortcutsEnabledProperty); }
            set { SetValue(ShortcutsEnabledProperty, value); }
        }

        /// <summary>
        /// Gets or sets the panel's layout as XML (see <see cref="C1OlapPanel.ViewDefinition"/>).
        /// </summary>
        public string ViewDefinition
        {
            // Null before the template is applied.
            get { return _elementOlapPanel == null ? null : _elementOlapPanel.ViewDefinition; }
            set
            {
                // Forces the template to load so the panel exists when the layout is set before
                // the page is shown.
                ApplyTemplate();
                _elementOlapPanel.ViewDefinition = value;
            }
        }

        /// <summary>
        /// Gets the options the page prints with.
        /// </summary>
        public ReportOptions ReportOptions
        {
            get
            {
                // The same instance is returned on every later call, so edits made in the options
                // dialog carry over to the next print.
                if (_reportOptions == null)
                {
                    // 96 * 0.75 gives a margin of 72 device-independent units on each side, which
                    // is 0.75 inch at 96 units per inch.
                    _reportOptions = new ReportOptions
                    {
                        Margin = new Thickness(96 * 0.75),
                        Padding = new Thickness(0),
                        HeaderCenter = "&[ViewTitle]",
                        FooterRight = "&[Page]/&[PageCount]",
                        ShowHeaderSeparator = true,
                        ShowFooterSeparator = true,
                        IncludeGrid = true,
                        IncludeChart = true,
                        GridScale = ScaleMode.PageWidth,
                        ChartScale = ScaleMode.SinglePage,
                        RawDataScale = ScaleMode.PageWidth
                    };
                }
                return _reportOptions;
            }
        }

        /// <summary>Fires when the panel's layout changes.</summary>
        public event EventHandler ViewDefinitionChanged;

        /// <summary>Fires when the panel gets a new data source.</summary>
        public event EventHandler DataSourceChanged;

        #endregion

        #region ** implementation

        private static void OnDataSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this owner type, so the cast holds.
            var page = (C1OlapPage)d;
            // Before the template is applied there is no panel; OnApplyTemplate hands the stored
            // value on once the panel is created.
            if (page._elementOlapPanel != null)
                page._elementOlapPanel.DataSource = e.NewValue;
        }

        private void Panel_ViewDefinitionChanged(object sender, EventArgs e)
        {
            // Re-raised with the page as sender, so handlers on the page need not know about the
            // panel.
            if (ViewDefinitionChanged != null)
                ViewDefinitionChanged(this, e);
        }

        private void Panel_DataSourceChanged(object sender, EventArgs e)
        {
            // A source that is not IEnumerable gives null here, which leaves the raw data grid
            // empty.
            _elementRawDataGrid.ItemsSource = _elementOlapPanel.DataSource as System.Collections.IEnumerable;
            if (DataSourceChanged != null)
                DataSourceChanged(this, e);
        }

        private void MnuReportOptions_Click(object sender, SourcedEventArgs e)
        {
            // The dialog edits the shared ReportOptions object in place, and the page's font is
            // copied so the dialog looks like the page.
            var window = new C1Window
            {
                Header = C1.WPF.Olap.Resources.Resources.ReportOptions,
                FontFamily = FontFamily,
                FontSize = FontSize,
                Content = new C1OlapReportOptions(ReportOptions)
            };
            window.CenterOnScreen();
            window.ModalBackground = UiHelpers.NeutralBrush;
            window.ShowModal();
        }

        private void MnuPrint_Click(object sender, SourcedEventArgs e)
        {
            // Prints the whole page with the current options; the options are created with their
            // defaults if they were never read before.
            new PrintManager().Print(this, ReportOptions);
        }

        /// <summary>
        /// Finds the template parts, joins the grid, chart and raw data grid to the panel and starts the undo history.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Each missing part adds its name to this string through PartValidator; it stays empty
            // only when all nine parts are found.
            string missing = string.Empty;
            base.OnApplyTemplate();
            _elementRoot = GetTemplateChild<Grid>(RootElementName, true, ref missing);
            _elementOlapPanel = GetTemplateChild<C1OlapPanel>(OlapPanelElementName, true, ref missing);
            _elementOlapGrid = GetTemplateChild<C1OlapGrid>(OlapGridElementName, true, ref missing);
            _elementOlapChart = GetTemplateChild<C1OlapChart>(OlapChartElementName, true, ref missing);
            _elementRawDataGrid = GetTemplateChild<C1FlexGrid>(RawDataGridElementName, true, ref missing);
            _elementMnuUndo = GetTemplateChild<C1MenuItem>(MnuUndoElementName, true, ref missing);
            _elementMnuRedo = GetTemplateChild<C1MenuItem>(MnuRedoElementName, true, ref missing);
            _elementMnuReportOptions = GetTemplateChild<C1MenuItem>(MnuReportOptionsElementName, true, ref missing);
            _elementMnuPrint = GetTemplateChild<C1MenuItem>(MnuPrintElementName, true, ref missing);
            if (!string.IsNullOrEmpty(missing))
            {
                // With no template at all, the page returns quietly and leaves the parts unwired.
                if (Template == null)
                    return;
                // In the designer a partial template only skips the wiring; at run time it stops
                // with the list of missing parts.
                if (!PlatformIndependent.IsInDesignMode(this))
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1OlapPage.\nDetails: {0}", missing));
                return;
            }

            // The wiring runs only when every part is present, so none of the fields below is null
            // here.
            _elementOlapPanel.ViewDefinitionChanged += Panel_ViewDefinitionChanged;
            _elementOlapPanel.DataSourceChanged += Panel_DataSourceChanged;
            // The grid and the chart read the panel itself, so every layout change in the panel
            // shows in both.
            _elementOlapGrid.DataSource = _elementOlapPanel;
            _elementOlapChart.DataSource = _elementOlapPanel;
            _elementMnuReportOptions.Click += MnuReportOptions_Click;
            _elementMnuPrint.Click += MnuPrint_Click;
            // The controller receives the page and the two menu items, so undo and redo act
            // through those items.
            _undoRedo = new UndoRedoController(this, _elementMnuUndo, _elementMnuRedo);
            // A DataSource set before the template was applied never reached the panel through the
            // callback, so it is pushed here.
            if (DataSource != null)
                _elementOlapPanel.DataSource = DataSource;
        }

        /// <summary>
        /// Fetches a named child and records it as missing when validation fails; the cast returns
        /// null when the child is absent or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string name, bool required, ref string missing) where T : class
        {
            DependencyObject child = GetTemplateChild(name);
            PartValidator.ValidatePart(typeof(T), "template part", name, child, required, ref missing);
            return child as T;
        }

        #endregion
    }
}
