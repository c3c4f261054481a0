/*
 * Backs a sort dialog for a C1GanttView that holds three sort keys, each a property descriptor
 * plus a direction, seeded from the gantt's current TaskComparer when there is one. The combo
 * boxes offer a fixed list of Task properties, plus custom field columns, plus a "None" entry
 * whose value is null. Applying builds a new TaskComparer from the keys in order, stopping at the
 * first empty one, then runs a ComparerSortCommand and closes the dialog. If the first key is
 * empty, a message is shown instead. Reset clears all three keys and raises change notifications
 * so the bindings refresh.
 */
using C1.GanttView;
using C1.WPF;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal class SortDialogViewModel : DialogViewModel
{
    #region ctor
    public SortDialogViewModel(C1GanttView gantt)
        : base(gantt)
    {
        // Each key starts with a null descriptor, which matches the "None" choice, and ascending
        // order, so keys the current comparer doesn't cover stay empty.
        FristCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);
        SecondCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);
        ThridCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);

        // The cast yields null when the current comparer is of another type, and then all three
        // keys stay empty.
        var taskComp = gantt.CurrentComparer as TaskComparer;
        if (taskComp != null)
        {
            List<PropertyComparerInfo> properties = taskComp.Properties;
            // SetProperty ignores indexes above 2, so a comparer holding more than three
            // properties only fills the first three keys.
            for (int i = 0; i < properties.Count; i++)
            {
                SetProperty(properties[i], i);
            }
        }

        ResetCommand = new RelayCommand(Reset);
    }
    #endregion ctor
    #region Published Properties

    public RelayCommand ResetCommand { get; private set; }
    /// <summary>
    /// The list is rebuilt on every read, so custom field columns added to the gantt since the last
    /// read are included.
    /// </summary>
    public List<ComboItem> SortPropertyData => GetSortComparerPropertyData();
    #endregion

    #region Members
    public PropertyComparerInfo FristCompareInfo { get; private set; }
    public PropertyComparerInfo SecondCompareInfo { get; private set; }
    public PropertyComparerInfo ThridCompareInfo { get; private set; }

    /// <summary>
    /// The keys are nested: the second counts only if the first is set, and the third only if the
    /// second is set. For example, first = Start, second = None and third = Finish gives a comparer
    /// on Start alone, and Finish is dropped.
    /// </summary>
    internal override void ApplySort(object parameter)
    {
        if (FristCompareInfo.PropertyDescriptor != null)
        {
            TaskComparer newComparer = new TaskComparer();
            newComparer.AddPropertyComparerInfo(FristCompareInfo.PropertyDescriptor, FristCompareInfo.Direction);
            if (SecondCompareInfo.PropertyDescriptor != null)
            {
                newComparer.AddPropertyComparerInfo(SecondCompareInfo.PropertyDescriptor, SecondCompareInfo.Direction);
                if (ThridCompareInfo.PropertyDescriptor != null)
                {
                    newComparer.AddPropertyComparerInfo(ThridCompareInfo.PropertyDescriptor, ThridCompareInfo.Direction);
                }
            }

            // The sort runs and the dialog closes only on this path, so the dialog stays open
            // after the None message.
            ComparerSortCommand sort = new ComparerSortCommand(gantt, newComparer);
            sort.Execute();
            CloseCommand.Execute(parameter);
        }
        else
        {
            MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "SortDialog", "Error_FirstPropertyDescriptorIsNull", "The first property cannot be None."), "C1GanttView", MessageBoxButton.OK);
        }
    }

    /// <summary>
    /// Closes the first open drop-down it finds and returns false at once, so one call closes at
    /// most one drop-down. It returns true only when none was open, and it expects the dialog to be
    /// a SortOptions.
    /// </summary>
    internal override bool CloseDropDownsIfOpen(UserControl dialog)
    {
        foreach (var comboBox in (dialog as SortOptions).GetChildren<C1.WPF.C1ComboBox>().Where(p => p.IsDropDownOpen))
        {
            comboBox.IsDropDownOpen = false;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Maps a position in the comparer's property list to a key slot, so 0 is the first key and 2
    /// is the third; any other index is ignored.
    /// </summary>
    private void SetProperty(C1.GanttView.PropertyComparerInfo info, int idx)
    {
        switch (idx)
        {
            case 0:
                FristCompareInfo = info;
                break;
            case 1:
                SecondCompareInfo = info;
                break;
            case 2:
                ThridCompareInfo = info;
                break;
        }
    }

    private void Reset()
    {
        SecondCompareInfo = ThridCompareInfo = FristCompareInfo = null;
        FristCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);
        SecondCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);
        ThridCompareInfo = new PropertyComparerInfo(null, ListSortDirection.Ascending);
        // The setters are private and raise no notification themselves, so these calls are what
        // make the bound controls show the cleared keys.
        NotifyPropertyChanged("FristCompareInfo");
        NotifyPropertyChanged("SecondCompareInfo");
        NotifyPropertyChanged("ThridCompareInfo");
    }

    private List<ComboItem> GetSortComparerPropertyData()
    {
        // Find is called with ignoreCase set to true and returns null when no property matches,
        // which would make that entry act like None.
        var sourceProperties = TypeDescriptor.GetProperties(typeof(Task));

        List<ComboItem> data = new List<ComboItem>();
        // The null value marks "None", and ApplySort treats a null descriptor as an unused key.
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_None", "None"), Value = null });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_TaskName", "Task Name"), Value = sourceProperties.Find("Name", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_TaskMode", "Task Mode"), Value = sourceProperties.Find("Mode", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Duration", "Duration"), Value = sourceProperties.Find("Duration", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_DurationUnits", "Duration Units"), Value = sourceProperties.Find("DurationUnits", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Start", "Start"), Value = sourceProperties.Find("Start", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Finish", "Finish"), Value = sourceProperties.Find("Finish", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_PercentComplete", "% Complete"), Value = sourceProperties.Find("PercentComplete", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ConstraintType", "Constraint Type"), Value = sourceProperties.Find("ConstraintType", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ConstraintDate", "Constraint Date"), Value = sourceProperties.Find("ConstraintDate", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_ResourceNames", "Resource Names"), Value = sourceProperties.Find("ResourceNames", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_OutlineLevel", "Outline Level"), Value = sourceProperties.Find("OutlineLevel", true) });
        data.Add(new ComboItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "TaskProperty_Deadline", "Deadline"), Value = sourceProperties.Find("Deadline", true) });

        // Only CustomFieldColumns with both a non-empty Name and a non-empty Caption are listed,
        // and the entry shows the Name, not the Caption.
        foreach (var column in gantt.Columns)
        {
            if (column is CustomFieldColumn)
            {
                var c = (column as CustomFieldColumn);
                if (!string.IsNullOrEmpty(c.Name) && !string.IsNullOrEmpty(c.Caption))
                    data.Add(new ComboItem { Name = c.Name, Value = c.customField });
            }
        }

        return data;
    }
    #endregion
}
