/*
 * Builds printable pages from an OLAP grid, chart and raw-data grid and sends them to a WPF print
 * dialog. Print stores the components and options in fields, asks the user for a printer, then
 * builds page templates in the order grid pages, chart page, raw-data pages. A second pass fills
 * each page's header and footer text, using the running page index and the final page count.
 * PagePaginator then hands the prepared templates to the printer one by one, arranging each to the
 * full printable area.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using C1.WPF.FlexGrid;
using C1.WPF.Olap;

namespace C1.WPF.Olap
{
	/// <summary>
	/// Supports printing OLAP grid and chart.
	/// Used automatically when user presses the print button in the <see cref="C1OlapPanel"/>
	/// but can also be used directly through the <see cref="Print"/> method.
	/// </summary>
	public class PrintManager
	{
		private ReportOptions _reportOptions;
		private List<PrintPageTemplate> _pages;
		private C1OlapPage _olapPage;
        private C1OlapPanel _olapPanel;
        private C1OlapGrid _olapGrid;
		private C1OlapChart _olapChart;
		private C1FlexGrid _olapRawDataGrid;
		private int _pageIndex;
		private Thickness _printMargin;

		#region ** methods

		/// <summary>
		/// Prints the given OLAP page.
		/// </summary>
		/// <param name="olapPage">The <see cref="C1OlapPage"/> to be printed</param>
		/// <param name="reportOptions"><see cref="ReportOptions"/> instance to control the print preferences</param>
		public void Print(C1OlapPage olapPage, ReportOptions reportOptions)
		{
			// Delegates to the component overload using the page's panel, grid, chart and raw-data
			// grid.
			Print (olapPage.OlapPanel, reportOptions, olapPage.OlapGrid, olapPage.OlapChart, olapPage.RawDataGrid);
		}

		/// <summary>
		/// Prints the given OLAP components.
		/// </summary>
		/// <param name="olapPanel">The <see cref="C1OlapPanel"/> to be printed</param>
		/// <param name="reportOptions"><see cref="ReportOptions"/> instance to control the print preferences</param>
		/// <param name="olapGrid">Optional OLAP Grid or null</param>
		/// <param name="olapChart">Optional OLAP Chart or null</param>
		/// <param name="olapRawDataGrid">Optional Raw Data Grid or null</param>
		public void Print(C1OlapPanel olapPanel, ReportOptions reportOptions, C1OlapGrid olapGrid = null, C1OlapChart olapChart = null, C1FlexGrid olapRawDataGrid = null)
		{
			// The page margin is the user margin plus 15 on each side and 45 at top and bottom; a
			// user margin of 10 gives 25, 55, 25, 55.
			_printMargin = new Thickness (reportOptions.Margin.Left + 15, reportOptions.Margin.Top + 45, reportOptions.Margin.Right + 15, reportOptions.Margin.Bottom + 45);

			_olapPanel = olapPanel;
			_reportOptions = reportOptions;
			_olapGrid = olapGrid;
			_olapChart = olapChart;
            _olapRawDataGrid = olapRawDataGrid;

			PrintDialog print = new PrintDialog();
            if (print.ShowDialog() == true)
            {
                Size pageSize = new Size(print.PrintableAreaWidth,
                    print.PrintableAreaHeight);

                // Pages are rebuilt on every print from the current options and components.
                _pageIndex = 0;
                _pages = new List<PrintPageTemplate>();

                #region create pages
                // Grid pages come first; a null grid yields no pages rather than an error.
                if (_reportOptions.IncludeGrid)
                    _pages.AddRange(CreateGridPageTemplates(pageSize));

                // The chart adds exactly one page and is skipped when no chart was passed.
                if (_reportOptions.IncludeChart && _olapChart != null)
                    _pages.Add(CreateChartPageTemplate(pageSize));

                if (_reportOptions.IncludeRawData)
					_pages.AddRange(CreateGridPageTemplates(pageSize, true));
                #endregion

                // _pageIndex counts up while headers are filled, so "&[Page]" numbers each page.
                // It is reset whenever pages are built, so each print starts counting from the first page.
                foreach (var page in _pages)
                {
                    OffsetHeaderFooter(page);
                    _pageIndex++;
                }

                // Nothing is sent to the printer when no page was produced.
                // Paginator page size is the full printable area; each template applies the margins itself.
                if (_pages.Count != 0)
                    print.PrintDocument(new PagePaginator(pageSize, _pages), "C1Olap");
            }
		}

        /// <summary>
        /// Each page image from the grid becomes one template; useRawData picks the raw-data grid
        /// and its scale option instead of the OLAP grid.
        /// </summary>
        private List<PrintPageTemplate> CreateGridPageTemplates(Size pageSize, bool useRawData = false)
        {
            // Content area is the printable size minus margins and padding; for a width of 800,
            // margins 25+25 and padding 5+5 it is 740.
            Size printMarginReduction = pageSize;
            printMarginReduction.Width -= (_printMargin.Left + _printMargin.Right + _reportOptions.Padding.Left + _reportOptions.Padding.Right);
            printMarginReduction.Height -= (_printMargin.Top + _printMargin.Bottom + _reportOptions.Padding.Top + _reportOptions.Padding.Bottom);

            var pages = new List<PrintPageTemplate>();
            ScaleMode scaleMode = useRawData ? _reportOptions.RawDataScale : _reportOptions.GridScale;

            var pageImages = (useRawData ? 
                _olapRawDataGrid == null ? new List<FrameworkElement>() : _olapRawDataGrid.GetPageImages(_reportOptions.RawDataScale, printMarginReduction, 100) : 
                _olapGrid == null ? new List<FrameworkElement>() : _olapGrid.GetPageImages(_reportOptions.GridScale, printMarginReduction, 100));

            foreach (var pageImage in pageImages)
            {
                var templateWrapper = new Border();
                var template = new PrintPageTemplate();
                templateWrapper.Child = template;
                template.Margin = _printMargin;
                template.Padding = _reportOptions.Padding;
                template.Content = pageImage;
                // PageWidth keeps the aspect ratio (Uniform), SinglePage stretches to fill both
                // directions (Fill), any other mode keeps the natural size.
                switch (scaleMode)
                {
                    case ScaleMode.PageWidth:
                        template.Stretch = System.Windows.Media.Stretch.Uniform;
                        break;
                    case ScaleMode.SinglePage:
                        template.Stretch = System.Windows.Media.Stretch.Fill;
                        break;
                    default:
                        template.Stretch = System.Windows.Media.Stretch.None;
                        break;
                }
                pages.Add(template);
            }
            return pages;
        }

        /// <summary>
        /// The chart is rendered from a resized copy, so the on-screen chart's own size is left as
        /// it was.
        /// </summary>
        private PrintPageTemplate CreateChartPageTemplate(Size pageSize)
        {
            Size printMarginReduction = pageSize;
            printMarginReduction.Width -= (_printMargin.Left + _printMargin.Right + _reportOptions.Padding.Left + _reportOptions.Padding.Right);
            printMarginReduction.Height -= (_printMargin.Top + _printMargin.Bottom + _reportOptions.Padding.Top + _reportOptions.Padding.Bottom);

            var templateWrapper = new Border();
            var template = new PrintPageTemplate();
            templateWrapper.Child = template;
            template.Margin = _printMargin;
            template.Padding = _reportOptions.Padding;
            template.Content = CloneControlAndControlsAndResize(_olapChart, printMarginReduction);

            // Any mode other than PageWidth fills the page, so the chart may be distorted to fit.
            if (_reportOptions.ChartScale == ScaleMode.PageWidth)
                template.Stretch = System.Windows.Media.Stretch.Uniform;
            else
                template.Stretch = System.Windows.Media.Stretch.Fill;

            return template;
        }

		/// <summary>
		/// Must run after every page exists, because the &amp;[PageCount] token reads the final
		/// list size, and before each increment of the page index so &amp;[Page] matches the page.
		/// </summary>
		private void OffsetHeaderFooter(PrintPageTemplate template)
		{
			if (template != null)
			{
				template.HeaderLeft = GetHeaderFooterString(_reportOptions.HeaderLeft);
				template.HeaderCenter = GetHeaderFooterString(_reportOptions.HeaderCenter);
				template.HeaderRight = GetHeaderFooterString(_reportOptions.HeaderRight);
				template.FooterLeft = GetHeaderFooterString(_reportOptions.FooterLeft);
				template.FooterCenter = GetHeaderFooterString(_reportOptions.FooterCenter);
				template.FooterRight = GetHeaderFooterString(_reportOptions.FooterRight);
				template.ShowFooterSeparator = _reportOptions.ShowFooterSeparator;
				template.ShowHeaderSeparator = _reportOptions.ShowHeaderSeparator;
			}
		}

		/// <summary>
		/// Copies the chart's properties and those of its inner chart, legend and title into a new
		/// chart sized to the content area, then redraws it.
		/// </summary>
		private C1OlapChart CloneControlAndControlsAndResize(C1OlapChart oldChart, Size newSize)
		{
			C1OlapChart chart = new C1OlapChart();

			// When the source chart's template was never applied its parts are null, so the
			// template is applied and the chart laid out before its parts are read.
			if (oldChart._elementChart == null)
			{
				oldChart.ApplyTemplate();
                oldChart._elementChart.Arrange(new Rect(0, 0, newSize.Width, newSize.Height));
			}

			DuplicateValues(oldChart, chart);
			// Appending the hash code gives the copy a name distinct from the source chart.
			chart.Name = oldChart.Name + chart.GetHashCode().ToString();
			chart.Width = newSize.Width;
			chart.Height = newSize.Height;
			// The template must be applied before the inner parts of the copy exist to receive
			// copied values.
			chart.ApplyTemplate();

			DuplicateValues(oldChart._elementChart, chart._elementChart);
			// Grid placement is set after copying so the copied values cannot override it: chart
			// in row 1, legend beside it in column 1, title spanning both columns above.
			chart._elementChart.SetValue(Grid.RowProperty, 1);

			DuplicateValues(oldChart._elementLegend, chart._elementLegend);
			// The legend is bound to the copy's own chart element, not the source's.
			chart._elementLegend.DataContext = chart._elementChart;
			chart._elementLegend.SetValue(Grid.ColumnProperty, 1);
			chart._elementLegend.SetValue(Grid.RowProperty, 1);

			DuplicateValues(oldChart._elementTitle, chart._elementTitle);
			chart._elementTitle.SetValue(Grid.ColumnSpanProperty, 2);

			chart.UpdateChart();
            
            chart._elementChart.Arrange(new Rect(0, 0, newSize.Width, newSize.Height));

			return chart;
		}

		/// <summary>
		/// Copies every public writable, non-indexed property by reflection, skipping name,
		/// resources, data-source and selection properties so the copy keeps its own identity and
		/// data binding.
		/// </summary>
		private void DuplicateValues(object source, object destination)
		{
			var properties = source.GetType().GetProperties();
			foreach (var prop in properties)
			{
				if (prop.CanWrite && prop.GetIndexParameters().Length == 0
					&& prop.Name != "Name" && prop.Name != "Resources" && prop.Name != "ItemsSource"
					&& prop.Name != "Selection" && prop.Name != "Data" && prop.Name != "View")
				{
					try
					{
						// Properties read from the source type are set on the destination; any
						// setter that throws is ignored and the destination keeps its value.
						prop.SetValue(destination, prop.GetValue(source, null), null);
					}
					catch { } // if prop cannot be edited then just leave it alone
				}
			}
		}

		/// <summary>
		/// Replaces header and footer tokens; a null or empty string is returned unchanged.
		/// </summary>
		private string GetHeaderFooterString(string orig)
		{
			string str = orig;
			if (!string.IsNullOrEmpty(str))
			{
				// The page index is zero-based, so the first page prints as 1.
				str = str.Replace("&[Page]", (_pageIndex + 1).ToString ());
				str = str.Replace("&[Date]", DateTime.Today.ToShortDateString());
				str = str.Replace("&[Time]", DateTime.Now.ToShortTimeString());
				// &[ViewTitle] is left as literal text when no panel was given.
				if (_olapPanel != null)
				{
					str = str.Replace("&[ViewTitle]", _olapPanel.OlapEngine.GetViewTitle());
				}
				str = str.Replace("&[PageCount]", _pages.Count.ToString());
			}
			return str;
		}

        #endregion
	}
}

/// <summary>
/// Serves pre-built page templates to the print system by zero-based index, with every page the
/// same size.
/// </summary>
internal class PagePaginator : DocumentPaginator
{
    Size _pageSize;
    List<PrintPageTemplate> _pages;

    public PagePaginator(Size pageSize, List<PrintPageTemplate> pages)
    {
        _pageSize = pageSize;
        _pages = pages;
    }

    public override DocumentPage GetPage(int pageNumber)
    {
        PrintPageTemplate template = _pages[pageNumber];
        // Layout is updated and the template arranged to the full printable area before it is
        // wrapped, so the page renders at its final size.
        template.UpdateLayout();
        template.Arrange(new Rect (0, 0, _pageSize.Width, _pageSize.Height));
        return new DocumentPage(template);
    }

    public override int PageCount
    {
        get
        {
            return _pages.Count;
        }
    }

    public override IDocumentPaginatorSource Source
    {
        get
        {
            return null;
        }
    }

    public override Size PageSize
    {
        get
        {
            return _pageSize;
        }
        set
        {
            _pageSize = value;
        }
    }

    /// <summary>
    /// The count is always final because all pages are built before printing starts.
    /// </summary>
    public override bool IsPageCountValid
    {
        get
        {
            return true;
        }
    }
}
