// Stand-in for the document engine's document (C1.Document.C1DocumentSource) as the viewer (014) reads it: page
// count, sizes and text, rendering, outlines, page settings and the document operations behind the toolbar. The engine
// itself is not rebuilt: a document is handed to the viewer by its caller (a report or a loaded file derives from this
// class), so the members that the viewer calls are abstract here.
using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.Document
{
    /// <summary>
    /// What a document supports.
    /// </summary>
    public class DocumentFeatures
    {
        public bool SupportsTextSearchInPaginatedMode { get; set; }
        public bool SupportsPageSettings { get; set; }
        public bool SupportsWideLayout { get; set; }
        public bool HasOutlines { get; set; }
        public bool HasParameters { get; set; }
    }

    /// <summary>
    /// Orientation, paper size and margins of a document's pages, in millimeters.
    /// </summary>
    public class PageSettings
    {
        public bool Landscape { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double LeftMargin { get; set; }
        public double TopMargin { get; set; }
        public double RightMargin { get; set; }
        public double BottomMargin { get; set; }
    }

    /// <summary>
    /// An entry of a document's outline.
    /// </summary>
    public class OutlineNode
    {
        public OutlineNode(string caption, int pageIndex)
        {
            Caption = caption;
            PageIndex = pageIndex;
        }

        public string Caption { get; }
        public int PageIndex { get; }

        public override string ToString()
        {
            return Caption;
        }
    }

    /// <summary>
    /// A paged document.
    /// </summary>
    public abstract class C1DocumentSource
    {
        public abstract DocumentFeatures Features { get; }

        /// <summary>Raised when the pages change, after generation or new page settings.</summary>
        public event EventHandler PagesChanged;

        protected void OnPagesChanged()
        {
            var handler = PagesChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public abstract int PageCount { get; }

        /// <summary>The page size in device-independent pixels (1/96 inch).</summary>
        public abstract Size GetPageSize(int pageIndex);

        public abstract string GetPageText(int pageIndex);

        /// <summary>Draws the page on the context, at 1 unit per device-independent pixel.</summary>
        public abstract void RenderPage(int pageIndex, C1.Util.DX.Direct2D.DeviceContext context);

        public abstract IList<OutlineNode> Outlines { get; }

        public abstract PageSettings PageSettings { get; set; }

        /// <summary>The document's parameters by name; new values apply on the next Generate.</summary>
        public abstract IDictionary<string, object> Parameters { get; }

        public abstract bool IsGenerating { get; }

        public abstract void Generate();

        public abstract void Cancel();

        public abstract void Print();

        public abstract void Export();
    }
}
