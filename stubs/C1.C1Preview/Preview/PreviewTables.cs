// Stand-in for the preview engine's table (outside code): the table object, its cells, user cell
// groups and row/column groups, with the members the row and column classes (TableVector.cs) call.
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Preview.Scripting;

namespace C1.C1Preview
{
    /// <summary>A table cell: its row, column and content.</summary>
    public class TableCell
    {
        internal TableCell(RenderTable table, int row, int col)
        {
            Table = table;
            Row = row;
            Col = col;
        }

        public RenderTable Table { get; private set; }

        public int Row { get; internal set; }

        public int Col { get; internal set; }

        public RenderObject RenderObject { get; set; }

        public string Text { get; set; }
    }

    /// <summary>
    /// The cells of a table by row and column; the indexer creates a missing cell. Insert and Delete
    /// move the cells after the inserted or deleted rows and columns.
    /// </summary>
    public class TableCellCollection
    {
        private readonly RenderTable _table;
        private readonly Dictionary<long, TableCell> _cells = new Dictionary<long, TableCell>();

        internal TableCellCollection(RenderTable table)
        {
            _table = table;
        }

        private static long Key(int row, int col)
        {
            return ((long)row << 32) | (uint)col;
        }

        public TableCell this[int row, int col]
        {
            get
            {
                TableCell cell;
                if (!_cells.TryGetValue(Key(row, col), out cell))
                {
                    cell = new TableCell(_table, row, col);
                    _cells[Key(row, col)] = cell;
                }
                return cell;
            }
        }

        private void Move(Func<TableCell, bool> remove, Action<TableCell> shift)
        {
            List<TableCell> cells = new List<TableCell>(_cells.Values);
            _cells.Clear();
            foreach (TableCell cell in cells)
            {
                if (remove(cell))
                    continue;
                shift(cell);
                _cells[Key(cell.Row, cell.Col)] = cell;
            }
        }

        /// <summary>Inserts rowCount rows at row and colCount columns at col.</summary>
        public void Insert(int row, int rowCount, int col, int colCount)
        {
            Move(c => false, c =>
            {
                if (rowCount > 0 && c.Row >= row) c.Row += rowCount;
                if (colCount > 0 && c.Col >= col) c.Col += colCount;
            });
        }

        /// <summary>Deletes rowCount rows at row and colCount columns at col.</summary>
        public void Delete(int row, int rowCount, int col, int colCount)
        {
            Move(c => (rowCount > 0 && c.Row >= row && c.Row < row + rowCount) || (colCount > 0 && c.Col >= col && c.Col < col + colCount),
                c =>
                {
                    if (rowCount > 0 && c.Row >= row + rowCount) c.Row -= rowCount;
                    if (colCount > 0 && c.Col >= col + colCount) c.Col -= colCount;
                });
        }

        /// <summary>The number of columns (Width) and rows (Height) the cells take.</summary>
        public Size GetRightBottomBounds()
        {
            int cols = 0;
            int rows = 0;
            foreach (TableCell cell in _cells.Values)
            {
                cols = Math.Max(cols, cell.Col + 1);
                rows = Math.Max(rows, cell.Row + 1);
            }
            return new Size(cols, rows);
        }
    }

    /// <summary>The user-defined cell groups of a table (cells styled together).</summary>
    public class UserCellGroupCollection : TableCellCollection
    {
        internal UserCellGroupCollection(RenderTable table)
            : base(table)
        {
        }
    }

    /// <summary>A group of table rows or columns: its range, style and data binding.</summary>
    public class TableVectorGroup
    {
        public TableVectorGroup(int start, int count)
        {
            Start = start;
            Count = count;
            Style = Style.Create(this);
        }

        public int Start { get; internal set; }

        public int Count { get; internal set; }

        public Style Style { get; private set; }

        public C1DataBinding DataBinding { get; set; }

        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        /// <summary>Gives the rows or columns of the group a style property value (by property id).</summary>
        public void SetPropValue(int propId, object value)
        {
            _values[propId] = value;
        }

        internal bool TryGetPropValue(int propId, out object value)
        {
            return _values.TryGetValue(propId, out value);
        }
    }

    /// <summary>The row or column groups of a table.</summary>
    public class TableVectorGroupCollection : List<TableVectorGroup>
    {
        /// <summary>The end of the last group.</summary>
        internal int GetBound()
        {
            int bound = 0;
            foreach (TableVectorGroup group in this)
                bound = Math.Max(bound, group.Start + group.Count);
            return bound;
        }

