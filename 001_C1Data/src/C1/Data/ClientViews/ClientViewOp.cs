using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Collections;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;
using C1.LiveLinq.Threading;

namespace C1.Data.ClientViews
{
    /// <summary>
    /// The loading of a client view's root operator, for callers that know the item type only at
    /// run time (virtual mode).
    /// </summary>
    internal interface IClientViewOp
    {
        int LoadedCount { get; }
        void LoadRange(int first, int count);
        void ReleaseFrom(int index);
    }

    /// <summary>
    /// Root operator of a client view: its rows are the items loaded from a scope's query.
    /// The base operator loads the whole query, or only its first <c>initialCount</c> items when
    /// that is not negative (virtual mode, where LoadRange loads more as they are needed).
    /// </summary>
    internal class ClientViewOp<T> : BaseDataView<T>, IClientViewOp
    {
        private readonly int _initialCount;

        internal ClientViewOp(ClientScope scope, IEnumerable<T> query, int initialCount = -1)
            : base(new IndexedCollection<T>(), null, false)
        {
            Scope = scope;
            Query = query;
            _initialCount = initialCount;
        }

        internal ClientScope Scope { get; private set; }

        internal IEnumerable<T> Query { get; private set; }

        internal bool IsLoaded { get; private set; }

        protected IndexedCollection<T> Items
        {
            get { return (IndexedCollection<T>)_source; }
        }

        public override global::Visibility Type
        {
            get { return global::Visibility.Shown; }
        }

        internal override ViewImpl<T> Clone(bool isUpdateTarget)
        {
            return new ClientViewOp<T>(Scope, Query, _initialCount);
        }

        /// <summary>
        /// Reads the items from the query again and reports the load to the view.
        /// </summary>
        internal virtual void LoadData()
        {
            Fill(_initialCount < 0 ? Query : Query.Take(_initialCount));
            OnLoaded(null);
        }

        /// <summary>
        /// Makes sure the items up to first + count are loaded.
        /// </summary>
        public void LoadRange(int first, int count)
        {
            int loaded = Items.Count;
            if (first + count > loaded)
                Append(Query.Skip(loaded).Take(first + count - loaded));
        }

        public int LoadedCount
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Drops the loaded items from the given index on.
        /// </summary>
        public void ReleaseFrom(int index)
        {
            for (int i = Items.Count - 1; i >= index; i--)
                Items.RemoveAt(i);
        }

        protected void Fill(IEnumerable<T> items)
        {
            Items.Clear();
            Append(items);
        }

        protected void Append(IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                Scope.AddRef(item);
                Items.Add(item);
            }
        }

        protected void OnLoaded(Exception error)
        {
            IsLoaded = true;
            ((ClientView<T>)Wrapper).OnLoaded(new ClientViewLoadedEventArgs(error));
        }
    }

    /// <summary>
    /// Root operator of a paged view: its rows are the items of the current page. Pages are cut
    /// from a window of LoadSize items (at least one page) read from the query, so moving
    /// between pages inside the window reads nothing again.
    /// </summary>
    internal class PagingViewOp<T> : ClientViewOp<T>
    {
        private int _pageSize;
        private int _pageIndex;
        private int _totalItemCount;
        private int _windowStart = -1;
        private int _windowSize;
        private List<T> _window = new List<T>();

        internal PagingViewOp(ClientScope scope, IEnumerable<T> query, int pageSize, int loadSize)
            : base(scope, query)
        {
            _pageSize = pageSize;
            LoadSize = loadSize;
        }

        internal override ViewImpl<T> Clone(bool isUpdateTarget)
        {
            return new PagingViewOp<T>(Scope, Query, _pageSize, LoadSize);
        }

        public int PageSize
        {
            get { return _pageSize; }
            set { Change(value, _pageIndex); }
        }

        public int PageIndex
        {
            get { return _pageIndex; }
        }

        public int LoadSize { get; set; }

        public int TotalItemCount
        {
            get { return _totalItemCount; }
        }

        /// <summary>
        /// Pages needed for all items; without a page size everything is one page.
        /// </summary>
        public int PageCount
        {
            get
            {
                if (_pageSize <= 0)
                    return _totalItemCount > 0 ? 1 : 0;
                return (_totalItemCount + _pageSize - 1) / _pageSize;
            }
        }

        /// <summary>
        /// False for a negative index, or once loaded, for an index past the last page.
        /// </summary>
        public bool MoveToPage(int pageIndex)
        {
            if (pageIndex < 0 || (IsLoaded && pageIndex >= Math.Max(1, PageCount)))
                return false;
            Change(_pageSize, pageIndex);
            return true;
        }

        /// <summary>
        /// Sets size and index together and, once loaded, shows the page they give.
        /// </summary>
        public void Change(int pageSize, int pageIndex)
        {
            if (pageSize != _pageSize)
                _windowStart = -1;
            _pageSize = pageSize;
            _pageIndex = Math.Max(0, pageIndex);
            if (IsLoaded)
                LoadPage();
        }

        internal override void LoadData()
        {
            _windowStart = -1;
            LoadPage();
        }

        private void LoadPage()
        {
            _totalItemCount = Query.Count();
            if (_pageSize <= 0)
            {
                Fill(Query);
            }
            else
            {
                int start = _pageIndex * _pageSize;
                bool inWindow = _windowStart >= 0 && start >= _windowStart
                    && (start + _pageSize <= _windowStart + _windowSize || _windowStart + _window.Count >= _totalItemCount);
                if (!inWindow)
                {
                    _windowStart = start;
                    _windowSize = Math.Max(LoadSize, _pageSize);
                    _window = Query.Skip(start).Take(_windowSize).ToList();
                }
                Fill(_window.Skip(start - _windowStart).Take(_pageSize));
            }
            OnLoaded(null);
        }
    }

    /// <summary>
    /// Root operator of a progressive view: the query is read in batches of LoadSize items, the
    /// first at once and each next one posted as background work, so the rows fill in while the
    /// caller goes on. Without a LoadSize the whole query is one batch.
    /// </summary>
    internal class ProgressiveViewOp<T> : ClientViewOp<T>
    {
        private readonly Synced _synced = new Synced();
        private int _generation;

        internal ProgressiveViewOp(ClientScope scope, IEnumerable<T> query, int loadSize)
            : base(scope, query)
        {
            LoadSize = loadSize;
        }

        internal override ViewImpl<T> Clone(bool isUpdateTarget)
        {
            return new ProgressiveViewOp<T>(Scope, Query, LoadSize);
        }

        public int LoadSize { get; set; }

        internal override void LoadData()
        {
            // A new load makes batches still posted by an earlier one stop.
            int generation = ++_generation;
            Fill(Enumerable.Empty<T>());
            LoadBatch(0, generation);
        }

        private void LoadBatch(int start, int generation)
        {
            if (generation != _generation)
                return;
            List<T> batch;
            try
            {
                var rest = Query.Skip(start);
                batch = (LoadSize > 0 ? rest.Take(LoadSize) : rest).ToList();
                Append(batch);
            }
            catch (Exception ex)
            {
                OnLoaded(ex);
                return;
            }
            if (LoadSize > 0 && batch.Count == LoadSize)
                _synced.Post(() => LoadBatch(start + batch.Count, generation), true);
            else
                OnLoaded(null);
        }
    }
}
