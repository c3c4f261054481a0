using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.OleDb;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// A source of records for a report: a data table (or set, view, list) given in code, or the records a query
    /// reads through an OLE DB connection.
    /// </summary>
    public class DataSource : StrongNamedReportObject, IC1Serializable
    {
        private static readonly DataSourcePropsTable _propsTable = new DataSourcePropsTable();
        private C1FlexReport _report;
        private DataHandler _handler;
        private DataTable _loaded;

        /// <summary>Gets or sets the connection string of the query.</summary>
        public string ConnectionString { get; set; }

        /// <summary>Gets or sets the query, table or view the records come from.</summary>
        public string RecordSource { get; set; }

        /// <summary>Gets or sets a filter on the records (a DataView row filter).</summary>
        public string Filter { get; set; }

        /// <summary>Gets or sets the records given in code: a DataTable, DataSet, DataView or list source.</summary>
        [Browsable(false)]
        public object Recordset { get; set; }

        public override C1FlexReport ParentReport
        {
            get { return _report; }
            internal set { _report = value; }
        }

        internal override INameIndexedList NameScope
        {
            get { return _report == null ? null : _report.DataSources; }
        }

        /// <summary>Gets the cursor over the records; an empty one until the source is opened.</summary>
        internal DataHandler DataHandler
        {
            get { return _handler ?? DataHandlers.Empty; }
        }

        /// <summary>
        /// Reads the records (once per rendering) and sets up the cursor over them.
        /// </summary>
        internal void Open(string state)
        {
            if (_loaded == null)
            {
                _loaded = LoadTable();
            }
            DataTable table = _loaded;
            if (!string.IsNullOrEmpty(Filter))
            {
                DataView view = new DataView(_loaded) { RowFilter = Filter };
                table = view.ToTable();
            }
            _handler = new DataHandler(table);
        }

        /// <summary>Closes the cursor.</summary>
        internal void Close()
        {
            _handler = null;
        }

        /// <summary>Drops the records read, so the next Open reads them again.</summary>
        internal void ResetData()
        {
            _loaded = null;
        }

        internal void InitializeChildren()
        {
            ResetData();
        }

        internal void Release()
        {
            Close();
            ResetData();
        }

        /// <summary>Gets whether the query or filter names a report parameter, as [name].</summary>
        internal bool IsParameterReferenced(ReportParameter param)
        {
            string ident = "[" + param.Name + "]";
            return (RecordSource != null && RecordSource.IndexOf(ident, StringComparison.OrdinalIgnoreCase) >= 0)
                || (Filter != null && Filter.IndexOf(ident, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private DataTable LoadTable()
        {
            object source = Recordset;
            DataSet set = source as DataSet;
            if (set != null)
            {
                source = string.IsNullOrEmpty(RecordSource) || !set.Tables.Contains(RecordSource) ? set.Tables[0] : set.Tables[RecordSource];
            }
            DataTable table = source as DataTable;
            if (table != null)
            {
                return table;
            }
            DataView view = source as DataView;
            if (view != null)
            {
                return view.ToTable();
            }
            IListSource listSource = source as IListSource;
            if (listSource != null)
            {
                source = listSource.GetList();
            }
            IList list = source as IList;
            if (list != null)
            {
                return ListToTable(list);
            }
            if (source != null)
            {
                throw new DataAccessException(Strings.DataSourceObjectCannotUsed);
            }
            DataTable result = new DataTable();
            if (!string.IsNullOrEmpty(ConnectionString) && !string.IsNullOrEmpty(RecordSource))
            {
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(RecordSource, ConnectionString))
                {
                    adapter.Fill(result);
                }
            }
            return result;
        }

        private static DataTable ListToTable(IList list)
        {
            DataTable table = new DataTable();
            PropertyDescriptorCollection props = list is ITypedList
                ? ((ITypedList)list).GetItemProperties(null)
                : (list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : new PropertyDescriptorCollection(null));
            foreach (PropertyDescriptor p in props)
            {
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            }
            foreach (object item in list)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor p in props)
                {
                    row[p.Name] = p.GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        internal override void LoadLegacy(XmlNodeWrapperBase node)
        {
            ConnectionString = Legacy.Utils.ReadString(node, "ConnectionString", null);
            RecordSource = Legacy.Utils.ReadString(node, "RecordSource", null);
            Filter = Legacy.Utils.ReadString(node, "Filter", null);
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }

        protected internal override ReportObject CreateSame()
        {
            return new DataSource();
        }

        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);
            DataSource ds = source as DataSource;
            if (ds != null)
            {
                ConnectionString = ds.ConnectionString;
                RecordSource = ds.RecordSource;
                Filter = ds.Filter;
                Recordset = ds.Recordset;
            }
        }

        private class DataSourcePropsTable : ReportObjectPropsTable<DataSource>
        {
            private const string ConnectionStringKey = "ConnectionString";
            private const string RecordSourceKey = "RecordSource";
            private const string FilterKey = "Filter";

            public DataSourcePropsTable()
            {
                RegisterProp(ConnectionStringKey, (w, o) => w.WriteIfNotNullOrEmpty(ConnectionStringKey, o.ConnectionString), (r, o) => o.ConnectionString = r.ReadString());
                RegisterProp(RecordSourceKey, (w, o) => w.WriteIfNotNullOrEmpty(RecordSourceKey, o.RecordSource), (r, o) => o.RecordSource = r.ReadString());
                RegisterProp(FilterKey, (w, o) => w.WriteIfNotNullOrEmpty(FilterKey, o.Filter), (r, o) => o.Filter = r.ReadString());
            }
        }
    }

    /// <summary>
    /// The data sources of a report.
    /// </summary>
    public class DataSourceCollection : ReportObjectNamedList<DataSource>
    {
        private readonly C1FlexReport _report;

        internal DataSourceCollection(C1FlexReport report)
        {
            _report = report;
        }

        public override C1FlexReport Report
        {
            get { return _report; }
        }

        internal override void ClearItems()
        {
            foreach (DataSource item in Items)
            {
                item.ParentReport = null;
            }
            Items.Clear();
        }

        internal override void AddItem(DataSource item)
        {
            item.ParentReport = _report;
            Items.Add(item);
        }
    }

    /// <summary>
    /// How a group keeps its sections on one page.
    /// </summary>
    public enum KeepTogetherEnum
    {
        KeepNothing,
        KeepFirstDetail,
        KeepWholeGroup,
    }

    /// <summary>
    /// A grouping level of a report: the records with the same value of <see cref="GroupBy"/> form a group,
    /// shown between its header and footer sections.
    /// </summary>
    public class Group : VisualReportObject
    {
        private static readonly GroupPropsTable _propsTable = new GroupPropsTable();
        private C1FlexReport _report;

        /// <summary>Gets or sets the expression the records are grouped by.</summary>
        public string GroupBy { get; set; }

        /// <summary>Gets or sets the order of the groups.</summary>
        public SortEnum Sort { get; set; } = SortEnum.Ascending;

        /// <summary>Gets or sets how the group is kept on one page.</summary>
        public KeepTogetherEnum KeepTogether { get; set; }

        public override C1FlexReport ParentReport
        {
            get { return _report; }
            internal set { _report = value; }
        }

        /// <summary>Gets the index of the group in the report's groups.</summary>
        private int Index
        {
            get { return _report == null ? -1 : _report.Groups.IndexOf(this); }
        }

        /// <summary>Gets the header section of the group.</summary>
        public Section SectionHeader
        {
            get { return _report.Sections[(int)SectionTypeEnum.GroupHeader1 + 2 * Index]; }
        }

        /// <summary>Gets the footer section of the group.</summary>
        public Section SectionFooter
        {
            get { return _report.Sections[(int)SectionTypeEnum.GroupHeader1 + 2 * Index + 1]; }
        }

        /// <summary>Clears the outline entry and bookmark of the last group rendered.</summary>
        internal void ClearOutlines()
        {
            OutlineLabel.InvalidateValue();
            Bookmark.InvalidateValue();
        }

        /// <summary>Gets how this group's records are grouped.</summary>
        internal GroupDefinition GetDefinition()
        {
            return new GroupDefinition { Group = this, Name = Name, Expression = GroupBy, Sort = Sort, SortKey = GroupBy };
        }

        internal override void LoadLegacy(XmlNodeWrapperBase node)
        {
            name = Legacy.Utils.ReadString(node, "Name", null);
            GroupBy = Legacy.Utils.ReadString(node, "GroupBy", null);
            Sort = Legacy.Utils.ReadEnum(node, "Sort", SortEnum.Ascending);
            KeepTogether = Legacy.Utils.ReadEnum(node, "KeepTogether", KeepTogetherEnum.KeepNothing);
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }

        protected internal override ReportObject CreateSame()
        {
            return new Group();
        }

        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);
            Group g = source as Group;
            if (g != null)
            {
                GroupBy = g.GroupBy;
                Sort = g.Sort;
                KeepTogether = g.KeepTogether;
            }
        }

        private class GroupPropsTable : VisualReportObjectSerializer<Group>
        {
            private const string GroupByKey = "GroupBy";
            private const string SortKey = "Sort";
            private const string KeepTogetherKey = "KeepTogether";

            public GroupPropsTable()
            {
                RegisterProp(GroupByKey, (w, o) => w.WriteIfNotNullOrEmpty(GroupByKey, o.GroupBy), (r, o) => o.GroupBy = r.ReadString());
                RegisterProp(SortKey, (w, o) => w.WriteEnum(SortKey, o.Sort, SortEnum.Ascending), (r, o) => o.Sort = r.ReadEnum<SortEnum>());
                RegisterProp(KeepTogetherKey, (w, o) => w.WriteEnum(KeepTogetherKey, o.KeepTogether, KeepTogetherEnum.KeepNothing), (r, o) => o.KeepTogether = r.ReadEnum<KeepTogetherEnum>());
            }
        }
    }

    /// <summary>
    /// The groups of a report, outermost first.
    /// </summary>
    public class GroupCollection : ReportObjectList<Group>
    {
        private readonly C1FlexReport _report;

        internal GroupCollection(C1FlexReport report)
        {
            _report = report;
        }

        public override C1FlexReport Report
        {
            get { return _report; }
        }

        internal override void ClearItems()
        {
            foreach (Group item in Items)
            {
                item.ParentReport = null;
            }
            Items.Clear();
        }

        internal override void AddItem(Group item)
        {
            item.ParentReport = _report;
            Items.Add(item);
        }

        /// <summary>Gets how the report's records are grouped, outermost group first.</summary>
        internal GroupDefinition[] GetGroupDefinitions()
        {
            GroupDefinition[] result = new GroupDefinition[Count];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = this[i].GetDefinition();
            }
            return result;
        }
    }
}
