using System;
using System.ComponentModel;
using System.Reflection;
using C1.Data.ClientViews;
using C1.Data.DataSource.Loaders;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;

namespace C1.Data.DataSource
{
    /// <summary>
    /// One view of a data source: the entity set it shows, and how it loads it (all at once,
    /// in pages of PageSize, progressively in batches of LoadSize, or in managed virtual mode as
    /// the bound control scrolls).
    /// </summary>
    public class ClientViewSource : IControlHandlerSource, ISupportInitialize
    {
        private View _baseView;
        private ClientCollectionView _dataView;
        private int _initDepth;
        private BaseControlHandler _controlHandler;

        /// <summary>
        /// The data source whose scope this view loads from; set when the view is added to it.
        /// </summary>
        public IC1DataSource DataSourceOwner { get; internal set; }

        public string EntitySetName { get; set; }

        public int PageSize { get; set; }

        public int LoadSize { get; set; }

        public VirtualModeKind VirtualMode { get; set; }

        /// <summary>
        /// The client view the rows come from; it is built from the settings once the data source
        /// has a scope.
        /// </summary>
        public View BaseView
        {
            get { return _baseView; }
            set
            {
                if (value != null && !(value is IClientView))
                    throw new ArgumentException(EMData.ClientViewSource_BaseViewMustBeClientView);
                _baseView = value;
                _dataView = null;
            }
        }

        internal ClientCollectionView DataView
        {
            get
            {
                if (_dataView == null)
                {
                    UpdateBaseView(false);
                    if (_baseView == null)
                        throw new InvalidOperationException(EMData.C1DataSourceBase_NoQuery);
                    _dataView = new ClientCollectionView(this, _baseView);
                }
                return _dataView;
            }
        }

        /// <summary>
        /// The view controls bind to (ItemsSource).
        /// </summary>
        public ICollectionView View
        {
            get { return DataView; }
        }

        public ClientScope Scope
        {
            get { return DataSourceOwner == null ? null : DataSourceOwner.ClientScope; }
        }

        /// <summary>
        /// Builds the base view from the settings when there is none (or always when forced);
        /// nothing happens while initializing or without a scope.
        /// </summary>
        internal void UpdateBaseView(bool force)
        {
            if (_initDepth > 0 || (_baseView != null && !force))
                return;
            var scope = Scope;
            if (scope == null)
                return;
            if (string.IsNullOrEmpty(EntitySetName))
                throw new InvalidOperationException(EMData.C1DataSourceBase_NoEntitySetName);
            var entityType = scope.ClientCache.Database.GetEntityType(EntitySetName);
            if (entityType == null)
                throw new InvalidOperationException(StringExtensions.InvariantFormat(EMData.EF_EntitySetNotFoundByName, EntitySetName));
            BaseView = (View)CreateView(entityType.ClrType, scope, PageSize, LoadSize, VirtualMode);
        }

        internal static IClientView CreateView(Type itemType, ClientScope scope, int pageSize, int loadSize, VirtualModeKind virtualMode)
        {
            var create = typeof(ClientViewSource).GetMethod("CreateView", BindingFlags.NonPublic | BindingFlags.Static, null,
                new[] { typeof(ClientScope), typeof(int), typeof(int), typeof(VirtualModeKind) }, null);
            try
            {
                return (IClientView)create.MakeGenericMethod(itemType).Invoke(null, new object[] { scope, pageSize, loadSize, virtualMode });
            }
            catch (TargetInvocationException ex)
            {
                throw ex.InnerException;
            }
        }

        private static IClientView CreateView<T>(ClientScope scope, int pageSize, int loadSize, VirtualModeKind virtualMode)
        {
            var query = scope.GetItems<T>();
            ClientView<T> view;
            if (virtualMode == VirtualModeKind.Managed)
                view = new ClientView<T>(new ClientViewOp<T>(scope, query, pageSize > 0 ? pageSize : loadSize > 0 ? loadSize : -1));
            else if (pageSize > 0)
                view = new PagingView<T>(new PagingViewOp<T>(scope, query, pageSize, loadSize));
            else if (loadSize > 0)
                view = new ProgressiveView<T>(new ProgressiveViewOp<T>(scope, query, loadSize));
            else
                view = new ClientView<T>(new ClientViewOp<T>(scope, query));
            view.IsFinal = true;
            return view;
        }

        private IClientView ClientView
        {
            get
            {
                UpdateBaseView(false);
                return (IClientView)_baseView;
            }
        }

        public bool IsDataLoaded
        {
            get { return _baseView != null && ((IClientView)_baseView).IsLoaded; }
        }

        public void Load()
        {
            var view = ClientView;
            if (view != null)
                view.Load();
        }

        /// <summary>
        /// Loads the rows again; a timer refresh (not explicit) leaves a view that was never
        /// loaded alone.
        /// </summary>
        internal void Refresh(bool isExplicit)
        {
            if (!isExplicit && !IsDataLoaded)
                return;
            Load();
        }

        /// <summary>
        /// Raised before loaded rows are released in virtual mode; handlers mark the rows they
        /// still show.
        /// </summary>
        public event Action<ItemsReleasingEventArgs> ItemsReleasing;

        /// <summary>
        /// In virtual mode, loads the rows up to first + count. When far more rows than that are
        /// loaded, the rows past it and past every range the handlers mark in use are released.
        /// </summary>
        internal void LoadRange(int first, int count)
        {
            var op = _baseView == null ? null : _baseView.RootOp as IClientViewOp;
            if (op == null)
                return;
            op.LoadRange(first, count);
            int end = first + count;
            if (op.LoadedCount > end + 2 * Math.Max(PageSize, count))
            {
                var e = new ItemsReleasingEventArgs();
                var itemsReleasing = ItemsReleasing;
                if (itemsReleasing != null)
                    itemsReleasing(e);
                op.ReleaseFrom(Math.Max(end, e.InUseEnd));
            }
        }

        public IDisposable AttachControlHandler(object control, BaseControlHandler handler)
        {
            if (_controlHandler != null && _controlHandler != handler)
                throw new InvalidOperationException(EMData.VirtualView_DuplicateControlHandler);
            _controlHandler = handler;
            return Disposable.Create(() =>
            {
                if (_controlHandler == handler)
                    _controlHandler = null;
            });
        }

        public LookupInfo GetLookupInfo(string propertyName)
        {
            var view = ClientView;
            if (view == null)
                return null;
            return LookupInfo.GetFrom(Scope, ((View)view).RootOp.ItemType, propertyName);
        }

        void ISupportInitialize.BeginInit()
        {
            _initDepth++;
        }

        void ISupportInitialize.EndInit()
        {
            if (--_initDepth == 0)
                UpdateBaseView(false);
        }
    }
}
