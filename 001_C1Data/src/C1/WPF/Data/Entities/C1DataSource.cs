using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using C1.Data;
using C1.Data.DataSource;

namespace C1.WPF.Data.Entities
{
    /// <summary>
    /// The data source a control handler binds to: a set of view sources over one client cache,
    /// the cache of a context of type <see cref="ObjectContextType"/> (one per type, shared by all
    /// data sources), or one handed in through <see cref="ClientCache"/>.
    /// </summary>
    public class C1DataSource : IC1DataSource, ISupportInitialize
    {
        private readonly EntityDataSourceScope _scope;
        private readonly ObservableCollection<ClientViewSource> _viewSources = new ObservableCollection<ClientViewSource>();
        private bool _hasPendingContextTypeName;
        private string _pendingContextTypeName;

        public C1DataSource()
        {
            _scope = new EntityDataSourceScope(this);
            _viewSources.CollectionChanged += OnViewSourcesChanged;
        }

        private void OnViewSourcesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (ClientViewSource vs in e.OldItems)
                    vs.DataSourceOwner = null;
            if (e.NewItems != null)
            {
                foreach (ClientViewSource vs in e.NewItems)
                {
                    vs.DataSourceOwner = this;
                    if (_scope.BeginInitDepth == 0)
                        vs.UpdateBaseView(false);
                }
            }
        }

        public ObservableCollection<ClientViewSource> ViewSources
        {
            get { return _viewSources; }
        }

        IEnumerable<ClientViewSource> IC1DataSource.ViewSources
        {
            get { return _viewSources; }
        }

        public Type ObjectContextType
        {
            get { return _scope.ObjectContextType; }
            set { _scope.ObjectContextType = value; }
        }

        /// <summary>
        /// The context type by full name, resolved in the application's assembly. Set while
        /// initializing, it is applied at EndInit.
        /// </summary>
        public string ObjectContextTypeName
        {
            get { return _hasPendingContextTypeName ? _pendingContextTypeName : _scope.ObjectContextTypeName; }
            set
            {
                if (_scope.BeginInitDepth > 0)
                {
                    _pendingContextTypeName = value;
                    _hasPendingContextTypeName = true;
                }
                else
                    _scope.ObjectContextTypeName = value;
            }
        }

        void IC1DataSource.InitFromPropertyBag()
        {
            if (_hasPendingContextTypeName)
            {
                _scope.ObjectContextTypeName = _pendingContextTypeName;
                _hasPendingContextTypeName = false;
                _pendingContextTypeName = null;
            }
        }

        public object ObjectContext
        {
            get { return _scope.ObjectContext; }
        }

        public ClientCacheBase ClientCache
        {
            get { return _scope.ClientCache; }
            set { _scope.ClientCache = value; }
        }

        public ClientScope ClientScope
        {
            get { return _scope.ClientScope; }
        }

        public bool IsSavingChanges
        {
            get { return _scope.IsSavingChanges; }
        }

        public void SaveChanges()
        {
            _scope.SaveChanges();
        }

        public void RejectChanges()
        {
            _scope.RejectChanges();
        }

        public void Load()
        {
            _scope.Load();
        }

        public void Refresh()
        {
            _scope.Refresh();
        }

        public TimeSpan RefreshInterval
        {
            get { return _scope.RefreshInterval; }
            set { _scope.RefreshInterval = value; }
        }

        public event EventHandler<CancelEventArgs> SavingChanges
        {
            add { _scope.SavingChanges += value; }
            remove { _scope.SavingChanges -= value; }
        }

        public event EventHandler<SavedChangesEventArgs> SavedChanges
        {
            add { _scope.SavedChanges += value; }
            remove { _scope.SavedChanges -= value; }
        }

        /// <summary>
        /// Makes the given context the global one of its type; disposing the result removes it.
        /// </summary>
        public static IDisposable RegisterGlobalContext(object context)
        {
            return EntityGlobalContexts.Instance.RegisterGlobalContext(context, context.GetType());
        }

        public void BeginInit()
        {
            _scope.BeginInit();
        }

        public void EndInit()
        {
            _scope.EndInit();
        }
    }

    internal class EntityDataSourceScope : C1DataSourceScope
    {
        internal EntityDataSourceScope(IC1DataSource dataSource)
            : base(dataSource)
        {
        }

        protected override object GetContext(ClientCacheBase cache)
        {
            return cache.Context;
        }

        protected override ClientCacheBase GetGlobalContext(Type ctxtType)
        {
            return EntityGlobalContexts.Instance.GetGlobalContext(ctxtType);
        }
    }

    /// <summary>
    /// The global client caches of context objects, one per context type.
    /// </summary>
    internal class EntityGlobalContexts : GlobalContexts<object>
    {
        internal static readonly EntityGlobalContexts Instance = new EntityGlobalContexts();

        protected override ClientCacheBase CreateClientCache(object ctxt)
        {
            return new EntityClientCache(ctxt);
        }
    }

    /// <summary>
    /// The client cache of a context object: its entity sets are its public list properties, and
    /// saving calls its SaveChanges method where it has one (else the lists are the store).
    /// </summary>
    internal class EntityClientCache : ClientCacheBase
    {
        internal EntityClientCache(object context)
            : base(context)
        {
        }

        protected override void SaveContextChanges()
        {
            var save = Context.GetType().GetMethod("SaveChanges", Type.EmptyTypes);
            if (save != null)
            {
                try
                {
                    save.Invoke(Context, null);
                }
                catch (System.Reflection.TargetInvocationException ex)
                {
                    throw ex.InnerException;
                }
            }
        }
    }
}
