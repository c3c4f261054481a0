using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Utils;
namespace C1.LiveLinq
{
    /// <summary>
    /// Provides a set of static (Shared in Visual Basic) methods for querying data structures by using language-integrated query (LINQ).
    /// </summary>
    public static class IndexedQueryExtensions
    {
        /// <summary>
        /// Converts the given enumerable into <see cref="IIndexedSource{T}"/>. This method does not create a copy of the enumerable.
        /// If the enumerable is a <see cref="IObservableSource{T}"/> every change made to the enumerable is observed and it changes are tracked by the result.
        /// If not, it's assumed that the enumerable is immutable.
        /// </summary>
        /// <param name="source">A sequence of values to convert.</param>
        /// <typeparam name="T">The type of the elements of the sequence.</typeparam>
        /// <returns>An <see cref="IIndexedSource{T}"/> that contains the elements from the input sequence.</returns>
        /// <exception cref="ArgumentNullException">source is null.</exception>
        public static IIndexedSource<T> AsIndexed<T>(this IIndexedSource<T> source)
        {
            // Returns the same instance unchanged, so an already indexed source keeps its indexes
            // and change tracking instead of being wrapped a second time.
            Argument.NotNull(source, "source");
            return source;
        }

        /// <summary>
        /// Converts the given enumerable into <see cref="IIndexedSource{T}"/>. This method does not create a copy of the enumerable.
        /// Every change made to the enumerable is observed and it changes are tracked by the result.
        /// </summary>
        /// <param name="source">A sequence of values to convert.</param>
        /// <typeparam name="T">The type of the elements of the sequence.</typeparam>
        /// <returns>An <see cref="IIndexedSource{T}"/> that contains the elements from the input sequence.</returns>
        /// <exception cref="ArgumentNullException">source is null.</exception>
        public static IIndexedSource<T> ToIndexed<T>(this IObservableSource<T> source)
        {
            // The wrapper reads the observable source directly and makes no copy, so later changes
            // to the source show through in the result.
            Argument.NotNull(source, "source");
            return new ObservableIndexedSource<T>(source);
        }

        /// <summary>
        /// Converts the given <see cref="IBindingList"/> into an <see cref="IndexedCollection{T}"/>.
        /// </summary>
        /// <param name="source">An <see cref="IBindingList"/> object.</param>
        /// <typeparam name="T">The element type of source.</typeparam>
        /// <returns>The collection containing the elements of source.</returns>
        public static IndexedCollection<T> ToIndexed<T>(this IBindingList source)
        {
            // No null check is made here; a null list reaches the collection constructor as it is.
            return new BindingListIndexedCollection<T>(source);
        }

        /// <summary>
        /// Converts the given <see cref="BindingList{T}"/> into an <see cref="IndexedCollection{T}"/>.
        /// </summary>
        /// <param name="source">A <see cref="BindingList{T}"/> object.</param>
        /// <typeparam name="T">The element type of source.</typeparam>
        /// <returns>The collection containing the elements of source.</returns>
        public static IndexedCollection<T> ToIndexed<T>(this BindingList<T> source)
        {
            // The cast picks the non-generic constructor. The element type T comes from the
            // BindingList itself, so it always agrees with the items.
            return new BindingListIndexedCollection<T>((IBindingList)source);
        }

        /// <summary>
        /// Both arguments are ignored, and every caller gets a red-black tree whatever the
        /// predicate or ordering request.
        /// </summary>
        internal static IndexingAlgorithm GetIndexingAlgorithm(this LambdaExpression predicate, bool preserveOriginalOrder)
        {
            return IndexingAlgorithm.RedBlackTree;
        }

