using System;
using System.Collections.Generic;

namespace C1.WPF.Excel
{
    /// <summary>
    /// A formatting entry of a cell: its rule formulas, the cells it covers and, for a pivot table
    /// area, the anchor of that area.
    /// </summary>
    internal class XLFormattingEntry
    {
        /// <summary>
        /// Rule formulas as used at run time.
        /// </summary>
        internal List<FormulaToken> Rules = new List<FormulaToken>();

        /// <summary>
        /// Rule formulas as they are written when the book is saved.
        /// </summary>
        internal List<FormulaToken> RulesToSave = new List<FormulaToken>();

        /// <summary>
        /// Encoded <see cref="RulesToSave"/> from the last save; null once the rules change.
        /// </summary>
        internal byte[] _cachedRulesToSave;

        /// <summary>
        /// What changed since the entry was loaded.
        /// </summary>
        internal XLStoreFlags AbstractChanged;

        /// <summary>
        /// Sheet the entry belongs to; null for an entry that applies to the whole book.
        /// </summary>
        internal XLSheet SheetScope;

        /// <summary>
        /// Cells the entry covers.
        /// </summary>
        internal XLFormattingRanges Ranges = new XLFormattingRanges();

        /// <summary>
        /// Whether the entry is anchored to a pivot table area.
        /// </summary>
        internal bool UsedPivotAddress;

        /// <summary>
        /// Whether the pivot area is given by several single cell items.
        /// </summary>
        internal bool UsedPivotMultipleAddresses;

        internal int _pivotAreaRow;
        internal int _pivotAreaCol;
    }

    /// <summary>
    /// The cells a formatting entry covers and the priority of the entry among the entries that
    /// cover the same cell (a lower number wins).
    /// </summary>
    internal class XLFormattingRanges
    {
        internal List<XLFormattingRangeItem> Items = new List<XLFormattingRangeItem>();
        internal int Priority;

        /// <summary>
        /// Returns whether an item covers the cell, and the entry's priority.
        /// </summary>
        internal bool IsCellInRanges(int row, int col, out int priority)
        {
            priority = Priority;
            foreach (XLFormattingRangeItem item in Items)
            {
                if (row >= item.Row && row < item.Row + item.RowCount &&
                    col >= item.Column && col < item.Column + item.ColumnCount)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A block of cells given by its top-left cell and its size.
    /// </summary>
    internal class XLFormattingRangeItem
    {
        internal int Row;
        internal int Column;
        internal int RowCount = 1;
        internal int ColumnCount = 1;
    }
}
