/*
 * Supplies the enumerators behind the red-black-tree index: flattening bucket items, collecting
 * one subindex scanner per bucket, listing keys in sort order, resolving a set of keys to tree
 * nodes, and three prefix searches over string keys that compare with the index locale's
 * CompareInfo. Each enumerator is a resumable state machine: 0 means not started, -1 means
 * finished or running, -2 marks an instance not yet handed out by GetEnumerator, -3 and -4 mean an
 * outer or inner source is open, and positive values mean suspended after returning an item.
 * RemovalContext and KeySelectorAdapter carry captured values into tree callbacks. IndexBase hands
 * its counts and joins to its Root tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
internal partial class IndexFactory<T> {
    private abstract partial class IndexScanBase<TKey> : RedBlackTreeBase<TKey, T>, IJoinableIndex<T, TKey>, IIndexScanner<T, TKey>, IIndexScanner<T>, IIndexListener, IEnumerable<T>, IEnumerable, IValidatable {
        private sealed partial class MultiKeyIndex : SubindexBase<TKey> {
            /// <summary>
            /// Yields, for each bucket of the owning multi-key index, the subindex scanner stored
            /// at one fixed position, so a caller can walk one subindex across every key. Setting
            /// Owner and SubindexTarget before enumerating is required; GetEnumerator copies
            /// SubindexTarget into pendingSubindex.
            /// </summary>
            private sealed class SubindexScanEnumerator<TSub> : IEnumerable<IIndexScanner<T, TSub>>, IEnumerable, IEnumerator<IIndexScanner<T, TSub>>, IDisposable, IEnumerator {
                /// <summary>
                /// 0 means not started, -3 means the bucket enumerator is open, 1 means suspended
                /// after a yield, -1 means finished, and -2 means not yet returned by
                /// GetEnumerator.
                /// </summary>
                private int state;
                private IIndexScanner<T, TSub> current;
                /// <summary>
                /// Thread that built this instance; GetEnumerator reuses the instance only on that
                /// thread.
                /// </summary>
                private int threadId;
                public IndexScanBase<TKey>.MultiKeyIndex Owner;
                /// <summary>
                /// Private copy of SubindexTarget taken in GetEnumerator, so changing the public
                /// field later does not affect an enumeration already running.
                /// </summary>
                private Subindex<T, TSub> pendingSubindex;
                public Subindex<T, TSub> SubindexTarget;
                /// <summary>
                /// Bucket enumerator over Owner.Buckets, opened on the first MoveNext and disposed
                /// when the buckets run out or on Dispose.
                /// </summary>
                private IEnumerator<TreeNode<TKey>> nodes;
                [DebuggerHidden]
                public SubindexScanEnumerator(int state) {
                    this.state = state;
                    this.threadId = Environment.CurrentManagedThreadId;
                }

                /// <summary>
                /// Only states -3 and 1 hold an open bucket enumerator; in every other state there
                /// is nothing to release.
                /// </summary>
                [DebuggerHidden]
                void IDisposable.Dispose() {
                    if (this.state == -3 || this.state == 1) {
                        this.ReleaseSource();
                    }
                }

                /// <summary>
                /// Resumes at the point stored in state and returns one scanner per bucket, in the
                /// order Owner.Buckets yields them.
                /// </summary>
                bool IEnumerator.MoveNext() {
                    var completed = false;
                    try {
                        var owner = this.Owner;
                        switch (this.state) {
                            case 0:
                                // State is -1 while the bucket enumerator is being created, so if
                                // GetEnumerator throws, Dispose finds nothing to release.
                                this.state = -1;
                                this.nodes = owner.Buckets.GetEnumerator();
                                this.state = -3;
                                break;
                            // Resuming after a yield only restores the open-source state; the
                            // shared code below then advances to the next bucket.
                            case 1:
                                this.state = -3;
                                break;
                            // Finished (-1) or unusable states report no more items.
                            default:
                                completed = true;
                                return false;
                        }

                        if (this.nodes.MoveNext()) {
                            // The scanner is taken from the bucket's subindex array at the target
                            // subindex's Position, so every bucket must keep its subindexes in the
                            // same order.
                            var scanner = ((IndexScanBase<TKey>.IndexBucket)this.nodes.Current).Subindexes[this.pendingSubindex.Position] as IIndexScanner<T, TSub>;
                            // A subindex whose key type is not TSub cannot act as IIndexScanner<T,
                            // TSub>, so the as-cast yields null and the scan stops with an
                            // exception.
                            if (scanner == null) {
                                throw new InvalidCastException(EMIndexing.q);
                            }

                            this.current = scanner;
                            this.state = 1;
                            completed = true;
                            return true;
                        }

                        // The buckets are exhausted: release the source and drop the reference so
                        // a later Dispose does nothing.
                        this.ReleaseSource();
                        this.nodes = null;
                        completed = true;
                        return false;
                    }
                    finally {
                        // Only an exception leaves completed false; disposing here closes the
                        // bucket enumerator before the exception propagates.
                        if (!completed) {
                            ((IDisposable)this).Dispose();
                        }
                    }
                }

                /// <summary>
                /// Marks the enumerator finished first, so a second call to Dispose skips the
                /// release.
                /// </summary>
                private void ReleaseSource() {
                    this.state = -1;
                    if (this.nodes != null) {
                        this.nodes.Dispose();
                    }
                }

                /// <summary>
                /// Holds the scanner from the last successful MoveNext; before the first call it is
                /// null.
                /// </summary>
                IIndexScanner<T, TSub> IEnumerator<IIndexScanner<T, TSub>>.Current {
                    [DebuggerHidden]
                    get {
                        return this.current;
                    }
                }

                /// <summary>
                /// Resetting is not supported; call GetEnumerator again for a fresh pass.
                /// </summary>
                [DebuggerHidden]
                void IEnumerator.Reset() {
                    throw new NotSupportedException();
                }

                object IEnumerator.Current {
                    [DebuggerHidden]
                    get {
                        return this.current;
                    }
                }

                [DebuggerHidden]
                IEnumerator<IIndexScanner<T, TSub>> IEnumerable<IIndexScanner<T, TSub>>.GetEnumerator() {
                    IndexScanBase<TKey>.MultiKeyIndex.SubindexScanEnumerator<TSub> enumerator;
                    // The instance returns itself only once, and only on its creating thread; any
                    // other call, or a second call, gets a new enumerator that shares Owner.
                    if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                        this.state = 0;
                        enumerator = this;
                    }
                    else {
                        enumerator = new IndexScanBase<TKey>.MultiKeyIndex.SubindexScanEnumerator<TSub>(0);
                        enumerator.Owner = this.Owner;
                    }

                    // The subindex position is read from the enumerable's SubindexTarget,
                    // whichever instance ends up enumerating.
                    enumerator.pendingSubindex = this.SubindexTarget;
                    return enumerator;
                }

                [DebuggerHidden]
                IEnumerator IEnumerable.GetEnumerator() {
                    return ((IEnumerable<IIndexScanner<T, TSub>>)this).GetEnumerator();
                }
            }

            /// <summary>
            /// Flattens every item of every bucket of the owning multi-key index into one sequence
            /// of T, bucket by bucket in Owner.Buckets order. States: -3 outer open, -4 inner open,
            /// 1 suspended after a single-item bucket, 2 suspended inside a bucket's own
            /// enumerator.
            /// </summary>
            private sealed class ScanResultEnumerator : IEnumerator<T>, IDisposable, IEnumerator {
                private int state;
                private T current;
                public IndexScanBase<TKey>.MultiKeyIndex Owner;
                /// <summary>
                /// Enumerator over Owner.Buckets; each element is cast to IndexBucket in MoveNext.
                /// </summary>
                private IEnumerator<TreeNode<TKey>> outerEnumerator;
                /// <summary>
                /// Per-bucket item enumerator, opened only for buckets holding more than one item.
                /// </summary>
                private IEnumerator<T> innerEnumerator;
                [DebuggerHidden]
                public ScanResultEnumerator(int state) {
                    this.state = state;
                }

                [DebuggerHidden]
                void IDisposable.Dispose() {
                    // States -4 and 2 have both enumerators open, while -3 and 1 have only the
                    // outer one; the finally block releases the outer enumerator even if releasing
                    // the inner one throws.
                    if (this.state == -4 || this.state == -3 || this.state == 1 || this.state == 2) {
                        try {
                            if (this.state == -4 || this.state == 2) {
                                this.ReleaseInner();
                            }
                        }
                        finally {
                            this.ReleaseOuter();
                        }
                    }
                }

                /// <summary>
                /// Advances through the buckets, returning one item per call, and releases both
                /// enumerators once all buckets are done.
                /// </summary>
                bool IEnumerator.MoveNext() {
                    var completed = false;
                    try {
                        var owner = this.Owner;
                        // Set when resuming in state 2, so the loop skips fetching a new bucket
                        // and continues the open inner enumerator first.
                        var resumeInner = false;
                        switch (this.state) {
                            case 0:
                                this.state = -1;
                                this.outerEnumerator = owner.Buckets.GetEnumerator();
                                this.state = -3;
                                break;
                            case 1:
                                this.state = -3;
                                break;
                            // After an item from a bucket's own enumerator, return to the
                            // inner-open state and continue that same bucket.
                            case 2:
                                this.state = -4;
                                resumeInner = true;
                                break;
                            default:
                                completed = true;
                                return false;
                        }

                        // Each pass either yields from the current bucket or moves to the next
                        // bucket; the loop ends only when the outer enumerator is exhausted.
                        while (true) {
                            if (!resumeInner) {
                                if (!this.outerEnumerator.MoveNext()) {
                                    break;
                                }

                                var bucket = (IndexScanBase<TKey>.IndexBucket)this.outerEnumerator.Current;
                                // A bucket with exactly one item is returned directly through
                                // GetSingleItem, with no inner enumerator to create or dispose;
                                // state 1 then resumes with the next bucket.
                                if (bucket.ItemCount == 1) {
                                    this.current = bucket.GetSingleItem();
                                    this.state = 1;
                                    completed = true;
                                    return true;
                                }

                                // A bucket with zero or several items is read through its own
                                // enumerator; an empty bucket just fails the first inner MoveNext.
                                this.innerEnumerator = bucket.GetEnumerator();
                                this.state = -4;
                            }

                            // Clearing the flag here makes the next pass of the loop fetch a new
                            // bucket unless this inner enumerator yields.
                            resumeInner = false;
                            if (this.innerEnumerator.MoveNext()) {
                                this.current = this.innerEnumerator.Current;
                                this.state = 2;
                                completed = true;
                                return true;
                            }

                            // The bucket is exhausted; ReleaseInner falls back to state -3 so the
                            // outer enumerator stays open.
                            this.ReleaseInner();
                            this.innerEnumerator = null;
                        }

                        // All buckets are done: close the outer source and report the end.
                        this.ReleaseOuter();
                        this.outerEnumerator = null;
                        completed = true;
                        return false;
                    }
                    finally {
                        // An exception thrown mid-scan leaves completed false, and Dispose then
                        // closes whichever enumerators are open.
                        if (!completed) {
                            ((IDisposable)this).Dispose();
                        }
                    }
                }

                /// <summary>
                /// Sets -1 before disposing, so the enumerator counts as finished even if the outer
                /// Dispose throws.
                /// </summary>
                private void ReleaseOuter() {
                    this.state = -1;
                    if (this.outerEnumerator != null) {
                        this.outerEnumerator.Dispose();
                    }
                }

                /// <summary>
                /// Returns to state -3, the outer-only state, rather than finished.
                /// </summary>
                private void ReleaseInner() {
                    this.state = -3;
                    if (this.innerEnumerator != null) {
                        this.innerEnumerator.Dispose();
                    }
                }

                /// <summary>
                /// Last item produced; it keeps its value after the sequence ends.
                /// </summary>
                T IEnumerator<T>.Current {
                    [DebuggerHidden]
                    get {
                        return this.current;
                    }
                }

                /// <summary>
                /// Resetting is not supported.
                /// </summary>
                [DebuggerHidden]
                void IEnumerator.Reset() {
                    throw new NotSupportedException();
                }

                object IEnumerator.Current {
                    [DebuggerHidden]
                    get {
                        return this.current;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps an untyped key projection so it can be passed where a TSource-to-TKey function is
        /// expected.
        /// </summary>
        private sealed class KeySelectorAdapter<TSource> {
            public Func<TSource, object> Projection;
            public KeySelectorAdapter() {
            }

            /// <summary>
            /// Casts the projection's object result to TKey; a result of any other type makes the
            /// cast throw.
            /// </summary>
            internal TKey Project(TSource item) {
                return (TKey)this.Projection.Invoke(item);
            }
        }

        /// <summary>
        /// Carries one removal request into a per-node callback: the item to remove, its key, and
        /// whether a removal succeeded.
        /// </summary>
        private sealed class RemovalContext {
            public IndexScanBase<TKey> Owner;
            /// <summary>
            /// The item being removed; despite its name it is of type T, not TKey.
            /// </summary>
            public T key;
            public TKey keyValue;
            /// <summary>
            /// Alias for keyValue; reading or writing either name touches the same field.
            /// </summary>
            public TKey indexKey { get { return this.keyValue; } set { this.keyValue = value; } }
            /// <summary>
            /// Set to true once any bucket actually removed the item, so the caller can tell a hit
            /// from a miss after the callback returns.
            /// </summary>
            public bool removed;
            public RemovalContext() {
            }

            /// <summary>
            /// Removes the item from the node's bucket, tells the bucket's subindexes about it, and
            /// returns true only when the bucket is left empty.
            /// </summary>
            internal bool TryRemove(TreeNode<TKey> node) {
                // The node is expected to be an IndexBucket; the as-cast yields null for any other
                // node type.
                var bucket = node as IndexScanBase<TKey>.IndexBucket;
                // If the owner reports the item was not in this bucket, nothing changes and
                // subindexes are not notified.
                if (!this.Owner.RemoveItem(bucket, this.key, this.keyValue)) {
                    return false;
                }

                this.removed = true;
                // Without subindexes there is nobody to notify, so only the emptiness of the
                // bucket is reported.
                if (!bucket.HasSubindexes) {
                    return bucket.IsEmpty;
                }

                // Each subindex hears about the removal only after the bucket itself has dropped
                // the item, so the two stay consistent.
                foreach (IIndexListener listener in bucket.Subindexes) {
                    listener.ApplyChange(this.key, SourceChangeType.Remove);
                }

                // For example, removing the last of two items leaves the bucket empty and returns
                // true, while removing one of three returns false.
                return bucket.IsEmpty;
            }
        }

        /// <summary>
        /// Flattens all items of the owning index into one sequence, like ScanResultEnumerator but
        /// drawing its buckets from Owner.EnumerateAll() instead of a multi-key index's Buckets. It
        /// uses the same states: -3 outer open, -4 inner open, 1 after a single-item bucket, 2
        /// inside a bucket.
        /// </summary>
        private sealed class AllEntriesIterator : IEnumerator<T>, IDisposable, IEnumerator {
            private int state;
            private T current;
            public IndexScanBase<TKey> Owner;
            private IEnumerator<TreeNode<TKey>> outerEnumerator;
            private IEnumerator<T> innerEnumerator;
            [DebuggerHidden]
            public AllEntriesIterator(int state) {
                this.state = state;
            }

            [DebuggerHidden]
            void IDisposable.Dispose() {
                // Inner-open states release the inner enumerator first, and the finally block
                // always releases the outer one.
                if (this.state == -4 || this.state == -3 || this.state == 1 || this.state == 2) {
                    try {
                        if (this.state == -4 || this.state == 2) {
                            this.ReleaseInner();
                        }
                    }
                    finally {
                        this.ReleaseOuter();
                    }
                }
            }

            bool IEnumerator.MoveNext() {
                var completed = false;
                try {
                    var owner = this.Owner;
                    var resumeInner = false;
                    switch (this.state) {
                        case 0:
                            this.state = -1;
                            // State stays -1 until EnumerateAll's enumerator exists, so a failure
                            // here leaves nothing to dispose.
                            this.outerEnumerator = owner.EnumerateAll().GetEnumerator();
                            this.state = -3;
                            break;
                        case 1:
                            this.state = -3;
                            break;
                        case 2:
                            this.state = -4;
                            resumeInner = true;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    while (true) {
                        if (!resumeInner) {
                            if (!this.outerEnumerator.MoveNext()) {
                                break;
                            }

                            var bucket = (IndexScanBase<TKey>.IndexBucket)this.outerEnumerator.Current;
                            // Single-item buckets are returned directly without allocating an
                            // enumerator; state 1 resumes at the next bucket.
                            if (bucket.ItemCount == 1) {
                                this.current = bucket.GetSingleItem();
                                this.state = 1;
                                completed = true;
                                return true;
                            }

                            // Multi-item buckets are drained through their own enumerator; state 2
                            // resumes inside it.
                            this.innerEnumerator = bucket.GetEnumerator();
                            this.state = -4;
                        }

                        resumeInner = false;
                        if (this.innerEnumerator.MoveNext()) {
                            this.current = this.innerEnumerator.Current;
                            this.state = 2;
                            completed = true;
                            return true;
                        }

                        // Drop back to the outer-only state and move to the next bucket.
                        this.ReleaseInner();
                        this.innerEnumerator = null;
                    }

                    // All buckets have been visited; close the outer source and finish.
                    this.ReleaseOuter();
                    this.outerEnumerator = null;
                    completed = true;
                    return false;
                }
                finally {
                    // Reached with completed false only by an exception; Dispose then releases the
                    // open enumerators.
                    if (!completed) {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            private void ReleaseOuter() {
                this.state = -1;
                if (this.outerEnumerator != null) {
                    this.outerEnumerator.Dispose();
                }
            }

            private void ReleaseInner() {
                this.state = -3;
                if (this.innerEnumerator != null) {
                    this.innerEnumerator.Dispose();
                }
            }

            T IEnumerator<T>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }
        }

        /// <summary>
        /// Yields the key of each tree node in the order given by SortOrder, reading the nodes
        /// through Owner.EnumerateOrdered.
        /// </summary>
        private sealed class KeysIterator : IEnumerable<TKey>, IEnumerable, IEnumerator<TKey>, IDisposable, IEnumerator {
            private int state;
            private TKey current;
            private int threadId;
            public IndexScanBase<TKey> Owner;
            /// <summary>
            /// Private copy of SortOrder taken in GetEnumerator, fixed for the life of one
            /// enumeration.
            /// </summary>
            private Order order;
            public Order SortOrder;
            private IEnumerator<TreeNode<TKey>> nodes;
            [DebuggerHidden]
            public KeysIterator(int state) {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose() {
                // Only -3 and 1 have an open node enumerator to release.
                if (this.state == -3 || this.state == 1) {
                    this.ReleaseSource();
                }
            }

            bool IEnumerator.MoveNext() {
                var completed = false;
                try {
                    var owner = this.Owner;
                    switch (this.state) {
                        case 0:
                            this.state = -1;
                            // The ordered node enumerator is created lazily on the first MoveNext,
                            // using the order fixed at GetEnumerator time.
                            this.nodes = owner.EnumerateOrdered(this.order).GetEnumerator();
                            this.state = -3;
                            break;
                        case 1:
                            this.state = -3;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    if (this.nodes.MoveNext()) {
                        var node = this.nodes.Current;
                        // Each node contributes exactly one key, its Key4 value, regardless of how
                        // many items its bucket holds.
                        this.current = node.Key4;
                        this.state = 1;
                        completed = true;
                        return true;
                    }

                    // Nodes exhausted: release the source and clear it so Dispose does nothing
                    // more.
                    this.ReleaseSource();
                    this.nodes = null;
                    completed = true;
                    return false;
                }
                finally {
                    // An exception before completion disposes the node enumerator.
                    if (!completed) {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            private void ReleaseSource() {
                this.state = -1;
                if (this.nodes != null) {
                    this.nodes.Dispose();
                }
            }

            TKey IEnumerator<TKey>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            /// <summary>
            /// Reuses this instance only once and only on its creating thread; otherwise a new
            /// enumerator sharing Owner is made, and both copy SortOrder.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<TKey> IEnumerable<TKey>.GetEnumerator() {
                IndexScanBase<TKey>.KeysIterator enumerator;
                if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                    this.state = 0;
                    enumerator = this;
                }
                else {
                    enumerator = new IndexScanBase<TKey>.KeysIterator(0);
                    enumerator.Owner = this.Owner;
                }

                enumerator.order = this.SortOrder;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<TKey>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Yields, in ascending key order, the string-key nodes whose key starts with Prefix under
        /// the locale's CompareInfo and passes the optional Filter. It first walks left from the
        /// root to reach the start of the prefix range, then steps forward until a node compares
        /// past the prefix.
        /// </summary>
        private sealed class AscendingPrefixIterator : IEnumerable<TreeNode<string>>, IEnumerable, IEnumerator<TreeNode<string>>, IDisposable, IEnumerator {
            private int state;
            private TreeNode<string> current;
            private int threadId;
            private IndexScanBase<string> source;
            /// <summary>
            /// Source, Prefix and Filter are public inputs, copied into the private fields by
            /// GetEnumerator before enumeration starts.
            /// </summary>
            public IndexScanBase<string> Source;
            private string prefix;
            public string Prefix;
            private Func<string, bool> filter;
            public Func<string, bool> Filter;
            /// <summary>
            /// Taken from Source.Definition.Locale on the first MoveNext, so prefix tests follow
            /// the index's culture rules rather than ordinal comparison.
            /// </summary>
            private CompareInfo compareInfo;
            /// <summary>
            /// Cursor over Source's tree; disposed through ReleaseSource when the scan ends or on
            /// Dispose.
            /// </summary>
            private TreeCursor<string> cursor;
            [DebuggerHidden]
            public AscendingPrefixIterator(int state) {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose() {
                // Only -3 and 1 have a live cursor to dispose.
                if (this.state == -3 || this.state == 1) {
                    this.ReleaseSource();
                }
            }

            bool IEnumerator.MoveNext() {
                var completed = false;
                try {
                    var resumed = false;
                    switch (this.state) {
                        case 0:
                            this.state = -1;
                            // The locale comparer is read once per enumeration, when the
                            // enumeration starts.
                            this.compareInfo = this.source.Definition.Locale.CompareInfo;
                            this.cursor = new TreeCursor<string>(this.source.Root);
                            this.state = -3;
                            int comparison;
                            // Moves left from the root while the current node compares at or
                            // beyond the prefix and a left step succeeds; the descent stops at the
                            // first node that compares before the prefix, or where no left step is
                            // possible.
                            do {
                                comparison = IndexScanBase<TKey>.CompareToPrefix(this.compareInfo, this.cursor.Current, this.prefix);
                            } while (comparison >= 0 && this.cursor.MoveLeft());

                            break;
                        case 1:
                            this.state = -3;
                            resumed = true;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    while (true) {
                        // A node is yielded only if its key really starts with the prefix and the
                        // filter, when present, accepts the key; other nodes reached during the
                        // walk are skipped. On resume the check is skipped because the current
                        // node was already returned.
                        if (!resumed && this.compareInfo.IsPrefix(this.cursor.Current.Key4, this.prefix) && (this.filter == null || this.filter.Invoke(this.cursor.Current.Key4))) {
                            this.current = this.cursor.Current;
                            this.state = 1;
                            completed = true;
                            return true;
                        }

                        resumed = false;
                        // A node comparing after the prefix ends the scan, since every later node
                        // in ascending order also lies past it; a failed forward step ends it too.
                        if (IndexScanBase<TKey>.CompareToPrefix(this.compareInfo, this.cursor.Current, this.prefix) > 0 || !this.cursor.MoveNext()) {
                            break;
                        }
                    }

                    // Scan finished: dispose the cursor, clear it and report the end.
                    this.ReleaseSource();
                    this.cursor = null;
                    completed = true;
                    return false;
                }
                finally {
                    // An exception leaves completed false, and Dispose then closes the cursor.
                    if (!completed) {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            /// <summary>
            /// Sets the finished state before disposing, so repeated Dispose calls do nothing.
            /// </summary>
            private void ReleaseSource() {
                this.state = -1;
                if (this.cursor != null) {
                    ((IDisposable)this.cursor).Dispose();
                }
            }

            TreeNode<string> IEnumerator<TreeNode<string>>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            /// <summary>
            /// Returns this instance once on its creating thread, otherwise a fresh one; each
            /// receives its own copies of Source, Prefix and Filter.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<TreeNode<string>> IEnumerable<TreeNode<string>>.GetEnumerator() {
                IndexScanBase<TKey>.AscendingPrefixIterator enumerator;
                if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                    this.state = 0;
                    enumerator = this;
                }
                else {
                    enumerator = new IndexScanBase<TKey>.AscendingPrefixIterator(0);
                }

                enumerator.source = this.Source;
                enumerator.prefix = this.Prefix;
                enumerator.filter = this.Filter;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<TreeNode<string>>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Mirror of AscendingPrefixIterator that yields matching nodes in descending key order. It
        /// first walks right from the root while nodes compare at or before the prefix, then steps
        /// backward with MoveLeftThenRight until a node compares before the prefix.
        /// </summary>
        private sealed class DescendingPrefixIterator : IEnumerable<TreeNode<string>>, IEnumerable, IEnumerator<TreeNode<string>>, IDisposable, IEnumerator {
            private int state;
            private TreeNode<string> current;
            private int threadId;
            private IndexScanBase<string> source;
            public IndexScanBase<string> Source;
            private string prefix;
            public string Prefix;
            private Func<string, bool> filter;
            public Func<string, bool> Filter;
            /// <summary>
            /// Locale comparer taken from Source.Definition on the first MoveNext.
            /// </summary>
            private CompareInfo compareInfo;
            private TreeCursor<string> cursor;
            [DebuggerHidden]
            public DescendingPrefixIterator(int state) {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose() {
                // Only -3 and 1 have a live cursor to dispose.
                if (this.state == -3 || this.state == 1) {
                    this.ReleaseSource();
                }
            }

            bool IEnumerator.MoveNext() {
                var completed = false;
                try {
                    var resumed = false;
                    switch (this.state) {
                        case 0:
                            this.state = -1;
                            this.compareInfo = this.source.Definition.Locale.CompareInfo;
                            this.cursor = new TreeCursor<string>(this.source.Root);
                            this.state = -3;
                            int comparison;
                            // Moves right while the current node compares at or before the prefix
                            // and a right step succeeds, ending at the first node past the prefix
                            // or where no right step is possible.
                            do {
                                comparison = IndexScanBase<TKey>.CompareToPrefix(this.compareInfo, this.cursor.Current, this.prefix);
                            } while (comparison <= 0 && this.cursor.MoveRight());

                            break;
                        case 1:
                            this.state = -3;
                            resumed = true;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    while (true) {
                        if (!resumed) {
                            // A node with a null key stops the scan at once; the cursor is
                            // disposed but not cleared here, and state -1 keeps a later Dispose
                            // from releasing it again.
                            if (this.cursor.Current.Key4 == null) {
                                this.ReleaseSource();
                                completed = true;
                                return false;
                            }

                            // Yields a node only when its key starts with the prefix and passes
                            // the optional filter.
                            if (this.compareInfo.IsPrefix(this.cursor.Current.Key4, this.prefix) && (this.filter == null || this.filter.Invoke(this.cursor.Current.Key4))) {
                                this.current = this.cursor.Current;
                                this.state = 1;
                                completed = true;
                                return true;
                            }
                        }

                        resumed = false;
                        // A node comparing before the prefix ends the descending walk, and so does
                        // a false return from MoveLeftThenRight.
                        if (IndexScanBase<TKey>.CompareToPrefix(this.compareInfo, this.cursor.Current, this.prefix) < 0 || !this.cursor.MoveLeftThenRight()) {
                            break;
                        }
                    }

                    // Normal end of the walk: dispose the cursor, clear it and report the end.
                    this.ReleaseSource();
                    this.cursor = null;
                    completed = true;
                    return false;
                }
                finally {
                    // An exception disposes the cursor before it propagates.
                    if (!completed) {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            private void ReleaseSource() {
                this.state = -1;
                if (this.cursor != null) {
                    ((IDisposable)this.cursor).Dispose();
                }
            }

            TreeNode<string> IEnumerator<TreeNode<string>>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            /// <summary>
            /// Reuses this instance only once on its creating thread; the prefix inputs are copied
            /// into whichever instance is returned.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<TreeNode<string>> IEnumerable<TreeNode<string>>.GetEnumerator() {
                IndexScanBase<TKey>.DescendingPrefixIterator enumerator;
                if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                    this.state = 0;
                    enumerator = this;
                }
                else {
                    enumerator = new IndexScanBase<TKey>.DescendingPrefixIterator(0);
                }

                enumerator.source = this.Source;
                enumerator.prefix = this.Prefix;
                enumerator.filter = this.Filter;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<TreeNode<string>>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Finds the string-key nodes whose key starts with Prefix by a depth-first walk with an
        /// explicit stack, pruning subtrees with the prefix comparison rather than visiting nodes
        /// in key order. It holds no cursor or source enumerator, so Dispose has nothing to
        /// release.
        /// </summary>
        private sealed class PrefixTreeEnumerator : IEnumerable<TreeNode<string>>, IEnumerable, IEnumerator<TreeNode<string>>, IDisposable, IEnumerator {
            private int state;
            private TreeNode<string> current;
            private int threadId;
            private IndexScanBase<string> source;
            public IndexScanBase<string> Source;
            private string prefix;
            public string Prefix;
            private Func<string, bool> filter;
            public Func<string, bool> Filter;
            private CompareInfo compareInfo;
            /// <summary>
            /// Nodes still to visit; created on the first MoveNext with the root as its only entry.
            /// </summary>
            private Stack<TreeNode<string>> stack;
            /// <summary>
            /// Node most recently returned, kept so that resuming can queue its subtrees before
            /// popping the next node.
            /// </summary>
            private TreeNode<string> node;
            [DebuggerHidden]
            public PrefixTreeEnumerator(int state) {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            /// <summary>
            /// The stack is ordinary managed memory, so there is nothing to release.
            /// </summary>
            [DebuggerHidden]
            void IDisposable.Dispose() {
            }

            bool IEnumerator.MoveNext() {
                var resumed = false;
                switch (this.state) {
                    case 0:
                        this.state = -1;
                        // An empty tree yields nothing, and state -1 makes later calls return
                        // false as well.
                        if (this.source.Root == null) {
                            return false;
                        }

                        this.compareInfo = this.source.Definition.Locale.CompareInfo;
                        this.stack = new Stack<TreeNode<string>>();
                        this.stack.Push(this.source.Root);
                        break;
                    case 1:
                        // Resuming goes straight to queuing the subtrees of the node just
                        // returned.
                        this.state = -1;
                        resumed = true;
                        break;
                    default:
                        return false;
                }

                // Continue while nodes remain, or once after a resume, because the returned node's
                // subtrees still have to be queued.
                while (resumed || this.stack.Count > 0) {
                    if (!resumed) {
                        this.node = this.stack.Pop();
                        // A node with a null key is not compared with the prefix; it is passed
                        // only to PushRight.
                        if (this.node.Key4 == null) {
                            CollectionExtensions.PushRight<string>(this.stack, this.node);
                            continue;
                        }

                        // For a non-matching node, the comparison sign decides which sides are
                        // queued: at or above zero calls PushLeft, at or below zero calls
                        // PushRight, and zero calls both.
                        if (!this.compareInfo.IsPrefix(this.node.Key4, this.prefix)) {
                            var comparison = IndexScanBase<TKey>.CompareToPrefix(this.compareInfo, this.node, this.prefix);
                            if (comparison >= 0) {
                                CollectionExtensions.PushLeft<string>(this.stack, this.node);
                            }

                            if (comparison <= 0) {
                                CollectionExtensions.PushRight<string>(this.stack, this.node);
                            }

                            this.node = null;
                            continue;
                        }

                        // A matching node that the filter, when present, rejects still reaches the
                        // subtree step below, because its descendants may match.
                        if (this.filter == null || this.filter.Invoke(this.node.Key4)) {
                            this.current = this.node;
                            this.state = 1;
                            return true;
                        }
                    }

                    // PushRight is called before PushLeft, so anything PushLeft adds is popped
                    // first by the LIFO stack.
                    resumed = false;
                    CollectionExtensions.PushRight<string>(this.stack, this.node);
                    // PushLeft is called only when the key is longer than the prefix; for prefix
                    // "ab", key "ab" calls only PushRight while "abc" calls both.
                    if (this.node.Key4.Length > this.prefix.Length) {
                        CollectionExtensions.PushLeft<string>(this.stack, this.node);
                    }

                    this.node = null;
                }

                return false;
            }

            TreeNode<string> IEnumerator<TreeNode<string>>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            IEnumerator<TreeNode<string>> IEnumerable<TreeNode<string>>.GetEnumerator() {
                IndexScanBase<TKey>.PrefixTreeEnumerator enumerator;
                if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                    this.state = 0;
                    enumerator = this;
                }
                else {
                    enumerator = new IndexScanBase<TKey>.PrefixTreeEnumerator(0);
                }

                enumerator.source = this.Source;
                enumerator.prefix = this.Prefix;
                enumerator.filter = this.Filter;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<TreeNode<string>>)this).GetEnumerator();
            }
        }

        /// <summary>
        /// Looks up a given set of keys in the owner tree and yields the node for each key that
        /// exists, in sorted key order, ascending or descending as SortOrder says.
        /// </summary>
        private sealed class KeyNodesIterator : IEnumerable<TreeNode<TKey>>, IEnumerable, IEnumerator<TreeNode<TKey>>, IDisposable, IEnumerator {
            private int state;
            private TreeNode<TKey> current;
            private int threadId;
            private IEnumerable<TKey> source;
            public IEnumerable<TKey> Source;
            public IndexScanBase<TKey> Owner;
            private Order order;
            public Order SortOrder;
            /// <summary>
            /// Copy of the source keys, sorted with the owner's KeyComparer on the first MoveNext.
            /// </summary>
            private NodeBuffer<TKey> buffer;
            /// <summary>
            /// Position in the buffer of the next key to look up; it moves down for Descending and
            /// up otherwise.
            /// </summary>
            private int index;
            [DebuggerHidden]
            public KeyNodesIterator(int state) {
                this.state = state;
                this.threadId = Environment.CurrentManagedThreadId;
            }

            [DebuggerHidden]
            void IDisposable.Dispose() {
            }

            bool IEnumerator.MoveNext() {
                var owner = this.Owner;
                switch (this.state) {
                    case 0:
                        this.state = -1;
                        // The source sequence is fully read and buffered at the start, so later
                        // changes to it do not affect this enumeration.
                        this.buffer = new NodeBuffer<TKey>(this.source);
                        this.buffer.Sort(owner.KeyComparer);
                        // Descending starts at the last sorted key and any other order at the
                        // first; an empty source gives index -1 or 0, so the loops below yield
                        // nothing.
                        this.index = this.order == Order.Descending ? this.buffer.Count - 1 : 0;
                        break;
                    // State 1 was suspended in a descending walk, so resuming steps the index down
                    // past the key just returned.
                    case 1:
                        this.state = -1;
                        this.index--;
                        break;
                    // State 2 was suspended in an ascending walk, so resuming steps the index up.
                    case 2:
                        this.state = -1;
                        this.index++;
                        break;
                    default:
                        return false;
                }

                // Keys with no node are skipped; for keys 5, 1, 3 sorted as 1, 3, 5 with 3
                // missing, descending yields the nodes for 5 then 1.
                if (this.order == Order.Descending) {
                    for (; this.index >= 0; this.index--) {
                        // FindNode returns null for a key absent from the tree; the loop then
                        // moves on to the next key.
                        var node = owner.FindNode(this.buffer.Items[this.index]);
                        if (node != null) {
                            this.current = node;
                            this.state = 1;
                            return true;
                        }
                    }
                }
                else {
                    // Ascending or unspecified order walks the buffer from the front and suspends
                    // in state 2.
                    for (; this.index < this.buffer.Count; this.index++) {
                        var node = owner.FindNode(this.buffer.Items[this.index]);
                        if (node != null) {
                            this.current = node;
                            this.state = 2;
                            return true;
                        }
                    }
                }

                // Running out of keys leaves state -1, so later calls also return false.
                return false;
            }

            TreeNode<TKey> IEnumerator<TreeNode<TKey>>.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            [DebuggerHidden]
            void IEnumerator.Reset() {
                throw new NotSupportedException();
            }

            object IEnumerator.Current {
                [DebuggerHidden]
                get {
                    return this.current;
                }
            }

            /// <summary>
            /// Reuses this instance only once on its creating thread; every returned enumerator
            /// copies Source and SortOrder.
            /// </summary>
            [DebuggerHidden]
            IEnumerator<TreeNode<TKey>> IEnumerable<TreeNode<TKey>>.GetEnumerator() {
                IndexScanBase<TKey>.KeyNodesIterator enumerator;
                if (this.state == -2 && this.threadId == Environment.CurrentManagedThreadId) {
                    this.state = 0;
                    enumerator = this;
                }
                else {
                    enumerator = new IndexScanBase<TKey>.KeyNodesIterator(0);
                    enumerator.Owner = this.Owner;
                }

                enumerator.source = this.Source;
                enumerator.order = this.SortOrder;
                return enumerator;
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator() {
                return ((IEnumerable<TreeNode<TKey>>)this).GetEnumerator();
            }
        }
    }
    private abstract partial class IndexBase<TKey> : Index<T, TKey>, IKeyedIndex<TKey>, IIndexSource {
        internal ScannerBase storage;
        /// <summary>
        /// Items of the index, exposed read-only.
        /// </summary>
        public readonly IEnumerable<T> Items;
        /// <summary>
        /// Red-black tree that holds the index's buckets; the join, count and lookup members below
        /// all forward to it.
        /// </summary>
        public readonly IndexScanBase<TKey> Root;
        private IComparer<TKey> comparer;
        /// <summary>
        /// Builds a tree that acts as a subindex keyed by TSub for the given keyed index and query.
        /// </summary>
        public abstract IndexScanBase<TSub> CreateSubindex<TSub>(IKeyedIndex<TSub> keyedIndex, IIndexQuery query);
        /// <summary>
        /// Both Join overloads forward to Root, so the join runs over the same tree that backs this
        /// index's counts.
        /// </summary>
        internal override IOrderedSequence<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> scanner, JoinSpec<T, T2, TResult> joinSpec) {
            return this.Root.Join<T2, TResult>(scanner, joinSpec);
        }

        internal override IOrderedSequence<TResult> Join<T2, TResult>(IEnumerable<T2> items, Function<T2, TKey> keySelector, JoinSpec<T, T2, TResult> joinSpec) {
            return this.Root.Join<T2, TResult>(items, keySelector, joinSpec);
        }

        /// <summary>
        /// Total number of items across all buckets, as Root reports it; this differs from KeyCount
        /// when a key holds several items.
        /// </summary>
        internal override int ItemCount {
            get {
                return this.Root.ItemCount;
            }
        }

        /// <summary>
        /// Number of distinct keys, taken from Root's Count.
        /// </summary>
        public override int KeyCount {
            get {
                return this.Root.Count;
            }
        }

        /// <summary>
        /// Comparer for keys; its setter is private, so only this class can change it.
        /// </summary>
        public IComparer<TKey> Comparer {
            get {
                return this.comparer;
            }
            private set {
                this.comparer = value;
            }
        }

        /// <summary>
        /// This index type always reports the red-black tree algorithm.
        /// </summary>
        public override IndexingAlgorithm Algorithm {
            get {
                return IndexingAlgorithm.RedBlackTree;
            }
        }
    }
}
