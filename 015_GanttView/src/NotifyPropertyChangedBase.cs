/*
 * Base view model that raises PropertyChanged for two menu-visibility flags and offers a virtual
 * UpdateState hook, which subclasses override to refresh their command state from a C1GanttView.
 */
using System.ComponentModel;
using C1.WPF.GanttView;

internal class NotifyPropertyChangedBase : INotifyPropertyChanged
{
  public event PropertyChangedEventHandler PropertyChanged;

  public NotifyPropertyChangedBase()
  {
    // ShowColumnHeaderMenu starts false, which equals its default, so no event fires; ShowCellMenu
    // starts true.
    ShowColumnHeaderMenu = false;
    ShowCellMenu = true;
  }

  public bool ShowColumnHeaderMenu
  {
    get => _showColumnHeaderMenu;
    set
    {
      if(value != _showColumnHeaderMenu)
      {
        _showColumnHeaderMenu = value;
        RaisePropertyChanged("ShowColumnHeaderMenu");
      }
    }
  }

  public bool ShowCellMenu
  {
    get => _showCellMenu;
    set 
    {
      if (value != _showCellMenu)
      {
        _showCellMenu = value;
        RaisePropertyChanged("ShowCellMenu");
      }
    }
  }

  internal void RaisePropertyChanged(string propertyName)
  {
    // Copying the delegate to a local means a handler removed between the null check and the call
    // cannot cause a NullReferenceException.
    PropertyChangedEventHandler handler = this.PropertyChanged;
    if (handler != null)
    {
      handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }

  /// <summary>
  /// Does nothing by default; GridViewContextMenuViewModel overrides it.
  /// </summary>
  public virtual void UpdateState(C1GanttView ganttView)
  {
  }

  private bool _showColumnHeaderMenu;
  private bool _showCellMenu;
}