        /// <summary>The data binding of the innermost group holding the row or column.</summary>
        internal C1DataBinding GetDataBinding(int ordinal)
        {
            C1DataBinding binding = null;
            foreach (TableVectorGroup group in this)
            {
                if (ordinal >= group.Start && ordinal < group.Start + group.Count && group.DataBinding != null)
                    binding = group.DataBinding;
            }
            return binding;
        }

        /// <summary>
        /// The style property value a row or column takes from the groups holding it (the last group
        /// added that holds it and has the property wins); null when none has it.
        /// </summary>
        internal object GetTableVectorPropertyValue(int ordinal, int propId, IScriptContext ctx)
        {
            object result = null;
            foreach (TableVectorGroup group in this)
            {
                object value;
                if (ordinal >= group.Start && ordinal < group.Start + group.Count && group.TryGetPropValue(propId, out value))
                    result = value;
            }
            return result;
        }

        /// <summary>Moves the groups after position down by count.</summary>
        internal void AddVectorsAndReorder(int position, int count)
        {
            foreach (TableVectorGroup group in this)
            {
                if (group.Start >= position)
                    group.Start += count;
                else if (group.Start + group.Count > position)
                    group.Count += count;
            }
        }

        /// <summary>Removes count rows or columns at position from the groups.</summary>
        internal void RemoveVectorsAndReorder(int position, int count)
        {
            int removedEnd = position + (long)count > int.MaxValue ? int.MaxValue : position + count;
            for (int i = Count - 1; i >= 0; i--)
            {
                TableVectorGroup group = this[i];
                int end = group.Start + group.Count;
                int removedBefore = Math.Max(0, Math.Min(group.Start, removedEnd) - position);
                int overlap = Math.Max(0, Math.Min(end, removedEnd) - Math.Max(group.Start, position));
                group.Start -= Math.Min(removedBefore, group.Start);
                group.Count -= overlap;
                if (group.Count <= 0)
                    RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A table: its rows and columns (TableRowCollection, TableColCollection), cells, groups and the
    /// defaults its rows and columns fall back on.
    /// </summary>
    public class RenderTable : RenderObject
    {
        private readonly List<RenderTableFragment> _fragments = new List<RenderTableFragment>();

        public RenderTable()
        {
            Cells = new TableCellCollection(this);
            UserCellGroups = new UserCellGroupCollection(this);
            RowGroups = new TableVectorGroupCollection();
            ColGroups = new TableVectorGroupCollection();
            Rows = new TableRowCollection(this);
            Cols = new TableColCollection(this);
            RowsSplitBehavior = SplitBehaviorEnum.SplitIfNeeded;
            ColsSplitBehavior = SplitBehaviorEnum.Never;
        }

        public TableCellCollection Cells { get; private set; }

        public UserCellGroupCollection UserCellGroups { get; private set; }

        public TableVectorGroupCollection RowGroups { get; private set; }

        public TableVectorGroupCollection ColGroups { get; private set; }

        public TableRowCollection Rows { get; private set; }

        public TableColCollection Cols { get; private set; }

        public TableSizingModeEnum RowSizingMode { get; set; }

        public TableSizingModeEnum ColumnSizingMode { get; set; }

        public SplitBehaviorEnum RowsSplitBehavior { get; set; }

        public SplitBehaviorEnum ColsSplitBehavior { get; set; }

        public C1DataBinding DataBinding { get; set; }

        /// <summary>The fragments the table was laid out in, with their row/column positions.</summary>
        internal List<RenderTableFragment> Fragments
        {
            get { return _fragments; }
        }

        internal C1DataBinding GetActiveDataBinding()
        {
            return DataBinding;
        }

        /// <summary>
        /// The fragment showing the row (its first when several) and the row's top and height in it;
        /// false when the table is not laid out.
        /// </summary>
        internal bool GetRenderedRowLocation(int row, int count, ref RenderTableFragment fragment, ref double y, ref double height)
        {
            if (_fragments.Count == 0)
                return false;
            fragment = _fragments[0];
            height = fragment.FragmentLogicalHeight / Math.Max(1, Rows.Count);
            y = row * height;
            height *= count;
            return true;
        }

        internal bool GetRenderedColLocation(int col, int count, ref RenderTableFragment fragment, ref double x, ref double width)
        {
            if (_fragments.Count == 0)
                return false;
            fragment = _fragments[0];
            width = fragment.FragmentLogicalFirstWidth / Math.Max(1, Cols.Count);
            x = col * width;
            width *= count;
            return true;
        }
    }
}
