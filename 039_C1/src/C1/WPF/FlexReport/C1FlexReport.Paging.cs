using System;
using System.Collections.Generic;
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
    public partial class C1FlexReport
    {
        /// <summary>
        /// The page being laid out: its vertical bands (body, content, footer), its columns and its pages.
        /// </summary>
        private class PagingState
        {
            public int Index;
            public double Height;
            public double MarginTop;
            public double MarginBottom;
            /// <summary>The vertical index of the page (pages split horizontally share it).</summary>
            public int Top;
            public double BodyTop;
            public double Bottom;
            public double ContentBottom;
            public double FooterTop;
            public double FooterBottom;
            public double ColumnWidth;
            public bool HasPageFooter;
            public bool HasRepeatedFooter;
            /// <summary>The columns of the page.</summary>
            public List<PageInfo> Columns = new List<PageInfo>();
            /// <summary>The pages the page spans when its content is split horizontally.</summary>
            public List<PageInfo> Pages = new List<PageInfo>();

            public int ColumnCount
            {
                get { return Columns.Count; }
            }

            /// <summary>Sets the bands of the page from the report's page layout.</summary>
            public void ApplyLayout(Layout layout)
            {
                Height = layout.PageHeight;
                MarginTop = layout.MarginTop;
                MarginBottom = layout.MarginBottom;
                BodyTop = MarginTop;
                Bottom = Height - MarginBottom;
                ContentBottom = Bottom;
                FooterTop = Bottom;
                FooterBottom = Bottom;
                ColumnWidth = layout.Width > 0 ? layout.Width : (layout.PageWidth - layout.MarginLeft - layout.MarginRight) / layout.Columns;
            }
        }

        /// <summary>
        /// A column of a page (or a page of a horizontally split page): its horizontal bounds, page number and
        /// the sections placed on it.
        /// </summary>
        private class PageInfo
        {
            public int Index;
            public double Left;
            public double Width;
            public double MarginLeft;
            public double MarginRight;
            public int PageNo;
            public int PageCount;
            public List<SectionElement> Sections = new List<SectionElement>();

            /// <summary>Sets the horizontal bounds from the report's page layout.</summary>
            public void ApplyLayout(Layout layout)
            {
                MarginLeft = layout.MarginLeft;
                MarginRight = layout.MarginRight;
                Left = MarginLeft;
                Width = layout.PageWidth;
            }
        }

        /// <summary>
        /// The sections of a group kept together, queued until they all fit on a page.
        /// </summary>
        private class DeferredSections
        {
            public DataHandler DataHandler;
            public int RecordIndex;
            public int RecordCount;
            /// <summary>The section type that ends the run (Undefined when no run is active).</summary>
            public SectionTypeEnum KeepUntil = SectionTypeEnum.Undefined;
            public List<DeferredSection> Items = new List<DeferredSection>();

            /// <summary>
            /// A laid-out section waiting to be placed, with the record, scope and running values it was laid
            /// out with.
            /// </summary>
            public class DeferredSection
            {
                public DeferredSection(C1FlexReport report, DataHandler handler, Section section, List<Tuple<FieldBase, object>> values)
                {
                    Section = section;
                    DataHandler = handler;
                    Bookmark = handler.GetBookmark();
                    Scope = report.ScopeManager.CurrentScope;
                    Context = report.EvaluationContext;
                    GroupLevel = report.SectionList.CurrentLevel;
                    RunningValues = values;
                    Height = section.RenderHeight;
                    IsVisible = section.Visible;
                    // A group header stays with what follows it.
                    KeepWithNext = (int)section.Type >= (int)SectionTypeEnum.GroupHeader1 && ((int)section.Type - (int)SectionTypeEnum.GroupHeader1) % 2 == 0;
                    HasPageBreak = section.ForcePageBreak != ForcePageBreakEnum.None;
                    IsGroupEnd = section.Type == SectionTypeEnum.Footer || ((int)section.Type >= (int)SectionTypeEnum.GroupHeader1 && ((int)section.Type - (int)SectionTypeEnum.GroupHeader1) % 2 == 1);
                }

                public Section Section;
                public DataHandler DataHandler;
                public int Bookmark;
                public DataScope Scope;
                public EvaluationContext Context;
                public int GroupLevel;
                public List<Tuple<FieldBase, object>> RunningValues;
                public double Height;
                public bool IsVisible;
                public bool KeepWithNext;
                public bool HasPageBreak;
                public bool IsGroupEnd;
            }
        }

        /// <summary>
        /// The report's own records as scripts see them: the cursor over the report's data source.
        /// </summary>
        private class DataScopeAdapter : DataScope
        {
            private readonly C1FlexReport _report;

            public DataScopeAdapter(C1FlexReport report) : base(report.dataSourceName, report.ActiveDataSource)
            {
                _report = report;
            }

            public override DataHandler DataHandler
            {
                get { return _report.DataCursor; }
            }
        }

        /// <summary>
        /// The state of the loop over the detail records.
        /// </summary>
        private class LoopState
        {
            public DataHandler DataHandler;
            public int RecordIndex;
            public int RecordCount;
        }

        /// <summary>
        /// The pages generated so far and the document they belong to.
        /// </summary>
        private class PageBuffer
        {
            public C1Document Document = new C1Document();
            public List<C1Page> Pages = new List<C1Page>();

            public void Clear()
            {
                Document = new C1Document();
                Pages.Clear();
            }
        }
    }

    /// <summary>
    /// Where a repeated group section is placed.
    /// </summary>
    internal enum PlacementMode
    {
        Page,
        Column,
        Header,
        Footer,
    }

    /// <summary>
    /// A group whose header or footer repeats on the pages it spans, with the space its footer takes.
    /// </summary>
    internal class GroupPagingInfo : IFlexReportSource
    {
        public Group Group;
        public DataScope DataScope;
        public PlacementMode Placement;
        public double Height;
        public double FooterHeight;
        public bool IsAtStart = true;
        public bool IsNested;

        Section IFlexReportSource.FooterSection
        {
            get { return Group.SectionFooter; }
        }

        DataScope IFlexReportSource.DataScopeSource
        {
            get { return DataScope; }
        }
    }

    /// <summary>
    /// The groups that repeat on the current page, outermost first, and how many of them are open.
    /// </summary>
    internal class GroupPagingList : List<GroupPagingInfo>
    {
        public int CurrentLevel;

        public int ItemCount
        {
            get { return Count; }
        }
    }

    /// <summary>
    /// The pages of a group and of its enclosing groups, for the group page number and count.
    /// </summary>
    internal class EvaluationContext
    {
        public Group Group;
        public EvaluationContext Parent;
        public RenderFragment FirstFragment;
        public RenderFragment LastFragment;

        /// <summary>Gets the context of a group: this one or an enclosing one; null when none is of that group.</summary>
        public EvaluationContext GetGroupContextValue(Group group)
        {
            for (EvaluationContext c = this; c != null; c = c.Parent)
            {
                if (c.Group == group)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Gets the context of the group with a name; null when none is.</summary>
        public EvaluationContext GetGroupContextValue(string name)
        {
            for (EvaluationContext c = this; c != null; c = c.Parent)
            {
                if (c.Group != null && string.Equals(c.Group.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Gets the page number of a fragment within the group's pages (1 on its first page).</summary>
        public int GetPageNumber(RenderFragment fragment)
        {
            return fragment.Page.PageNo - FirstFragment.Page.PageNo + 1;
        }

        /// <summary>Gets the number of pages the group spans.</summary>
        public int GetPageCount(RenderFragment fragment)
        {
            return LastFragment.Page.PageNo - FirstFragment.Page.PageNo + 1;
        }
    }
}
