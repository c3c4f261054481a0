/*
 * Hands WPF printing a fixed list of prebuilt page visuals, one document page per list entry. Each
 * page is laid out and sized to the fixed page size only when it is requested.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace C1.WPF.GanttView
{
	internal class GanttPagePaginator : System.Windows.Documents.DocumentPaginator
	{
		private Size pageSize;
		private List<PrintPageTemplate> pages;

		public GanttPagePaginator(Size size, List<PrintPageTemplate> pages)
		{
			pageSize = size;
			this.pages = pages;
		}

		/// <summary>
		/// The page count is known in full when the paginator is built, so printing need not wait
		/// for pagination.
		/// </summary>
		public override bool IsPageCountValid
		{
			get { return true; }
		}

		public override int PageCount
		{
			get { return pages.Count; }
		}

		public override Size PageSize
		{
			get{return pageSize;}
			// The page size is fixed by the constructor.
			set{throw new System.NotSupportedException();}
		}

		public override System.Windows.Documents.IDocumentPaginatorSource Source
		{
			get { return null; }
		}

		public override System.Windows.Documents.DocumentPage GetPage(int pageNumber)
		{
			// pageNumber is zero-based, so an out-of-range number throws from the list indexer.
			PrintPageTemplate page = pages[pageNumber];
			page.UpdateLayout();
			// Arranging at the full page size gives the visual its final bounds before printing.
			// The bleed and content boxes both cover the whole page.
			page.Arrange(new Rect(0, 0, pageSize.Width, pageSize.Height));
			return new System.Windows.Documents.DocumentPage(page, pageSize, new Rect(new Point(), pageSize), new Rect(new Point(), pageSize));
		}
	}
}
