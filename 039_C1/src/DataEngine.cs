using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using C1.WPF.FlexReport;

/// <summary>
/// A field of the current record, as a script sees it: reading Value gives the field's value in the record the
/// handler is on.
/// </summary>
internal class DataField
{
    private readonly DataHandler _handler;
    private readonly int _column;

    public DataField(DataHandler handler, string name, int column)
    {
        _handler = handler;
        Name = name;
        _column = column;
    }

    public string Name { get; }

    public object Value
    {
        get { return _handler.GetValue(_column); }
    }

    public override string ToString()
    {
        return Convert.ToString(Value);
    }
}

/// <summary>
/// The fields of a data handler, by name (ignoring case).
/// </summary>
internal class DataFieldCollection
{
    public DataFieldCollection(DataHandler handler, DataTable table)
    {
        DataFields = new Dictionary<string, DataField>(StringComparer.OrdinalIgnoreCase);
        if (table != null)
        {
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataFields[table.Columns[i].ColumnName] = new DataField(handler, table.Columns[i].ColumnName, i);
            }
        }
    }

    public Dictionary<string, DataField> DataFields { get; }
}

/// <summary>
/// A cursor over records of a data table. A bookmark is the index of a record in the table; a handler may walk a
/// subset of the records (the records of a group), in its own order.
/// </summary>
internal class DataHandler
{
    private readonly DataTable _table;
    private readonly int[] _bookmarks;
    private int _position;
    private DataFieldCollection _fields;

    public DataHandler(DataTable table) : this(table, AllRows(table))
    {
    }

    public DataHandler(DataTable table, int[] bookmarks)
    {
        _table = table;
        _bookmarks = bookmarks;
    }

    private static int[] AllRows(DataTable table)
    {
        int[] rows = new int[table == null ? 0 : table.Rows.Count];
        for (int i = 0; i < rows.Length; i++)
        {
            rows[i] = i;
        }
        return rows;
    }

    /// <summary>Gets the table the handler walks.</summary>
    public DataTable Table
    {
        get { return _table; }
    }

    /// <summary>Gets the fields of the records.</summary>
    public DataFieldCollection Fields
    {
        get
        {
            if (_fields == null)
            {
                _fields = new DataFieldCollection(this, _table);
            }
            return _fields;
        }
    }

    /// <summary>Gets the number of records.</summary>
    public int Count
    {
        get { return _bookmarks.Length; }
    }

    /// <summary>Gets whether the handler has no records.</summary>
    public bool Empty
    {
        get { return _bookmarks.Length == 0; }
    }

    public void MoveFirst()
    {
        _position = 0;
    }

    public void MoveNext()
    {
        if (_position < _bookmarks.Length)
        {
            _position++;
        }
    }

    /// <summary>Moves to the last record (or past the end when there is none).</summary>
    public void MoveLast()
    {
        _position = _bookmarks.Length == 0 ? 0 : _bookmarks.Length - 1;
    }

    /// <summary>Gets whether the handler has moved past the last record.</summary>
    public bool EOF()
    {
        return _position >= _bookmarks.Length;
    }

    /// <summary>Gets the bookmark of the current record, or -1 past the end.</summary>
    public int GetBookmark()
    {
        return EOF() ? -1 : _bookmarks[_position];
    }

    /// <summary>Moves to the record with a bookmark; an unknown bookmark moves past the end.</summary>
    public void SetBookmark(int bookmark)
    {
        int index = Array.IndexOf(_bookmarks, bookmark);
        _position = index < 0 ? _bookmarks.Length : index;
    }

    /// <summary>Gets a field of the current record; null past the end.</summary>
    public object GetValue(int column)
    {
        if (EOF())
        {
            return null;
        }
        return _table.Rows[_bookmarks[_position]][column];
    }

    /// <summary>Creates a handler over some of the records, in the given order.</summary>
    public DataHandler CreateSubset(int[] bookmarks)
    {
        return new DataHandler(_table, bookmarks);
    }

    /// <summary>
    /// Groups the records by the report's group definitions: one level of records per definition, each
    /// record holding the groups of the next level, or the rows at the last level.
    /// </summary>
    public DataContextHolder CreateGroups(GroupDefinition[] definitions, ReportScriptContext context)
    {
        return CreateReportGroups(new GroupList(definitions), context);
    }

    /// <summary>
    /// Groups the records by a list of group definitions, evaluating their expressions in
    /// <paramref name="context"/> with this handler as the current data.
    /// </summary>
    public DataContextHolder CreateReportGroups(GroupList definitions, ReportScriptContext context)
    {
        int saved = GetBookmark();
        DataScope scope = new DataScope2(this, null, null);
        context.PushScope(scope);
        try
        {
            return Group(definitions, 0, _bookmarks, context);
        }
        finally
        {
            context.PopScope();
            SetBookmark(saved);
        }
    }

