/*
 * Wraps a key selector so one key can both order LINQ sequences and compare items directly, with a
 * single flag choosing the direction. The flag is exposed through IsDescending, which OrderBy,
 * ThenBy, Compare and Order all read; when it is true they sort by key in ascending order,
 * otherwise in descending order. Keys are compared with the default comparer for V, created once
 * in the constructor.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Expressions;

internal sealed class OrderKey2<T, V> : FunctionKeyAccessor<T, V>, IKeyComparer<T>, IIndexable<T>, IComparer<T>, IKeyComponent<T>, IKeyComponent
{
    private readonly IComparer<V> comparer;
    private readonly bool ascending;
    private IComparer<object> untypedComparer;

    IComparer<object> IKeyComparer<T>.Comparer {
        get {
            if (untypedComparer == null) {
                // Built on first access and cached; each object key is projected through a cast to
                // V, so callers must pass V-typed keys.
                untypedComparer = comparer.Project((object x) => (V)x);
            }
            return untypedComparer;
        }
    }

    public bool IsDescending {
        get { return ascending; }
    }

    public Order Order {
        get { return IsDescending ? Order.Ascending : Order.Descending; }
    }

    public OrderKey2(Function<T, V> keySelector, bool ascending)
        : base(keySelector)
    {
        this.ascending = ascending;
        this.comparer = ComparerExtensions.GetDefaultComparer<V>(true, CultureInfo.CurrentCulture);
    }

    public IOrderedEnumerable<T> OrderBy(IEnumerable<T> source)
    {
        if (IsDescending) {
            return source.OrderBy(KeyFunction.AsDelegate());
        } else {
            return source.OrderByDescending(KeyFunction.AsDelegate());
        }
    }

    public IOrderedEnumerable<T> ThenBy(IOrderedEnumerable<T> source)
    {
        if (IsDescending) {
            return source.ThenBy(KeyFunction.AsDelegate());
        } else {
            return source.ThenByDescending(KeyFunction.AsDelegate());
        }
    }

    public int Compare(T x, T y)
    {
        int result = comparer.Compare(KeyFunction.Invoke(x), KeyFunction.Invoke(y));
        // With IsDescending false the sign is flipped, e.g. keys 3 and 5 give -1 from the comparer
        // and 1 from this method.
        if (!IsDescending) {
            result *= -1;
        }
        return result;
    }

    IKeyComponent IKeyComponent.Clone(LambdaExpression newKeySelector, Order order) {
        return this;
    }

    LambdaExpression IKeyComponent.KeySelector {
        get { return KeyFunction.Expression; }
    }

    object IKeyComponent.ToOrderKey()
    {
        return this;
    }
}
