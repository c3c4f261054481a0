/// <summary>
/// Backs the progress line options dialog by editing a copy of the gantt view's progress line
/// state. Style and shape bindings write straight into that copy, while the status date toggle is
/// kept apart and only folded in by Apply. The two items-source properties build preview brushes
/// for the style and shape pickers. CanClose keeps the dialog open while a drop-down is open. Apply
/// hands the old and new states to a change action before closing.
/// </summary>
internal class ProgressLineOptionsViewModel : DialogViewModel
{
    /// <summary>
    /// A copy made in the constructor; edits here do not touch GanttView.ProgressLine until Apply
    /// executes the change action.
    /// </summary>
    private ProgressLineState nextState;
    public ProgressLineState NextState
    {
        get
        {
            return nextState;
        }
    }

    private bool isDateEnabled;

    public C1.WPF.GanttView.ProgressLineStyle Sytle
    {
        get
        {
            return nextState.LineStyle;
        }
        set
        {
            nextState.LineStyle = value;
            OnPropertyChanged("Sytle");
        }
    }

    public bool IsDateEnable
    {
        get
        {
            return isDateEnabled;
        }
        set
        {
            isDateEnabled = value;
            OnPropertyChanged("IsDateEnable");
        }
    }

    public int Shape
    {
        get
        {
            return nextState.ShapeIndex;
        }
        set
        {
            nextState.ShapeIndex = value;
            OnPropertyChanged("Shape");
        }
    }

    /// <summary>
    /// Each read builds a new list with new brushes, so a binding that re-reads gets fresh objects.
    /// </summary>
    public System.Collections.Generic.List<VisualItem> ProgressLineStyleItemsSource
    {
        get
        {
            return CreateStyleItems();
        }
    }

    public System.Collections.Generic.List<VisualItem> ProgressLineShapeItemsSource
    {
        get
        {
            return CreateShapeItems();
        }
    }

    public ProgressLineOptionsViewModel(C1.WPF.GanttView.C1GanttView ganttView) : base(ganttView)
    {
        nextState = new ProgressLineState(GanttView.ProgressLine);
        // The date checkbox starts checked only when the current line already has a status date.
        isDateEnabled = nextState.StatusDate.HasValue;
    }

    private System.Collections.Generic.List<VisualItem> CreateStyleItems()
    {
        System.Collections.Generic.List<VisualItem> items = new System.Collections.Generic.List<VisualItem>();

        foreach (C1.WPF.GanttView.ProgressLineStyle style in System.Enum.GetValues(typeof(C1.WPF.GanttView.ProgressLineStyle)))
        {
            // One item per enum value in declaration order; Value holds the enum itself, so a
            // selection maps directly onto Sytle.
            items.Add(new VisualItem() { Value = style, Visual = new System.Windows.Media.VisualBrush(CreateStyleVisual(style)) { Stretch = System.Windows.Media.Stretch.Uniform } });
        }

        return items;
    }

    private System.Collections.Generic.List<VisualItem> CreateShapeItems()
    {
        System.Collections.Generic.List<VisualItem> items = new System.Collections.Generic.List<VisualItem>();

        // Value is the bitmap index, the same number the Shape property stores in ShapeIndex, so a
        // picked item selects the bitmap at that position in ShapeBitmaps.
        for (int index = 0; index < System.Linq.Enumerable.Count(GanttBarResources.ShapeBitmaps); index++)
        {
            // Each shape bitmap is recolored black for the preview, and the image takes the
            // bitmap's own size before the brush scales it uniformly.
            System.Windows.Media.Imaging.WriteableBitmap bitmap = TimescaleHelper.ColorizeBitmap(GanttBarResources.ShapeBitmaps[index], System.Windows.Media.Colors.Black);
            System.Windows.Controls.Image image = new System.Windows.Controls.Image() { Stretch = System.Windows.Media.Stretch.Uniform, Source = bitmap, Width = bitmap.Width, Height = bitmap.Height };
            items.Add(new VisualItem() { Value = index, Visual = new System.Windows.Media.VisualBrush(image) { Stretch = System.Windows.Media.Stretch.Uniform } });
        }

        return items;
    }

    private System.Windows.Controls.Grid CreateStyleVisual(C1.WPF.GanttView.ProgressLineStyle style)
    {
        System.Windows.Controls.Grid grid = new System.Windows.Controls.Grid();
        var line = new System.Windows.Shapes.Line()
        {
            X1 = 0,
            X2 = 100,
            Stroke = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black),
            StrokeThickness = 2,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            StrokeDashCap = System.Windows.Media.PenLineCap.Round
        };
        grid.Children.Add(line);

        // None yields no visual at all and Solid keeps the plain line; the remaining cases set a
        // dash pattern on the same line.
        switch (style)
        {
            case C1.WPF.GanttView.ProgressLineStyle.None:
                return null;
            case C1.WPF.GanttView.ProgressLineStyle.Solid:
                return grid;
            case C1.WPF.GanttView.ProgressLineStyle.Dash:
                // WPF dash lengths are multiples of StrokeThickness, so with thickness 2 the
                // pattern {2, 2} draws 4-unit dashes with 4-unit gaps.
                line.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 2, 2 };
                break;
            case C1.WPF.GanttView.ProgressLineStyle.Dot:
                // A zero-length dash with round caps renders as a dot, giving dots whose centers
                // are 4 units apart.
                line.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 0, 2 };
                break;
            case C1.WPF.GanttView.ProgressLineStyle.DashDot:
                line.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 2, 2, 0, 2 };
                break;
            case C1.WPF.GanttView.ProgressLineStyle.DashDotDot:
                line.StrokeDashArray = new System.Windows.Media.DoubleCollection() { 2, 2, 0, 2, 0, 2 };
                break;
        }

        return grid;
    }

    /// <summary>
    /// Closes at most one open drop-down per call, checking date pickers, then combo boxes, then
    /// color pickers, and returns false so the dialog stays open; it returns true only when none is
    /// open.
    /// </summary>
    internal override bool CanClose(System.Windows.Controls.UserControl dialog)
    {
        C1.WPF.GanttView.ProgressLineOptions options = dialog as C1.WPF.GanttView.ProgressLineOptions;
        var openDatePickers = System.Linq.Enumerable.Where(options.GetChildren<C1.WPF.DateTimeEditors.C1DatePicker>(), p => p.IsDropDownOpen);
        var openComboBoxes = System.Linq.Enumerable.Where(options.GetChildren<System.Windows.Controls.ComboBox>(), p => p.IsDropDownOpen);
        var openColorPickers = System.Linq.Enumerable.Where(options.GetChildren<C1.WPF.Extended.C1ColorPicker>(), p => p.IsDropDownOpen);
        foreach (var datePicker in openDatePickers)
        {
            datePicker.IsDropDownOpen = false;
            return false;
        }

        foreach (var comboBox in openComboBoxes)
        {
            comboBox.IsDropDownOpen = false;
            return false;
        }

        foreach (var colorPicker in openColorPickers)
        {
            colorPicker.IsDropDownOpen = false;
            return false;
        }

        return true;
    }

    internal override void Apply(object parameter)
    {
        // Captured from the view before the change so the action receives both the old and the new
        // state.
        ProgressLineState previousState = new ProgressLineState(GanttView.ProgressLine);
        // With the date enabled, an existing status date is kept and a missing one becomes today;
        // with it disabled, the date is cleared.
        nextState.StatusDate = IsDateEnable ? nextState.StatusDate ?? System.DateTime.Today : null;
        new ProgressLineChangeAction(GanttView, previousState, nextState).Execute();
        CloseCommand.Execute(parameter);
    }
}