        /// <summary>
        /// Converts a key through Convert.ChangeType. This works when the value already is T or
        /// implements IConvertible and T is a type it can convert to.
        /// </summary>
        internal static T ConvertTo<T>(this object value)
        {
            try
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch (Exception ex)
            {
                // Two anonymous types can never be converted into each other. In that case the
                // cast or format error is replaced with a message that names the value, so the
                // caller knows to supply equatable keys instead. Any other failure is rethrown
                // unchanged.
                if ((ex is InvalidCastException || ex is FormatException) && typeof(T).IsAnonymous() && value.GetType().IsAnonymous())
                {
                    // Only reached when the conversion failed and both types are anonymous, so
                    // value is not null at this point.
                    throw new InvalidOperationException(EMCommon.AnonymousEqualitySupplyEquatable.InvariantFormat(value));
                }

                // A bare throw keeps the original stack trace.
                throw;
            }
        }
        internal static IEnumerable<T> AsTypedSequence<T>(this System.Collections.IEnumerable keys)
        {
            Argument.NotNull(keys, "keys");

            // A sequence that is already typed is returned as it is, with no per-item conversion
            // cost and no lazy wrapper.
            var scanner = keys as IEnumerable<T>;
            if (scanner != null)
            {
                return scanner;
            }

            // Conversion is lazy. A bad key therefore throws while the sequence is being
            // enumerated, not at this call.
            return CastSequence<T>(keys);
        }

        internal static IEnumerable<T> CastSequence<T>(System.Collections.IEnumerable source)
        {
            foreach (var value in source)
            {
                yield return value.ConvertTo<T>();
            }
        }

        internal static IOperatorNode Optimize(this IOperatorNode node)
        {
            // Defaults to not preserving order, so the optimizer is free to reorder the plan.
            return OptimizeWith(node, false);
        }

        internal static IOperatorNode OptimizeWith(this IOperatorNode node, bool preserveOrder)
        {
            return OrderingOptimizer.Instance.Optimize(node, preserveOrder);
        }

        /// <summary>
        /// Reuses the query node when the sequence already is one, so indexes and tracking carry
        /// through. An Ordering is unwrapped to its underlying query, and anything else is wrapped
        /// as a plain sequence.
        /// </summary>
        internal static QuerySource<T> AsIndexedSequence<T>(this IEnumerable<T> sequence)
        {
            Argument.NotNull(sequence, "sequence");

            var querySource = sequence as QuerySource<T>;
            if (querySource != null)
            {
                return querySource;
            }

            var ordering = sequence as Ordering<T>;
            if (ordering != null)
            {
                return ordering.Query;
            }

            return new SequenceSource<T>(sequence);
        }
        #region INDEXED JOIN

