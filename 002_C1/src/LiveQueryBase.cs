using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Optimization;

internal abstract class LiveQueryBase<t> : IOrderedSequence<t>, IEnumerable<t>, IEnumerable
{
    public abstract Function<t, bool> Predicate { get; }

    public abstract IEnumerator<t> GetEnumerator();

    protected abstract IndexBinding<t> BuildSource(LambdaExpression selector, bool temporary);

    internal CultureInfo QueryCulture
    {
        get { return CultureInfo.CurrentCulture; }
    }

    public virtual OrderSpec<t> Order
    {
        get { return null; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// A string key is only usable when the index compares strings in the current culture;
    /// otherwise the index order would disagree with how the query compares strings, so this throws
    /// rather than return an index whose results could differ from a scan.
    /// </summary>
    public IndexBinding<t> PlanLambda(LambdaExpression selector, bool temporary)
    {
        IndexBinding<t> binding = BuildSource(selector, temporary);
        if (!binding.IsUnavailable && selector.Body.Type == typeof(string) && binding.Definition.Locale != CultureInfo.CurrentCulture)
        {
            throw new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.e, binding.Definition));
        }
        return binding;
    }

    public IndexBinding<t> PlanExpression(Expression expression, bool temporary)
    {
        LambdaExpression lambda = expression as LambdaExpression;
        if (lambda == null)
        {
            ParameterExpression parameter = Expression.Parameter(typeof(t), "x");
            // A bare expression becomes a one-parameter lambda by replacing every parameter node
            // with one new parameter of type t. This assumes the expression refers to a single row
            // parameter; two distinct parameters would be merged into one.
            lambda = Expression.Lambda(ExpressionExtensions.Replace(expression, e => e.NodeType == ExpressionType.Parameter, parameter), parameter);
        }
        return PlanLambda(lambda, temporary);
    }

    public virtual void Invalidate()
    {
    }

    protected IEnumerator<t> ConcatWith(LiveQueryBase<t> other)
    {
        return Sequence.Concat<t>(GetEnumerator(), other.GetEnumerator());
    }

    public virtual IndexedQueryBase<t> TryCombine(LiveQueryBase<t> other, LoadState state)
    {
        return null;
    }

    protected LiveQueryBase()
    {
    }
}

internal abstract class IndexedQueryBase<t> : LiveQueryBase<t>
{
    public readonly IndexBinding<t> Source;
    public readonly C1.LiveLinq.Order ResultOrder;

    public abstract Type KeyType { get; }

    public abstract IndexQuery<t> CreateIndexQuery();

    public abstract IEnumerator<t> Dispatch(IndexedQueryBase<t> other);

    public Expression KeyBody
    {
        get { return Source.Definition.KeySelector.Body; }
    }

    public override OrderSpec<t> Order
    {
        get { return CreateIndexQuery().Order; }
    }

    protected C1.LiveLinq.Order MergeOrder(IndexedQueryBase<t> other)
    {
        return UnifyOrder(other.ResultOrder);
    }

    /// <summary>
    /// Two results keep an order only when both sides share it; any mismatch gives Unordered, so a
    /// merged scan never claims an order it cannot keep.
    /// </summary>
    protected C1.LiveLinq.Order UnifyOrder(C1.LiveLinq.Order order)
    {
        if (order != ResultOrder)
        {
            return C1.LiveLinq.Order.Unordered;
        }
        return order;
    }

    protected IndexedQueryBase(IndexBinding<t> source, C1.LiveLinq.Order order)
    {
        Source = source;
        ResultOrder = order;
    }

    public override IEnumerator<t> GetEnumerator()
    {
        return CreateIndexQuery().GetEnumerator();
    }

    protected sealed override IndexBinding<t> BuildSource(LambdaExpression selector, bool temporary)
    {
        bool isTemporary = temporary;
        // The lookup may change isTemporary, so the binding records the value it returns and not
        // the one passed in. With no matching subindex the empty binding is returned, which
        // PlanLambda treats as unavailable.
        Subindex<t> subindex = Source.Definition.Subindexes.d(selector, ref isTemporary);
        if (subindex == null)
        {
            return IndexBinding<t>.Empty;
        }
        return new IndexBinding<t>(() => CreateIndexQuery().Subindex(subindex), subindex, this, isTemporary, Source.Definition.Subindexes);
    }

