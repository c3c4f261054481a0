/*
 * Keeps one aggregate value up to date over a live source view. AccumulatingView holds a running
 * accumulator and records the value each source row contributed. Added rows are folded in. A
 * removed row is undone through a subtract operator when a removal test allows it; otherwise the
 * accumulator is rebuilt from the current rows. An edit is handled as a removal followed by an
 * addition, and the result is published as a replace event on the view's single row. The
 * subclasses here decide how the accumulator starts, either from a seed or from the first non-null
 * value. ViewKey lets equal aggregations over the same root share one cached view.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

#pragma warning disable C1015 // All known public members and types of this library component must have a triple-slash documentation comment.
#pragma warning disable C1017 // The namespace of this type or member is different from its associated source file.

#region helper classes

/// <summary>
/// Base for aggregations with a single result row. TValue is what each source row contributes, TSum
/// is the running accumulator and TResult is what ResultSelector makes of it. Subclasses change the
/// behaviour through the virtual reset, add, remove and finalize hooks.
/// </summary>
internal abstract class AccumulatingView<TView, TValue, TSum, TResult> : AggregationViewBase<TView, TResult>
{
    private ViewImpl<TView> _source;
    private TSum _sum;
    /// <summary>
    /// Maps each recorded source row to the value it contributed when it was added. A removal or
    /// edit therefore undoes the value that was actually accumulated, not the row's current value.
    /// ValidateAnyway checks that its keys match the source rows.
    /// </summary>
    protected Dictionary<Row<TView>, TValue> Contributions;
    private ResultRow _entry;
    private readonly BinaryFunction<TSum, TValue, TSum> _add;
    private readonly BinaryFunction<TSum, TValue, TSum> _subtract;
    /// <summary>
    /// Decides whether a value can be subtracted from the current accumulator; when it returns
    /// false, the change forces a full rebuild.
    /// </summary>
    protected readonly BinaryFunction<TSum, TValue, bool> RemovalTest;
    protected readonly Function<TView, TValue> ValueSelector;
    protected readonly Function<TSum, TResult> ResultSelector;
    protected BinaryFunction<TSum, TValue, TSum> AddOperator { get { return _add; } }
    protected BinaryFunction<TSum, TValue, TSum> RemoveOperator { get { return _subtract; } }

    /// <summary>
    /// True while no value has been accumulated. It is set at the start of a rebuild, cleared by
    /// AddValue once a value is folded in, and set again when the last contribution is removed.
    /// GetValue uses it to detect an empty aggregate, and first-value subclasses use it to let the
    /// next value replace the accumulator.
    /// </summary>
    private bool _justRebuilt = true;
    /// <summary>
    /// Makes UpdateResult store and publish the result even when it equals the previous one, for
    /// example when the aggregate moves into or out of the empty state.
    /// </summary>
    private bool _anyChange = true;

    protected AccumulatingView(
        ViewArgument<TView> source,
        BinaryFunction<TSum, TValue, TSum> add,
        BinaryFunction<TSum, TValue, TSum> subtract,
        BinaryFunction<TSum, TValue, bool> removalTest,
        Function<TView, TValue> valueSelector,
        Function<TSum, TResult> resultSelector)
        : base(source)
    {
        _source = source.View2;
        _add = add;
        _subtract = subtract;
        RemovalTest = removalTest;
        ValueSelector = valueSelector;
        ResultSelector = resultSelector;
    }

    protected override void Initialize()
    {
        // Incremental maintenance depends on change notifications from the source, so a source
        // that cannot be maintained is rejected. The reference is dropped afterwards because it is
        // needed only for this check.
        if (!_source.CanMaintain())
            throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.AggregationViewCantBeMaintainedWithoutAttachView, this));

        _source = null;
        // The result row and the contribution map must exist before any rebuild or change is
        // applied, because RebuildCore and ApplyLog use both.
        _entry = new ResultRow(this);
        Contributions = new Dictionary<Row<TView>, TValue>();

        base.Initialize();
    }
    public override ViewOrder Order { get { return ViewOrder.NotPreserved; } }
    public override ViewOrder OrderForNewOperators { get { return ViewOrder.NotPreserved; } }
    public override Visibility Type { get { return Visibility.Group; } }

    /// <summary>
    /// The aggregate always exposes exactly one row; the indexer ignores the ordinal and returns
    /// that same row.
    /// </summary>
    protected override int GetCount()
    {
        return 1;
    }
    public override Row<TResult> this[int ordinal] { get { return _entry; } }
    protected override IEnumerator<Row<TResult>> GetEnumeratorCore()
    {
        yield return _entry;
    }
    public override void InitUpdaterProperties(PropertyBinding[] properties)
    {
        ViewImpl.MakeNonUpdatable(properties);
    }
    public override bool IsDeletedStateAvailable { get { return true; } }
    protected override TypedDescriptorCollection CreateRowPropertyCollection()
    {
        return CreatePropertyCollection(ItemProperties);
    }

    protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
    {
        List<KeyValuePair<int?, LambdaExpression>> ret = base.GetUsedExpressions();
        // Registers the result selector's expression under index 0; subclasses that pass a null
        // selector add nothing here.
        if (ResultSelector != null)
            ret.Add(0, ResultSelector.Expression);

        return ret;
    }

    /// <summary>
    /// When false, null items and null selected values are skipped entirely; CountView turns it on
    /// so that null rows are counted.
    /// </summary>
    internal virtual bool IncludeNulls { get { return false; } }

    public override TResult GetValue(bool allowExceptions = true)
    {
        // Maintain brings the accumulator up to date first. A still-set _justRebuilt means no
        // value was accumulated, which is an error only when EmptyIsValid is false. With
        // allowExceptions false, the caller gets default(TResult) instead of an exception.
        Maintain(false);

        if (_justRebuilt && !EmptyIsValid)
            if (allowExceptions)
                throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.AggregationViewEmptySource, this));
            else
                return default(TResult);

        return _entry.Item;
    }

    /// <summary>
    /// Full recompute: clears contributions, resets the accumulator, records every row and adds
    /// every non-null row (or every row when IncludeNulls). Used on start-up and whenever an
    /// incremental step cannot be applied.
    /// </summary>
    protected override void RebuildCore()
    {
        Contributions.Clear();
        ResetAccumulator(ref _sum);
        // Remembers the previous emptiness so that a rebuild moving into or out of the empty state
        // forces publication in UpdateResult.
        bool wasJustRebuilt = _justRebuilt;
        _justRebuilt = true;
        foreach (Row<TView> row in Entries.View2)
        {
            // Every row is recorded, null or not, so the Contributions keys stay in step with the
            // source; only the accumulation skips nulls. For example, with seed 0 and add (a, x)
            // => a + x, rows 3, null and 5 give a sum of 8 and three recorded rows.
            AddEntry(row);
            if (row.Item != null || IncludeNulls)
                AccumulateItem(ref _sum, row.Item, ref _justRebuilt);
        }
        // FinalizeAccumulator is told whether any value was added, which the nullable subclasses
        // use to turn an empty accumulator into null.
        FinalizeAccumulator(ref _sum, _justRebuilt);
        if (_justRebuilt != wasJustRebuilt)
            _anyChange = true;

        // No event is raised during a rebuild; when a change triggered the rebuild, ApplyLog
        // publishes afterwards.
        UpdateResult(false);
    }
    protected virtual bool EmptyIsValid { get { return true; } }
    protected virtual void ResetAccumulator(ref TSum sum) { }
    /// <summary>
    /// Hook called only by RebuildCore; it lets ConditionalCountView filter rows during a full
    /// rebuild.
    /// </summary>
    protected virtual void AccumulateItem(ref TSum sum, TView value, ref bool justRebuilt)
    {
        sum = AddItem(sum, value, ref justRebuilt);
    }
    protected virtual void FinalizeAccumulator(ref TSum sum, bool justRebuilt) { }

    /// <summary>
    /// Null items are skipped unless IncludeNulls is on. Otherwise the row's value is selected and
    /// handed to AddValue, the hook most subclasses override.
    /// </summary>
    protected virtual TSum AddItem(TSum sum, TView value, ref bool justRebuilt)
    {
        if (value == null && !IncludeNulls)
            return sum;

        TValue tValue = ValueSelector.Invoke(value);
        return AddValue(sum, tValue, ref justRebuilt);
    }
    protected virtual TSum RemoveItem(TSum sum, TView value)
    {
        if (value == null && !IncludeNulls)
            return sum;

        TValue tValue = ValueSelector.Invoke(value);
        return RemoveValue(sum, tValue);
    }
    /// <summary>
    /// True means the item can be taken out incrementally; a skipped null never contributed, so it
    /// can always be removed.
    /// </summary>
    protected virtual bool CanRemoveItem(TSum sum, TView value)
    {
        if (value == null && !IncludeNulls)
            return true;

        TValue tValue = ValueSelector.Invoke(value);
        return CanRemoveValue(sum, tValue);
    }
    /// <summary>
    /// Only a value that is actually folded in clears justRebuilt, so a source holding only nulls
    /// still counts as empty.
    /// </summary>
    protected virtual TSum AddValue(TSum sum, TValue tValue, ref bool justRebuilt)
    {
        if (tValue == null && !IncludeNulls)
            return sum;

        justRebuilt = false;
        return _add.Invoke(sum, tValue);
    }
    protected virtual TSum RemoveValue(TSum sum, TValue tValue)
    {
        if (tValue == null && !IncludeNulls)
            return sum;

        return _subtract.Invoke(sum, tValue);
    }
    /// <summary>
    /// Removing a null that was never added needs no rebuild; for any other value, RemovalTest
    /// decides.
    /// </summary>
    protected virtual bool CanRemoveValue(TSum sum, TValue tValue)
    {
        if (tValue == null && !IncludeNulls)
            return true;

        return RemovalTest.Invoke(sum, tValue);
    }
    protected virtual TResult ComputeResult(TSum sum)
    {
        return ResultSelector.Invoke(sum);
    }

    /// <summary>
    /// Changes are applied in order until one needs a full rebuild. The rebuild recomputes from the
    /// current source rows, so the remaining changes are skipped. The old result is then put back
    /// into the row and _anyChange is set, so that Publish reports the move from the old value to
    /// the rebuilt one even when the two are equal.
    /// </summary>
    protected override void ApplyLog(ChangeSet<TView> log)
    {
        foreach (ListChangeRow<TView> change in log)
            if (ProcessChange(change))
            {
                TResult oldValue = _entry.Item;
                RebuildCore();
                _entry.Item = oldValue;
                _anyChange = true;
                break;
            }
        Publish();
    }

    /// <summary>
    /// Returns true when the change cannot be applied incrementally and needs a full rebuild. That
    /// is always so for a reset and never for an addition; for removals and edits it depends on
    /// whether the removed contribution passes the removal test.
    /// </summary>
    private bool ProcessChange(ChangeRecord<TView> change)
    {
        switch (change.ChangeType)
        {
            case ChangeKind.Reset2:
                return true;
            case ChangeKind.Added2:
                OnAdded(change.Source);
                return false;
            case ChangeKind.Edited:
            case ChangeKind.Replaced:
                return OnChanged(change.Source);
            case ChangeKind.Removed2:
                return OnRemoved(change.Source);
            default:
                throw new ArgumentOutOfRangeException("changeType");
        }
    }
    protected void Publish()
    {
        UpdateResult(true);
    }

    /// <summary>
    /// Computes the result from the accumulator. The update is skipped only when the aggregate is
    /// non-empty, no change was forced and the row reports the value as equal; an empty aggregate
    /// always re-stores its result. fireEvent selects whether a replace event is raised on row 0.
    /// </summary>
    protected void UpdateResult(bool fireEvent)
    {
        TResult newValue = ComputeResult(_sum);
        if (!_justRebuilt && !_anyChange && _entry.ValueEquals(newValue))
            return;

        _anyChange = false;
        TResult oldValue = _entry.Item;
        _entry.Item = newValue;
        if (fireEvent)
            OnReplaced(_entry, oldValue, 0);
    }

    protected virtual void AddEntry(Row<TView> row)
    {
        // The value is taken from the row as it is now and stored as that row's contribution for
        // later removal. If the row was already recorded, Dictionary.Add throws ArgumentException,
        // which OnAdded reports as a duplicate.
        TValue value = ValueSelector.Invoke(row.Item);
        if (typeof(TValue) == typeof(TView) && !typeof(TView).IsValueType)
            value = ValueCopier.Copy(value);
        Contributions.Add(row, value);
    }
    protected virtual bool TryRemoveEntry(Row<TView> row, out TValue value)
    {
        // A removed row that was never recorded means the source changed without raising a change
        // event, and this is reported as an error.
        if (!Contributions.TryGetValue(row, out value))
            throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.SourceSequenceWasModifiedWithoutFiringChangeEvent, row));

        Contributions.Remove(row);

        // Removing the last contribution returns the aggregate to the empty state, so the next
        // added value starts afresh.
        if (Contributions.Count == 0)
            _justRebuilt = true;

        return true;
    }
    /// <summary>
    /// Leaving the empty state forces publication of the new result.
    /// </summary>
    private void OnAdded(Row<TView> row)
    {
        if (_justRebuilt)
            _anyChange = true;
        _sum = AddItem(_sum, row.Item, ref _justRebuilt);

        try
        {
            AddEntry(row);
        }
        catch (ArgumentException)
        {
            throw new InvalidOperationException(StringExtensions.InvariantFormat(EMLiveViews.LiveViewsDuplicatesNotSupported, row));
        }
    }
    private bool OnRemoved(Row<TView> row)
    {
        TValue value;
        if (!TryRemoveEntry(row, out value))
            return false;

        return RemoveContribution(value);
    }
    /// <summary>
    /// Returns true when a rebuild is needed. A null stored value contributed nothing, so nothing
    /// is undone. A value the removal test rejects, such as the current maximum, forces a rebuild;
    /// any other value is subtracted.
    /// </summary>
    private bool RemoveContribution(TValue value)
    {
        if (value == null)
            return false;

        if (!CanRemoveValue(_sum, value))
            return true;

        _sum = RemoveValue(_sum, value);
        return false;
    }
    /// <summary>
    /// An edit removes the row's old contribution and then adds its current value. If the removal
    /// needs a rebuild, the addition is skipped, because the rebuild reads the current row anyway.
    /// </summary>
    private bool OnChanged(Row<TView> row)
    {
        if (OnRemoved(row))
            return true;
        OnAdded(row);
        return false;
    }

    internal override IEnumerable<TResult> ExpectedValues
    {
        get
        {
            if (Factory != null)
                yield return Factory.Invoke(RawValue);
        }
    }
    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        Maintain(false);
        // Checks that the recorded rows are exactly the source rows and that an empty source is in
        // the empty state. An empty source whose aggregate is not valid has no value to validate.
        Ensure.That(Sequence.SetEquals<ViewRow>(Contributions.Keys, Entries.View2.AsRowSequence()));
        Ensure.Implies(Entries.View2.Count == 0, _justRebuilt);
        if (Entries.View2.Count == 0 && !EmptyIsValid)
            return;

        if (Factory != null)
            base.ValidateAnyway(suppressItemValidation);
    }

    /// <summary>
    /// The single result row. It cannot be deleted or edited, and it reports no ResultRowView.
    /// </summary>
    private class ResultRow : Row<TResult>
    {
        public ResultRow(AccumulatingView<TView, TValue, TSum, TResult> parent) : base(default(TResult), parent) { }
        internal override ViewRow ResultRowView()
        {
            return null;
        }
        public override void Delete()
        {
            throw new NotSupportedException();
        }
        public override void EndEdit()
        {
            throw new NotSupportedException();
        }
        public override void CancelEdit()
        {
            throw new NotSupportedException();
        }
    }
}

internal class SeededView<TView, TValue, TSum, TResult> : AccumulatingView<TView, TValue, TSum, TResult>
{
    /// <summary>
    /// Protected so that nullable subclasses can replace it after the base constructor has run.
    /// </summary>
    protected TSum Seed;

    internal SeededView(
        ViewArgument<TView> source,
        TSum seed,
        BinaryFunction<TSum, TValue, TSum> add,
        BinaryFunction<TSum, TValue, TSum> subtract,
        BinaryFunction<TSum, TValue, bool> removalTest,
        Function<TView, TValue> valueSelector,
        Function<TSum, TResult> resultSelector)
        : base(source, add, subtract, removalTest, valueSelector, resultSelector)
    {
        Seed = seed;
    }
    protected override UnaryView<TView, TResult> Clone(ViewArgument<TView> source)
    {
        return new SeededView<TView, TValue, TSum, TResult>(source, Seed, AddOperator, RemoveOperator, RemovalTest, ValueSelector, ResultSelector);
    }
    /// <summary>
    /// Every rebuild starts the accumulator from the seed.
    /// </summary>
    protected override void ResetAccumulator(ref TSum sum)
    {
        sum = Seed;
    }
}

/// <summary>
/// Accumulator without a seed. The first non-null value after a rebuild, or after the last removal,
/// becomes the accumulator, and later values are combined with the add operator. An empty source
/// has no result, so GetValue throws or returns default.
/// </summary>
internal class FirstValueView<TView, TSum, TResult> : AccumulatingView<TView, TSum, TSum, TResult>
{
    internal FirstValueView(
        ViewArgument<TView> source,
        BinaryFunction<TSum, TSum, TSum> add,
        BinaryFunction<TSum, TSum, TSum> subtract,
        BinaryFunction<TSum, TSum, bool> removalTest,
        Function<TView, TSum> valueSelector,
        Function<TSum, TResult> resultSelector)
        : base(source, add, subtract, removalTest, valueSelector, resultSelector)
    {
    }
    protected override UnaryView<TView, TResult> Clone(ViewArgument<TView> source)
    {
        return new FirstValueView<TView, TSum, TResult>(source, AddOperator, RemoveOperator, RemovalTest, ValueSelector, ResultSelector);
    }
    protected override TSum AddValue(TSum sum, TSum tValue, ref bool justRebuilt)
    {
        // Null values are always skipped here, even when IncludeNulls is on.
        if (tValue == null)
            return sum;

        if (justRebuilt)
        {
            justRebuilt = false;
            return tValue;
        }
        return base.AddValue(sum, tValue, ref justRebuilt);
    }
    protected override bool EmptyIsValid { get { return false; } }
}

/// <summary>
/// Accumulates the rows themselves by using the identity as the value selector.
/// </summary>
internal class SelectedView<TView, TResult> : FirstValueView<TView, TView, TResult>
{
    internal SelectedView(
        ViewArgument<TView> source,
        BinaryFunction<TView, TView, TView> add,
        BinaryFunction<TView, TView, TView> subtract,
        BinaryFunction<TView, TView, bool> removalTest,
        Function<TView, TResult> resultSelector)
        : base(source, add, subtract, removalTest, IdentitySelector<TView>.Instance, resultSelector)
    {
    }
    protected override UnaryView<TView, TResult> Clone(ViewArgument<TView> source)
    {
        return new SelectedView<TView, TResult>(source, AddOperator, RemoveOperator, RemovalTest, ResultSelector);
    }
}

/// <summary>
/// Also uses the identity for the result, so the result is the accumulator itself.
/// </summary>
internal class IdentityView<T> : SelectedView<T, T>
{
    internal IdentityView(
        ViewArgument<T> source,
        BinaryFunction<T, T, T> add,
        BinaryFunction<T, T, T> subtract,
        BinaryFunction<T, T, bool> removalTest)
        : base(source, add, subtract, removalTest, IdentitySelector<T>.Instance)
    {
    }
    protected override UnaryView<T, T> Clone(ViewArgument<T> source)
    {
        return new IdentityView<T>(source, AddOperator, RemoveOperator, RemovalTest);
    }
}

/// <summary>
/// Cache key for aggregation views: the node kind plus an optional set of lambdas. The lambdas are
/// compared structurally, with parameters matched by position, so aggregations built from
/// equivalent expressions get equal keys.
/// </summary>
internal class ViewKey
{
    private ExpressionNodeKind _namespace;
    private LambdaExpression[] _context;
    private readonly ExpressionEqualityComparer _comparer =
      new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex);

    internal ViewKey(ExpressionNodeKind def)
    {
        this._namespace = def;
    }
    internal ViewKey(ExpressionNodeKind def, LambdaExpression[] ctx)
    {
        this._namespace = def;
        this._context = ctx;
    }

    public override bool Equals(object other)
    {
        ViewKey that = other as ViewKey;
        if (that == null)
            return false;

        return Equals(that);
    }
    /// <summary>
    /// A key without context never equals one with context, even when the node kinds agree.
    /// Contexts must also have equal length and pairwise equal expressions.
    /// </summary>
    private bool Equals(ViewKey other)
    {
        if (_namespace != other._namespace)
            return false;

        if (_context == null != (other._context == null))
            return false;

        if (_context == null)
            return true;

        if (_context.Length != other._context.Length)
            return false;

        for (int i = 0; i < _context.Length; i++)
            if (!_comparer.Equals(_context[i], other._context[i]))
                return false;

        return true;
    }

    /// <summary>
    /// Folds each expression hash into the node kind hash as ret * 397 ^ h, which C# precedence
    /// evaluates as (ret * 397) ^ h. The order of the lambdas therefore affects the hash, just as
    /// it affects Equals.
    /// </summary>
    public override int GetHashCode()
    {
        int ret = this._namespace.GetHashCode();
        if (_context != null)
            foreach (LambdaExpression e in _context)
                ret = ret * 397 ^ _comparer.GetHashCode(e);

        return ret;
    }

    /// <summary>
    /// Looks the key up in the root operator's DependentObjectsBag and builds and stores a view
    /// only when none is there. Equal keys over the same root therefore share one aggregation view,
    /// and the caller receives its Wrapper.
    /// </summary>
    internal static AggregationView<TView, TResult> GetOrCreateView<TView, TResult>(View<TView> view,
      ViewKey key, Func<AggregationViewBase<TView, TResult>> constructor)
    {
        object entry = view.RootOp.DependentObjectsBag[key];
        Assert.IsNullOrIs<AggregationViewBase<TView, TResult>>(entry);
        if (entry == null)
        {
            entry = constructor();
            view.RootOp.DependentObjectsBag.Add(key, entry);
        }
        return ((AggregationViewBase<TView, TResult>)entry).Wrapper;
    }

    /// <summary>
    /// Key without context, for aggregations identified by the node kind alone.
    /// </summary>
    internal static AggregationView<TView, TResult> GetOrCreateViewForSource<TView, TResult>(View<TView> view,
      ExpressionNodeKind @namespace, Func<AggregationViewBase<TView, TResult>> constructor)
    {
        return ViewKey.GetOrCreateView(view, new ViewKey(@namespace), constructor);
    }
}
#endregion
