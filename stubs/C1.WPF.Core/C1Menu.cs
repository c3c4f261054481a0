// Stand-in for the shared controls library's menus (C1.WPF.C1Menu, C1MenuItem, C1Separator, SourcedEventArgs):
// WPF menus whose items also raise a Click that names its source, and whose menu raises ItemClick for any item.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Event data that names the element an event came from.
    /// </summary>
    public class SourcedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes the data with the source element.
        /// </summary>
        public SourcedEventArgs(object source)
        {
            Source = source;
        }

        /// <summary>Gets the element the event came from.</summary>
        public object Source { get; private set; }
    }

    /// <summary>
    /// A menu whose items are <see cref="C1MenuItem"/> objects.
    /// </summary>
    public class C1Menu : Menu
    {
        /// <summary>Fires when any item of the menu, at any level, is clicked.</summary>
        public event EventHandler<SourcedEventArgs> ItemClick;

        internal void OnItemClick(SourcedEventArgs e)
        {
            if (ItemClick != null)
                ItemClick(this, e);
        }
    }

    /// <summary>
    /// A menu item.
    /// </summary>
    public class C1MenuItem : MenuItem
    {
        /// <summary>Fires when the item is clicked.</summary>
        public new event EventHandler<SourcedEventArgs> Click;

        /// <summary>
        /// Raises the routed click, then <see cref="Click"/> and the owning menu's ItemClick.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            var e = new SourcedEventArgs(this);
            if (Click != null)
                Click(this, e);
            for (DependencyObject p = ItemsControl.ItemsControlFromItemContainer(this); p != null; p = ItemsControl.ItemsControlFromItemContainer(p))
            {
                var menu = p as C1Menu;
                if (menu != null)
                {
                    menu.OnItemClick(e);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A separator between menu items.
    /// </summary>
    public class C1Separator : Separator
    {
    }
}
