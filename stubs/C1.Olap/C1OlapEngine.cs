// Stand-in for the pivot engine (C1.Olap.C1OlapEngine), holding only the members that 019_Olap calls. It pivots an
// IEnumerable source (a DataView or a list of objects) for real: records pass the active fields' filters, are grouped
// by the row and column fields' values, and each value field is aggregated per cell into OlapTable, with subtotal and
// grand-total rows and columns as ShowTotalsRows/ShowTotalsColumns ask. Connecting to an OLAP cube needs an analysis
// server, which is not rebuilt: ConnectCube only records the cube and switches the engine to cube mode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;

namespace C1.Olap
{
    /// <summary>
    /// Summarizes a data source by the fields placed in its row, column, value and filter lists.
    /// </summary>
    public class C1OlapEngine
    {
        IEnumerable _dataSource;
        List<object> _items = new List<object>();
        int _updateCount;
        bool _updatePending;
        ShowTotals _showTotalsRows = ShowTotals.GrandTotals, _showTotalsColumns = ShowTotals.GrandTotals;
        bool _showZeros = true;
        DataTable _table = new DataTable("OlapTable");
        ICollectionView _view;
        Dictionary<DataRow, C1OlapKey> _rowKeys = new Dictionary<DataRow, C1OlapKey>();
        Dictionary<DataColumn, C1OlapKey> _columnKeys = new Dictionary<DataColumn, C1OlapKey>();
        Dictionary<DataRow, bool> _subtotalRows = new Dictionary<DataRow, bool>();
        Dictionary<DataColumn, bool> _subtotalColumns = new Dictionary<DataColumn, bool>();

        /// <summary>
        /// True while the engine builds its output and raises <see cref="Updated"/>.
        /// </summary>
        public bool loadingData;

        /// <summary>
        /// Initializes an engine with no source.
        /// </summary>
        public C1OlapEngine()
        {
            Fields = new C1OlapFieldList(this, false);
            RowFields = new C1OlapFieldList(this, true);
            ColumnFields = new C1OlapFieldList(this, true);
            ValueFields = new C1OlapFieldList(this, true);
            FilterFields = new C1OlapFieldList(this, true);
        }

        #region ** object model

        /// <summary>Gets all fields of the source.</summary>
        public C1OlapFieldList Fields { get; private set; }

        /// <summary>Gets the fields whose values make the output rows.</summary>
        public C1OlapFieldList RowFields { get; private set; }

        /// <summary>Gets the fields whose values make the output columns.</summary>
        public C1OlapFieldList ColumnFields { get; private set; }

        /// <summary>Gets the fields aggregated in the cells.</summary>
        public C1OlapFieldList ValueFields { get; private set; }

        /// <summary>Gets the fields that only filter.</summary>
        public C1OlapFieldList FilterFields { get; private set; }

        /// <summary>Gets whether the engine is connected to a cube.</summary>
        public bool IsOLAP { get; private set; }

        /// <summary>Gets the cube connected to, or null.</summary>
        public string CubeName { get; private set; }

        /// <summary>Gets the connection string of the cube, or null.</summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Gets or sets the records to summarize; setting it loads the fields and clears the areas.
        /// </summary>
        public IEnumerable DataSource
        {
            get { return _dataSource; }
            set
            {
                _dataSource = value;
                IsOLAP = false;
                LoadFields();
            }
        }

        /// <summary>Gets or sets the totals in the output rows.</summary>
        public ShowTotals ShowTotalsRows
        {
            get { return _showTotalsRows; }
            set { _showTotalsRows = value; Update(); }
        }

        /// <summary>Gets or sets the totals in the output columns.</summary>
        public ShowTotals ShowTotalsColumns
        {
            get { return _showTotalsColumns; }
            set { _showTotalsColumns = value; Update(); }
        }

        /// <summary>Gets or sets whether empty cells show zero.</summary>
        public bool ShowZeros
        {
            get { return _showZeros; }
            set { _showZeros = value; Update(); }
        }

        /// <summary>Gets the output table: one column per column key and value field, one row per row key.</summary>
        public DataTable OlapTable
        {
            get { return _table; }
        }

