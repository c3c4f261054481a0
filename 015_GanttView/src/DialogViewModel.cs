using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using C1.WPF.GanttView;

/// <summary>
/// Base of the dialog view models. It holds the owning gantt view, the change notification and the
/// commands the dialog buttons bind to. The derived dialogs name the owner and the notification
/// differently, so every name they call is served here. The confirm, close-check and reset steps
/// each run through a chain of virtual methods, one per name the derived dialogs override, so that
/// the one a dialog overrides is the one that runs.
/// </summary>
internal class DialogViewModel : INotifyPropertyChanged
{
    private readonly C1GanttView _owner;
    private readonly ICommand _applyCommand;
    private readonly ICommand _closeCommand;
    private readonly ICommand _resetCommand;

    public event PropertyChangedEventHandler PropertyChanged;

    public DialogViewModel(C1GanttView owner)
    {
        _owner = owner;
        _applyCommand = new RelayCommand(p => Apply(p));
        _closeCommand = new RelayCommand(p => Close(p));
        _resetCommand = new RelayCommand(p => ResetFilter());
    }

    #region Owner
    public C1GanttView GanttView { get { return _owner; } }
    internal C1GanttView Gantt { get { return _owner; } }
    internal C1GanttView _view { get { return _owner; } }
    internal C1GanttView view { get { return _owner; } }
    internal C1GanttView _ganttView { get { return _owner; } }
    internal C1GanttView gantt { get { return _owner; } }
    internal C1GanttView View { get { return _owner; } }
    #endregion

    #region Change notification
    internal void OnPropertyChanged(string propertyName)
    {
        PropertyChangedEventHandler handler = PropertyChanged;
        if (handler != null)
            handler(this, new PropertyChangedEventArgs(propertyName));
    }
    internal void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) { OnPropertyChanged(propertyName); }
    internal void Notify(string propertyName) { OnPropertyChanged(propertyName); }
    internal void Changed(string propertyName) { OnPropertyChanged(propertyName); }
    internal void NotifyPropertyChanged(string propertyName) { OnPropertyChanged(propertyName); }
    #endregion

    #region Commands
    /// <summary>The OK button: runs the dialog's confirm step.</summary>
    public ICommand ApplyCommand { get { return _applyCommand; } }
    public ICommand OkCommand { get { return _applyCommand; } }
    /// <summary>The Cancel button and the window's close: closes when no drop-down is open.</summary>
    public ICommand CloseCommand { get { return _closeCommand; } }
    public ICommand CancelCommand { get { return _closeCommand; } }
    /// <summary>The Reset button of the filter and group dialogs.</summary>
    public ICommand ResetCommand { get { return _resetCommand; } }
    #endregion

    #region Confirm chain
    internal virtual void Apply(object parameter) { OnApply(parameter); }
    internal virtual void OnApply(object parameter) { OnConfirm(parameter); }
    internal virtual void OnConfirm(object parameter) { Confirm(parameter); }
    internal virtual void Confirm(object parameter) { ApplySort(parameter); }
    internal virtual void ApplySort(object parameter) { ApplyAndClose(parameter); }
    internal virtual void ApplyAndClose(object parameter) { ConfirmAndClose(parameter); }
    internal virtual void ConfirmAndClose(object parameter) { Close(parameter); }
    #endregion

    #region Close-check chain
    /// <summary>Returns false when the dialog must stay open, for example to close an open drop-down first.</summary>
    internal virtual bool CanClose(UserControl content) { return TryCloseDropDowns(content); }
    internal virtual bool TryCloseDropDowns(UserControl content) { return CloseDropDownsIfOpen(content); }
    internal virtual bool CloseDropDownsIfOpen(UserControl content) { return CloseOpenDatePickers(content); }
    internal virtual bool CloseOpenDatePickers(UserControl content) { return CloseOpenComboBoxes(content); }
    internal virtual bool CloseOpenComboBoxes(UserControl content) { return true; }
    #endregion

    #region Reset chain
    internal virtual void ResetFilter() { ResetGroups(); }
    internal virtual void ResetGroups() { }
    #endregion

    /// <summary>Runs once the hosting window has closed.</summary>
    internal virtual void OnClosed() { ReleasePages(); }
    internal virtual void ReleasePages() { }

    /// <summary>
    /// Closes the window that hosts <paramref name="parameter"/> (the dialog's content) when the
    /// close check allows it.
    /// </summary>
    private void Close(object parameter)
    {
        var element = parameter as DependencyObject;
        var window = element as Window ?? (element != null ? Window.GetWindow(element) : null);
        var content = parameter as UserControl ?? (window != null ? window.Content as UserControl : null);
        if (!CanClose(content))
            return;
        if (window != null)
            window.Close();
    }
}
