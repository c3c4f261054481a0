/*
 * Drives the enabled state and faded look of the grid's context-menu items. The constructor builds
 * one RelayCommand per menu action. Each command casts its command parameter to C1GanttView and
 * calls the matching view method, so a binding must pass the view itself as the parameter.
 * UpdateState overrides the base hook: it reads the view's selection, sort and read-only flags,
 * sets each command's CanExecute, and copies the result into opacity properties that raise
 * PropertyChanged only when a value really changes. Nothing here recomputes that state on its own,
 * so UpdateState has to be called again whenever those flags change.
 */
namespace C1.WPF.GanttView 
{
  using System.Windows.Input;
  using C1.GanttView;

  internal class GridViewContextMenuViewModel : NotifyPropertyChangedBase
  {
    /// <summary>
    /// The commands are created once and never replaced, so the getter properties below need no
    /// change notification. A parameter that is not a C1GanttView makes the cast throw only when
    /// the command runs.
    /// </summary>
    public GridViewContextMenuViewModel()
    {
      // The selected task is read when the command executes, not at construction, and UpdateState
      // enables this command only while a selection exists.
      this._scrollToTask = new RelayCommand((g) => ((C1GanttView)g).ScrollToTask(((C1GanttView)g).SelectedTask));
      this._addTask = new RelayCommand((g) => ((C1GanttView)g).AddTask());
      this._addBlankRow = new RelayCommand((g) => ((C1GanttView)g).AddBlankRow());
      this._deleteTask = new RelayCommand((g) => ((C1GanttView)g).DeleteTask());
      this._moveTaskUp = new RelayCommand((g) => ((C1GanttView)g).MoveTaskUp());
      this._moveTaskDown = new RelayCommand((g) => ((C1GanttView)g).MoveTaskDown());
      this._taskInfo = new RelayCommand((g) => ((C1GanttView)g).ShowTaskInfoDialog(TaskInfoKind.Default));
      this._gridColumns = new RelayCommand((g) => ((C1GanttView)g).ShowGridColumnsDialog());
      this._fieldStyle = new RelayCommand((g) => ((C1GanttView)g).ShowFieldStylesDialog());
      this._addSummary = new RelayCommand((g) => ((C1GanttView)g).AddSummaryTask());
    }
    /// <summary>
    /// UpdateState never sets this command's CanExecute, so it keeps whatever state RelayCommand
    /// gives it.
    /// </summary>
    public ICommand ShowGridColumnsDialogCommand { get => _gridColumns; }

    public ICommand ScrollToTaskCommand { get => _scrollToTask; }

    public ICommand AddTaskCommand { get => _addTask; }

    public ICommand AddBlankRowCommand { get => _addBlankRow; }

    public ICommand DeleteTaskCommand {get => _deleteTask; }

    public ICommand MoveTaskUpCommand { get => _moveTaskUp; }

    public ICommand MoveTaskDownCommand { get => _moveTaskDown; }

    public ICommand ShowTaskInfoDialogCommand { get => _taskInfo; }

    public ICommand ShowFieldStylesDialogCommand { get => _fieldStyle; }

    public ICommand AddSummaryTaskCommand { get => _addSummary; }

    /// <summary>
    /// UpdateState sets each opacity to 1 for an available item and 0.5 for an unavailable one; all
    /// of them start at 1.
    /// </summary>
    private double _scrollToTaskOpacity = 1;
    public double ScrollToTaskOpacity
    {
      get
      {
        return this._scrollToTaskOpacity;
      }
      set
      {
        // Comparing before assigning stops repeated UpdateState calls with unchanged state from
        // raising PropertyChanged; every opacity setter below uses the same guard.
        if (this._scrollToTaskOpacity != value)
        {
          this._scrollToTaskOpacity = value;
          this.RaisePropertyChanged("ScrollToTaskOpacity");
        }
      }
    }

    private double _addTaskOpacity = 1;
    public double AddTaskOpacity
    {
      get
      {
        return this._addTaskOpacity;
      }
      set
      {
        if (this._addTaskOpacity != value)
        {
          this._addTaskOpacity = value;
          this.RaisePropertyChanged("AddTaskOpacity");
        }
      }
    }

    private double _addBlankRowOpacity = 1;
    public double AddBlankRowOpacity
    {
      get
      {
        return this._addBlankRowOpacity;
      }
      set
      {
        if (this._addBlankRowOpacity != value)
        {
          this._addBlankRowOpacity = value;
          this.RaisePropertyChanged("AddBlankRowOpacity");
        }
      }
    }

    private double _deleteTaskOpacity = 1;
    public double DeleteTaskOpacity
    {
      get
      {
        return this._deleteTaskOpacity;
      }
      set
      {
        if (this._deleteTaskOpacity != value)
        {
          this._deleteTaskOpacity = value;
          this.RaisePropertyChanged("DeleteTaskOpacity");
        }
      }
    }

    private double _moveTaskUpOpacity = 1;
    public double MoveTaskUpOpacity
    {
      get
      {
        return this._moveTaskUpOpacity;
      }
      set
      {
        if (this._moveTaskUpOpacity != value)
        {
          this._moveTaskUpOpacity = value;
          this.RaisePropertyChanged("MoveTaskUpOpacity");
        }
      }
    }

