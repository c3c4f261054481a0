// Stand-in for the data grid control (outside code): a control showing the items of its
// ItemsSource, one row per item and one column per public property.
using System.Collections;
using System.Windows.Controls;

namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A grid of the items of <see cref="ItemsSource"/>.
    /// </summary>
    public partial class C1DataGrid : Control
    {
        /// <summary>
        /// Gets or sets the items shown, one row each.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                // The rows are built again from the new items on the next layout.
                InvalidateMeasure();
            }
        }

        private IEnumerable _itemsSource;
    }
}