        /// <summary>Gets a view over the output table.</summary>
        public ICollectionView OlapDefaultView
        {
            get
            {
                if (_view == null)
                    _view = new BindingListCollectionView(_table.DefaultView);
                return _view;
            }
        }

        /// <summary>Fires before the output is rebuilt.</summary>
        public event EventHandler Updating;

        /// <summary>Fires after the output is rebuilt.</summary>
        public event EventHandler Updated;

        /// <summary>Fires when the fields of a new source are loaded.</summary>
        public event EventHandler LoadedFields;

        /// <summary>Fires as the output is built.</summary>
        public event ProgressChangedEventHandler UpdateProgressChanged;

        /// <summary>
        /// Suspends rebuilding until the matching <see cref="EndUpdate"/>.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCount++;
        }

        /// <summary>
        /// Ends a <see cref="BeginUpdate"/>; the last one rebuilds the output if anything changed.
        /// </summary>
        public void EndUpdate()
        {
            if (_updateCount > 0)
                _updateCount--;
            if (_updateCount == 0 && _updatePending)
                Update();
        }

        /// <summary>
        /// Records a cube to connect to. The analysis server is not part of this stand-in: no fields are read from it.
        /// </summary>
        public void ConnectCube(string cubeName, string connectionString)
        {
            CubeName = cubeName;
            ConnectionString = connectionString;
            _dataSource = null;
            LoadFields();
            IsOLAP = true;
        }

        #endregion

        #region ** keys and details

        /// <summary>Gets the key of an output row.</summary>
        public C1OlapKey GetOlapKey(DataRow row)
        {
            C1OlapKey key;
            return row != null && _rowKeys.TryGetValue(row, out key) ? key : null;
        }

        /// <summary>Gets the key of an output column.</summary>
        public C1OlapKey GetOlapKey(DataColumn column)
        {
            C1OlapKey key;
            return column != null && _columnKeys.TryGetValue(column, out key) ? key : null;
        }

        /// <summary>Gets the output rows that hold subtotals or the grand total.</summary>
        public Dictionary<DataRow, bool> GetSubtotalRows()
        {
            return _subtotalRows;
        }

        /// <summary>Gets the output columns that hold subtotals or the grand total.</summary>
        public Dictionary<DataColumn, bool> GetSubtotalColumns()
        {
            return _subtotalColumns;
        }

