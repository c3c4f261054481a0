/*
 * Exposes the toolbar's actions as ICommand properties for data binding. These cover save, load,
 * undo, redo, printing, grouping, filtering, sorting, task editing, the project and style dialogs,
 * resources, the progress line, zoom, and MS Project XML import and export. The constructor builds
 * every command as a RelayCommand whose action casts the command parameter to C1GanttView and
 * forwards to one view method, so the toolbar must pass the view as the parameter. Unlike the
 * context-menu model, this class has no base class, no UpdateState and no change notification, and
 * it never sets CanExecute on any command.
 */
namespace C1.WPF.GanttView
{
  using System.Windows.Input;
  using Microsoft.Win32;
  using C1.GanttView;
  using System.ComponentModel;
  using C1.WPF.Localization;

  /// <summary>
  /// The class holds no state besides the commands and captures no view, so one instance can serve
  /// whichever view is passed as the parameter.
  /// </summary>
  internal class ToolBarViewModel
  {
    /// <summary>
    /// XAML binding paths refer to these property names as strings, so renaming one still compiles
    /// but leaves the bound control without its command.
    /// </summary>
    public ICommand SaveCommand { get => _save; }
    public ICommand LoadCommand { get => _load; }

    public ICommand UndoCommand { get => _undo; }
    public ICommand RedoCommand { get => _redo; }

    public ICommand ShowGridColumnsDialogCommand { get => _gridColumns; }

    public ICommand PrintCommand { get => _print; }

    public ICommand ShowGroupByCommand { get => _groupBy; }
    public ICommand GroupByTaskModeCommand { get => _groupByTaskMode; }
    public ICommand GroupByTaskCompeletedCommand { get => _groupByTaskComplete; }
    public ICommand GroupByStatusDateCommand { get => _groupByStatusDate; }
    public ICommand GroupByResourceCommand { get => _groupByResource; }
    public ICommand GroupByMilestoneCommand { get => _groupByMilestone; }
    public ICommand GroupByDurationCommand { get => _groupByDuration; }
    public ICommand GroupByConstraintTypeCommand { get => _groupByConstraintType; }
    public ICommand ClearGroupCommand { get => _noGroup; }

    public ICommand MaintainHierarchyCommand { get => _maintain; }

    public ICommand NoFilterCommand { get => _noFilter; }
    public ICommand FilterByCompletedTasksCommand { get => _filterByCompletedTasks; }
    public ICommand FilterByIncompleteTasksCommand { get => _filterByIncompleteTasks; }
    public ICommand FilterByLateTasksCommand { get => _filterByLateTasks; }
    public ICommand FilterByMilestoneTasksCommand { get => _filterByMilestoneTasks; }
    public ICommand FilterBySummaryTasksCommand { get => _filterBySummaryTasks; }
    public ICommand FilterByDurationOnlyTasksCommand { get => _filterByDurationOnlyTasks; }
    public ICommand FilterByDateRangeCommand { get => _filterByDateRange; }
    public ICommand FilterByUsingResourceCommand { get => _filterByUsingResource; }
    public ICommand ShowRelatedSummaryRowsCommand { get => _showRelatedSummaryRows; }
    public ICommand ShowAdvancedFilterCommand { get => _advancedFilter; }
    public ICommand ShowMoreFiltersCommand { get => _moreFilters; }

    public ICommand NoSortCommand { get => _noSort; }
    public ICommand ShowSortDialogCommand { get => _sortBy; }
    public ICommand SortByNameCommand { get => _sortByName; }
    public ICommand SortByStartCommand { get => _sortByStart; }
    public ICommand SortByFinishCommand { get => _sortByFinish; }
    public ICommand SortByDurationCommand { get => _sortByDuration; }

    public ICommand ScrollToTaskCommand { get => _scrollToTask; }

    public ICommand AddTaskCommand { get => _addTask; }
    public ICommand AddBlankRowCommand { get => _addBlankRow; }

    public ICommand DeleteTaskCommand { get => _deleteTask; }

    public ICommand OutdentTaskCommand { get => _outdentTask; }
    public ICommand IndentTaskCommand { get => _indentTask; }

    public ICommand MoveTaskUpCommand { get => _moveTaskUp; }
    public ICommand MoveTaskDownCommand { get => _moveTaskDown; }

    public ICommand ShowTaskInfoDialogCommand { get => _taskInfo; }

    public ICommand InactiveTaskCommand { get => _inactive; }
    public ICommand SplitTaskCommand { get => _splitTask; }

    /// <summary>
    /// These two lack the Command suffix the other properties use, and bindings must use the names
    /// as they stand.
    /// </summary>
    public ICommand AddSummaryTask { get => _addSummaryTask; }
    public ICommand ShowProjectSummary { get => _showProjectSummary; }

    public ICommand ShowTimescaleDialogCommand { get => _timescale; }

    public ICommand ShowProjectInfoDialogCommand { get => _projectInfo; }

