namespace C1.WPF.Olap
{
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;
  using System.Windows.Media;

  /// <summary>
  /// Represents an item on the field list.
  /// </summary>
  public class DraggableItem : Grid
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="DraggableItem"/> class.
    /// </summary>
    public DraggableItem()
    {
      // The owning panel can only be found once the item is in the visual tree, so connection
      // waits for Loaded.
      Loaded += DraggableItem_Loaded;
    }

    /// <summary>
    /// Loaded can fire again each time the item re-enters the tree. The nearest C1OlapPanel
    /// ancestor is used, and with none the item gets no drag.
    /// </summary>
    private void DraggableItem_Loaded(object sender, RoutedEventArgs e)
    {
      // find owner panel and connect item to it
      for (DependencyObject p = VisualTreeHelper.GetParent(this); p != null; p = VisualTreeHelper.GetParent(p))
      {
        C1OlapPanel panel = p as C1OlapPanel;
        if (panel != null)
        {
          panel.EnableFieldDrag(this);
          break;
        }
      }
    }
  }
}
