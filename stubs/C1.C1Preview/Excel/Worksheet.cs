// Stand-in for the workbook engine's worksheet (outside code): a named sheet holding its cells.
using System.Collections.Generic;
using C1.C1Excel;

/// <summary>
/// A sheet of a workbook: ghd is its book, el its name, fyc finds a cell without creating it and
/// the indexer creates it; mgh lists the merged ranges.
/// </summary>
internal class Worksheet
{
    private readonly Dictionary<long, Cell> _cells = new Dictionary<long, Cell>();
    private readonly List<CellRange> _merged = new List<CellRange>();

    internal Worksheet(ColorPalette book, string name)
    {
        ghd = book;
        el = name;
    }

    /// <summary>The workbook that holds the sheet.</summary>
    internal ColorPalette ghd { get; set; }

    /// <summary>The sheet's name.</summary>
    internal string el { get; set; }

    /// <summary>The merged cell ranges.</summary>
    internal List<CellRange> mgh
    {
        get { return _merged; }
    }

    /// <summary>The cell at row, col, or null when it was never created.</summary>
    internal Cell fyc(int row, int col)
    {
        Cell cell;
        return _cells.TryGetValue(Key(row, col), out cell) ? cell : null;
    }

    /// <summary>The cell at row, col, created when missing.</summary>
    internal Cell this[int row, int col]
    {
        get
        {
            Cell cell = fyc(row, col);
            if (cell == null)
            {
                cell = new Cell();
                _cells[Key(row, col)] = cell;
            }
            return cell;
        }
    }

    private static long Key(int row, int col)
    {
        return ((long)row << 32) | (uint)col;
    }
}
