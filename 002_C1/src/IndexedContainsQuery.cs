/*
 * Finds items whose key is one of the values that ValueSource yields, by handing that collection
 * to the scanner's FindKeys. Predicate builds its row filter once, by calling ContainsMethod on
 * the collection expression with the key body, and keeps it. CreateIndexQuery reads the collection
 * again on each call and rebuilds its cached index query only when a different collection instance
 * comes back. EnumerateAgainst passes the other query back to its own Visit overload, and each
 * Visit overload then merges the two queries on the same key.
 */
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

/// <summary>
/// An index query that matches items whose key is contained in a collection of values.
/// The collection is re-evaluated each time the query is run.
/// </summary>
internal sealed class IndexedContainsQuery<T, TKey> : KeyedQueryBase<T, TKey>
{
    public readonly MethodInfo ContainsMethod;
    public readonly KeyValue<IEnumerable<TKey>> ValueSource;

    /// <summary>
    /// Built on the first read of Predicate and never reset; both fields it depends on are
    /// readonly.
    /// </summary>
    Function<T, bool> cachedCondition;
    IndexQuery<T> cachedQuery;
    /// <summary>
    /// Compared by reference, not by contents, so if ValueSource returns the same instance again,
    /// cachedQuery is reused as is.
    /// </summary>
    IEnumerable<TKey> lastCollection;

    public IndexedContainsQuery(IndexBinding<T> source, KeyValue<IEnumerable<TKey>> predicate, MethodInfo containsMethod, Order order)
        : base(source, order)
    {
        this.ValueSource = predicate;
        this.ContainsMethod = containsMethod;
    }

    public IndexedContainsQuery(IndexBinding<T> source, Expression expression, MethodInfo containsMethod, Order order)
        : this(source, new KeyValue<IEnumerable<TKey>>(expression), containsMethod, order)
    {
    }

    public override Function<T, bool> Predicate
    {
        get
        {
            // Expression.Call with an instance argument calls ContainsMethod as an instance method
            // on the collection expression, with the item's key body as its only argument;
            // MakeFilter turns that call into the item predicate.
            if (cachedCondition == null)
                cachedCondition = MakeFilter(System.Linq.Expressions.Expression.Call(ValueSource.Function, ContainsMethod, KeyBody));

            return cachedCondition;
        }
    }

    public override IndexQuery<T> CreateIndexQuery()
    {
        var collection = ValueSource.Value(); 
        if (cachedQuery == null || collection != lastCollection)
        {
            cachedQuery = GetScanner().FindKeys(collection, ResultOrder);
            lastCollection = collection;
        }
        return cachedQuery;
    }

    protected override IEnumerator<T> EnumerateAgainst(KeyedQueryBase<T, TKey> other)
    {
        // Second half of the dispatch: the other query picks the Visit overload that matches this
        // query's concrete type.
        return other.Visit(this); 
    }

    public override IEnumerator<T> Visit(IndexedContainsQuery<T, TKey> other)
    {
        // Collects this query's values with duplicates removed.
        HashSet<TKey> chosen = new HashSet<TKey>();
        foreach (TKey item in ValueSource.Value())
        {
            chosen.Add(item);
        }
        HashSet<TKey> uncovered = new HashSet<TKey>(chosen);

        // Count the number of different values
        int duplicates = 0, all = 0;
        // chosen.Add returns false when an item is already in this query's set or has already
        // appeared earlier in the other list, so repeats within the other list also count as
        // duplicates.
        foreach (TKey item in other.ValueSource.Value())
        {
            all ++;
            if (!chosen.Add(item)) duplicates ++;
            uncovered.Remove(item);
        }

        // No value of the other list was in this set or repeated, so the two key sets are disjoint
        // and their results can simply be joined. Example: this {1,2}, other {3,4}.
        if (duplicates == 0)
        {
            // New list is distinct from old list
            return ConcatWith(other);
        }
        // Every value of this query also occurs in the other list. Example: this {1,2}, other
        // {1,2,3} gives duplicates 2 and all 3, so the other query's results are returned.
        if (uncovered.Count == 0)
        {
            if (all >= duplicates)
                return other.GetEnumerator();
        }
        else
        {
            // Example: this {1,2,3}, other {1,2} gives duplicates 2, all 2 and uncovered {3}, so
            // this query's results are returned.
            if (all <= duplicates)
                return GetEnumerator();
        }
        
        // By this point chosen holds the union of both lists. Example: this {1,2}, other {2,3}
        // looks up {1,2,3} once.
        return GetScanner().FindKeys(chosen, MergeOrder(other)).GetEnumerator();
    }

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
        TKey bound = other.Bound.Value();
        List<TKey> keysNotInNew = new List<TKey>();
        foreach (TKey key in ValueSource.Value())
        {
            // Each of this query's keys is compared with the bound through PlanLambda, and the
            // bound's direction and inclusiveness decide which test applies.
            int comparison = PlanLambda(key, bound);
            bool keysOutsideNewRange;
            if (other.UpperBound)
            {
                if (other.Inclusive) 
                    keysOutsideNewRange = comparison >= 0;
                else 
                    keysOutsideNewRange = comparison > 0;
            }
            else
            {
                if (other.Inclusive) 
                    keysOutsideNewRange = comparison <= 0;
                else 
                    keysOutsideNewRange = comparison < 0;
            }

            if (!keysOutsideNewRange)
                keysNotInNew.Add(key);
        }
        // If no key was collected, the bound query's results alone are returned.
        if (keysNotInNew.Count == 0)
        {
            return other.GetEnumerator();
        }

        return Sequence.Concat<T>(GetScanner().FindKeys(keysNotInNew, MergeOrder(other)), other.GetEnumerator());
    }

    public override IEnumerator<T> Visit(RangeQuery<T, TKey> other)
    {
        TKey lower = other.LowerBound.Value();
        TKey upper = other.UpperBound.Value();

        List<TKey> keysNotInNew = new List<TKey>();
        // Thresholds on the comparison result: a key is inside at the lower end when compare(key,
        // lower) is at least 0 (inclusive) or at least 1 (exclusive). At the upper end,
        // compare(key, upper) must be at most 0 (inclusive) or at most -1 (exclusive). Example:
        // with an exclusive lower bound, a key equal to it compares as 0, which is less than 1, so
        // it is collected.
        int lowerBound = other.LowerInclusive ? 0 : 1;
        int upperBound = other.UpperInclusive ? 0 : -1;
        
        foreach (TKey key in ValueSource.Value())
        {
            if (PlanLambda(key, lower) < lowerBound || PlanLambda(key, upper) > upperBound)
            {
                // This key is not inside the new range
                keysNotInNew.Add(key);
            }
        }
        if (keysNotInNew.Count == 0)
        {
            return other.GetEnumerator();
        }
        
        // Keys outside the range are looked up through the index and come before the range's own
        // results.
        return Sequence.Concat<T>(GetScanner().FindKeys(keysNotInNew, MergeOrder(other)), other.GetEnumerator());
    }
}
