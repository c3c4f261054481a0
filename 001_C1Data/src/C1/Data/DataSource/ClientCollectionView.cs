using System.Collections.Specialized;
using C1.LiveLinq.Collections;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils.DataBinding;

namespace C1.Data.DataSource
{
    /// <summary>
    /// The editable collection view a ClientViewSource hands to controls, over its base view.
    /// </summary>
    internal class ClientCollectionView : C1CollectionView<object>
    {
        internal ClientCollectionView(ClientViewSource owner, View baseView)
            : base(new NotifyCollectionObservableSource<object>((INotifyCollectionChanged)baseView, null), owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// The view source that created this view.
        /// </summary>
        internal ClientViewSource Owner { get; private set; }
    }
}
