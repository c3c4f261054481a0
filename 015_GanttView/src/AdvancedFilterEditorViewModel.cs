/*
 * Backs the dialog that edits one advanced filter as a list of condition rows. The rows are clones
 * of the filter's conditions plus one trailing blank row, so the filter itself changes only when a
 * save copies validated rows back through InitCustomFilter. Validation, the save flag and delete
 * all depend on that blank last row. Confirm validates, saves pending edits, then updates and
 * applies the filter and closes. A close request first dismisses any open drop-down, and teardown
 * unsubscribes from the row list.
 */
using C1.GanttView;
using C1.WPF;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

internal class AdvancedFilterEditorViewModel : DialogViewModel
{
    private AdvancedFilter _filter;
    private RelayCommand _clearCommand;
    private RelayCommand _deleteCommand;
    private RelayCommand _saveCommand;
    /// <summary>
    /// Validated clones built by VerityFilters; save and confirm read them, so they are only
    /// current right after a successful validation.
    /// </summary>
    private List<ConditionTaskFilter> _conditions;
    private BindingList<ConditionTaskFilter> _conditionsSource;
    private bool _isSaveEnable;
    private Visibility _applyButtonVisibility;
    /// <summary>
    /// Index of the selected row, read by the delete command.
    /// </summary>
    private int _selectIndex;
    public RelayCommand ClearCommand => _clearCommand;

    public RelayCommand SaveCommand => _saveCommand;

    public RelayCommand DeleteCommand => _deleteCommand;
    
    public Visibility ApplyButtonVisibility { get => _applyButtonVisibility; set { _applyButtonVisibility = value; } }

    public BindingList<ConditionTaskFilter> ConditionsSource => _conditionsSource;

    public bool IsSaveEnable { get  => _isSaveEnable; set { _isSaveEnable = value; Changed("IsSaveEnable"); } }

    public string FilterName { get => _filter.Name; set { _filter.Name = value; Changed("FilterName"); } }
    public int SelectIndex { get => _selectIndex; set { _selectIndex = value; } }

    public AdvancedFilterEditorViewModel(C1GanttView pParent) : base(pParent)
    {
        // Opened on the gantt's current filter, the dialog shows Apply and stays open after Save.
        ApplyButtonVisibility = Visibility.Visible;
        if (GanttView.FilterDefinition.CurrentFilter is AdvancedFilter)
        {
            _filter = (GanttView.FilterDefinition.CurrentFilter as AdvancedFilter);
        }
        else
        {
            // When the current filter is not an advanced one, a fresh filter with a generated name
            // is edited instead; it joins the gantt's filter list only once saved.
            _filter = new AdvancedFilter();
            _filter.Name = GanttView.FilterDefinition.Items.GetGeneratedName();
        }
        InitFilter();
    }

    public AdvancedFilterEditorViewModel(C1GanttView pParent, AdvancedFilter filter) : base(pParent)
    {
        // Opened for a given filter, Apply is hidden and a successful Save closes the dialog.
        ApplyButtonVisibility = Visibility.Collapsed;
        _filter = filter;
        InitFilter();
    }

    private void InitFilter()
    {
        _conditionsSource = new BindingList<ConditionTaskFilter>();
        // Subscribing before filling means each Add below already updates IsSaveEnable.
        _conditionsSource.ListChanged += _ConditionsSource_ListChanged;

        foreach (var condition in _filter.Conditions)
        {
            // Clones keep edits off the filter's own conditions until a save.
            _conditionsSource.Add(condition.Clone());
        }
        // Trailing blank row for entering a new condition; validation skips it.
        _conditionsSource.Add(new ConditionTaskFilter());
        // set command 
        _clearCommand = new RelayCommand(ExecuteClearCommand);
        _saveCommand = new RelayCommand(ExecuteSaveCommand);
        _deleteCommand = new RelayCommand(ExecuteDelCommand);
        SelectIndex = 0;

    }

    private void _ConditionsSource_ListChanged(object sender, ListChangedEventArgs e)
    {
        // The count includes the blank row, so 2 means at least one real condition: one condition
        // plus the blank row gives 2 and enables Save, while a lone blank row gives 1 and disables
        // it.
        IsSaveEnable = _conditionsSource.Count >= 2;
    }

    private void ExecuteClearCommand()
    {
        _conditionsSource.Clear();
        Changed("ConditionsSource");
    }

