/*
 * Runs a grouped join, pairing each outer item with its matching inner items, and caches the
 * result until either side's index goes stale or the current culture changes. EnsureResult guards
 * every read of the result and of Order, because ComputeResult also sets OrderBy. ComputeResult
 * picks its strategy from which sides expose an index scanner and whether a stable order was
 * requested, and it records any order the chosen join reports. Clone and WithOrder return this
 * instance when nothing would change; otherwise they build a new join with the same selectors.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;

internal sealed class JoinOperation<TOuter, TInner, TKey, TResult> : JoinBase<TOuter, TInner, TKey, TResult>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="JoinOperation{TOuter, TInner, TKey, TResult}"/> class.
    /// </summary>
    /// <param name="outer">The outer.</param>
    /// <param name="inner">The inner.</param>
    /// <param name="outerKeySelector">The outer key selector.</param>
    /// <param name="innerKeySelector">The inner key selector.</param>
    /// <param name="resultSelector">The result selector.</param>
    /// <param name="stableOrder">The order of the result.</param>
    public JoinOperation(IEnumerable<TOuter> outer, IEnumerable<TInner> inner, Expression<Func<TOuter, TKey>> outerKeySelector, Expression<Func<TInner, TKey>> innerKeySelector, Expression<Func<TOuter, IEnumerable<TInner>, TResult>> resultSelector, Order stableOrder)
      : this(IndexedQueryExtensions.AsIndexedSequence<TOuter>(Argument.ArgNotNull(outer, "outer")),
             IndexedQueryExtensions.AsIndexedSequence<TInner>(Argument.ArgNotNull(inner, "inner")),
             Lambda.ToFunc<TOuter, TKey>(Argument.ArgNotNull(outerKeySelector, "outerKeySelector")),
             Lambda.ToFunc<TInner, TKey>(Argument.ArgNotNull(innerKeySelector, "innerKeySelector")),
             Lambda.ToFunc<TOuter, IEnumerable<TInner>, TResult>(Argument.ArgNotNull(resultSelector, "resultSelector")),
             stableOrder)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="JoinOperation{TOuter, TInner, TKey, TResult}"/> class.
    /// </summary>
    /// <param name="outer">The outer.</param>
    /// <param name="inner">The inner.</param>
    /// <param name="outerKeySelector">The outer key selector.</param>
    /// <param name="innerKeySelector">The inner key selector.</param>
    /// <param name="resultSelector">The result selector.</param>
    /// <param name="stableOrder">The order of the result.</param>
    public JoinOperation(QuerySource<TOuter> outer, QuerySource<TInner> inner, Function<TOuter, TKey> outerKeySelector, Function<TInner, TKey> innerKeySelector, BinaryFunction<TOuter, IEnumerable<TInner>, TResult> resultSelector, Order stableOrder)
      : base(OperatorType.Join,
             new JoinSide<TOuter>(Argument.ArgNotNull(outer, "outer"), Argument.ArgNotNull(outerKeySelector, "outerKeySelector")),
             new JoinSide<TInner>(Argument.ArgNotNull(inner, "inner"), Argument.ArgNotNull(innerKeySelector, "innerKeySelector")),
             stableOrder)
    {
        Argument.NotNull(resultSelector, "resultSelector");
        ResultSelector = resultSelector;
    }

    /// <summary>
    /// Takes already built join sides with no null checks, so WithOrder can reuse the current sides
    /// and change only the order.
    /// </summary>
    internal JoinOperation(JoinSide<TOuter> outer, JoinSide<TInner> inner, BinaryFunction<TOuter, IEnumerable<TInner>, TResult> resultSelector, Order stableOrder)
      : base(OperatorType.Join, outer, inner, stableOrder)
    {
        ResultSelector = resultSelector;
    }

    public BinaryFunction<TOuter, IEnumerable<TInner>, TResult> ResultSelector { get; private set; }

    /// <inheritdoc/>
    public override LambdaExpression ResultLambda()
    {
        return ResultSelector.Expression;
    }

    /// <summary>
    /// The swapped selector takes the inner group first; it is built once and serves the case where
    /// only the inner side has an index scanner and drives the join.
    /// </summary>
    private BinaryFunction<IEnumerable<TInner>, TOuter, TResult> FlippedResultSelector
    {
        get
        {
            if (flippedResultSelector == null)
                flippedResultSelector = ResultSelector.Swap();
            return flippedResultSelector;
        }
    }

    private BinaryFunction<IEnumerable<TInner>, TOuter, TResult> flippedResultSelector;

    private Function<TResult, TOuter> outerInverse;
    private bool outerInverseComputed;

    /// <summary>
    /// A separate flag, not a null test, marks completion, so a null inverse from InvertFirst is
    /// also cached and not recomputed.
    /// </summary>
    internal override Function<TResult, TOuter> OuterInverse
    {
        get
        {
            if (!outerInverseComputed)
            {
                outerInverse = ResultSelector.InvertFirst();
                outerInverseComputed = true;
            }
            return outerInverse;
        }
    }

    private IEnumerable<TResult> result;
    private IEnumerable<TResult> normalStableSort;
    private CultureInfo culture;
    /// <summary>
    /// Set only inside ComputeResult and null when the chosen join reports no order, so it is read
    /// through the Order getter.
    /// </summary>
    private OrderSpec<TResult> OrderBy;

    /// <inheritdoc/>
    public override OrderSpec<TResult> Order
    {
        get
        {
            EnsureResult();
            return OrderBy;
        }
    }

    /// <inheritdoc/>
    public override IEnumerator<TResult> GetEnumerator()
    {
        EnsureResult();
        return result.GetEnumerator();
    }

    private void EnsureResult()
    {
        // Culture is part of the check because the merge-join comparer is created from
        // CultureInfo.CurrentCulture; a culture switch would otherwise keep results sorted under
        // the old culture.
        if (result == null || outerSide.IsIndexStale || innerSide.IsIndexStale || culture != CultureInfo.CurrentCulture)
        {
            result = ComputeResult();
            // Both sides are marked current only after the new result exists, so a failing
            // ComputeResult leaves them stale and the next call retries.
            outerSide.MarkIndexCurrent();
            innerSide.MarkIndexCurrent();
            culture = CultureInfo.CurrentCulture;
        }
    }

    private IEnumerable<TResult> ComputeResult()
    {
        // Cleared first so that an order from a previous computation never survives into an
        // unordered result.
        OrderBy = null;
        var outer = outerSide.CreateSideState();
        var inner = innerSide.CreateSideState();
        IEnumerable<TResult> joined;

        // Three cases follow: neither side indexed, only the inner side indexed, or the outer side
        // indexed with or without an inner index.
        if (outer.indexScanner == null)
        {
            if (inner.indexScanner == null)
            {
                // With no order requested, the plain LINQ GroupJoin is used and OrderBy stays
                // null.
                if (Direction == C1.LiveLinq.Order.None)
                    return System.Linq.Enumerable.GroupJoin(outer.items, inner.items, outer.keySelector.AsDelegate(), inner.keySelector.AsDelegate(), ResultSelector.AsDelegate());

                OrderBy = OrderSpec<TResult>.CreateJoinOrder<IEnumerable<TInner>, TOuter, TResult, TKey>(Direction, outerSide.KeySelector, null, ResultSelector);
                // The merge-join sequence is created once per instance and returned again by later
                // recomputations.
                if (normalStableSort == null)
                {
                    IComparer<TKey> outerComparer = ComparerExtensions.CreateKeyComparer<TOuter, TKey>(outerSide.KeySelector.Expression, true, CultureInfo.CurrentCulture);
                    // Direction becomes a flag here: Ascending passes true, and Descending passes
                    // false.
                    normalStableSort = C1.LiveLinq.Algorithms.RBGroupMergeJoin<TOuter, TInner, TKey, TResult>(outerSide.Source, innerSide.Source, outerSide.KeySelector.AsDelegate(), innerSide.KeySelector.AsDelegate(), outerComparer, Direction == C1.LiveLinq.Order.Ascending, ResultSelector.AsDelegate());
                }
                return normalStableSort;
            }

            // The inner scanner leads, so the flipped selector is needed to put the inner group
            // first; this spec takes no join operator.
            var flippedSpec = new JoinSpec<IEnumerable<TInner>, TOuter, TResult>(FlippedResultSelector, Direction);
            joined = ScannerExtensions.GroupJoinEnumerableWithMap<TInner, TOuter, TKey, TResult>(inner.indexScanner, outer.items, outer.keySelector, flippedSpec);
        }
        else
        {
            // The outer scanner leads, matching keys by equality, whether the inner side is a
            // scanner or a plain enumerable.
            var spec = new JoinSpec<TOuter, IEnumerable<TInner>, TResult>(ResultSelector, JoinOperator.Equal, Direction);
            if (inner.indexScanner == null)
                joined = ScannerExtensions.GroupJoinEnumerableWithMapping<TOuter, TInner, TKey, TResult>(outer.indexScanner, inner.items, inner.keySelector, spec);
            else
                joined = ScannerExtensions.GroupJoinScannersWithMap<TOuter, TInner, TKey, TResult>(outer.indexScanner, inner.indexScanner, spec);
        }

        // Only a join that returns an ordered sequence supplies OrderBy; any other result leaves
        // it null.
        var ordered = joined as IOrderedSequence<TResult>;
        if (ordered != null)
            OrderBy = ordered.Order;

        return joined;
    }

    /// <inheritdoc/>
    public override IBinaryNode Clone(IOperatorNode outer, IOperatorNode inner)
    {
        // Reference equality on both sources returns this instance; otherwise the new nodes are
        // cast with as and passed to the public constructor.
        if (Outer.Source == outer && Inner.Source == inner)
            return this;
        return new JoinOperation<TOuter, TInner, TKey, TResult>(
            outer as QuerySource<TOuter>, inner as QuerySource<TInner>, Outer.KeySelector, Inner.KeySelector, ResultSelector, Direction);
    }

    /// <inheritdoc/>
    public override IOrderNode WithOrder(Order Stable)
    {
        // A request for the current direction returns this instance, which keeps its cached
        // result.
        if (Stable == Direction)
            return this;
        return new JoinOperation<TOuter, TInner, TKey, TResult>(outerSide, innerSide, ResultSelector, Stable);
    }
}
