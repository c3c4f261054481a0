// Stand-in for the workbook engine's sheet list (outside code).
using System.Collections.Generic;

/// <summary>
/// The sheets of a workbook, in order; IndexOf finds a sheet's position by sheet or by name.
/// </summary>
internal class RowCollection
{
    private readonly ColorPalette _book;
    private readonly List<Worksheet> _sheets = new List<Worksheet>();

    internal RowCollection(ColorPalette book)
    {
        _book = book;
    }

    /// <summary>Number of sheets.</summary>
    internal int Count
    {
        get { return _sheets.Count; }
    }

    internal Worksheet this[int index]
    {
        get { return _sheets[index]; }
    }

    /// <summary>Adds a new sheet with the given name to the book.</summary>
    internal Worksheet Add(string name)
    {
        Worksheet sheet = new Worksheet(_book, name);
        _sheets.Add(sheet);
        return sheet;
    }

    internal int IndexOf(Worksheet sheet)
    {
        return _sheets.IndexOf(sheet);
    }

    /// <summary>Position of the sheet with this name (case-insensitive), or -1.</summary>
    internal int IndexOf(string name)
    {
        for (int i = 0; i < _sheets.Count; i++)
        {
            if (string.Equals(_sheets[i].Name, name, System.StringComparison.OrdinalIgnoreCase))
                return i;
        }
        return -1;
    }
}