    private void ExecuteDelCommand()
    {
        // With more than two rows the selected row is removed, but a selected blank last row is
        // kept and the row above it goes instead: with 4 rows and SelectIndex 3, index 2 is
        // removed. Otherwise the list is reset to a single blank row, which also turns Save off.
        if (_conditionsSource.Count > 2)
        {
            if (SelectIndex != _conditionsSource.Count - 1)
            {
                _conditionsSource.RemoveAt(SelectIndex);
            }
            else
            {
                _conditionsSource.RemoveAt(SelectIndex - 1);
            }
        }
        else
        {
            _conditionsSource.Clear();
            _conditionsSource.Add(new ConditionTaskFilter());
        }
        Changed("ConditionsSource");
    }

    private bool VerityFilters()
    {
        if (string.IsNullOrEmpty(FilterName))
        {
            MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "FilterDialog", "Error_EmptyFilterName", "The filter name must be a non-empty string."), "C1GanttView", MessageBoxButton.OK);
            return false;
        }
        _conditions = new List<ConditionTaskFilter>();
        // The last row is treated as the blank entry row and is never validated; with only that
        // row present there is no condition and validation fails.
        if (_conditionsSource.Count - 1 > 0)
        {
            for (var i = 0; i < _conditionsSource.Count - 1; i++)
            {
                var _criteria = _conditionsSource[i];
                // Each row must name a field and an operator; the first row that fails stops
                // validation with a message.
                if (_criteria.FilterField.Equals(FilterField.None)
                    || _criteria.TestOperator == null)
                {
                    MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "FilterDialog", "Error_InvalidCondition", "This is not a valid condition.\nA valid condition must have Field Name, Test Operator, Value(s)"), "C1GanttView", MessageBoxButton.OK);
                    return false;
                }
                _conditions.Add(_criteria.Clone());
            }

        }
        else
        {
            MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "FilterDialog", "Error_NoConditionExist", "At least one condition row must be defined."), "C1GanttView", MessageBoxButton.OK);
            return false;
        }
        return true;
    }

    private void ExecuteSaveCommand(object o)
    {
        if (VerityFilters())
        {
            // Copies the validated clones into the filter and adds it to the gantt's list if
            // absent, so a new filter appears in the list only after its first save.
            _filter.InitCustomFilter(FilterName, _conditions);
            if (!GanttView.FilterDefinition.Items.Contains(_filter))
                GanttView.FilterDefinition.Items.Add(_filter);
            // Clearing the flag keeps OnConfirm from saving the same edits again.
            IsSaveEnable = false;
            if (ApplyButtonVisibility.Equals(Visibility.Collapsed))
            {
                CloseCommand.Execute(o);
            }
        }
    }
    internal override void OnConfirm(object o)
    {
        // Runs a save first when edits are pending, then updates and applies the filter only if it
        // is in the gantt's filter list, and closes the dialog.
        if (VerityFilters())
        {
            if (IsSaveEnable)
            {
                ExecuteSaveCommand(o);
            }

            if (_filter != null && GanttView.FilterDefinition.Items.Contains(_filter))
            {
                new UpdateFilterOperation(GanttView, _filter, FilterName, _conditions).Execute();
                new ApplyFilterCommand(GanttView, _filter).Execute();
                CloseCommand.Execute(o);
            }
        }
    }

    internal override bool CanClose(UserControl uc)
    {
        var editor = (uc as AdvancedFilterEditor);
        // With an open date picker or combo box drop-down, a close request only closes the first
        // such drop-down found and cancels the close, so the dialog stays open.
        var datePickers = editor.GetChildren<C1.WPF.DateTimeEditors.C1DatePicker>().Where(d => d.IsDropDownOpen);
        var comboBoxes = editor.GetChildren<C1.WPF.C1ComboBox>().Where(d => d.IsDropDownOpen);
        foreach (var picker in datePickers)
        {
            picker.IsDropDownOpen = false;
            return false;
        }
        foreach (var picker in comboBoxes)
        {
            picker.IsDropDownOpen = false;
            return false;
        }
        return true; 
    }

    internal override void OnClosed()
    {
        // Unsubscribes the handler from the row list, then lets the gantt clean up its
        // advanced-filter state.
        _conditionsSource.ListChanged -= _ConditionsSource_ListChanged;
        GanttView.CleanUpAdvanceFilter();
        base.OnClosed();
    }
}
