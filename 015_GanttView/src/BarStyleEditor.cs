/*
 * Backs a dialog for editing Gantt bar styles task by task. Each selectable task gets a
 * TaskStyleGroup, and so does a default row with id -1. Each group holds cloned copies of its bar
 * styles, so dialog edits change only those copies until Apply hands every group to a
 * StyleApplyCommand. The editor keeps a current group, bar type and bar style; choosing a group or
 * a type resolves the style through UpdateCurrentBarStyle. Every style property setter changes the
 * current style, sets the edit flag and redraws the preview bitmap. An edited style joins the
 * current group's collection when another style replaces it or when Apply runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using C1.WPF;
using C1.WPF.GanttView;
using C1.WPF.Localization;

/// <summary>
/// One selectable row of the dialog: a task id, its display caption, its bar type and a private
/// copy of its bar styles. The id -1 marks the default row, which is built from the view-level
/// styles; the editor tests for -1 when it removes and resolves styles.
/// </summary>
internal class TaskStyleGroup
{
    int id;
    string caption;
    BarStyleCollection _styles;
    BarType _type;
    /// <summary>
    /// Exposed as IsEnabled and passed to StyleCollector.AddOrUpdate in Apply; nothing in this
    /// class sets it, so it starts false.
    /// </summary>
    bool _styleModified;

    public TaskStyleGroup(int id, string caption, BarType type, BarStyleCollection styles)
    {
        this.id = id;
        this.caption = caption;
        // Undefined is replaced with ManualTask, so a group never starts with an Undefined type.
        this._type = type == BarType.Undefined ? BarType.ManualTask : type;

        // Each style is cloned into a new collection that shares the source's View, so dialog
        // edits do not touch the task's or the view's own styles before Apply.
        this._styles = new BarStyleCollection();
        this._styles.View = styles.View;
        foreach (BarStyle item in styles)
        {
            this._styles.Add(item.Clone());
        }
    }

    public bool IsEnabled
    {
        get
        {
            return this._styleModified;
        }
        set
        {
            this._styleModified = value;
        }
    }

    public int TaskId
    {
        get
        {
            return this.id;
        }
    }

    public string Caption
    {
        get
        {
            return this.caption;
        }
    }

    public BarStyleCollection Styles
    {
        get
        {
            return this._styles;
        }
    }

    public BarType Type
    {
        get
        {
            return this._type;
        }
        set
        {
            this._type = value;
        }
    }
}

/// <summary>
/// View model behind the bar style options. The six combobox data properties build new lists on
/// every read, and the style properties all read and write the one current style.
/// </summary>
internal class BarStyleEditor : DialogViewModel
{
    /// <summary>
    /// Set by every style property setter and cleared whenever CurrentBarStyle changes. It decides
    /// whether the outgoing style is kept in the group (SaveCurrentBarStyle) or removed from it
    /// (CurrentTask setter).
    /// </summary>
    bool _styleEdited;
    List<TaskStyleGroup> _taskItems;
    System.Windows.Media.Imaging.WriteableBitmap _sampleImageSource;

    /// <summary>
    /// The current group, bar type and bar style form the editor's selection; the style is normally
    /// resolved from the group and type through UpdateCurrentBarStyle.
    /// </summary>
    TaskStyleGroup _currentTask;
    BarType _currentBarType;
    BarStyle _currentBarStyle;

    RelayCommand _resetCommand;

    public List<TaskStyleGroup> TaskItems
    {
        get
        {
            return this._taskItems;
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<ComboItem> BarTextData
    {
        get
        {
            return this._GetBarTextData();
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<ComboItem> BarTypeData
    {
        get
        {
            return this._GetBarTypeData();
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<VisualItem> StartEndShapeData
    {
        get
        {
            // Start and end shapes share one bitmap set and the bar body uses another; see
            // _GetShapeData for how items are built.
            return this._GetShapeData(GanttBarResources.ShapeBitmaps);
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<VisualItem> BarShapeData
    {
        get
        {
            return this._GetShapeData(GanttBarResources.BarBitmaps);
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<VisualItem> StartEndPatternData
    {
        get
        {
            // The argument is the height passed to TimescaleHelper.GetShapePattern for each
            // swatch, so start and end swatches are drawn smaller than the bar body swatches at
            // 80.
            return this._GetPatternData(30);
        }
    }

    /// <summary>
    /// The data source of comboboxes.
    /// </summary>
    public List<VisualItem> BarPatternData
    {
        get
        {
            return this._GetPatternData(80);
        }
    }

    public TaskStyleGroup CurrentTask
    {
        get
        {
            return this._currentTask;
        }
        set
        {
            // Picking the same group again does nothing: no style change, no redraw and no
            // notification.
            if (!object.ReferenceEquals(this._currentTask, value))
            {
                // If the shown style was never edited, it is removed from the group being left,
                // unless that group is the default row (-1). An edited style stays where it is.
                if (!this._styleEdited && this._currentBarStyle != null)
                {
                    if (this._currentTask.TaskId != -1)
                    {
                        this._currentTask.Styles.Remove(this._currentBarStyle);
                    }
                }
                this._currentTask = value;
                // Real task ids are positive. Such a group's own bar type is adopted, and the
                // CurrentBarType setter then resolves the style. The default row keeps the current
                // bar type and only resolves the style for it.
                if (this._currentTask.TaskId > 0)
                {
                    this.CurrentBarType = this._currentTask.Type;
                }
                else
                {
                    this.UpdateCurrentBarStyle();
                }

                // Redraws even when the resolved style is the same instance as before, so the
                // preview always matches the newly chosen group.
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public BarType CurrentBarType
    {
        get
        {
            return this._currentBarType;
        }
        set
        {
            // No equality check: assigning the same type again still resolves the style again and
            // raises the change.
            this._currentBarType = value;
            this.UpdateCurrentBarStyle();
            this.RaisePropertyChanged();
        }
    }

    public BarStyle CurrentBarStyle
    {
        get
        {
            return this._currentBarStyle;
        }
        set
        {
            // Reference comparison, so only a different style instance triggers the save, the
            // notifications and the redraw.
            if (this._currentBarStyle != value)
            {
                // Must run before the field changes, because SaveCurrentBarStyle works on the
                // outgoing style and on whichever group is current at that moment.
                this.SaveCurrentBarStyle();

                this._currentBarStyle = value;

                this.RaisePropertyChanged("CurrentBarStyle");

                // Notifies every bound style field, so the controls show the values of the new
                // style.
                this.UpdateChildProperty();

                this.DrawSample();

                // The height properties are raised here because UpdateChildProperty leaves them
                // out. A bound read of CurrentBarHeight also redraws the sample through its
                // getter.
                this.RaisePropertyChanged("AdaptiveBarHeight");
                this.RaisePropertyChanged("UseCommonHeight");
                this.RaisePropertyChanged("CurrentBarHeight");

                // Cleared after the save step, so the incoming style starts as unedited and is
                // dropped on a group switch unless a setter changes it first.
                this._styleEdited = false;
            }
        }
    }

    public System.Windows.Media.Imaging.WriteableBitmap SampleImageSource
    {
        get
        {
            return this._sampleImageSource;
        }
        set
        {
            this._sampleImageSource = value;
            this.RaisePropertyChanged();
        }
    }

    #region StyleProperties

    /// <summary>
    /// Every style property below follows one pattern. The getter reads the current style. The
    /// setter acts only on a real change: it marks the style edited, writes the value, redraws the
    /// preview and raises its own change. All of them dereference _currentBarStyle, so a style must
    /// be resolved before bindings read them.
    /// </summary>
    public int StartShape
    {
        get
        {
            return this._currentBarStyle.StartShape;
        }
        set
        {
            if (this._currentBarStyle.StartShape != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.StartShape = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public int EndShape
    {
        get
        {
            return this._currentBarStyle.EndShape;
        }
        set
        {
            if (this._currentBarStyle.EndShape != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.EndShape = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public int BarShape
    {
        get
        {
            return (int)this._currentBarStyle.BarShape;
        }
        set
        {
            if ((int)this._currentBarStyle.BarShape != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BarShape = (C1.WPF.GanttView.BarShape)value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public HatchPattern StartHatchPattern
    {
        get
        {
            return this._currentBarStyle.StartPattern;
        }
        set
        {
            if (this._currentBarStyle.StartPattern != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.StartPattern = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public HatchPattern EndHatchPattern
    {
        get
        {
            return this._currentBarStyle.EndPattern;
        }
        set
        {
            if (this._currentBarStyle.EndPattern != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.EndPattern = value;
                this.DrawSample();
                this.RaisePropertyChanged("EndHatchPattern");
            }
        }
    }

    public HatchPattern BarHatchPattern
    {
        get
        {
            return this._currentBarStyle.BarPattern;
        }
        set
        {
            if (this._currentBarStyle.BarPattern != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BarPattern = value;
                this.DrawSample();
                this.RaisePropertyChanged("BarHatchPattern");
            }
        }
    }

    public Color StartShapeColor
    {
        get
        {
            return this._currentBarStyle.StartColor;
        }
        set
        {
            if (this._currentBarStyle.StartColor != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.StartColor = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public Color EndShapeColor
    {
        get
        {
            return this._currentBarStyle.EndColor;
        }
        set
        {
            if (this._currentBarStyle.EndColor != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.EndColor = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    public Color BarShapeColor
    {
        get
        {
            return this._currentBarStyle.BarColor;
        }
        set
        {
            if (this._currentBarStyle.BarColor != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BarColor = value;
                this.DrawSample();
                this.RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// No direct redraw here. Raising CurrentBarHeight makes a bound reader call its getter, and
    /// that getter calls DrawSample.
    /// </summary>
    public bool AdaptiveBarHeight
    {
        get
        {
            return this._currentBarStyle.AdaptiveBarHeight;
        }
        set
        {
            if (this._currentBarStyle.AdaptiveBarHeight != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.AdaptiveBarHeight = value;
                this.RaisePropertyChanged("AdaptiveBarHeight");
                this.RaisePropertyChanged("CurrentBarHeight");
            }
        }
    }

    /// <summary>
    /// Same as AdaptiveBarHeight: any height shown may depend on this flag, so CurrentBarHeight is
    /// raised too.
    /// </summary>
    public bool UseCommonHeight
    {
        get
        {
            return this._currentBarStyle.UseCommonBarHeightSettings;
        }
        set
        {
            if (this._currentBarStyle.UseCommonBarHeightSettings != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.UseCommonBarHeightSettings = value;
                this.RaisePropertyChanged("UseCommonHeight");
                this.RaisePropertyChanged("CurrentBarHeight");
            }
        }
    }

    /// <summary>
    /// The getter redraws the preview on every read, so the sample follows height changes that
    /// arrive through AdaptiveBarHeight, UseCommonHeight or a new style. The setter itself does not
    /// redraw.
    /// </summary>
    public double CurrentBarHeight
    {
        get
        {
            this.DrawSample();
            return this._currentBarStyle.BarHeight;
        }
        set
        {
            if (this._currentBarStyle.BarHeight != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BarHeight = value;
                this.RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// The eight text slots map to the style's first and second text for each side. Each setter
    /// also raises the matching combined Bar*Text caption, so the summary label updates.
    /// </summary>
    public C1.GanttView.BaseColumn LeftText
    {
        get
        {
            return this._currentBarStyle.LeftText1;
        }
        set
        {
            if (this._currentBarStyle.LeftText1 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.LeftText1 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarLeftText");
            }
        }
    }

    public C1.GanttView.BaseColumn LeftBracketText
    {
        get
        {
            return this._currentBarStyle.LeftText2;
        }
        set
        {
            if (this._currentBarStyle.LeftText2 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.LeftText2 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarLeftText");
            }
        }
    }

    public C1.GanttView.BaseColumn RightText
    {
        get
        {
            return this._currentBarStyle.RightText1;
        }
        set
        {
            if (this._currentBarStyle.RightText1 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.RightText1 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarRightText");
            }
        }
    }

    public C1.GanttView.BaseColumn RightBracketText
    {
        get
        {
            return this._currentBarStyle.RightText2;
        }
        set
        {
            if (this._currentBarStyle.RightText2 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.RightText2 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarRightText");
            }
        }
    }

    public C1.GanttView.BaseColumn TopText
    {
        get
        {
            return this._currentBarStyle.TopText1;
        }
        set
        {
            if (this._currentBarStyle.TopText1 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.TopText1 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarTopText");
            }
        }
    }

    public C1.GanttView.BaseColumn TopBracketText
    {
        get
        {
            return this._currentBarStyle.TopText2;
        }
        set
        {
            if (this._currentBarStyle.TopText2 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.TopText2 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarTopText");
            }
        }
    }

    public C1.GanttView.BaseColumn BottomText
    {
        get
        {
            return this._currentBarStyle.BottomText1;
        }
        set
        {
            if (this._currentBarStyle.BottomText1 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BottomText1 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarBottomText");
            }
        }
    }

    public C1.GanttView.BaseColumn BottomBracketText
    {
        get
        {
            return this._currentBarStyle.BottomText2;
        }
        set
        {
            if (this._currentBarStyle.BottomText2 != value)
            {
                this._styleEdited = true;
                this._currentBarStyle.BottomText2 = value;
                this.RaisePropertyChanged();
                this.RaisePropertyChanged("BarBottomText");
            }
        }
    }

    /// <summary>
    /// Joins both captions as main followed by the bracket caption in parentheses. For example,
    /// LeftText "Name" and bracket "Start" give "Name (Start)"; a bracket alone gives " (Start)";
    /// neither gives an empty string.
    /// </summary>
    public string BarLeftText
    {
        get
        {
            string result = "";
            if (this.LeftText != null)
            {
                result = this.LeftText.Caption;
            }
            if (this.LeftBracketText != null)
            {
                result = result + " (" + this.LeftBracketText.Caption + ")";
            }
            return result;
        }
    }

    /// <summary>
    /// Same combination as BarLeftText, built from the right slots.
    /// </summary>
    public string BarRightText
    {
        get
        {
            string result = "";
            if (this.RightText != null)
            {
                result = this.RightText.Caption;
            }
            if (this.RightBracketText != null)
            {
                result = result + " (" + this.RightBracketText.Caption + ")";
            }
            return result;
        }
    }

    /// <summary>
    /// Same combination as BarLeftText, built from the top slots.
    /// </summary>
    public string BarTopText
    {
        get
        {
            string result = "";
            if (this.TopText != null)
            {
                result = this.TopText.Caption;
            }
            if (this.TopBracketText != null)
            {
                result = result + " (" + this.TopBracketText.Caption + ")";
            }
            return result;
        }
    }

    /// <summary>
    /// Same combination as BarLeftText, built from the bottom slots.
    /// </summary>
    public string BarBottomText
    {
        get
        {
            string result = "";
            if (this.BottomText != null)
            {
                result = this.BottomText.Caption;
            }
            if (this.BottomBracketText != null)
            {
                result = result + " (" + this.BottomBracketText.Caption + ")";
            }
            return result;
        }
    }

    public RelayCommand ResetCommand
    {
        get
        {
            return this._resetCommand;
        }
    }


    #endregion StyleProperties

    /// <summary>
    /// Initialize builds the groups and resolves the first style before the reset command exists,
    /// so DrawSample and the style properties have a style to work on.
    /// </summary>
    public BarStyleEditor(C1GanttView view, bool showMilestone)
        : base(view)
    {
        this.Initialize(showMilestone);
        this._resetCommand = new RelayCommand(this.ResetBarStyle);
    }

    private void Initialize(bool showMilestone)
    {
        this._styleEdited = false;
        this._taskItems = new List<TaskStyleGroup>();

        // The default row is added first, with id -1, from the view-level styles, so GetByID(-1)
        // always finds it.
        TaskStyleGroup row = new TaskStyleGroup(-1, C1Localizer.GetString("C1.WPF.GanttView.4", "BarStylesDilaog", "Text_ProjectDefaultTaskName", "(Default)", null), BarType.ManualTask, this.View.BarStyles);
        this._taskItems.Add(row);
        foreach (C1.GanttView.BaseTask task in this.View.Project.Tasks)
        {
            // Summary, blank and uninitialized tasks get no row.
            if (task is SummaryTask2 || task is BlankTask || !task.Initialized)
            {
                continue;
            }

            TaskStyleGroup item = new TaskStyleGroup(task.ID, string.IsNullOrEmpty(task.Name) ?
                 C1Localizer.GetString("C1.WPF.GanttView.4", "BarStylesDilaog", "Text_EmptyTaskName", "<no name>", null) : task.Name, task.ActualBarType, task.BarStyles);

            this._taskItems.Add(item);
        }

        C1.GanttView.Task selectedTask = this.View.SelectedTask;
        // The selected task is used only if it passes the same filter as the rows; otherwise the
        // default row (-1) is selected.
        int taskID = selectedTask != null && selectedTask.Initialized &&
                     !(selectedTask is SummaryTask2) && !(selectedTask is BlankTask) ? selectedTask.ID : -1;

        // Written to the field, not the property, so the CurrentTask setter's removal and type
        // switch do not run on an editor that has no style yet.
        this._currentTask = this.GetByID(taskID);
        BarType type = selectedTask != null ? selectedTask.ActualBarType : BarType.Undefined;
        // showMilestone forces Milestone. Otherwise the selected task's actual type is used, and
        // Undefined falls back to ManualTask; with no selected task the type is Undefined, so
        // ManualTask is used.
        this._currentBarType = showMilestone ? BarType.Milestone : (type == BarType.Undefined ? BarType.ManualTask : type);
        // _currentBarStyle is still null here, so the save step in the CurrentBarStyle setter does
        // nothing.
        this.UpdateCurrentBarStyle();
    }

    /// <summary>
    /// Linear search that returns the first group with the id, or null when none matches.
    /// </summary>
    private TaskStyleGroup GetByID(int taskID)
    {
        foreach (TaskStyleGroup item in this._taskItems)
        {
            if (item.TaskId.Equals(taskID))
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps only an edited style. It is added to the current group unless the group already holds
    /// that instance, so a style taken from a fallback becomes part of the group once edited.
    /// Called before the style changes and at the start of Apply.
    /// </summary>
    private void SaveCurrentBarStyle()
    {
        if (this._styleEdited && this._currentBarStyle != null)
        {
            if (!this._currentTask.Styles.Contains(this._currentBarStyle))
            {
                this._currentTask.Styles.Add(this._currentBarStyle);
            }
        }
    }

    private void UpdateCurrentBarStyle()
    {
        // The group's own style for the current type comes first; IndexOf gives -1 when the group
        // has none.
        int index = this.CurrentTask.Styles.IndexOf(this.CurrentBarType);
        if (index >= 0)
        {
            this.CurrentBarStyle = this.CurrentTask.Styles[index];
        }
        else
        {
            // Without one, SearchStyle supplies a clone or a predefined style. That style is not
            // added to the group until it is edited and then replaced or applied.
            this.CurrentBarStyle = SearchStyle();
        }
    }

    /// <summary>
    /// Renders the current style into a GDI bitmap 130 wide and as tall as the bar height,
    /// truncated to an int (12.6 becomes 12). It encodes the bitmap as PNG into memory and
    /// publishes it as a WriteableBitmap through SampleImageSource.
    /// </summary>
    private void DrawSample()
    {
        Rectangle tmpRectangle = new Rectangle();

        this._currentBarStyle.DrawBar(ref tmpRectangle);
        System.Drawing.Bitmap bmp = this._currentBarStyle.DrawBar(130, (int)this._currentBarStyle.BarHeight);

        var bitmap = new System.Windows.Media.Imaging.BitmapImage();
        var stream = new System.IO.MemoryStream();
        bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
        bitmap.BeginInit();
        bitmap.StreamSource = stream;
        bitmap.EndInit();
        this.SampleImageSource = new System.Windows.Media.Imaging.WriteableBitmap(bitmap);
    }

    /// <summary>
    /// Raised after a style switch so that each bound style field, including the combined texts,
    /// reads the new style. The height properties are raised by the caller.
    /// </summary>
    private void UpdateChildProperty()
    {
        this.RaisePropertyChanged("StartShapeColor");
        this.RaisePropertyChanged("EndShapeColor");
        this.RaisePropertyChanged("BarShapeColor");
        this.RaisePropertyChanged("StartShape");
        this.RaisePropertyChanged("EndShape");
        this.RaisePropertyChanged("BarShape");
        this.RaisePropertyChanged("StartHatchPattern");
        this.RaisePropertyChanged("EndHatchPattern");
        this.RaisePropertyChanged("BarHatchPattern");

        this.RaisePropertyChanged("LeftText");
        this.RaisePropertyChanged("LeftBracketText");
        this.RaisePropertyChanged("BarLeftText");
        this.RaisePropertyChanged("RightText");
        this.RaisePropertyChanged("RightBracketText");
        this.RaisePropertyChanged("BarRightText");
        this.RaisePropertyChanged("TopText");
        this.RaisePropertyChanged("TopBracketText");
        this.RaisePropertyChanged("BarTopText");
        this.RaisePropertyChanged("BottomText");
        this.RaisePropertyChanged("BottomBracketText");
        this.RaisePropertyChanged("BarBottomText");
    }

    /// <summary>
    /// Resolution order: the task's own styles, then the view-level styles, each cloned, then the
    /// view's predefined style for the type. For the default row, when no task is found for id -1,
    /// the project summary's styles are searched first.
    /// </summary>
    private BarStyle SearchStyle()
    {
        C1.GanttView.BaseTask task = this.View.Project.Tasks.GetTask(this._currentTask.TaskId);
        if (task == null && this._currentTask.TaskId == -1)
            task = this.View.Project.ProjectSummary;

        BarStyle style = task.BarStyles.Search(this._currentBarType);
        if (null != style)
        {
            return style.Clone();
        }
        style = this.View.BarStyles.Search(this._currentBarType);
        if (style != null)
        {
            return style.Clone();
        }
        else
        {
            // The predefined style is returned as is, without a Clone call.
            return this.View.GetPredefinedBarStyle(this._currentBarType);
        }
    }

    private List<ComboItem> _GetBarTextData()
    {
        List<ComboItem> list = new List<ComboItem>();
        // A first entry with an empty name and a null value lets the user clear a text slot.
        list.Add(new ComboItem() { Name = string.Empty, Value = null });

        foreach (C1.GanttView.BaseColumn item in this.View.Columns)
        {
            // Columns whose caption has zero or one character are left out.
            if (item.Caption.Length > 1)
            {
                list.Add(new ComboItem() { Name = item.Caption, Value = item });
            }
        }
        return list;
    }

    private List<ComboItem> _GetBarTypeData()
    {
        // Sixteen bar types, each named by a localized string with an English default that is used
        // when no translation is found.
        List<ComboItem> list = new List<ComboItem>() {
                                                 new ComboItem() {Value = BarType.AutoTask, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_AutoTask", "Auto Scheduled", null)},
                                                 new ComboItem() {Value = BarType.ManualTask, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_ManualTask", "Manually Scheduled", null)},
                                                 new ComboItem() {Value = BarType.Progress, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_Progress", "Progress Bar", null)},
                                                 new ComboItem() {Value = BarType.SummaryProgress, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_SummaryProgress", "Summary Progress Bar", null)},
                                                 new ComboItem() {Value = BarType.GroupTask, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_GroupTask", "Group Task", null)},
                                                 new ComboItem() {Value = BarType.SummaryTask, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_SummaryTask", "Summary", null)},
                                                 new ComboItem() {Value = BarType.ProjectSummary, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_ProjectSummary", "Project Summary", null)},
                                                 new ComboItem() {Value = BarType.Milestone, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_Milestone", "Milestone", null)},
                                                 new ComboItem() {Value = BarType.Deadline, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_Deadline", "Deadline", null)},
                                                 new ComboItem() {Value = BarType.DurationOnly, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_DurationOnly", "Duration Only", null)},
                                                 new ComboItem() {Value = BarType.DurationOnlyMilestone, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_DurationOnlyMilestone", "Duration Only (Milestone)", null)},
                                                 new ComboItem() {Value = BarType.StartOnly, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_StartOnly", "Start Only", null)},
                                                 new ComboItem() {Value = BarType.FinishOnly, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_FinishOnly", "Finish Only", null)},
                                                 new ComboItem() {Value = BarType.InactiveTask, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_InactiveTask", "Inactive Task", null)},
                                                 new ComboItem() {Value = BarType.InactiveMilestone, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_InactiveMilestone", "Inactive Milestone", null)},
                                                 new ComboItem() {Value = BarType.InactiveSummary, Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "BarType_InactiveSummary", "Inactive Summary", null)}
                                             };
        return list;
    }

    private List<VisualItem> _GetPatternData(int height)
    {
        List<VisualItem> data = new List<VisualItem>();
        // One swatch per HatchPattern value, in enum order. Each pairs the value with a
        // VisualBrush of its preview image, sized to the bitmap.
        foreach (var item in Enum.GetValues(typeof(HatchPattern)))
        {
            var bmp = TimescaleHelper.GetShapePattern((HatchPattern)item, height);
            System.Windows.Controls.Image img = new System.Windows.Controls.Image()
            {
                Stretch = System.Windows.Media.Stretch.Uniform,
                Source = bmp,
                Width = bmp.Width,
                Height = bmp.Height,
            };

            data.Add(new VisualItem()
            {
                Value = (HatchPattern)item,
                Visual = new System.Windows.Media.VisualBrush(img) { Stretch = System.Windows.Media.Stretch.Uniform }
            });
        }
        return data;
    }

    private List<VisualItem> _GetShapeData(System.Drawing.Bitmap[] shapes)
    {
        List<VisualItem> data = new List<VisualItem>();
        for (int i = 0; i < shapes.Count(); i++)
        {
            // Items 23 and 24 show each other's bitmap but keep their own index as the value. For
            // example, i = 23 draws shapes[24] yet selects shape 23.
            int shapeIndex = i.Equals(23) || i.Equals(24) ? (i.Equals(23) ? 24 : 23) : i;
            // Each shape is colorized black for the list, whatever colors the current style uses.
            var bmp = TimescaleHelper.ColorizeBitmap(shapes[shapeIndex], Colors.Black);
            System.Windows.Controls.Image img = new System.Windows.Controls.Image()
            {
                Stretch = System.Windows.Media.Stretch.Uniform,
                Source = bmp,
                Width = bmp.Width,
                Height = bmp.Height,
            };

            data.Add(new VisualItem()
            {
                Value = i,
                Visual = new System.Windows.Media.VisualBrush(img) { Stretch = System.Windows.Media.Stretch.Uniform }
            });
        }
        return data;
    }

    /// <summary>
    /// Bound to ResetCommand. It removes and disposes the group's own style for the current type,
    /// then shows a new default style for that type.
    /// </summary>
    void ResetBarStyle()
    {
        if (this.CurrentTask != null)
        {
            int index = this._currentTask.Styles.IndexOf(this._currentBarType);
            if (index >= 0)
            {
                BarStyle oldStyle = this._currentTask.Styles[index];
                this._currentTask.Styles.RemoveAt(index);
                oldStyle.Dispose();
            }

            BarStyle newBarStyle;
            // The default row (id -1 with no task of that id) gets the predefined style. A task
            // row gets a clone of the view-level style, or of the predefined style when the view
            // has none. The new style is not in the group until edited.
            if (this.View.Tasks.Search(this._currentTask.TaskId) == null && this._currentTask.TaskId == -1)
            {
                newBarStyle = this.View.GetPredefinedBarStyle(this._currentBarType);
            }
            else
            {
                newBarStyle = this.View.BarStyles.Search(this._currentBarType);
                if (newBarStyle == null)
                    newBarStyle = this.View.GetPredefinedBarStyle(this._currentBarType);
                newBarStyle = newBarStyle.Clone();
            }

            // A style without a View gets this editor's view before it is assigned and drawn.
            if (newBarStyle.View == null)
                newBarStyle.SetView(this.View);
            // The edit flag is cleared first, so the setter does not save the outgoing style and
            // the disposed old style is not re-added to the group.
            this._styleEdited = false;
            this.CurrentBarStyle = newBarStyle;
        }
    }

    internal override void Apply(object parameter)
    {
        // The pending edit is saved first so that the last edited style is in its group before the
        // groups are collected.
        this.SaveCurrentBarStyle();

        // Old values are captured from the view before any change. New values come from each
        // group's styles, task id and IsEnabled flag.
        var containerOldValues = new StyleCollector(this.View);
        var containerNewValues = new StyleCollector();

        foreach (var item in this.TaskItems)
        {
            containerNewValues.AddOrUpdate(item.Styles, item.TaskId, item.IsEnabled);
        }
        var cmd = new StyleApplyCommand(this.View, containerOldValues, containerNewValues);
        // The command runs before the dialog closes, so the view has the new styles when the close
        // takes effect.
        cmd.Execute();

        this.CloseCommand.Execute(parameter);
    }

    /// <summary>
    /// While a dropdown in the options content is open, a close request closes that dropdown and
    /// returns false instead of closing the dialog. Only the first open one found is closed per
    /// call, checked in this order: C1 comboboxes, then standard comboboxes, then color pickers.
    /// </summary>
    internal override bool CanClose(System.Windows.Controls.UserControl content)
    {
        BarStyleOptions options = content as BarStyleOptions;
        if (options != null)
        {
            var comboboxs = options.GetChildren<C1.WPF.C1ComboBox>().Where(c => c.IsDropDownOpen == true);

            var systemComboBoxes = options.GetChildren<System.Windows.Controls.ComboBox>().Where(c => c.IsDropDownOpen == true);

            var colorpicks = options.GetChildren<C1.WPF.Extended.C1ColorPicker>().Where(c => c.IsDropDownOpen == true);

            foreach (var box in comboboxs)
            {
                box.IsDropDownOpen = false;
                return false;
            }
            foreach (var box in systemComboBoxes)
            {
                box.IsDropDownOpen = false;
                return false;
            }
            foreach (var box in colorpicks)
            {
                box.IsDropDownOpen = false;
                return false;
            }
            return true;
        }
        // Content that is not BarStyleOptions follows the base class rule.
        return base.CanClose(content);
    }
}
