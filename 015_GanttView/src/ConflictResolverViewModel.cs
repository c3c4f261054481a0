/// <summary>
/// Backs a dialog shown when a task would start on a nonworking day, offering three resolution
/// modes and a "don't ask again" choice. The constructor seeds the mode and the flag from the gantt
/// view's options and preformats the dialog texts with the view's culture. Apply writes both
/// choices back to the options, marks the dialog as applied and closes it. OnClosed then asks the
/// drag panel to resolve the conflict with the stored next working day and day count, but only when
/// Apply ran first.
/// </summary>
internal class ConflictResolverViewModel : DialogViewModel
{
    private TaskDragPanel dragPanel;
    private C1.WPF.GanttView.ResolveStartConflict resolveMode;
    private System.DateTime nextWorkingDay;
    private int days;
    private bool dontAsk;
    private bool applied;
    private string startDayText;
    private string makeWorkingText;
    private string moveNextText;
    private string remainText;

    public string DontAsk
    {
        get
        {
            // Returns the localized label for the checkbox, not its state; the state lives in
            // SaveDontAsk.
            return C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "Common", "Text_DontAsk", "Save the selection and don't ask me again");
        }
    }
    public string MakeWorking
    {
        get
        {
            return makeWorkingText;
        }
    }
    public string MoveNext
    {
        get
        {
            return moveNextText;
        }
    }
    public string TextRemain
    {
        get
        {
            return remainText;
        }
    }

    public string StartDay
    {
        get
        {
            return startDayText;
        }
    }

    public bool IsMakeWroking
    {
        get
        {
            return resolveMode.Equals(C1.WPF.GanttView.ResolveStartConflict.MakeWorking);
        }
        // The three Is* setters ignore the assigned value and just select their own mode, so
        // together they act as one radio group; each raises notifications for all three so the
        // previously selected option clears in the view.
        set
        {
            resolveMode = C1.WPF.GanttView.ResolveStartConflict.MakeWorking;
            OnPropertyChanged("IsMakeWroking");
            OnPropertyChanged("IsMoveNext");
            OnPropertyChanged("IsRemain");
        }
    }

    public bool IsMoveNext
    {
        get
        {
            return resolveMode.Equals(C1.WPF.GanttView.ResolveStartConflict.MoveToNextWorking);
        }
        set
        {
            resolveMode = C1.WPF.GanttView.ResolveStartConflict.MoveToNextWorking;
            OnPropertyChanged("IsMakeWroking");
            OnPropertyChanged("IsMoveNext");
            OnPropertyChanged("IsRemain");
        }
    }

    public bool IsRemain
    {
        get
        {
            return resolveMode.Equals(C1.WPF.GanttView.ResolveStartConflict.RemainAsIs);
        }
        set
        {
            resolveMode = C1.WPF.GanttView.ResolveStartConflict.RemainAsIs;
            OnPropertyChanged("IsMakeWroking");
            OnPropertyChanged("IsMoveNext");
            OnPropertyChanged("IsRemain");
        }
    }

    public bool SaveDontAsk
    {
        get
        {
            return dontAsk;
        }
        set
        {
            dontAsk = value;
            OnPropertyChanged("DontAsk");
        }
    }

    private ConflictResolverViewModel(C1.WPF.GanttView.C1GanttView ganttView) : base(ganttView)
    {

    }

    public ConflictResolverViewModel(C1.WPF.GanttView.C1GanttView ganttView, System.DateTime start, System.DateTime nextStart, int days, TaskDragPanel panel) : base(ganttView)
    {
        this.days = days;
        dragPanel = panel;
        nextWorkingDay = nextStart;
        resolveMode = ganttView.Options.HowToResolveStartConflict;
        // The dialog flag is the inverse of the option, so when asking is enabled the checkbox
        // starts unchecked.
        dontAsk = !ganttView.Options.AskAboutNonworkingStart;
        // Each text uses the culture's long date pattern ({0:D}); only the move-next text shows
        // nextStart, and the other three show the conflicting start date.
        startDayText = string.Format(ganttView.CultureInfo.DateTimeFormat, C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "ConflictResolverDilaog", "Text_StartDay", "You create the task with start on nonworing day. ({0:D})"), start);
        makeWorkingText = string.Format(ganttView.CultureInfo.DateTimeFormat, C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "ConflictResolverDilaog", "Text_MakeWorking", "Make {0:D} a working day"), start);
        moveNextText = string.Format(ganttView.CultureInfo.DateTimeFormat, C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "ConflictResolverDilaog", "Text_MoveNext", "Move the task to the next working day ({0:D})"), nextStart);
        remainText = string.Format(ganttView.CultureInfo.DateTimeFormat, C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "ConflictResolverDilaog", "Text_Remain", "Remain the task starting from {0:D}"), start);
    }

    internal override void Apply(object parameter)
    {
        GanttView.Options.AskAboutNonworkingStart = !SaveDontAsk;
        GanttView.Options.HowToResolveStartConflict = resolveMode;
        // Set before closing so OnClosed, which runs on any close, can tell an Apply from a
        // cancel.
        applied = true;
        CloseCommand.Execute(parameter);
    }

    internal override void OnClosed()
    {
        // By this point Apply has already stored the chosen mode in the options; closing any other
        // way skips the panel call entirely.
        if (applied)
        {
            dragPanel.ResolveStartConflict(nextWorkingDay, days);
        }

        base.OnClosed();
    }
}
