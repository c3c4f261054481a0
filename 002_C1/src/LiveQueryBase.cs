/*
 * Builds and runs index-backed query nodes over rows of T, and works out how two nodes over one
 * key type can be enumerated together without scanning every row. LiveQueryBase supplies
 * enumeration, planning of subindex bindings for key selectors, and a TryCombine hook that returns
 * null when no merge applies. IndexedQueryBase ties a node to an IndexBinding and a requested
 * order, and the keyed subclasses cache the IndexQuery they last built, rebuilding it only when
 * the evaluated key values change. Dispatch and EnumerateAgainst form a double dispatch: each
 * concrete node calls other.Visit(this), so the Visit overload for the pair of node kinds decides
 * whether to return one side, concatenate disjoint sides, widen into one scan, or fall back to a
 * distinct union.
 */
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

/// <summary>
/// Base of every query node; it enumerates rows of T and exposes the filter it stands for as
/// Predicate.
/// </summary>
internal abstract class LiveQueryBase<T> : IOrderedSequence<T>, IEnumerable<T>, IEnumerable
{
    public abstract Function<T, bool> Predicate { get; }

    public abstract IEnumerator<T> GetEnumerator();

    /// <summary>
    /// Returns a binding for a subindex matching the selector, or an unavailable binding when none
    /// exists; temporary is passed through to the lookup.
    /// </summary>
    protected abstract IndexBinding<T> BuildSource(LambdaExpression selector, bool temporary);

    internal CultureInfo QueryCulture
    {
        get { return CultureInfo.CurrentCulture; }
    }

    /// <summary>
    /// Null here means the node promises no row order; indexed nodes report the order of their
    /// IndexQuery instead.
    /// </summary>
    public virtual OrderSpec<T> Order
    {
        get { return null; }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Plans a binding for a key selector. A string-typed selector is rejected with
    /// QueryOptimizationException when its index definition's Locale differs from
    /// CultureInfo.CurrentCulture, since string ordering and equality depend on culture;
    /// unavailable bindings skip this check and are returned as they are.
    /// </summary>
    public IndexBinding<T> PlanLambda(LambdaExpression selector, bool temporary)
    {
        IndexBinding<T> binding = BuildSource(selector, temporary);
        if (!binding.IsUnavailable && selector.Body.Type == typeof(string) && binding.Definition.Locale != CultureInfo.CurrentCulture)
        {
            throw new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.e, binding.Definition));
        }
        return binding;
    }

    /// <summary>
    /// Accepts either a lambda or a bare body. A bare body is wrapped into a lambda over a new
    /// parameter of type T named x, with Replace given a test that matches parameter nodes, and the
    /// result is then planned the same way as a lambda.
    /// </summary>
    public IndexBinding<T> PlanExpression(Expression expression, bool temporary)
    {
        LambdaExpression lambda = expression as LambdaExpression;
        if (lambda == null)
        {
            ParameterExpression parameter = Expression.Parameter(typeof(T), "x");
            lambda = Expression.Lambda(ExpressionExtensions.Replace(expression, e => e.NodeType == ExpressionType.Parameter, parameter), parameter);
        }
        return PlanLambda(lambda, temporary);
    }

    public virtual void Invalidate()
    {
    }

    /// <summary>
    /// Yields every row of this node, then every row of the other, without removing duplicates; the
    /// Visit methods here call it where their checks show the two results share no key.
    /// </summary>
    protected IEnumerator<T> ConcatWith(LiveQueryBase<T> other)
    {
        return Sequence.Concat<T>(GetEnumerator(), other.GetEnumerator());
    }

    /// <summary>
    /// Returning null means no merged node could be formed; subclasses override it for the load
    /// states they handle.
    /// </summary>
    public virtual IndexedQueryBase<T> TryCombine(LiveQueryBase<T> other, LoadState state)
    {
        return null;
    }

    protected LiveQueryBase()
    {
    }
}

/// <summary>
/// Query node served by an index: Source is the index binding and ResultOrder is the order
/// requested from the scanner.
/// </summary>
internal abstract class IndexedQueryBase<T> : LiveQueryBase<T>
{
    public readonly IndexBinding<T> Source;
    public readonly C1.LiveLinq.Order ResultOrder;

    public abstract Type KeyType { get; }

    public abstract IndexQuery<T> CreateIndexQuery();

    public abstract IEnumerator<T> Dispatch(IndexedQueryBase<T> other);

    public Expression KeyBody
    {
        get { return Source.Definition.KeySelector.Body; }
    }

    /// <summary>
    /// Builds or reuses the index query just to read its order.
    /// </summary>
    public override OrderSpec<T> Order
    {
        get { return CreateIndexQuery().Order; }
    }

