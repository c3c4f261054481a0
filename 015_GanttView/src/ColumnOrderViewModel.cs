/*
 * Lets a dialog reorder a gantt view's columns: it copies the captioned columns into a bindable
 * list, moves the selected entry one place up or down, and on confirm hands the new order to
 * ColumnLayoutApplier before closing. Each move goes through the SelectColumnIndex setter, which
 * re-enables or disables both move commands.
 */
using C1.GanttView;
using C1.WPF.GanttView;
using System.ComponentModel;

internal class ColumnOrderViewModel : DialogViewModel
{
    int selectedColumnIndex;
    BindingList<BaseColumn> columns;

    public int SelectColumnIndex
    {
        get => selectedColumnIndex;
        set
        {
            selectedColumnIndex = value;
            // Move up needs a row above, so index 0 and -1 both disable it.
            moveUpCommand.IsEnabled = selectedColumnIndex > 0;
            // Move down is enabled only when a row is selected and a row exists below, so MoveDown
            // never reads index -1.
            moveDownCommand.IsEnabled = selectedColumnIndex >= 0 && selectedColumnIndex < columns.Count - 1;
            OnPropertyChanged(nameof(SelectColumnIndex));
        }
    }
    public BindingList<BaseColumn> Columns => columns;

    RelayCommand moveUpCommand;
    public RelayCommand MoveUpCommand => moveUpCommand;
    RelayCommand moveDownCommand;
    public RelayCommand MoveDownCommand => moveDownCommand;
    public ColumnOrderViewModel(C1GanttView gantt) : base(gantt)
    {
        moveUpCommand = new RelayCommand(MoveUp);
        moveDownCommand = new RelayCommand(MoveDown);
        LoadColumns();
        // Assigning through the property sets both commands' enabled state; with no columns, both
        // stay disabled.
        SelectColumnIndex = 0;
    }

    void LoadColumns()
    {
        columns = new BindingList<BaseColumn>();
        foreach (var item in Gantt.Columns)
        {
            // Columns with an empty caption are left out, and custom field columns also need a
            // non-empty Name.
            if (item.Caption.Length > 0)
            {
                if (!(item is CustomFieldColumn) || (item as CustomFieldColumn).Name.Length > 0)
                {
                    BaseColumn col = null;
                    if (!(item is CustomFieldColumn))
                        col = new TaskPropertyColumn();
                    else
                        col = new CustomFieldColumn();

                    // The list holds new column objects, so moving them does not reorder
                    // Gantt.Columns.
                    item.CopyTo(col);
                    columns.Add(col);
                }
            }
        }
    }

    private void MoveUp()
    {
        // For example, index 2 is removed and reinserted at 1, and the selection follows it to 1.
        int index = SelectColumnIndex;
        var col = columns[index];
        columns.RemoveAt(index);
        columns.Insert(index - 1, col);
        SelectColumnIndex = index - 1;
    }
    private void MoveDown()
    {
        int index = SelectColumnIndex;
        var col = columns[index];
        columns.RemoveAt(index);
        columns.Insert(index + 1, col);
        SelectColumnIndex = index + 1;
    }

    internal override void ConfirmAndClose(object parameter)
    {
        var cmd = new ColumnLayoutApplier(Gantt);
        // The applier gets the gantt's current columns and the edited list before Execute runs.
        cmd.SetColumns(Gantt.Columns);
        cmd.SetNewOrder(columns);
        cmd.Execute();
        CloseCommand.Execute(parameter);
    }
}
