/*
 * Backs the dialog listing the gantt's saved advanced filters, working directly on the gantt's
 * filter list so delete and clear change the stored definitions. Selection follows the list: on
 * load and after any change the last filter is selected, so a filter just added by the editor's
 * save becomes selected. New and edit open the advanced editor dialog on a fresh or the selected
 * filter. Confirm applies the selected filter and closes.
 */
using C1.GanttView;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using System.ComponentModel;

internal class AdvancedFilterListViewModel : DialogViewModel
{
    private BindingList<AdvancedFilter> _filtersSource;
    private AdvancedFilter _selectedFilter;

    public AdvancedFilter SelectedFilter { get => _selectedFilter; set { _selectedFilter = value; Changed("SelectedFilter"); } }

    #region Command
    private RelayCommand _newCommand;
    public RelayCommand NewCommand => _newCommand;

    private RelayCommand _editorCommand;
    public RelayCommand EditorCommand => _editorCommand;

    private RelayCommand _clearCommand;
    public RelayCommand ClearCommand => _clearCommand;

    private RelayCommand _deleteCommand;
    public RelayCommand DeleteCommand => _deleteCommand;
    #endregion

    public BindingList<AdvancedFilter> FiltersSource => _filtersSource;

    public AdvancedFilterListViewModel(C1GanttView pParent) : base(pParent)
    {
        _newCommand = new RelayCommand(ExecuteNewCommand);
        _editorCommand = new RelayCommand(ExecuteEditFilterCommand);
        _deleteCommand = new RelayCommand(ExecuteDelFilterCommand);
        _clearCommand = new RelayCommand(ExecuteClearAllFilterCommand);
        // This is the gantt's own list object, not a copy, so changes from this dialog and from
        // the editor's save both land in it.
        _filtersSource = GanttView.FilterDefinition.Items;

        SelectFilterIndex();
        _filtersSource.ListChanged += _FiltersSource_ListChanged;
    }

    private void _FiltersSource_ListChanged(object sender, ListChangedEventArgs e)
    {
        SelectFilterIndex();
    }

    private void SelectFilterIndex()
    {
        // Picks the last filter, or null on an empty list, which makes edit, delete and confirm do
        // nothing.
        SelectedFilter = _filtersSource.Count > 0 ? _filtersSource[_filtersSource.Count - 1] : null;
    }

    private void ExecuteNewCommand(object obj)
    {
        AdvancedFilter newAdvanceFilter = new AdvancedFilter();
        // The name is generated up front; the filter is only added to the list when the editor
        // saves it.
        newAdvanceFilter.Name = GanttView.FilterDefinition.Items.GetGeneratedName();
        GanttView.OpenNewBaseDialog(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_Advanced", "Advanced"), new System.Windows.Size(680, 300),
                        obj as MoreFilterEditor, new AdvancedFilterEditor(GanttView, newAdvanceFilter));
    }

    private void ExecuteEditFilterCommand(object obj)
    {
        if (SelectedFilter != null)
        {
            GanttView.OpenNewBaseDialog(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_Advanced", "Advanced"), new System.Windows.Size(680, 300),
                         obj as MoreFilterEditor, new AdvancedFilterEditor(GanttView, SelectedFilter));
        }
    }

    private void ExecuteDelFilterCommand()
    {
        if (SelectedFilter != null)
        {
            _filtersSource.Remove(SelectedFilter);
        }
    }

    private void ExecuteClearAllFilterCommand()
    {
        if (_filtersSource.Count > 0)
        {
            _filtersSource.Clear();
        }
    }
    internal override void OnConfirm(object o)
    {
        if (SelectedFilter != null)
        {
            new ApplyFilterCommand(GanttView, SelectedFilter).Execute();
            CloseCommand.Execute(o);
        }
    }
    internal override void OnClosed()
    {
        // Unsubscribing matters because the list belongs to the gantt and outlives this dialog.
        _filtersSource.ListChanged -= _FiltersSource_ListChanged;

        GanttView.CleanUpAdvanceFilter();
        base.OnClosed();
    }
}
