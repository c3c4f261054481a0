/*
 * Holds the state behind one data source: the context type (set directly or by name), the client
 * cache and its context, the client scope made from that cache, the pending save and the refresh
 * timer. Reading ObjectContext, ClientCache or ClientScope first fetches the shared cache for the
 * context type, unless in design mode or a cache or context is already held. Replacing the cache
 * clears each view source's base view, swaps the scope and its RefreshNeeded handler, then
 * rebuilds the base views. BeginInit and EndInit nest, and the outermost EndInit applies pending
 * settings and creates the context. Subclasses supply how a context is read from a cache and where
 * the shared cache for a type comes from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using C1.Data;
using C1.Data.DataSource;
using C1.Data.Util;
using C1.LiveLinq;
using C1.LiveLinq.Threading;
using C1.LiveLinq.Utils;

namespace C1.Data
{
    // Obfuscation: Ignore non-public members because if obfuscation is active
    // (only in code from release directory) the members are public and NOT excluded implicitly.
    [Obfuscation(Feature = "default", Exclude = true, ApplyToMembers = true)]
    internal abstract class C1DataSourceScope
    {
        /// <summary>
        /// The owner whose ViewSources every operation here walks; it is also the sender of
        /// SavingChanges and SavedChanges.
        /// </summary>
        private C1.Data.DataSource.IC1DataSource _dataSource;
        private Type _ctxtType;
        /// <summary>
        /// The setter stores null as string.Empty, so this field is never null.
        /// </summary>
        private string _ctxtTypeName = string.Empty;
        /// <summary>
        /// Set together with _cache by the ClientCache setter; while either is non-null,
        /// CreateContextIfNeeded does nothing.
        /// </summary>
        private object _ctxt;
        private ClientCacheBase _cache;
        private ClientScope _scope;

        /// <summary>
        /// Incremented by each BeginInit and decremented by each EndInit; the data source also
        /// checks it to hold back work while initializing.
        /// </summary>
        private int _beginInitDepth; // allows multiple "begin init" calls

        /// <summary>
        /// Non-null while an asynchronous save is pending; IsSavingChanges reads it and a second
        /// SaveChanges throws while it is set.
        /// </summary>
        private IDisposable _savingChanges;

        // forced refresh of data source
        private TimeSpan _refreshInterval;
        /// <summary>
        /// The timer started by RefreshInterval; it is disposed whenever the interval changes.
        /// </summary>
        private IDisposable _refreshTimer;

        protected C1DataSourceScope(C1.Data.DataSource.IC1DataSource dataSource)
        {
            _dataSource = dataSource;
        }

        #region ** scope management, BeginInit/EndInit API

        internal int BeginInitDepth
        {
            get { return _beginInitDepth; }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal bool BeginInit()
        {
            // True only for the outermost call; view sources are begun before the depth rises.
            bool result = _beginInitDepth == 0;
            foreach (var v in _dataSource.ViewSources)
                ((ISupportInitialize)v).BeginInit();

            _beginInitDepth++;
            return result;
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal bool EndInit()
        {
            // Only at depth 1 are pending settings applied and the context created, before the
            // view sources end their init so they see the cache. Example: two BeginInit calls give
            // depth 2; the first EndInit only drops it to 1 and returns false, the second applies
            // settings and returns true.
            if (_beginInitDepth == 1)
            {
                _dataSource.InitFromPropertyBag();
                CreateContextIfNeeded();
            }
            foreach (var v in _dataSource.ViewSources)
                ((ISupportInitialize)v).EndInit();

            _beginInitDepth--;
            return _beginInitDepth == 0;
        }

        internal Type ObjectContextType
        {
            [Obfuscation(Feature = "default", Exclude = true)]
            get { return _ctxtType; }
            [Obfuscation(Feature = "default", Exclude = true)]
            set
            {
                // A new type drops the held context; a non-null type also clears the name so the
                // type takes precedence, while setting null keeps the name for name resolution.
                if (value != _ctxtType)
                {
                    _ctxt = null;
                    _ctxtType = value;
                    // don't null _ctxtTypeName here, because it can be called on assigning ObjectContextTypeName property
                    if (value != null)
                        _ctxtTypeName = string.Empty;
                }
            }
        }

        internal string ObjectContextTypeName
        {
            get { return _ctxtTypeName; }
            set
            {
                // Only a non-empty new name drops the held context; clearing the name keeps it.
                if (value == null) value = string.Empty;

                if (value != _ctxtTypeName)
                {
                    _ctxtTypeName = value;
                    if (value != string.Empty)
                        _ctxt = null;
                }
            }
        }

        internal object ObjectContext
        {
            [Obfuscation(Feature = "default", Exclude = true)]
            get
            {
                CreateContextIfNeeded();
                return _ctxt;
            }
        }

        private void CreateContextIfNeeded()
        {
            // The type is resolved from the name only when no type is set, and the shared cache
            // goes through the ClientCache setter so the scope and views are rebuilt.
            if (_ctxt == null && _cache == null && !DesignTime.IsInDesignMode)
            {
                if (_ctxtType == null && !string.IsNullOrEmpty(_ctxtTypeName))
                    _ctxtType = GetApplicationType(_ctxtTypeName);
                if (_ctxtType != null)
                {
                    this.ClientCache = GetGlobalContext(_ctxtType);
                }
            }
        }

        // Apart from CreateContextIfNeeded, so only resolving a type by name loads WPF's Application.
        private static Type GetApplicationType(string typeName)
        {
            // Without a current WPF application this returns null and no cache is created; with
            // one, a name not found in the application's assembly throws, since GetType is called
            // with throwOnError true.
            if (System.Windows.Application.Current != null)
                return System.Windows.Application.Current.GetType().Assembly.GetType(typeName, true);
            return null;
        }

        internal ClientCacheBase ClientCache
        {
            [Obfuscation(Feature = "default", Exclude = true)]
            get
            {
                CreateContextIfNeeded();
                return _cache;
            }
            [Obfuscation(Feature = "default", Exclude = true)]
            set
            {
                // Assigning the same cache again does nothing, so views are not rebuilt
                // needlessly.
                if (!ReferenceEquals(value, _cache))
                {
                    this._cache = value;
                    this._ctxt = value == null ? null : GetContext(value);

                    // if there was a context attached, then we must reset any views, because they
                    // most likely refer to missing scope
                    foreach (Data.DataSource.ClientViewSource vs in _dataSource.ViewSources)
                    {
                        // Base views are cleared before the old scope is disposed and rebuilt only
                        // after the new scope exists.
                        if (vs.BaseView != null)
                            vs.BaseView = null;
                    }

                    // The handler is removed before disposal so the old scope can no longer
                    // trigger Refresh here.
                    if (_scope != null)
                    {
                        _scope.RefreshNeeded -= OnRefreshNeeded;
                        _scope.Dispose();
                    }

                    this._scope = value == null ? null : value.CreateScope();

                    if (_scope != null)
                    {
                        _scope.RefreshNeeded += OnRefreshNeeded;
                    }

                    // Each view source rebuilds against the new scope, or without one when the
                    // cache was set to null.
                    foreach (Data.DataSource.ClientViewSource vs in _dataSource.ViewSources)
                        vs.UpdateBaseView(false);
                }
            }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        protected abstract object GetContext(ClientCacheBase cache);

        [Obfuscation(Feature = "default", Exclude = true)]
        protected abstract ClientCacheBase GetGlobalContext(Type ctxtType);

        /// <summary>
        /// Scope-requested refreshes go through Refresh with its default isExplicit of true.
        /// </summary>
        private void OnRefreshNeeded()
        {
            this.Refresh();
        }

        internal ClientScope ClientScope
        {
            [Obfuscation(Feature = "default", Exclude = true)]
            get
            {
                // WARNING: property getter has side effects: it creates the context if it's not created.
                CreateContextIfNeeded();
                return _scope;
            }
        }

        #endregion

        #region ** public API

        public void RejectChanges()
        {
            if (DesignTime.IsInDesignMode)
                return;

            // The ClientCache getter may create the shared cache here, so this throws only when no
            // cache can be obtained.
            if (ClientCache == null)
                throw new InvalidOperationException(EMData.C1DataSourceBase_NoClientCache);

            // Each view's pending add or edit is cancelled and its refresh deferred; the finally
            // block disposes every handle, so views refresh once after rejection, even if
            // RejectChanges throws.
            var disp = new List<IDisposable>();
            try
            {
                foreach (ClientViewSource vs in _dataSource.ViewSources)
                {
                    var ev = vs.DataView;
                    if (ev.IsAddingNew)
                        ev.CancelNew();
                    if (ev.IsEditingItem)
                        ev.CancelEdit();

                    disp.Add(ev.DeferRefresh());
                }

                ClientCache.RejectChanges();
            }
            finally
            {
                foreach (var d in disp)
                    d.Dispose();
            }
        }

        public bool IsSavingChanges
        {
            get
            {
                return _savingChanges != null;
            }
        }

        public void SaveChanges()
        {
            if (DesignTime.IsInDesignMode)
                return;

            // Only one save may be pending at a time.
            if (_savingChanges != null)
                throw new InvalidOperationException();

            if (ClientCache == null)
                throw new InvalidOperationException(EMData.C1DataSourceBase_NoClientCache);

            // Pending adds and edits in every view are committed first so the save includes them.
            foreach (ClientViewSource vs in _dataSource.ViewSources)
            {
                var ev = vs.DataView;
                if (ev.IsAddingNew)
                    ev.CommitNew();
                if (ev.IsEditingItem)
                    ev.CommitEdit();
            }

            // A handler that sets Cancel stops the save; SavedChanges is then not raised.
            var e = new System.ComponentModel.CancelEventArgs();
            OnSavingChanges(e);
            if (e.Cancel)
                return;

            // done may run synchronously inside SaveChangesCore; finished then stops the returned
            // task from being stored, so IsSavingChanges stays false.
            bool finished = false;
            Action<Exception> done = delegate(Exception ex)
            {
                finished = true;
                _savingChanges = null;
                OnSavedChanges(ex);
            };

            try
            {
                var task = ClientCache.SaveChangesCore(done);
                if (!finished)
                    _savingChanges = task;
            }
            catch (Exception ex)
            {
                // A synchronous failure is reported through the same path as an asynchronous one:
                // SavedChanges with the error, rethrown if no handler marks it handled.
                done(ex);
            }
        }



        #endregion

        #region ** Events

        public event EventHandler<System.ComponentModel.CancelEventArgs> SavingChanges;

        private void OnSavingChanges(System.ComponentModel.CancelEventArgs e)
        {
            var sc = SavingChanges;
            if (sc != null)
                sc(_dataSource, e);
        }

        public event EventHandler<SavedChangesEventArgs> SavedChanges;

        private void OnSavedChanges(SavedChangesEventArgs e)
        {
            var sc = SavedChanges;
            if (sc != null)
                sc(_dataSource, e);
        }


        private void OnSavedChanges(Exception ex)
        {
            // Handlers see the error first; only an error not marked through MarkErrorAsHandled is
            // rethrown, wrapped in TargetInvocationException.
            var e = new SavedChangesEventArgs(ex);
            OnSavedChanges(e); // fire the event

            // if there was an exception and user hasn't marked it as handled, throw it.
            if (e.HasError && !e.IsErrorHandled)
                throw new TargetInvocationException(e.Error);
        }

        #endregion

        #region ** API (called by DataSources)

        [Obfuscation(Feature = "default", Exclude = true)]
        internal void Load()
        {
            foreach (Data.DataSource.ClientViewSource vs in _dataSource.ViewSources)
                vs.Load();
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal void Refresh(bool isExplicit = true)
        {
            // isExplicit is false only for timer-driven refreshes.
            foreach (Data.DataSource.ClientViewSource vs in _dataSource.ViewSources)
                vs.Refresh(isExplicit);
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        internal TimeSpan RefreshInterval
        {
            [Obfuscation(Feature = "default", Exclude = true)]
            get { return _refreshInterval; }
            [Obfuscation(Feature = "default", Exclude = true)]
            set
            {
                // An unchanged value keeps the running timer; otherwise the old timer is stopped,
                // and TimeSpan.Zero leaves none running.
                if (_refreshInterval == value)
                    return;
                if (_refreshTimer != null)
                {
                    _refreshTimer.Dispose();
                    _refreshTimer = null;
                }
                _refreshInterval = value;
                if (value != TimeSpan.Zero)
                {
                    // Each tick calls Refresh(false), marking the refresh as not explicit.
                    _refreshTimer = new Synced().StartTimer(value, () => this.Refresh(false), false);
                }
            }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        protected virtual void InitFromPropertyBag() { }

        #endregion

    }

    /// <summary>
    /// Represents arguments of <see cref="C1DataSource.SavedChanges"/> event.
    /// </summary>
    public class SavedChangesEventArgs : EventArgs
    {
        /// <summary>
        /// Error is null on success; IsErrorHandled starts false and only MarkErrorAsHandled sets
        /// it.
        /// </summary>
        internal SavedChangesEventArgs(Exception error)
        {
            this.Error = error;
        }

        public bool HasError { get { return this.Error != null; } }
      
        public Exception Error { get; private set; }

        public bool IsErrorHandled { get; private set; }

        public void MarkErrorAsHandled()
        {
            IsErrorHandled = true;
        }
    }
}
