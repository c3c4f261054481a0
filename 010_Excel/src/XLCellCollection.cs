/*
 * Collects the formatting entries of the book's cells and keeps the references inside them correct
 * as sheets change. RebuildFromOtherSheets first refills the list from every sheet but one. The
 * update and shift methods then walk that list, adjust both the Rules and RulesToSave lists of
 * each entry, set the Collections change flag and clear the cached rules to save. The row and
 * column shifts also move pivot addresses and only touch entries that have no sheet scope or
 * belong to the given sheet.
 */
using System;
using System.Collections.ObjectModel;
using C1.WPF.Excel;

/// <summary>
/// Represents the list of entries gathered from the cells of a book.
/// </summary>
internal class XLCellCollection : Collection<XLFormattingEntry>
{
    internal C1XLBook book;

    internal XLCellCollection(C1XLBook book)
    {
        this.book = book;
    }

    public C1XLBook Book
    {
        get
        {
            return book;
        }
    }

    internal void RebuildFromOtherSheets(XLSheet excludingSheet)
    {
        // The list is rebuilt from scratch, so entries gathered on an earlier call do not remain.
        Clear();
        for (int i = 0; i < book.Sheets.Count; i++)
        {
            var sheet = book.Sheets[i];
            // Cells on the excluded sheet add nothing.
            if (sheet != excludingSheet)
            {
                for (int j = 0; j < sheet.Rows.Count; j++)
                {
                    var row = sheet.Rows[j];
                    // Null rows, rows with no cell list and null cells are skipped.
                    if (row != null)
                    {
                        int nCells = row.Cells != null ? row.Cells.Count : 0;
                        if (nCells > 0)
                        {
                            for (int k = 0; k < nCells; k++)
                            {
                                var cell = row.Cells[k];
                                if (cell != null)
                                {
                                    if (cell.Formatting != null)
                                    {
                                        // Nothing checks for duplicates, so a formatting shared by
                                        // several cells is added once for each cell.
                                        Add(cell.Formatting);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    internal void UpdateReferencesOnRemove(XLSheet sheet, int index)
    {
        if (book.Sheets.IndexOf(sheet) >= book.Sheets.Count)
        {
            return;
        }

        // Every entry is visited whatever its sheet scope; AdjustSheetIndex is given the sheet and
        // index to work from.
        for (int i = 0; i < Count; i++)
        {
            foreach (var rule in this[i].Rules)
            {
                rule.AdjustSheetIndex(sheet, index);
            }
            foreach (var rule in this[i].RulesToSave)
            {
                rule.AdjustSheetIndex(sheet, index);
            }
            // Both sets of rules changed, so the entry is flagged and its cached rules to save are
            // cleared.
            this[i].AbstractChanged |= XLStoreFlags.Collections;
            this[i]._cachedRulesToSave = null;
        }
    }

    internal void ShiftRowReferences(XLSheet sheet, int rowIndex, int count)
    {
        // A start row at or beyond the sheet's row count shifts nothing.
        if (rowIndex >= sheet.Rows.Count)
        {
            return;
        }

        for (int i = 0; i < Count; i++)
        {
            // Entries with no sheet scope are treated as book-wide and shifted along with those
            // scoped to this sheet.
            if (this[i].SheetScope == null || sheet == this[i].SheetScope)
            {
                foreach (var rule in this[i].Rules)
                {
                    rule.ShiftRowsOnInsert(sheet, rowIndex, count);
                }
                foreach (var rule in this[i].RulesToSave)
                {
                    rule.ShiftRowsOnInsert(sheet, rowIndex, count);
                }
                if (this[i].UsedPivotAddress)
                {
                    if (this[i].UsedPivotMultipleAddresses)
                    {
                        foreach (var pivotItem in this[i].Ranges.Items)
                        {
                            // The test uses <=, so a pivot row equal to rowIndex moves too. For
                            // example, with rowIndex 5 and count 2, row 5 becomes 7 while row 4
                            // stays put.
                            if (rowIndex <= pivotItem.Row)
                            {
                                pivotItem.Row += count;
                            }
                        }
                    }
                    // The pivot area row follows the same rule as the single addresses.
                    if (rowIndex <= this[i]._pivotAreaRow)
                    {
                        this[i]._pivotAreaRow += count;
                    }
                }
                this[i].AbstractChanged |= XLStoreFlags.Collections;
                this[i]._cachedRulesToSave = null;
            }
        }
    }

    internal void ShiftColumnReferences(XLSheet sheet, int colIndex, int count)
    {
        // A start column at or beyond the sheet's column count shifts nothing.
        if (colIndex >= sheet.Columns.Count)
        {
            return;
        }

        for (int i = 0; i < Count; i++)
        {
            if (this[i].SheetScope == null || sheet == this[i].SheetScope)
            {
                foreach (var rule in this[i].Rules)
                {
                    rule.ShiftColumnsOnInsert(sheet, colIndex, count);
                }
                foreach (var rule in this[i].RulesToSave)
                {
                    rule.ShiftColumnsOnInsert(sheet, colIndex, count);
                }
                if (this[i].UsedPivotAddress)
                {
                    if (this[i].UsedPivotMultipleAddresses)
                    {
                        foreach (var pivotItem in this[i].Ranges.Items)
                        {
                            // As with rows, a column equal to colIndex moves. For example, with
                            // colIndex 3 and count 1, column 3 becomes 4.
                            if (colIndex <= pivotItem.Column)
                            {
                                pivotItem.Column += count;
                            }
                        }
                    }
                    if (colIndex <= this[i]._pivotAreaCol)
                    {
                        this[i]._pivotAreaCol += count;
                    }
                }
                this[i].AbstractChanged |= XLStoreFlags.Collections;
                this[i]._cachedRulesToSave = null;
            }
        }
    }
}
