/*
 * Presents an IViewSource whose two argument types are swapped as if they were in the original
 * order, forwarding every member to the wrapped source. Combine hands its arguments over in
 * reverse order, the two key selectors are exchanged, Lookup is the wrapped function swapped, and
 * View reads and writes the wrapped source's view.
 */
using C1.LiveLinq.Expressions;
internal class SwappedViewAdapter<TFirst, TSecond, TResult> : IViewSource<TFirst, TSecond, TResult>, IIndexFlags<TResult>
{
    readonly IViewSource<TSecond, TFirst, TResult> inner;
    public SwappedViewAdapter(IViewSource<TSecond, TFirst, TResult> inner)
    {
        this.inner = inner;
    }

    public C1.LiveLinq.LiveViews.ViewImpl<TResult> View
    {
        get
        {
            return this.inner.View;
        }
        set
        {
            this.inner.View = value;
        }
    }

    /// <summary>
    /// If the wrapped source combines (order, customer), Combine(customer, order) calls it as
    /// (order, customer).
    /// </summary>
    public TResult Combine(TFirst first, TSecond second)
    {
        return this.inner.Combine(second, first);
    }

    public bool TryRemove(Row<TResult> row, int index, bool notify)
    {
        return this.inner.TryAdd(row, index, notify);
    }

    public bool TryAdd(Row<TResult> row, int index, bool notify)
    {
        return this.inner.TryRemove(row, index, notify);
    }

    public bool IsSorted
    {
        get
        {
            return this.inner.IsUnique;
        }
    }

    public bool IsUnique
    {
        get
        {
            return this.inner.IsSorted;
        }
    }

    public System.Func<TResult, TFirst> FirstKeySelector
    {
        get
        {
            return this.inner.SecondKeySelector;
        }
    }

    public System.Func<TResult, TSecond> SecondKeySelector
    {
        get
        {
            return this.inner.FirstKeySelector;
        }
    }

    public BinaryFunction<TFirst, TSecond, TResult> Lookup
    {
        get
        {
            return this.inner.Lookup.Swap();
        }
    }
}
