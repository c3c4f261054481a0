/// <summary>
/// Holds an editable copy of six display settings of the gantt view for an options dialog. The
/// constructor reads each setting from the view, and the bound properties change only these copies.
/// Apply writes all six back and then closes the dialog, so nothing reaches the view before Apply.
/// </summary>
internal class DisplayOptionsViewModel : DialogViewModel
{
    private bool showToday;

    public bool ShowToday
    {
        get
        {
            return showToday;
        }
        set
        {
            showToday = value;
            OnPropertyChanged("ShowToday");
        }
    }

    private bool showNonworking;

    public bool ShowNonworking
    {
        get
        {
            return showNonworking;
        }
        set
        {
            showNonworking = value;
            OnPropertyChanged("ShowNonworking");
        }
    }

    private bool showLink;

    public bool ShowLink
    {
        get
        {
            return showLink;
        }
        set
        {
            showLink = value;
            OnPropertyChanged("ShowLink");
        }
    }

    private bool showStartFinish;

    public bool ShowStartFinish
    {
        get
        {
            return showStartFinish;
        }
        set
        {
            showStartFinish = value;
            OnPropertyChanged("ShowStartFinish");
        }
    }

    private bool adaptive;

    public bool Adaptive
    {
        get
        {
            return adaptive;
        }
        set
        {
            adaptive = value;
            OnPropertyChanged("Adaptive");
            // IsEnable is derived from adaptive, so its binding is notified here as well; turning
            // adaptive on disables the controls bound to IsEnable.
            OnPropertyChanged("IsEnable");
        }
    }

    public bool IsEnable
    {
        get
        {
            // True only while adaptive bar height is off, which is when a fixed BarHeight applies.
            return !adaptive;
        }
    }

    private double barHeight;

    public double BarHeight
    {
        get
        {
            return this.barHeight;
        }
        set
        {
            this.barHeight = value;
            OnPropertyChanged("BarHeight");
        }
    }

    public DisplayOptionsViewModel(C1.WPF.GanttView.C1GanttView ganttView) : base(ganttView)
    {
        showToday = ganttView.ShowToday;
        showLink = ganttView.ShowLinks;
        showNonworking = ganttView.ShowNonworkingTime;
        showStartFinish = ganttView.ShowStartFinish;
        adaptive = ganttView.AdaptiveBarHeight;
        this.barHeight = ganttView.BarHeight;
    }

    internal override void Apply(object parameter)
    {
        GanttView.ShowToday = showToday;
        GanttView.ShowLinks = showLink;
        GanttView.ShowNonworkingTime = showNonworking;
        GanttView.ShowStartFinish = showStartFinish;
        GanttView.AdaptiveBarHeight = adaptive;
        // The value is passed on as entered, with no range check here.
        GanttView.BarHeight = this.barHeight;
        CloseCommand.Execute(parameter);
    }
}
