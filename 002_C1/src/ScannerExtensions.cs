/*
 * Extension helpers that run joins and group joins over index scanners and build combined
 * scanners. Each join overload packs its result selector, join operator and order into a JoinSpec,
 * then casts the outer scanner to IJoinableIndex and passes the inner scanner or plain sequence to
 * that index's Join or GroupJoin, where the key matching itself happens. Overloads differ only in
 * how the selector arrives (Func, BinaryFunction or a ready JoinSpec) and whether an explicit
 * operator is given. MergeScanners and WrapDeferred do not join; they wrap scanners together with
 * a Subindex and IndexQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

internal static class ScannerExtensions
{
    /// <summary>
    /// Resolves the scanner's Definition into a Function that yields the indexed value of an
    /// element; a null scanner throws through Argument.NotNull.
    /// </summary>
    internal static Function<T, TValue> ToDefinitionFunction<T, TValue>(this IIndexScanner<T, TValue> scanner)
    {
        Argument.NotNull(scanner, "scanner");
        return scanner.Definition.Resolve<TValue>();
    }
    /// <summary>
    /// Joins need a scanner that is also an IJoinableIndex; any other scanner, and null as well
    /// since the is-check fails on it, raises NotSupportedException, so every join path below fails
    /// the same way on an unsupported index.
    /// </summary>
    private static IJoinableIndex<T, TValue> CastIndex<T, TValue>(IIndexScanner<T, TValue> scanner)
    {
        var index = scanner as IJoinableIndex<T, TValue>;
        if (!(scanner is IJoinableIndex<T, TValue>))
        {
            throw new NotSupportedException(EMIndexing.BadIndex);
        }

        return index;
    }

    internal static IOrderedSequence<TRes> JoinScanners<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, JoinSpec<T, TOR, TRes> resultSelector)
    {
        return CastIndex(outer).Join(inner, resultSelector);
    }

    /// <summary>
    /// Converts the delegate with Lambda.ToFunc and joins on equal keys; for example, with
    /// Order.Unordered this reaches JoinScanners carrying a JoinSpec of (selector,
    /// JoinOperator.Equal, Order.Unordered).
    /// </summary>
    public static IOrderedSequence<TRes> JoinScannersBySelector<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, Func<T, TOR, TRes> resultSelector, Order order)
    {
        return JoinScannersEqual<T, TOR, TValue, TRes>(outer, inner, Lambda.ToFunc(resultSelector), order);
    }

    internal static IOrderedSequence<TRes> JoinScannersEqual<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, BinaryFunction<T, TOR, TRes> resultSelector, Order order)
    {
        return JoinScannersWithOperator(outer, inner, resultSelector, JoinOperator.Equal, order);
    }

    /// <summary>
    /// Null outer or selector is rejected before the JoinSpec is built; inner is passed on to the
    /// index as given.
    /// </summary>
    internal static IOrderedSequence<TRes> JoinScannersWithOperator<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, BinaryFunction<T, TOR, TRes> resultSelector, JoinOperator joinOperator, Order order)
    {
        Argument.NotNull(outer, "outer");
        Argument.NotNull(resultSelector, "resultSelector");
        return JoinScanners(outer, inner, new JoinSpec<T, TOR, TRes>(resultSelector, joinOperator, order));
    }

    /// <summary>
    /// The inner side is a plain sequence, not an index, so innerKeySelector supplies each inner
    /// element's TValue for matching against the outer index.
    /// </summary>
    internal static IOrderedSequence<TRes> JoinEnumerableWithOperator<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> innerKeySelector, BinaryFunction<T, TOR, TRes> resultSelector, JoinOperator joinOperator, Order order)
    {
        Argument.NotNull(outer, "outer");
        Argument.NotNull(innerKeySelector, "innerKeySelector");
        return JoinEnumerable(outer, inner, innerKeySelector, new JoinSpec<T, TOR, TRes>(resultSelector, joinOperator, order));
    }

    internal static IOrderedSequence<TRes> JoinEnumerable<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> innerKeySelector, JoinSpec<T, TOR, TRes> resultSelector)
    {
        Argument.NotNull(outer, "outer");
        Argument.NotNull(innerKeySelector, "innerKeySelector");
        return CastIndex(outer).Join(inner, innerKeySelector, resultSelector);
    }

    /// <summary>
    /// Pairs each outer element with the sequence of inner elements matching its key; this JoinSpec
    /// is built without a join operator.
    /// </summary>
    internal static IOrderedSequence<TRes> GroupJoinScannersBySelector<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, BinaryFunction<T, IEnumerable<TOR>, TRes> resultSelector, Order order)
    {
        return GroupJoinScannersWithMap(outer, inner, new JoinSpec<T, IEnumerable<TOR>, TRes>(resultSelector, order));
    }

    internal static IOrderedSequence<TRes> GroupJoinScannersWithMap<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IIndexScanner<TOR, TValue> inner, JoinSpec<T, IEnumerable<TOR>, TRes> resultSelector)
    {
        return CastIndex(outer).GroupJoin(inner, resultSelector);
    }

    /// <summary>
    /// Grouping runs the other way here: the selector receives the matching outer elements as a
    /// sequence together with one inner element.
    /// </summary>
    internal static IOrderedSequence<TRes> GroupJoinEnumerableByInnerGroup<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> keySelector, BinaryFunction<IEnumerable<T>, TOR, TRes> resultSelector, Order order)
    {
        return GroupJoinEnumerableWithMap(outer, inner, keySelector, new JoinSpec<IEnumerable<T>, TOR, TRes>(resultSelector, order));
    }

    internal static IOrderedSequence<TRes> GroupJoinEnumerableWithMap<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> keySelector, JoinSpec<IEnumerable<T>, TOR, TRes> resultSelector)
    {
        Argument.NotNull(outer, "scanner");
        Argument.NotNull(keySelector, "keySelector");
        return CastIndex(outer).GroupJoin(inner, keySelector, resultSelector);
    }

    internal static IOrderedSequence<TRes> GroupJoinEnumerableBySelector<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> keySelector, BinaryFunction<T, IEnumerable<TOR>, TRes> resultSelector, Order order)
    {
        return GroupJoinEnumerableWithMapping(outer, inner, keySelector, new JoinSpec<T, IEnumerable<TOR>, TRes>(resultSelector, order));
    }

    internal static IOrderedSequence<TRes> GroupJoinEnumerableWithMapping<T, TOR, TValue, TRes>(this IIndexScanner<T, TValue> outer, IEnumerable<TOR> inner, Function<TOR, TValue> keySelector, JoinSpec<T, IEnumerable<TOR>, TRes> resultSelector)
    {
        return CastIndex(outer).GroupJoin(inner, keySelector, resultSelector);
    }

    /// <summary>
    /// Combines several scanners into one MergedScanner tied to the given Subindex and IndexQuery.
    /// </summary>
    internal static IIndexScanner<T, TValue> MergeScanners<T, TValue>(this IEnumerable<IIndexScanner<T, TValue>> scanners, Subindex<T> map, IndexQuery<T> query)
    {
        return new MergedScanner<T, TValue>(scanners, map, query);
    }

    /// <summary>
    /// Takes a factory instead of a scanner, leaving it to DeferredScanner to decide when the real
    /// scanner is built.
    /// </summary>
    internal static IIndexScanner<T, TValue> WrapDeferred<T, TValue>(this Func<IIndexScanner<T, TValue>> scanner, Subindex<T> map, IndexQuery<T> query)
    {
        return new DeferredScanner<T, TValue>(scanner, map, query);
    }
}
