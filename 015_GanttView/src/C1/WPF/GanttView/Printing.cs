/*
 * Builds the printed pages of the gantt view and the print dialog's data behind them.
 * PrintOptionsDataContext collects the task grid's visible task rows, cuts them into runs that fit
 * the page height and makes a PrintPageTemplate for each run. Each template builds a new
 * print-only task grid and chart, gives both the chosen font, and puts their rendered page images
 * side by side. Changing the font rebuilds every page and the preview, and Apply sends the same
 * pages to the printer through a paginator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using C1.GanttView;
using C1.WPF.FlexGrid;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// One printed page: the task grid and the chart for a run of rows, side by side, in the
    /// chosen font.
    /// </summary>
    internal class PrintPageTemplate : Grid
    {
        public PrintPageTemplate(C1GanttView view, IList<BaseTask> rows, FontSettings font, Size pageSize)
        {
            Width = pageSize.Width;
            Height = pageSize.Height;
            Background = Brushes.White;
            // The task grid's column sizes to its image and the chart takes whatever width is
            // left.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var grid = new GridView { IsPrint = true, HeadersVisibility = HeadersVisibility.Column };
            grid.AttachGanttView(view);
            grid.CellFactory = new GanttCellFactory();
            // Only visible columns are copied, and each becomes a new Column with the same
            // settings, so the print grid does not hold the on-screen grid's column objects.
            foreach (var c in view.Grid.Columns.Where(c => c.Visible))
                grid.Columns.Add(new Column { ColumnName = c.ColumnName, Header = c.Header, Binding = c.Binding, DataType = c.DataType, Format = c.Format, Width = c.Width });
            grid.ItemsSource = rows;

            var chart = new GanttChartView { IsPrint = true, HeadersVisibility = HeadersVisibility.Column };
            chart.AttachGanttView(view);
            chart.InitializeGrid();
            chart.ItemsSource = rows;

            // The font is set on both grids before rendering, so the images below are drawn in it.
            foreach (var g in new C1FlexGrid[] { grid, chart })
            {
                g.FontFamily = font.FontFamily;
                g.FontSize = font.FontSize;
                g.FontWeight = font.FontWeight;
                g.FontStyle = font.FontStyle;
                g.Foreground = font.Foreground;
            }

            // One image scaled to a single page is asked of each grid; if none comes back,
            // FirstOrDefault gives null and that side of the page stays empty.
            var left = grid.GetPageImages(ScaleMode.SinglePage, pageSize, 1).FirstOrDefault();
            var right = chart.GetPageImages(ScaleMode.SinglePage, pageSize, 1).FirstOrDefault();
            if (left != null)
                Children.Add(left);
            if (right != null)
            {
                SetColumn(right, 1);
                Children.Add(right);
            }
        }
    }

    /// <summary>
    /// The print dialog's data: the font, the pages it makes, their preview and the print command.
    /// </summary>
    internal class PrintOptionsDataContext : DialogViewModel
    {
        private FontSettings _font = new FontSettings();
        private List<PrintPageTemplate> _pages;
        private PrintPageNavigator _preview;

        public PrintOptionsDataContext(C1GanttView view, Size pageSize) : base(view)
        {
            PageSize = pageSize;
            EditFontCommand = new RelayCommand(EditFont);
            BuildPages();
        }

        public Size PageSize { get; private set; }
        public string FontName { get { return _font.FontFamily.Source + " " + _font.FontSize; } }
        public PrintPageNavigator Preview { get { return _preview; } }
        public RelayCommand EditFontCommand { get; private set; }
        internal List<PrintPageTemplate> Pages { get { return _pages; } }

        /// <summary>
        /// Takes the font chosen in the font dialog and makes the pages again.
        /// </summary>
        internal void UpdateDialogFont(FontSettings font)
        {
            _font = font.Clone();
            // The pages are made again before FontName is raised, so the preview already shows the
            // new font when the label changes.
            BuildPages();
            OnPropertyChanged("FontName");
        }

        /// <summary>
        /// Breaks the visible rows into pages of the rows that fit the page height.
        /// </summary>
        private void BuildPages()
        {
            var rows = new List<BaseTask>();
            foreach (var row in GanttView.Grid.Rows)
                if (row.Visible && row.DataItem is BaseTask)
                    rows.Add((BaseTask)row.DataItem);
            // Three header heights are reserved, and the rest is divided by the default row
            // height. A height of 1000 with headers of 30 and rows of 20 gives (1000 - 90) / 20 =
            // 45.5, so 45 rows per page. Max keeps it at least 1, so the loop still moves forward
            // when the headers fill the page.
            int perPage = Math.Max(1, (int)((PageSize.Height - GanttView.DefaultHeaderHeight * 3) / GanttView.Grid.Rows.DefaultSize));
            _pages = new List<PrintPageTemplate>();
            // The start == 0 test makes one page even when there are no visible task rows, so the
            // preview and the print job always have a page.
            for (int start = 0; start == 0 || start < rows.Count; start += perPage)
                _pages.Add(new PrintPageTemplate(GanttView, rows.Skip(start).Take(perPage).ToList(), _font, PageSize));
            _preview = new PrintPageNavigator(GanttView, _pages);
            OnPropertyChanged("Preview");
        }

        private void EditFont(object options)
        {
            GanttView.CreateDialog("Font", new Size(360, 320), options as FrameworkElement, new FontEditor { DataContext = new FontEditorViewModel(_font, GanttView) });
        }

        /// <summary>
        /// Prints the pages on the printer the user picks.
        /// </summary>
        internal override void Apply(object parameter)
        {
            var dialog = new PrintDialog();
            // A cancelled printer dialog prints nothing, but base.Apply still runs.
            if (dialog.ShowDialog() == true)
                dialog.PrintDocument(new GanttPagePaginator(PageSize, _pages), "C1GanttView");
            base.Apply(parameter);
        }

        internal override void OnClosed()
        {
            if (_preview != null)
                _preview.OnClosed();
            base.OnClosed();
        }
    }

    /// <summary>The print dialog.</summary>
    internal class PrintOptions : DialogEditor { }
}
