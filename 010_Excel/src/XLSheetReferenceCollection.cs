/*
 * Keeps a sheet's formatting entries and finds which one applies to a cell. An entry matches when
 * one of its ranges contains the cell, and the match with the lowest priority number wins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using C1.WPF.Excel;

/// <summary>
/// Represents a collection of entries that belong to a sheet.
/// </summary>
internal class XLSheetReferenceCollection : Collection<XLFormattingEntry>
{
    internal XLSheet sheet;

    internal XLSheetReferenceCollection(XLSheet sheet)
    {
        this.sheet = sheet;
    }

    public XLSheet Sheet
    {
        get
        {
            return sheet;
        }
    }

    public C1XLBook Book
    {
        get
        {
            if (sheet == null)
            {
                return null;
            }
            return sheet.Book;
        }
    }

    public int FindFirstMatch(int row, int col)
    {
        // Maps each priority to the index of the first entry that reported it.
        Dictionary<int, int> priorities = new Dictionary<int, int>();

        int retValue;
        for (int i = 0; i < Count; i++)
        {
            int priority;
            if (this[i].Ranges.IsCellInRanges(row, col, out priority))
            {
                // When two entries report the same priority, the earlier entry's index is kept.
                if (!priorities.ContainsKey(priority))
                {
                    priorities.Add(priority, i);
                }
            }
        }

        // Selects the smallest priority. For example, entries 0, 1 and 2 with priorities 3, 1 and
        // 1 map to {3:0, 1:1}, so the result is 1.
        retValue = int.MaxValue;
        foreach (var key in priorities.Keys)
        {
            retValue = Math.Min(retValue, key);
        }

        if (retValue != int.MaxValue)
        {
            return priorities[retValue];
        }

        // -1 means no entry covers the cell.
        return -1;
    }
}
