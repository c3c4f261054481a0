/*
 * Lays out report sections onto output pages and turns the finished page state into document
 * pages. StartNewPage finishes the current page with RenderPageFooter and AddPages, then builds a
 * new PagingState. It runs page scripts, draws the page header and repeated group headers, and
 * reserves space at the bottom for footers. Each section goes through the same steps: swap in its
 * data scope with ScopeManager.ReplaceScope, run print scripts, create the render element, style
 * it, place it, apply render offsets, and restore the previous scope. CursorY, MaxCursorY,
 * ColumnX, CurrentPage and CurrentColumn are shared by all these methods, which must run on the
 * same rendering sequence. AddPages turns each entry of CurrentPage.Columns into a separate C1Page
 * under SyncLock.
 */
namespace C1.WPF.FlexReport
{
    using C1.WPF.Document;
    using C1.WPF.Document.Serialization;
    using C1.WPF.Document.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows;
    using Style = C1.WPF.Document.Style;

    public partial class C1FlexReport : C1DocumentSource, IC1Serializable, IFlexReportSource
    {
        internal const UnitTypeEnum DefaultUnitType = UnitTypeEnum.Twip;
        private const string FormatVersionNumber = "1.0";
        private const string FormatVersionKey = "FormatVersion";
        /// <summary>
        /// These script-name constants are public but hidden from IntelliSense by
        /// EditorBrowsable(Never), so code can still reference them.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameReportOnError = "Report.OnError";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameReportOnNoData = "Report.OnNoData";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameReportOnOpen = "Report.OnOpen";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameReportOnPage = "Report.OnPage";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameGlobalScripts = "Report.GlobalScripts";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameOnClose = "Report.OnClose";
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const string c_ScriptNameUserScript = "User script";
        private static ReportDefaults DefaultSettings;
        private const bool AutoFitContent = false;
        private const string FileSignature = "@FLXR@";
        internal const bool UseLegacyLayout = false;
        private const int InitialPageCount = 0;
        private const GrowShrinkModeEnum DefaultGrowShrinkMode = GrowShrinkModeEnum.C1Report;
        private const bool AllowSectionGrowth = true;
        private const bool AllowSectionShrink = false;
        private const bool KeepSectionsTogether = true;
        private const int MinPageBreakCount = 0;
        private const int MinSectionCount = 0;
        private const string MainScriptName = "Main";
        private static string[] DefaultSectionNames;
        private static C1FormatVersion CurrentFormatVersion;
        private static FlexReportPropsTable<C1FlexReport> PropertyTable;
        private static bool IsLicenseValidated;
        private static string DefaultCultureName;
        private static MeasurementDevice DefaultMeasurementDevice;
        private static string DefaultDocumentTitle;
        private bool exposeScriptObjects;
        private FieldCollection2 ReportStore;
        private SectionCollection sections;
        private GroupCollection groups;
        internal DataSourceCollection DataSources;
        private FontDataCollection fonts;
        private Layout PageLayout;
        private BehaviorOptions Behavior;
        private ReportInfo Info;
        private string reportName;
        internal int maxPages;
        internal string onOpenScript;
        internal string onCloseScript;
        internal string onNoDataScript;
        internal string onPageScript;
        internal string onErrorScript;
        internal string globalScripts;
        private object tag;
        private int labelOffset;
        private GrowShrinkModeEnum growShrinkMode;
        private int recordsPerPage;
        private NetworkCredential ProxyCredential;
        private string dataSourceName;
        private CultureInfo CurrentCulture;
        private Watermark HeaderWatermark;
        private Watermark OverlayWatermark;
        private bool? RightToLeftSetting;
        private int TabWidth;
        private ScriptEvaluator scriptEvaluator;
        private ExpressionCompiler ScopeManager;
        private string DefaultPrinterName;
        private string DefaultPaperName;
        private GraphicsHolder graphics;
        private IC1TextMeasurementContext TextMeasurer;
        private bool IsRendering;
        private bool IsIncrementalLoad;
        private DataHandler DataCursor;
        private DataContextHolder DataContext;
        private DataSource ActiveDataSource;
        private DataScope RootDataScope;
        private EvaluationContext EvaluationContext;
        private PageRenderer ScriptHost;
        private object SyncLock;
        private PageBuffer LayoutPass;
        private PageBuffer PreviousPass;
        private PageBuffer PendingPass;
        /// <summary>
        /// Receives the pages built by AddPages; StartNewPage compares its page count against
        /// MaxPages after each finished page.
        /// </summary>
        private PageBuffer OutputDocument;
        private PagingState CurrentPage;
        private PageInfo CurrentColumn;
        /// <summary>
        /// 1-based index of the balanced layout column being filled on the current physical page.
        /// It is reset to 1 by StartNewPage and raised when balanced mode moves to the next column.
        /// </summary>
        private int PageInSection;
        /// <summary>
        /// Running page count. It is set to 1 for the first page and incremented for every later
        /// page and for every extra horizontal piece AdvanceColumn creates. It is copied into each
        /// PageInfo.PageCount.
        /// </summary>
        private int PageCounter;
        private ColumnMode LayoutMode;
        /// <summary>
        /// CursorY is where the next section goes in the current column. PreviousCursorY is the
        /// body top below the page header and spanning repeated headers, and balanced mode restores
        /// it when it moves to the next column. MaxCursorY is the lowest point reached, which
        /// balanced mode passes to RenderPageFooter as the content bottom.
        /// </summary>
        private double PreviousCursorY;
        private double CursorY;
        private double MaxCursorY;
        /// <summary>
        /// Left edge of the current layout column. It starts at CurrentColumn.MarginLeft and grows
        /// by ColumnWidth each time balanced mode moves right.
        /// </summary>
        private double ColumnX;
        private bool IsPageEnded;
        private BreakKind PageState;
        private bool SuppressHeaders;
        private bool SuppressReportHeaders;
        /// <summary>
        /// Open group entries for the current page, each with a Header or Footer placement, a data
        /// scope and a reserved height. StartNewPage subtracts these heights from the page's
        /// content and footer bottoms.
        /// </summary>
        private GroupPagingList SectionList;
        private BreakPointList PrimaryRows;
        /// <summary>
        /// Candidate horizontal break positions for the element being split, filled by
        /// RenderOverflow and read in ascending order by RenderSectionSplit.
        /// </summary>
        private BreakPointList SecondaryRows;
        private DataScope PageDataScope;
        /// <summary>
        /// Data cursor position restored before each page footer is laid out, so the footer's
        /// fields evaluate against the record saved for the page.
        /// </summary>
        private int BookmarkIndex;
        private List<GroupEntry> PendingGroups;
        private OutlineBookmarkBuilder ContentBuilder;
        private Size PageSize;
        private int PageSerial;
        private Style DefaultStyle;
        private Style EmphasisStyle;
        private Style WarningStyle;
        private static bool? LicenseOverride;
        private EventHandler ReportStartedHandler;
        private EventHandler ReportFinishedHandler;
        private EventHandler DataChangedHandler;
        private ReportErrorEventHandler ErrorHandler;
        private ReportGetScriptObjectEventHandler ScriptObjectHandler;
        private EventHandler NoDataHandler;
        private ReportEventHandler PageStartHandler;
        private ReportEventHandler PageEndHandler;
        private ReportEventHandler SectionFormatHandler;
        private ReportEventHandler SectionFinishHandler;
        private static ReportVersion LicenseInfo;

