/*
 * Holds two serializable groups of report settings, the page layout and a set of behaviour flags,
 * plus a wrapper for comparing engine versions. Layout and BehaviorOptions each build one static
 * property table when the type loads and route IC1Serializable.Serialize and Deserialize through
 * it, so values are read and written by key rather than through the public setters. Each also has
 * ShouldSerialize, which reports whether any checked setting differs from its default, Reset,
 * which restores those defaults, and LoadLegacy, which fills the settings from a legacy XML node.
 * Only the Layout setters check ranges and raise PropertyChanged; table reads and legacy loads
 * write the fields directly.
 */
using System;
using System.ComponentModel;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// The page layout of a report: its columns and where the page header and footer are printed.
    /// </summary>
    public class Layout : IC1Serializable, INotifyPropertyChanged
    {
        /// <summary>
        /// These keys are shared by the property table, the legacy reader and the change
        /// notifications, so each of these values has one name in every format. The page size and
        /// margin keys are written as literals instead, and the legacy reader takes the page size
        /// from CustomWidth and CustomHeight.
        /// </summary>
        private const string ColumnsKey = "Columns";
        private const string ColumnLayoutKey = "ColumnLayout";
        private const string WidthKey = "Width";
        private const string PageHeaderKey = "PageHeader";
        private const string PageFooterKey = "PageFooter";
        /// <summary>
        /// Built once when the type loads. Every instance serializes through this one table, which
        /// holds a writer and a reader per key.
        /// </summary>
        private static readonly C1PropsTable<Layout> _propsTable = CreatePropsTable();

        /// <summary>
        /// The defaults are one column filled Down, zero column width, and the header and footer on
        /// all pages. The page size defaults to 12240 by 15840 twips, which at 1440 twips per inch
        /// is 8.5 by 11 inches, with one-inch margins.
        /// </summary>
        private int _columns = 1;
        private ColumnLayoutEnum _columnLayout;
        private double _width;
        private HdrFtrEnum _pageHeader;
        private HdrFtrEnum _pageFooter;
        private double _pageWidth = 12240;
        private double _pageHeight = 15840;
        private double _marginLeft = 1440;
        private double _marginTop = 1440;
        private double _marginRight = 1440;
        private double _marginBottom = 1440;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the number of columns.</summary>
        public int Columns
        {
            get { return _columns; }
            // Values below 1 throw before the field is written, so a rejected value raises no
            // event. For example, 0 and −2 both fail, and 1 is the least value accepted.
            set { if (value < 1) throw new ArgumentOutOfRangeException("value", Strings.InvalidColumnCount); _columns = value; Changed(ColumnsKey); }
        }

        /// <summary>Gets or sets how the columns are filled.</summary>
        public ColumnLayoutEnum ColumnLayout
        {
            get { return _columnLayout; }
            set { _columnLayout = value; Changed(ColumnLayoutKey); }
        }

        /// <summary>Gets or sets the width of a column, in twips.</summary>
        public double Width
        {
            get { return _width; }
            set { _width = value; Changed(WidthKey); }
        }

        /// <summary>Gets or sets the pages the page header is printed on.</summary>
        public HdrFtrEnum PageHeader
        {
            get { return _pageHeader; }
            set { _pageHeader = value; Changed(PageHeaderKey); }
        }

        /// <summary>Gets or sets the pages the page footer is printed on.</summary>
        public HdrFtrEnum PageFooter
        {
            get { return _pageFooter; }
            set { _pageFooter = value; Changed(PageFooterKey); }
        }

        /// <summary>Gets or sets the width of the page, in twips.</summary>
        public double PageWidth
        {
            get { return _pageWidth; }
            set { _pageWidth = value; Changed("PageWidth"); }
        }

        /// <summary>Gets or sets the height of the page, in twips.</summary>
        public double PageHeight
        {
            get { return _pageHeight; }
            set { _pageHeight = value; Changed("PageHeight"); }
        }

        /// <summary>
        /// Zero is accepted, but any negative value throws and leaves the old margin in place. The
        /// other three margins follow the same rule.
        /// </summary>
        public double MarginLeft
        {
            get { return _marginLeft; }
            set { if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.MarginsCannotBeNegative); _marginLeft = value; Changed("MarginLeft"); }
        }

        public double MarginTop
        {
            get { return _marginTop; }
            set { if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.MarginsCannotBeNegative); _marginTop = value; Changed("MarginTop"); }
        }

        public double MarginRight
        {
            get { return _marginRight; }
            set { if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.MarginsCannotBeNegative); _marginRight = value; Changed("MarginRight"); }
        }

        public double MarginBottom
        {
            get { return _marginBottom; }
            set { if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.MarginsCannotBeNegative); _marginBottom = value; Changed("MarginBottom"); }
        }

        /// <summary>
        /// Nothing happens when no handler is attached. A null name, as Reset passes, is the WPF
        /// convention for "every property may have changed".
        /// </summary>
        private void Changed(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// True when any of the five column and header/footer settings differs from its default,
        /// for example two columns or a header that is not printed on all pages. The page size and
        /// margins are not part of this test.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return _columns != 1 || _columnLayout != ColumnLayoutEnum.Down || _width != 0 || _pageHeader != HdrFtrEnum.AllPages || _pageFooter != HdrFtrEnum.AllPages;
        }

        /// <summary>
        /// Restores the five settings that ShouldSerialize checks by writing the fields directly.
        /// It then raises a single change event with a null name instead of one event per property.
        /// The page size and margins keep their current values.
        /// </summary>
        internal void Reset()
        {
            _columns = 1;
            _columnLayout = ColumnLayoutEnum.Down;
            _width = 0;
            _pageHeader = HdrFtrEnum.AllPages;
            _pageFooter = HdrFtrEnum.AllPages;
            Changed(null);
        }

        /// <summary>
        /// Each key is passed a default and no PropertyChanged is raised. The column settings fall
        /// back to constants, while the page size and margins fall back to the values the instance
        /// already holds.
        /// </summary>
        internal void LoadLegacy(XmlNodeWrapperBase node)
        {
            // A stored column count of 0 or less becomes 1, the same floor that the Columns setter
            // enforces. For example, 0 gives 1 and 3 stays 3.
            _columns = Math.Max(1, Legacy.Utils.ReadInt(node, ColumnsKey, 1));
            _columnLayout = Legacy.Utils.ReadEnum(node, ColumnLayoutKey, ColumnLayoutEnum.Down);
            _width = Legacy.Utils.ReadDouble(node, WidthKey, 0d);
            _pageHeader = Legacy.Utils.ReadEnum(node, PageHeaderKey, HdrFtrEnum.AllPages);
            _pageFooter = Legacy.Utils.ReadEnum(node, PageFooterKey, HdrFtrEnum.AllPages);
            _pageWidth = Legacy.Utils.ReadDouble(node, "CustomWidth", _pageWidth);
            _pageHeight = Legacy.Utils.ReadDouble(node, "CustomHeight", _pageHeight);
            _marginLeft = Legacy.Utils.ReadDouble(node, "MarginLeft", _marginLeft);
            _marginTop = Legacy.Utils.ReadDouble(node, "MarginTop", _marginTop);
            _marginRight = Legacy.Utils.ReadDouble(node, "MarginRight", _marginRight);
            _marginBottom = Legacy.Utils.ReadDouble(node, "MarginBottom", _marginBottom);
        }

        /// <summary>
        /// Each entry pairs a key with a writer, which receives the value and its default, and with
        /// a reader that assigns the backing field. Because readers bypass the setters, a
        /// deserialized column count or margin is not range-checked and raises no event.
        /// </summary>
        private static C1PropsTable<Layout> CreatePropsTable()
        {
            C1PropsTable<Layout> t = new C1PropsTable<Layout>();
            t.RegisterProp(ColumnsKey, (w, o) => w.WriteInt(ColumnsKey, o._columns, 1), (r, o) => o._columns = r.ReadInt());
            t.RegisterProp(ColumnLayoutKey, (w, o) => w.WriteEnum(ColumnLayoutKey, o._columnLayout, ColumnLayoutEnum.Down), (r, o) => o._columnLayout = r.ReadEnum<ColumnLayoutEnum>());
            t.RegisterProp(WidthKey, (w, o) => w.WriteDouble(WidthKey, o._width, 0d), (r, o) => o._width = r.ReadDouble());
            t.RegisterProp(PageHeaderKey, (w, o) => w.WriteEnum(PageHeaderKey, o._pageHeader, HdrFtrEnum.AllPages), (r, o) => o._pageHeader = r.ReadEnum<HdrFtrEnum>());
            t.RegisterProp("PageWidth", (w, o) => w.WriteDouble("PageWidth", o._pageWidth, 12240), (r, o) => o._pageWidth = r.ReadDouble());
            t.RegisterProp("PageHeight", (w, o) => w.WriteDouble("PageHeight", o._pageHeight, 15840), (r, o) => o._pageHeight = r.ReadDouble());
            t.RegisterProp("MarginLeft", (w, o) => w.WriteDouble("MarginLeft", o._marginLeft, 1440), (r, o) => o._marginLeft = r.ReadDouble());
            t.RegisterProp("MarginTop", (w, o) => w.WriteDouble("MarginTop", o._marginTop, 1440), (r, o) => o._marginTop = r.ReadDouble());
            t.RegisterProp("MarginRight", (w, o) => w.WriteDouble("MarginRight", o._marginRight, 1440), (r, o) => o._marginRight = r.ReadDouble());
            t.RegisterProp("MarginBottom", (w, o) => w.WriteDouble("MarginBottom", o._marginBottom, 1440), (r, o) => o._marginBottom = r.ReadDouble());
            t.RegisterProp(PageFooterKey, (w, o) => w.WriteEnum(PageFooterKey, o._pageFooter, HdrFtrEnum.AllPages), (r, o) => o._pageFooter = r.ReadEnum<HdrFtrEnum>());
            return t;
        }

        /// <summary>
        /// Both directions go through the shared table, and ReadProp does nothing for this type.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer) { _propsTable.Serialize(writer, this); }
        void IC1Serializable.Deserialize(C1ReaderBase reader) { _propsTable.Deserialize(reader, this); }
        void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    }

    /// <summary>
    /// Options that change how a report is laid out and how its scripts behave.
    /// </summary>
    public class BehaviorOptions : IC1Serializable
    {
        /// <summary>
        /// Built once by CreatePropsTable, with one boolean entry per option.
        /// </summary>
        private static readonly C1PropsTable<BehaviorOptions> _propsTable = CreatePropsTable();

        /// <summary>Gets or sets whether fields on page headers and footers take part in aggregates.</summary>
        public bool EnableAggregatesOnReportFields { get; set; }
        /// <summary>Gets or sets whether wide content is split across pages horizontally.</summary>
        public bool AllowHorizontalSplitting { get; set; }
        /// <summary>Gets or sets whether hidden fields take no part in growing and shrinking sections.</summary>
        public bool IgnoreInvisibleFieldsInGrowShrinkSections { get; set; }
        /// <summary>Gets or sets whether OnFormat runs for each repetition of a repeated group section.</summary>
        public bool FireOnFormatForEachInstanceOfRepeatedGroupSection { get; set; }
        /// <summary>Gets or sets whether a subsection grows to hold fields that reach past its bottom.</summary>
        public bool IncreaseSubSectionHeightToFitFields { get; set; }
        /// <summary>Gets or sets whether + on strings concatenates them, as in the legacy report engine.</summary>
        public bool AddOperatorAsInC1Report { get; set; }

        /// <summary>
        /// True when any option is on. All six default to false, so a new instance returns false.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return EnableAggregatesOnReportFields || AllowHorizontalSplitting || IgnoreInvisibleFieldsInGrowShrinkSections
                || FireOnFormatForEachInstanceOfRepeatedGroupSection || IncreaseSubSectionHeightToFitFields || AddOperatorAsInC1Report;
        }

        internal void Reset()
        {
            EnableAggregatesOnReportFields = false;
            AllowHorizontalSplitting = false;
            IgnoreInvisibleFieldsInGrowShrinkSections = false;
            FireOnFormatForEachInstanceOfRepeatedGroupSection = false;
            IncreaseSubSectionHeightToFitFields = false;
            AddOperatorAsInC1Report = false;
        }

        /// <summary>
        /// Reads five of the six options from the legacy node, each defaulting to false.
        /// EnableAggregatesOnReportFields is not read and keeps its current value.
        /// </summary>
        internal void LoadLegacy(XmlNodeWrapperBase node)
        {
            AllowHorizontalSplitting = Legacy.Utils.ReadBool(node, "AllowHorizontalSplitting", false);
            IgnoreInvisibleFieldsInGrowShrinkSections = Legacy.Utils.ReadBool(node, "IgnoreInvisibleFieldsInGrowShrinkSections", false);
            FireOnFormatForEachInstanceOfRepeatedGroupSection = Legacy.Utils.ReadBool(node, "FireOnFormatForEachInstanceOfRepeatedGroupSection", false);
            IncreaseSubSectionHeightToFitFields = Legacy.Utils.ReadBool(node, "IncreaseSubSectionHeightToFitFields", false);
            AddOperatorAsInC1Report = Legacy.Utils.ReadBool(node, "AddOperatorAsInC1Report", false);
        }

        private static C1PropsTable<BehaviorOptions> CreatePropsTable()
        {
            C1PropsTable<BehaviorOptions> t = new C1PropsTable<BehaviorOptions>();
            Register(t, "EnableAggregatesOnReportFields", o => o.EnableAggregatesOnReportFields, (o, v) => o.EnableAggregatesOnReportFields = v);
            Register(t, "AllowHorizontalSplitting", o => o.AllowHorizontalSplitting, (o, v) => o.AllowHorizontalSplitting = v);
            Register(t, "IgnoreInvisibleFieldsInGrowShrinkSections", o => o.IgnoreInvisibleFieldsInGrowShrinkSections, (o, v) => o.IgnoreInvisibleFieldsInGrowShrinkSections = v);
            Register(t, "FireOnFormatForEachInstanceOfRepeatedGroupSection", o => o.FireOnFormatForEachInstanceOfRepeatedGroupSection, (o, v) => o.FireOnFormatForEachInstanceOfRepeatedGroupSection = v);
            Register(t, "IncreaseSubSectionHeightToFitFields", o => o.IncreaseSubSectionHeightToFitFields, (o, v) => o.IncreaseSubSectionHeightToFitFields = v);
            Register(t, "AddOperatorAsInC1Report", o => o.AddOperatorAsInC1Report, (o, v) => o.AddOperatorAsInC1Report = v);
            return t;
        }

        /// <summary>
        /// Wraps a bool getter and setter into the table's writer and reader, passing false as the
        /// writer's default. Both lambdas capture the same key, so the written name matches the
        /// registered one.
        /// </summary>
        private static void Register(C1PropsTable<BehaviorOptions> t, string key, Func<BehaviorOptions, bool> get, Action<BehaviorOptions, bool> set)
        {
            t.RegisterProp(key, (w, o) => w.WriteBool(key, get(o), false), (r, o) => set(o, r.ReadBool()));
        }

        /// <summary>
        /// Serialization uses the shared table, with one boolean per key.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer) { _propsTable.Serialize(writer, this); }
        void IC1Serializable.Deserialize(C1ReaderBase reader) { _propsTable.Deserialize(reader, this); }
        void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    }

    /// <summary>
    /// A version of the report engine that wrote a report definition, compared to decide which legacy behaviour
    /// a definition expects.
    /// </summary>
    internal class ReportVersion
    {
        /// <summary>
        /// Never null, since both factories construct only from a parsed Version.
        /// </summary>
        private readonly Version _version;

        private ReportVersion(Version version)
        {
            _version = version;
        }

        /// <summary>Reads a version; throws when the text is not one.</summary>
        public static ReportVersion Parse(string text)
        {
            // Throws for null or malformed text. System.Version needs two to four dot-separated
            // numbers, so "5" fails and "5.1" parses.
            return new ReportVersion(Version.Parse(text));
        }

        /// <summary>Reads a version; null when the text is not one.</summary>
        public static ReportVersion TryParse(string text)
        {
            // Returns null instead of throwing, for example for "5" or "abc", so callers must
            // check the result before passing it to Compare.
            Version v;
            return Version.TryParse(text, out v) ? new ReportVersion(v) : null;
        }

        /// <summary>Compares two versions.</summary>
        public static int Compare(ReportVersion a, ReportVersion b)
        {
            // Negative, zero or positive as a sorts before, equals or after b. A missing component
            // ranks lowest, so 1.2 compares less than 1.2.0. A null argument throws
            // NullReferenceException, because _version is read from both.
            return a._version.CompareTo(b._version);
        }
    }

    /// <summary>
    /// The settings every new report starts from.
    /// </summary>
    internal class ReportDefaults
    {
    }
}