    private DataContextHolder Group(GroupList definitions, int level, int[] rows, ReportScriptContext context)
    {
        GroupDefinition def = definitions[level];
        CompiledExpression key = context.ParseExpression(def.Expression);
        CompiledExpression sortKey = string.IsNullOrEmpty(def.SortKey) ? key : context.ParseExpression(def.SortKey);
        CompiledExpression filter = context.ParseExpression(def.Filter);

        DataContextHolder holder = new DataContextHolder();
        // The index of each group value's record in holder (and of its rows in members).
        Dictionary<object, int> byValue = new Dictionary<object, int>(new KeyComparer());
        List<List<int>> members = new List<List<int>>();
        foreach (int row in rows)
        {
            SetBookmark(row);
            if (filter != null && !context.EvaluateBoolean(filter.Operand, true))
            {
                continue;
            }
            object value = null;
            if (key != null)
            {
                context.TryEvaluate(key.Operand, null, out value);
            }
            int index;
            if (!byValue.TryGetValue(value ?? DBNull.Value, out index))
            {
                object sortValue = value;
                if (sortKey != null && sortKey != key)
                {
                    context.TryEvaluate(sortKey.Operand, null, out sortValue);
                }
                index = holder.Count;
                byValue.Add(value ?? DBNull.Value, index);
                holder.Add(new DataRecord(holder, value, sortValue));
                members.Add(new List<int>());
            }
            members[index].Add(row);
        }
        for (int i = 0; i < holder.Count; i++)
        {
            int[] groupRows = members[i].ToArray();
            holder[i].Rows = new RowSet(groupRows);
            holder[i].SubGroups = level + 1 < definitions.Count
                ? Group(definitions, level + 1, groupRows, context)
                : holder[i].Rows;
        }
        if (def.Sort != SortEnum.None)
        {
            holder.SortBy(def.Sort == SortEnum.Descending, context);
        }
        return holder;
    }

    /// <summary>
    /// Compares group values so that equal values (numbers of different types, strings) fall in one group.
    /// </summary>
    private class KeyComparer : IEqualityComparer<object>
    {
        public new bool Equals(object a, object b)
        {
            if (C1.WPF.Document.Utils.IsNumber(a) && C1.WPF.Document.Utils.IsNumber(b))
            {
                return C1.WPF.Document.Utils.AsNumber(a) == C1.WPF.Document.Utils.AsNumber(b);
            }
            return object.Equals(a, b);
        }

        public int GetHashCode(object obj)
        {
            return C1.WPF.Document.Utils.IsNumber(obj) ? C1.WPF.Document.Utils.AsNumber(obj).GetHashCode() : obj.GetHashCode();
        }
    }
}

/// <summary>
/// The handlers shared by every report.
/// </summary>
internal static class DataHandlers
{
    /// <summary>A handler with no records, used when a report has no data.</summary>
    public static readonly DataHandler Empty = new DataHandler(null);
}

/// <summary>
/// Keeps the position of a handler while an aggregate walks its records, and restores it when disposed.
/// </summary>
internal class DataCursor : IDisposable
{
    private readonly DataHandler _handler;
    private readonly int _bookmark;

    public DataCursor(DataHandler handler)
    {
        _handler = handler;
        _bookmark = handler.GetBookmark();
    }

    public void Dispose()
    {
        _handler.SetBookmark(_bookmark);
    }
}

/// <summary>
/// The records of a group, by bookmark.
/// </summary>
internal class RowSet
{
    private readonly int[] _bookmarks;

    public RowSet(int[] bookmarks)
    {
        _bookmarks = bookmarks;
    }

    public int[] Bookmarks
    {
        get { return _bookmarks; }
    }

    public virtual int FirstBookmark()
    {
        return _bookmarks.Length == 0 ? -1 : _bookmarks[0];
    }

    public virtual int LastBookmark()
    {
        return _bookmarks.Length == 0 ? -1 : _bookmarks[_bookmarks.Length - 1];
    }

    /// <summary>Gets the bookmark a layout starts from: the first record.</summary>
    public int ToLayoutBookmark()
    {
        return FirstBookmark();
    }
}

/// <summary>
/// One group: its value, its sort value, its records, and the groups of the next level (or its records at the
/// last level).
/// </summary>
internal class DataRecord
{
    public DataRecord(DataContextHolder list, object value, object sortValue)
    {
        List = list;
        Value = value;
        SortValue = sortValue;
    }

    /// <summary>Gets the groups of this level.</summary>
    public DataContextHolder List { get; }

    /// <summary>Gets the group's value.</summary>
    public object Value { get; }

    /// <summary>Gets the value the groups of this level are sorted by.</summary>
    public object SortValue { get; }

