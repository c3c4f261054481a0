/*
 * Aggregations that fold every value into a running total. These are averages, which keep a sum
 * and a count, plain and conditional counts, and reductions started from a default seed. Averages
 * accept every removal without a rebuild. The nullable average keeps its total null until a
 * non-null value arrives. The nullable reductions replace a null default seed with the struct's
 * default, so the add operator starts from a value.
 */
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

#pragma warning disable C1015 // All known public members and types of this library component must have a triple-slash documentation comment.
#pragma warning disable C1017 // The namespace of this type or member is different from its associated source file.

/// <summary>
/// Accumulator for averages: the running total and the number of values folded into it.
/// </summary>
internal struct SumAndCount<T>
{
    public T Sum;
    public int Count;

    public override string ToString()
    {
        return "{ Sum = " + Sum + ", Count = " + Count + " }";
    }
}

/// <summary>
/// Passes null operators to the base and overrides every hook that would use them. It works instead
/// with its own add, subtract and result operators on the SumAndCount accumulator.
/// </summary>
internal class AverageView<TView, TValue, TResult> : AccumulatingView<TView, TValue, SumAndCount<TValue>, TResult>
{
    protected readonly BinaryFunction<TValue, TValue, TValue> AddOperator2;
    protected readonly BinaryFunction<TValue, TValue, TValue> SubtractOperator;
    protected readonly BinaryFunction<TValue, int, TResult> ResultOperator;

    internal AverageView(
        ViewArgument<TView> source,
        BinaryFunction<TValue, TValue, TValue> add,
        BinaryFunction<TValue, TValue, TValue> subtract,
        BinaryFunction<TValue, int, TResult> result,
        Function<TView, TValue> valueSelector)
        : base(source, null, null, null, valueSelector, null)
    {
        AddOperator2 = add;
        SubtractOperator = subtract;
        ResultOperator = result;
    }
    protected override UnaryView<TView, TResult> Clone(ViewArgument<TView> source)
    {
        return new AverageView<TView, TValue, TResult>(source, AddOperator2, SubtractOperator, ResultOperator, ValueSelector);
    }
    /// <summary>
    /// The first value after a rebuild, or after the last removal, replaces whatever Sum holds and
    /// restarts Count at 1. Example: values 2 then 4 give { Sum = 2, Count = 1 } and then { Sum =
    /// add(2, 4), Count = 2 }, and the result operator receives that sum and 2.
    /// </summary>
    protected override SumAndCount<TValue> AddValue(SumAndCount<TValue> sum, TValue value, ref bool justRebuilt)
    {
        SumAndCount<TValue> ret = new SumAndCount<TValue>()
        {
            Sum = value == null ? sum.Sum : justRebuilt ? value : AddOperator2.Invoke(sum.Sum, value),
            Count = justRebuilt ? 1 : sum.Count + 1
        };
        if (value != null)
            justRebuilt = false;
        return ret;
    }
    protected override SumAndCount<TValue> RemoveValue(SumAndCount<TValue> sum, TValue value)
    {
        return new SumAndCount<TValue>()
        {
            Sum = value == null ? sum.Sum : SubtractOperator.Invoke(sum.Sum, value),
            Count = sum.Count - 1
        };
    }
    /// <summary>
    /// Any value can be subtracted back out, so removals never force a rebuild.
    /// </summary>
    protected override bool CanRemoveValue(SumAndCount<TValue> sum, TValue value)
    {
        return true;
    }
    protected override TResult ComputeResult(SumAndCount<TValue> sum)
    {
        return ResultOperator.Invoke(sum.Sum, sum.Count);
    }
    /// <summary>
    /// An empty source has no average, so GetValue throws or returns default.
    /// </summary>
    protected override bool EmptyIsValid { get { return false; } }
}