    protected C1.LiveLinq.Order MergeOrder(IndexedQueryBase<T> other)
    {
        return UnifyOrder(other.ResultOrder);
    }

    /// <summary>
    /// Two nodes keep a shared order only if both asked for the same one; any two different orders
    /// give Unordered, since one merged scan cannot honour both.
    /// </summary>
    protected C1.LiveLinq.Order UnifyOrder(C1.LiveLinq.Order order)
    {
        if (order != ResultOrder)
        {
            return C1.LiveLinq.Order.Unordered;
        }
        return order;
    }

    protected IndexedQueryBase(IndexBinding<T> source, C1.LiveLinq.Order order)
    {
        Source = source;
        ResultOrder = order;
    }

    public override IEnumerator<T> GetEnumerator()
    {
        return CreateIndexQuery().GetEnumerator();
    }

    /// <summary>
    /// Looks up a subindex already registered on this node's index definition, returning Empty when
    /// there is none. FindExisting may change isTemporary through ref, and the binding records that
    /// result; its factory builds this node's IndexQuery and narrows it to the subindex only when
    /// invoked.
    /// </summary>
    protected sealed override IndexBinding<T> BuildSource(LambdaExpression selector, bool temporary)
    {
        bool isTemporary = temporary;
        Subindex<T> subindex = Source.Definition.Subindexes.FindExisting(selector, ref isTemporary);
        if (subindex == null)
        {
            return IndexBinding<T>.Empty;
        }
        return new IndexBinding<T>(() => CreateIndexQuery().Subindex(subindex), subindex, this, isTemporary, Source.Definition.Subindexes);
    }

    /// <summary>
    /// Drops the source binding through RemoveIfTemporary, which acts only on bindings created as
    /// temporary.
    /// </summary>
    public override void Invalidate()
    {
        Source.RemoveIfTemporary();
    }

    /// <summary>
    /// Binds the body to the key selector's own parameter, so bodies built from KeyBody resolve
    /// against the same row parameter.
    /// </summary>
    protected Function<T, bool> MakeFilter(Expression body)
    {
        return new Function<T, bool>(body, Source.Definition.KeySelector.Parameters[0]);
    }
}

/// <summary>
/// Query node whose index key has type TKey; it adds value filtering and the Visit overloads that
/// pair nodes of the same key type.
/// </summary>
internal abstract class KeyedQueryBase<T, TKey> : IndexedQueryBase<T>
{
    /// <summary>
    /// Extra test on key values, ANDed in by TryCombine once loaded; bound and range scans hand it
    /// to the scanner, and the equality node tests its key with it before enumerating.
    /// </summary>
    public Function<TKey, bool> ValueFilter;

    protected abstract IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other);

    protected KeyedQueryBase(IndexBinding<T> source, C1.LiveLinq.Order order) : base(source, order)
    {
    }

    /// <summary>
    /// Orders keys by Comparer&lt;TKey&gt;.Default: negative, zero or positive as x is below, equal
    /// to or above y.
    /// </summary>
    protected static int PlanLambda(TKey x, TKey y)
    {
        return Comparer<TKey>.Default.Compare(x, y);
    }

    protected static bool Equals(TKey x, TKey y)
    {
        return EqualityComparer<TKey>.Default.Equals(x, y);
    }

    /// <summary>
    /// Fallback for pairs with no special rule: Enumerable.Union yields this node's rows, then the
    /// other's, skipping any row already yielded under EqualityComparer&lt;T&gt;.Default.
    /// </summary>
    private IEnumerator<T> UnionWith(IEnumerable<T> other)
    {
        return Enumerable.Union<T>(this, other).GetEnumerator();
    }

    /// <summary>
    /// Entry of the double dispatch; the other node is cast to the same key type, then its concrete
    /// type selects the Visit overload that runs.
    /// </summary>
    public sealed override IEnumerator<T> Dispatch(IndexedQueryBase<T> other)
    {
        KeyedQueryBase<T, TKey> keyed = other as KeyedQueryBase<T, TKey>;
        return EnumerateKeyed(keyed);
    }

    public IEnumerator<T> EnumerateKeyed(KeyedQueryBase<T, TKey> other)
    {
        return EnumerateAgainst(other);
    }

    /// <summary>
    /// Default pairings; concrete nodes override the ones they can answer more cheaply than a
    /// distinct union.
    /// </summary>
    public virtual IEnumerator<T> Visit(EqualityQuery<T, TKey> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<T> Visit(MembershipQuery<T, TKey> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<T> Visit(BoundQuery<T, TKey> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        return UnionWith(other);
    }

    public virtual IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        return UnionWith(other);
    }

    /// <summary>
    /// The scanner is cast with as, so a factory producing a scanner for another key type gives
    /// null here.
    /// </summary>
    protected IIndexScanner<T, TKey> GetScanner()
    {
        return Source.ScannerFactory() as IIndexScanner<T, TKey>;
    }

    public static KeyValue<TKey> ToConstant(Expression expression)
    {
        return ExpressionExtensions.ToConst<TKey>(expression);
    }

    public sealed override Type KeyType
    {
        get { return typeof(TKey); }
    }

    /// <summary>
    /// Acts only once the load state is Loaded: the other node's predicate is rewritten as a test
    /// on this index's key through InvertSubstitution, and when that succeeds it is ANDed into
    /// ValueFilter and this node stands for both. If the rewrite gives null, no merge is made.
    /// </summary>
    public override IndexedQueryBase<T> TryCombine(LiveQueryBase<T> other, LoadState state)
    {
        if (state != LoadState.Loaded)
        {
            return base.TryCombine(other, state);
        }
        LambdaExpression filter = Lambda.InvertSubstitution(other.Predicate.Expression, Source.Definition.KeySelector);
        if (filter == null)
        {
            return base.TryCombine(other, state);
        }
        ValueFilter = ExpressionExtensions.AndAlso<TKey>(ValueFilter, filter as Expression<Func<TKey, bool>>);
        return this;
    }
}