        /// <summary>
        /// Runs once before the type is first used and fills the shared defaults.
        /// DefaultCultureName, DefaultDocumentTitle and LicenseOverride are not assigned here, so
        /// they keep their default null values.
        /// </summary>
        static C1FlexReport()
        {
            DefaultSettings = new ReportDefaults();
            DefaultSectionNames = new string[] { "Detail", "Header", "Footer", "PageHeader", "PageFooter" };
            IsLicenseValidated = false;
            DefaultMeasurementDevice = MeasurementDevice.Screen;
            LicenseInfo = ReportVersion.Parse("3.6.20091.52011");
            CurrentFormatVersion = new C1FormatVersion(FormatVersionNumber, "1.0.0.0");
            PropertyTable = new FlexReportPropsTable<C1FlexReport>();
        }

        private bool doEvents = true;
        private bool ignoreScriptErrors = true;
        private bool allowRender = true;
        private Dictionary<string, string> reportXmlByName = new Dictionary<string, string>();

        /// <summary>
        /// Licensing validation runs before InitializeReport, so a failed validation stops
        /// construction before any report state is built.
        /// </summary>
        public C1FlexReport()
        {
            C1.Util.Licensing.ProviderInfo.Validate(typeof(C1FlexReport), this);
            InitializeReport();
        }

        /// <summary>
        /// The ShouldSerializeX and ResetX pairs follow the System.ComponentModel naming pattern
        /// that designers and property grids use. It tells them whether a value differs from its
        /// default and lets them restore it. RightToLeft counts as set only when the nullable holds
        /// a value.
        /// </summary>
        private bool ShouldSerializeRightToLeft()
        {
            return this.RightToLeftSetting.HasValue;
        }

        private void ResetRightToLeft()
        {
            // Null means no explicit setting.
            this.RightToLeftSetting = null;
        }

        /// <summary>
        /// The remaining pairs delegate to the owned option objects, which decide for themselves
        /// whether they hold non-default data and how to reset.
        /// </summary>
        private bool ShouldSerializeReportInfo()
        {
            return this.Info.ShouldSerialize();
        }

        private void ResetReportInfo()
        {
            this.Info.Clear();
        }

        private bool ShouldSerializeLayout()
        {
            return this.PageLayout.ShouldSerialize();
        }

        private void ResetLayout()
        {
            this.PageLayout.Reset();
        }

        private bool ShouldSerializeBehaviorOptions()
        {
            return this.Behavior.ShouldSerialize();
        }

        private void ResetBehaviorOptions()
        {
            this.Behavior.Reset();
        }

        private bool ShouldSerializeWatermark()
        {
            return this.HeaderWatermark.ShouldSerialize();
        }

        private void ResetWatermark()
        {
            this.HeaderWatermark.Reset();
        }

        private bool ShouldSerializeOverlay()
        {
            return this.OverlayWatermark.ShouldSerialize();
        }

        private void ResetOverlay()
        {
            this.OverlayWatermark.Reset();
        }

        private bool ShouldSerializeFont()
        {
            return this.fonts.ShouldSerialize();
        }

        private void ResetFonts()
        {
            this.fonts.Reset();
        }

        /// <summary>
        /// Fallback used when the reader meets an element class it cannot create. A TextField is
        /// built whose text is the UnsupportedFieldType message with className substituted. The
        /// element's stored properties are then deserialized into that TextField, so the reader
        /// consumes them and they land on the placeholder instead.
        /// </summary>
        private object CreateUnsupportedField(C1ReaderBase reader, string className)
        {
            TextField field = new TextField {
                Text = string.Format(Strings.UnsupportedFieldType, className)
            };
            new FieldBase.FieldSerializerBase<TextField>().Deserialize(reader, field);
            return field;
        }

        /// <summary>
        /// Every instance returns the same static table built in the static constructor; derived
        /// types can override to supply their own.
        /// </summary>
        internal virtual IC1PropsTable GetPropsTable()
        {
            return PropertyTable;
        }

        /// <summary>
        /// The base implementation writes nothing; overrides provide the output.
        /// </summary>
        protected virtual void Write(C1WriterBase writer)
        {
        }

        /// <summary>
        /// The base implementation reads nothing; overrides handle the properties.
        /// </summary>
        protected virtual void ReadProp(C1ReaderBase reader)
        {
        }

        /// <summary>
        /// Safe to call repeatedly: the null check on DefaultStyle makes only the first call build
        /// the styles. EmphasisStyle and WarningStyle are children of DefaultStyle and inherit from
        /// it through Parents, so they change only size 12 or red foreground. Culture and
        /// right-to-left are read once, at the time of the first call.
        /// </summary>
        private void InitStyles()
        {
            if (this.DefaultStyle != null)
            {
                return;
            }
            this.DefaultStyle = new Style { Owner = this.Document.Style.Children };
            this.DefaultStyle.FontName = "Arial";
            this.DefaultStyle.FontSize = 10f;
            this.DefaultStyle.Culture = this.ActualCulture;
            this.DefaultStyle.RightToLeft = this.ActualRightToLeft;
            this.DefaultStyle.ForeColor = C1Colors.Black;
            this.EmphasisStyle = new Style { Owner = this.DefaultStyle.Children };
            this.EmphasisStyle.FontSize = 12f;
            this.EmphasisStyle.Parents = this.DefaultStyle;
            this.WarningStyle = new Style { Owner = this.DefaultStyle.Children };
            this.WarningStyle.ForeColor = C1Colors.Red;
            this.WarningStyle.Parents = this.DefaultStyle;
        }