    public override void Invalidate()
    {
        // Only a temporary binding is removed, so a lasting subindex outlives the query that
        // created it.
        Source.RemoveIfTemporary();
    }

    protected Function<t, bool> MakeFilter(Expression body)
    {
        return new Function<t, bool>(body, Source.Definition.KeySelector.Parameters[0]);
    }
}

internal abstract class KeyedQueryBase<t, v> : IndexedQueryBase<t>
{
    public Function<v, bool> ValueFilter;

    protected abstract IEnumerator<t> EnumerateAgainst(KeyedQueryBase<t, v> other);

    protected KeyedQueryBase(IndexBinding<t> source, C1.LiveLinq.Order order) : base(source, order)
    {
    }

    protected static int PlanLambda(v x, v y)
    {
        return Comparer<v>.Default.Compare(x, y);
    }

    protected static bool Equals(v x, v y)
    {
        return EqualityComparer<v>.Default.Equals(x, y);
    }

    private IEnumerator<t> UnionWith(IEnumerable<t> other)
    {
        return Enumerable.Union<t>(this, other).GetEnumerator();
    }

    /// <summary>
    /// Together with EnumerateAgainst this is a double dispatch: the other node calls back into
    /// Visit with this node's concrete type, so each pair of node kinds gets its own union rule.
    /// </summary>
    public sealed override IEnumerator<t> Dispatch(IndexedQueryBase<t> other)
    {
        KeyedQueryBase<t, v> keyed = other as KeyedQueryBase<t, v>;
        return EnumerateKeyed(keyed);
    }

    public IEnumerator<t> EnumerateKeyed(KeyedQueryBase<t, v> other)
    {
        return EnumerateAgainst(other);
    }