    /// <summary>Gets the group's records.</summary>
    public RowSet Rows { get; internal set; }

    /// <summary>Gets the groups of the next level (a <see cref="DataContextHolder"/>), or the records.</summary>
    public RowSet SubGroups { get; internal set; }
}

/// <summary>
/// The groups of one level, in report order; its bookmarks are those of its groups' records.
/// </summary>
internal class DataContextHolder : RowSet, IEnumerable<DataRecord>
{
    private readonly List<DataRecord> _records = new List<DataRecord>();

    public DataContextHolder() : base(new int[0])
    {
    }

    public int Count
    {
        get { return _records.Count; }
    }

    public DataRecord this[int index]
    {
        get { return _records[index]; }
    }

    public void Add(DataRecord record)
    {
        _records.Add(record);
    }

    public int IndexOf(DataRecord record)
    {
        return _records.IndexOf(record);
    }

    public override int FirstBookmark()
    {
        return _records.Count == 0 ? -1 : _records[0].SubGroups.FirstBookmark();
    }

    public override int LastBookmark()
    {
        return _records.Count == 0 ? -1 : _records[_records.Count - 1].SubGroups.LastBookmark();
    }

    /// <summary>Sorts the groups by their sort values, as the script engine compares values.</summary>
    internal void SortBy(bool descending, ReportScriptContext context)
    {
        List<DataRecord> sorted = new List<DataRecord>(_records);
        sorted.Sort((a, b) =>
        {
            int c = context.Converter.Compare(a.SortValue, b.SortValue);
            return descending ? -c : c;
        });
        _records.Clear();
        _records.AddRange(sorted);
    }

    public IEnumerator<DataRecord> GetEnumerator()
    {
        return _records.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// How a level of groups is formed: the group it stands for, the expressions of its value, sort order and
/// filter.
/// </summary>
internal class GroupDefinition
{
    public object Group;
    public string Name;
    public string Expression;
    public SortEnum Sort;
    public string SortKey;
    public string Filter;
    public string FilterOutName;
}

/// <summary>
/// The group definitions of a grouping, outermost first.
/// </summary>
internal class GroupList : List<GroupDefinition>
{
    public GroupList()
    {
    }

    public GroupList(IEnumerable<GroupDefinition> definitions) : base(definitions)
    {
    }
}

/// <summary>
/// A level of the data that scripts see: its records, a name and the object it stands for (a data source or a
/// group), and a cache of the aggregates computed over it. Scopes stack through <see cref="Parent"/>.
/// </summary>
internal abstract class DataScope
{
    private readonly Dictionary<object, object> _lookups = new Dictionary<object, object>();

    protected DataScope(string name, object source)
    {
        Name = name;
        Source = source;
    }

    public string Name { get; }
    public object Source { get; }
    public DataScope Parent { get; set; }
    public abstract DataHandler DataHandler { get; }

    public bool Lookup(object key, out object value)
    {
        return _lookups.TryGetValue(key, out value);
    }

    public void AddLookup(object key, object value)
    {
        _lookups[key] = value;
    }

    public override string ToString()
    {
        return Name;
    }
}

/// <summary>
/// The records of a data source.
/// </summary>
internal class DataScope2 : DataScope
{
    private readonly DataHandler _handler;

    public DataScope2(DataHandler handler, object source, string name) : base(name, source)
    {
        _handler = handler;
    }

    public override DataHandler DataHandler
    {
        get { return _handler; }
    }
}

/// <summary>
/// The records of one group; its handler walks only them.
/// </summary>
internal class GroupScope : DataScope
{
    private readonly DataRecord _record;
    private readonly DataHandler _handler;

    public GroupScope(object group, string name, DataRecord record, DataHandler handler) : base(name, group)
    {
        _record = record;
        _handler = handler.CreateSubset(record.Rows.Bookmarks);
    }

    /// <summary>Gets the group record.</summary>
    public DataRecord Record
    {
        get { return _record; }
    }

    public override DataHandler DataHandler
    {
        get { return _handler; }
    }
}

/// <summary>
/// Makes a data scope current while a part is measured, and restores the scopes when disposed.
/// </summary>
internal class MeasureScope : IDisposable
{
    private readonly ReportScriptContext _context;
    private readonly DataScope _saved;

    public MeasureScope(ReportScriptContext context, DataScope scope)
    {
        _context = context;
        _saved = context.ReplaceScope(scope);
    }

    public void Dispose()
    {
        _context.ReplaceScope(_saved);
    }
}

/// <summary>
/// The error raised when a report's data cannot be read.
/// </summary>
internal class DataAccessException : Exception
{
    public DataAccessException(string message) : base(message)
    {
    }

    public DataAccessException(string message, Exception inner) : base(message, inner)
    {
    }
}
