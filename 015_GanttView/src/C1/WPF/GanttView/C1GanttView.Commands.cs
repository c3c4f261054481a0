/*
 * Holds the gantt view's state and turns toolbar, menu and public calls into changes of one
 * Project whose task list the task grid and the chart both show. The constructor wires the
 * project, storage, bar styles, grid and chart, adds the default columns and builds the visual
 * tree through a control template. Task edits run as lambdas inside TaskListCommand objects, and
 * filtering, sorting and grouping go through command objects too. The rows are reset through
 * ApplyRows, which hands grid and chart separate copies of one ordered task list. After an edit,
 * UpdateView rebuilds the outline, reapplies row visibility, repaints both views and refreshes the
 * command state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.GanttView;
using C1.WPF.FlexGrid;
using Microsoft.Win32;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The state and the commands of the gantt view: the project model, the undo history, the
    /// toolbar commands and the dialogs.
    /// </summary>
    public partial class C1GanttView
    {
        #region Fields
        /// <summary>
        /// The single model of the control: its Tasks list feeds both views, and its indexes are
        /// what SelectedIndex and the task commands use.
        /// </summary>
        private readonly Project _project = new Project();
        private readonly C1GanttViewStorage _dataStorage;
        private readonly NestedPropertySetterCollection _nestedSetters = new NestedPropertySetterCollection();
        private bool _loading;
        private bool _updatingSelection;
        private readonly ScheduleSettings _schedule = new ScheduleSettings();
        private int _updateCount;                   // open BeginUpdate calls
        private int _pendingRowIndex = -1;
        private bool _showLinks = true;
        private bool _sorting;
        private readonly UndoHistory _history = new UndoHistory();
        private GridViewContextMenuViewModel _contextMenuModel;
        private RowHeightSync _layoutHelper;
        private bool _rewritingTiers;
        private bool _zoomPending;
        private bool _zoomApplied;                  // zoom applied once
        private double _zoomFactor = -1;           // zoom factor, negative until computed
        private double _loadingZoomFactor;                // zoom factor stored while loading
        private readonly Options _options = new Options();
        private bool _adaptiveBarHeight;
        private double _barHeight = 11.0;
        private EventHandler _zoomFactorChanged, _beforeZoomFactorChange, _selectedIndexChanged, _cultureInfoChanged;
        /// <summary>
        /// _sortApplied is cleared by NoSort and _groupApplied is set by ApplyGroupDefinition
        /// whenever at least one group is given.
        /// </summary>
        private bool _sortApplied, _groupApplied, _filterPending;
        private Brush _barBrush = Brushes.Black; // bar text brush
        private readonly GridView _elementGridView;
        private readonly GanttChartView _elementGanttChartView;
        private FrameworkElement _elementMainToolBar;
        /// <summary>
        /// Filled in the constructor with copies of the built-in styles; updateBarHeight rewrites
        /// the height of those that follow the common setting.
        /// </summary>
        private readonly BarStyleCollection _barStyles = new BarStyleCollection();
        private readonly Timescale _timescale = new Timescale();
        private readonly ProgressLine _progressLine = new ProgressLine();
        private readonly FilterDefinition _filterDefinition = new FilterDefinition();
        /// <summary>
        /// Replaced by ApplyGroupDefinition, which keeps the replaced definition in
        /// _previousGroupDefinition so that UndoGroupDefinition can go back one step.
        /// </summary>
        private GroupDefinition _groupDefinition = new GroupDefinition();
        private GroupDefinition _previousGroupDefinition;
        /// <summary>
        /// Ordered list of grid columns with ids -(i + 1) from AddDefaultColumns; ApplyColumns
        /// reorders the grid to match it.
        /// </summary>
        private readonly List<BaseColumn> _columns = new List<BaseColumn>();
        #endregion

        public C1GanttView()
        {
            // The project is linked to the view and the schedule before the storage is created
            // from the view.
            _project.View = this;
            _project.Schedule = _schedule;
            _dataStorage = new C1GanttViewStorage(this);
            // The view is set while the collection is still empty, so InsertItem passes it to each
            // style the loop below adds.
            _barStyles.View = this;
            // Columns are not generated from the data type because AddDefaultColumns adds each one
            // with its own binding, caption and width.
            _elementGridView = new GridView { AutoGenerateColumns = false, CellFactory = new GanttCellFactory() };
            _elementGanttChartView = new GanttChartView();
            _elementGridView.AttachGanttView(this);
            _elementGanttChartView.AttachGanttView(this);
            _elementGanttChartView.InitializeGrid();
            // Each built-in style is cloned so that editing this view's styles leaves the shared
            // dictionary unchanged; the Undefined entry is skipped because GetPredefinedBarStyle
            // keeps it only as the fallback for unknown bar types.
            foreach (var style in GanttBarResources._barStyles.Values)
                if (style.BarType != BarType.Undefined)
                    _barStyles.Add(style.Clone());
            AddDefaultColumns();
            _elementGridView.ItemsSource = _project.Tasks;
            _elementGanttChartView.ItemsSource = _project.Tasks;
            // Any add, remove or move in the task list rebuilds the rows, except while Load runs
            // with _loading set, which rebuilds them once at the end.
            _project.Tasks.CollectionChanged += (s, e) => { if (!_loading) ApplyRows(_project.Tasks); };
            InitializeLayout();
            LayoutHelper.SyncRows();
        }

        /// <summary>
        /// Adds the task grid's columns. Their ids are what the bar styles name their texts by
        /// (-1 the name, -7 the start, -13 the resources).
        /// </summary>
        private void AddDefaultColumns()
        {
            // The order of this array fixes each column's id: index 0 (Name) gets -1, index 6
            // (Start) gets -7 and index 12 (ResourceNames) gets -13.
            var properties = new[]
            {
                TaskProperty.Name, TaskProperty.Mode, TaskProperty.Duration, TaskProperty.DurationUnits, TaskProperty.PercentComplete,
                TaskProperty.ConstraintType, TaskProperty.Start, TaskProperty.Finish, TaskProperty.ConstraintDate, TaskProperty.Predecessors,
                TaskProperty.Deadline, TaskProperty.Calendar, TaskProperty.ResourceNames, TaskProperty.Notes
            };
            for (int i = 0; i < properties.Length; i++)
            {
                // Predecessors and PercentComplete bind to separate grid properties of Task; every
                // other column binds to the property named like the enum value.
                string path = properties[i] == TaskProperty.Predecessors ? "GridPredecessors"
                    : properties[i] == TaskProperty.PercentComplete ? "GridPercent" : properties[i].ToString();
                // The caption is looked up under the key "TaskProperty_" followed by the enum
                // name.
                string caption = C1.WPF.Localization.C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_" + properties[i], properties[i].ToString());
                // Seven columns start visible: the first three (Name, Mode, Duration) plus Start,
                // Finish, Predecessors and ResourceNames.
                bool shown = i < 3 || properties[i] == TaskProperty.Start || properties[i] == TaskProperty.Finish || properties[i] == TaskProperty.Predecessors || properties[i] == TaskProperty.ResourceNames;
                // Name holds the binding path, which ApplyColumns later uses to find the matching
                // grid column.
                _columns.Add(new TaskPropertyColumn { ColumnId = -(i + 1), Name = path, Caption = caption, Property = properties[i], Visible = shown });
                // Each path must name a public property of Task, since its type is read here
                // without a null check.
                var type = typeof(Task).GetProperty(path).PropertyType;
                // The grid column shares its name, header and visibility with the list entry; Name
                // is 160 wide, every other column 90.
                _elementGridView.Columns.Add(new Column
                {
                    ColumnName = path,
                    Header = caption,
                    Binding = new System.Windows.Data.Binding(path),
                    DataType = type,
                    Visible = shown,
                    Width = new GridLength(properties[i] == TaskProperty.Name ? 160 : 90)
                });
            }
        }

        /// <summary>
        /// Builds the control's content: the toolbar above the task grid and the chart, side by side.
        /// </summary>
        private void InitializeLayout()
        {
            // One button is added per public property of the toolbar model, and each such property
            // is cast to ICommand.
            var toolbarModel = new ToolBarViewModel();
            var toolbar = new ToolBar { DataContext = toolbarModel };
            foreach (var p in typeof(ToolBarViewModel).GetProperties())
                toolbar.Items.Add(new Button { Content = p.Name.Replace("Command", ""), Command = (System.Windows.Input.ICommand)p.GetValue(toolbarModel, null), CommandParameter = this });
            // Kept so that UpdateUndoButtons can reach the toolbar model through its DataContext.
            _elementMainToolBar = toolbar;
            var tray = new ToolBarTray();
            tray.ToolBars.Add(toolbar);

            // The task grid's context menu; its items follow the selection (UpdateTaskCommandsState).
            _contextMenuModel = new GridViewContextMenuViewModel();
            var menu = new ContextMenu { DataContext = _contextMenuModel };
            // Only properties of an ICommand type become menu items, so other members of the model
            // are skipped.
            foreach (var p in typeof(GridViewContextMenuViewModel).GetProperties())
                if (typeof(System.Windows.Input.ICommand).IsAssignableFrom(p.PropertyType))
                    menu.Items.Add(new MenuItem { Header = p.Name.Replace("Command", ""), Command = (System.Windows.Input.ICommand)p.GetValue(_contextMenuModel, null), CommandParameter = this });
            // Recomputing the item state on every opening makes the menu match the selection at
            // the moment it is shown.
            menu.Opened += (s, e) => _contextMenuModel.UpdateState(this);
            _elementGridView.ContextMenu = menu;

            // Three columns: the task grid at the project's stored grid width, the splitter sized
            // to fit, and the chart taking the remaining space.
            var body = new System.Windows.Controls.Grid();
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(_project.ProjectLayout.GridWidth) });
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            body.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            var splitter = new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Stretch };
            System.Windows.Controls.Grid.SetColumn(splitter, 1);
            System.Windows.Controls.Grid.SetColumn(_elementGanttChartView, 2);
            // The task grid is not given a column, so it stays in column 0.
            body.Children.Add(_elementGridView);
            body.Children.Add(splitter);
            body.Children.Add(_elementGanttChartView);

            // The tray is docked to the top; the body, added last, fills the rest of the panel.
            var root = new DockPanel();
            DockPanel.SetDock(tray, Dock.Top);
            root.Children.Add(tray);
            root.Children.Add(body);

            // The content is set through a template whose ContentPresenter shows the prebuilt
            // panel.
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetValue(ContentPresenter.ContentProperty, root);
            Template = new ControlTemplate(typeof(C1GanttView)) { VisualTree = presenter };
            SyncHeaderRowHeights();
        }

        public void Dispose()
        {
            // Dispose only empties the two history stacks.
            UndoStack.Clear();
            RedoStack.Clear();
        }

        #region Properties
        internal Project Project { get { return _project; } }
        internal ScheduleSettings Schedule { get { return _schedule; } }
        public Timescale Timescale { get { return _timescale; } }
        public ProgressLine ProgressLine { get { return _progressLine; } }
        public BarStyleCollection BarStyles { get { return _barStyles; } }
        internal FilterDefinition FilterDefinition { get { return _filterDefinition; } }
        internal GroupDefinition GroupDefinition { get { return _groupDefinition; } }
        public List<BaseColumn> Columns { get { return _columns; } }
        public bool ReadOnly { get; set; }
        public bool ShowNonworkingTime { get; set; } = true;
        public Color NonworkingTimeColor { get; set; } = Color.FromRgb(235, 235, 235);
        public bool ShowToday { get; set; } = true;
        public Color TodayLineColor { get; set; } = Colors.Red;
        public bool ShowStartFinish { get; set; } = true;
        public Color StartFinishLineColor { get; set; } = Colors.Blue;
        public Color MarqueeColor { get; set; } = Colors.Gray;
        public FontFamily BarTextFontFamily { get; set; } = new FontFamily("Segoe UI");
        public double BarTextFontSize { get; set; } = 11;
        public FontWeight BarTextFontWeight { get; set; } = FontWeights.Normal;
        internal bool IsInSplitMode { get; set; }
        internal object CurrentComparer { get; set; }
        public FrameworkElement ToolBar { get { return _elementMainToolBar; } }

        /// <summary>
        /// Gets or sets whether the project summary row is shown.
        /// </summary>
        public bool ShowProjectSummary
        {
            get { return _showProjectSummary; }
            set
            {
                // The summary task is created the first time the flag turns on and kept when it
                // turns off, so its settings persist across toggles.
                _showProjectSummary = value;
                if (value && _project.ProjectSummary == null)
                    _project.ProjectSummary = new Task { Name = "Project Summary", Summary = true, OutlineLevel = 0, Project = _project };
                UpdateView();
            }
        }
        private bool _showProjectSummary;

        /// <summary>
        /// Gets the task of the selected row, or null.
        /// </summary>
        public Task SelectedTask
        {
            get
            {
                // Only the current row counts, not a multi-row range; an out-of-range row or a row
                // whose item is not a Task gives null.
                var sel = _elementGridView.Selection;
                return sel.Row >= 0 && sel.Row < _elementGridView.Rows.Count ? _elementGridView.Rows[sel.Row].DataItem as Task : null;
            }
        }
        #endregion

        #region Fonts of the summary and group rows
        public FontFamily SummaryFontFamily { get; set; } = new FontFamily("Segoe UI");
        public double SummaryFontSize { get; set; } = 12;
        public FontWeight SummaryFontWeight { get; set; } = FontWeights.Bold;
        public FontFamily GroupFontFamily { get; set; } = new FontFamily("Segoe UI");
        public double GroupFontSize { get; set; } = 12;
        public FontWeight GroupFontWeight { get; set; } = FontWeights.Bold;
        #endregion

        #region Updates and events
        /// <summary>
        /// Suspends zoom events and redraws until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            // Calls may nest; only the outermost EndUpdate refreshes.
            _updateCount++;
        }

        /// <summary>
        /// Ends an update begun with BeginUpdate; the last one refreshes the view.
        /// </summary>
        public void EndUpdate()
        {
            // Extra EndUpdate calls with the count at zero do nothing; after two BeginUpdate
            // calls, the first EndUpdate lowers the count to 1 and the second reaches 0 and calls
            // UpdateView.
            if (_updateCount > 0 && --_updateCount == 0)
                UpdateView();
        }

        /// <summary>
        /// Occurs for each day cell the chart paints; a handler may set its back colour.
        /// </summary>
        public event EventHandler<PaintDayEventArgs> PaintDay;

        internal void OnPaintDay(PaintDayEventArgs e)
        {
            // Without subscribers no event is raised and the day keeps its default colour.
            PaintDay?.Invoke(this, e);
        }

        /// <summary>
        /// Rebuilds the chart's timescale header after a change of the tiers.
        /// </summary>
        internal void RefreshChartHeader()
        {
            _elementGanttChartView.SyncTierUnits();
            // Setting -1 marks the zoom factor as not yet computed, because the new tiers may
            // match a different preset.
            _zoomFactor = -1;
            UpdateChartViewGradations(true);
            _elementGanttChartView.Invalidate(true);
        }

        /// <summary>
        /// Shows the grid columns in the order and visibility of the Columns list.
        /// </summary>
        internal void ApplyColumns()
        {
            // Walks the list in order and moves each grid column it finds to the next slot,
            // leaving any grid column not named in the list after them.
            var grid = _elementGridView.Columns;
            int index = 0;
            foreach (var column in _columns)
            {
                // A list entry with no grid column of that name is skipped without taking a slot.
                var c = grid[column.Name];
                if (c == null)
                    continue;
                c.Visible = column.Visible;
                int from = grid.IndexOf(c);
                // With the list [Start, Name] and the grid [Name, Start], Start moves from 1 to 0,
                // and Name is then already at 1, so it stays.
                if (from != index)
                    grid.Move(from, index);
                index++;
            }
            _elementGridView.Invalidate(true);
        }

        /// <summary>
        /// Gets the tasks of the selected rows.
        /// </summary>
        internal Task[] GetSelectedTasks()
        {
            var sel = _elementGridView.Selection;
            var list = new List<Task>();
            // Only the contiguous range from TopRow to BottomRow is read; rows outside the grid
            // and rows whose item is not a Task are skipped.
            for (int r = sel.TopRow; r <= sel.BottomRow; r++)
                if (r >= 0 && r < _elementGridView.Rows.Count && _elementGridView.Rows[r].DataItem is Task)
                    list.Add((Task)_elementGridView.Rows[r].DataItem);
            return list.ToArray();
        }

        /// <summary>
        /// Gets a copy of the built-in style of a bar type.
        /// </summary>
        internal BarStyle GetPredefinedBarStyle(BarType barType)
        {
            BarStyle style;
            // Unknown bar types fall back to the Undefined style, so the dictionary must hold that
            // entry.
            if (!GanttBarResources._barStyles.TryGetValue(barType, out style))
                style = GanttBarResources._barStyles[BarType.Undefined];
            // A clone is returned so that the caller may change it, and it is bound to this view
            // so that its text column ids resolve.
            var copy = style.Clone();
            copy.SetView(this);
            return copy;
        }
        #endregion

        #region Undo / redo
        private Stack<IUndoableEdit> UndoStack { get { return _history.UndoStack; } }   // undo
        private Stack<IUndoableEdit> RedoStack { get { return _history.RedoStack; } }   // redo

        internal void PushUndo(GanttCommand command)
        {
            // Every push refreshes the undo and redo buttons at once.
            _history.Push(command);
            UpdateUndoButtons();
        }

        /// <summary>
        /// Undoes the last edit.
        /// </summary>
        public void Undo()
        {
            // The buttons and the view refresh only when an edit was actually undone; with an
            // empty history nothing changes.
            if (_history.Undo())
            {
                UpdateUndoButtons();
                UpdateView();
            }
        }

        /// <summary>
        /// Redoes the last undone edit.
        /// </summary>
        public void Redo()
        {
            if (_history.Redo())
            {
                UpdateUndoButtons();
                UpdateView();
            }
        }

        private void UpdateUndoButtons()
        {
            // Runs before the toolbar exists only as a no-op; the commands must be RelayCommand
            // instances because of the casts below.
            var vm = _elementMainToolBar != null ? _elementMainToolBar.DataContext as ToolBarViewModel : null;
            if (vm != null)
            {
                ((RelayCommand)vm.UndoCommand).CanExecuteb = UndoStack.Count > 0;
                ((RelayCommand)vm.RedoCommand).CanExecuteb = RedoStack.Count > 0;
            }
        }
        #endregion

        #region Save / load / import / export
        /// <summary>
        /// Asks for a file and saves the project to it as XML.
        /// </summary>
        public void Save()
        {
            var dlg = new SaveFileDialog { DefaultExt = ".xml", Filter = "XML files|*.xml|All files|*.*" };
            // ShowDialog returns a nullable bool, so comparing with true treats both cancel and no
            // result as no save.
            if (dlg.ShowDialog() == true)
                _dataStorage.SaveXml(dlg.FileName);
        }

        /// <summary>
        /// Asks for a file and loads the project from it.
        /// </summary>
        public void Load()
        {
            var dlg = new OpenFileDialog { DefaultExt = ".xml", Filter = "XML files|*.xml|All files|*.*" };
            if (dlg.ShowDialog() == true)
            {
                // The flag keeps the CollectionChanged handler from rebuilding the rows on every
                // task the storage adds.
                _loading = true;
                try
                {
                    _dataStorage.LoadXml(dlg.FileName);
                }
                finally
                {
                    // Cleared in finally so that a failed load does not leave the handler
                    // suppressed; the rebuild below is then skipped because the exception
                    // propagates.
                    _loading = false;
                }
                // The rows were not rebuilt task by task while loading: rebuild them once now.
                ApplyRows(_project.Tasks);
                // Clears the history so that undo cannot reach edits made to the project before
                // the load.
                ClearUndoRedo();
                UpdateView();
            }
        }

        /// <summary>
        /// Replaces the project with the tasks of an MS Project XML file.
        /// </summary>
        public void ImportFromMsProjectXml(string fileName, bool clear)
        {
            // The stream is closed as soon as the import returns; clear is passed on to the
            // importer unchanged.
            using (var stream = File.OpenRead(fileName))
                MsProjectXml.Import(_project, stream, clear);
            ClearUndoRedo();
            UpdateView();
        }

        /// <summary>
        /// Asks for a file and writes the project to it as MS Project XML.
        /// </summary>
        public void ExportToMsProjectXml()
        {
            var dlg = new SaveFileDialog { DefaultExt = ".xml", Filter = "XML files|*.xml|All files|*.*" };
            if (dlg.ShowDialog() == true)
                using (var stream = File.Create(dlg.FileName))
                    MsProjectXml.Export(_project, stream);
        }
        #endregion

        #region Task commands
        private int SelectedIndex
        {
            // This is an index into the project's task list, not a grid row, so it differs from
            // the row number when the rows are sorted or grouped.
            get { return SelectedTask != null ? _project.Tasks.IndexOf(SelectedTask) : -1; }
        }

        /// <summary>Adds a new task below the selected one (or at the end).</summary>
        public void AddTask()
        {
            // A new task starts on the project start date with a duration of 1.
            InsertTask(new Task { Name = "New Task", Start = _project.StartDate, Duration = 1 });
        }

        /// <summary>Adds a blank row below the selected one.</summary>
        public void AddBlankRow()
        {
            InsertTask(new BlankTask());
        }

        /// <summary>Adds a summary task above the selected task and indents the selected task under it.</summary>
        public void AddSummaryTask()
        {
            var selected = SelectedTask;
            // With a selection the summary goes in at the selected task's index, just above it;
            // without one it is appended at the end with outline level 1.
            int index = selected != null ? _project.Tasks.IndexOf(selected) : _project.Tasks.Count;
            var summary = new Task { Name = "New Summary Task", Summary = true, OutlineLevel = selected != null ? selected.OutlineLevel : 1 };
            new TaskListCommand(this, () =>
            {
                _project.Tasks.Insert(index, summary);
                // After the insert the summary sits directly above the selected task at the same
                // level, so Indent's check passes and the task drops one level below it; level 2
                // becomes 3.
                if (selected != null)
                    Indent(selected);
            }).Execute();
        }

        private void InsertTask(Task task)
        {
            // The index is read before the command is built, so the lambda uses the selection as
            // it was when the call was made.
            int index = SelectedIndex;
            new TaskListCommand(this, () =>
            {
                if (index < 0)
                    _project.Tasks.Add(task);
                else
                {
                    // The new task takes the selected task's outline level and goes right after
                    // it, becoming its sibling.
                    task.OutlineLevel = _project.Tasks[index].OutlineLevel;
                    _project.Tasks.Insert(index + 1, task);
                }
            }).Execute();
        }

        /// <summary>Deletes the selected task.</summary>
        public void DeleteTask()
        {
            var task = SelectedTask;
            if (task == null)
                return;
            new TaskListCommand(this, () =>
            {
                // Links pointing to the deleted task are removed from every task first; ToList
                // copies the matches so removing them does not change the sequence being
                // enumerated.
                foreach (var t in _project.Tasks)
                    foreach (var p in t.Predecessors.Where(p => p.PredecessorTaskID == task.ID).ToList())
                        t.Predecessors.Remove(p);
                // Only the task itself is removed; tasks below it keep their outline levels.
                _project.Tasks.Remove(task);
            }).Execute();
        }

        /// <summary>Makes the selected task a subtask of the task above it.</summary>
        public void IndentTask()
        {
            var task = SelectedTask;
            if (task != null)
                new TaskListCommand(this, () => Indent(task)).Execute();
        }

        private void Indent(Task task)
        {
            int index = _project.Tasks.IndexOf(task);
            // The task above must be at the same or a deeper level, so no task skips a level:
            // above at 2 and task at 2 gives 3, while above at 1 and task at 2 changes nothing.
            // The first task is never indented.
            if (index > 0 && _project.Tasks[index - 1].OutlineLevel >= task.OutlineLevel)
            {
                task.OutlineLevel++;
                // Only the task's own level changes; its former subtasks are regrouped from the
                // levels by RebuildOutline.
                RebuildOutline();
            }
        }

        /// <summary>Moves the selected task one outline level up.</summary>
        public void OutdentTask()
        {
            var task = SelectedTask;
            // Level 1 is the top level here, so it is never lowered; unlike Indent, this lambda
            // does not call RebuildOutline itself.
            if (task != null && task.OutlineLevel > 1)
                new TaskListCommand(this, () => task.OutlineLevel--).Execute();
        }

        /// <summary>
        /// Rebuilds the summary flags and subtask lists from the outline levels.
        /// </summary>
        private void RebuildOutline()
        {
            var tasks = _project.Tasks;
            // Every subtask list is emptied first so that each task is attached to exactly one
            // parent in the pass below.
            foreach (var t in tasks)
                t.Subtasks.Clear();
            for (int i = 0; i < tasks.Count; i++)
            {
                var t = tasks[i];
                t.ParentSummary = null;
                // The parent is the nearest task above with a lower level; levels [1, 2, 2, 1, 2]
                // make task 0 the parent of tasks 1 and 2, and task 3 the parent of task 4.
                for (int j = i - 1; j >= 0; j--)
                    if (tasks[j].OutlineLevel < t.OutlineLevel)
                    {
                        t.ParentSummary = tasks[j];
                        tasks[j].Subtasks.Add(t);
                        break;
                    }
            }
            // The Summary flag comes only from having subtasks, so a task marked Summary with no
            // tasks under it is reset to false here.
            foreach (var t in tasks)
                t.Summary = t.Subtasks.Count > 0;
        }

        public void MoveTaskUp()
        {
            int index = SelectedIndex;
            // Moves only within the project list, by one place; the first task cannot move up.
            if (index > 0)
                new TaskListCommand(this, () => _project.Tasks.Move(index, index - 1)).Execute();
        }

        public void MoveTaskDown()
        {
            int index = SelectedIndex;
            // The last task cannot move down, and nothing happens without a selection.
            if (index >= 0 && index < _project.Tasks.Count - 1)
                new TaskListCommand(this, () => _project.Tasks.Move(index, index + 1)).Execute();
        }

        /// <summary>Switches the selected task between active and inactive.</summary>
        public void InactiveTask()
        {
            var task = SelectedTask;
            if (task != null)
                new TaskListCommand(this, () => task.Inactive = !task.Inactive).Execute();
        }

        /// <summary>Makes the next click on a bar split the task there.</summary>
        public void SplitTask()
        {
            // The flag is only set here; the next click on a bar reads it.
            IsInSplitMode = true;
        }

        /// <summary>Scrolls the chart so that the task's bar is in view.</summary>
        public void ScrollToTask(Task task)
        {
            // Tasks without a start date cannot be placed on the timeline, so nothing scrolls.
            if (task == null || !task.Start.HasValue)
                return;
            int row = GetTaskRow(task);
            _elementGanttChartView.ScrollIntoView(row, 0);
            // The horizontal position is the negated pixel offset of the start date, which puts
            // the bar's start at the chart's left edge, while the vertical position is kept.
            _elementGanttChartView.ScrollPosition = new Point(-_elementGanttChartView.GetPixelOffset(task.Start.Value), _elementGanttChartView.ScrollPosition.Y);
        }

        /// <summary>
        /// Gets whether a bar may be moved to new dates. Moving a task removes its date
        /// constraint, and may put it outside the project's limits: each is asked about (unless
        /// the options say not to ask) and the answer kept in the options decides.
        /// </summary>
        internal bool CanDragTask(BaseTask task, DateTime start, DateTime finish)
        {
            // Read-only views, SummaryTask2 rows and automatically scheduled summaries cannot be
            // dragged; manually scheduled summaries can.
            if (ReadOnly || task is SummaryTask2 || (task.Summary && task.Mode != TaskMode.Manual))
                return false;
            if (task.ConstraintType != ConstraintType.Default)
            {
                // The dialog may change the stored answer; the answer is read afterwards, whether
                // or not it was shown.
                if (_options.AskAboutConstraintType)
                    ShowDialog("Planning Wizard", new Size(420, 240), new ConflictResolverEditor { DataContext = new ConstraintConflictDialog(this, task.ConstraintType) });
                if (_options.HowToResolveConstraintType == ResolveConflict.Cancel)
                    return false;
                // Unless the answer is Cancel, dropping the bar clears the constraint and its
                // date.
                task.ConstraintType = ConstraintType.Default;
                task.ConstraintDate = null;
            }
            // With scheduling from the project start only a start before the project start counts
            // as outside; otherwise only a finish after the project finish does.
            bool outside = _project.ScheduleFrom == ScheduleFrom.ProjectStartDate ? start < _project.StartDate : finish > _project.FinishDate;
            if (outside)
            {
                if (_options.AskAboutProjectLimits)
                    ShowDialog("Planning Wizard", new Size(420, 240), new ConflictResolverEditor { DataContext = new ProjectLimitDialog2(this, task, start, finish) });
                // Any answer other than Cancel allows the move even when the dates stay outside
                // the limits.
                if (_options.HowToResolveProjectLimits == ResolveConflict.Cancel)
                    return false;
            }
            return true;
        }
        #endregion

        #region Sort / filter / group
        /// <summary>Sorts the rows by a task property.</summary>
        public void Sort(string propertyName, ListSortDirection direction)
        {
            // The property is found by name ignoring case and becomes the single sort key of a new
            // comparer.
            var property = TypeDescriptor.GetProperties(typeof(Task)).Find(propertyName, true);
            var comparer = new TaskComparer();
            comparer.AddPropertyComparerInfo(property, direction);
            new ComparerSortCommand(this, comparer).Execute();
        }

        /// <summary>Restores the outline order.</summary>
        public void NoSort()
        {
            // Clearing the comparer and rebuilding from the project list gives the rows back their
            // outline order.
            CurrentComparer = null;
            _sortApplied = false;
            ApplyRows(_project.Tasks);
        }

        /// <summary>Shows the rows in the given order.</summary>
        internal void ApplyRows(IEnumerable<BaseTask> tasks)
        {
            // The flag is set for the duration of the ItemsSource swap and reset in finally even
            // if the swap throws.
            _sorting = true;
            try
            {
                // Each view gets its own list copy of the same order; the sequence is enumerated
                // twice, once per copy.
                _elementGridView.ItemsSource = tasks.ToList();
                _elementGanttChartView.ItemsSource = tasks.ToList();
            }
            finally
            {
                _sorting = false;
            }
            // New rows start with default visibility, so the filter's visibility is applied again.
            ApplyRowVisibilityFilter();
        }

        public void NoFilter() { ApplyFilter(null); }
        /// <summary>
        /// PercentComplete is compared with 1, so the value runs as a fraction: 1 or more counts as
        /// complete.
        /// </summary>
        public void FilterByCompletedTasks() { ApplyFilter(new TaskFilter(t => t.PercentComplete >= 1)); }
        public void FilterByIncompleteTasks() { ApplyFilter(new TaskFilter(t => t.PercentComplete < 1)); }
        /// <summary>
        /// A task is late only when both dates are set and the finish falls after the deadline.
        /// </summary>
        public void FilterByLateTasks() { ApplyFilter(new TaskFilter(t => t.Deadline.HasValue && t.Finish.HasValue && t.Finish > t.Deadline)); }
        /// <summary>
        /// A milestone here is any task with zero duration.
        /// </summary>
        public void FilterByMilestoneTasks() { ApplyFilter(new TaskFilter(t => t.Duration == 0)); }
        public void FilterBySummaryTasks() { ApplyFilter(new TaskFilter(t => t.Summary)); }
        public void FilterByDurationOnlyTasks() { ApplyFilter(new TaskFilter(t => t.GetBarType() == BarType.DurationOnly)); }

        private void ApplyFilter(TaskFilter filter)
        {
            new ApplyFilterCommand(this, filter).Execute();
        }

        /// <summary>
        /// Marks each task visible when it matches the current filter and refreshes the rows.
        /// </summary>
        internal void RunFilter()
        {
            var filter = _filterDefinition.CurrentFilter;
            // A null filter shows every task; otherwise only matching tasks get Visible set.
            foreach (var t in _project.Tasks)
                t.Visible = filter == null || filter.IsMatch(t);
            ApplyRowVisibilityFilter();
            UpdateFilterDescription();
        }

        public void ShowRelatedSummaryRows()
        {
            _filterDefinition.ShowRelatedSummaryRows = !_filterDefinition.ShowRelatedSummaryRows;
            RunFilter();
        }

        internal void UpdateFilterDescription()
        {
            // The tooltip names the active filter and is cleared when no filter is active.
            ToolTip = _filterDefinition.CurrentFilter != null ? _filterDefinition.CurrentFilter.Name : null;
        }

        internal void CleanUpAdvanceFilter()
        {
            // An advanced filter that is no longer in the saved list is dropped, and all tasks are
            // shown again.
            if (_filterDefinition.CurrentFilter != null && !_filterDefinition.Items.Contains(_filterDefinition.CurrentFilter as AdvancedFilter)
                && _filterDefinition.CurrentFilter is AdvancedFilter)
                NoFilter();
        }

        public void FilterByDateRange() { ShowDialog("Date Range", new Size(320, 200), new DateRangeFilterEditor { DataContext = new DateRangeFilterViewModel(this) }); }
        public void FilterByUsingResource() { ShowDialog("Using Resource", new Size(320, 160), new UsingResourceFilterEditor { DataContext = new UsingResourceFilterViewModel(this) }); }
        public void ShowAdvancedFilter() { ShowDialog("Advanced", new Size(680, 300), new AdvancedFilterEditor(this, new AdvancedFilter())); }
        public void ShowMoreFilterDialog() { ShowDialog("More Filters", new Size(360, 300), new MoreFilterEditor { DataContext = new AdvancedFilterListViewModel(this) }); }

        public void ClearGroup() { Group(GroupType.None); }
        public void GroupByConstraintType() { Group(GroupType.ConstraintType); }
        public void GroupByDuration() { Group(GroupType.Duration); }
        public void GroupByMilestone() { Group(GroupType.Milestones); }
        public void GroupByResource() { Group(GroupType.Resource); }
        public void GroupByStatusDate() { Group(GroupType.Status); }
        public void GroupByTaskComplete() { Group(GroupType.TaskComplete); }
        public void GroupByTaskMode() { Group(GroupType.TaskMode); }

        private void Group(GroupType type)
        {
            var command = new ApplyGroupsCommand(this);
            var groups = new List<BaseGroup>();
            // At most one grouping level is built here; None passes an empty list, which brings
            // back the outline order.
            if (type != GroupType.None)
                groups.Add(BaseGroup.Create(type));
            // The current MaintainHierarchy setting is carried into the new definition.
            command.showEditGroupDefinition(groups, _groupDefinition.MaintainHierarchy);
            command.Execute();
        }

        /// <summary>
        /// Shows the rows grouped by <paramref name="definition"/>; no grouping restores the outline.
        /// </summary>
        internal void ApplyGroupDefinition(GroupDefinition definition)
        {
            // Only one earlier definition is kept; it is the one UndoGroupDefinition goes back to.
            _previousGroupDefinition = _groupDefinition;
            _groupDefinition = definition;
            _groupApplied = definition.Groups.Count > 0;
            // With groups the rows come from the definition; without them the plain task list is
            // used.
            ApplyRows(_groupApplied ? definition.BuildRows(_project.Tasks) : _project.Tasks.Cast<BaseTask>().ToList());
        }

        /// <summary>
        /// Restores the grouping that was applied before the last one.
        /// </summary>
        internal void UndoGroupDefinition()
        {
            // Going back also stores the current definition as the previous one, so a second call
            // returns to the grouping that was undone.
            if (_previousGroupDefinition != null)
                ApplyGroupDefinition(_previousGroupDefinition);
        }

        public void MaintainHierarchy()
        {
            // The flag is toggled and then the first group, if any, is applied again; any further
            // group levels are not rebuilt.
            _groupDefinition.MaintainHierarchy = !_groupDefinition.MaintainHierarchy;
            Group(_groupDefinition.Groups.Count > 0 ? _groupDefinition.Groups[0].Type : GroupType.None);
        }
        #endregion

        #region Zoom
        /// <summary>
        /// Zoom steps are whole numbers from 0 to 11; a factor of 3.6 zooms in to 2, and ZoomOut
        /// below gives 4.
        /// </summary>
        public void ZoomIn() { ChartViewZoomFactor = Math.Max(0, Math.Floor(ChartViewZoomFactor) - 1); }
        public void ZoomOut() { ChartViewZoomFactor = Math.Min(11, Math.Floor(ChartViewZoomFactor) + 1); }

        /// <summary>Scales the chart so that the whole project fits its width.</summary>
        public void ZoomEntireProject()
        {
            ZoomToRange(_project.GetMinDate(), _project.GetMaxDate());
        }

        /// <summary>Scales the chart so that the selected task fits its width.</summary>
        public void ZoomSelectedTask()
        {
            var task = SelectedTask;
            if (task != null && task.Start.HasValue && task.Finish.HasValue)
                ZoomToRange(task.Start.Value, task.Finish.Value);
        }

        private void ZoomToRange(DateTime start, DateTime finish)
        {
            // Both spans are kept at least 1 so that a same-day range or a chart with no width yet
            // still gives a finite result.
            double days = Math.Max(1, (finish - start).TotalDays);
            double width = Math.Max(1, _elementGanttChartView.ActualWidth);
            // Each zoom step doubles the days shown: find the step that first shows them all.
            double factor = 0;
            // The width cancels out, so the loop stops at the first factor with 7 × 2^factor at
            // least the day count, capped at 11: 30 days passes 7, 14 and 28 and stops at 3 (56
            // days).
            while (factor < 11 && width / (7 * Math.Pow(2, factor)) > width / days)
                factor++;
            ChartViewZoomFactor = factor;
            // After zooming, the chart scrolls to the selected task, if any.
            ScrollToTask(SelectedTask);
        }
        #endregion

        #region Dialogs
        /// <summary>
        /// Shows an editor in a modal dialog window owned by <paramref name="owner"/>'s window.
        /// </summary>
        internal void CreateDialog(string title, Size size, FrameworkElement owner, FrameworkElement editor)
        {
            var window = new DialogWindow(title, size, editor);
            // Without an owner element the dialog belongs to this view's window.
            window.Owner = owner != null ? Window.GetWindow(owner) : Window.GetWindow(this);
            // ShowDialog blocks until the window closes, so callers can read any changed options
            // right after it.
            window.ShowDialog();
        }

        internal void OpenNewBaseDialog(string title, Size size, FrameworkElement owner, FrameworkElement editor)
        {
            CreateDialog(title, size, owner, editor);
        }

        private void ShowDialog(string title, Size size, FrameworkElement editor)
        {
            // Dialogs opened this way are always owned by this view's window.
            CreateDialog(title, size, this, editor);
        }

        public void ShowTaskInfoDialog(TaskInfoKind kind)
        {
            // Without a selected task no dialog opens.
            if (SelectedTask != null)
                ShowDialog("Task Information", new Size(520, 420), new TaskInfoOptions { DataContext = new TaskInfoViewModel(this, SelectedTask, kind) });
        }

        public void ShowLinkDialog(Predecessor predecessor)
        {
            ShowDialog("Task Dependency", new Size(380, 200), new TaskInfoOptions { DataContext = new PredecessorEditor(this, predecessor) });
        }

        public void ShowGridColumnsDialog() { ShowDialog("Grid Columns", new Size(360, 320), new ColumnOrderEditor { DataContext = new ColumnOrderViewModel(this) }); }
        public void ShowFieldStylesDialog() { ShowDialog("Field Styles", new Size(480, 420), new FieldStylesOptions { DataContext = new FieldStylesViewModel(this) }); }
        public void ShowGroupByDialog() { ShowDialog("Group By", new Size(420, 300), new GroupByEditor { DataContext = new GroupByViewModel(this) }); }
        public void ShowSortDialog() { ShowDialog("Sort", new Size(380, 260), new SortOptions { DataContext = new SortDialogViewModel(this) }); }
        public void ShowTimescaleDialog() { ShowDialog("Timescale", new Size(520, 420), new TimescaleOptions { DataContext = new TimescaleViewModel(this) }); }
        public void ShowProjectInfoDialog() { ShowDialog("Project Information", new Size(420, 300), new ProjectInfoEditor(this)); }
        public void ShowWorkingTimeDialog() { ShowDialog("Change Working Time", new Size(640, 520), new WorkingTimeOptions { DataContext = new CalendarEditorViewModel(this, _project.GetMinDate(), _project.GetMaxDate()) }); }
        public void ShowBarStylesDialog() { ShowDialog("Bar Styles", new Size(560, 480), new BarStyleOptions { DataContext = new BarStyleEditor(this, false) }); }
        public void ShowResourceDialog() { ShowDialog("Resources", new Size(420, 320), new ResourceEditor(this)); }
        public void ShowProgressLineDialog() { ShowDialog("Progress Lines", new Size(420, 300), new ProgressLineOptions { DataContext = new ProgressLineOptionsViewModel(this) }); }
        public void ShowZoomDialog() { ShowDialog("Zoom", new Size(300, 200), new ZoomEditor(this)); }

        /// <summary>
        /// Shows the print dialog (font, preview, print) for A4 pages in landscape.
        /// </summary>
        public void ShowPrintDialog(FrameworkElement owner)
        {
            // The page size is A4 landscape in device-independent pixels: 11.69 × 96 ≈ 1122 wide
            // and 8.27 × 96 ≈ 794 high.
            var data = new PrintOptionsDataContext(this, new Size(11.69 * 96, 8.27 * 96));
            CreateDialog("Print", new Size(480, 360), owner, new PrintOptions { DataContext = data });
        }

        internal void ShowNewCalendarExceptionDialog(DateTime start, DateTime nextStart, int days, TaskDragPanel panel)
        {
            CreateDialog("Planning Wizard", new Size(420, 240), this, new ConflictResolverEditor { DataContext = new ConflictResolverViewModel(this, start, nextStart, days, panel) });
        }
        #endregion

        #region Layout helpers
        /// <summary>Refreshes the rows, the links and the commands after a change.</summary>
        internal void UpdateView()
        {
            // The outline is rebuilt first so that summary flags and subtask lists are current
            // before visibility is reapplied and both views repaint.
            RebuildOutline();
            ApplyRowVisibilityFilter();
            _elementGridView.Invalidate();
            _elementGanttChartView.Invalidate();
            UpdateTaskCommandsState();
        }

        private void ShowRow(int row, bool visible)
        {
            // The chart may hold fewer rows than the grid, so its row is only changed when it
            // exists.
            _elementGridView.Rows[row].Visible = visible;
            if (row < _elementGanttChartView.Rows.Count)
                _elementGanttChartView.Rows[row].Visible = visible;
        }

        internal int GetTaskRow(BaseTask task)
        {
            // Returns the grid row holding this exact task object, by reference, or -1 when the
            // current rows do not contain it.
            var rows = _elementGridView.Rows;
            for (int i = 0; i < rows.Count; i++)
                if (ReferenceEquals(rows[i].DataItem, task))
                    return i;
            return -1;
        }

        private void UpdateTaskCommandsState()
        {
            // Both the toolbar buttons and the context menu items are brought in line with the
            // current history and selection.
            UpdateUndoButtons();
            if (_contextMenuModel != null)
                _contextMenuModel.UpdateState(this);
        }

        private void OnSelectedTaskChanged(object sender, EventArgs e)
        {
            fireSelectedIndexChanged();
        }

        private void UpdateLinks()
        {
            _elementGanttChartView.Invalidate();
        }

        private void updateBarHeight(bool refresh)
        {
            // Only styles set to follow the common setting take the view's bar height; the others
            // keep their own.
            foreach (var style in _barStyles)
                if (style.UseCommonBarHeightSettings)
                    style.BarHeight = BarHeight;
            if (refresh)
                _elementGanttChartView.Invalidate();
        }

        private void UpdateChartViewGradations(bool refresh)
        {
            _elementGanttChartView.RefreshTimescale();
            // The header row heights are synced again only when a refresh is asked for.
            if (refresh)
                SyncHeaderRowHeights();
        }

        /// <summary>
        /// Derives the zoom factor from the top tier's current settings on the first layout.
        /// </summary>
        private void Chart_ExecuteFirstLayout()
        {
            var tier = Timescale.GetTopTier();
            // The factor starts at 0, which is what remains when there is no top tier or no preset
            // matches.
            _zoomFactor = 0;
            if (tier == null)
                return;
            // The factor is the first preset of the top tier's level with the tier's units.
            var presets = TimescaleHelper.GetPresetScaleTiers(Timescale.GetTierLevel(tier), CultureInfo);
            // The index of the first preset with the tier's units becomes the zoom factor, limited
            // to 0 through 11; a match at the third preset gives 2.
            for (int i = 0; i < presets.Length && i <= 11; i++)
                if (presets[i].Units == tier.Units)
                {
                    _zoomFactor = i;
                    break;
                }
        }
        #endregion
    }
}