/// <summary>
/// Null selected values are left out of both the sum and the count. An empty or all-null source
/// gives a null result instead of an error.
/// </summary>
internal class NullableAverageView<TView, TValue, TResult> : AverageView<TView, TValue?, TResult?>
    where TValue : struct
    where TResult : struct
{
    internal NullableAverageView(
        ViewArgument<TView> source,
        BinaryFunction<TValue?, TValue?, TValue?> add,
        BinaryFunction<TValue?, TValue?, TValue?> subtract,
        BinaryFunction<TValue?, int, TResult?> result,
        Function<TView, TValue?> valueSelector)
        : base(source, add, subtract, result, valueSelector)
    {
    }
    protected override UnaryView<TView, TResult?> Clone(ViewArgument<TView> source)
    {
        return new NullableAverageView<TView, TValue, TResult>(source, AddOperator2, SubtractOperator, ResultOperator, ValueSelector);
    }
    protected override void FinalizeAccumulator(ref SumAndCount<TValue?> sum, bool justRebuilt)
    {
        if (justRebuilt)
            sum.Sum = null;
    }
    protected override void ResetAccumulator(ref SumAndCount<TValue?> sum)
    {
        sum.Sum = null;
        sum.Count = 0;
    }
    /// <summary>
    /// Only non-null values count. The first one is added to the default of TValue: for int, a null
    /// sum and 4 give add(0, 4), and Count goes from 0 to 1.
    /// </summary>
    protected override SumAndCount<TValue?> AddValue(SumAndCount<TValue?> sum, TValue? value, ref bool justRebuilt)
    {
        if (value.HasValue)
            justRebuilt = false;
        return new SumAndCount<TValue?>()
        {
            Sum = !value.HasValue ? sum.Sum : AddOperator2.Invoke(sum.Sum.GetValueOrDefault(), value),
            Count = value.HasValue ? sum.Count + 1 : sum.Count
        };
    }
    protected override SumAndCount<TValue?> RemoveValue(SumAndCount<TValue?> sum, TValue? value)
    {
        // When the last non-null value is removed, the sum becomes null, so ComputeResult returns
        // null rather than a leftover total.
        int count = value.HasValue ? sum.Count - 1 : sum.Count;
        return new SumAndCount<TValue?>()
        {
            Sum = count != 0 ? (!value.HasValue ? sum.Sum : SubtractOperator.Invoke(sum.Sum, value)) : null,
            Count = count
        };
    }
    protected override TResult? ComputeResult(SumAndCount<TValue?> sum)
    {
        if (sum.Sum.HasValue)
            return ResultOperator.Invoke(sum.Sum, sum.Count);
        return null;
    }
    protected override bool EmptyIsValid { get { return true; } }
}

/// <summary>
/// Counts rows starting from seed 0. Every row contributes 1, including null rows because
/// IncludeNulls is on; add increments and subtract decrements. Three rows give 0 + 1 + 1 + 1 = 3,
/// and removing one gives 2.
/// </summary>
internal class CountView<TView> : SeededView<TView, int, int, int>
{
    internal override bool IncludeNulls { get { return true; } }
    internal CountView(ViewArgument<TView> source) : base(source, 0, add, subtract, SelectorFactory<int, int>.AlwaysTrue, one, IdentitySelector<int>.Instance) { }
    protected override UnaryView<TView, int> Clone(ViewArgument<TView> source)
    {
        return new CountView<TView>(source);
    }
    private static readonly BinaryFunction<int, int, int> add = new BinaryFunction<int, int, int>((a, x) => a + 1);
    private static readonly BinaryFunction<int, int, int> subtract = new BinaryFunction<int, int, int>((a, x) => a - 1);
    private static readonly Function<TView, int> one = new Function<TView, int>(x => 1);
}

/// <summary>
/// Counts only the rows that satisfy the predicate, and records only those rows in Contributions.
/// </summary>
internal class ConditionalCountView<TView> : CountView<TView>
{
    private readonly Function<TView, bool> _predicate;

    internal ConditionalCountView(ViewArgument<TView> source, Function<TView, bool> predicate) : base(source)
    {
        this._predicate = predicate;
    }
    protected override UnaryView<TView, int> Clone(ViewArgument<TView> source)
    {
        return new ConditionalCountView<TView>(source, _predicate);
    }

