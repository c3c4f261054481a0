/*
 * Compares rows with the row's own Equals and GetHashCode, since each row is its own key. The
 * constructor is private, so the static Instance is the only instance.
 */
using System.Collections.Generic;
using C1.LiveLinq.LiveViews;

internal class ViewRowEqualityComparer : IEqualityComparer<ViewRow>
{
    private ViewRowEqualityComparer()
    {
    }

    private ViewRow GetKey(ViewRow row)
    {
        return row;
    }

    public bool Equals(ViewRow x, ViewRow y)
    {
        return object.Equals(GetKey(x), GetKey(y));
    }

    public int GetHashCode(ViewRow obj)
    {
        return GetKey(obj).GetHashCode();
    }

    public static readonly ViewRowEqualityComparer Instance = new ViewRowEqualityComparer();
}
