using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
    public partial class C1FlexReport
    {
        private string watermarkText;
        private string overlayText;
        private C1FlexReport parentReport;
        private PageRenderer reportRenderer;
        private static string defaultBasePath;
        private string basePath;
        private ReportParameterCollection ParameterList;

        /// <summary>
        /// Creates the parts of an empty report: its collections, options, default sections and script engine.
        /// </summary>
        private void InitializeReport()
        {
            ReportStore = new FieldCollection2(this);
            sections = new SectionCollection(this);
            groups = new GroupCollection(this);
            DataSources = new DataSourceCollection(this);
            fonts = new FontDataCollection(this);
            ParameterList = new ReportParameterCollection { Owner = this };
            PageLayout = new Layout();
            PageLayout.PropertyChanged += OnLayoutPropertyChanged;
            Behavior = new BehaviorOptions();
            Info = new ReportInfo();
            HeaderWatermark = new Watermark(this);
            OverlayWatermark = new Watermark(this);
            SyncLock = new object();
            OutputDocument = new PageBuffer();
            reportFont = new FontHolder(null);
            sections.AddDefaultSections(0);
            scriptEvaluator = ExecutionState;
        }

        #region ** report definition

        /// <summary>
        /// Gets or sets the name of the report.
        /// </summary>
        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        /// <summary>
        /// Gets all the fields of the report.
        /// </summary>
        public FieldCollection2 Fields
        {
            get { return ReportStore; }
        }

        /// <summary>
        /// Gets the fields of the report that are placed in its sections.
        /// </summary>
        internal FieldCollection2 UnboundFields
        {
            get { return ReportStore; }
        }

        /// <summary>Gets the sections of the report.</summary>
        public SectionCollection Sections
        {
            get { return sections; }
        }

        /// <summary>Gets the groups of the report.</summary>
        public GroupCollection Groups
        {
            get { return groups; }
        }

        /// <summary>Gets the page layout of the report.</summary>
        public Layout Layout
        {
            get { return PageLayout; }
        }

        /// <summary>Gets the options that change how the report is laid out.</summary>
        public BehaviorOptions BehaviorOptions
        {
            get { return Behavior; }
        }

        /// <summary>Gets the document information of the report.</summary>
        public ReportInfo ReportInfo
        {
            get { return Info; }
        }

        /// <summary>Gets the fonts the report embeds.</summary>
        public FontDataCollection Fonts
        {
            get { return fonts; }
        }

        /// <summary>Gets the parameters of the report.</summary>
        public ReportParameterCollection Parameters
        {
            get { return ParameterList; }
        }

        /// <summary>Gets or sets the name of the data source the report's records come from.</summary>
        public string DataSourceName
        {
            get { return dataSourceName; }
            set { dataSourceName = value; }
        }

        /// <summary>Gets or sets the largest number of pages to generate (0: no limit).</summary>
        public int MaxPages
        {
            get { return maxPages; }
            set { maxPages = value; }
        }

        /// <summary>Gets or sets whether script errors are ignored while the report is generated.</summary>
        public bool IgnoreScriptErrors
        {
            get { return ignoreScriptErrors; }
            set { ignoreScriptErrors = value; }
        }

        /// <summary>Gets or sets whether the report's script objects are seen by its sub-reports.</summary>
        public bool ExposeScriptObjects
        {
            get { return exposeScriptObjects; }
            set { exposeScriptObjects = value; }
        }

        /// <summary>Gets or sets the script run when the report starts.</summary>
        public string OnOpen
        {
            get { return onOpenScript; }
            set { onOpenScript = value; }
        }

        /// <summary>Gets or sets the script run when the report finishes.</summary>
        public string OnClose
        {
            get { return onCloseScript; }
            set { onCloseScript = value; }
        }

        /// <summary>Gets or sets the script run when the report has no data.</summary>
        public string OnNoData
        {
            get { return onNoDataScript; }
            set { onNoDataScript = value; }
        }

        /// <summary>Gets or sets the script run when a page starts.</summary>
        public string OnPage
        {
            get { return onPageScript; }
            set { onPageScript = value; }
        }

        /// <summary>Gets or sets the script run when an error occurs.</summary>
        public string OnError
        {
            get { return onErrorScript; }
            set { onErrorScript = value; }
        }

        /// <summary>Gets or sets the functions and subs shared by the report's scripts.</summary>
        public string GlobalScripts
        {
            get { return globalScripts; }
            set { globalScripts = value; }
        }

        /// <summary>Gets or sets an object stored with the report.</summary>
        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        /// <summary>Gets or sets the number of labels to skip on the first page of a label report.</summary>
        public int LabelOffset
        {
            get { return labelOffset; }
            set { labelOffset = value; }
        }

        /// <summary>Gets or sets how grown and shrunk fields move the fields around them.</summary>
        public GrowShrinkModeEnum GrowShrinkMode
        {
            get { return growShrinkMode; }
            set { growShrinkMode = value; }
        }

        /// <summary>Gets or sets the number of detail records on a page (0: as many as fit).</summary>
        public int RecordsPerPage
        {
            get { return recordsPerPage; }
            set { recordsPerPage = value; }
        }

        /// <summary>Gets or sets the culture the report formats values in (null: the current culture).</summary>
        public CultureInfo Culture
        {
            get { return CurrentCulture; }
            set { CurrentCulture = value; }
        }

        /// <summary>Gets the culture the report formats values in.</summary>
        public CultureInfo ActualCulture
        {
            get { return CurrentCulture ?? Thread.CurrentThread.CurrentCulture; }
        }

        /// <summary>Gets or sets the direction of the report's text.</summary>
        public FlowDirection RightToLeft
        {
            get { return RightToLeftSetting == true ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
            set { RightToLeftSetting = value == FlowDirection.RightToLeft; }
        }

        /// <summary>Gets whether the report's text runs right to left.</summary>
        public bool ActualRightToLeft
        {
            get { return RightToLeftSetting == true; }
        }

        /// <summary>Gets or sets the picture drawn behind every page.</summary>
        public string Watermark
        {
            get { return watermarkText; }
            set { watermarkText = value; }
        }

        /// <summary>Gets or sets the picture drawn over every page.</summary>
        public string Overlay
        {
            get { return overlayText; }
            set { overlayText = value; }
        }

        /// <summary>
        /// Gets or sets the folder that relative file names of all reports are resolved against.
        /// </summary>
        public static string DefaultBasePath
        {
            get { return defaultBasePath; }
            set { defaultBasePath = value; }
        }

        /// <summary>
        /// Gets or sets the folder that relative file names of this report are resolved against.
        /// </summary>
        public string BasePath
        {
            get { return basePath; }
            set { basePath = value; }
        }

        /// <summary>
        /// Gets the folder that relative file names of a report are resolved against: its own, else the default.
        /// </summary>
        internal static string GetActualBasePath(C1FlexReport report)
        {
            if (report != null && !string.IsNullOrEmpty(report.basePath))
            {
                return report.basePath;
            }
            return defaultBasePath;
        }

        /// <summary>Gets a field name not used yet in the report.</summary>
        internal string NextUniqueName()
        {
            for (int i = ReportStore.Count + 1; ; i++)
            {
                string name = "Field" + i.ToString(CultureInfo.InvariantCulture);
                if (ReportStore[name] == null)
                {
                    return name;
                }
            }
        }

        /// <summary>
        /// Called when the report definition changes.
        /// </summary>
        internal void OnReportDefinitionChanged()
        {
            ReportStartedHandler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region ** sub-reports

        /// <summary>
        /// Gets the report that shows this report as a sub-report, or null.
        /// </summary>
        public C1FlexReport ParentReport
        {
            get { return reportRenderer != null ? reportRenderer.ParentReport : parentReport; }
            internal set { parentReport = value; }
        }

        /// <summary>
        /// Gets or sets the sub-report field that places this report's pages while it renders.
        /// </summary>
        internal PageRenderer ReportRenderer
        {
            get { return reportRenderer; }
            set { reportRenderer = value; }
        }

        /// <summary>
        /// Gets the outermost report: the report itself when it is no sub-report.
        /// </summary>
        internal C1FlexReport RootReport
        {
            get
            {
                C1FlexReport r = this;
                while (r.parentReport != null)
                {
                    r = r.parentReport;
                }
                return r;
            }
        }

        #endregion

        #region ** scripts

        /// <summary>
        /// Gets the script engine of the report.
        /// </summary>
        internal ScriptEvaluator ExecutionState
        {
            get
            {
                if (scriptEvaluator == null)
                {
                    scriptEvaluator = new ScriptEvaluator();
                    scriptEvaluator.Host = ScriptContext;
                    scriptEvaluator.Reset();
                }
                return scriptEvaluator;
            }
        }

        /// <summary>
        /// Gets the script context that resolves the report's names.
        /// </summary>
        internal ExpressionCompiler ScriptContext
        {
            get
            {
                if (ScopeManager == null)
                {
                    ScopeManager = new ExpressionCompiler(this);
                }
                return ScopeManager;
            }
        }

        /// <summary>
        /// Gets the data scope scripts currently see.
        /// </summary>
        internal DataScope CurrentDataScope
        {
            get { return ScriptContext.CurrentScope; }
        }

        /// <summary>Makes a data scope current, on top of the current one.</summary>
        internal void PushDataScope(DataScope scope)
        {
            ScriptContext.PushScope(scope);
        }

        /// <summary>Returns to the data scope below the current one.</summary>
        internal void PopDataScope()
        {
            ScriptContext.PopScope();
        }

        /// <summary>
        /// Finds an object a script names that the report does not hold: the GetScriptObject handlers supply it.
        /// </summary>
        internal object FindScriptObject(string name)
        {
            if (ScriptObjectHandler == null)
            {
                return null;
            }
            ReportGetScriptObjectEventArgs e = new ReportGetScriptObjectEventArgs(name);
            ScriptObjectHandler(this, e);
            return e.Object;
        }

        /// <summary>
        /// Reports an error of the report's scripts or data: runs OnError and the ReportError handlers, and
        /// throws the error when it is to be reported and nothing handled it.
        /// </summary>
        internal void OnReportError(Exception ex, bool report)
        {
            if (!report)
            {
                return;
            }
            ReportErrorEventArgs e = new ReportErrorEventArgs(ex);
            ErrorHandler?.Invoke(this, e);
            if (!string.IsNullOrEmpty(OnError))
            {
                ScriptContext.ExecuteScript(OnError, c_ScriptNameReportOnError, false);
            }
            if (!e.Handled && !ignoreScriptErrors)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Runs the global scripts and OnOpen, when the report's data has been opened.
        /// </summary>
        private void RunOpenScripts()
        {
            ScriptContext.RunGlobalScripts();
            ScriptContext.ExecuteScript(OnOpen, c_ScriptNameReportOnOpen, true);
        }

        /// <summary>Runs OnNoData and the NoData handlers.</summary>
        private void RunNoDataScripts()
        {
            NoDataHandler?.Invoke(this, EventArgs.Empty);
            ScriptContext.ExecuteScript(OnNoData, c_ScriptNameReportOnNoData, true);
        }

        /// <summary>Raises StartReport when the report starts rendering.</summary>
        private void RunStartScripts()
        {
            ReportFinishedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs OnClose and raises EndReport when the report has been rendered.</summary>
        private void RunEndScripts()
        {
            ScriptContext.ExecuteScript(OnClose, c_ScriptNameOnClose, true);
            DataChangedHandler?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Runs OnPage and raises StartPage when a page starts.</summary>
        private void RunPageScripts()
        {
            SectionFormatHandler?.Invoke(this, new ReportEventArgs(null));
            ScriptContext.ExecuteScript(OnPage, c_ScriptNameReportOnPage, true);
        }

        /// <summary>Raises EndPage when a page is finished.</summary>
        private void OnEndPage(int pageNumber)
        {
            SectionFinishHandler?.Invoke(this, new ReportEventArgs(null));
        }

        /// <summary>Runs a section's OnFormat and raises StartSection before its fields get their values.</summary>
        internal void RunSectionFormatScripts(Section section)
        {
            PageStartHandler?.Invoke(this, new ReportEventArgs(section));
            ScriptContext.ExecuteScript(section.OnFormat, section.Name + ".OnFormat", true);
        }

        /// <summary>Runs a section's OnPrint and raises PrintSection when it is placed on a page.</summary>
        private void RunSectionPrintScripts(Section section)
        {
            PageEndHandler?.Invoke(this, new ReportEventArgs(section));
            ScriptContext.ExecuteScript(section.OnPrint, section.Name + ".OnPrint", true);
        }

        #endregion
    }

    /// <summary>
    /// Data of the ReportError event.
    /// </summary>
    public class ReportErrorEventArgs : EventArgs
    {
        public ReportErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>Gets the error.</summary>
        public Exception Exception { get; }

        /// <summary>Gets or sets whether the handler dealt with the error, so it is not thrown.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// Data of the GetScriptObject event: the name a script uses, and the object a handler supplies for it.
    /// </summary>
    public class ReportGetScriptObjectEventArgs : EventArgs
    {
        public ReportGetScriptObjectEventArgs(string name)
        {
            Name = name;
        }

        /// <summary>Gets the name.</summary>
        public string Name { get; }

        /// <summary>Gets or sets the object the name stands for.</summary>
        public object Object { get; set; }
    }

    /// <summary>
    /// Data of the page and section events: the section concerned, if any.
    /// </summary>
    public class ReportEventArgs : EventArgs
    {
        public ReportEventArgs(Section section)
        {
            Section = section;
        }

        /// <summary>Gets the section, or null for page events.</summary>
        public Section Section { get; }
    }

    public delegate void ReportEventHandler(object sender, ReportEventArgs e);
    public delegate void ReportErrorEventHandler(object sender, ReportErrorEventArgs e);
    public delegate void ReportGetScriptObjectEventHandler(object sender, ReportGetScriptObjectEventArgs e);
}