        /// <summary>
        /// Both section and layout property changes are forwarded to the same notification, so any
        /// edit to either marks the report definition as changed.
        /// </summary>
        private void OnSectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnReportDefinitionChanged();
        }

        private void OnLayoutPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnReportDefinitionChanged();
        }

        /// <summary>
        /// These three helpers only pick the XmlDocumentWrapper factory that matches the input
        /// kind.
        /// </summary>
        private static XmlDocumentWrapperBase LoadXmlFromStream(Stream stream)
        {
            return XmlDocumentWrapper.FromStream(stream);
        }

        private static XmlDocumentWrapperBase LoadXmlFromString(string xml)
        {
            return XmlDocumentWrapper.FromString(xml);
        }

        private static XmlDocumentWrapperBase LoadXmlFromFile(string fileName)
        {
            return XmlDocumentWrapper.FromFile(fileName);
        }

        /// <summary>
        /// GetUniqueName is applied before Add, so asking twice for the same name yields two
        /// dictionary entries with different names.
        /// </summary>
        internal DictionaryImage AddDictionaryImage(string name)
        {
            DictionaryImage image = new DictionaryImage(this.Document.Dictionary.GetUniqueName(name));
            this.Document.Dictionary.Add(image);
            return image;
        }

        /// <summary>
        /// Splits one background and one content area across the grid of fragments an element was
        /// broken into. Each fragment then shows only its slice. The first pass measures each row:
        /// its height is the tallest fragment and its width the sum of the fragment widths. The
        /// half-border widths, plus padding for the content area, are subtracted where borders
        /// fall. Row widths are reduced to their maximum and row heights are summed. The second
        /// pass gives every fragment a Thickness offset that shifts the full-size area so the right
        /// part lines up.
        /// </summary>
        private void ApplyBorderOffsets(LayoutElement element)
        {
            // An element that was never split has no grid, so there is nothing to offset. Its
            // children are not visited either.
            if (element.Grid == null)
            {
                return;
            }
            SectionGroup grid = element.Grid;
            RenderObject owner = element.Render;
            Border border = owner.Style.GetBorder();
            // Only half of each border width is removed at an edge.
            Thickness thickness = new Thickness(border.Left.ActualWidth / 2.0, border.Top.ActualWidth / 2.0, border.Right.ActualWidth / 2.0, border.Bottom.ActualWidth / 2.0);
            Thickness padding = owner.Style.Padding;
            double[] rowHeights = new double[grid.Rows.Count];
            double[] contentHeights = new double[grid.Rows.Count];
            Size outerSize = Utils.ZeroSize;
            Size innerSize = Utils.ZeroSize;
            for (int i = 0; i < grid.Rows.Count; i++)
            {
                SectionGroup.SectionRow row = grid.Rows[i];
                double maxHeight = 0.0;
                double totalWidth = 0.0;
                for (int j = 0; j < row.Count; j++)
                {
                    RenderFragment renderFragment = row[j].Fragment;
                    maxHeight = Math.Max(maxHeight, renderFragment.Bounds.Height);
                    totalWidth += renderFragment.Bounds.Width;
                }
                double height = maxHeight;
                double contentHeight = maxHeight;
                // The first row always loses the top half-border. When vertical split mode is not
                // None, every row does, because each piece is treated as having its own top and
                // bottom border; the last row is handled the same way below.
                if ((i == 0) || (owner.BordersSplitVertMode != BordersSplitMode.None))
                {
                    height -= thickness.Top;
                    contentHeight -= thickness.Top + padding.Top;
                }
                if ((i == (element.Grid.Rows.Count - 1)) || (owner.BordersSplitVertMode != BordersSplitMode.None))
                {
                    height -= thickness.Bottom;
                    contentHeight -= thickness.Bottom + padding.Bottom;
                }
                // The left and right halves come off once per row. When horizontal split mode is
                // not None, every extra fragment in the row loses both halves again. Example:
                // three fragments 100 wide with 2-unit borders (halves of 1) give 300 - 2 = 298,
                // then 298 - 2*2 = 294.
                double width = (totalWidth - thickness.Left) - thickness.Right;
                double contentWidth = (((totalWidth - thickness.Left) - thickness.Right) - padding.Left) - padding.Right;
                if (owner.BordersSplitHorzMode != BordersSplitMode.None)
                {
                    width -= (row.Count - 1) * (thickness.Left + thickness.Right);
                    contentWidth -= (row.Count - 1) * (((thickness.Left + thickness.Right) + padding.Left) + padding.Right);
                }
                // The outer size is the widest row by the sum of all row heights; the inner size
                // is built the same way from the content values.
                outerSize.Width = Math.Max(outerSize.Width, width);
                innerSize.Width = Math.Max(innerSize.Width, contentWidth);
                rowHeights[i] = height;
                contentHeights[i] = contentHeight;
                outerSize.Height += height;
                innerSize.Height += contentHeight;
            }
            double offsetY = 0.0;
            double contentOffsetY = 0.0;
            for (int k = 0; k < grid.Rows.Count; k++)
            {
                SectionGroup.SectionRow row = grid.Rows[k];
                // Top is minus the height of all rows above, and Bottom is whatever lies below
                // this row. Example: row heights 100 and 60 give a total of 160. Row 0 gets Top 0
                // and Bottom 60; row 1 gets Top -100 and Bottom 160 - 100 - 60 = 0.
                Thickness backgroundOffset = new Thickness {
                    Top = offsetY
                };
                backgroundOffset.Bottom = (outerSize.Height + offsetY) - rowHeights[k];
                Thickness contentOffset = new Thickness();
                // Vertical content offsets are applied only when the element is marked
                // IsSplitStart; otherwise the content offset stays zero.
                if (element.IsSplitStart)
                {
                    contentOffset.Top = contentOffsetY;
                    contentOffset.Bottom = (innerSize.Height + contentOffsetY) - contentHeights[k];
                }
                offsetY -= rowHeights[k];
                contentOffsetY -= contentHeights[k];
                double offsetX = 0.0;
                double contentOffsetX = 0.0;
                for (int m = 0; m < row.Count; m++)
                {
                    RenderFragment renderFragment = row[m].Fragment;
                    double width = renderFragment.Bounds.Width;
                    double contentWidth = renderFragment.Bounds.Width;
                    // The same edge rule as the rows, applied horizontally: the first and last
                    // fragment lose their outer half-border, or every fragment does when
                    // horizontal split mode is not None.
                    if ((m == 0) || (owner.BordersSplitHorzMode != BordersSplitMode.None))
                    {
                        width -= thickness.Left;
                        contentWidth -= thickness.Left + padding.Left;
                    }
                    if ((m == (row.Count - 1)) || (owner.BordersSplitHorzMode != BordersSplitMode.None))
                    {
                        width -= thickness.Right;
                        contentWidth -= thickness.Right + padding.Right;
                    }
                    backgroundOffset.Left = offsetX;
                    backgroundOffset.Right = (outerSize.Width + offsetX) - width;
                    // Horizontal content offsets are applied only when the element is marked
                    // IsSplitEnd.
                    if (element.IsSplitEnd)
                    {
                        contentOffset.Left = contentOffsetX;
                        contentOffset.Right = (innerSize.Width + contentOffsetX) - contentWidth;
                    }
                    offsetX -= width;
                    contentOffsetX -= contentWidth;
                    // Thickness is a value type, so each fragment gets its own copy of the offsets
                    // as they stand at this point in the loop.
                    renderFragment.BackgroundOffset = backgroundOffset;
                    renderFragment.ContentOffset = contentOffset;
                }
            }
            // Clearing Grid makes a second call on the same cell return at once. The recursion
            // gives nested split elements their own offsets.
            foreach (SectionGroup.SectionRow row in grid.Rows)
            {
                foreach (LayoutElement cell in row)
                {
                    cell.Grid = null;
                    if (cell.HasChildren)
                    {
                        foreach (LayoutElement child in cell.Children)
                        {
                            this.ApplyBorderOffsets(child);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called right after PlaceSection for every section element, so offsets are computed from
        /// its final placement.
        /// </summary>
        private void ApplyRenderOffsets(SectionElement element)
        {
            this.ApplyBorderOffsets(element);
        }

        /// <summary>
        /// Turns every entry of paging.Columns into one C1Page in OutputDocument. Body changes
        /// happen under SyncLock: all pages share one RenderSection, created at index 0 if the body
        /// is empty. Each page gets one section fragment covering the full page, with child
        /// fragments added in this order: header watermark, placed sections, overlay. The page
        /// takes its horizontal margins from its PageInfo and its vertical margins from the shared
        /// PagingState.
        /// </summary>
        private void AddPages(PagingState paging)
        {
            int firstPageIndex;
            lock (this.SyncLock)
            {
                RenderSection renderSection;
                if (this.OutputDocument.Document.Body.Sections.Count <= 0)
                {
                    renderSection = new RenderSection();
                    this.OutputDocument.Document.Body.Sections.Add(renderSection);
                }
                else
                {
                    renderSection = this.OutputDocument.Document.Body.Sections[0];
                }
                // Index of the first page added by this call, recorded before any page is added
                // and passed to OnPagesLoaded.
                firstPageIndex = this.OutputDocument.Pages.Count;
                foreach (PageInfo info in paging.Columns)
                {
                    C1Page page = new C1Page(this.Document) {
                        Owner = this,
                        PageIndex = this.OutputDocument.Pages.Count,
                        X = info.Index,
                        Y = paging.Top,
                        PageNo = info.PageNo,
                        PageCount = info.PageCount,
                        FullWidth = info.Width,
                        FullHeight = paging.Height,
                        Margins = new Thickness(info.MarginLeft, paging.MarginTop, info.MarginRight, paging.MarginBottom)
                    };
                    RenderSectionFragment item = new RenderSectionFragment(renderSection) {
                        Bounds = new Rect(0.0, 0.0, page.FullWidth, page.FullHeight)
                    };
                    page.Fragments.Add(item);
                    RenderFragment watermark = this.HeaderWatermark.CreateRenderFragment(page, "Watermark");
                    if (watermark != null)
                    {
                        renderSection.ChildObjects.Add(watermark.RenderObject);
                        item.ChildFragments.Add(watermark);
                    }
                    foreach (SectionElement section in info.Sections)
                    {
                        // A render object is added to the shared section only if it has no owner
                        // yet, so a section already attached is not added twice.
                        if (section.Render.Owner == null)
                        {
                            renderSection.ChildObjects.Add(section.Render);
                        }
                        item.ChildFragments.Add(section.Fragment);
                    }
                    watermark = this.OverlayWatermark.CreateRenderFragment(page, "Overlay");
                    if (watermark != null)
                    {
                        renderSection.ChildObjects.Add(watermark.RenderObject);
                        item.ChildFragments.Add(watermark);
                    }
                    this.OutputDocument.Pages.Add(page);
                }
            }
            // Only incremental loads update PageCount and raise notifications, and they do so
            // after the lock is released.
            if (this.IsIncrementalLoad)
            {
                base.PageCount += paging.Columns.Count;
                base.FirePageCountChanged();
                this.OnPagesLoaded(firstPageIndex, paging.Columns.Count);
            }
        }

        /// <summary>
        /// Renders a page-level section under the root data scope and places it in the current
        /// column inside the given rectangle. The previous scope is put back at the end.
        /// </summary>
        private void RenderSectionAt(Section section, double left, double top, double right, double bottom)
        {
            DataScope backup = this.ScopeManager.ReplaceScope(this.RootDataScope);
            this.RunSectionPrintScripts(section);
            SectionElement element = section.CreateRenderInfo();
            section.ApplyStyle(element);
            this.PlaceSection(element, this.CurrentColumn, left, top, right, bottom);
            this.ApplyRenderOffsets(element);
            this.ScopeManager.ReplaceScope(backup);
        }

        /// <summary>
        /// Draws the open group footers for the current balanced column in two passes. The first
        /// walks SectionList from the end. It stacks footers that print at page bottom upward from
        /// FooterBottom and stops at the first footer that does not print there. The second places
        /// entries 0..i downward from CursorY while CursorY is still above the remaining bottom.
        /// Example: footers A, B, C where only A does not print at page bottom. C ends at
        /// FooterBottom and B sits above it; the loop then stops at A with i = 0, and A follows the
        /// body at CursorY.
        /// </summary>
        private void RenderPageFooters()
        {
            bool anyAtPageBottom = false;
            double bottom = this.CurrentPage.FooterBottom;
            int i = this.SectionList.ItemCount - 1;
            for (; i >= 0; i--)
            {
                GroupPagingInfo data = this.SectionList[i];
                if (data.Placement == PlacementMode.Footer)
                {
                    Section footer = data.Group.SectionFooter;
                    if (!footer.PrintAtPageBottom)
                    {
                        break;
                    }
                    anyAtPageBottom = true;
                    DataScope backup = this.ScopeManager.ReplaceScope(data.DataScope);
                    // When this option is set, the footer is laid out again for each repetition,
                    // so its formatting reflects the current scope. Otherwise the earlier layout
                    // is reused.
                    if (this.Behavior.FireOnFormatForEachInstanceOfRepeatedGroupSection)
                    {
                        footer.LayoutSection(false, true);
                    }
                    if (footer.Visible)
                    {
                        this.RunSectionPrintScripts(footer);
                        SectionElement element = footer.CreateRenderInfo();
                        footer.ApplyStyle(element);
                        double footerHeight = footer.RenderHeight;
                        this.PlaceSection(element, this.CurrentColumn, this.ColumnX, bottom - footerHeight, this.ColumnX + this.CurrentPage.ColumnWidth, bottom);
                        bottom -= footerHeight;
                        this.ApplyRenderOffsets(element);
                    }
                    this.ScopeManager.ReplaceScope(backup);
                }
            }
            // If the first loop never breaks, i ends at -1 and this loop does nothing.
            for (int j = 0; (j <= i) && DoubleExtensions.IsLessThan(this.CursorY, bottom); j++)
            {
                GroupPagingInfo data = this.SectionList[j];
                if (data.Placement == PlacementMode.Footer)
                {
                    Section footer = data.Group.SectionFooter;
                    DataScope scope = this.ScopeManager.ReplaceScope(data.DataScope);
                    if (this.Behavior.FireOnFormatForEachInstanceOfRepeatedGroupSection)
                    {
                        footer.LayoutSection(false, true);
                    }
                    if (footer.Visible)
                    {
                        this.RunSectionPrintScripts(footer);
                        SectionElement element = footer.CreateRenderInfo();
                        footer.ApplyStyle(element);
                        this.PlaceSection(element, this.CurrentColumn, this.ColumnX, this.CursorY, this.ColumnX + this.CurrentPage.ColumnWidth, this.CursorY + footer.RenderHeight);
                        this.CursorY = element.Bottom;
                        this.ApplyRenderOffsets(element);
                    }
                    this.ScopeManager.ReplaceScope(scope);
                }
            }
            // When any footer sat at the page bottom, the column counts as filled down to
            // FooterBottom.
            if (anyAtPageBottom)
            {
                this.MaxCursorY = Math.Max(this.MaxCursorY, this.CurrentPage.FooterBottom);
                return;
            }
            this.MaxCursorY = Math.Max(this.MaxCursorY, this.CursorY);
        }

        /// <summary>
        /// Places an element that may be wider than one output page. With horizontal splitting off,
        /// it spans all layout columns starting at the left margin. With splitting on, the
        /// available width is the current piece's width less its margins. Break positions that fit
        /// are tried in ascending order, and the first successful SplitInner is placed.
        /// AdvanceColumn then moves on to the next piece, and the break positions of the remaining
        /// element are recomputed. When no split is possible and the tracker has nothing pending,
        /// the whole element is placed as is.
        /// </summary>
        private void RenderSectionSplit(SectionElement element, double top, double bottom)
        {
            if (!this.BehaviorOptions.AllowHorizontalSplitting)
            {
                this.PlaceSection(element, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, (this.CurrentPage.ColumnWidth * this.CurrentPage.ColumnCount) + this.CurrentColumn.MarginLeft, bottom);
                return;
            }
            element.RenderOverflow(this, this.SecondaryRows, element.Width, 0.0, 0.0, element.Width);
            ValueBase split;
            RenderTracker tracker = new RenderTracker(this);
            bool placed = false;
            while (true)
            {
                // Example: a piece 850 wide with margins of 50 on each side leaves 750 available.
                double available = (this.CurrentColumn.Width - this.CurrentColumn.MarginLeft) - this.CurrentColumn.MarginRight;
                if ((this.SecondaryRows.Count > 0) && DoubleExtensions.IsLessOrEqual(this.SecondaryRows[0].Position, available))
                {
                    int index = 0;
                    split = null;
                    // Each candidate gets a SplitRequest carrying the slack between the break
                    // position and the available width.
                    for (; (index < this.SecondaryRows.Count) && DoubleExtensions.IsLessOrEqual(this.SecondaryRows[index].Position, available); index++)
                    {
                        split = element.SplitInner(new SplitRequest(this.SecondaryRows[index], available - this.SecondaryRows[index].Position), tracker);
                        if (split != null)
                        {
                            break;
                        }
                    }
                    if (split != null)
                    {
                        SectionElement part = (SectionElement)element.AppendVerticalSplit(split);
                        this.PlaceSection(part, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                        this.AdvanceColumn();
                        this.SecondaryRows.Clear();
                        element.RenderOverflow(this, this.SecondaryRows, element.Width, 0.0, 0.0, element.Width);
                        // Break positions at the element's edges are dropped after each split,
                        // leaving only interior break candidates.
                        this.SecondaryRows.RemoveEdges(element.Width);
                        continue;
                    }
                    // The loop ran at least once, because SecondaryRows[0] fit, so index - 1 is
                    // valid. A last fitting break exactly at the available width means the element
                    // fits and is placed whole.
                    if (DoubleExtensions.AlmostEquals(this.SecondaryRows[index - 1].Position, available))
                    {
                        this.PlaceSection(element, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                        placed = true;
                        break;
                    }
                }
                if (element.FitsWidth(available))
                {
                    this.PlaceSection(element, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                    placed = true;
                    break;
                }
                split = element.SplitInner(new SplitRequest(available, 0.0), tracker);
                if (split != null)
                {
                    SectionElement part = (SectionElement)element.AppendVerticalSplit(split);
                    this.PlaceSection(part, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                    this.AdvanceColumn();
                    this.SecondaryRows.Clear();
                    element.RenderOverflow(this, this.SecondaryRows, element.Width, 0.0, 0.0, element.Width);
                    this.SecondaryRows.RemoveEdges(element.Width);
                }
                else
                {
                    // When nothing is pending the loop ends and the element is placed whole below.
                    // Otherwise everything is marked visited and the split is retried.
                    if (!tracker.HasPending())
                    {
                        break;
                    }
                    tracker.MarkAllVisited();
                }
            }
            if (!placed)
            {
                this.PlaceSection(element, this.CurrentColumn, this.CurrentColumn.MarginLeft, top, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
            }
            // Later sections start again in the first piece of the page.
            this.CurrentColumn = this.CurrentPage.Columns[0];
        }

        /// <summary>
        /// Same two-pass scheme as RenderPageFooters, but over footer sources, and each footer goes
        /// through RenderSectionSplit. From the end of the list, footers that print at page bottom
        /// are stacked upward from bottom. The remaining sources are then placed downward from top
        /// while top is above bottom. Outlines are cleared before each repeated instance is
        /// rendered.
        /// </summary>
        private void RenderRepeatedGroupFooters(List<IFlexReportSource> sources, double top, double bottom)
        {
            int i = sources.Count - 1;
            for (; (i >= 0) && sources[i].FooterSection.PrintAtPageBottom; i--)
            {
                IFlexReportSource provider = sources[i];
                Section section = provider.FooterSection;
                DataScope scope = this.ScopeManager.ReplaceScope(provider.DataScopeSource);
                if (this.Behavior.FireOnFormatForEachInstanceOfRepeatedGroupSection)
                {
                    section.LayoutSection(false, true);
                }
                if (section.Visible)
                {
                    this.RunSectionPrintScripts(section);
                    section.ClearOutlines();
                    SectionElement element = section.CreateRenderInfo();
                    section.ApplyStyle(element);
                    double height = section.RenderHeight;
                    this.RenderSectionSplit(element, bottom - height, bottom);
                    bottom -= height;
                    this.ApplyRenderOffsets(element);
                }
                this.ScopeManager.ReplaceScope(scope);
            }
            for (int j = 0; (j <= i) && DoubleExtensions.IsLessThan(top, bottom); j++)
            {
                IFlexReportSource provider = sources[j];
                Section section = provider.FooterSection;
                DataScope scope = this.ScopeManager.ReplaceScope(provider.DataScopeSource);
                if (this.Behavior.FireOnFormatForEachInstanceOfRepeatedGroupSection)
                {
                    section.LayoutSection(false, true);
                }
                if (section.Visible)
                {
                    this.RunSectionPrintScripts(section);
                    section.ClearOutlines();
                    SectionElement element = section.CreateRenderInfo();
                    section.ApplyStyle(element);
                    this.RenderSectionSplit(element, top, bottom);
                    top = element.Bottom;
                    this.ApplyRenderOffsets(element);
                }
                this.ScopeManager.ReplaceScope(scope);
            }
        }

        /// <summary>
        /// Finishes the page's bottom area. The page footer is drawn first, then repeated group and
        /// report footers between top and the remaining bottom, then page footers for the extra
        /// horizontal pieces. The page footer is measured under PageDataScope with the data cursor
        /// moved to BookmarkIndex. The MeasureScope is disposed in finally so the scope is restored
        /// even if layout throws. In the first piece, the footer spans every layout column when
        /// horizontal splitting is off.
        /// </summary>
        private void RenderPageFooter(double top)
        {
            double bottom = this.CurrentPage.Height - this.CurrentPage.MarginBottom;
            MeasureScope scope;
            if (this.CurrentPage.HasPageFooter)
            {
                scope = new MeasureScope(this.ScopeManager, this.PageDataScope);
                try
                {
                    this.DataCursor.SetBookmark(this.BookmarkIndex);
                    this.CurrentColumn = this.CurrentPage.Columns[0];
                    Section pageFooter = this.sections.PageFooter;
                    pageFooter.LayoutSection(false, true);
                    if (pageFooter.Visible)
                    {
                        if (this.BehaviorOptions.AllowHorizontalSplitting)
                        {
                            this.RenderSectionAt(pageFooter, this.CurrentColumn.MarginLeft, bottom - this.sections.PageFooter.RenderHeight, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                        }
                        else
                        {
                            this.RenderSectionAt(pageFooter, this.CurrentColumn.MarginLeft, bottom - this.sections.PageFooter.RenderHeight, this.CurrentColumn.MarginLeft + (this.CurrentPage.ColumnWidth * this.CurrentPage.ColumnCount), bottom);
                        }
                        bottom -= pageFooter.RenderHeight;
                    }
                }
                finally
                {
                    scope.Dispose();
                }
            }
            // The Any check matches the filter below, so the list is never empty when this block
            // runs.
            if (this.CurrentPage.HasRepeatedFooter || this.SectionList.Any<GroupPagingInfo>(info => !info.IsNested && (info.Placement == PlacementMode.Header)))
            {
                List<IFlexReportSource> list = new List<IFlexReportSource>();
                // Collected from the end of SectionList, with the report added last as the
                // outermost source. The bottom-stacking pass in RenderRepeatedGroupFooters
                // therefore starts with the report footer and works inward.
                for (int i = this.SectionList.ItemCount - 1; i >= 0; i--)
                {
                    GroupPagingInfo data = this.SectionList[i];
                    if (!data.IsNested && (data.Placement == PlacementMode.Header))
                    {
                        list.Add(data);
                    }
                }
                if (this.CurrentPage.HasRepeatedFooter)
                {
                    list.Add(this);
                }
                this.RenderRepeatedGroupFooters(list, top, bottom);
            }
            // The first piece got its page footer above; every further piece added by
            // AdvanceColumn gets its own copy here.
            if (this.CurrentPage.HasPageFooter && (this.CurrentPage.Columns.Count > 1))
            {
                scope = new MeasureScope(this.ScopeManager, this.PageDataScope);
                try
                {
                    this.DataCursor.SetBookmark(this.BookmarkIndex);
                    for (int k = 1; k < this.CurrentPage.Columns.Count; k++)
                    {
                        this.CurrentColumn = this.CurrentPage.Columns[k];
                        this.sections.PageFooter.LayoutSection(false, true);
                        if (this.sections.PageFooter.Visible)
                        {
                            this.RenderSectionAt(this.sections.PageFooter, this.CurrentColumn.MarginLeft, (this.CurrentPage.Height - this.CurrentPage.MarginBottom) - this.sections.PageFooter.RenderHeight, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, bottom);
                            bottom -= this.sections.PageFooter.RenderHeight;
                        }
                    }
                }
                finally
                {
                    scope.Dispose();
                }
            }
        }

        /// <summary>
        /// Reprints the header of each open group whose section has Repeat set. The data handler is
        /// moved to the group's first record, so the header shows the group's first-record values.
        /// In a multi-column page, a column-layout header goes into the current column and only
        /// advances CursorY. Any other header spans the page: BodyTop and PreviousCursorY move
        /// below it, so balanced columns start underneath. On a new page in multi-column
        /// non-balanced mode, column-layout headers are skipped.
        /// </summary>
        private void RenderRepeatedHeaders(bool isNewPage)
        {
            for (int i = 0; i < this.SectionList.ItemCount; i++)
            {
                GroupPagingInfo data = this.SectionList[i];
                Section headerSection = data.Group.SectionHeader;
                if (headerSection.Repeat)
                {
                    using (MeasureScope scope = new MeasureScope(this.ScopeManager, data.DataScope))
                    {
                        data.DataScope.DataHandler.MoveFirst();
                        headerSection.LayoutSection(false, true);
                        if (headerSection.Visible)
                        {
                            if (!headerSection.UseColumnLayout || (this.CurrentPage.ColumnCount <= 1) || !isNewPage || (this.LayoutMode == ColumnMode.Balanced))
                            {
                                this.RunSectionPrintScripts(headerSection);
                                double renderHeight = headerSection.RenderHeight;
                                SectionElement element = headerSection.CreateRenderInfo();
                                headerSection.ApplyStyle(element);
                                if ((this.CurrentPage.ColumnCount > 1) && headerSection.UseColumnLayout)
                                {
                                    this.PlaceSection(element, this.CurrentColumn, this.ColumnX, this.CursorY, this.ColumnX + this.CurrentPage.ColumnWidth, this.CursorY + renderHeight);
                                    this.CursorY += renderHeight;
                                }
                                else
                                {
                                    this.RenderSectionSplit(element, this.CursorY, this.CursorY + renderHeight);
                                    this.CurrentPage.BodyTop += renderHeight;
                                    this.CursorY += renderHeight;
                                    this.PreviousCursorY = this.CursorY;
                                }
                                this.ApplyRenderOffsets(element);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ends the current page, if any, and starts the next one. In balanced multi-column mode,
        /// the current column's footers are drawn first. If allowNextColumn is set and a column
        /// remains, the method moves to that column and returns without ending the page. Otherwise
        /// it renders the page footer, adds the pages and fires OnEndPage. It then builds a fresh
        /// PagingState with a page header, repeated headers and reserved footer space.
        /// </summary>
        private void StartNewPage(bool allowNextColumn)
        {
            int top;
            int pageNo;
            Section pageFooter;
            Section reportFooter;
            DataScope scope;
            if (this.CurrentPage != null)
            {
                double contentBottom;
                if ((this.CurrentPage.ColumnCount > 1) && (this.LayoutMode == ColumnMode.Balanced))
                {
                    this.RenderPageFooters();
                    // Example: with 3 columns, PageInSection goes 1, 2, 3. At 3 the test fails and
                    // the physical page is finished.
                    if (allowNextColumn && (this.PageInSection < this.CurrentPage.ColumnCount))
                    {
                        this.PageInSection++;
                        this.ColumnX += this.CurrentPage.ColumnWidth;
                        this.CursorY = this.PreviousCursorY;
                        this.RenderRepeatedHeaders(false);
                        for (int j = 0; j < this.SectionList.Count; j++)
                        {
                            GroupPagingInfo data = this.SectionList[j];
                            if (data.Placement == PlacementMode.Footer)
                            {
                                // ContentBottom is assigned rather than reduced here, so the value
                                // comes from the last Footer entry in SectionList.
                                this.CurrentPage.ContentBottom = this.CurrentPage.FooterBottom - data.Height;
                            }
                        }
                        this.IsPageEnded = true;
                        return;
                    }
                    // In balanced mode the deepest column sets where the repeated footers start;
                    // otherwise the single cursor does.
                    contentBottom = this.MaxCursorY;
                }
                else
                {
                    contentBottom = this.CursorY;
                }
                this.RenderPageFooter(contentBottom);
                this.AddPages(this.CurrentPage);
                this.OnEndPage(this.CurrentPage.Columns[this.CurrentPage.Columns.Count - 1].PageNo);
                // A positive MaxPages stops rendering by throwing once that many pages exist.
                // Example: with MaxPages 5, the throw comes right after the fifth page is added.
                if ((this.MaxPages > 0) && (this.OutputDocument.Pages.Count >= this.MaxPages))
                {
                    throw new RenderAbortException();
                }
                // Top is the page's row position, used as each C1Page's Y. The page number
                // continues after the last piece. Example: pieces numbered 3 and 4 make the next
                // page 5.
                top = this.CurrentPage.Top + 1;
                pageNo = this.CurrentPage.Columns[this.CurrentPage.Columns.Count - 1].PageNo + 1;
                this.PageCounter++;
            }
            else
            {
                top = 0;
                pageNo = 1;
                this.PageCounter = 1;
            }
            this.CurrentPage = new PagingState();
            this.CurrentPage.Top = top;
            this.CurrentPage.ApplyLayout(this.PageLayout);
            this.CurrentColumn = new PageInfo();
            this.CurrentColumn.Index = 0;
            this.CurrentColumn.PageNo = pageNo;
            this.CurrentColumn.PageCount = this.PageCounter;
            this.CurrentColumn.ApplyLayout(this.PageLayout);
            this.CurrentPage.Columns.Add(this.CurrentColumn);
            this.CursorY = this.CurrentPage.BodyTop;
            this.PreviousCursorY = this.CursorY;
            this.MaxCursorY = this.CurrentPage.BodyTop;
            this.ColumnX = this.CurrentColumn.MarginLeft;
            this.PageInSection = 1;
            // Layout is applied again after RunPageScripts and the cursor fields reset again, so
            // whatever the scripts leave in PageLayout is used for this page.
            this.RunPageScripts();
            this.CurrentPage.ApplyLayout(this.PageLayout);
            this.CurrentColumn.ApplyLayout(this.PageLayout);
            this.CursorY = this.CurrentPage.BodyTop;
            this.MaxCursorY = this.CurrentPage.BodyTop;
            this.ColumnX = this.CurrentColumn.MarginLeft;
            if (!this.SuppressHeaders)
            {
                // With report headers suppressed, the page header still prints if
                // PageLayout.PageHeader is AllPages or NotWithReportHdr.
                if (!this.SuppressReportHeaders || (this.PageLayout.PageHeader == HdrFtrEnum.AllPages) || (this.PageLayout.PageHeader == HdrFtrEnum.NotWithReportHdr))
                {
                    this.sections.PageHeader.LayoutSection(false, true);
                    if (this.sections.PageHeader.Visible)
                    {
                        double height = this.sections.PageHeader.RenderHeight;
                        if (this.BehaviorOptions.AllowHorizontalSplitting)
                        {
                            this.RenderSectionAt(this.sections.PageHeader, this.CurrentColumn.MarginLeft, this.CurrentPage.MarginTop, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, height);
                        }
                        else
                        {
                            this.RenderSectionAt(this.sections.PageHeader, this.CurrentColumn.MarginLeft, this.CurrentPage.MarginTop, this.CurrentColumn.MarginLeft + (this.CurrentPage.ColumnWidth * this.CurrentPage.ColumnCount), height);
                        }
                        this.CursorY += height;
                        this.PreviousCursorY = this.CursorY;
                        this.CurrentPage.BodyTop += height;
                    }
                }
            }
            this.RenderRepeatedHeaders(true);
            pageFooter = this.sections.PageFooter;
            reportFooter = this.sections.Footer;
            // The page footer is laid out under the root scope before any body content. Its
            // visibility and height are then known and its space can be reserved.
            scope = this.ScopeManager.ReplaceScope(this.RootDataScope);
            pageFooter.LayoutSection(false, true);
            this.ScopeManager.ReplaceScope(scope);
            if (pageFooter.Visible)
            {
                if (!this.SuppressHeaders || (this.PageLayout.PageFooter == HdrFtrEnum.AllPages) || (this.PageLayout.PageFooter == HdrFtrEnum.NotWithReportFtr))
                {
                    if (!this.SuppressReportHeaders || (this.PageLayout.PageFooter == HdrFtrEnum.AllPages) || (this.PageLayout.PageFooter == HdrFtrEnum.NotWithReportHdr))
                    {
                        this.CurrentPage.HasPageFooter = true;
                        this.CurrentPage.FooterBottom -= pageFooter.RenderHeight;
                        this.CurrentPage.ContentBottom -= pageFooter.RenderHeight;
                    }
                }
            }
            // A visible report footer with Repeat set takes space on every page, and
            // RenderPageFooter draws it through the report's own footer source.
            if ((reportFooter != null) && reportFooter.Visible && reportFooter.Repeat)
            {
                this.CurrentPage.HasRepeatedFooter = true;
                this.CurrentPage.FooterBottom -= reportFooter.RenderHeight;
                this.CurrentPage.ContentBottom -= reportFooter.RenderHeight;
            }
            // Header-placement groups get their footers drawn in the page's footer area, so they
            // reduce both the content and footer bottoms. Footer-placement groups reduce only the
            // content bottom.
            foreach (GroupPagingInfo info in this.SectionList)
            {
                PlacementMode placement = info.Placement;
                if (placement != PlacementMode.Header)
                {
                    if (placement == PlacementMode.Footer)
                    {
                        this.CurrentPage.ContentBottom -= info.Height;
                    }
                }
                else
                {
                    this.CurrentPage.ContentBottom -= info.Height;
                    this.CurrentPage.FooterBottom -= info.Height;
                }
            }
            this.IsPageEnded = true;
        }

        /// <summary>
        /// Moves to the next horizontal piece of the current page, creating it if needed. A new
        /// piece gets the next page number and a fresh PageCounter value. Page scripts run for it,
        /// and it gets its own page header. CursorY is not changed, because the split element
        /// continues at the same height.
        /// </summary>
        private void AdvanceColumn()
        {
            if (this.CurrentColumn.Index < (this.CurrentPage.Columns.Count - 1))
            {
                this.CurrentColumn = this.CurrentPage.Columns[this.CurrentColumn.Index + 1];
                return;
            }
            this.PageCounter++;
            int index = this.CurrentColumn.Index + 1;
            this.CurrentColumn = new PageInfo();
            this.CurrentColumn.ApplyLayout(this.PageLayout);
            this.CurrentColumn.Index = index;
            this.CurrentColumn.PageNo = this.CurrentPage.Columns[this.CurrentPage.Columns.Count - 1].PageNo + 1;
            this.CurrentColumn.PageCount = this.PageCounter;
            this.CurrentPage.Columns.Add(this.CurrentColumn);
            this.RunPageScripts();
            this.CurrentColumn.ApplyLayout(this.PageLayout);
            if (!this.SuppressHeaders)
            {
                if (!this.SuppressReportHeaders || (this.PageLayout.PageHeader == HdrFtrEnum.AllPages) || (this.PageLayout.PageHeader == HdrFtrEnum.NotWithReportHdr))
                {
                    this.sections.PageHeader.LayoutSection(false, true);
                    if (this.sections.PageHeader.Visible)
                    {
                        double height = this.sections.PageHeader.RenderHeight;
                        this.RenderSectionAt(this.sections.PageHeader, this.CurrentColumn.MarginLeft, this.CurrentPage.MarginTop, this.CurrentColumn.Width - this.CurrentColumn.MarginRight, height);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the section lays out as invisible, so callers must test the result.
        /// </summary>
        private SectionElement CreateSectionInstance(Section section)
        {
            section.LayoutSection(true, true);
            if (!section.Visible)
            {
                return null;
            }
            return section.CreateRenderInfo();
        }

        /// <summary>
        /// A page-break-after element uses its full height. Otherwise rows are summed up to and
        /// including the first unsplittable one. Example: rows 20, 30 (unsplittable) and 40 give
        /// 50.
        /// </summary>
        private double GetRenderHeight(SectionElement element)
        {
            if (element.IsPageBreakAfter)
            {
                return element.Height;
            }
            double height = 0.0;
            for (int i = 0; i < element.Rows.Count; i++)
            {
                height += element.Rows[i].Height;
                if (element.Rows[i].IsUnsplittable)
                {
                    break;
                }
            }
            return height;
        }

        /// <summary>
        /// Stacks rows start up to end - 1 at the element's inner width, starting from y. y is
        /// passed by reference so the caller continues from the new bottom. Example: y = 10 and
        /// heights 5 and 7 give bounds at 10 and 15, leaving y = 22.
        /// </summary>
        private void SetFragmentBounds(SectionElement element, int start, int end, ref double y)
        {
            double width = element.InnerWidth;
            for (int i = start; i < end; i++)
            {
                SubSectionFragment row = element.Rows[i];
                row.Bounds = new Rect(0.0, y, width, row.Height);
                y += row.Height;
            }
        }
    }
}
