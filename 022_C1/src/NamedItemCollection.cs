/// <summary>
/// Keeps a name-to-index map beside the list so IndexOfName avoids a linear scan.
/// </summary>
internal class NamedItemCollection : System.Collections.ObjectModel.Collection<CellStyle>
{
    private System.Collections.Generic.Dictionary<string, int> indexByName;

    internal NamedItemCollection()
    {
        indexByName = new System.Collections.Generic.Dictionary<string, int>();
    }

    public int IndexOfName(string a)
    {
        // An unknown name gives -1 rather than an exception.
        if (indexByName.ContainsKey(a))
        {
            return indexByName[a];
        }

        return -1;
    }

    protected override void InsertItem(int a, CellStyle b)
    {
        string luv = b.luv;
        base.InsertItem(a, b);
        // With a duplicate name, the index already in the map is kept.
        if (!indexByName.ContainsKey(luv))
        {
            indexByName.Add(luv, a);
        }
    }

    protected override void SetItem(int a, CellStyle b)
    {
        string luv = base.Items[a].luv;
        if (indexByName.ContainsKey(luv))
        {
            indexByName.Remove(luv);
        }

        base.SetItem(a, b);
        // Dictionary.Add throws ArgumentException if another item already holds the new name.
        indexByName.Add(b.luv, a);
    }

    protected override void RemoveItem(int a)
    {
        string luv = base.Items[a].luv;
        base.RemoveItem(a);
        if (indexByName.ContainsKey(luv))
        {
            indexByName.Remove(luv);
        }
    }

    protected override void ClearItems()
    {
        // The map is cleared along with the list so no stale index survives.
        base.ClearItems();
        indexByName.Clear();
    }
}
