using System.Windows.Controls;
using C1.WPF.FlexViewer;
using C1.WPF.FlexViewer.Resources;

/// <summary>
/// One labeled input row: a prompt, an error line that is hidden until needed, and the input
/// control, stacked in that order. The mask ties the row to one bit in the model's error flags.
/// </summary>
internal abstract class PageSettingRow
{
    #region Fields

    /// <summary>
    /// isUpdating is set while LoadValue writes into the control, so change handlers do not write
    /// the value back into the model.
    /// </summary>
    protected PageSettingsView settingsView;
    protected bool isUpdating;

    private const int
        MaxWidth = 160;

    private StackPanel _container;
    private Control _control;
    private TextBlock _errorText;
    private int _mask;

    #endregion
    #region Initialization

    /// <summary>
    /// Called from the base constructor, before the derived constructor body runs, so overrides
    /// must not depend on fields set there.
    /// </summary>
    protected abstract Control CreateInputControl();

    internal abstract void LoadValue(PageSettingsModel settings);

    protected abstract bool ApplyValue();

    internal PageSettingRow(PageSettingsView view, int mask, string prompt)
    {
        settingsView = view;

        _mask = mask;

        _container = new StackPanel();
        // The style keys must exist in the view's resources. Otherwise the cast gets null and the
        // element keeps its default style.
        _container.Style = (System.Windows.Style)settingsView.Resources["rpContainer"];

        var txt = new TextBlock();
        txt.Style = (System.Windows.Style)settingsView.Resources["rpPromptText"];
        txt.Text = prompt;
        _container.Children.Add(txt);

        txt = new TextBlock();
        txt.Style = (System.Windows.Style)settingsView.Resources["rpErrText"];
        txt.Visibility = System.Windows.Visibility.Collapsed;
        _errorText = txt;
        _container.Children.Add(_errorText);

        _control = CreateInputControl();
        _control.Width = view.Viewer.InputFieldWidth;
        _container.Children.Add(_control);
    }

    #endregion

    #region Attributes and Methods

    internal PageSettingsModel SettingsModel
    {
        get { return settingsView.Settings; }
    }

    internal int SettingId
    {
        get { return _mask; }
    }

    #region FE properties

    internal StackPanel RowPanel
    {
        get { return _container; }
    }

    internal Control InputControl
    {
        get { return _control; }
    }

    #endregion

    #region Resizing utility

    internal void SetInputWidth(double width)
    {
        _control.Width = width;
    }

    #endregion
    #region Error handling

    /// <summary>
    /// Shows the message and marks this row's setting as holding an error in the model.
    /// </summary>
    protected void ShowError(string text)
    {
        _errorText.Visibility = System.Windows.Visibility.Visible;
        _errorText.Text = text;
        SettingsModel.SetChangedFlag(_mask);
    }

    /// <summary>
    /// Hides the message and clears this row's error bit.
    /// </summary>
    protected void ClearError()
    {
        _errorText.Visibility = System.Windows.Visibility.Collapsed;
        _errorText.Text = string.Empty;
        SettingsModel.ClearChangedFlag(_mask);
    }

    #endregion
    #endregion
}

internal class OrientationRow : PageSettingRow
{
    #region Initialization

    internal OrientationRow(PageSettingsView view, int mask, string prompt)
        : base(view, mask, prompt)
    {
    }

    protected override Control CreateInputControl()
    {
        var cb = new ComboBox
        {
            Style = (System.Windows.Style)settingsView.Resources["rpCombo"],
        };
        var item = new ComboBoxItem();
        item.Content = C1_FlexViewer.Portrait;
        cb.Items.Add(item);
        item = new ComboBoxItem();
        item.Content = C1_FlexViewer.Landscape;
        cb.Items.Add(item);
        // Item 0 is portrait and item 1 is landscape; ApplyValue and LoadValue depend on this
        // order.
        cb.SelectedIndex = 0;

        cb.SelectionChanged += CmbOrientation_SelectionChanged;

        return cb;
    }

    #endregion

    #region Input Handling

    internal override void LoadValue(PageSettingsModel settings)
    {
        isUpdating = true;
        ((ComboBox)InputControl).SelectedIndex = settings.IsLandscape ? 1 : 0;
        isUpdating = false;

        // Loading a stored value also clears any error left from earlier input.
        ClearError();
    }

    protected override bool ApplyValue()
    {
        var idx = ((ComboBox)InputControl).SelectedIndex;
        // SelectedIndex is -1 when nothing is selected.
        if (idx < 0)
        {
            ShowError(C1_FlexViewer.ValueIsNotSelected);
            return false;
        }
        SettingsModel.IsLandscape = idx == 1;
        ClearError();
        return true;
    }

