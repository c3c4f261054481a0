using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace C1.WPF.Excel
{
    /// <summary>
    /// A worksheet: its rows of cells and its columns.
    /// </summary>
    public class XLSheet
    {
        private C1XLBook _book;
        private List<XLRow> _rows = new List<XLRow>();
        private List<XLColumn> _columns = new List<XLColumn>();

        internal XLSheet(C1XLBook book, string name)
        {
            _book = book;
            Name = name;
        }

        /// <summary>
        /// Gets the book that holds this sheet.
        /// </summary>
        public C1XLBook Book
        {
            get { return _book; }
        }

        /// <summary>
        /// Gets the name of the sheet.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the rows of the sheet, up to the last one that holds a cell; rows with no cell are null.
        /// </summary>
        internal List<XLRow> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// Gets the columns of the sheet, up to the last one that holds a cell.
        /// </summary>
        internal List<XLColumn> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// Gets the cell at the given position, creating it (and the rows and columns up to it) if
        /// it does not exist.
        /// </summary>
        internal XLCell this[int row, int col]
        {
            get
            {
                while (_rows.Count <= row)
                    _rows.Add(null);
                while (_columns.Count <= col)
                    _columns.Add(new XLColumn());
                XLRow r = _rows[row] ?? (_rows[row] = new XLRow());
                while (r.Cells.Count <= col)
                    r.Cells.Add(null);
                return r.Cells[col] ?? (r.Cells[col] = new XLCell());
            }
        }

        /// <summary>
        /// Gets the cell at the given position, or null if there is none.
        /// </summary>
        internal XLCell GetCell(int row, int col)
        {
            if (row < 0 || col < 0 || row >= _rows.Count || _rows[row] == null || col >= _rows[row].Cells.Count)
                return null;
            return _rows[row].Cells[col];
        }
    }

    /// <summary>
    /// The sheets of a book.
    /// </summary>
    public class XLSheetCollection : Collection<XLSheet>
    {
        private C1XLBook _book;

        internal XLSheetCollection(C1XLBook book)
        {
            _book = book;
        }

        /// <summary>
        /// Adds a new sheet with the given name.
        /// </summary>
        public XLSheet Add(string name)
        {
            XLSheet sheet = new XLSheet(_book, name);
            Add(sheet);
            return sheet;
        }

        /// <summary>
        /// Gets the index of the sheet with the given name (not case-sensitive), or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
            {
                if (string.Equals(this[i].Name, name, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }
    }

    /// <summary>
    /// A row of a sheet: its cells by column, null where a column has no cell.
    /// </summary>
    internal class XLRow
    {
        internal List<XLCell> Cells = new List<XLCell>();
    }

    /// <summary>
    /// A column of a sheet.
    /// </summary>
    internal class XLColumn
    {
    }

    /// <summary>
    /// A cell: its value, its formula and the formatting entry that applies to it.
    /// </summary>
    internal class XLCell
    {
        internal object Value;
        internal XLFormula Formula;
        internal XLFormattingEntry Formatting;
    }

    /// <summary>
    /// A cell formula as its parsed tokens, in stored order.
    /// </summary>
    internal class XLFormula
    {
        internal FormulaToken[] Tokens;

        internal XLFormula(FormulaToken[] tokens)
        {
            Tokens = tokens;
        }
    }
}
