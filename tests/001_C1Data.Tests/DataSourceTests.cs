/*
 * Runs C1DataSource against the in-memory Shop context, covering saving and rejecting changes,
 * cancelled and failing saves, paging and progressive views, and the per-type global context
 * cache. Most tests register a Shop as the global context inside a using block. A data source
 * whose ObjectContextType is Shop then works on that same instance, so the test can change
 * shop.Products directly and read Saves and SaveError. Disposing the registration removes it
 * again. Open attaches one view source and loads it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using C1.Data;
using C1.Data.DataSource;
using C1.WPF.Data.Entities;
using Xunit;

namespace C1Data001.Tests
{
    public class DataSourceTests
    {
        /// <summary>
        /// The context type is set before the view source is added, and Load runs last. It is Load
        /// that fills the view from the entity set named by the view source's EntitySetName.
        /// </summary>
        static C1DataSource Open(Type contextType, ClientViewSource view)
        {
            var ds = new C1DataSource { ObjectContextType = contextType };
            ds.ViewSources.Add(view);
            ds.Load();
            return ds;
        }

        /// <summary>
        /// Returns an array so that Assert.Equal compares names element by element and in order.
        /// </summary>
        static string[] Names(IEnumerable<Product> products)
        {
            return products.Select(p => p.Name).ToArray();
        }

        [Fact]
        public void SaveChanges_SavesThroughTheContext_AndRejectChangesRestoresTheSavedState()
        {
            // Shop(3) starts with products named p0, p1 and p2.
            var shop = new Shop(3);
            using (C1DataSource.RegisterGlobalContext(shop))
            {
                var vs = new ClientViewSource { EntitySetName = "Products" };
                var ds = Open(typeof(Shop), vs);
                var events = new List<string>();
                ds.SavingChanges += (s, e) => events.Add("saving");
                ds.SavedChanges += (s, e) => events.Add(e.HasError ? "error" : "saved");

                // This edit goes straight into the context's list before the save. SaveChanges
                // then calls Shop.SaveChanges once, raising SavingChanges and then SavedChanges
                // without error, which makes "saved" the state that RejectChanges returns to.
                shop.Products[0].Name = "saved";
                ds.SaveChanges();
                Assert.Equal(1, shop.Saves);
                Assert.Equal(new[] { "saving", "saved" }, events);
                Assert.False(ds.IsSavingChanges);

                shop.Products[0].Name = "edited";
                shop.Products.RemoveAt(1);
                shop.Products.Add(new Product { Name = "added" });
                // Undoes every change since the save: "edited" goes back to "saved", the removed
                // p1 returns at index 1, and "added" disappears. Both the context list and the
                // view end up holding the same three items.
                ds.RejectChanges();

                Assert.Equal(new[] { "saved", "p1", "p2" }, Names(shop.Products));
                Assert.Equal(new[] { "saved", "p1", "p2" }, Names(vs.View.Cast<Product>()));
            }
        }

        [Fact]
        public void SaveChanges_CancelledOrFailing()
        {
            // A data source with no view source has no client cache, so SaveChanges fails before
            // any event is raised.
            Assert.Equal("Client cache is not set. Property ViewSource.BaseView may not be null.",
                Assert.Throws<InvalidOperationException>(() => new C1DataSource().SaveChanges()).Message);

            var shop = new Shop(1);
            using (C1DataSource.RegisterGlobalContext(shop))
            {
                var ds = Open(typeof(Shop), new ClientViewSource { EntitySetName = "Products" });
                // Setting Cancel in SavingChanges skips the context's SaveChanges, so Saves stays
                // at 0.
                ds.SavingChanges += (s, e) => e.Cancel = true;
                ds.SaveChanges();
                Assert.Equal(0, shop.Saves);

                // A fresh data source is opened so that the cancelling handler attached to the
                // previous one no longer applies.
                ds = Open(typeof(Shop), new ClientViewSource { EntitySetName = "Products" });
                shop.SaveError = new InvalidOperationException("store is down");
                SavedChangesEventArgs saved = null;
                ds.SavedChanges += (s, e) => saved = e;
                // Shop.SaveChanges throws SaveError. SavedChanges carries it in Error, and because
                // no handler marks it handled, it surfaces wrapped in TargetInvocationException.
                // IsSavingChanges is cleared even after the failure.
                var unhandled = Assert.Throws<TargetInvocationException>(() => ds.SaveChanges());
                Assert.Same(shop.SaveError, unhandled.InnerException);
                Assert.Same(shop.SaveError, saved.Error);
                Assert.False(ds.IsSavingChanges);

                // SaveError is still set, and the earlier handler still records the arguments.
                // This added handler calls MarkErrorAsHandled, so the call returns instead of
                // throwing.
                ds.SavedChanges += (s, e) => e.MarkErrorAsHandled();
                ds.SaveChanges();
                Assert.True(saved.IsErrorHandled);
            }
        }

        [Fact]
        public void PagingView_MovesBetweenPages()
        {
            using (C1DataSource.RegisterGlobalContext(new Shop(5)))
            {
                // PageSize 2 over five items gives three pages (2 + 2 + 1), and BaseView becomes a
                // PagingView.
                var vs = new ClientViewSource { EntitySetName = "Products", PageSize = 2, LoadSize = 4 };
                Open(typeof(Shop), vs);
                var view = Assert.IsType<PagingView<Product>>(vs.BaseView);
                IPagedCollectionView paged = view;
                int changed = 0;
                paged.PageChanged += (s, e) => changed++;

                Assert.Equal(5, view.TotalItemCount);
                Assert.Equal(3, view.PageCount);
                Assert.Equal(new[] { "p0", "p1" }, Names(view));

                Assert.True(paged.MoveToNextPage());
                Assert.Equal(new[] { "p2", "p3" }, Names(view));
                // The last page is index 2 and holds only p4. Changed counts the two successful
                // moves.
                Assert.True(paged.MoveToLastPage());
                Assert.Equal(new[] { "p4" }, Names(view));
                Assert.Equal(2, changed);
                // Moves past the end, or to the page already shown, return false without raising
                // PageChanged.
                Assert.False(paged.MoveToNextPage());
                Assert.False(paged.IsPageChanging);
                Assert.False(paged.MoveToPage(2));

                // Only moves to page 0 are cancelled. MoveToFirstPage therefore fails and the
                // index stays at 2, while the step back to page 1 still succeeds.
                paged.PageChanging += (s, e) => e.Cancel = e.NewPageIndex == 0;
                Assert.False(paged.MoveToFirstPage());
                Assert.Equal(2, view.PageIndex);
                Assert.True(paged.MoveToPreviousPage());
                Assert.Equal(new[] { "p2", "p3" }, Names(view));
            }
        }

        [Fact]
        public void PagingView_DeferRefreshAppliesSizeAndIndexAtTheEnd()
        {
            using (C1DataSource.RegisterGlobalContext(new Shop(5)))
            {
                var vs = new ClientViewSource { EntitySetName = "Products", PageSize = 2 };
                Open(typeof(Shop), vs);
                var view = (PagingView<Product>)vs.BaseView;

                // Inside DeferRefresh the setters are held: PageSize still reads 2 and the items
                // are still p0 and p1. On dispose both are applied, and page 1 of size 3 covers
                // items 3 and 4, which are p3 and p4.
                using (view.DeferRefresh())
                {
                    view.PageSize = 3;
                    view.PageIndex = 1;
                    Assert.Equal(2, view.PageSize);
                    Assert.Equal(new[] { "p0", "p1" }, Names(view));
                }

                Assert.Equal(3, view.PageSize);
                Assert.Equal(1, view.PageIndex);
                Assert.Equal(new[] { "p3", "p4" }, Names(view));
            }
        }

        [Fact]
        public void ProgressiveView_LoadsInBatchesOfLoadSize()
        {
            // Progressive loading posts its later batches to the current synchronization context.
            // QueueContext keeps them until RunUntil runs them, so the test can step through the
            // batches one at a time.
            var old = SynchronizationContext.Current;
            var queue = new QueueContext();
            SynchronizationContext.SetSynchronizationContext(queue);
            try
            {
                using (C1DataSource.RegisterGlobalContext(new Shop(5)))
                {
                    // LoadSize without PageSize makes BaseView a ProgressiveView. The source is
                    // built by hand so that the Loaded handler is attached before Load runs.
                    var vs = new ClientViewSource { EntitySetName = "Products", LoadSize = 2 };
                    int loaded = 0;
                    var ds = new C1DataSource { ObjectContextType = typeof(Shop) };
                    ds.ViewSources.Add(vs);
                    var view = Assert.IsType<ProgressiveView<Product>>(vs.BaseView);
                    view.Loaded += (s, e) => loaded++;

                    // Load brings in the first batch of 2 at once. Running queued work adds the
                    // next 2 (4 items) without raising Loaded. The last single item then completes
                    // the load and raises Loaded once.
                    ds.Load();
                    Assert.Equal(2, view.Count);
                    queue.RunUntil(() => view.Count > 2);
                    Assert.Equal(4, view.Count);
                    Assert.Equal(0, loaded);
                    queue.RunUntil(() => loaded == 1);
                    Assert.Equal(new[] { "p0", "p1", "p2", "p3", "p4" }, Names(view));

                    // Reloading with LoadSize 3 gives a first batch of 3 and then the remaining 2,
                    // and Loaded is raised a second time.
                    view.LoadSize = 3;
                    ds.Load();
                    Assert.Equal(3, view.Count);
                    queue.RunUntil(() => loaded == 2);
                    Assert.Equal(5, view.Count);
                }
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave QueueContext
                // installed on the thread.
                SynchronizationContext.SetSynchronizationContext(old);
            }
        }

        [Fact]
        public void GlobalContexts_OneCachePerContextType()
        {
            // No OtherShop is registered, so the first data source creates one itself. A second
            // data source of the same type shares both that cache and that context.
            var first = new C1DataSource { ObjectContextType = typeof(OtherShop) };
            var second = new C1DataSource { ObjectContextType = typeof(OtherShop) };
            Assert.IsType<OtherShop>(first.ObjectContext);
            Assert.Same(first.ClientCache, second.ClientCache);
            Assert.Same(first.ObjectContext, second.ObjectContext);

            // Once a global context exists for a type, registering another one for that type
            // throws.
            Assert.Throws<InvalidOperationException>(() => C1DataSource.RegisterGlobalContext(new OtherShop()));

            // A separate EntityGlobalContexts instance, independent of the static one. Disposing
            // the registration drops the Shop, and the next lookup creates a new context. A second
            // Dispose leaves that created context in place.
            var contexts = new EntityGlobalContexts();
            var shop = new Shop();
            var registration = contexts.RegisterGlobalContext(shop, typeof(Shop));
            Assert.Same(shop, contexts.GetGlobalContext(typeof(Shop)).Context);
            registration.Dispose();
            var created = contexts.GetGlobalContext(typeof(Shop)).Context;
            Assert.NotSame(shop, created);
            registration.Dispose();
            Assert.Same(created, contexts.GetGlobalContext(typeof(Shop)).Context);
        }
    }
}