    private void CmbOrientation_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (isUpdating)
            return;
        ApplyValue();
    }

    #endregion
}

internal class PageSizeRow : PageSettingRow
{
    #region Initialization

    internal PageSizeRow(PageSettingsView view, int mask, string prompt)
        : base(view, mask, prompt)
    {
    }

    protected override Control CreateInputControl()
    {
        var cb = new ComboBox();
        cb.Style = (System.Windows.Style)settingsView.Resources["rpCombo"];
        var sizes = PageSettingsModel.PageSizes;
        for (var i = 0; i < sizes.Count; i++)
        {
            var item = new ComboBoxItem();
            item.Content = sizes[i].Name;
            cb.Items.Add(item);
        }
        // This selection is made before the handler is attached, so it does not write to the
        // model.
        cb.SelectedIndex = 0;

        cb.SelectionChanged += CmbSize_SelectionChanged;

        return cb;
    }

    #endregion

    #region Input Handling

    internal override void LoadValue(PageSettingsModel settings)
    {
        isUpdating = true;
        ((ComboBox)InputControl).SelectedIndex = settings.PageSizeIndex;
        isUpdating = false;

        ClearError();
    }

    protected override bool ApplyValue()
    {
        var idx = ((ComboBox)InputControl).SelectedIndex;
        if (idx < 0)
        {
            ShowError(C1_FlexViewer.ValueIsNotSelected);
            return false;
        }
        // The combo box index maps directly to the table index, because the items were built from
        // PageSizes in order.
        SettingsModel.PageSizeIndex = idx;
        ClearError();
        return true;
    }

    private void CmbSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (isUpdating)
            return;
        ApplyValue();
    }

    #endregion
}

internal class MarginRow : PageSettingRow
{
    #region Initialization

    internal MarginRow(PageSettingsView view, int mask, string prompt)
        : base(view, mask, prompt)
    {
    }

    protected override Control CreateInputControl()
    {
        var tb = new TextBox
        {
            Style = (System.Windows.Style)settingsView.Resources["rpText"],
            InputScope = new System.Windows.Input.InputScope
            {
                Names = { new System.Windows.Input.InputScopeName(System.Windows.Input.InputScopeNameValue.Number) }
            },
        };
        tb.TextChanged += txt_TextChanged;
        return tb;
    }

    #endregion

    #region Input Handling
    internal override void LoadValue(PageSettingsModel settings)
    {
        double val = 0;
        // SettingId selects which margin this row edits. A mask outside the four margin flags
        // leaves val at 0.
        switch (SettingId)
        {
            case PageSettingsModel.MarginLeftFlag:
                val = settings.LeftMargin;
                break;
            case PageSettingsModel.MarginRightFlag:
                val = settings.RightMargin;
                break;
            case PageSettingsModel.MarginTopFlag:
                val = settings.TopMargin;
                break;
            case PageSettingsModel.MarginBottomFlag:
                val = settings.BottomMargin;
                break;
        }

        isUpdating = true;
        ((TextBox)InputControl).Text = PageSettingsModel.ToInches(val).ToString("0.0###");
        isUpdating = false;
        ClearError();
    }

    /// <summary>
    /// Runs on every keystroke. An empty, unparsable or out-of-range entry leaves the model
    /// unchanged and shows an error instead.
    /// </summary>
    protected override bool ApplyValue()
    {
        double d;
        var s = ((TextBox)InputControl).Text;

        // Parsing uses the current culture, so the decimal separator depends on the user's locale.
        if (s.Length == 0 || !double.TryParse(s, out d))
        {
            if (s.Length == 0)
                ShowError(C1_FlexViewer.EmptyNotValid);
            else
                ShowError(string.Format(C1_FlexViewer.ErrorParsingNumeric, s));
            return false;
        }

        // The accepted range is 0 to 15 inches, both ends included; this is checked before
        // converting to millimeters.
        if (d < 0 || d > 15)
        {
            ShowError(C1_FlexViewer.ErrorSpacing);
            return false;
        }

        d = PageSettingsModel.ToMillimeters(d);
        var settings = SettingsModel;
        switch (SettingId)
        {
            case PageSettingsModel.MarginLeftFlag:
                settings.LeftMargin = d;
                break;
            case PageSettingsModel.MarginRightFlag:
                settings.RightMargin = d;
                break;
            case PageSettingsModel.MarginTopFlag:
                settings.TopMargin = d;
                break;
            case PageSettingsModel.MarginBottomFlag:
                settings.BottomMargin = d;
                break;
        }
        ClearError();
        return true;
    }

    void txt_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        if (isUpdating)
            return;
        ApplyValue();
    }

    #endregion
}
