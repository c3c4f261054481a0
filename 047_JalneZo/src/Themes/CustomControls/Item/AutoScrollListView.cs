/*
 * A ListView that scrolls its newly selected item into view after each selection change that
 * leaves a non-null selected item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace JalneZo.Themes.CustomControls.Item
{
    public class AutoScrollListView : ListView
    {
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            if (this.SelectedItem != null)
            {
                // The scroll is queued at Loaded priority so it runs after pending layout work.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.ScrollIntoView(this.SelectedItem);
                }), DispatcherPriority.Loaded);
            }
        }
    }
}