    private double _moveTaskDownOpacity = 1;
    public double MoveTaskDownOpacity
    {
      get
      {
        return this._moveTaskDownOpacity;
      }
      set
      {
        if (this._moveTaskDownOpacity != value)
        {
          this._moveTaskDownOpacity = value;
          this.RaisePropertyChanged("MoveTaskDownOpacity");
        }
      }
    }

    private double _showTaskInfoOpacity = 1;
    public double ShowTaskInfoOpacity
    {
      get
      {
        return this._showTaskInfoOpacity;
      }
      set
      {
        if (this._showTaskInfoOpacity != value)
        {
          this._showTaskInfoOpacity = value;
          this.RaisePropertyChanged("ShowTaskInfoOpacity");
        }
      }
    }

    private double _showFieldStylesOpacity = 1;
    public double ShowFieldStylesOpacity
    {
      get
      {
        return this._showFieldStylesOpacity;
      }
      set
      {
        if (this._showFieldStylesOpacity != value)
        {
          this._showFieldStylesOpacity = value;
          this.RaisePropertyChanged("ShowFieldStylesOpacity");
        }
      }
    }
    private double _addSummaryOpacity = 1;
    public double AddSummaryOpacity
    {
      get
      {
        return this._addSummaryOpacity;
      }
      set
      {
        if (this._addSummaryOpacity != value)
        {
          this._addSummaryOpacity = value;
          this.RaisePropertyChanged("AddSummaryOpacity");
        }
      }
    }


    /// <summary>
    /// Backing fields for the command getters, each assigned once in the constructor.
    /// </summary>
    private ICommand _gridColumns;
    private ICommand _scrollToTask;
    private ICommand _addTask;
    private ICommand _deleteTask;
    private ICommand _addBlankRow;
    private ICommand _moveTaskUp;
    private ICommand _moveTaskDown;
    private ICommand _taskInfo;
    private ICommand _fieldStyle;
    private ICommand _addSummary;

    public override void UpdateState(C1GanttView ganttView)
    {
      // SelectedTask may be null; every later use of task is guarded by isSelected or by
      // short-circuit evaluation.
      Task task = ganttView.SelectedTask;
      bool isSelected = task != null;
      // The !isSelected term keeps task.Initialized from being read on null. An uninitialized task
      // counts as editable even if it is a BlankTask or SummaryTask2; only initialized blank or
      // summary rows block editing.
      bool notBlankOrSummary = !isSelected || !task.Initialized || (!(task is BlankTask) && !(task is SummaryTask2));
      bool enabled = !ganttView.IsSortApplied;
      // Despite its name, readonlyMode is true when the view is editable.
      bool readonlyMode = !ganttView.ReadOnly;
      bool addAvailable = readonlyMode && enabled;
      // Adding needs an editable, unsorted view, and moving also needs a selection. Editing
      // ignores sorting, so with a sort applied a selected ordinary task can still be deleted but
      // not moved.
      bool moveAvailable = isSelected && addAvailable;
      bool editAvailable = isSelected && readonlyMode && notBlankOrSummary;
      bool taskHasLines = moveAvailable;
      // A reference comparison with the project summary row, which is never allowed to move up or
      // down even when moving is otherwise allowed.
      bool taskIsProject = task == ganttView.ProjectSummary;
      bool taskIsProjectStep = taskHasLines && !taskIsProject;

      ((RelayCommand)this.AddTaskCommand).CanExecute = addAvailable;
      ((RelayCommand)this.DeleteTaskCommand).CanExecute = editAvailable;
      ((RelayCommand)this.AddBlankRowCommand).CanExecute = addAvailable;
      ((RelayCommand)this.MoveTaskUpCommand).CanExecute = taskIsProjectStep;
      ((RelayCommand)this.MoveTaskDownCommand).CanExecute = taskIsProjectStep;
      ((RelayCommand)this.ShowTaskInfoDialogCommand).CanExecute = editAvailable;
      ((RelayCommand)this.ShowFieldStylesDialogCommand).CanExecute = editAvailable;
      ((RelayCommand)this.AddSummaryTaskCommand).CanExecute = addAvailable;
      ((RelayCommand)this.ScrollToTaskCommand).CanExecute = isSelected;
      // Chained assignment passes the same value to all three setters, and each raises its own
      // PropertyChanged only if its value changed. Example: in an editable, unsorted view with an
      // initialized SummaryTask2 selected, addAvailable is true, editAvailable is false, and
      // taskIsProjectStep is true unless that task is ProjectSummary. The add and move items
      // therefore show at 1, while delete, task info and field styles fade to 0.5.
      AddBlankRowOpacity = this.AddTaskOpacity = this.AddSummaryOpacity = addAvailable ? 1 : 0.5;
      ShowTaskInfoOpacity = this.ShowFieldStylesOpacity = this.DeleteTaskOpacity = editAvailable ? 1 : 0.5;
      MoveTaskUpOpacity = MoveTaskDownOpacity = taskIsProjectStep ? 1 : 0.5;
      ScrollToTaskOpacity = isSelected ? 1 : 0.5;
    }
  }
}
