/*
 * An indexing algorithm is a factory for indexes plus a set of internal capability flags that are
 * all false in the base class. The red-black tree algorithm overrides every flag except
 * SubindexErrors to true and builds its indexes through IndexFactory<T>. Alias properties expose
 * SupportsOrder, SupportsRangeSearch and SupportsStartingWith under the names that queries use.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Re = C1.LiveLinq.Indexing.EMIndexing;
using System.Globalization;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Indexing {
    public abstract class IndexingAlgorithm {
        /// <summary>
        /// The internal constructor means only algorithms defined in this assembly, such as
        /// RedBlackTreeAlgorithm, can exist.
        /// </summary>
        internal IndexingAlgorithm() { }

        /// <summary>
        /// A plain sequence is wrapped in an EnumerableObservableSource, so it goes through the
        /// same core path as an observable source. A null source is rejected first.
        /// </summary>
        internal Index<T, TKey> CreateIndexFromEnumerable<T, TKey>(IEnumerable<T> source, Function<T, TKey> keySelector, bool keyIsUnique, CultureInfo locale) {
            Argument.NotNull<IEnumerable<T>>(source, "source");
            return this.CreateIndexCore<T, TKey>(new EnumerableObservableSource<T>(source), keySelector, keyIsUnique, locale);
        }

        /// <summary>
        /// The key expression is turned into a Function by ToFunc before it reaches the core
        /// method. Neither source nor keySelector is null-checked here.
        /// </summary>
        public Index<T, TKey> CreateIndex<T, TKey>(IObservableSource<T> source, Expression<Func<T, TKey>> keySelector, bool keyIsUnique, CultureInfo locale) {
            return this.CreateIndexCore(source, keySelector.ToFunc(), keyIsUnique, locale);
        }
        internal abstract Index<T, TKey> CreateIndexCore<T, TKey>(IObservableSource<T> source, Function<T, TKey> keySelector, bool keyIsUnique, CultureInfo locale);

        /// <summary>
        /// A single shared instance that callers pass wherever an algorithm is needed.
        /// </summary>
        public static readonly IndexingAlgorithm RedBlackTree = new RedBlackTreeAlgorithm();

        internal virtual bool SupportsFind { get => false; }

        internal virtual bool SupportsRangeSearch { get => false; }

        internal virtual bool SupportsStartingWith { get => false; }

        internal virtual bool SupportsJoin { get => false; }

        internal virtual bool SupportsGroupJoin { get => false; }

        /// <summary>
        /// IndexDefinition passes this flag to EnumValidator.NotSupported when subindexes are not
        /// supported. RedBlackTreeAlgorithm does not override it, so it stays false there.
        /// </summary>
        internal virtual bool SubindexErrors { get => false; }

        internal virtual bool SupportsRemoval { get => false; }

        /// <summary>
        /// Whether the index keeps its keys sorted, so that it can be read in key order and grouped
        /// by key.
        /// </summary>
        internal virtual bool SupportsOrder { get => false; }

        internal virtual bool SupportsOtherIndex { get => false; }

        // The capabilities under the names that the queries read them by.
        internal bool IsSorted { get => SupportsOrder; }

        internal bool IsOrdered { get => SupportsOrder; }

        internal bool GroupingSupported { get => SupportsOrder; }

        internal bool SupportsRange { get => SupportsRangeSearch; }

        internal bool supportsRangedScans { get => SupportsRangeSearch; }

        internal bool SupportsStartsWith { get => SupportsStartingWith; }
    }

    /// <summary>
    /// Indexes kept in red-black trees: sorted keys, so every search, join and ordering is
    /// supported.
    /// </summary>
    internal sealed class RedBlackTreeAlgorithm : IndexingAlgorithm {
        /// <summary>
        /// Building the index is left to IndexFactory&lt;T&gt;.BuildIndex, which receives all the
        /// arguments unchanged.
        /// </summary>
        internal override Index<T, TKey> CreateIndexCore<T, TKey>(IObservableSource<T> source, Function<T, TKey> keySelector, bool keyIsUnique, CultureInfo locale) {
            return IndexFactory<T>.BuildIndex(source, keySelector, keyIsUnique, locale);
        }

        internal override bool SupportsFind { get => true; }

        internal override bool SupportsRangeSearch { get => true; }

        internal override bool SupportsStartingWith { get => true; }

        internal override bool SupportsJoin { get => true; }

        internal override bool SupportsGroupJoin { get => true; }

        internal override bool SupportsRemoval { get => true; }

        internal override bool SupportsOrder { get => true; }

        internal override bool SupportsOtherIndex { get => true; }

        public override string ToString() {
            return "RedBlackTree";
        }
    }
}
