/// <summary>
/// Keeps cell styles in list order plus a name-to-position map, so IndexOfName is a lookup rather
/// than a scan. Each override changes the list through the base class, then updates the map and
/// shifts stored positions to keep them matching the list.
/// </summary>
internal class NamedItemCollection : System.Collections.ObjectModel.Collection<CellStyle>
{
    private System.Collections.Generic.Dictionary<string, int> indexByName;

    internal NamedItemCollection()
    {
        indexByName = new System.Collections.Generic.Dictionary<string, int>();
    }

    public int IndexOfName(string name)
    {
        if (indexByName.ContainsKey(name))
        {
            return indexByName[name];
        }

        return -1;
    }

    protected override void InsertItem(int index, CellStyle item)
    {
        string name = item.Name;
        base.InsertItem(index, item);
        // Shift before storing the new name so it is not moved itself: with A at 0 and B at 1,
        // inserting C at 1 moves B to 2, then stores C at 1.
        ShiftIndices(index, 1);
        if (!indexByName.ContainsKey(name))
        {
            indexByName.Add(name, index);
        }
    }

    protected override void SetItem(int index, CellStyle item)
    {
        string name = base.Items[index].Name;
        if (indexByName.ContainsKey(name))
        {
            indexByName.Remove(name);
        }

        base.SetItem(index, item);
        indexByName.Add(item.Name, index);
    }

    protected override void RemoveItem(int index)
    {
        string name = base.Items[index].Name;
        base.RemoveItem(index);
        if (indexByName.ContainsKey(name))
        {
            indexByName.Remove(name);
        }

        // Only positions after the removed slot move down by one.
        ShiftIndices(index + 1, -1);
    }

    private void ShiftIndices(int from, int delta)
    {
        // Copies the keys because the loop assigns into the dictionary while walking it.
        foreach (string k in new System.Collections.Generic.List<string>(indexByName.Keys))
        {
            if (indexByName[k] >= from)
            {
                indexByName[k] += delta;
            }
        }
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        indexByName.Clear();
    }
}