        /// <summary>
        /// Gets the source records summarized in a cell.
        /// </summary>
        public IList GetDetail(DataRow row, DataColumn column)
        {
            var rowKey = GetOlapKey(row);
            var colKey = GetOlapKey(column);
            var list = new List<object>();
            foreach (var item in _items)
            {
                if (PassesFilters(item) && (rowKey == null || rowKey.Matches(item)) && (colKey == null || colKey.Matches(item)))
                    list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Gets a title for the current view: the value fields by the row and column fields.
        /// </summary>
        public string GetViewTitle()
        {
            var sb = new StringBuilder();
            sb.Append(string.Join(", ", ValueFields.Select(f => f.GetCaption())));
            var by = RowFields.Concat(ColumnFields).Select(f => f.GetCaption()).ToList();
            if (by.Count > 0)
                sb.AppendFormat(" by {0}", string.Join(" and ", by));
            return sb.ToString();
        }

        internal IList GetDistinctValues(C1OlapField field)
        {
            var set = new HashSet<object>();
            foreach (var item in _items)
            {
                var value = field.GetValue(item);
                if (value != null)
                    set.Add(value);
            }
            var list = set.ToList();
            list.Sort(CompareValues);
            return list;
        }

        #endregion

        #region ** loading and pivoting

        void LoadFields()
        {
            BeginUpdate();
            try
            {
                RowFields.Clear();
                ColumnFields.Clear();
                ValueFields.Clear();
                FilterFields.Clear();
                Fields.Clear();
                _items = _dataSource == null ? new List<object>() : _dataSource.Cast<object>().ToList();
                PropertyDescriptorCollection props = null;
                var typed = _dataSource as ITypedList;
                if (typed != null)
                    props = typed.GetItemProperties(null);
                else if (_items.Count > 0)
                    props = TypeDescriptor.GetProperties(_items[0]);
                if (props != null)
                {
                    foreach (PropertyDescriptor pd in props)
                    {
                        var field = new C1OlapField(pd.Name, pd.PropertyType);
                        field._property = pd;
                        Fields.Add(field);
                    }
                }
                if (LoadedFields != null)
                    LoadedFields(this, EventArgs.Empty);
                Update();
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Rebuilds the output now, or after the last <see cref="EndUpdate"/>.
        /// </summary>
        internal void Update()
        {
            if (_updateCount > 0)
            {
                _updatePending = true;
                return;
            }
            _updatePending = false;
            if (Updating != null)
                Updating(this, EventArgs.Empty);
            loadingData = true;
            try
            {
                BuildTable();
                if (UpdateProgressChanged != null)
                    UpdateProgressChanged(this, new ProgressChangedEventArgs(100, null));
                if (Updated != null)
                    Updated(this, EventArgs.Empty);
            }
            finally
            {
                loadingData = false;
            }
        }

        bool PassesFilters(object item)
        {
            foreach (var field in Fields)
            {
                if (field.ParentList != null && field.Filter.IsActive && !field.Filter.Apply(field.GetValue(item)))
                    return false;
            }
            return true;
        }

        void BuildTable()
        {
            var table = new DataTable("OlapTable");
            _rowKeys = new Dictionary<DataRow, C1OlapKey>();
            _columnKeys = new Dictionary<DataColumn, C1OlapKey>();
            _subtotalRows = new Dictionary<DataRow, bool>();
            _subtotalColumns = new Dictionary<DataColumn, bool>();

            var rowFields = RowFields.ToList();
            var colFields = ColumnFields.ToList();
            var valueFields = ValueFields.ToList();
            var items = _items.Where(PassesFilters).ToList();

            // output keys, with subtotals after their group and the grand total last
            var rowKeys = MakeKeys(items, rowFields, _showTotalsRows);
            var colKeys = MakeKeys(items, colFields, _showTotalsColumns);
            var rowIndex = IndexKeys(rowKeys);
            var colIndex = IndexKeys(colKeys);

            // aggregate each record into every row key and column key it falls under
            var stats = new Dictionary<long, ValueStatistics>();
            foreach (var item in items)
            {
                var rowValues = rowFields.Select(f => f.GetValue(item)).ToArray();
                var colValues = colFields.Select(f => f.GetValue(item)).ToArray();
                var rows = Prefixes(rowValues, rowIndex).ToList();
                var cols = Prefixes(colValues, colIndex).ToList();
                for (int v = 0; v < valueFields.Count; v++)
                {
                    var vf = valueFields[v];
                    double value = ToDouble(vf.GetValue(item));
                    double weight = vf.WeightField == null ? 1 : ToDouble(vf.WeightField.GetValue(item));
                    if (double.IsNaN(weight))
                        continue;
                    foreach (var r in rows)
                    {
                        foreach (var c in cols)
                        {
                            long id = ((long)r * colKeys.Count + c) * valueFields.Count + v;
                            ValueStatistics st;
                            if (!stats.TryGetValue(id, out st))
                                stats[id] = st = new ValueStatistics();
                            st.AddValue(value, weight);
                        }
                    }
                }
            }

            // columns: each column key times each value field
            if (valueFields.Count > 0)
            {
                for (int c = 0; c < colKeys.Count; c++)
                {
                    foreach (var vf in valueFields)
                    {
                        var key = new C1OlapKey(colFields, colKeys[c], vf);
                        var caption = string.Join(" ", colKeys[c].Select((val, i) => colFields[i].FormatValue(val)).Concat(new[] { vf.GetCaption() }));
                        var column = table.Columns.Add("c" + table.Columns.Count, typeof(double));
                        column.Caption = caption;
                        _columnKeys[column] = key;
                        if (colKeys[c].Length < colFields.Count)
                            _subtotalColumns[column] = true;
                    }
                }
            }

            // rows: each row key, cells from the statistics
            for (int r = 0; r < rowKeys.Count; r++)
            {
                var row = table.NewRow();
                for (int c = 0; c < colKeys.Count; c++)
                {
                    for (int v = 0; v < valueFields.Count; v++)
                    {
                        ValueStatistics st;
                        long id = ((long)r * colKeys.Count + c) * valueFields.Count + v;
                        double value = stats.TryGetValue(id, out st) ? st.GetValue(valueFields[v].Subtotal) : double.NaN;
                        int col = c * valueFields.Count + v;
                        if (!double.IsNaN(value))
                            row[col] = value;
                        else if (_showZeros)
                            row[col] = 0.0;
                    }
                }
                table.Rows.Add(row);
                _rowKeys[row] = new C1OlapKey(rowFields, rowKeys[r], null);
                if (rowKeys[r].Length < rowFields.Count)
                    _subtotalRows[row] = true;
            }

            _table = table;
            _view = null;
        }

        List<object[]> MakeKeys(List<object> items, List<C1OlapField> fields, ShowTotals totals)
        {
            var tuples = new List<object[]>();
            var seen = new HashSet<string>();
            foreach (var item in items)
            {
                var values = fields.Select(f => f.GetValue(item)).ToArray();
                if (seen.Add(KeyString(values, values.Length)))
                    tuples.Add(values);
            }
            tuples.Sort(CompareTuples);

            var keys = new List<object[]>();
            if (fields.Count == 0)
            {
                keys.Add(new object[0]);
                return keys;
            }
            for (int i = 0; i < tuples.Count; i++)
            {
                keys.Add(tuples[i]);
                if (totals == ShowTotals.Subtotals)
                {
                    var next = i + 1 < tuples.Count ? tuples[i + 1] : null;
                    for (int level = fields.Count - 1; level > 0; level--)
                    {
                        if (next == null || KeyString(next, level) != KeyString(tuples[i], level))
                            keys.Add(tuples[i].Take(level).ToArray());
                    }
                }
            }
            if (totals != ShowTotals.None)
                keys.Add(new object[0]);
            return keys;
        }

        static Dictionary<string, int> IndexKeys(List<object[]> keys)
        {
            var index = new Dictionary<string, int>();
            for (int i = 0; i < keys.Count; i++)
                index[KeyString(keys[i], keys[i].Length)] = i;
            return index;
        }

        static IEnumerable<int> Prefixes(object[] values, Dictionary<string, int> index)
        {
            for (int len = values.Length; len >= 0; len--)
            {
                int i;
                if (index.TryGetValue(KeyString(values, len), out i))
                    yield return i;
            }
        }

        static string KeyString(object[] values, int length)
        {
            var sb = new StringBuilder();
            sb.Append(length);
            for (int i = 0; i < length; i++)
            {
                sb.Append('\u0001');
                if (values[i] != null)
                    sb.Append(values[i].GetType().Name).Append(':').Append(Convert.ToString(values[i], CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        static int CompareTuples(object[] a, object[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                int cmp = CompareValues(a[i], b[i]);
                if (cmp != 0)
                    return cmp;
            }
            return 0;
        }

        static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            try
            {
                return Comparer.Default.Compare(a, b);
            }
            catch (ArgumentException)
            {
                return string.CompareOrdinal(a.ToString(), b.ToString());
            }
        }

        static double ToDouble(object value)
        {
            if (value == null)
                return double.NaN;
            try
            {
                return NumericTypes.IsNumber(value.GetType()) && !value.GetType().IsEnum ? Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        #endregion

        #region ** view definition

        /// <summary>
        /// Gets or sets the layout (the fields in each area and their settings) as XML.
        /// </summary>
        public string ViewDefinition
        {
            get
            {
                var sw = new StringWriter(CultureInfo.InvariantCulture);
                using (var xw = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    xw.WriteStartElement("C1OlapPage");
                    xw.WriteAttributeString("ShowTotalsRows", _showTotalsRows.ToString());
                    xw.WriteAttributeString("ShowTotalsColumns", _showTotalsColumns.ToString());
                    xw.WriteAttributeString("ShowZeros", _showZeros.ToString());
                    xw.WriteStartElement("Fields");
                    foreach (var f in Fields)
                        WriteField(xw, f);
                    xw.WriteEndElement();
                    WriteList(xw, "RowFields", RowFields);
                    WriteList(xw, "ColumnFields", ColumnFields);
                    WriteList(xw, "ValueFields", ValueFields);
                    WriteList(xw, "FilterFields", FilterFields);
                    xw.WriteEndElement();
                }
                return sw.ToString();
            }
            set
            {
                var doc = new XmlDocument();
                doc.LoadXml(value);
                var root = doc.DocumentElement;
                BeginUpdate();
                try
                {
                    _showTotalsRows = ParseEnum(root.GetAttribute("ShowTotalsRows"), _showTotalsRows);
                    _showTotalsColumns = ParseEnum(root.GetAttribute("ShowTotalsColumns"), _showTotalsColumns);
                    bool showZeros;
                    if (bool.TryParse(root.GetAttribute("ShowZeros"), out showZeros))
                        _showZeros = showZeros;
                    foreach (XmlElement e in root.SelectNodes("Fields/Field"))
                    {
                        var f = Fields[e.GetAttribute("Name")];
                        if (f != null)
                            ReadField(e, f);
                    }
                    RowFields.Clear();
                    ColumnFields.Clear();
                    ValueFields.Clear();
                    FilterFields.Clear();
                    ReadList(root, "RowFields", RowFields);
                    ReadList(root, "ColumnFields", ColumnFields);
                    ReadList(root, "ValueFields", ValueFields);
                    ReadList(root, "FilterFields", FilterFields);
                    Update();
                }
                finally
                {
                    EndUpdate();
                }
            }
        }

        static void WriteList(XmlWriter xw, string name, C1OlapFieldList list)
        {
            xw.WriteStartElement(name);
            foreach (var f in list)
            {
                xw.WriteStartElement("Field");
                xw.WriteAttributeString("Name", f.Name);
                xw.WriteEndElement();
            }
            xw.WriteEndElement();
        }

        void ReadList(XmlElement root, string name, C1OlapFieldList list)
        {
            foreach (XmlElement e in root.SelectNodes(name + "/Field"))
            {
                var f = Fields[e.GetAttribute("Name")];
                if (f != null)
                    list.Add(f);
            }
        }

        static void WriteField(XmlWriter xw, C1OlapField f)
        {
            xw.WriteStartElement("Field");
            xw.WriteAttributeString("Name", f.Name);
            if (f.Caption != f.Name)
                xw.WriteAttributeString("Caption", f.Caption);
            xw.WriteAttributeString("Format", f.Format);
            xw.WriteAttributeString("Subtotal", f.Subtotal.ToString());
            xw.WriteAttributeString("Width", f.Width.ToString(CultureInfo.InvariantCulture));
            if (f.WeightField != null)
                xw.WriteAttributeString("WeightField", f.WeightField.Name);

            var flt = f.Filter;
            xw.WriteStartElement("Filter");
            xw.WriteAttributeString("AndConditions", flt.AndConditions.ToString());
            WriteCondition(xw, "Condition1", flt.Condition1);
            WriteCondition(xw, "Condition2", flt.Condition2);
            if (flt.ShowValues != null)
            {
                xw.WriteStartElement("ShowValues");
                foreach (var v in flt.ShowValues)
                    xw.WriteElementString("Value", Convert.ToString(v, CultureInfo.InvariantCulture));
                xw.WriteEndElement();
            }
            xw.WriteEndElement();

            WriteStyle(xw, "Style", f.Style);
            WriteStyle(xw, "StyleHigh", f.StyleHigh);
            WriteStyle(xw, "StyleLow", f.StyleLow);
            xw.WriteEndElement();
        }

        static void WriteCondition(XmlWriter xw, string name, FilterCondition c)
        {
            xw.WriteAttributeString(name, c.Operator.ToString());
            if (c.Parameter != null)
                xw.WriteAttributeString(name + "Parameter", Convert.ToString(c.Parameter, CultureInfo.InvariantCulture));
        }

        static void WriteStyle(XmlWriter xw, string name, C1OlapFieldStyle s)
        {
            xw.WriteStartElement(name);
            if (s.BackColor != null)
                xw.WriteAttributeString("BackColor", s.BackColor.Value.ToString(CultureInfo.InvariantCulture));
            if (s.ForeColor != null)
                xw.WriteAttributeString("ForeColor", s.ForeColor.Value.ToString(CultureInfo.InvariantCulture));
            if (s.FontBold != null)
                xw.WriteAttributeString("FontBold", s.FontBold.Value.ToString());
            var cs = s as C1OlapConditionalFieldStyle;
            if (cs != null)
            {
                xw.WriteAttributeString("ConditionType", cs.ConditionType.ToString());
                xw.WriteAttributeString("Value", cs.Value.ToString("R", CultureInfo.InvariantCulture));
            }
            xw.WriteEndElement();
        }

        void ReadField(XmlElement e, C1OlapField f)
        {
            f.Caption = e.HasAttribute("Caption") ? e.GetAttribute("Caption") : null;
            f.Format = e.GetAttribute("Format");
            f.Subtotal = ParseEnum(e.GetAttribute("Subtotal"), f.Subtotal);
            int width;
            if (int.TryParse(e.GetAttribute("Width"), NumberStyles.Integer, CultureInfo.InvariantCulture, out width))
                f.Width = width;
            f.WeightField = e.HasAttribute("WeightField") ? Fields[e.GetAttribute("WeightField")] : null;

            var fe = e["Filter"];
            if (fe != null)
            {
                var flt = new C1OlapFilter(f);
                bool and;
                bool.TryParse(fe.GetAttribute("AndConditions"), out and);
                flt.AndConditions = and;
                ReadCondition(fe, "Condition1", flt.Condition1, f.Type);
                ReadCondition(fe, "Condition2", flt.Condition2, f.Type);
                var sv = fe["ShowValues"];
                if (sv != null)
                    flt.ShowValues = sv.SelectNodes("Value").Cast<XmlNode>().Select(n => ChangeType(n.InnerText, f.Type)).ToArray();
                f.Filter.Copy(flt);
            }
            ReadStyle(e["Style"], f.Style);
            ReadStyle(e["StyleHigh"], f.StyleHigh);
            ReadStyle(e["StyleLow"], f.StyleLow);
        }

        static void ReadCondition(XmlElement e, string name, FilterCondition c, Type type)
        {
            c.Operator = ParseEnum(e.GetAttribute(name), ConditionOperator.None);
            c.Parameter = e.HasAttribute(name + "Parameter") ? ChangeType(e.GetAttribute(name + "Parameter"), type) : null;
        }

        static void ReadStyle(XmlElement e, C1OlapFieldStyle s)
        {
            if (e == null)
                return;
            s.BackColor = e.HasAttribute("BackColor") ? (Color?)ColorConverter.ConvertFromString(e.GetAttribute("BackColor")) : null;
            s.ForeColor = e.HasAttribute("ForeColor") ? (Color?)ColorConverter.ConvertFromString(e.GetAttribute("ForeColor")) : null;
            s.FontBold = e.HasAttribute("FontBold") ? (bool?)bool.Parse(e.GetAttribute("FontBold")) : null;
            var cs = s as C1OlapConditionalFieldStyle;
            if (cs != null)
            {
                cs.ConditionType = ParseEnum(e.GetAttribute("ConditionType"), cs.ConditionType);
                double value;
                if (double.TryParse(e.GetAttribute("Value"), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    cs.Value = value;
            }
        }

        static object ChangeType(string text, Type type)
        {
            var t = Nullable.GetUnderlyingType(type) ?? type;
            try
            {
                return t.IsEnum ? Enum.Parse(t, text) : Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return text;
            }
        }

        static T ParseEnum<T>(string text, T defaultValue) where T : struct
        {
            T value;
            return Enum.TryParse(text, out value) ? value : defaultValue;
        }

        #endregion
    }
}