    /// <summary>
    /// These fallbacks union through LINQ, which drops duplicate rows using default equality on t
    /// and buffers the other side. Subclasses override them where the index gives a cheaper union.
    /// </summary>
    public virtual IEnumerator<t> Visit(EqualityQuery<t, v> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<t> Visit(MembershipQuery<t, v> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<t> Visit(BoundQuery<t, v> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<t> Visit(RangeQuery<t, v> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<t> Visit(IndexedContainsQuery<t, v> other)
    {
        return UnionWith(other);
    }

    protected IIndexScanner<t, v> GetScanner()
    {
        return Source.ScannerFactory() as IIndexScanner<t, v>;
    }

    public static KeyValue<v> ToConstant(Expression expression)
    {
        return ExpressionExtensions.ToConst<v>(expression);
    }

    public sealed override Type KeyType
    {
        get { return typeof(v); }
    }

    /// <summary>
    /// Once loading is done, another condition that can be rewritten over the index key alone is
    /// ANDed into ValueFilter and this node is returned in place of both. If it cannot be
    /// rewritten, the base returns null and the two stay separate.
    /// </summary>
    public override IndexedQueryBase<t> TryCombine(LiveQueryBase<t> other, LoadState state)
    {
        if (state != LoadState.Loaded)
        {
            return base.TryCombine(other, state);
        }
        LambdaExpression filter = Lambda.InvertSubstitution((LambdaExpression)other.Predicate.Expression, Source.Definition.KeySelector);
        if (filter == null)
        {
            return base.TryCombine(other, state);
        }
        ValueFilter = ExpressionExtensions.AndAlso<v>(ValueFilter, filter as Expression<Func<v, bool>>);
        return this;
    }
}

internal sealed class EqualityQuery<t, v> : KeyedQueryBase<t, v>
{
    public readonly KeyValue<v> Key;
    private Function<t, bool> predicate;
    private IndexQuery<t> query;
    private v queryKey;

    public EqualityQuery(IndexBinding<t> source, KeyValue<v> key) : base(source, C1.LiveLinq.Order.Unordered)
    {
        Key = key;
    }

    public EqualityQuery(IndexBinding<t> source, Expression key) : this(source, new KeyValue<v>(key))
    {
    }

    public override Function<t, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                predicate = MakeFilter(Expression.Equal(KeyBody, Key.f));
            }
            return predicate;
        }
    }

    public override IndexQuery<t> CreateIndexQuery()
    {
        v key = Key.c();
        return Find(key);
    }

    /// <summary>
    /// The scanner result is cached per key value, and a new lookup runs only when the key
    /// evaluates to a different value than last time.
    /// </summary>
    private IndexQuery<t> Find(v key)
    {
        if (query == null || !Equals(key, queryKey))
        {
            query = GetScanner().Find(key);
            queryKey = key;
        }
        return query;
    }

    public override IEnumerator<t> GetEnumerator()
    {
        v key = Key.c();
        // A key rejected by ValueFilter matches no row, so the index is not searched at all.
        if (ValueFilter != null && !ValueFilter.Invoke(key))
        {
            return EmptyEnumerator<t>.Instance;
        }
        return Find(key).GetEnumerator();
    }

    protected override IEnumerator<t> EnumerateAgainst(KeyedQueryBase<t, v> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// Equal keys select the same rows, so one side alone is the union. Different keys select
    /// disjoint rows, so concatenating gives no duplicates.
    /// </summary>
    public override IEnumerator<t> Visit(EqualityQuery<t, v> other)
    {
        if (!Equals(Key.c(), other.Key.c()))
        {
            return ConcatWith(other);
        }
        return GetEnumerator();
    }

    /// <summary>
    /// If this key is one of the set's keys, the set already holds every row of this node;
    /// otherwise the two results are disjoint.
    /// </summary>
    public override IEnumerator<t> Visit(MembershipQuery<t, v> other)
    {
        v key = Key.c();
        foreach (KeyValue<v> entry in other.Entries)
        {
            if (Equals(key, entry.c()))
            {
                return other.GetEnumerator();
            }
        }
        return ConcatWith(other);
    }

    public override IEnumerator<t> Visit(IndexedContainsQuery<t, v> other)
    {
        v key = Key.c();
        foreach (v value in other.ValueSource.c())
        {
            if (Equals(key, value))
            {
                return other.GetEnumerator();
            }
        }
        return ConcatWith(other);
    }

    /// <summary>
    /// The other node's direction decides coverage. With UpperBound it selects keys above its
    /// bound: key 5 against "above 3" has comparison 1, so it is covered. Against "at least 5" it
    /// has comparison 0 and is covered only because the bound is inclusive.
    /// </summary>
    public override IEnumerator<t> Visit(BoundQuery<t, v> other)
    {
        int comparison = PlanLambda(Key.c(), other.Bound.c());
        bool covered;
        if (other.UpperBound)
        {
            covered = other.Inclusive ? comparison >= 0 : comparison > 0;
        }
        else
        {
            covered = other.Inclusive ? comparison <= 0 : comparison < 0;
        }
        if (covered)
        {
            return other.GetEnumerator();
        }
        return ConcatWith(other);
    }

    /// <summary>
    /// The key is covered only if it clears both ends under their own inclusivity. For [3,7) the
    /// key 7 fails the upper test and is concatenated, while 3 is covered.
    /// </summary>
    public override IEnumerator<t> Visit(RangeQuery<t, v> other)
    {
        int lowerComparison = PlanLambda(Key.c(), other.LowerBound.c());
        if (other.LowerInclusive ? lowerComparison < 0 : lowerComparison <= 0)
        {
            return ConcatWith(other);
        }
        int upperComparison = PlanLambda(Key.c(), other.UpperBound.c());
        if (other.UpperInclusive ? upperComparison > 0 : upperComparison >= 0)
        {
            return ConcatWith(other);
        }
        return other.GetEnumerator();
    }

    /// <summary>
    /// While loading, an equality on the same index definition merges with another equality or a
    /// set into a single set lookup. Reference equality of the definitions is required because keys
    /// of different indexes cannot share one lookup.
    /// </summary>
    public override IndexedQueryBase<t> TryCombine(LiveQueryBase<t> other, LoadState state)
    {
        if (state != LoadState.Loading)
        {
            return base.TryCombine(other, state);
        }
        KeyedQueryBase<t, v> keyed = other as KeyedQueryBase<t, v>;
        if (keyed != null && object.ReferenceEquals(keyed.Source.Definition, Source.Definition))
        {
            EqualityQuery<t, v> equality = keyed as EqualityQuery<t, v>;
            if (equality != null)
            {
                return MergeWith(equality);
            }
            MembershipQuery<t, v> membership = keyed as MembershipQuery<t, v>;
            if (membership != null)
            {
                return AbsorbInto(membership);
            }
        }
        return base.TryCombine(other, state);
    }

    /// <summary>
    /// This mutates the other set and returns it, so that set now stands for both conditions.
    /// </summary>
    public MembershipQuery<t, v> AbsorbInto(MembershipQuery<t, v> other)
    {
        other.AddKey(Key);
        return other;
    }

    public MembershipQuery<t, v> MergeWith(EqualityQuery<t, v> other)
    {
        MembershipQuery<t, v> membership = new MembershipQuery<t, v>(Source, Key, C1.LiveLinq.Order.Unordered);
        membership.AddKey(other.Key);
        return membership;
    }
}

internal sealed class MembershipQuery<t, v> : KeyedQueryBase<t, v>
{
    public readonly LinkedList<KeyValue<v>> Keys;
    private Function<t, bool> predicate;
    private v[] keyValues;
    private IndexQuery<t> query;

    public IEnumerable<KeyValue<v>> Entries
    {
        get { return Keys; }
    }

    /// <summary>
    /// Every cache built from the key list is cleared, so the next CreateIndexQuery rebuilds the
    /// value array at the new length.
    /// </summary>
    public void AddKey(KeyValue<v> key)
    {
        Keys.AddLast(key);
        query = null;
        keyValues = null;
        predicate = null;
    }

    public override Function<t, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                // The predicate is an OR chain of equalities in list order; with keys a, b, c it
                // reads (k==a || k==b) || k==c.
                Expression keyBody = KeyBody;
                Expression body = null;
                for (LinkedListNode<KeyValue<v>> node = Keys.First; node != null; node = node.Next)
                {
                    BinaryExpression equal = Expression.Equal(keyBody, node.Value.f);
                    if (body == null)
                    {
                        body = equal;
                    }
                    else
                    {
                        body = Expression.OrElse(body, equal);
                    }
                }
                predicate = MakeFilter(body);
            }
            return predicate;
        }
    }

    public MembershipQuery(IndexBinding<t> source, KeyValue<v> key, C1.LiveLinq.Order order) : base(source, order)
    {
        Keys = new LinkedList<KeyValue<v>>();
        Keys.AddLast(key);
    }

    public MembershipQuery(IndexBinding<t> source, Expression key, C1.LiveLinq.Order order) : this(source, new KeyValue<v>(key), order)
    {
    }

    /// <summary>
    /// The array length is fixed at Keys.Count when it is created. AddKey nulls it so that it
    /// always matches the list length.
    /// </summary>
    public override IndexQuery<t> CreateIndexQuery()
    {
        if (keyValues == null)
        {
            keyValues = new v[Keys.Count];
        }
        if (query == null)
        {
            int position = 0;
            foreach (KeyValue<v> key in Entries)
            {
                keyValues[position++] = key.c();
            }
            return query = GetScanner().FindKeys(keyValues, ResultOrder);
        }
        // The cached lookup is reused only if every key still evaluates to the same value. The
        // array is refreshed in either case, so the next comparison uses the latest values.
        int index = 0;
        foreach (KeyValue<v> key in Entries)
        {
            v previous = keyValues[index];
            v current = key.c();
            if (!Equals(previous, current))
            {
                query = null;
            }
            keyValues[index++] = current;
        }
        if (query == null)
        {
            query = GetScanner().FindKeys(keyValues, ResultOrder);
        }
        return query;
    }

    protected override IEnumerator<t> EnumerateAgainst(KeyedQueryBase<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(EqualityQuery<t, v> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// The set gathers this node's keys, and shared counts how many of the other node's keys were
    /// already in it. With none shared, the two results are disjoint and can be concatenated.
    /// </summary>
    public override IEnumerator<t> Visit(MembershipQuery<t, v> other)
    {
        HashSet<v> values = new HashSet<v>();
        foreach (KeyValue<v> key in Entries)
        {
            values.Add(key.c());
        }
        int shared = 0;
        foreach (KeyValue<v> key in other.Entries)
        {
            if (!values.Add(key.c()))
            {
                shared++;
            }
        }
        if (shared == 0)
        {
            return ConcatWith(other);
        }
        if (Keys.Count < shared)
        {
            if (other.Keys.Count >= shared)
            {
                return other.GetEnumerator();
            }
        }
        else if (other.Keys.Count <= shared)
        {
            return GetEnumerator();
        }
        // Otherwise one index lookup over the union of values returns each row once.
        return GetScanner().FindKeys(values, MergeOrder(other)).GetEnumerator();
    }

    public override IEnumerator<t> Visit(IndexedContainsQuery<t, v> other)
    {
        HashSet<v> values = new HashSet<v>();
        foreach (KeyValue<v> key in Entries)
        {
            values.Add(key.c());
        }
        int shared = 0;
        int otherCount = 0;
        foreach (v value in other.ValueSource.c())
        {
            otherCount++;
            if (!values.Add(value))
            {
                shared++;
            }
        }
        if (shared == 0)
        {
            return ConcatWith(other);
        }
        if (Keys.Count < shared)
        {
            if (otherCount >= shared)
            {
                return other.GetEnumerator();
            }
        }
        else if (otherCount <= shared)
        {
            return GetEnumerator();
        }
        return GetScanner().FindKeys(values, MergeOrder(other)).GetEnumerator();
    }

    /// <summary>
    /// Keys the bound already covers are dropped. Only the remaining ones are looked up and placed
    /// before the bound's rows, so no row appears twice. For keys {1,5,9} and "above 4", only 1 is
    /// looked up.
    /// </summary>
    public override IEnumerator<t> Visit(BoundQuery<t, v> other)
    {
        v bound = other.Bound.c();
        List<v> uncovered = new List<v>(Keys.Count);
        foreach (KeyValue<v> key in Entries)
        {
            v value = key.c();
            int comparison = PlanLambda(value, bound);
            bool covered;
            if (other.UpperBound)
            {
                covered = other.Inclusive ? comparison >= 0 : comparison > 0;
            }
            else
            {
                covered = other.Inclusive ? comparison <= 0 : comparison < 0;
            }
            if (!covered)
            {
                uncovered.Add(value);
            }
        }
        if (uncovered.Count == 0)
        {
            return other.GetEnumerator();
        }
        return Sequence.Concat<t>(GetScanner().FindKeys(uncovered, MergeOrder(other)), other.GetEnumerator());
    }

    public override IEnumerator<t> Visit(RangeQuery<t, v> other)
    {
        v lower = other.LowerBound.c();
        v upper = other.UpperBound.c();
        List<v> uncovered = new List<v>(Keys.Count);
        // The limits turn inclusivity into a compare threshold: exclusive lower needs compare >=
        // 1, inclusive >= 0; inclusive upper needs <= 0, exclusive <= -1.
        int lowerLimit = !other.LowerInclusive ? 1 : 0;
        int upperLimit = other.UpperInclusive ? 0 : -1;
        foreach (KeyValue<v> key in Entries)
        {
            v value = key.c();
            bool inRange = PlanLambda(value, lower) >= lowerLimit && PlanLambda(value, upper) <= upperLimit;
            if (!inRange)
            {
                uncovered.Add(value);
            }
        }
        if (uncovered.Count == 0)
        {
            return other.GetEnumerator();
        }
        return Sequence.Concat<t>(GetScanner().FindKeys(uncovered, MergeOrder(other)), other.GetEnumerator());
    }

    /// <summary>
    /// Set with equality is handed to the equality side, which adds its key to this set. Set with
    /// set appends the other's keys here, and duplicate keys are kept in the list.
    /// </summary>
    public override IndexedQueryBase<t> TryCombine(LiveQueryBase<t> other, LoadState state)
    {
        if (state != LoadState.Loading)
        {
            return base.TryCombine(other, state);
        }
        EqualityQuery<t, v> equality = other as EqualityQuery<t, v>;
        if (equality != null)
        {
            return equality.TryCombine(this, state);
        }
        MembershipQuery<t, v> membership = other as MembershipQuery<t, v>;
        if (membership != null)
        {
            AddAll(membership);
            return this;
        }
        return base.TryCombine(other, state);
    }

    private void AddAll(MembershipQuery<t, v> other)
    {
        foreach (KeyValue<v> key in other.Keys)
        {
            AddKey(key);
        }
    }
}

internal sealed class BoundQuery<t, v> : KeyedQueryBase<t, v>, IActivatable
{
    public readonly KeyValue<v> Bound;
    public readonly bool Inclusive;
    public readonly bool UpperBound;
    private Function<t, bool> predicate;
    private v lastValue;
    private IndexQuery<t> query;

    /// <summary>
    /// Activity follows the direction flag alone.
    /// </summary>
    bool IActivatable.IsActive
    {
        get { return UpperBound; }
    }

    public override Function<t, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                predicate = MakeFilter(Expression.MakeBinary(ComparisonKind, KeyBody, Bound.f));
            }
            return predicate;
        }
    }

    /// <summary>
    /// UpperBound set means rows whose key is above Bound, so the operator is greater-than. Clear
    /// means below Bound. This matches FindGreater and FindLess in CreateIndexQuery.
    /// </summary>
    public ExpressionType ComparisonKind
    {
        get
        {
            if (UpperBound)
            {
                if (Inclusive)
                {
                    return ExpressionType.GreaterThanOrEqual;
                }
                return ExpressionType.GreaterThan;
            }
            if (Inclusive)
            {
                return ExpressionType.LessThanOrEqual;
            }
            return ExpressionType.LessThan;
        }
    }

    public BoundQuery(IndexBinding<t> source, KeyValue<v> bound, bool inclusive, bool upperBound, C1.LiveLinq.Order order) : base(source, order)
    {
        Bound = bound;
        UpperBound = upperBound;
        Inclusive = inclusive;
    }

    public BoundQuery(IndexBinding<t> source, Expression bound, bool inclusive, bool upperBound, C1.LiveLinq.Order order) : this(source, new KeyValue<v>(bound), inclusive, upperBound, order)
    {
    }

    public override IndexQuery<t> CreateIndexQuery()
    {
        v value = Bound.c();
        // The lookup is rebuilt only when the bound evaluates to a new value. ValueFilter is read
        // only at rebuild, so a filter added later takes effect on the next value change.
        if (query == null || !object.Equals(value, lastValue))
        {
            if (UpperBound)
            {
                query = GetScanner().FindGreater(value, Inclusive, (Func<v, bool>)ValueFilter, ResultOrder);
            }
            else
            {
                query = GetScanner().FindLess(value, Inclusive, (Func<v, bool>)ValueFilter, ResultOrder);
            }
            lastValue = value;
        }
        return query;
    }

    protected override IEnumerator<t> EnumerateAgainst(KeyedQueryBase<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(EqualityQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(MembershipQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(IndexedContainsQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(BoundQuery<t, v> other)
    {
        v value = Bound.c();
        v otherValue = other.Bound.c();
        int comparison = PlanLambda(value, otherValue);
        // Same direction: the looser bound contains the other. At equal values the inclusive one
        // wins, and if inclusivity also matches either side serves.
        if (UpperBound == other.UpperBound)
        {
            if (comparison == 0)
            {
                if (Inclusive == other.Inclusive || Inclusive)
                {
                    return GetEnumerator();
                }
                return other.GetEnumerator();
            }
            if (UpperBound ? comparison < 0 : comparison > 0)
            {
                return GetEnumerator();
            }
            return other.GetEnumerator();
        }
        // Opposite directions meeting at one value cover every key when either includes it. When
        // both exclude it, every row except those keyed at that value is covered, so the rows are
        // scanned with a not-equal filter.
        if (comparison == 0)
        {
            if (Inclusive || other.Inclusive)
            {
                return Source.Rows.GetEnumerator();
            }
            ParameterExpression parameter = Expression.Parameter(typeof(t), "x");
            Expression<Func<t, bool>> filter = Expression.Lambda<Func<t, bool>>(Expression.NotEqual(Lambda.ExtractBody(Source.Definition.KeySelector, parameter), Expression.Constant(value)), parameter);
            return Source.Rows.Where(filter.Compile()).GetEnumerator();
        }
        // Opposite directions that overlap cover all rows, as with "above 3" or "below 5". If they
        // leave a gap they are disjoint and can be concatenated.
        if (UpperBound)
        {
            if (comparison < 0)
            {
                return Source.Rows.GetEnumerator();
            }
            return ConcatWith(other);
        }
        if (comparison > 0)
        {
            return Source.Rows.GetEnumerator();
        }
        return ConcatWith(other);
    }

    public override IEnumerator<t> Visit(RangeQuery<t, v> other)
    {
        bool inclusive = Inclusive;
        v bound = Bound.c();
        v lower = other.LowerBound.c();
        v upper = other.UpperBound.c();
        Function<v, bool> filter = ValueFilter;
        Function<v, bool> otherFilter = other.ValueFilter;
        // An empty range adds nothing, so this bound alone is the union.
        if (RangeQuery<t, v>.IsEmptyRange(lower, other.LowerInclusive, upper, other.UpperInclusive))
        {
            return GetEnumerator();
        }
        // The range must reach the bound at its near edge, or the two are disjoint or leave a gap.
        // Touching at an equal value counts only if both sides include it.
        bool edgeInclusive = UpperBound ? other.UpperInclusive : other.LowerInclusive;
        v edge = UpperBound ? upper : lower;
        int comparison = PlanLambda(bound, edge);
        if (comparison == 0)
        {
            if (!(edgeInclusive & inclusive))
            {
                return ConcatWith(other);
            }
        }
        else if (UpperBound ? comparison > 0 : comparison < 0)
        {
            return ConcatWith(other);
        }
        // If the range's far edge goes past the bound, that edge becomes the new bound along with
        // its inclusivity and filter. For example, "above 5" with [3,7] gives "at least 3".
        edgeInclusive = UpperBound ? other.LowerInclusive : other.UpperInclusive;
        edge = UpperBound ? lower : upper;
        comparison = PlanLambda(bound, edge);
        if (comparison == 0)
        {
            if (!inclusive & edgeInclusive)
            {
                bound = edge;
                inclusive = edgeInclusive;
            }
        }
        else if (UpperBound ? comparison > 0 : comparison < 0)
        {
            bound = edge;
            inclusive = edgeInclusive;
            filter = otherFilter;
        }
        if (UpperBound)
        {
            return GetScanner().FindGreater(bound, inclusive, (Func<v, bool>)filter, C1.LiveLinq.Order.Unordered).GetEnumerator();
        }
        return GetScanner().FindLess(bound, inclusive, (Func<v, bool>)filter, C1.LiveLinq.Order.Unordered).GetEnumerator();
    }

    /// <summary>
    /// Once loaded, two opposite bounds with the same order AND into one range. The greater-than
    /// side always supplies the lower end.
    /// </summary>
    public override IndexedQueryBase<t> TryCombine(LiveQueryBase<t> other, LoadState state)
    {
        if (state != LoadState.Loaded)
        {
            return base.TryCombine(other, state);
        }
        BoundQuery<t, v> bound = other as BoundQuery<t, v>;
        if (bound != null && bound.UpperBound != UpperBound && bound.ResultOrder == ResultOrder)
        {
            if (UpperBound)
            {
                return new RangeQuery<t, v>(Source, Bound, Inclusive, bound.Bound, bound.Inclusive, ResultOrder);
            }
            return new RangeQuery<t, v>(Source, bound.Bound, bound.Inclusive, Bound, Inclusive, ResultOrder);
        }
        return base.TryCombine(other, state);
    }
}

internal sealed class RangeQuery<t, v> : KeyedQueryBase<t, v>
{
    public readonly KeyValue<v> LowerBound;
    public readonly KeyValue<v> UpperBound;
    public readonly bool LowerInclusive;
    public readonly bool UpperInclusive;
    private Function<t, bool> predicate;
    private v lastLower;
    private v lastUpper;
    private IndexQuery<t> query;

    public RangeQuery(IndexBinding<t> source, KeyValue<v> lowerBound, bool lowerInclusive, KeyValue<v> upperBound, bool upperInclusive, C1.LiveLinq.Order order) : base(source, order)
    {
        LowerBound = lowerBound;
        UpperInclusive = upperInclusive;
        UpperBound = upperBound;
        LowerInclusive = lowerInclusive;
    }

    public RangeQuery(IndexBinding<t> source, Expression lowerBound, bool lowerInclusive, Expression upperBound, bool upperInclusive, C1.LiveLinq.Order order) : this(source, new KeyValue<v>(lowerBound), lowerInclusive, new KeyValue<v>(upperBound), upperInclusive, order)
    {
    }

    public override Function<t, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                BinaryExpression lower = ComparisonBuilder.e(KeyBody, LowerBound.f, LowerInclusive);
                BinaryExpression upper = ComparisonBuilder.f(KeyBody, UpperBound.f, UpperInclusive);
                predicate = MakeFilter(Expression.AndAlso(lower, upper));
            }
            return predicate;
        }
    }

    public override IndexQuery<t> CreateIndexQuery()
    {
        v lower = LowerBound.c();
        v upper = UpperBound.c();
        if (query == null || !Equals(lower, lastLower) || !Equals(upper, lastUpper))
        {
            query = GetScanner().FindBetween(lower, LowerInclusive, upper, UpperInclusive, (Func<v, bool>)ValueFilter, ResultOrder);
            lastUpper = upper;
            lastLower = lower;
        }
        return query;
    }

    protected override IEnumerator<t> EnumerateAgainst(KeyedQueryBase<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(EqualityQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(MembershipQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(BoundQuery<t, v> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<t> Visit(RangeQuery<t, v> other)
    {
        v lower = LowerBound.c();
        v upper = UpperBound.c();
        v otherLower = other.LowerBound.c();
        v otherUpper = other.UpperBound.c();
        // Empty ranges are settled first so that they never take part in the overlap tests below.
        if (IsEmptyRange(lower, LowerInclusive, upper, UpperInclusive))
        {
            if (IsEmptyRange(otherLower, other.LowerInclusive, otherUpper, other.UpperInclusive))
            {
                return EmptyEnumerator<t>.Instance;
            }
            return other.GetEnumerator();
        }
        if (IsEmptyRange(otherLower, other.LowerInclusive, otherUpper, other.UpperInclusive))
        {
            return GetEnumerator();
        }
        int lowerToOtherUpper = PlanLambda(lower, otherUpper);
        int upperToOtherLower = PlanLambda(upper, otherLower);
        // Ranges that are disjoint, or that touch at a value either side excludes, are
        // concatenated. Otherwise they overlap, and one scan from the smaller lower end to the
        // larger upper end covers both.
        if (lowerToOtherUpper < 0)
        {
            if (upperToOtherLower < 0)
            {
                return ConcatWith(other);
            }
            if (upperToOtherLower == 0 && (!UpperInclusive || !other.LowerInclusive))
            {
                return ConcatWith(other);
            }
        }
        else
        {
            if (lowerToOtherUpper > 0)
            {
                return ConcatWith(other);
            }
            if (!LowerInclusive || !other.UpperInclusive)
            {
                return ConcatWith(other);
            }
        }
        bool mergedLowerInclusive;
        v mergedLower = PickBound(lower, LowerInclusive, otherLower, other.LowerInclusive, true, out mergedLowerInclusive);
        bool mergedUpperInclusive;
        v mergedUpper = PickBound(upper, UpperInclusive, otherUpper, other.UpperInclusive, false, out mergedUpperInclusive);
        // The filters of both ranges are dropped here, so the merged scan relies on the bounds
        // alone.
        return GetScanner().FindBetween(mergedLower, mergedLowerInclusive, mergedUpper, mergedUpperInclusive, null, MergeOrder(other)).GetEnumerator();
    }

    /// <summary>
    /// Lower above upper is empty, and so are equal ends unless both are inclusive: (5,5] is empty,
    /// [5,5] holds the key 5.
    /// </summary>
    public static bool IsEmptyRange(v lower, bool lowerInclusive, v upper, bool upperInclusive)
    {
        int comparison = PlanLambda(lower, upper);
        if (comparison != 0)
        {
            return comparison > 0;
        }
        return !lowerInclusive || !upperInclusive;
    }

    /// <summary>
    /// With lower true the smaller value wins. For upper the comparison is negated, so the larger
    /// wins. On a tie the bound is inclusive if either side is: [3 and (3 give [3.
    /// </summary>
    private static v PickBound(v first, bool firstInclusive, v second, bool secondInclusive, bool lower, out bool inclusive)
    {
        int comparison = PlanLambda(first, second);
        if (!lower)
        {
            comparison *= -1;
        }
        v result;
        if (comparison == 0)
        {
            result = first;
            inclusive = secondInclusive | firstInclusive;
        }
        else if (comparison < 0)
        {
            result = first;
            inclusive = firstInclusive;
        }
        else
        {
            result = second;
            inclusive = secondInclusive;
        }
        return result;
    }

    public override IEnumerator<t> Visit(IndexedContainsQuery<t, v> other)
    {
        return other.Visit(this);
    }
}
