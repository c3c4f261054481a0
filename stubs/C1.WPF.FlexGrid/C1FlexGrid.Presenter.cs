// Stand-in for the grid control's on-screen presenter (C1.WPF.FlexGrid.C1FlexGrid's template): shows the headers and
// cells that the grid's CellFactory builds, in a scroll viewer that drives ScrollPosition; rebuilt after each Invalidate.
// A click on a cell or a row header selects that row.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace C1.WPF.FlexGrid
{
    public partial class C1FlexGrid
    {
        private static readonly DependencyProperty DisplayContentProperty =
            DependencyProperty.Register("DisplayContent", typeof(object), typeof(C1FlexGrid), new PropertyMetadata(null));

        private bool _rebuildPending;
        private bool _rebuilding;
        private bool _syncingScroll;

        static C1FlexGrid()
        {
            var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
            presenter.SetBinding(ContentPresenter.ContentProperty, new System.Windows.Data.Binding("DisplayContent") { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent });
            TemplateProperty.OverrideMetadata(typeof(C1FlexGrid), new FrameworkPropertyMetadata(new ControlTemplate(typeof(C1FlexGrid)) { VisualTree = presenter }));
        }

        partial void OnInvalidated();

        partial void OnInvalidated()
        {
            // A cell built during a rebuild may invalidate the grid again; that is already covered.
            if (_rebuildPending || _rebuilding)
                return;
            _rebuildPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Rebuild));
        }

        /// <summary>
        /// Builds the cells again and shows them at the current scroll position.
        /// </summary>
        private void Rebuild()
        {
            _rebuildPending = false;
            _rebuilding = true;
            System.Collections.Generic.List<FrameworkElement> page;
            try
            {
                page = GetPageImages(ScaleMode.SinglePage, new Size(double.PositiveInfinity, double.PositiveInfinity), 1);
            }
            finally
            {
                _rebuilding = false;
            }
            var viewer = new ScrollViewer
            {
                Content = page.Count > 0 ? page[0] : null,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            viewer.ScrollChanged += (s, e) =>
            {
                if (_syncingScroll)
                    return;
                _syncingScroll = true;
                ScrollPosition = new Point(-e.HorizontalOffset, -e.VerticalOffset);
                _syncingScroll = false;
            };
            viewer.Loaded += (s, e) =>
            {
                viewer.ScrollToHorizontalOffset(-ScrollPosition.X);
                viewer.ScrollToVerticalOffset(-ScrollPosition.Y);
            };
            SetValue(DisplayContentProperty, viewer);
        }

        /// <summary>
        /// Selects the row of the cell or row header clicked: each shown cell carries its range, and
        /// the shown page puts the column header rows first.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            var cell = e.OriginalSource as DependencyObject;
            while (cell is Visual && cell.GetValue(CellRangeProperty) == null)
                cell = VisualTreeHelper.GetParent(cell);
            int headerRows = ShowsColumnHeaders ? ColumnHeaders.Rows.Count(r => r.Visible) : 0;
            if (cell is UIElement && Grid.GetRow((UIElement)cell) >= headerRows)
            {
                var range = (CellRange)cell.GetValue(CellRangeProperty);
                Select(new CellRange(range.Row, range.Column), false);
            }
        }
    }
}