    public ICommand ShowWorkingTimeDialogCommand { get => _workingTime; }

    public ICommand ShowBarStylesDialogCommand { get => _barStyle; }
    public ICommand ShowFieldStylesDialogCommand { get => _fieldStyle; }

    public ICommand ShowResourceDialogCommand { get => _resource; }

    public ICommand ShowProgressLineDialogCommand { get => _progressLine; }

    public ICommand ZoomInCommand { get => _zoomIn; }
    public ICommand ZoomOutCommand { get => _zoomOut; }
    public ICommand ShowZoomDialogCommand { get => _zoomDialog; }
    public ICommand ZoomEntireProjectCommand { get => _zoomEntireProject; }
    public ICommand ZoomSelectedTaskCommand { get => _zoomSelectedTask; }

    public ICommand ImportCommand { get => _import; }
    public ICommand ExportCommand { get => _export; }

    /// <summary>
    /// Each lambda takes the view from the command parameter rather than a field. A null parameter
    /// fails with a NullReferenceException and any other type with an InvalidCastException, both
    /// only when the command executes.
    /// </summary>
    public ToolBarViewModel()
    {
      // data handling...
      this._save = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Save());
      this._load = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Load());
      // Undo and redo are forwarded without any check here; whether there is anything to undo is
      // left to the view.
      this._undo = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Undo());
      this._redo = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Redo());

      // print
      this._print = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowPrintDialog(((C1GanttView)ganttView).ToolBar));

      // grouping
      this._groupBy = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowGroupByDialog());
      this._noGroup = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ClearGroup());
      // Each fixed grouping command calls a parameterless view method, so the grouping key is
      // chosen inside the view, not here.
      this._groupByConstraintType = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByConstraintType());
      this._groupByDuration = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByDuration());
      this._groupByMilestone = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByMilestone());
      this._groupByResource = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByResource());
      this._groupByStatusDate = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByStatusDate());
      this._groupByTaskComplete = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByTaskComplete());
      this._groupByTaskMode = new RelayCommand((ganttView) => ((C1GanttView)ganttView).GroupByTaskMode());

      this._maintain = new RelayCommand((ganttView) => ((C1GanttView)ganttView).MaintainHierarchy());

      // filtering
      this._noFilter = new RelayCommand((ganttView) => ((C1GanttView)ganttView).NoFilter());
      // Each preset filter maps to one parameterless view method; ShowAdvancedFilter and
      // ShowMoreFilterDialog below open dialogs instead.
      this._filterByCompletedTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByCompletedTasks());
      this._filterByIncompleteTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByIncompleteTasks());
      this._filterByLateTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByLateTasks());
      this._filterByMilestoneTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByMilestoneTasks());
      this._filterBySummaryTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterBySummaryTasks());
      this._filterByDurationOnlyTasks = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByDurationOnlyTasks());
      this._filterByDateRange = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByDateRange());
      this._filterByUsingResource = new RelayCommand((ganttView) => ((C1GanttView)ganttView).FilterByUsingResource());
      this._advancedFilter = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowAdvancedFilter());
      this._moreFilters = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowMoreFilterDialog());
      this._showRelatedSummaryRows = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowRelatedSummaryRows());

      // sorting
      this._noSort = new RelayCommand((ganttView) => ((C1GanttView)ganttView).NoSort());
      this._sortBy = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowSortDialog());
      // The preset sorts pass a column name as a string and always sort ascending. The string has
      // to match a name the view's Sort accepts, and a misspelling is not caught at compile time.
      // No descending variant is built here.
      this._sortByName = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Sort("Name", ListSortDirection.Ascending));
      this._sortByStart = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Sort("Start", ListSortDirection.Ascending));
      this._sortByFinish = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Sort("Finish", ListSortDirection.Ascending));
      this._sortByDuration = new RelayCommand((ganttView) => ((C1GanttView)ganttView).Sort("Duration", ListSortDirection.Ascending));

      // tasks tab
      this._scrollToTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ScrollToTask(((C1GanttView)ganttView).SelectedTask));
      // These task-editing commands match the context-menu ones, but no CanExecute is set for them
      // in this class, so they stay in whatever state RelayCommand starts with.
      this._addTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).AddTask());
      this._addBlankRow = new RelayCommand((ganttView) => ((C1GanttView)ganttView).AddBlankRow());
      this._deleteTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).DeleteTask());
      // Indent and outdent appear only in this model; the context-menu model builds no
      // equivalents.
      this._outdentTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).OutdentTask());
      this._indentTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).IndentTask());
      this._inactive = new RelayCommand((ganttView) => ((C1GanttView)ganttView).InactiveTask());
      this._splitTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).SplitTask());
      this._moveTaskUp = new RelayCommand((ganttView) => ((C1GanttView)ganttView).MoveTaskUp());
      this._moveTaskDown = new RelayCommand((ganttView) => ((C1GanttView)ganttView).MoveTaskDown());
      
      // Opens task information with TaskInfoKind.Default, the same kind the context menu uses.
      this._taskInfo = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowTaskInfoDialog(TaskInfoKind.Default));

      // project tab
      this._timescale = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowTimescaleDialog());
      // Grid columns and field styles can also be reached from the context menu, and each model
      // creates its own command instances for them.
      this._gridColumns = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowGridColumnsDialog());

      this._projectInfo = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowProjectInfoDialog());
      this._workingTime = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowWorkingTimeDialog());

      this._barStyle = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowBarStylesDialog());
      this._fieldStyle = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowFieldStylesDialog());

      // Reads the view's ShowProjectSummary flag and writes back its negation in one lambda, so
      // each execution toggles the flag.
      this._showProjectSummary = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowProjectSummary = !((C1GanttView)ganttView).ShowProjectSummary);
      this._addSummaryTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).AddSummaryTask());

      // resource tab
      this._resource = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowResourceDialog());

      // progress line tab
      this._progressLine = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowProgressLineDialog());

      // zoom tab
      this._zoomIn = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ZoomIn());
      // Like the other commands, the zoom commands pass no level or range; any amounts come from
      // the view.
      this._zoomOut = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ZoomOut());
      this._zoomDialog = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ShowZoomDialog());
      this._zoomEntireProject = new RelayCommand((ganttView) => 
      ((C1GanttView)ganttView).ZoomEntireProject());
      this._zoomSelectedTask = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ZoomSelectedTask());

      // import/export
      this._import = new RelayCommand((ganttView) =>
      {
        // DefaultExt and the filter target .xml. The filter follows the WPF description|pattern
        // layout, so a localized replacement must keep its pipe separators and pattern parts.
        OpenFileDialog dlg = new OpenFileDialog
        {
          DefaultExt = ".xml",
          Filter = C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "FileNameFilter", "XML files|*.xml|All files|*.*", null),
          Title = C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_ImportMSProjectXml", "Import a MS Project XML file", null),
        };

        // ShowDialog returns true only when the user confirms a file, so cancelling leaves the
        // project untouched.
        if (dlg.ShowDialog().Value)
        {
          ((C1GanttView)ganttView).ImportFromMsProjectXml(dlg.FileName, true);
        }
      });
      // No file name is passed here; any choice of destination is left to ExportToMsProjectXml.
      this._export = new RelayCommand((ganttView) => ((C1GanttView)ganttView).ExportToMsProjectXml());
    }

    /// <summary>
    /// Backing fields for the getters above. Each is assigned exactly once in the constructor and
    /// never changed, which is why the properties need no PropertyChanged.
    /// </summary>
    private ICommand _save;
    private ICommand _load;
    private ICommand _undo;
    private ICommand _redo;


    private ICommand _gridColumns;

    private ICommand _groupBy;
    private ICommand _noGroup;
    private ICommand _groupByTaskMode;
    private ICommand _groupByDuration;
    private ICommand _groupByTaskComplete;
    private ICommand _groupByResource;
    private ICommand _groupByMilestone;
    private ICommand _groupByStatusDate;
    private ICommand _groupByConstraintType;

    private ICommand _maintain;

    private ICommand _noFilter;
    private ICommand _filterByCompletedTasks;
    private ICommand _filterByIncompleteTasks;
    private ICommand _filterByLateTasks;
    private ICommand _filterByMilestoneTasks;
    private ICommand _filterBySummaryTasks;
    private ICommand _filterByDurationOnlyTasks;
    private ICommand _filterByDateRange;
    private ICommand _filterByUsingResource;
    private ICommand _showRelatedSummaryRows;
    private ICommand _advancedFilter;
    private ICommand _moreFilters;

    private ICommand _noSort;
    private ICommand _sortBy;
    private ICommand _sortByName;
    private ICommand _sortByStart;
    private ICommand _sortByFinish;
    private ICommand _sortByDuration;

    private ICommand _scrollToTask;

    private ICommand _addTask;
    private ICommand _deleteTask;
    private ICommand _outdentTask;
    private ICommand _indentTask;
    private ICommand _addBlankRow;
    private ICommand _moveTaskUp;
    private ICommand _moveTaskDown;

    private ICommand _taskInfo;

    private ICommand _inactive;
    private ICommand _splitTask;

    private ICommand _addSummaryTask;
    private ICommand _showProjectSummary;

    private ICommand _timescale;

    private ICommand _projectInfo;
    private ICommand _workingTime;

    private ICommand _barStyle;
    private ICommand _fieldStyle;

    private ICommand _resource;

    private ICommand _progressLine;

    private ICommand _zoomIn;
    private ICommand _zoomOut;
    private ICommand _zoomDialog;
    private ICommand _zoomEntireProject;
    private ICommand _zoomSelectedTask;

    private ICommand _print;

    private ICommand _import;
    private ICommand _export;
  }
}
