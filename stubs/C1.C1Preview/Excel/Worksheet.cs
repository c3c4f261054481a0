// Stand-in for the workbook engine's worksheet (outside code): a named sheet holding its cells.
using System.Collections.Generic;
using C1.C1Excel;

/// <summary>
/// A sheet of a workbook: Workbook is its book, Name its name, FindCell finds a cell without creating it and
/// the indexer creates it; MergedCells lists the merged ranges.
/// </summary>
internal class Worksheet
{
    private readonly Dictionary<long, Cell> _cells = new Dictionary<long, Cell>();
    private readonly List<CellRange> _merged = new List<CellRange>();

    internal Worksheet(ColorPalette book, string name)
    {
        Workbook = book;
        Name = name;
    }

    /// <summary>The workbook that holds the sheet.</summary>
    internal ColorPalette Workbook { get; set; }

    /// <summary>The sheet's name.</summary>
    internal string Name { get; set; }

    /// <summary>The merged cell ranges.</summary>
    internal List<CellRange> MergedCells
    {
        get { return _merged; }
    }

    /// <summary>The cell at row, col, or null when it was never created.</summary>
    internal Cell FindCell(int row, int col)
    {
        Cell cell;
        return _cells.TryGetValue(Key(row, col), out cell) ? cell : null;
    }

    /// <summary>The cell at row, col, created when missing.</summary>
    internal Cell this[int row, int col]
    {
        get
        {
            Cell cell = FindCell(row, col);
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
