using System;
using System.ComponentModel;

namespace C1.Data
{
    /// <summary>
    /// A collection view that shows its items one page at a time.
    /// </summary>
    public interface IPagedCollectionView
    {
        bool CanChangePage { get; }
        bool IsPageChanging { get; }
        int ItemCount { get; }
        int PageIndex { get; }
        int PageSize { get; set; }
        int TotalItemCount { get; }

        event EventHandler<EventArgs> PageChanged;
        event EventHandler<PageChangingEventArgs> PageChanging;

        bool MoveToFirstPage();
        bool MoveToLastPage();
        bool MoveToNextPage();
        bool MoveToPage(int pageIndex);
        bool MoveToPreviousPage();
    }

    /// <summary>
    /// A paged collection view that also knows how many pages it has.
    /// </summary>
    public interface IPagedCollectionViewEx : IPagedCollectionView
    {
        int PageCount { get; }
    }

    /// <summary>
    /// Arguments of the PageChanging event; setting Cancel keeps the current page.
    /// </summary>
    public class PageChangingEventArgs : CancelEventArgs
    {
        public PageChangingEventArgs(int newPageIndex)
        {
            NewPageIndex = newPageIndex;
        }

        public int NewPageIndex { get; private set; }
    }
}
