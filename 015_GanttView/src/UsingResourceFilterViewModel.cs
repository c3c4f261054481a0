/*
 * A dialog view model picks a task resource for a resource filter on a Gantt view. It exposes the
 * view's TaskResources as the choices. It edits the current UsingResourceFilter in place when one
 * is active, and otherwise a new one built for the view. Confirming runs ApplyFilterCommand and
 * then closes the dialog.
 */
using C1.GanttView;
using C1.WPF;
using C1.WPF.GanttView;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal class UsingResourceFilterViewModel : DialogViewModel
{
    private UsingResourceFilter _filter;

    public ResourceCollection TaskResources
    {
        get { return _view.TaskResources; }
    }

    public Resource FilterResource
    {
        get
        {
            return _filter.Resource;
        }
        set
        {
            // Notification is raised only when a different resource is chosen, so reselecting the
            // same resource is silent.
            if (_filter.Resource != value)
            {
                _filter.Resource = value;
                OnPropertyChanged("FilterResource");
            }
        }
    }

    public UsingResourceFilterViewModel(C1GanttView view)
        : base(view)
    {
        _filter = _view.FilterDefinition.CurrentFilter is UsingResourceFilter ? _view.FilterDefinition.CurrentFilter as UsingResourceFilter : new UsingResourceFilter(_view);
    }

    internal override void ApplyAndClose(object o)
    {
        new ApplyFilterCommand(_view, _filter).Execute();
        CloseCommand.Execute(o);
    }

    internal override bool CloseOpenComboBoxes(UserControl editor)
    {
        // Only the first open combo box is closed, returning false. The result is true only when
        // none was open.
        var combo = (editor as UsingResourceFilterEditor).GetChildren<C1ComboBox>().Where(x => x.IsDropDownOpen).FirstOrDefault();
        if (combo != null)
        {
            combo.IsDropDownOpen = false;
            return false;
        }
        return true;
    }

    internal override void ResetFilter()
    {
        // The filter description is refreshed before base reset logic runs.
        _view.UpdateFilterDescription();
        base.ResetFilter();
    }
}
