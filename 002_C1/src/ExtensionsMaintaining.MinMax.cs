/*
 * Aggregations whose result is one of the accumulated values, such as a last value, a combined
 * value, or a minimum or maximum. Their subtract operator leaves the accumulator unchanged, and
 * their removal test rejects removing a value equal to the current result. So removing the row
 * that supplies the result forces a full rebuild, while other removals cost nothing. The nullable
 * variants skip null values, start from the first non-null value, and turn an empty source into a
 * null result instead of an error.
 */
using System.Collections.Generic;
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

#pragma warning disable C1015 // All known public members and types of this library component must have a triple-slash documentation comment.
#pragma warning disable C1017 // The namespace of this type or member is different from its associated source file.

/// <summary>
/// Combines the rows with the caller's add operator, starting from the first non-null row.
/// </summary>
internal class LastValueView<TView> : SelectedView<TView, TView>
{
    internal LastValueView(ViewArgument<TView> source, BinaryFunction<TView, TView, TView> add)
        : base(source, add, subtract, removalTest, IdentitySelector<TView>.Instance) { }
    protected override UnaryView<TView, TView> Clone(ViewArgument<TView> source)
    {
        return new LastValueView<TView>(source, AddOperator);
    }
    private static readonly BinaryFunction<TView, TView, TView> subtract = new BinaryFunction<TView, TView, TView>((a, x) => a);
    /// <summary>
    /// Removing a null, or a value different from the current result, can be done in place.
    /// Removing a value equal to the result forces a rebuild, since the previous result cannot be
    /// recovered from it.
    /// </summary>
    private static readonly BinaryFunction<TView, TView, bool> removalTest = new BinaryFunction<TView, TView, bool>((a, x) => (object)x == null || !EqualityComparer<TView>.Default.Equals(x, a));
}

internal class NullableCombineView<T> : LastValueView<T?> where T : struct
{
    private readonly BinaryFunction<T, T, T> _add;
    /// <summary>
    /// Passes a null add operator to the base and combines with its own operator on the underlying
    /// struct values.
    /// </summary>
    internal NullableCombineView(ViewArgument<T?> source, BinaryFunction<T, T, T> add) : base(source, null) { this._add = add; }
    protected override UnaryView<T?, T?> Clone(ViewArgument<T?> source)
    {
        return new NullableCombineView<T>(source, _add);
    }
    /// <summary>
    /// With no value accumulated, the result becomes null, which EmptyIsValid then allows.
    /// </summary>
    protected override void FinalizeAccumulator(ref T? sum, bool justRebuilt)
    {
        if (justRebuilt)
            sum = null;
    }
    /// <summary>
    /// Example with addition as the operator: after a rebuild the sum is cleared and 2 is returned
    /// as is; then 3 gives add(2, 3) = 5. Null values leave the sum unchanged.
    /// </summary>
    protected override T? AddValue(T? sum, T? value, ref bool justRebuilt)
    {
        if (!value.HasValue)
            return sum;
        if (justRebuilt)
            sum = null;
        justRebuilt = false;
        if (!sum.HasValue)
            return value;
        return _add.Invoke(sum.Value, value.Value);
    }
    protected override bool EmptyIsValid { get { return true; } }
}

/// <summary>
/// Combines selected values with the caller's add operator, and the result is the accumulator
/// itself.
/// </summary>
internal class ExtremeView<TView, TValue> : FirstValueView<TView, TValue, TValue>
{
    internal ExtremeView(ViewArgument<TView> source, BinaryFunction<TValue, TValue, TValue> add, Function<TView, TValue> valueSelector)
        : base(source, add, subtract, removalTest, valueSelector, IdentitySelector<TValue>.Instance) { }
    protected override UnaryView<TView, TValue> Clone(ViewArgument<TView> source)
    {
        return new ExtremeView<TView, TValue>(source, AddOperator, ValueSelector);
    }
    private static readonly BinaryFunction<TValue, TValue, TValue> subtract = new BinaryFunction<TValue, TValue, TValue>((a, x) => a);
    /// <summary>
    /// Same rule as LastValueView but without the null shortcut: removing a value equal to the
    /// current extreme forces a rebuild.
    /// </summary>
    private static readonly BinaryFunction<TValue, TValue, bool> removalTest = new BinaryFunction<TValue, TValue, bool>((a, x) => !EqualityComparer<TValue>.Default.Equals(x, a));
}

/// <summary>
/// Like NullableCombineView, but applied to selected values rather than to the rows.
/// </summary>
internal class NullableExtremeView<TView, TValue> : ExtremeView<TView, TValue?> where TValue : struct
{
    private readonly BinaryFunction<TValue, TValue, TValue> _add;
    internal NullableExtremeView(ViewArgument<TView> source, BinaryFunction<TValue, TValue, TValue> add, Function<TView, TValue?> valueSelector)
        : base(source, null, valueSelector) { this._add = add; }
    protected override UnaryView<TView, TValue?> Clone(ViewArgument<TView> source)
    {
        return new NullableExtremeView<TView, TValue>(source, _add, ValueSelector);
    }
    protected override void FinalizeAccumulator(ref TValue? sum, bool justRebuilt)
    {
        if (justRebuilt)
            sum = null;
    }
    protected override TValue? AddValue(TValue? sum, TValue? value, ref bool justRebuilt)
    {
        if (!value.HasValue)
            return sum;
        if (justRebuilt)
            sum = null;
        justRebuilt = false;
        if (!sum.HasValue)
            return value;
        return _add.Invoke(sum.Value, value.Value);
    }
    protected override bool EmptyIsValid { get { return true; } }
}

/// <summary>
/// Keeps the smaller or larger value using Comparer&lt;TValue&gt;.Default. The add operator passed
/// to the base is null and is not used, because AddValue is overridden.
/// </summary>
internal class MinMaxView<TView, TValue> : ExtremeView<TView, TValue>
{
    private readonly bool _isMin;
    private readonly Comparer<TValue> _comparer = Comparer<TValue>.Default;
    internal MinMaxView(ViewArgument<TView> source, Function<TView, TValue> valueSelector, bool isMin)
        : base(source, null, valueSelector) { this._isMin = isMin; }
    protected override UnaryView<TView, TValue> Clone(ViewArgument<TView> source)
    {
        return new MinMaxView<TView, TValue>(source, ValueSelector, _isMin);
    }
    /// <summary>
    /// An empty source yields default(TValue) instead of an error.
    /// </summary>
    protected override void FinalizeAccumulator(ref TValue sum, bool justRebuilt)
    {
        if (justRebuilt)
            sum = default(TValue);
    }
    /// <summary>
    /// Example for a minimum: sum 5 and value 3 compare below zero, so 3 becomes the sum, while
    /// value 7 leaves 5. A null sum, or the empty state, makes the incoming value the start.
    /// </summary>
    protected override TValue AddValue(TValue sum, TValue value, ref bool justRebuilt)
    {
        if (value == null)
            return sum;
        if (sum == null | justRebuilt)
        {
            justRebuilt = false;
            return value;
        }
        int comparison = _comparer.Compare(value, sum);
        if (comparison < 0 && _isMin || comparison > 0 && !_isMin)
            return value;
        return sum;
    }
    /// <summary>
    /// Removing a value that compares equal to the current extreme forces a rebuild, even if
    /// another row holds the same value; other removals leave the sum alone.
    /// </summary>
    protected override bool CanRemoveValue(TValue sum, TValue value)
    {
        if (value == null)
            return true;
        if (sum == null)
            return true;
        return _comparer.Compare(value, sum) != 0;
    }
    protected override bool EmptyIsValid { get { return true; } }
}