/// <summary>
/// Rows whose index key equals one key value, which is evaluated afresh on each use.
/// </summary>
internal sealed class EqualityQuery<T, TKey> : KeyedQueryBase<T, TKey>
{
    public readonly KeyValue<TKey> Key;
    private Function<T, bool> predicate;
    /// <summary>
    /// Cached scan and the key value it was built for; Find reuses them while the evaluated key
    /// stays equal.
    /// </summary>
    private IndexQuery<T> query;
    private TKey queryKey;

    public EqualityQuery(IndexBinding<T> source, KeyValue<TKey> key) : base(source, C1.LiveLinq.Order.Unordered)
    {
        Key = key;
    }

    public EqualityQuery(IndexBinding<T> source, Expression key) : this(source, new KeyValue<TKey>(key))
    {
    }

    /// <summary>
    /// Built once as KeyBody == Key.Body over the key selector's parameter, then cached.
    /// </summary>
    public override Function<T, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                predicate = MakeFilter(Expression.Equal(KeyBody, Key.Body));
            }
            return predicate;
        }
    }

    /// <summary>
    /// Gives the plain index lookup; ValueFilter is applied in GetEnumerator, not here.
    /// </summary>
    public override IndexQuery<T> CreateIndexQuery()
    {
        TKey key = Key.GetValue();
        return Find(key);
    }

    /// <summary>
    /// Keys 5 then 5 reuse one scan; a later 6 builds a new scan and records 6 as the cached key.
    /// </summary>
    private IndexQuery<T> Find(TKey key)
    {
        if (query == null || !Equals(key, queryKey))
        {
            query = GetScanner().Find(key);
            queryKey = key;
        }
        return query;
    }

    public override IEnumerator<T> GetEnumerator()
    {
        TKey key = Key.GetValue();
        // When a combined value filter rejects the current key, no row can match, so the scan is
        // skipped and an empty enumerator returned.
        if (ValueFilter != null && !ValueFilter.Invoke(key))
        {
            return EmptyEnumerator<T>.Instance;
        }
        return Find(key).GetEnumerator();
    }

    /// <summary>
    /// Hands this node to the other's Visit, so the other side's overload for EqualityQuery runs.
    /// </summary>
    protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(EqualityQuery<T, TKey> other)
    {
        // Different keys select disjoint rows, so both are concatenated; the same key means one
        // scan already yields the union.
        if (!Equals(Key.GetValue(), other.Key.GetValue()))
        {
            return ConcatWith(other);
        }
        return GetEnumerator();
    }

    public override IEnumerator<T> Visit(MembershipQuery<T, TKey> other)
    {
        TKey key = Key.GetValue();
        // If the key is among the membership's keys, the membership already includes every row of
        // this node.
        foreach (KeyValue<TKey> entry in other.Entries)
        {
            if (Equals(key, entry.GetValue()))
            {
                return other.GetEnumerator();
            }
        }
        return ConcatWith(other);
    }

    public override IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        TKey key = Key.GetValue();
        // Same test against each value the contains node's ValueSource yields.
        foreach (TKey value in other.ValueSource.GetValue())
        {
            if (Equals(key, value))
            {
                return other.GetEnumerator();
            }
        }
        return ConcatWith(other);
    }

    public override IEnumerator<T> Visit(BoundQuery<T, TKey> other)
    {
        // Covered means the key itself passes the bound. With UpperBound set, the bound node keeps
        // keys greater than its bound, so key 5 against an inclusive bound of 3 compares positive
        // and is covered; key 2 is not, and the disjoint results are concatenated.
        int comparison = PlanLambda(Key.GetValue(), other.Bound.GetValue());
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

    public override IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        // The key must lie between the range ends, honouring each end's inclusivity; key 3 against
        // (3, 7] fails the lower test and is concatenated, while key 7 passes both and the range
        // alone is returned.
        int lowerComparison = PlanLambda(Key.GetValue(), other.LowerBound.GetValue());
        if (other.LowerInclusive ? lowerComparison < 0 : lowerComparison <= 0)
        {
            return ConcatWith(other);
        }
        int upperComparison = PlanLambda(Key.GetValue(), other.UpperBound.GetValue());
        if (other.UpperInclusive ? upperComparison > 0 : upperComparison >= 0)
        {
            return ConcatWith(other);
        }
        return other.GetEnumerator();
    }

    /// <summary>
    /// Acts during Loading only, and only against a node on the same index definition: two
    /// equalities become a new membership of both keys, and an equality joins an existing
    /// membership. Other states and nodes go to the keyed base.
    /// </summary>
    public override IndexedQueryBase<T> TryCombine(LiveQueryBase<T> other, LoadState state)
    {
        if (state != LoadState.Loading)
        {
            return base.TryCombine(other, state);
        }
        KeyedQueryBase<T, TKey> keyed = other as KeyedQueryBase<T, TKey>;
        if (keyed != null && object.ReferenceEquals(keyed.Source.Definition, Source.Definition))
        {
            EqualityQuery<T, TKey> equality = keyed as EqualityQuery<T, TKey>;
            if (equality != null)
            {
                return MergeWith(equality);
            }
            MembershipQuery<T, TKey> membership = keyed as MembershipQuery<T, TKey>;
            if (membership != null)
            {
                return AbsorbInto(membership);
            }
        }
        return base.TryCombine(other, state);
    }

    /// <summary>
    /// Mutates the given membership by appending this key, then returns it as the combined node.
    /// </summary>
    public MembershipQuery<T, TKey> AbsorbInto(MembershipQuery<T, TKey> other)
    {
        other.AddKey(Key);
        return other;
    }

    public MembershipQuery<T, TKey> MergeWith(EqualityQuery<T, TKey> other)
    {
        // The new membership uses this node's Source and is unordered; this key comes first, the
        // other's second.
        MembershipQuery<T, TKey> membership = new MembershipQuery<T, TKey>(Source, Key, C1.LiveLinq.Order.Unordered);
        membership.AddKey(other.Key);
        return membership;
    }
}