        /// <summary>
        /// Correlates the elements of two sequences based on their equality.
        /// </summary>
        /// <param name="outer">The first sequence to join.</param>
        /// <param name="inner">The sequence to join to outer.</param>
        /// <param name="outerKeySelector">A function to extract the join key from each element of outer.</param>
        /// <param name="innerKeySelector">A function to extract the join key from each element of inner.</param>
        /// <param name="resultSelector">A function to create a result element from two matching elements.</param>
        /// <typeparam name="TOuter">The type of the elements of outer.</typeparam>
        /// <typeparam name="TInner">The type of the elements of inner.</typeparam>
        /// <typeparam name="TKey">The type of the keys returned by the key selector functions.</typeparam>
        /// <typeparam name="TResult">The type of the result elements.</typeparam>
        /// <returns>An IQueryable`1 that contains elements of type TResult obtained by joining inner to outer on matching keys.</returns>
        /// <exception cref="ArgumentNullException">outer or inner or outerKeySelector or innerKeySelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> Join<TOuter, TInner, TKey, TResult>(this IIndexedSource<TOuter> outer,
            IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            // The outer side is indexed and the inner side is plain, so only the outer side's
            // indexes can serve the join. Nulls are not checked here and reach the join
            // constructor as they are.
            var joined = new JoinSequence<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, Order.Unordered);
            // Every operator here returns Snapshot() of its query node rather than the node
            // itself, so results keep the IIndexedSource shape and can be chained.
            return joined.Snapshot();
        }

        /// <summary>
        /// Correlates the elements of two sequences based on their equality.
        /// </summary>
        /// <param name="outer">The first sequence to join.</param>
        /// <param name="inner">The sequence to join to outer.</param>
        /// <param name="outerKeySelector">A function to extract the join key from each element of outer.</param>
        /// <param name="innerKeySelector">A function to extract the join key from each element of inner.</param>
        /// <param name="resultSelector">A function to create a result element from two matching elements.</param>
        /// <typeparam name="TOuter">The type of the elements of outer.</typeparam>
        /// <typeparam name="TInner">The type of the elements of inner.</typeparam>
        /// <typeparam name="TKey">The type of the keys returned by the key selector functions.</typeparam>
        /// <typeparam name="TResult">The type of the result elements.</typeparam>
        /// <returns>An IQueryable`1 that contains elements of type TResult obtained by joining inner to outer on matching keys.</returns>
        /// <exception cref="ArgumentNullException">outer or inner or outerKeySelector or innerKeySelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> Join<TOuter, TInner, TKey, TResult>(this IEnumerable<TOuter> outer,
            IIndexedSource<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector,
            Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            // Mirror of the overload above. Here the inner side is the indexed one.
            var joined = new JoinSequence<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, Order.Unordered);
            return joined.Snapshot();
        }
        /// <summary>
        /// Correlates the elements of two sequences based on their equality.
        /// </summary>
        /// <param name="outer">The first sequence to join.</param>
        /// <param name="inner">The sequence to join to outer.</param>
        /// <param name="outerKeySelector">A function to extract the join key from each element of outer.</param>
        /// <param name="innerKeySelector">A function to extract the join key from each element of inner.</param>
        /// <param name="resultSelector">A function to create a result element from two matching elements.</param>
        /// <typeparam name="TOuter">The type of the elements of outer.</typeparam>
        /// <typeparam name="TInner">The type of the elements of inner.</typeparam>
        /// <typeparam name="TKey">The type of the keys returned by the key selector functions.</typeparam>
        /// <typeparam name="TResult">The type of the result elements.</typeparam>
        /// <returns>An IQueryable`1 that contains elements of type TResult obtained by joining inner to outer on matching keys.</returns>
        /// <exception cref="ArgumentNullException">outer or inner or outerKeySelector or innerKeySelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> Join<TOuter, TInner, TKey, TResult>(
            this IIndexedSource<TOuter> outer, IIndexedSource<TInner> inner,
            Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector,
            Expression<Func<TOuter, TInner, TResult>> resultSelector)
        {
            // When both sides are indexed, the join may use indexes from either side.
            var joined = new JoinSequence<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, Order.Unordered);
            return joined.Snapshot();
        }
        #endregion

        /// <summary>
        /// Filters a sequence of values based on a predicate.
        /// </summary>
        /// <param name="source">An IQueryable`1 to filter.</param>
        /// <param name="predicate">An expression tree that represents a Boolean expression.</param>
        /// <typeparam name="T">Type of parameter in target expression tree.</typeparam>
        /// <returns>An observable collection of those T objects for which a predicate is true.</returns>
        /// <exception cref="ArgumentNullException">source or predicate is null.</exception>
        public static IIndexedSource<T> Where<T>(this IIndexedSource<T> source, Expression<Func<T, bool>> predicate)
        {
           // Defaults preserveOriginalOrder to false, so a later OrderBy can replace the source
           // order.
           return source.Where(predicate, preserveOriginalOrder: false);
        }

        /// <summary>
        /// Filters a sequence of values based on a predicate.
        /// </summary>
        /// <param name="source">An IQueryable`1 to filter.</param>
        /// <param name="predicate">An expression tree that represents a Boolean expression.</param>
        /// <param name="preserveOriginalOrder">Indicates that the original order of collection items should be preserved regardless of ordering specified by additional LINQ methods.</param>
        /// <typeparam name="T">Type of parameter in target expression tree.</typeparam>
        /// <returns>An observable collection of those T objects for which a predicate is true.</returns>
        /// <exception cref="ArgumentNullException">source or predicate is null.</exception>
        public static IIndexedSource<T> Where<T>(this IIndexedSource<T> source, Expression<Func<T, bool>> predicate, bool preserveOriginalOrder)
        {
            // The last argument is passed as null. AsIndexedSequence throws when source is null,
            // before the filter is built.
            var where = new FilterQuery<T>((IEnumerable<T>)source.AsIndexedSequence(), predicate, preserveOriginalOrder, (OrderSpec<T>)null);
            return where.Snapshot();
        }

        /// <summary>
        /// Projects each element of a sequence into a new form.
        /// </summary>
        /// <param name="source">A sequence of values to invoke a transform function on.</param>
        /// <param name="selector">A projection expression to apply to each element.</param>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TResult">The type of the value returned by selector.</typeparam>
        /// <returns>A collection whose elements are the result of invoking the projection function on each element of source.</returns>
        /// <exception cref="ArgumentNullException">source or selector is null.</exception>
        public static IIndexedSource<TResult> Select<TSource, TResult>(this IIndexedSource<TSource> source, Expression<Func<TSource, TResult>> selector)
        {
            // Nulls are not checked here; they reach the projection constructor as they are.
            return new ProjectedSource<TSource, TResult>(source, selector).Snapshot();
        }

        /// <summary>
        /// Projects each element of a sequence to an IEnumerable`1 and combines the resulting sequences into one sequence.
        /// </summary>
        /// <param name="source">A sequence of values to project.</param>
        /// <param name="collectionSelector">A transform function to apply to each element.</param>
        /// <param name="resultSelector">A transform function to apply to each element of the intermediate sequence.</param>
        /// <typeparam name="TSource">The type of the element of source.</typeparam>
        /// <typeparam name="TCollection">The type of the intermediate elements collected by collectionSelector.</typeparam>
        /// <typeparam name="TResult">The type of the elements of the resulting sequence.</typeparam>
        /// <returns>A collection whose elements are the result of invoking the one-to-many transform function on each element of the source sequence and then mapping each of those sequence elements and their corresponding source element to a result element.</returns>
        /// <exception cref="ArgumentNullException">source or collectionSelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> SelectMany<TSource, TCollection, TResult>(this IIndexedSource<TSource> source, Expression<Func<TSource, IEnumerable<TCollection>>> collectionSelector, Expression<Func<TSource, TCollection, TResult>> resultSelector)
        {
            Argument.NotNull(source, "source");
            Argument.NotNull(collectionSelector, "collectionSelector");
            Argument.NotNull(resultSelector, "resultSelector");

            // If collectionSelector uses its parameter, the inner collection differs per element,
            // so a full SelectMany node is needed. Otherwise the collection is the same for every
            // element and the join reduces to a cartesian product.
            if (Lambda.IsDependentOnParameters(collectionSelector))
            {
                return new SelectManyQuery<TSource, TCollection, TResult>(source, collectionSelector, resultSelector).Snapshot();
            }

            // Evaluated once, here. The inner collection is fixed at this call, and later changes
            // to what the expression refers to are not seen.
            var collection = ExpressionExtensions.Eval<IEnumerable<TCollection>>(collectionSelector.Body);
            if (collection == null)
            {
                // A constant null collection is rejected now, rather than failing later during
                // enumeration.
                throw new InvalidOperationException(EMOptimization.BadRangeSource);
            }

            // The fixed collection is wrapped as a plain sequence, so no changes to it are
            // tracked.
            var sequence = new SequenceSource<TCollection>(collection);
            return new CartesianProductSequence<TSource, TCollection, TResult>(source, sequence, resultSelector).Snapshot();
        }

        /// <summary>
        /// Projects each element of a sequence to an IEnumerable`1 and combines the resulting sequences into one sequence.
        /// </summary>
        /// <param name="source">A sequence of values to project.</param>
        /// <param name="selector">A transform function to apply to each element.</param>
        /// <typeparam name="TSource">The type of the element of source.</typeparam>
        /// <typeparam name="TResult">The type of the elements of the resulting sequence.</typeparam>
        /// <returns>A collection whose elements are the result of invoking the one-to-many transform function on each element of the source sequence.</returns>
        /// <exception cref="ArgumentNullException">source or selector is null.</exception>
        public static IIndexedSource<TResult> SelectMany<TSource, TResult>(this IIndexedSource<TSource> source, Expression<Func<TSource, IEnumerable<TResult>>> selector)
        {
            // Routes through the three-argument form with a result selector of (x, y) => y.
            // Example: source {a, b} where each maps to {1, 2} gives {1, 2, 1, 2}.
            return SelectMany<TSource, TResult, TResult>(source, selector, (x, y) => y);
        }

        #region INDEXED EXTENSIONS

        #region GROUPJOIN
        /// <summary>
        /// Correlates the elements of two sequences based on equality of keys and groups the results. The default equality comparer is used to compare keys.
        /// </summary>
        /// <param name="outer">The first sequence to join.</param>
        /// <param name="inner">The sequence to join to the first sequence.</param>
        /// <param name="outerKeySelector">A function to extract the join key from each element of the first sequence.</param>
        /// <param name="innerKeySelector">A function to extract the join key from each element of the first sequence.</param>
        /// <param name="resultSelector">A function to create a result element from an element from the first sequence and a collection of matching elements from the second sequence.</param>
        /// <typeparam name="TOuter">The type of the elements of the first sequence.</typeparam>
        /// <typeparam name="TInner">The type of the elements of the second sequence.</typeparam>
        /// <typeparam name="TKey">The type of the keys returned by the key selector functions.</typeparam>
        /// <typeparam name="TResult">The type of the result elements.</typeparam>
        /// <returns>An IQueryable`1 that has elements of type TResult that are obtained by performing a grouped join on two sequences.</returns>
        /// <exception cref="ArgumentNullException">outer or inner or outerKeySelector or innerKeySelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> GroupJoin<TOuter, TInner, TKey, TResult>(this IIndexedSource<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector)
        {
            Argument.NotNull(outer, "outer");
            Argument.NotNull(inner, "inner");
            Argument.NotNull(outerKeySelector, "outerKeySelector");
            Argument.NotNull(innerKeySelector, "innerKeySelector");
            Argument.NotNull(resultSelector, "resultSelector");
            // Unlike Join, every argument is checked here before the operation is built.
            return new JoinOperation<TOuter, TInner, TKey, TResult>(outer, inner, outerKeySelector, innerKeySelector, resultSelector, Order.Unordered).Snapshot();
        }
        #endregion //GROUPJOIN

        #region ORDERBY
        /// <summary>
        /// Sorts the elements of a sequence in ascending order according to a key.
        /// </summary>
        /// <param name="source">A sequence of values to order.</param>
        /// <param name="keySelector">A function to extract a key from an element.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <returns>An indexed collection whose elements are sorted in ascending order according to a key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector is null.</exception>
        public static Ordering<T> OrderBy<T, TKey>(this IIndexedSource<T> source, Expression<Func<T, TKey>> keySelector)
        {
            // Passes true for ascending. A source that is already an Ordering is unwrapped to its
            // query first.
            return Ordering<T>.Create(source.AsIndexedSequence(), keySelector, true);
        }

        /// <summary>
        /// Sorts the elements of a sequence in descending order according to a key.
        /// </summary>
        /// <param name="source">A sequence of values to order.</param>
        /// <param name="keySelector">A function to extract a key from an element.</param>
        /// <typeparam name="T">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <returns>An indexed collection whose elements are sorted in descending order according to a key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector is null.</exception> 
        public static Ordering<T> OrderByDescending<T, TKey>(this IIndexedSource<T> source, Expression<Func<T, TKey>> keySelector)
        {
            // Passes false for descending.
            return Ordering<T>.Create(source.AsIndexedSequence(), keySelector, false);
        }
        #endregion //ORDERBY

        #region GROUPBY

        /// <summary>
        /// Groups the elements of a sequence according to a specified key selector function and creates a result value from each group and its key.
        /// </summary>
        /// <param name="source">A sequence whose elements to group.</param>
        /// <param name="keySelector">A function to extract the key for each element.</param>
        /// <param name="elementSelector">A function to map each source element to an element in an IGrouping`2.</param>
        /// <param name="resultSelector">A collection to map each group key and its collection to a result value.</param>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <typeparam name="TElement">The type of the elements in the IGrouping`2.</typeparam>
        /// <typeparam name="TResult">The type of the result value returned by resultSelector.</typeparam>
        /// <returns>A collection of elements of type TResult where each element represents a projection over a group and its key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector or elementSelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> GroupBy<TSource, TKey, TElement, TResult>(this IIndexedSource<TSource> source, Expression<Func<TSource, TKey>> keySelector, Expression<Func<TSource, TElement>> elementSelector, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector)
        {
            Argument.NotNull(source, "source");
            // keySelector and elementSelector are not checked here; they go straight to
            // Lambda.ToFunc.
            Argument.NotNull(resultSelector, "resultSelector");

            QuerySource<IGrouping<TKey, TElement>> grouping = GroupingIndexedSource<TSource, TKey, TElement>.Create(source.AsIndexedSequence(), Lambda.ToFunc(keySelector), Lambda.ToFunc(elementSelector));
            // The groups are materialized as an indexed source before projecting, so the
            // projection follows group changes.
            var results = grouping.Snapshot();

            // resultSelector takes (key, elements) but the projection takes a single IGrouping.
            // Its body is rewritten over one parameter g.
            var groupParameter = Expression.Parameter(typeof(IGrouping<TKey, TElement>), "g");
            var keyAccess = Expression.Property(groupParameter, "Key");
            // The two lambda parameters in the body are replaced: the first becomes
            // g.Key and the second becomes g itself, since IGrouping is also the IEnumerable of its
            // elements. Example: (k, items) => items.Count() + k becomes g => g.Count() + g.Key.
            var selector = new Function<IGrouping<TKey, TElement>, TResult>(
                ExpressionExtensions.Replace(resultSelector.Body,
                    p => p == resultSelector.Parameters[0] || p == resultSelector.Parameters[1],
                    p => p == resultSelector.Parameters[0] ? keyAccess : groupParameter),
                groupParameter);

            return new ProjectedSource<IGrouping<TKey, TElement>, TResult>(results, selector).Snapshot();
        }

        /// <summary>
        /// Groups the elements of a sequence according to a specified key selector function and projects the elements for each group by using a specified function.
        /// </summary>
        /// <param name="source">A sequence whose elements to group.</param>
        /// <param name="keySelector">A function to extract the key for each element.</param>
        /// <param name="elementSelector">A function to map each source element to an element in an IGrouping`2.</param>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <typeparam name="TElement">The type of the elements in the IGrouping`2.</typeparam>
        /// <returns>A collection of elements of type IGrouping`2 where each element represents a projection over a group and its key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector or elementSelector is null.</exception>
        public static IIndexedSource<IGrouping<TKey, TElement>> GroupBy<TSource, TKey, TElement>(this IIndexedSource<TSource> source, Expression<Func<TSource, TKey>> keySelector, Expression<Func<TSource, TElement>> elementSelector)
        {
            Argument.NotNull(source, "source");
            // Only source is checked; a null selector fails inside Lambda.ToFunc.
            QuerySource<IGrouping<TKey, TElement>> grouping = GroupingIndexedSource<TSource, TKey, TElement>.Create(source.AsIndexedSequence(), Lambda.ToFunc(keySelector), Lambda.ToFunc(elementSelector));
            return grouping.Snapshot();
        }

        /// <summary>
        /// Groups the elements of a sequence according to a specified key selector function and creates a result value from each group and its key.
        /// </summary>
        /// <param name="source">A sequence whose elements to group.</param>
        /// <param name="keySelector">A function to extract the key for each element.</param>
        /// <param name="resultSelector">A collection to map each group key and its collection to a result value.</param>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <typeparam name="TResult">The type of the result value returned by resultSelector.</typeparam>
        /// <returns>A collection of elements of type TResult where each element represents a projection over a group and its key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector or resultSelector is null.</exception>
        public static IIndexedSource<TResult> GroupBy<TSource, TKey, TResult>(this IIndexedSource<TSource> source, Expression<Func<TSource, TKey>> keySelector, Expression<Func<TKey, IEnumerable<TSource>, TResult>> resultSelector)
        {
            // Uses the identity element selector, so each group holds the source elements
            // themselves.
            return GroupBy<TSource, TKey, TSource, TResult>(source, keySelector, IdentitySelector<TSource>.Instance.Expression, resultSelector);
        }

        /// <summary>
        /// Groups the elements of a sequence according to a key selector function.
        /// </summary>
        /// <param name="source">A sequence whose elements to group.</param>
        /// <param name="keySelector">A function to extract the key for each element.</param>
        /// <typeparam name="TSource">The type of the elements of source.</typeparam>
        /// <typeparam name="TKey">The type of the key returned by keySelector.</typeparam>
        /// <returns>A collection of elements of type IGrouping`2 where each element represents a projection over a group and its key.</returns>
        /// <exception cref="ArgumentNullException">source or keySelector is null.</exception>
        public static IIndexedSource<IGrouping<TKey, TSource>> GroupBy<TSource, TKey>(this IIndexedSource<TSource> source, Expression<Func<TSource, TKey>> keySelector)
        {
            // Identity element selector; the groups hold the source elements unchanged.
            return GroupBy<TSource, TKey, TSource>(source, keySelector, IdentitySelector<TSource>.Instance.Expression);
        }
        #endregion //GROUPBY

        #endregion //INDEXED EXTENSIONS
    }
}
