/*
 * Exposes a paged client view over a PagingViewOp, which holds page size, page index, load size
 * and the counts; this class adds the paged-collection interface, page-change events and deferred
 * changes. While refresh is deferred, page size and index writes are held in fields and passed to
 * the op in one Change call when the last defer handle is disposed. A page move raises
 * PageChanging, which may cancel, sets IsPageChanging and asks the op to move; OnLoaded clears the
 * flag and raises PageChanged. A nested row collection forwards paging members and events from the
 * front end's item wrapper, and its collection view refuses client-side filtering.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using C1.Data.ClientViews;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;

namespace C1.Data
{
    /// <summary>
    /// Represents a client-side paged view for data.   
    /// </summary>
    /// <typeparam name="T">
    /// The type of the items in this view.
    /// </typeparam>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Cmp for frozen API")]
    public class PagingView<T> : ClientView<T>, IPagedCollectionViewEx
    {
        /// <summary>
        /// Nesting count of open DeferRefresh handles.
        /// </summary>
        private int _deferLevel;
        /// <summary>
        /// Held page size and index: captured when the outermost defer starts and overwritten by
        /// writes made while deferred.
        /// </summary>
        private int _deferredPageSize;
        private int _deferredPageIndex;
        private bool _isPageChanging;

        internal PagingView(PagingViewOp<T> op)
            : base(op)
        {
        }

        internal new PagingViewOp<T> RootOp
        {
            get { return (PagingViewOp<T>)base.RootOp; }
        }

        internal override IDisposable DeferRefresh()
        {
            // Only the outermost defer captures the current values, so unset fields keep the op's
            // own values. Example: defer, set PageSize 20, set PageIndex 3, dispose; the op
            // receives Change(20, 3).
            if (_deferLevel == 0)
                OnBeginDeferRefresh();
            _deferLevel++;

            var handle = base.DeferRefresh();
            return Disposable.Create(() =>
            {
                // The base handle is released first, then the level drops and, at zero, the held
                // values are applied.
                handle.Dispose();

                _deferLevel--;
                if (_deferLevel == 0)
                    OnEndDeferRefresh();
            });
        }

        private bool IsRefreshDeferred
        {
            get
            {
                return _deferLevel > 0;
            }
        }

        private void OnBeginDeferRefresh()
        {
            _deferredPageSize = PageSize;
            _deferredPageIndex = PageIndex;
        }

        private void OnEndDeferRefresh()
        {
            // Both values go in a single call; a value not written while deferred is passed back
            // unchanged.
            RootOp.Change(_deferredPageSize, _deferredPageIndex);
        }

        /// <summary>
        /// Gets or sets the number of items to display on a page.      
        /// </summary>
        public int PageSize
        {
            get
            {
                return this.RootOp.PageSize;
            }
            set
            {
                // While deferred the write is only held; the op sees it at OnEndDeferRefresh.
                if (IsRefreshDeferred)
                {
                    _deferredPageSize = value;
                    return;
                }

                this.RootOp.PageSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the current page.      
        /// </summary>
        public int PageIndex
        {
            get
            {
                return this.RootOp.PageIndex;
            }
            set
            {
                // Goes through MoveToPage so the same checks and events apply; its result is
                // dropped.
                MoveToPage(value);
            }
        }

        /// <summary>
        /// Gets or sets the size of pages loaded from server (greater than <see cref="PageSize"/>).      
        /// </summary>
        public int LoadSize
        {
            get
            {
                return RootOp.LoadSize;
            }
            set
            {
                RootOp.LoadSize = value;
            }
        }

        /// <summary>
        /// Gets the total number of items in the view.      
        /// </summary>
        public int TotalItemCount
        {
            get
            {
                // Debug.Assert checks IsFinal only in debug builds; release builds return the op's
                // count regardless.
                Debug.Assert(IsFinal);
                return RootOp.TotalItemCount;
            }
        }

        int IPagedCollectionView.ItemCount
        {
            get
            {
                return TotalItemCount;
            }
        }

        /// <summary>
        /// Gets the total number of pages based on <see cref="TotalItemCount"/>.      
        /// </summary>
        public int PageCount
        {
            get
            {
                return RootOp.PageCount;
            }
        }

        /// <summary>
        /// Returns false when the index is only held during a defer, equals the current page, is
        /// cancelled by a handler, or is refused by the op.
        /// </summary>
        private bool MoveToPage(int pageIndex)
        {
            if (IsRefreshDeferred)
            {
                _deferredPageIndex = pageIndex;
                return false;
            }

            if (!TryChangePage(pageIndex))
                return false;

            // True means the op started the move; IsPageChanging then stays true until OnLoaded
            // clears it.
            if (this.RootOp.MoveToPage(pageIndex))
                return true;
            // The op refused, so the flag set by TryChangePage is cleared at once.
            this.IsPageChanging = false;
            return false;
        }

        internal override void OnLoaded(ClientViewLoadedEventArgs e)
        {
            base.OnLoaded(e);

            // Every load, not just a page move, clears the flag and raises PageChanged.
            this.IsPageChanging = false;
            if (PageChanged != null)
            {
                PageChanged(this, EventArgs.Empty);
            }
        }

        bool IPagedCollectionView.CanChangePage
        {
            get
            {
                // False for zero or one page.
                return this.PageCount > 1;
            }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        private bool IsPageChanging
        {
            get
            {
                return this._isPageChanging;
            }
            set
            {
                if (this._isPageChanging != value)
                {
                    this._isPageChanging = value;
                    this.OnPropertyChanged("IsPageChanging");
                }
            }
        }

        bool IPagedCollectionView.IsPageChanging
        {
            get
            {
                return this.IsPageChanging;
            }
        }

        private bool TryChangePage(int newPageIndex)
        {
            // Asking for the current page is not a change: no event is raised and the move reports
            // false.
            if (this.PageIndex == newPageIndex)
                return false;

            if (PageChanging != null)
            {
                var e = new PageChangingEventArgs(newPageIndex);
                PageChanging(this, e);
                if (e.Cancel)
                    return false;
            }

            // Set before the op is asked to move; it is cleared in OnLoaded, so it stays true
            // until the page finishes loading, or at once when the op refuses the move.
            this.IsPageChanging = true;
            return true;
        }

        event EventHandler<EventArgs> IPagedCollectionView.PageChanged
        {
            add
            {
                PageChanged += value;
            }
            remove
            {
                PageChanged -= value;
            }
        }

        private event EventHandler<EventArgs> PageChanged;

        event EventHandler<PageChangingEventArgs> IPagedCollectionView.PageChanging
        {
            add
            {
                PageChanging += value;
            }
            remove
            {
                PageChanging -= value;
            }
        }

        private event EventHandler<PageChangingEventArgs> PageChanging;

        bool IPagedCollectionView.MoveToPage(int pageIndex)
        {
            return MoveToPage(pageIndex);
        }

        bool IPagedCollectionView.MoveToFirstPage()
        {
            return MoveToPage(0);
        }

        bool IPagedCollectionView.MoveToLastPage()
        {
            // Math.Max keeps the index at 0 when there are no pages. Example: PageCount 5 gives
            // index 4, PageCount 0 gives 0.
            return MoveToPage(Math.Max(0, this.PageCount - 1));
        }

        bool IPagedCollectionView.MoveToNextPage()
        {
            // No range check here: past the last page, or before page 0 in MoveToPreviousPage, the
            // op decides.
            return MoveToPage(this.PageIndex + 1);
        }

        bool IPagedCollectionView.MoveToPreviousPage()
        {
            return MoveToPage(this.PageIndex - 1);
        }

        internal override ViewRowCollection<T> CreateRowCollection()
        {
            // create a row collection that wraps PagingViewOp 
            // even though other Ops already support paging, we can't use them here since
            // PageCount/TotalItemCount are not supported there -- only in PagingViewOp class.
            return new PagingViewRowCollection(FrontEnd);
        }

        // Row collection that wraps the PagingViewOp and provides additional paging 
        // related properties at the client BL collection level.
        private class PagingViewRowCollection : ViewRowCollection<T>, IPagedCollectionViewEx
        {
            private IPagedCollectionViewEx _paging;

            public PagingViewRowCollection(ViewFrontEnd<T> frontEnd)
                : base(frontEnd)
            {
                // Throws InvalidCastException if the item wrapper lacks the paging interface.
                _paging = (IPagedCollectionViewEx)frontEnd.ItemWrapper;
                // Both events are re-raised with this row collection as sender.
                _paging.PageChanged += (s, e) =>
                {
                    if (PageChanged != null)
                        PageChanged(this, e);
                };
                _paging.PageChanging += (s, e) =>
                {
                    if (PageChanging != null)
                        PageChanging(this, e);
                };
            }

            internal override RowCollectionView<T> CreateCollectionView()
            {
                return new PagingCollectionView(this);
            }

            public int PageCount
            {
                get
                {
                    return _paging.PageCount;
                }
            }

            public bool CanChangePage
            {
                get
                {
                    return _paging.CanChangePage;
                }
            }

            public bool IsPageChanging
            {
                get
                {
                    return _paging.IsPageChanging;
                }
            }

            public int ItemCount
            {
                get
                {
                    return _paging.ItemCount;
                }
            }

            public event EventHandler<EventArgs> PageChanged;

            public event EventHandler<PageChangingEventArgs> PageChanging;

            public bool MoveToFirstPage()
            {
                return _paging.MoveToFirstPage();
            }

            public bool MoveToLastPage()
            {
                return _paging.MoveToLastPage();
            }

            public bool MoveToNextPage()
            {
                return _paging.MoveToNextPage();
            }

            public bool MoveToPage(int pageIndex)
            {
                return _paging.MoveToPage(pageIndex);
            }

            public bool MoveToPreviousPage()
            {
                return _paging.MoveToPreviousPage();
            }

            public int PageIndex
            {
                get
                {
                    return _paging.PageIndex;
                }
            }

            public int PageSize
            {
                get
                {
                    return _paging.PageSize;
                }
                set
                {
                    _paging.PageSize = value;
                }
            }

            public int TotalItemCount
            {
                get
                {
                    return _paging.TotalItemCount;
                }
            }
        }

        // Row collection view over the paging row collection; client-side
        // filtering is not supported there.
        private class PagingCollectionView : RowCollectionView<T>
        {
            public PagingCollectionView(PagingViewRowCollection rows)
                : base(rows)
            {
            }

            public override bool CanFilter
            {
                get
                {
                    return false;
                }
            }

            public override Predicate<object> Filter
            {
                get { return base.Filter; }
                // Reading the filter still works; only setting one throws NotSupportedException.
                set { throw new NotSupportedException(EMData.Paging_ClientFilterNotSupported); }
            }
        }
    }
}
