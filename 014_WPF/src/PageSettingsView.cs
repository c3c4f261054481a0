using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.Document;
using C1.WPF.FlexViewer;
using C1.WPF.FlexViewer.Resources;

/// <summary>
/// The page setup panel of the viewer's tool frame: one row for the orientation, one for the paper
/// size and one per margin, and an Apply button that gives the settings to the document. The rows
/// read their styles from this panel's own resources.
/// </summary>
internal class PageSettingsView : UserControl
{
    private readonly C1FlexViewer _viewer;
    private readonly PageSettingsModel _settings = new PageSettingsModel();
    private readonly PageSettingRow[] _rows;

    internal PageSettingsView(C1FlexViewer viewer)
    {
        _viewer = viewer;
        AddStyles();

        _rows = new PageSettingRow[]
        {
            new OrientationRow(this, PageSettingsModel.OrientationFlag, C1_FlexViewer.PageOrientation),
            new PageSizeRow(this, PageSettingsModel.PageSizeFlag, C1_FlexViewer.PaperSize),
            new MarginRow(this, PageSettingsModel.MarginLeftFlag, C1_FlexViewer.MarginLeft),
            new MarginRow(this, PageSettingsModel.MarginRightFlag, C1_FlexViewer.MarginRight),
            new MarginRow(this, PageSettingsModel.MarginTopFlag, C1_FlexViewer.MarginTop),
            new MarginRow(this, PageSettingsModel.MarginBottomFlag, C1_FlexViewer.MarginBottom),
        };

        var panel = new StackPanel { Margin = new Thickness(6) };
        foreach (var row in _rows)
            panel.Children.Add(row.RowPanel);
        var apply = new Button { Content = C1_FlexViewer.Apply, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Left };
        apply.Click += (s, e) => Apply();
        panel.Children.Add(apply);
        Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        Load(viewer.Pane.CachedDocument.PageSettings);
    }

    internal C1FlexViewer Viewer
    {
        get { return _viewer; }
    }

    internal PageSettingsModel Settings
    {
        get { return _settings; }
    }

    /// <summary>
    /// Puts the document's settings into the model and the rows.
    /// </summary>
    private void Load(PageSettings pageSettings)
    {
        _settings.SetCustomPageSize(pageSettings.Landscape, pageSettings.Width, pageSettings.Height);
        _settings.LeftMargin = pageSettings.LeftMargin;
        _settings.RightMargin = pageSettings.RightMargin;
        _settings.TopMargin = pageSettings.TopMargin;
        _settings.BottomMargin = pageSettings.BottomMargin;
        foreach (var row in _rows)
            row.LoadValue(_settings);
    }

    /// <summary>
    /// Gives the settings to the document and generates it again, unless a row shows an error.
    /// The size table lists portrait sizes, and a custom size keeps the shape it was loaded with,
    /// so width and height are swapped where they do not match the orientation.
    /// </summary>
    private void Apply()
    {
        if (_settings.ChangedFlags != 0)
            return;
        var document = _viewer.Pane.CachedDocument;
        if (document == null)
            return;
        bool landscape = _settings.IsLandscape;
        double w = _settings.PageWidth, h = _settings.PageHeight;
        bool swap = landscape != (w > h);
        document.PageSettings = new PageSettings
        {
            Landscape = landscape,
            Width = swap ? h : w,
            Height = swap ? w : h,
            LeftMargin = _settings.LeftMargin,
            RightMargin = _settings.RightMargin,
            TopMargin = _settings.TopMargin,
            BottomMargin = _settings.BottomMargin,
        };
        _viewer.Pane.RefreshCommand.Execute(null);
    }

    private void AddStyles()
    {
        var container = new Style(typeof(StackPanel));
        container.Setters.Add(new Setter(MarginProperty, new Thickness(0, 0, 0, 6)));
        Resources.Add("rpContainer", container);

        var prompt = new Style(typeof(TextBlock));
        prompt.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(0, 0, 0, 2)));
        Resources.Add("rpPromptText", prompt);

        var error = new Style(typeof(TextBlock));
        error.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Red));
        error.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
        Resources.Add("rpErrText", error);

        var combo = new Style(typeof(ComboBox));
        combo.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left));
        Resources.Add("rpCombo", combo);

        var text = new Style(typeof(TextBox));
        text.Setters.Add(new Setter(HorizontalAlignmentProperty, HorizontalAlignment.Left));
        Resources.Add("rpText", text);
    }
}