    protected override void AccumulateItem(ref int sum, TView value, ref bool justRebuilt)
    {
        if (_predicate.Invoke(value))
            base.AccumulateItem(ref sum, value, ref justRebuilt);
    }
    protected override int AddItem(int sum, TView value, ref bool justRebuilt)
    {
        if (!_predicate.Invoke(value))
            return sum;
        return base.AddItem(sum, value, ref justRebuilt);
    }
    protected override void AddEntry(Row<TView> row)
    {
        if (_predicate.Invoke(row.Item))
            base.AddEntry(row);
    }
    /// <summary>
    /// A row that never matched was not recorded, so removing it does nothing instead of raising an
    /// error. On an edit, a row that now matches is counted, and a row that no longer matches is
    /// removed and not added back.
    /// </summary>
    protected override bool TryRemoveEntry(Row<TView> row, out int value)
    {
        if (!Contributions.ContainsKey(row))
        {
            value = 0;
            return false;
        }

        return base.TryRemoveEntry(row, out value);
    }
}

/// <summary>
/// Reduces the rows themselves, starting from default(TView).
/// </summary>
internal class DefaultSeedView<TView> : SeededView<TView, TView, TView, TView>
{
    internal DefaultSeedView(ViewArgument<TView> source, BinaryFunction<TView, TView, TView> add, BinaryFunction<TView, TView, TView> subtract)
        : base(source, default(TView), add, subtract, SelectorFactory<TView, TView>.AlwaysTrue, IdentitySelector<TView>.Instance, IdentitySelector<TView>.Instance) { }
    protected override UnaryView<TView, TView> Clone(ViewArgument<TView> source)
    {
        return new DefaultSeedView<TView>(source, AddOperator, RemoveOperator);
    }
}

/// <summary>
/// Reduces selected values, starting from default(TValue).
/// </summary>
internal class ReduceView<TView, TValue> : SeededView<TView, TValue, TValue, TValue>
{
    internal ReduceView(ViewArgument<TView> source, BinaryFunction<TValue, TValue, TValue> add, BinaryFunction<TValue, TValue, TValue> subtract, Function<TView, TValue> valueSelector)
        : base(source, default(TValue), add, subtract, SelectorFactory<TValue, TValue>.AlwaysTrue, valueSelector, IdentitySelector<TValue>.Instance) { }
    protected override UnaryView<TView, TValue> Clone(ViewArgument<TView> source)
    {
        return new ReduceView<TView, TValue>(source, AddOperator, RemoveOperator, ValueSelector);
    }
}

internal class NullableDefaultSeedView<T> : DefaultSeedView<T?> where T : struct
{
    internal NullableDefaultSeedView(ViewArgument<T?> source, BinaryFunction<T?, T?, T?> add, BinaryFunction<T?, T?, T?> subtract)
        : base(source, add, subtract)
    {
        // default(T?) is null, so the seed is replaced by the struct default, for example 0 for
        // int, which gives the add operator a value to start from. This happens after the base
        // constructor has run, and Clone goes through this constructor again.
        Seed = default(T);
    }
    protected override UnaryView<T?, T?> Clone(ViewArgument<T?> source)
    {
        return new NullableDefaultSeedView<T>(source, AddOperator, RemoveOperator);
    }
}

internal class NullableReduceView<TView, TValue> : ReduceView<TView, TValue?> where TValue : struct
{
    internal NullableReduceView(ViewArgument<TView> source, BinaryFunction<TValue?, TValue?, TValue?> add, BinaryFunction<TValue?, TValue?, TValue?> subtract, Function<TView, TValue?> valueSelector)
        : base(source, add, subtract, valueSelector)
    {
        // As in NullableDefaultSeedView, the null seed is replaced by default(TValue) so that the
        // reduction starts from a value.
        Seed = default(TValue);
    }
    protected override UnaryView<TView, TValue?> Clone(ViewArgument<TView> source)
    {
        return new NullableReduceView<TView, TValue>(source, AddOperator, RemoveOperator, ValueSelector);
    }
}
