/*
 * Wraps a plain sequence as an observable source that never raises change events, so a fixed
 * sequence can go wherever an IObservableSource is required; enumeration passes straight through
 * to the wrapped sequence each time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;

internal class EnumerableObservableSource<T> : IObservableSource<T>
{
    private readonly IEnumerable<T> _innerEnumerable;

    public EnumerableObservableSource(IEnumerable<T> innerEnumerable)
    {
        _innerEnumerable = innerEnumerable;
    }
    /// <summary>
    /// Wraps an empty sequence, so enumerating this instance yields nothing.
    /// </summary>
    public EnumerableObservableSource()
        : this(Enumerable.Empty<T>())
    {
    }

    #region IObservableSource<T> Events

    /// <summary>
    /// Handlers are accepted and discarded, so subscribers are never told of any change.
    /// </summary>
    public event EventHandler<SourceChangeEventArgs<T>> Changed
    {
        add { }
        remove { }
    }

    #endregion

    #region IObservableSource<T> Members

    public void EnableItemOrdinals()
    {
    }

    public bool SupportsItemOrdinals
    {
        get { return true; }
    }

    #endregion

    #region IEnumerable<T> Members

    public IEnumerator<T> GetEnumerator()
    {
        return _innerEnumerable.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    bool IObservableSource<T>.IsDeletedStateAvailable
    {
        get { return DeletedState<T>.IsDeletedStateSupported(); }
    }

    /// <summary>
    /// Returns null rather than a factory for new items.
    /// </summary>
    Func<T> IObservableSource<T>.CreateNew
    {
        get { return null; }
    }
}
