/*
 * Keeps a live view of an observable source collection by projecting each source item through a
 * conversion function, with a reverse function used to write view items back to the source.
 * Initialize rebuilds the view through the derived RebuildCore without raising an event, then
 * subscribes to the source through a weak listener manager. From then on OnSourceChanged sends Add
 * and Remove to derived handlers, turns Modify into a projected change event, and rebuilds on
 * Reset. Add and Remove on the view convert items back and pass them to the source collection,
 * wrapped by the pending change tracker. Count, Contains, CopyTo and enumeration all read from
 * Items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace C1.LiveLinq
{
    [DebuggerTypeProxy(typeof (CollectionDebugView))]
    [DebuggerDisplay("Count = {Count}")]
    internal abstract partial class ProjectedViewBase<TSource, TTarget> : IObservableSource<TTarget>, ICollection<TTarget>, ICollection
    {
        protected readonly IObservableSource<TSource> source;
        protected readonly Func<TSource, TTarget> toView;
        protected bool ordinalsEnabled;

        protected readonly Func<TTarget, TSource> toSource;
        /// <summary>
        /// Stays null until Subscribe creates it; IsValid reports whether that has happened.
        /// </summary>
        private Listeners.Weak.EventWeakListenerManager _eventWeakManager;

        /// <summary>
        /// Null when the source is not an ICollection&lt;TSource&gt;; every mutating member then
        /// throws NotSupportedException and IsReadOnly reports true.
        /// </summary>
        protected readonly ICollection<TSource> sourceCollection;
        /// <summary>
        /// Backing delegate for the Changed event; its accessors replace it with compare-exchange
        /// rather than a lock.
        /// </summary>
        private EventHandler<SourceChangeEventArgs<TTarget>> _changed;

        private object _syncRoot;

        internal bool trackOrdinals = true;
        /// <summary>
        /// Holds the view item being added or removed while the source call runs, so derived
        /// handlers can match the source notification that results.
        /// </summary>
        protected readonly PendingChangeTracker<TTarget> pendingChanges = new PendingChangeTracker<TTarget>();

        protected ProjectedViewBase(IObservableSource<TSource> source, Func<TSource, TTarget> convert, Func<TTarget, TSource> convertBack, bool supportsItemOrdinals)
        {
            this.source = source;
            toSource = convertBack;
            toView = convert;
            sourceCollection = this.source as ICollection<TSource>;
        }

        /// <summary>
        /// With optimized true nothing is built here; otherwise the view is rebuilt and subscribed
        /// at once.
        /// </summary>
        protected void EnsureBuilt(bool optimized)
        {
            if (!optimized)
                Initialize();
        }

        public abstract ViewOrderMode Order { get; }

        protected abstract void ProcessRemoved(TSource item, int ordinal);

        protected abstract void ProcessAdded(TSource item, int ordinal);

        protected abstract SourceChangeEventArgs<TTarget> CreateChangeArgs(TSource item, SourceChangeType changeType, int ordinal);

        protected abstract void RebuildCore();

		public abstract bool SupportsItemOrdinals { get; }

        private bool IsValid
        {
            get { return _eventWeakManager != null; }
        }

        bool IObservableSource<TTarget>.IsDeletedStateAvailable
        {
            get { return DeletedState<TSource>.IsAvailable(source); }
        }

        private TTarget CreateNewItem()
        {
            if (source.CreateNew == null)
                throw new InvalidOperationException(EMCommon.s);
            return toView(source.CreateNew());
        }

        /// <summary>
        /// LINQを使った時に、新規アイテム作成のデリゲート取得する時に使う。ない場合はnullを返しておく
        /// </summary>
        Func<TTarget> IObservableSource<TTarget>.CreateNew
        {
            // Returns null when the source cannot create items, so callers can test for support
            // before asking for a new item.
            get { return source.CreateNew == null ? (Func<TTarget>)null : CreateNewItem; }
        }

        #region lazy creation support: defer building the collection until it's requested

        /// <summary>
        /// Default implementation delegates responsibility to LiveView descendant instances (called from TryFindOrdinal)
        /// </summary>
        protected virtual bool TryFindOrdinalCore(TSource item, ref int ordinal)
        {
            return false;
        }

        public void Initialize()
        {
            // The first build raises no Reset; listening starts only after it, so later source
            // changes are applied on top of the built state.
            Rebuild(silent: true);
            Subscribe();
        }

        protected void Subscribe()
        {
            _eventWeakManager = new Listeners.Weak.EventWeakListenerManager();

            _eventWeakManager.OnObservableSourceChanged(source, OnSourceChanged);
        }

        public void Unsubscribe()
        {
            _eventWeakManager.Clear();
        }

        protected bool TryFindOrdinal(TSource item, ref int ordinal)
        {
            // Short-circuits, so the derived lookup runs only after EnableItemOrdinals; otherwise
            // the result is false and ordinal is left as passed in.
            return ordinalsEnabled && TryFindOrdinalCore(item, ref ordinal);
        }

        protected void OnSourceChanged(object sender, SourceChangeEventArgs<TSource> e)
        {
            // Reset carries no item, so only the other change types must have a non-null item.
            if (e.ChangeType != SourceChangeType.Reset && e.Item == null)
                throw new InvalidOperationException(LiveViews.EMLiveViews.LiveViewsNullNotSupported);

            switch (e.ChangeType)
            {
                case SourceChangeType.Reset:
                    // rebuild the whole list and then raise a whole-list reset event
                    ResetAndNotify();
                    break;
                case SourceChangeType.Add:
                    ProcessAdded(e.Item, e.Ordinal);
                    break;
                case SourceChangeType.Modify:
                    // Checking for listeners first skips the linear ContainsSource scan when
                    // nobody listens; a source item that is not in the view raises no event.
                    if (_changed != null && ContainsSource(e.Item))
                    {
                        RaiseChanged(CreateModifyArgs(e.Item, e.Ordinal, e.Details));
                    }
                    break;
                case SourceChangeType.Remove:
                    ProcessRemoved(e.Item, e.Ordinal);
                    break;
            }
        }

        protected SourceChangeEventArgs<TTarget> CreateModifyArgs(TSource item, int ordinal, object notifyObject)
        {
            var eventArgs = CreateChangeArgs(item, SourceChangeType.Modify, ordinal);

            // Details passes on the source's own payload, such as the PropertyChangedEventArgs
            // from OnItemChanged.
            eventArgs.Details = notifyObject;

            return eventArgs;
        }

        private void OnItemChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsChangedSubscribed)
            {
                // The position is not known here, so the ordinal is -1.
                RaiseChanged(CreateModifyArgs((TSource)sender, -1, e));
            }
        }

        public void ResetAndNotify()
        {
            Rebuild(silent: false);
        }

        private void Rebuild(bool silent)
        {
            // The derived class rebuilds its contents first, so Reset listeners see the new state.
            RebuildCore(); // calls on Create as well; lastly notify

            if (!silent)
                RaiseChanged(SourceChangeEventArgs<TTarget>.Reset);
        }

        #endregion


        #region IObservableSource<TTarget> Members

        public bool IsChangedSubscribed
        {
            get { return _changed != null; }
        }

        public event EventHandler<SourceChangeEventArgs<TTarget>> Changed
        {
            add
            {
                // Lock-free add: read the current list, combine, and publish only if _changed
                // still holds the value read; if another thread changed it in between, retry with
                // the newer list.
                for (; ; )
                {
                    EventHandler<SourceChangeEventArgs<TTarget>> old;
                    old = _changed;

                    var val = (EventHandler<SourceChangeEventArgs<TTarget>>)Delegate.Combine(old, value);

                    if (Interlocked.CompareExchange(ref _changed, val, old) == old)
                        return;
                }
            }
            remove
            {
                // Same compare-exchange retry loop as add, using Delegate.Remove.
                for (; ; )
                {
                    EventHandler<SourceChangeEventArgs<TTarget>> old;
                    old = _changed;

                    var val = (EventHandler<SourceChangeEventArgs<TTarget>>)Delegate.Remove(old, value);

                    if (Interlocked.CompareExchange(ref _changed, val, old) == old)
                        return;
                }
            }
        }

        protected void RaiseChanged(SourceChangeEventArgs<TTarget> e)
        {
            // Copying to a local means a concurrent removal between the null check and the call
            // cannot leave a null delegate to invoke.
            var changed = _changed;
            if (changed != null)
            {
                changed(this, e);
            }
        }

        #endregion

        #region IEnumerable<T> セット
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        public IEnumerator<TTarget> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #endregion

        public void EnableItemOrdinals()
        {
            if (!SupportsItemOrdinals)
                throw new NotSupportedException();

            ordinalsEnabled = true;
        }

        public void AddSource(TSource item)
        {
            if (sourceCollection == null)
                throw NotSupported();
            sourceCollection.Add(item);
        }

        public void Add(TTarget item)
        {
            if (sourceCollection == null)
                throw NotSupported();
            // Records the item with the current Count, the index just past the last item, before
            // the source raises its Add notification; End in finally clears the record even if the
            // source throws.
            pendingChanges.Begin(item, Count);
            try
            {
                sourceCollection.Add(toSource(item));
            }
            finally
            {
                pendingChanges.End();
            }
        }

        public void Clear()
        {
            if (sourceCollection == null)
                throw NotSupported();
            sourceCollection.Clear();
        }

        internal virtual bool ContainsSource(TSource item)
        {
            var eqc = EqualityComparer<TSource>.Default;
            // Linear scan: each view item is converted back with toSource and compared with the
            // default comparer, so the cost grows with the view size.
            foreach (var v in Items)
            {
                if (eqc.Equals(toSource(v), item))
                    return true;
            }
            return false;
        }

        public bool Contains(TTarget item)
        {
            return Items.Contains(item);
        }

        public void CopyTo(TTarget[] array, int arrayIndex)
        {
            Items.CopyTo(array, arrayIndex);
        }

        public bool Remove(TTarget item)
        {
            if (sourceCollection == null)
                throw NotSupported();
            // No target position is known for a removal, so -1 is recorded.
            pendingChanges.Begin(item, -1);
            try
            {
                return sourceCollection.Remove(toSource(item));
            }
            finally
            {
                pendingChanges.End();
            }
        }

        public bool RemoveSource(TSource item)
        {
            if (sourceCollection == null)
                throw NotSupported();
            return sourceCollection.Remove(item);
        }

        #region IList<T>, ICollection<T>

        public int Count
        {
            get { return Items.Count; }
        }

        public bool IsReadOnly
        {
            get { return sourceCollection == null || sourceCollection.IsReadOnly; }
        }

        #endregion

        #region ICollection

        void ICollection.CopyTo(Array array, int index)
        {
            // Uses the underlying collection's own CopyTo when Items supports the non-generic
            // interface.
            var ic = Items as ICollection;
            if (ic != null)
            {
                ic.CopyTo(array, index);
                return;
            }

            C1.CollectionExtensions.CopyToArray(Items, array, index);
        }

        object ICollection.SyncRoot
        {
            get
            {
                var ic = Items as ICollection;
                if (ic != null)
                    return ic.SyncRoot;

                // Racing threads may each create an object, but CompareExchange keeps only the
                // first, so every caller gets the same root.
                if (_syncRoot == null)
                    Interlocked.CompareExchange(ref _syncRoot, new object(), null);
                return _syncRoot;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                var ic = Items as ICollection;
                return ic != null && ic.IsSynchronized;
            }
        }

        #endregion

        /// <summary>
        /// Returns rather than throws, so callers write throw NotSupported() and the compiler sees
        /// the branch end.
        /// </summary>
        protected static Exception NotSupported()
        {
            return new NotSupportedException(EMCommon.@as);
        }
    }
}