/// <summary>
/// Rows whose key equals any of a list of key values; the list may hold duplicates.
/// </summary>
internal sealed class MembershipQuery<T, TKey> : KeyedQueryBase<T, TKey>
{
    public readonly LinkedList<KeyValue<TKey>> Keys;
    private Function<T, bool> predicate;
    /// <summary>
    /// Last evaluated key values, parallel to Keys; together with query they let CreateIndexQuery
    /// skip a rebuild while no key value changes.
    /// </summary>
    private TKey[] keyValues;
    private IndexQuery<T> query;

    public IEnumerable<KeyValue<TKey>> Entries
    {
        get { return Keys; }
    }

    /// <summary>
    /// Every cache is reset, since the value array length, the predicate and the scan all depend on
    /// the list.
    /// </summary>
    public void AddKey(KeyValue<TKey> key)
    {
        Keys.AddLast(key);
        query = null;
        keyValues = null;
        predicate = null;
    }

    public override Function<T, bool> Predicate
    {
        get
        {
            // ORs one equality per key in list order, so keys 1 and 2 give key == 1 || key == 2.
            if (predicate == null)
            {
                Expression keyBody = KeyBody;
                Expression body = null;
                for (LinkedListNode<KeyValue<TKey>> node = Keys.First; node != null; node = node.Next)
                {
                    BinaryExpression equal = Expression.Equal(keyBody, node.Value.Body);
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

    public MembershipQuery(IndexBinding<T> source, KeyValue<TKey> key, C1.LiveLinq.Order order) : base(source, order)
    {
        Keys = new LinkedList<KeyValue<TKey>>();
        Keys.AddLast(key);
    }

    public MembershipQuery(IndexBinding<T> source, Expression key, C1.LiveLinq.Order order) : this(source, new KeyValue<TKey>(key), order)
    {
    }

    /// <summary>
    /// Sizes the value array to Keys.Count; AddKey clears it, so its length matches the list
    /// whenever it is reused.
    /// </summary>
    public override IndexQuery<T> CreateIndexQuery()
    {
        if (keyValues == null)
        {
            keyValues = new TKey[Keys.Count];
        }
        // First run, or first run after AddKey: every key is evaluated and one scan is built for
        // all of them.
        if (query == null)
        {
            int position = 0;
            foreach (KeyValue<TKey> key in Entries)
            {
                keyValues[position++] = key.GetValue();
            }
            return query = GetScanner().FindKeys(keyValues, ResultOrder);
        }
        // Later runs re-evaluate each key; any changed value drops the scan, but the loop still
        // stores every current value before the single rebuild.
        int index = 0;
        foreach (KeyValue<TKey> key in Entries)
        {
            TKey previous = keyValues[index];
            TKey current = key.GetValue();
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

    protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(EqualityQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// The set gathers this node's keys, and shared counts how many of this node's distinct keys
    /// the other node also holds. With none shared, the two results are disjoint and can be concatenated.
    /// </summary>
    public override IEnumerator<T> Visit(MembershipQuery<T, TKey> other)
    {
        // values ends as the union of both key sets and is what a combined scan asks for; own
        // exists only so each of this node's distinct values is counted once.
        HashSet<TKey> values = new HashSet<TKey>();
        foreach (KeyValue<TKey> key in Entries)
        {
            values.Add(key.GetValue());
        }
        HashSet<TKey> own = new HashSet<TKey>(values);
        int shared = 0;
        foreach (KeyValue<TKey> key in other.Entries)
        {
            TKey value = key.GetValue();
            values.Add(value);
            if (own.Remove(value))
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
            // Reached when the other node's entry count does not exceed the shared count, which
            // means each of its entries is one of this node's keys; this {1,2,3} with other {2,3}
            // gives shared 2, so this node alone covers both.
            return GetEnumerator();
        }
        // Partial overlap, such as {1,2} with {2,5}: one scan for {1,2,5}, keeping an order only
        // if both asked for the same one.
        return GetScanner().FindKeys(values, MergeOrder(other)).GetEnumerator();
    }

    public override IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        // Same scheme as the membership pairing, except the other side's values come from
        // ValueSource and otherCount counts every value it yields, duplicates included.
        HashSet<TKey> values = new HashSet<TKey>();
        foreach (KeyValue<TKey> key in Entries)
        {
            values.Add(key.GetValue());
        }
        HashSet<TKey> own = new HashSet<TKey>(values);
        int shared = 0;
        int otherCount = 0;
        foreach (TKey value in other.ValueSource.GetValue())
        {
            otherCount++;
            values.Add(value);
            if (own.Remove(value))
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

    public override IEnumerator<T> Visit(BoundQuery<T, TKey> other)
    {
        TKey bound = other.Bound.GetValue();
        // Collects this node's key values that fail the bound. Rows for those keys lie outside the
        // bound node's result, so a scan for just them can be concatenated with it without
        // overlap.
        List<TKey> uncovered = new List<TKey>(Keys.Count);
        foreach (KeyValue<TKey> key in Entries)
        {
            TKey value = key.GetValue();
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
        // Every key passes the bound, so the bound node alone covers the union.
        if (uncovered.Count == 0)
        {
            return other.GetEnumerator();
        }
        return Sequence.Concat<T>(GetScanner().FindKeys(uncovered, MergeOrder(other)), other.GetEnumerator());
    }

    public override IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        TKey lower = other.LowerBound.GetValue();
        TKey upper = other.UpperBound.GetValue();
        List<TKey> uncovered = new List<TKey>(Keys.Count);
        // Turns inclusivity into limits on the compare result: an exclusive lower end needs at
        // least 1, an inclusive one at least 0, and the upper end allows at most 0 when inclusive
        // or at most -1 when exclusive. Against (3, 7], key 3 gives 0 below 1 and is kept as
        // uncovered, while key 7 passes.
        int lowerLimit = !other.LowerInclusive ? 1 : 0;
        int upperLimit = other.UpperInclusive ? 0 : -1;
        foreach (KeyValue<TKey> key in Entries)
        {
            TKey value = key.GetValue();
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
        return Sequence.Concat<T>(GetScanner().FindKeys(uncovered, MergeOrder(other)), other.GetEnumerator());
    }

    /// <summary>
    /// Set with equality is handed to the equality side, which adds its key to this set. Set with
    /// set on the same index appends the other's keys here, and duplicate keys are kept in the list.
    /// </summary>
    public override IndexedQueryBase<T> TryCombine(LiveQueryBase<T> other, LoadState state)
    {
        if (state != LoadState.Loading)
        {
            return base.TryCombine(other, state);
        }
        EqualityQuery<T, TKey> equality = other as EqualityQuery<T, TKey>;
        if (equality != null)
        {
            // Hands off to the equality node, which appends its key to this membership when both
            // share an index definition.
            return equality.TryCombine(this, state);
        }
        MembershipQuery<T, TKey> membership = other as MembershipQuery<T, TKey>;
        if (membership != null && object.ReferenceEquals(membership.Source.Definition, Source.Definition))
        {
            AddAll(membership);
            return this;
        }
        return base.TryCombine(other, state);
    }

    /// <summary>
    /// Keys are appended one at a time through AddKey, so the caches are reset on each.
    /// </summary>
    private void AddAll(MembershipQuery<T, TKey> other)
    {
        foreach (KeyValue<TKey> key in other.Keys)
        {
            AddKey(key);
        }
    }
}

/// <summary>
/// Rows whose key lies on one side of a single bound. With UpperBound set, keys greater than Bound
/// are kept through FindGreater; with it clear, keys less than Bound through FindLess.
/// </summary>
internal sealed class BoundQuery<T, TKey> : KeyedQueryBase<T, TKey>, IActivatable
{
    public readonly KeyValue<TKey> Bound;
    public readonly bool Inclusive;
    public readonly bool UpperBound;
    private Function<T, bool> predicate;
    private TKey lastValue;
    private IndexQuery<T> query;

    /// <summary>
    /// Reports the UpperBound flag.
    /// </summary>
    bool IActivatable.IsActive
    {
        get { return UpperBound; }
    }

    public override Function<T, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                predicate = MakeFilter(Expression.MakeBinary(ComparisonKind, KeyBody, Bound.Body));
            }
            return predicate;
        }
    }

    /// <summary>
    /// Maps the two flags to the operator used in Predicate; UpperBound with Inclusive gives key
    /// &gt;= bound, neither flag gives key &lt; bound.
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

    public BoundQuery(IndexBinding<T> source, KeyValue<TKey> bound, bool inclusive, bool upperBound, C1.LiveLinq.Order order) : base(source, order)
    {
        Bound = bound;
        UpperBound = upperBound;
        Inclusive = inclusive;
    }

    public BoundQuery(IndexBinding<T> source, Expression bound, bool inclusive, bool upperBound, C1.LiveLinq.Order order) : this(source, new KeyValue<TKey>(bound), inclusive, upperBound, order)
    {
    }

    /// <summary>
    /// Cached per bound value, compared with object.Equals; a new value rebuilds the scan, handing
    /// ValueFilter and ResultOrder to the scanner along with the bound.
    /// </summary>
    public override IndexQuery<T> CreateIndexQuery()
    {
        TKey value = Bound.GetValue();
        if (query == null || !object.Equals(value, lastValue))
        {
            if (UpperBound)
            {
                query = GetScanner().FindGreater(value, Inclusive, (Func<TKey, bool>)ValueFilter, ResultOrder);
            }
            else
            {
                query = GetScanner().FindLess(value, Inclusive, (Func<TKey, bool>)ValueFilter, ResultOrder);
            }
            lastValue = value;
        }
        return query;
    }

    protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// Pairings with equality, membership and contains nodes are answered by those nodes.
    /// </summary>
    public override IEnumerator<T> Visit(EqualityQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(MembershipQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// Union of two single bounds. In the same direction the looser one alone covers both; in
    /// opposite directions, overlapping sides cover every row and separated sides are concatenated.
    /// </summary>
    public override IEnumerator<T> Visit(BoundQuery<T, TKey> other)
    {
        TKey value = Bound.GetValue();
        TKey otherValue = other.Bound.GetValue();
        int comparison = PlanLambda(value, otherValue);
        if (UpperBound == other.UpperBound)
        {
            // Equal bounds in the same direction: the inclusive one is looser, and with equal
            // inclusivity either will do.
            if (comparison == 0)
            {
                if (Inclusive == other.Inclusive || Inclusive)
                {
                    return GetEnumerator();
                }
                return other.GetEnumerator();
            }
            // For greater-than nodes the smaller bound is looser, for less-than nodes the larger;
            // key > 3 covers key > 7.
            if (UpperBound ? comparison < 0 : comparison > 0)
            {
                return GetEnumerator();
            }
            return other.GetEnumerator();
        }
        // Opposite directions meeting at one value: if either side includes it, every row matches;
        // if neither does, only rows whose key equals that value are missing, so key > 5 with key
        // < 5 leaves out key == 5.
        if (comparison == 0)
        {
            if (Inclusive || other.Inclusive)
            {
                return Source.Rows.GetEnumerator();
            }
            ParameterExpression parameter = Expression.Parameter(typeof(T), "x");
            // The filter re-applies the key selector to a fresh parameter and compares the result
            // with a constant holding the bound value.
            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(Expression.NotEqual(Lambda.ExtractBody(Source.Definition.KeySelector, parameter), Expression.Constant(value)), parameter);
            return Source.Rows.Where(filter.Compile()).GetEnumerator();
        }
        // This node keeps greater keys: a bound below the other's less-than bound, such as key > 3
        // with key < 7, overlaps it and covers all rows, while key > 7 with key < 3 gives disjoint
        // results.
        if (UpperBound)
        {
            if (comparison < 0)
            {
                return Source.Rows.GetEnumerator();
            }
            return ConcatWith(other);
        }
        // Mirror case for a less-than node: key < 7 with key > 3 covers all rows.
        if (comparison > 0)
        {
            return Source.Rows.GetEnumerator();
        }
        return ConcatWith(other);
    }

    /// <summary>
    /// Union of this bound with a range as one scan in this node's direction, widened to the
    /// range's far end when the range reaches past the bound. An empty range adds nothing, so this
    /// node alone is returned.
    /// </summary>
    public override IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        bool inclusive = Inclusive;
        TKey bound = Bound.GetValue();
        TKey lower = other.LowerBound.GetValue();
        TKey upper = other.UpperBound.GetValue();
        Function<TKey, bool> filter = ValueFilter;
        Function<TKey, bool> otherFilter = other.ValueFilter;
        if (RangeQuery<T, TKey>.IsEmptyRange(lower, other.LowerInclusive, upper, other.UpperInclusive))
        {
            return GetEnumerator();
        }
        // First the range end facing this node's kept side, which is its upper end for a
        // greater-than node. A bound beyond that end, or touching it without both being inclusive,
        // leaves the two disjoint, as with key > 10 and [2, 5], or key > 5 and [2, 5].
        bool edgeInclusive = UpperBound ? other.UpperInclusive : other.LowerInclusive;
        TKey edge = UpperBound ? upper : lower;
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
        // Then the far end, the range's lower end for a greater-than node. When the range starts
        // before the bound, as with key >= 4 and [2, 6], the scan starts at 2 with the range's
        // inclusivity and value filter; at an equal value only the inclusivity can widen.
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
        // The widened scan is requested unordered.
        if (UpperBound)
        {
            return GetScanner().FindGreater(bound, inclusive, (Func<TKey, bool>)filter, C1.LiveLinq.Order.Unordered).GetEnumerator();
        }
        return GetScanner().FindLess(bound, inclusive, (Func<TKey, bool>)filter, C1.LiveLinq.Order.Unordered).GetEnumerator();
    }

    /// <summary>
    /// Once loaded, two opposite bounds on the same index with the same order AND into one range. The greater-than
    /// side always supplies the lower end.
    /// </summary>
    public override IndexedQueryBase<T> TryCombine(LiveQueryBase<T> other, LoadState state)
    {
        if (state != LoadState.Loaded)
        {
            return base.TryCombine(other, state);
        }
        BoundQuery<T, TKey> bound = other as BoundQuery<T, TKey>;
        if (bound != null && bound.UpperBound != UpperBound && bound.ResultOrder == ResultOrder && object.ReferenceEquals(bound.Source.Definition, Source.Definition))
        {
            if (UpperBound)
            {
                return new RangeQuery<T, TKey>(Source, Bound, Inclusive, bound.Bound, bound.Inclusive, ResultOrder);
            }
            return new RangeQuery<T, TKey>(Source, bound.Bound, bound.Inclusive, Bound, Inclusive, ResultOrder);
        }
        return base.TryCombine(other, state);
    }
}

/// <summary>
/// Rows whose key lies between two bounds, each end inclusive or exclusive.
/// </summary>
internal sealed class RangeQuery<T, TKey> : KeyedQueryBase<T, TKey>
{
    public readonly KeyValue<TKey> LowerBound;
    public readonly KeyValue<TKey> UpperBound;
    public readonly bool LowerInclusive;
    public readonly bool UpperInclusive;
    private Function<T, bool> predicate;
    private TKey lastLower;
    private TKey lastUpper;
    private IndexQuery<T> query;

    public RangeQuery(IndexBinding<T> source, KeyValue<TKey> lowerBound, bool lowerInclusive, KeyValue<TKey> upperBound, bool upperInclusive, C1.LiveLinq.Order order) : base(source, order)
    {
        LowerBound = lowerBound;
        UpperInclusive = upperInclusive;
        UpperBound = upperBound;
        LowerInclusive = lowerInclusive;
    }

    public RangeQuery(IndexBinding<T> source, Expression lowerBound, bool lowerInclusive, Expression upperBound, bool upperInclusive, C1.LiveLinq.Order order) : this(source, new KeyValue<TKey>(lowerBound), lowerInclusive, new KeyValue<TKey>(upperBound), upperInclusive, order)
    {
    }

    /// <summary>
    /// ANDs a lower and an upper comparison built by ComparisonBuilder from KeyBody, each bound and
    /// its inclusivity; the result is cached after first use.
    /// </summary>
    public override Function<T, bool> Predicate
    {
        get
        {
            if (predicate == null)
            {
                BinaryExpression lower = ComparisonBuilder.GreaterThan(KeyBody, LowerBound.Body, LowerInclusive);
                BinaryExpression upper = ComparisonBuilder.LessThan(KeyBody, UpperBound.Body, UpperInclusive);
                predicate = MakeFilter(Expression.AndAlso(lower, upper));
            }
            return predicate;
        }
    }

    /// <summary>
    /// Cached while both evaluated ends stay equal; a change to either end rebuilds the FindBetween
    /// scan with ValueFilter and ResultOrder.
    /// </summary>
    public override IndexQuery<T> CreateIndexQuery()
    {
        TKey lower = LowerBound.GetValue();
        TKey upper = UpperBound.GetValue();
        if (query == null || !Equals(lower, lastLower) || !Equals(upper, lastUpper))
        {
            query = GetScanner().FindBetween(lower, LowerInclusive, upper, UpperInclusive, (Func<TKey, bool>)ValueFilter, ResultOrder);
            lastUpper = upper;
            lastLower = lower;
        }
        return query;
    }

    protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// Pairings with equality, membership and bound nodes are answered by those nodes.
    /// </summary>
    public override IEnumerator<T> Visit(EqualityQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(MembershipQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    public override IEnumerator<T> Visit(BoundQuery<T, TKey> other)
    {
        return other.Visit(this);
    }

    /// <summary>
    /// Union of two ranges: an empty side yields the other, or nothing if both are empty; disjoint
    /// ranges are concatenated, and overlapping ranges, or ranges touching at a value both include,
    /// become one scan over their span.
    /// </summary>
    public override IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        TKey lower = LowerBound.GetValue();
        TKey upper = UpperBound.GetValue();
        TKey otherLower = other.LowerBound.GetValue();
        TKey otherUpper = other.UpperBound.GetValue();
        if (IsEmptyRange(lower, LowerInclusive, upper, UpperInclusive))
        {
            if (IsEmptyRange(otherLower, other.LowerInclusive, otherUpper, other.UpperInclusive))
            {
                return EmptyEnumerator<T>.Instance;
            }
            return other.GetEnumerator();
        }
        if (IsEmptyRange(otherLower, other.LowerInclusive, otherUpper, other.UpperInclusive))
        {
            return GetEnumerator();
        }
        // The ranges are disjoint when one lies wholly below the other, or they meet at one value
        // that either side excludes; [1, 3] and (3, 6] meet at 3, which the second excludes, so
        // they are concatenated, while [1, 5] and [3, 8] overlap.
        int lowerToOtherUpper = PlanLambda(lower, otherUpper);
        int upperToOtherLower = PlanLambda(upper, otherLower);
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
        // The merged span takes the smaller lower end and the larger upper end, so [1, 5] with [3,
        // 8] scans [1, 8].
        TKey mergedLower = PickBound(lower, LowerInclusive, otherLower, other.LowerInclusive, true, out mergedLowerInclusive);
        bool mergedUpperInclusive;
        TKey mergedUpper = PickBound(upper, UpperInclusive, otherUpper, other.UpperInclusive, false, out mergedUpperInclusive);
        return GetScanner().FindBetween(mergedLower, mergedLowerInclusive, mergedUpper, mergedUpperInclusive, null, MergeOrder(other)).GetEnumerator();
    }

    /// <summary>
    /// A range is empty if its lower end is above its upper end, or the ends are equal and either
    /// is exclusive; [4, 4] holds 4 while [4, 4) holds nothing.
    /// </summary>
    public static bool IsEmptyRange(TKey lower, bool lowerInclusive, TKey upper, bool upperInclusive)
    {
        int comparison = PlanLambda(lower, upper);
        if (comparison != 0)
        {
            return comparison > 0;
        }
        return !lowerInclusive || !upperInclusive;
    }

    /// <summary>
    /// Chooses the looser of two ends. For lower ends the smaller wins; for upper ends the
    /// comparison is negated so the larger wins, so upper ends 5 and 8 compare negative, become
    /// positive, and 8 is chosen. On a tie the first value is kept, inclusive if either end is.
    /// </summary>
    private static TKey PickBound(TKey first, bool firstInclusive, TKey second, bool secondInclusive, bool lower, out bool inclusive)
    {
        int comparison = PlanLambda(first, second);
        if (!lower)
        {
            comparison *= -1;
        }
        TKey result;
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

    /// <summary>
    /// The contains node answers this pairing.
    /// </summary>
    public override IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        return other.Visit(this);
    }
}
